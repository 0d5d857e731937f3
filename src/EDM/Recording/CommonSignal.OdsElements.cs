/*
 * Turns a signal's units, display format and data layout into axis label text and ASAM ODS NVH
 * model objects. FormatLabelWithoutFormatPrefix builds the label for one axis from the actual
 * unit, the signal kind and the Y format and scaling that CommonRecording.GetFormat unpacks from
 * displayFormat. The two default-format methods ask RecordingManager for a display format and
 * store it in DisplayFormat. AddODSElementsFromSignal builds quantities, units, physical
 * dimensions, a submatrix with independent and dependent local columns, external components,
 * parameter sets and a channel table, then registers them on an NVHODSInstance. It uses
 * GetPhyDimAndUnit to resolve units and AssignMeaQuanMimeTypeString to set the MIME type. Its ref
 * dataOffset carries the running data position from one signal to the next, so the order in which
 * signals are added sets where each signal's values sit.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ASAM.ODS.NVH;
using ASAM.ODS.BaseModel;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    /// <summary>
    /// Base implementation of ISignal.
    /// </summary>
    public abstract partial class CommonSignal : ISignal, IDisplayName, IAnnotatable, IDisposable
    {
        /// <summary>
        /// Builds the label for one axis (dimension 0 is X, 1 is Y, 2 is the third axis) from the
        /// signal's actual unit. Plain time signals take the first branch. Frequency signals and
        /// octave or SLM signals take the second branch, where the Y label is made from the display
        /// format's Y mode and spectrum scaling.
        /// </summary>
        protected string FormatLabelWithoutFormatPrefix(string label, int dimension)
        {
            // GetActualUnit may give null. The null-conditional call keeps that as null, and the
            // empty check below then returns an empty label instead of throwing.
            string unit = GetActualUnit(dimension)?.TrimEnd();

            if (string.IsNullOrEmpty(unit)) return string.Empty;
            else if (signalType == SignalType.Time
                && !(Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal))
            {
                // The X label puts the display unit in brackets after the caller's label, e.g.
                // label "Time" with display unit "s" gives "Time (s)".
                if (dimension == 0)
                {
                    return string.Format("{1} ({0})", GetDisplayUnit(unit, dimension), label);
                }
                else if (dimension == 1)
                {
                    if (Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal)
                    {
                        int lastIndex = unit.LastIndexOf(")²");
                        if (lastIndex > -1 && lastIndex == unit.Length - 2)
                        {
                            unit = unit.Substring(0, unit.Length - 2);
                        }

                        return string.Format("dB {0}", unit);
                    }
                    else
                    {
                        // A plain time signal's Y label is only the trimmed unit, with no dB
                        // prefix or scaling suffix.
                        return string.Format("{0}", unit);
                    }
                }
                else
                {
                    // Plain time signals label only dimensions 0 and 1; any other dimension gets
                    // an empty string.
                    return string.Empty;
                }
            }
            else
            {
                // Same X label rule as for time signals: "label (display unit)".
                if (dimension == 0)
                {
                    return string.Format("{1} ({0})", GetDisplayUnit(unit, dimension), label);
                }
                else if (dimension == 2)
                {
                    // The third axis uses the trimmed unit as it is, with no format handling.
                    return unit;
                }
                else if (dimension == 1)
                {
                    DisplayFormatX rX;
                    _SpectrumScalingType rScaling;
                    DisplayFormatY rY;

                    // This is null when Properties is not frequency-domain; the dBMag branch
                    // checks for null before reading octaveType.
                    FrequencyDomainSignalProperties fProperty = Properties as FrequencyDomainSignalProperties;

                    // Splits the stored displayFormat into its X format, Y format and spectrum
                    // scaling; only the Y format and scaling are used below.
                    CommonRecording.GetFormat(out rX, out rY, out rScaling, displayFormat);

                    // The slots are prefix, unit and scaling suffix. When the prefix is empty the
                    // result starts with a space, which the final TrimStart removes.
                    string format = "{0} {1} {2}";
                    string fmt = string.Empty;
                    // "²" marks a squared unit. The phase modes clear it, so every power check and
                    // FormatUnitPowerString call below is skipped for them.
                    string powerString = "²";

                    switch (rY)
                    {
                        case DisplayFormatY.Mag:
                            fmt = "";
                            break;
                        case DisplayFormatY.dBMag:
                            // Octave spectra in dB get a reference suffix from
                            // SensitivityController for this axis's quantity. Other dB spectra get
                            // a bare "dB".
                            if (fProperty != null && fProperty.octaveType > 0)
                            {
                                fmt = string.Format("dB{0}", SensitivityController.GetFormateddBRefString(GetQuantity(dimension)));
                            }
                            else
                            {
                                fmt = "dB";
                            }
                            break;
                        case DisplayFormatY.LogMag:
                            fmt = "";
                            break;
                        case DisplayFormatY.Real:
                            fmt = "";
                            break;
                        case DisplayFormatY.Imaginary:
                            fmt = "";
                            break;
                        case DisplayFormatY.Phase:
                            fmt = "";
                            // Phase replaces the signal's unit with degrees, whatever the measured
                            // quantity is.
                            unit = "(Degree)";
                            powerString = string.Empty;
                            break;
                        case DisplayFormatY.UnwrapPhase:
                            fmt = "Unwrap Phase";
                            unit = "(Degree)";
                            powerString = string.Empty;
                            break;
                    }

                    // Drops the prefix when the unit already contains it, so "dB" does not appear
                    // twice. An empty prefix always matches at index 0, which leaves it empty.
                    if (unit.IndexOf(fmt, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        fmt = string.Empty;
                    }

                    string labelText = string.Empty;

                    // Complex order types get no scaling suffix. Shown as real and imaginary,
                    // their label is only "Im".
                    if (Properties.nvhType == _NVHType.OrderComplex || Properties.nvhType == _NVHType.RelOrderComplex)
                    {
                        labelText = string.Format(format, fmt, unit, string.Empty);

                        if (displayFormat == EDM.RecordingInterface.DisplayFormat.RealImaginary)
                        {
                            labelText = "Im";
                        }
                    }
                    else if ((rY != DisplayFormatY.Phase) && (rY != DisplayFormatY.UnwrapPhase))
                    {
                        // Each scaling adjusts the trailing "²" of the unit and then picks a
                        // suffix. RMS and the PSD forms may add the square through
                        // FormatUnitPowerString. Peak-peak, 0-peak and power RMS strip it.
                        switch (rScaling)
                        {
                            case _SpectrumScalingType.AMPLITUDE_RMS: //rms
                                // Octave or not, RMS adds the power marker only when the unit does
                                // not already end with ")²"; the label then ends with "(RMS)".
                                if (fProperty.octaveType <= 0 && !unit.EndsWith(")" + powerString))
                                {
                                    FormatUnitPowerString(ref unit, powerString, rScaling);
                                }
                                else if (fProperty.octaveType > 0)
                                {
                                    if (!unit.EndsWith(")" + powerString))
                                    {
                                        FormatUnitPowerString(ref unit, powerString, rScaling);
                                    }
                                }
                                labelText = string.Format(format, fmt, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.PEAK_TO_PEAK: //Peak-to-peak
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    if (unit.EndsWith(")" + powerString))
                                    {
                                        // Removes the single "²" character after the closing
                                        // bracket. For example, "(g)²" becomes "(g)", and with a
                                        // dB prefix the label is "dB (g) (peak-peak)".
                                        int lastIndex = unit.LastIndexOf(powerString);
                                        unit = unit.Remove(lastIndex, 1);
                                    }
                                }
                                labelText = string.Format(format, fmt, unit, "(peak-peak)");
                                break;
                            case _SpectrumScalingType.AMPLITUDE_ZERO_TO_PEAK: //0-Peak
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    if (unit.EndsWith(")" + powerString))
                                    {
                                        int lastIndex = unit.LastIndexOf(powerString);
                                        unit = unit.Remove(lastIndex, 1);
                                    }
                                }
                                // Spider sine 0-peak labels leave out the "(0-peak)" suffix and
                                // show only the prefix and unit.
                                if (Properties.liveSignalType == LiveSignalType.SpiderSine)
                                {
                                    labelText = string.Format("{0} {1}", fmt, unit);
                                }
                                else
                                {
                                    labelText = string.Format(format, fmt, unit, "(0-peak)");
                                }
                                break;
                            // Strips the trailing square like peak-peak does, then labels the
                            // result "(RMS)".
                            case _SpectrumScalingType.POWER_RMS:     // RMS²
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    if (unit.EndsWith(")" + powerString))
                                    {
                                        // 因为Power要使用RMS，之前的Unit中已经有了Power RMS。所以将之前的诺么去掉，替换为RMS
                                        int lastIndex = unit.LastIndexOf(powerString);
                                        unit = unit.Remove(lastIndex, 1);
                                    }
                                }
                                labelText = string.Format(format, fmt, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.POWER_SPECTRAL_DENSITY:     // "/ Hz"
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    // The square is added only when the unit has neither ")²" nor
                                    // a "^2" form. The label ends with "/ Hz".
                                    if (unit.LastIndexOf(")" + powerString) == -1
                                        && (rY != DisplayFormatY.Phase)
                                        && (rY != DisplayFormatY.UnwrapPhase))
                                    {
                                        if (unit.IndexOf("^2") == -1)
                                        {
                                            FormatUnitPowerString(ref unit, powerString, rScaling);
                                        }
                                    }
                                }
                                labelText = string.Format(format, fmt, unit, @"/ Hz");
                                break;
                            // Same square rule as plain PSD, but the suffix is "* S / Hz".
                            case _SpectrumScalingType.POWER_SPECTRAL_DENSITY_AUTOSPECTRUM:
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    if (unit.LastIndexOf(")" + powerString) == -1
                                        && (rY != DisplayFormatY.Phase)
                                        && (rY != DisplayFormatY.UnwrapPhase))
                                    {
                                        if (unit.IndexOf("^2") == -1)
                                        {
                                            FormatUnitPowerString(ref unit, powerString, rScaling);
                                        }
                                    }
                                }
                                labelText = string.Format(format, fmt, unit, @"* S / Hz");
                                break;
                            // The square-root forms put the unit and its PSD suffix inside
                            // Sqrt(...). With unit "(g)²" and no prefix, this gives "Sqrt((g)² * S
                            // / Hz)" after trimming.
                            case _SpectrumScalingType.SQRT_POWER_SPECTRAL_DENSITY_AUTOSPECTRUM:
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    if (unit.LastIndexOf(")" + powerString) == -1
                                        && (rY != DisplayFormatY.Phase)
                                        && (rY != DisplayFormatY.UnwrapPhase))
                                    {
                                        if (unit.IndexOf("^2") == -1)
                                        {
                                            FormatUnitPowerString(ref unit, powerString, rScaling);
                                        }
                                    }
                                }
                                string unitPPSD = string.Format(@"{0} {1}", unit, @"* S / Hz");
                                labelText = string.Format("{0} Sqrt({1})", fmt, unitPPSD);
                                break;
                            case _SpectrumScalingType.SQRT_POWER_SPECTRAL_DENSITY:
                                if (!string.IsNullOrEmpty(powerString))
                                {
                                    if (unit.LastIndexOf(")" + powerString) == -1
                                        && (rY != DisplayFormatY.Phase)
                                        && (rY != DisplayFormatY.UnwrapPhase))
                                    {
                                        if (unit.IndexOf("^2") == -1)
                                        {
                                            FormatUnitPowerString(ref unit, powerString, rScaling);
                                        }
                                    }
                                }
                                string unitPSD = string.Format(@"{0} {1}", unit, @"/ Hz");
                                labelText = string.Format("{0} Sqrt({1})", fmt, unitPSD);
                                break;
                            // Any other scaling gives prefix and unit with no suffix.
                            default:
                                labelText = string.Format(format, fmt, unit, string.Empty);
                                break;
                        }
                    }
                    else
                    {
                        // Phase labels come out as "Unwrap Phase (Degree)" or, with an empty
                        // prefix, "(Degree)" after trimming.
                        labelText = string.Format(@"{0} {1}", fmt, unit);
                    }

                    // Any label that contains "%" is reduced to "%" alone, so the prefix and
                    // suffix are dropped.
                    if (labelText.IndexOf(@"%") > -1)
                    {
                        labelText = @"%";
                    }

                    return labelText.TrimStart();
                }
                else
                {
                    // Dimensions other than 0, 1 and 2 get an empty label in this branch.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A call with no arguments binds to this overload rather than to the one with the optional
        /// parameter. It passes NONE, so the signal's own octave type is used.
        /// </summary>
        public DisplayFormat SetDisplayFormatAsDefault()
        {
            return SetDisplayFormatAsDefault(_APSOctaveType.NONE);
        }

        /// <summary>
        /// Only frequency signals get a default. Others return Unknown and leave DisplayFormat
        /// unchanged. The manager's chosen format is written into DisplayFormat and that property
        /// is returned.
        /// </summary>
        public DisplayFormat SetDisplayFormatAsDefault(_APSOctaveType apsOctaveType = _APSOctaveType.NONE)
        {
            if (Type != SignalType.Frequency) return DisplayFormat.Unknown;

            DisplayFormat rDF;
            DisplayFormatX rX;
            DisplayFormatY rY;
            _SpectrumScalingType rScaling;

            FrequencyDomainSignalProperties fProperty = Properties as FrequencyDomainSignalProperties;

            if (Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal)
            {
                // Octave-trace and SLM signals are looked up as non-histogram with octave type 0,
                // whatever their frequency properties hold.
                RecordingManager.Manager.GetDisplayFormatDefaultSettings(Properties.NvhType, false, 0
                    , out rDF, out rX, out rY, out rScaling, this);
            }
            else
            {
                // An APS octave type overrides the signal's octave type only for Order signals.
                // For example, Order with a non-NONE APS type uses (int)apsOctaveType, while
                // Spectrum keeps fProperty.octaveType.
                int octaveType = fProperty.NvhType == Common._NVHType.Order && apsOctaveType > _APSOctaveType.NONE ? (int)apsOctaveType : fProperty.octaveType;
                RecordingManager.Manager.GetDisplayFormatDefaultSettings(fProperty.NvhType, (Properties.isHistogram || Properties.isSLMHistogram)
                    , octaveType, out rDF, out rX, out rY, out rScaling, this);
            }
            DisplayFormat = rDF;

            return DisplayFormat;
        }

        /// <summary>
        /// Same lookup pattern, but it uses the spectrum export settings. The format is stored in
        /// DisplayFormat, and the local value from the manager is returned.
        /// </summary>
        public DisplayFormat UseSpectrumFormatExportSetting()
        {
            if (Type != SignalType.Frequency) return DisplayFormat.Unknown;

            DisplayFormat rDF;
            DisplayFormatY rY;
            _SpectrumScalingType rScaling;

            FrequencyDomainSignalProperties fProperty = Properties as FrequencyDomainSignalProperties;

            RecordingManager.Manager.GetSpectrumFormatExportSetting(fProperty.NvhType
                , (fProperty.isHistogram || fProperty.isSLMHistogram)
                , fProperty.octaveType, out rDF, out rY, out rScaling);

            DisplayFormat = rDF;

            return rDF;
        }

        /// <summary>
        /// Frequency and FFT signals use the whole block as one frame. Other signals keep blocks up
        /// to 1024 and cap larger ones, e.g. 1500 gives 1024 and 4096 gives 2048.
        /// </summary>
        protected int CalculateFrameSize()
        {
            ulong blockSize = Properties.BlockSize;

            if (Properties.SignalType == SignalType.Frequency || Properties.nvhType == _NVHType.FFT) return (int)blockSize;

            if (blockSize <= 1024)
            {
                return (int)blockSize;
            }
            else
            {
                // Limit the frame size to 1024 or 2048 according to the block size.
                return blockSize < 2048 ? 1024 : 2048;
            }
        }

        /// <summary>
        /// Null and empty strings are returned unchanged; anything else has surrounding white space
        /// removed.
        /// </summary>
        protected string TrimUnitString(string origUnit)
        {
            if (string.IsNullOrEmpty(origUnit))
            {
                return origUnit;
            }

            return origUnit.Trim();
        }

        /// <summary>
        /// Adds one signal's full ODS description to the instance. dataLength below zero means the
        /// row count comes from the frame size times the frame count. dataOffset is read as this
        /// signal's start position in the external data and is advanced past its values on return.
        /// </summary>
        protected void AddODSElementsFromSignal(ODSNVHATFXMLRecording myRecording,
            NVHODSInstance instance,
            ISignal signal,
            List<ChannelSensitivity> chnSens,
            long dataLength,
            ref long dataOffset)
        {
            double[] dXAxis = null;

            // For ODS ATF XML recordings, an NVH signal reuses the generation parameters of its
            // related submatrix's independent column. 3D signals use their X submatrix instead.
            // The array is cloned so that writing start, step and the log flag does not change the
            // source column.
            if (Recording is ODSNVHATFXMLRecording)
            {
                NVHSignal nvhSignal = this as NVHSignal;
                if (nvhSignal != null)
                {
                    AoSubmatrix relSmx;
                    if (this is NVH3DSignal)
                        relSmx = (this as NVH3DSignal).submatrix_x;
                    else
                        relSmx = nvhSignal.relatedSubmatrix;
                    AoLocalColumn localIndCol = relSmx.GetIndependentColumn();
                    dXAxis = localIndCol.GenerationParameters.Clone() as double[];
                }
            }

            SignalProperties prop = signal.Properties;

            AoExternalComponent relHeaderExtComp = null;
            AoExternalComponent relParamExtComp = null;

            AoPhysicalDimension xPhyDim;
            AoUnit xUnit;

            // The X unit is resolved with isXUnit set, and prop.xQuantity may be rewritten by the
            // parse.
            GetPhyDimAndUnit(prop.UnitX, ref prop.xQuantity, out xPhyDim, out xUnit, true, 0);

            // Index 0 stands for the X axis and 1 for the Y axis, in the units, quantities and
            // measurement quantities alike.
            xUnit.PhyDimentionIndex = 0;
            AoQuantity xNvhQuantity = new NVHQuantity();
            xNvhQuantity.Name = prop.xQuantity;
            AoMeasurementQuantity xNvhMeaQuan = new NVHMeasurementQuantity();
            xNvhMeaQuan.DataType = _DataType.DT_DOUBLE;
            xNvhMeaQuan.Quantity = xNvhQuantity;
            xNvhMeaQuan.Unit = xUnit;
            xNvhMeaQuan.UnitIndex = 0;
            xNvhMeaQuan.QuantityIndex = 0;

            // This changes the signal's own properties: frequency-domain properties with an
            // unknown type are marked as Frequency.
            if (prop is FrequencyDomainSignalProperties && prop.SignalType == SignalType.Unknown)
            {
                prop.signalType = SignalType.Frequency;
            }

            string yUnitName = prop.yUnit;
            // Live signals that have a default Y unit use it instead of yUnit.
            if (signal is ILiveSignal && !String.IsNullOrEmpty(prop.defaultUnitY))
            {
                yUnitName = prop.defaultUnitY;
            }

            // A "g" unit on a non-MASS quantity is spelled "g's" for the parse, e.g. "(g)" becomes
            // "(g's)". Replace changes every "g" in the string, not only the unit symbol.
            if (prop.yQuantity != "MASS" && (yUnitName == "g" || yUnitName.Contains("(g)")))
            {
                yUnitName = yUnitName.Replace("g", "g's");
            }

            // The parse below takes the quantity by ref and may change or clear it, so the
            // original is kept here to restore.
            string quantityName = prop.yQuantity;
            AoPhysicalDimension yPhyDim;
            AoUnit yUnit;
            GetPhyDimAndUnit(yUnitName, ref prop.yQuantity, out yPhyDim, out yUnit, false, 1);

            // Recover g string for ASAM standard.
            if (yUnitName.Contains("g's"))
            {
                yUnitName = yUnitName.Replace("g's", "g");
            }

            if (!string.IsNullOrEmpty(quantityName))
            {
                // The original quantity is put back when the parse cleared it or resolved only a
                // generic dimension, one whose name starts with "NVHPhysicalDimension".
                if (string.IsNullOrEmpty(prop.yQuantity) || yPhyDim.Name.StartsWith("NVHPhysicalDimension"))
                {
                    prop.yQuantity = quantityName;
                }
            }

            yUnit.PhyDimentionIndex = 1;
            AoQuantity yNvhQuantity = new NVHQuantity();
            yNvhQuantity.Name = prop.yQuantity;
            AoMeasurementQuantity yNvhMeaQuan = new NVHMeasurementQuantity();
            // Complex signals are stored as DT_COMPLEX and all others as DT_DOUBLE; the X axis is
            // always DT_DOUBLE.
            if (signal.IsComplexData)
            {
                yNvhMeaQuan.DataType = _DataType.DT_COMPLEX;
            }
            else
            {
                yNvhMeaQuan.DataType = _DataType.DT_DOUBLE;
            }
            yNvhMeaQuan.Quantity = yNvhQuantity;
            yNvhMeaQuan.Unit = yUnit;
            yNvhMeaQuan.Name = signal.Name;
            yNvhMeaQuan.QuantityIndex = 1;
            yNvhMeaQuan.UnitIndex = 1;

            // Create signalParamSet.
            CreateParamSet cps = new CreateParamSet();
            AoParameterSet signalParamSet = new NVHParameterSet();
            // Two parameter sets are filled from the same signal. This one is tied to the X
            // measurement quantity and the next one to the Y measurement quantity.
            cps.ImportFormSignal(signal, signalParamSet as NVHParameterSet);
            (signalParamSet as NVHParameterSet).MeaQuantity = xNvhMeaQuan;

            CreateParamSet cpsRel = new CreateParamSet();
            AoParameterSet relParamSet = new NVHParameterSet();
            cpsRel.ImportFormSignal(signal, relParamSet as NVHParameterSet);
            (relParamSet as NVHParameterSet).MeaQuantity = yNvhMeaQuan;

            AoSubmatrix smx = new NVHSubmatrix();
            smx.Measurement = myRecording.Measurement;

            ulong frameSize = signal.FrameSize;
            // Example: frameSize 1024, FrameCount 4 and dataLength -1 give 4096 rows and 4 frames.
            // With frameSize 0 and dataLength 1000, rows are counted in 512s, so there are 1000
            // rows and 1 frame. The frame count is never below 1.
            long indFramecount = dataLength < 0 ? (int)(frameSize * signal.FrameCount) : dataLength;
            long rowCount = frameSize > 0 ? (long)frameSize : 512;
            long frameCount = indFramecount / rowCount;
            smx.FrameCount = frameCount > 0 ? frameCount : 1;
            smx.NumberOfRows = indFramecount;

            AoLocalColumn indepCol = new NVHLocalColumn();
            smx.AddLocalColumns(indepCol);
            indepCol.Independent = 1;

            (indepCol as NVHLocalColumn).AxisType = NVHAxisType.NVH_axis_unknown;

            int octaveType = 0;

            if (prop is FrequencyDomainSignalProperties)
            {
                octaveType = (prop as FrequencyDomainSignalProperties).octaveType;
            }

            // Octave data of a spectral NVH type (neither NONE nor FFT) has explicit X values.
            // This, swept-sine FHIS and explicit X data switch the independent column to an
            // explicit sequence below.
            bool isBinarySignal = octaveType > 0 && this.Properties.nvhType != _NVHType.NONE && this.Properties.nvhType != _NVHType.FFT;

            // Octave bands give a varied X sequence and everything else a constant one, unless the
            // explicit case below overrides it.
            if (octaveType > 0)
                indepCol.SequenceType = seq_rep_enum.varied;
            else
                indepCol.SequenceType = seq_rep_enum.constant;

            xNvhMeaQuan.AddLocalColumns(indepCol);

            indepCol.MeasurementQuantityIndex = 0;
            indepCol.SubmatrixIndex = 0;

            if (isBinarySignal || this.Properties.isSweptSineFHIS || this.Properties.isXDataExplicit)
            {
                // Explicit X values are written to their own external component: 8-byte IEEE
                // doubles, one per block, starting at offset 0. It has the same file name as the Y
                // data component.
                indepCol.SequenceType = seq_rep_enum.explicit_seq;

                // createa the external component for the relationship files
                relHeaderExtComp = new AoExternalComponent();
                relHeaderExtComp.FilenameURL = string.Format("External__{0}", signal.Name);
                relHeaderExtComp.Length = indFramecount;
                relHeaderExtComp.ValueType = TypeSpec.ieeefloat8;
                relHeaderExtComp.BlockSize = 8;
                relHeaderExtComp.StartOffset = 0;
                relHeaderExtComp.ValuePerBlock = 1;
                relHeaderExtComp.Description = string.Format("Data of {0}", smx.Name);

                indepCol.ExternalComponent = relHeaderExtComp;
            }

            if (dXAxis == null)
            {
                // A fresh parameter array has 8 zeroed slots. Slot 0 is the X start, slot 1 the
                // step, and slot 2 is set to 1 for a logarithmic X axis.
                dXAxis = new double[8];
            }

            dXAxis[0] = signal.Properties.xStart;
            dXAxis[1] = signal.Properties.xStep;
            // This changes the signal's properties: VCS swept THD order signals with a Percentage
            // Y quantity are forced onto a log X axis.
            if (Properties.yQuantity == "Percentage" && Properties.isVCSSweptTHDSignal && Properties.NvhType == _NVHType.Order)
            {
                signal.Properties.xAxisLogFormat = true;
            }

            if (signal.Properties.xAxisLogFormat)
            {
                dXAxis[2] = 1;
            }
            indepCol.GenerationParameters = dXAxis;

            AoLocalColumn depCol = new NVHLocalColumn();
            smx.AddLocalColumns(depCol);
            depCol.Name = "Data_of_" + smx.Name;

            (depCol as NVHLocalColumn).AxisType = NVHAxisType.NVH_axis_yx;

            depCol.SequenceType = seq_rep_enum.explicit_seq;

            yNvhMeaQuan.AddLocalColumns(depCol);

            #region External Components revised
            // create the external component
            AoExternalComponent extComp = new AoExternalComponent();

            // The Y data component has one double per row. It starts at the caller's running
            // offset, so signals written one after another do not overlap.
            extComp.FilenameURL = string.Format("External__{0}", signal.Name);

            extComp.Length = indFramecount;
            extComp.ValueType = TypeSpec.ieeefloat8;
            extComp.BlockSize = 8;
            extComp.StartOffset = dataOffset;
            extComp.ValuePerBlock = 1;
            extComp.Description = string.Format("Data of {0}", smx.Name);
            // When X values are stored explicitly, the Y values are placed after them, one row
            // count further into the file.
            if (relHeaderExtComp != null) extComp.ValueOffset = indFramecount;

            // Example: dataOffset 0 and 4096 rows give StartOffset 0 here, and the next signal
            // starts at 4096.
            dataOffset += extComp.Length;

            depCol.ExternalComponent = extComp;

            #endregion

            // Octave type 0 and 2D are passed, so the MIME type here depends only on nvhType.
            AssignMeaQuanMimeTypeString(yNvhMeaQuan, signal.Properties.nvhType, 0, false);

            // Keep only the used unit in the physical dimension.
            for (int i = 0; i < xPhyDim.Units.Count; i++)
            {
                if (xPhyDim.Units[i] != xUnit)
                {
                    xPhyDim.Units.RemoveAt(i);
                    // Stepping the index back after RemoveAt keeps the next unit, which has
                    // shifted down, from being skipped.
                    i--;
                }
            }

            // Keep only the used unit in the physical dimension.
            for (int i = 0; i < yPhyDim.Units.Count; i++)
            {
                if (yPhyDim.Units[i] != yUnit)
                {
                    yPhyDim.Units.RemoveAt(i);
                    i--;
                }
            }
            // Create ChannelTable for (one dimention or none)
            if (chnSens == null || chnSens.Count == 0)
            {
                // Without sensitivities, an empty 8-slot channel table is added. A live signal may
                // also pass its tag on as the device master serial number.
                ChannelTable chl = new ChannelTable(8);
                instance.AddChannelTable(chl);

                // Not joint by channel equipment ，live signal will be joint by hardware. 
                if (this is ILiveSignal)
                {
                    if (tag != null)
                    {
                        NVHMeasurement measurement = instance.Measurement as NVHMeasurement;
                        if (measurement != null)
                        {
                            if (measurement.Device != null)
                            {
                                try
                                {
                                    // Only support int
                                    measurement.Device.MasterSN = (ulong)System.Convert.ToInt32(tag.ToString());
                                    tag = null;
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine(e.Message);
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                // The table has one slot per sensitivity, but only entries with an EquipmentPart
                // fill a slot and advance i. Filled slots are packed at the front and any left
                // over stay at their defaults.
                SpiderChannelTable chl = new SpiderChannelTable(chnSens.Count);

                int i = 0;
                foreach (ChannelSensitivity chs in chnSens)
                {
                    if (chs.EquipmentPart != null)
                    {
                        if (chs.Quantity != null)
                        {
                            // The unit is switched to the currently selected engineering unit
                            // first, so that the factor and unit name copied below match it.
                            chs.ChangeUnit(SensitivityController.GetSelectedEU(chs.Quantity));
                        }

                        chl.ChannelTableElems[i].fCalibGain = chs.EquipmentPart.CalibGain;
                        chl.ChannelTableElems[i].fCalibOffset = chs.EquipmentPart.CalibOffset;
                        chl.ChannelTableElems[i].nChannelID = (int)chs.EquipmentPart.ChannelID;
                        chl.ChannelTableElems[i].nChannelStatus = (int)chs.EquipmentPart.ChannelStatus;
                        chl.ChannelTableElems[i].nInputRange = (int)chs.EquipmentPart.InputRange;
                        chl.ChannelTableElems[i].fHighPassFreq = chs.EquipmentPart.SampleRate;
                        chl.ChannelTableElems[i].fSensitivity = chs.Sensitivity;
                        chl.ChannelTableElems[i].nReserved0 = chs.EquipmentPart.SensorRange;   // FXT变成了Sensor Range
                        chl.ChannelTableElems[i].fFlagIntDiff = chs.EquipmentPart.Intergration; // FXT变成了 SecondIntergration Status
                        chl.ChannelTableElems[i].fWeighting = chs.EquipmentPart.Weighting;

                        chl.ChannelTableElems[i].Unit.name = ((chs.Quantity == null) ? "" : SensitivityController.GetSelectedEU(chs.Quantity).Name);
                        chl.ChannelTableElems[i].Unit.phys_Dimension = (int)chs.EquipmentPart.PhyDimensionIndex;
                        chl.ChannelTableElems[i].Unit.factor = chs.Factor;
                        chl.ChannelTableElems[i].Unit.offset = chs.EquipmentPart.EUOffset;

                        chl.ChannelTableElems[i].Quantity.name = chs.EquipmentPart.QuantityName;
                        chl.ChannelTableElems[i].Quantity.default_datatype = (int)chs.EquipmentPart.DtType;
                        chl.ChannelTableElems[i].Quantity.default_rank = (int)chs.EquipmentPart.Rank;

                        chl.ChannelTableElems[i].PhysicalDimension.len = chs.EquipmentPart.Len;
                        chl.ChannelTableElems[i].PhysicalDimension.mas = chs.EquipmentPart.Mas;
                        chl.ChannelTableElems[i].PhysicalDimension.tim = chs.EquipmentPart.Tim;
                        chl.ChannelTableElems[i].PhysicalDimension.cur = chs.EquipmentPart.Cur;
                        chl.ChannelTableElems[i].PhysicalDimension.temp = chs.EquipmentPart.Temp;
                        chl.ChannelTableElems[i].PhysicalDimension.mol = chs.EquipmentPart.Mol;
                        chl.ChannelTableElems[i].PhysicalDimension.lum = chs.EquipmentPart.Lum;
                        chl.ChannelTableElems[i].PhysicalDimension.angle = chs.EquipmentPart.Angle;

                        chl.ChannelTableElems[i].Label = chs.EquipmentPart.LabelTitle;
                        chl.ChannelTableElems[i].nChannelType = (int)chs.EquipmentPart.ChannelType;

                        i++;
                    }
                }

                instance.AddChannelTable(chl);

                // Update instance's measurement equipments name.
                if (instance.Measurement != null)
                {
                    // Each equipment part takes the name of the first sensitivity whose channel ID
                    // matches its own. Parts without a match keep their name.
                    foreach (AoTestEquipmentAbstract ae in instance.Measurement.Equipments)
                    {
                        NVHTestEquipmentPart nvhep = ae as NVHTestEquipmentPart;
                        if (nvhep != null)
                        {
                            foreach (ChannelSensitivity chs in chnSens)
                            {
                                if (chs.EquipmentPart != null)
                                {
                                    if (nvhep.ChannelID == chs.EquipmentPart.ChannelID)
                                    {
                                        nvhep.Name = chs.EquipmentPart.Name;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Update instance's ActionDevice ，which is used to relate upper projects whose Master number is same as devices
                try
                {
                    NVHMeasurement hetMeasurement = instance.Measurement as NVHMeasurement;

                    if (hetMeasurement != null)
                    {
                        if (hetMeasurement.Device != null)
                        {
                            foreach (ChannelSensitivity chs in chnSens)
                            {
                                // Default channel
                                if (chs.EquipmentPart == null) { continue; }

                                // Takes the master serial from the first measurement of this
                                // sensitivity's equipment that has a device with a nonzero serial.
                                // First throws when none qualifies; the catch below traces the
                                // message and ends the search.
                                NVHMeasurement nvhMea = chs.EquipmentPart.Measurements
                                        .Select(m => m as NVHMeasurement)
                                        .First(m => m != null && m.Device != null && m.Device.MasterSN != 0);

                                if (nvhMea != null)
                                {
                                    hetMeasurement.Device.MasterSN = nvhMea.Device.MasterSN;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }

            // Registers everything built above on the instance. The Y measurement quantity is
            // added before the X one.
            instance.AddPhysicalDimension(xPhyDim);
            instance.AddPhysicalDimension(yPhyDim);
            instance.AddUnit(xUnit);
            instance.AddUnit(yUnit);
            instance.AddQuantity(xNvhQuantity);
            instance.AddQuantity(yNvhQuantity);
            instance.AddMeasurementQuantity(yNvhMeaQuan);
            instance.AddMeasurementQuantity(xNvhMeaQuan);
            instance.AddSubmatrix(smx);

            instance.AddParameterSet(signalParamSet);
            instance.AddParameterSet(relParamSet);
        }

        /// <summary>
        /// Resolves the physical dimension and the unit for a unit name.
        /// </summary>
        /// <param name="quantityName">quantityName, updated for multiply save.</param>
        protected void GetPhyDimAndUnit(string unitName, ref string quantityName
            , out AoPhysicalDimension pd, out AoUnit unit, bool isXUnit, int dimension)
        {
            // The unit text is normalised before parsing, and unitName is left unchanged.
            string un = unitName;
            bool isStandardQuantity = true;

            // THD psd ... in g's need to be g unit.
            if (un == "g" && quantityName == CommonConstant.WellKnownAcceleration)
            {
                un = "g's";
            }

            if (un != null && un.Contains("millisecond"))
            {
                // Every "millisecond" becomes "ms", e.g. "millisecond" becomes "ms".
                un = un.Replace("millisecond", "ms");
            }

            string yQTmp = quantityName;

            double offset, factor;

            // Resolves the physical dimension, factor and offset. Both the unit text and the
            // quantity may be rewritten.
            SensitivityController.ParseUnitEx(ref un, ref quantityName, out pd, out factor, out offset);

            if (isXUnit && !string.IsNullOrEmpty(quantityName))
            {
                // An X unit with a known quantity is taken from SensitivityController at index 0,
                // and the signal's own ODS unit is ignored.
                unit = SensitivityController.GetUnit(quantityName, 0);
            }
            else
            {
                if (this is NVHSignal)
                {
                    // NVH signals supply their own ODS unit for the axis. Their physical dimension
                    // replaces the parsed one only when it is not null.
                    unit = (this as NVHSignal).GetODSUnit(dimension);

                    Type _type = GetType();
                    if (!typeof(NVHSignal).IsAssignableFrom(_type))
                        quantityName = (this as NVHSignal).GetODSQuantity(dimension).Name;
                    pd = (this as NVHSignal).GetPhysicDimension(dimension) == null
                        ? pd : (this as NVHSignal).GetPhysicDimension(dimension);

                    // The cycle quantity is restored to the pre-parse value.
                    if (yQTmp == CommonConstant.WellKnownCycle)  // 不适用于角度
                        quantityName = yQTmp;

                }
                else
                {
                    // Using the temp ods unit.
                    unit = new NVHUnit();
                }
            }

            if (unit == null || String.IsNullOrEmpty(unit.Name))
            {
                // A unit with no name is filled from the parsed text, with "g's" turned back into
                // "g", e.g. "(g's)" becomes "(g)". Factor and offset come from the parse.
                if (un.Contains("g'" + "s"))
                {
                    unit.Name = un.Replace("g'" + "s", "g");
                }
                else if (isStandardQuantity)
                {
                    unit.Name = un;
                }
                else
                {
                    unit.Name = unitName;
                }

                unit.Factor = factor;
                unit.Offset = offset;
            }

            // Links the unit and its dimension both ways: the unit points at the dimension, and
            // the unit's Id is added to the dimension's UnitIds.
            unit.PhysDimention = pd;
            pd.UnitIds.Add(unit.Id);
        }

        protected void AssignMeaQuanMimeTypeString(AoMeasurementQuantity meaq, _NVHType type, int octaveType, bool is3D)
        {
            // Octave data always gets an octave-spectrum type, whatever its NVH type is, with a 3D
            // variant for 3D data.
            if (octaveType > 0)
            {
                if (is3D)
                {
                    meaq.MimeType = "application/x-asam.aomeasurementquantity.octavespectrum3D";
                }
                else
                {
                    meaq.MimeType = "application/x-asam.aomeasurementquantity.octavespectrum";
                }
            }
            else
            {
                // The MIME type depends on the type: streamed for time and FFT, spectrum for
                // magnitude-like types, and referenced spectrum for cross, complex, phase and FRF
                // types. Types not listed leave MimeType unchanged.
                switch (type)
                {
                    case _NVHType.NONE:
                    case _NVHType.FFT:

                        if (is3D)
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.streamed3D";
                        }
                        else
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.streamed";
                        }
                        break;
                    case _NVHType.TransferFunction:
                    case _NVHType.Coherence:
                    case _NVHType.Spectrum:
                    case _NVHType.Order:
                    case _NVHType.PSD:
                    case _NVHType.OrderDomain:
                        if (is3D)
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.spectrum3D";
                        }
                        else
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.spectrum";
                        }
                        break;
                    case _NVHType.CPSD:
                    case _NVHType.FRF:
                    case _NVHType.OrderComplex:
                    case _NVHType.OrderPhase:
                    case _NVHType.CrossOrderComplex:
                    case _NVHType.Trace:
                    case _NVHType.RelOrderComplex:
                    case _NVHType.RelOrderPhase:
                    case _NVHType.FRFComposite:
                    case _NVHType.RefOrderComplex:
                        if (is3D)
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.referencedspectrum3D";
                        }
                        else
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.referencedspectrum";
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Returns whether the signal can be exported to the given recording type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual bool CanExport(RecordingType type)
        {
            // Only ODS ATF XML returns true. All other formats, Unknown and any unlisted value
            // return false; derived signals can override this.
            switch (type)
            {
                case RecordingType.ODS_ATF_XML:
                    return true;
                case RecordingType.ODS_ATF_CLA:
                case RecordingType.ODS_ATF_BIN:
                case RecordingType.ODS_ATF_REMOTE_BIN:
                case RecordingType.UFF_ASCII:
                case RecordingType.UFF_BINARAY:
                case RecordingType.ASCII:
                case RecordingType.CSV:
                case RecordingType.MATLAB:
                case RecordingType.TDM:
                case RecordingType.TDMS:
                case RecordingType.WAV:
                case RecordingType.PACIFIC_RAW:
                case RecordingType.SAVEPOINT:
                case RecordingType.Image:
                case RecordingType.ODS_ATF_XML_BLOCK:
                case RecordingType.UNKNOWN:
                    return false;
                default:
                    return false;
            }
        }
    }
}
