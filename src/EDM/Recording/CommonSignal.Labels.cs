/*
 * Builds the axis-label and unit strings shown for a signal's plots. GetActualUnit starts from the
 * stored unit of a dimension and, for dimension 1, swaps in a different unit. It uses
 * GetSelectedAVDUnit or GetSelectedStrainStressUnit when an integration or strain-conversion mode
 * is set, and splits and rebuilds ratio units for slant overall-level signals with
 * GetSymmetryIndexByUnit. FormatLabel and FormatVDCPowerPlotLabel take that unit and wrap it in a
 * prefix chosen by the Y display format and a suffix chosen by the spectrum scaling.
 * FormatUnitPowerString adds the squared sign to the unit where needed. The overloads without mode
 * arguments read the signal's own sigProperties and displayFormat.
 */
using System;
using Common;
using EDM.RecordingInterface;
using System.Collections.Generic;

namespace EDM.Recording
{
    /// <summary>
    /// Defines the methods to access ODS and ETI part of one signal in ATFX file.
    /// </summary>
    public abstract partial class CommonSignal : ISignal
    {
        #region public methods and property

        /// <summary>
        /// Format the label of a VDC power plot.
        /// </summary>
        /// <param name="label">The label that will be displayed in front of the unit.</param>
        /// <param name="dimension">The dimension to query.</param>
        /// <returns>label of the signal</returns>
        public string FormatVDCPowerPlotLabel(string label, int dimension)
        {
            // Each branch below assigns result, so the empty start value is only a default.
            string result = string.Empty;
            string unit = GetUnit(dimension);
            // An empty stored unit gives an empty label for every dimension, whatever label text
            // was passed.
            if (string.IsNullOrEmpty(unit)) return string.Empty;

            // Time signals produce "label (unit)" on dimension 0 and the unit, possibly
            // dB-prefixed, on dimension 1; other dimensions get an empty label.
            if (this.signalType == SignalType.Time)
            {
                if (dimension == 0)
                {
                    // Argument {1} is the label and {0} is the unit, so label "Time" with unit "s"
                    // gives "Time (s)".
                    result = string.Format("{1} ({0})", unit, label);
                }
                else if (dimension == 1)
                {
                    // Octave traces, SLM time traces and SLM signals are level data, so their Y
                    // label is shown in dB.
                    if (Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal)
                    {
                        // LastIndexOf returns the index of the ")" of a closing ")²"; it must sit
                        // at Length - 2 for the pair to end the string.
                        int pos = unit.LastIndexOf(")²");
                        if (pos > -1 && pos == unit.Length - 2)
                        {
                            // Only the trailing "²" is removed and the parentheses stay, so
                            // "(Pa)²" becomes "(Pa)" and the label becomes "dB (Pa)".
                            unit = unit.Substring(0, unit.Length - 1);
                        }
                        result = string.Format("dB {0}", unit);
                    }
                    else
                    {
                        // Other time signals show the bare unit on the Y axis.
                        result = string.Format("{0}", unit);
                    }
                }
                else
                {
                    result = string.Empty;
                }
            }
            else
            {
                // Non-time signals use "label (unit)" on dimension 0, the raw unit on dimension 2,
                // and a full spectrum label on dimension 1.
                if (dimension == 0)
                {
                    result = string.Format("{1} ({0})", unit, label);
                }
                else if (dimension == 2)
                {
                    result = unit;
                }
                else if (dimension == 1)
                {
                    DisplayFormatX dfX;
                    _SpectrumScalingType sst;
                    DisplayFormatY dfY;
                    // signalProperties is read only in the RMS branch, for its octave type.
                    FrequencyDomainSignalProperties signalProperties = this.Properties as FrequencyDomainSignalProperties;
                    // GetFormat splits the combined display format into X format, Y format and
                    // spectrum scaling.
                    CommonRecording.GetFormat(out dfX, out dfY, out sst, displayFormat);
                    // The scaling from GetFormat is replaced here, so the scaling switch below
                    // always takes its RMS_RMS branch.
                    sst = _SpectrumScalingType.RMS_RMS;
                    // The default layout is prefix, unit and scaling suffix separated by single
                    // spaces.
                    string labelFormat = "{0} {1} {2}";
                    string prefix = string.Empty;
                    // "²" is the power sign that the scaling cases add to or remove from the unit.
                    string power = "²";

                    switch (dfY)
                    {
                        // Magnitude and dB magnitude have no prefix, and the format drops the
                        // space after it, so the label starts directly with the unit.
                        case DisplayFormatY.Mag:
                        case DisplayFormatY.dBMag:
                            prefix = "";
                            labelFormat = "{0}{1} {2}";
                            break;
                        case DisplayFormatY.LogMag:
                            prefix = "Log";
                            break;
                        case DisplayFormatY.Real:
                            prefix = "Real";
                            break;
                        case DisplayFormatY.Imaginary:
                            prefix = "Imaginary";
                            break;
                        // Phase labels always show degrees; clearing power stops the scaling cases
                        // from adding or removing a square.
                        case DisplayFormatY.Phase:
                            prefix = "Phase";
                            unit = "(Degree)";
                            power = string.Empty;
                            break;
                        case DisplayFormatY.UnwrapPhase:
                            prefix = "Unwrap Phase";
                            unit = "(Degree)";
                            power = string.Empty;
                            break;
                    }

                    // A prefix already present in the unit, compared case-insensitively, is
                    // dropped so it is not shown twice; an empty prefix matches at index 0 and
                    // stays empty.
                    if (unit.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        prefix = string.Empty;
                    }

                    // Overall-level NVH signals get no scaling suffix; the empty third argument
                    // leaves a trailing space in the label.
                    if (Properties.nvhType == _NVHType.SingleOrderOverallLevel || Properties.nvhType == _NVHType.SlantOverallLevel)
                    {
                        result = string.Format(labelFormat, prefix, unit, string.Empty);
                    }
                    else
                    {
                        switch (sst)
                        {
                            case _SpectrumScalingType.RMS:
                                // The square is added only for non-octave data (octaveType zero or
                                // below) and only when the unit has no "²" yet, so "g" becomes
                                // "g²".
                                if (signalProperties.octaveType <= 0 && unit.LastIndexOf(power) == -1)
                                {
                                    unit += power;
                                }
                                result = string.Format(labelFormat, prefix, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.PeakPeak:
                                if (!string.IsNullOrEmpty(power))
                                {
                                    // For peak-peak, a unit that ends in ")²" loses only the "²";
                                    // e.g. "(m/s)²" becomes "(m/s)".
                                    if (unit.EndsWith(")" + power))
                                    {
                                        int pos = unit.LastIndexOf(power);
                                        unit = unit.Remove(pos, 1);
                                    }
                                }
                                result = string.Format(labelFormat, prefix, unit, "(peak-peak)");
                                break;
                            // Peak scaling removes the square the same way as peak-peak and
                            // differs only in its "(peak)" suffix.
                            case _SpectrumScalingType.Peak:
                                if (!string.IsNullOrEmpty(power))
                                {
                                    if (unit.EndsWith(")" + power))
                                    {
                                        int pos = unit.LastIndexOf(power);
                                        unit = unit.Remove(pos, 1);
                                    }
                                }
                                result = string.Format(labelFormat, prefix, unit, "(peak)");
                                break;
                            // RMS_RMS strips a trailing ")²" square like the peak cases and uses
                            // the "(RMS)" suffix.
                            case _SpectrumScalingType.RMS_RMS:
                                if (!string.IsNullOrEmpty(power))
                                {
                                    if (unit.EndsWith(")" + power))
                                    {
                                        int pos = unit.LastIndexOf(power);
                                        unit = unit.Remove(pos, 1);
                                    }
                                }
                                result = string.Format(labelFormat, prefix, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.UnitSquare_OnHertz:
                                // For power spectral density the square is added only if the unit
                                // has neither "²" nor a "^2" notation, e.g. "g" with Mag gives "g²
                                // / (Hz)".
                                if (!string.IsNullOrEmpty(power) && unit.LastIndexOf(power) == -1 &&
                                    dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                                {
                                    if (unit.IndexOf("^2") == -1) unit += power;
                                }
                                result = string.Format(labelFormat, prefix, unit, "/ (Hz)");
                                break;
                            // Energy spectral density uses the same square rule as the density
                            // case above and adds "* S / (Hz)".
                            case _SpectrumScalingType.UnitSquare_S_OnHertz:
                                if (!string.IsNullOrEmpty(power) && unit.LastIndexOf(power) == -1 &&
                                    dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                                {
                                    if (unit.IndexOf("^2") == -1) unit += power;
                                }
                                result = string.Format(labelFormat, prefix, unit, "* S / (Hz)");
                                break;
                            // Any other scaling shows prefix and unit with no suffix.
                            default:
                                result = string.Format(labelFormat, prefix, unit, string.Empty);
                                break;
                        }
                    }
                    // Any label that contains a percent sign is reduced to just "%".
                    if (result.IndexOf("%") > -1)
                    {
                        result = "%";
                    }
                }
                else
                {
                    result = string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// Get the actual unit of specific dimension, considering integration mode and strain conversion mode.
        /// </summary>
        /// <param name="dimension">The dimension to query.</param>
        /// <param name="iMode">The integration mode.</param>
        /// <param name="strainConversionMode">The strain conversion mode.</param>
        /// <param name="dfType">The display format.</param>
        /// <returns>The actual unit.</returns>
        public string GetActualUnit(int dimension, IntegrationMode iMode, StrainConversionMode strainConversionMode, DisplayFormat dfType)
        {
            // Only dimension 1 is changed below; every other dimension returns the stored unit as
            // is.
            string unit = GetUnit(dimension);
            if (dimension == 1)
            {
                // Slant overall-level signals carry a ratio unit, which is split at its separator
                // and rebuilt instead of being converted as a whole.
                if (Properties.NvhType == _NVHType.SlantOverallLevel)
                {
                    string left, right;
                    left = right = string.Empty;
                    // Inverse H signals show the ratio flipped, so numerator and denominator swap
                    // places.
                    if (Properties.IsInverseHSignal)
                    {
                        string avdUnit = string.Empty;
                        // For a unit whose two halves match, such as "g/g", an integration mode
                        // gives "(X)/(X)" with the selected unit X; in Default mode
                        // GetSelectedAVDUnit returns the empty input and the unit comes back
                        // unchanged.
                        if (isSymmetryByUnit(unit))
                        {
                            avdUnit = GetSelectedAVDUnit(avdUnit, iMode);
                            if (!string.IsNullOrEmpty(avdUnit)) unit = string.Format("({0})/({0})", avdUnit);
                            return unit;
                        }
                        // The split index is the middle of a symmetric unit, else the last "/(" or
                        // "/", and -1 when there is no separator.
                        int index = GetSymmetryIndexByUnit(unit);
                        if (index > -1)
                        {
                            right = unit.Substring(index + 1, unit.Length - index - 1);
                            left = unit.Substring(0, index);
                        }
                        // The halves are swapped: "N/g" splits at index 1 into left "N" and right
                        // "g" and becomes "(g)/(N)".
                        unit = string.Format("({0})/({1})", right, left);
                        if (iMode == IntegrationMode.Default)
                        {
                            return unit;
                        }
                        // With an integration mode the denominator, which was the original
                        // numerator, is replaced by the selected acceleration, velocity or
                        // displacement unit.
                        avdUnit = GetSelectedAVDUnit(avdUnit, iMode);
                        return string.Format("({0})/({1})", right, avdUnit);
                    }

                    // Without integration both halves are wrapped in parentheses only when they
                    // are non-empty and hold no "/" or "(", so "g/N" becomes "(g)/(N)" while
                    // "(m/s)/N" is returned unchanged.
                    if (iMode == IntegrationMode.Default)
                    {
                        int splitIndex = GetSymmetryIndexByUnit(unit);
                        left = right = string.Empty;
                        if (splitIndex > -1)
                        {
                            right = unit.Substring(splitIndex + 1, unit.Length - splitIndex - 1);
                            left = unit.Substring(0, splitIndex);
                        }
                        if (!string.IsNullOrEmpty(right) && !string.IsNullOrEmpty(left) && right.IndexOf('/') < 0 && left.IndexOf('/') < 0 && right.IndexOf('(') < 0 && left.IndexOf('(') < 0)
                        {
                            unit = string.Format("({0})/({1})", left, right);
                        }
                        return unit;
                    }

                    // The selected unit is given parentheses when it has none, so it can stand as
                    // either side of the ratio.
                    string selectedUnit = string.Empty;
                    selectedUnit = GetSelectedAVDUnit(selectedUnit, iMode);
                    if (!selectedUnit.StartsWith("("))
                    {
                        selectedUnit = "(" + selectedUnit + ")";
                    }
                    // Each half is parsed on its own to find its physical quantity; the dimension,
                    // scale and offset outputs are not used here.
                    int symmetryIndex = GetSymmetryIndexByUnit(unit);
                    left = right = string.Empty;
                    if (symmetryIndex > -1)
                    {
                        left = unit.Substring(0, symmetryIndex);
                        right = unit.Substring(symmetryIndex + 1, unit.Length - symmetryIndex - 1);
                        string parsedUnit = left;
                        string leftQuantity, rightQuantity;
                        ASAM.ODS.BaseModel.AoPhysicalDimension physicalDimension;
                        double scale, offset;
                        List<string> avdQuantities = new List<string>(3);
                        avdQuantities.AddRange(new string[] { "Acceleration", "Displacement", "Velocity" });
                        SensitivityController.ParseUnit(ref parsedUnit, out leftQuantity, out physicalDimension, out scale, out offset);
                        // A parsed unit of "g" is treated as acceleration whatever quantity
                        // ParseUnit reported for it.
                        if (parsedUnit == "g")
                        {
                            leftQuantity = Common.CommonConstant.WellKnownAcceleration;
                        }
                        parsedUnit = right;
                        SensitivityController.ParseUnit(ref parsedUnit, out rightQuantity, out physicalDimension, out scale, out offset);
                        if (parsedUnit == "g")
                        {
                            rightQuantity = Common.CommonConstant.WellKnownAcceleration;
                        }
                        // Only a half whose quantity is acceleration, displacement or velocity is
                        // replaced by the selected unit; the other half keeps its original text.
                        if (!string.IsNullOrEmpty(leftQuantity) && avdQuantities.Contains(leftQuantity)) left = selectedUnit;
                        if (!string.IsNullOrEmpty(rightQuantity) && avdQuantities.Contains(rightQuantity)) right = selectedUnit;
                        return string.Format("{0}/{1}", left, right);
                    }
                    // A unit with no separator is returned unchanged.
                    return unit;
                }

                // A tacho RPM stream shown in the RPM-frequency format is labelled in hertz; in
                // other formats it keeps its own unit.
                if (Properties.isTachoRPMStream)
                {
                    if (dfType == DisplayFormat.RPMFrequency)
                    {
                        unit = Common.CommonConstant.WellKnownHz;
                    }
                }
                else if (Properties.IsAdvLimitMomentSignal && (this is ISpiderLiveSignal || Properties.isLimitSignal))
                {
                    ASAM.ODS.NVH.NVHUnit displacementUnit = SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownDisplacement);
                    unit = unit + "*" + displacementUnit.Name;
                }
                else
                {
                    // Conversion is applied only when the integration mode asks for a quantity the
                    // signal does not already measure, tested by substring on the signal's
                    // quantity.
                    string quantity = GetQuantity(1);
                    bool convertAVD = (iMode == IntegrationMode.Acceleration && !quantity.Contains(Common.CommonConstant.WellKnownAcceleration))
                        || (iMode == IntegrationMode.Displacement && !quantity.Contains(Common.CommonConstant.WellKnownDisplacement))
                        || (iMode == IntegrationMode.Velocity && !quantity.Contains(Common.CommonConstant.WellKnownVelocity));
                    // AVD conversion takes precedence; the strain or stress conversion is checked
                    // only when no AVD conversion applies.
                    if (convertAVD)
                    {
                        unit = GetSelectedAVDUnit(unit, iMode);
                    }
                    else if ((strainConversionMode == StrainConversionMode.Strain && !quantity.Contains(Common.CommonConstant.WellKnownStrain))
                        || (strainConversionMode == StrainConversionMode.Stress && !quantity.Contains(Common.CommonConstant.WellKnownPressure)))
                    {
                        unit = GetSelectedStrainStressUnit(unit, strainConversionMode);
                    }
                }
            }
            return unit;
        }

        /// <summary>
        /// Get the actual unit of specific dimension with the signal's own settings.
        /// </summary>
        /// <param name="dimension">The dimension to query.</param>
        /// <returns>The actual unit.</returns>
        public string GetActualUnit(int dimension)
        {
            // Uses the signal's own integration mode, strain conversion mode and display format.
            return GetActualUnit(dimension, sigProperties.integrationMode, sigProperties.strainConversionMode, displayFormat);
        }
        #endregion

        #region protected members

        /// <summary>
        /// Get the selected unit of acceleration, velocity or displacement for the integration mode.
        /// </summary>
        /// <param name="unit">The default unit.</param>
        /// <param name="iMode">The integration mode.</param>
        /// <returns>The selected unit.</returns>
        protected string GetSelectedAVDUnit(string unit, IntegrationMode iMode)
        {
            // Default mode returns the input untouched, so callers that pass an empty string get
            // an empty result when no conversion is selected.
            if (iMode == IntegrationMode.Default)
            {
                return unit;
            }

            // VDC software mode reads the engineering unit chosen in the VDC settings; every other
            // mode reads the general selection.
            if (Common.SoftwareModeExtension.IsVDC(RecordingManager.Manager.SoftwareMode))
            {
                // Each integration mode maps to the selected unit of its own quantity; any other
                // mode value leaves the input unit unchanged.
                if (iMode == IntegrationMode.Acceleration)
                {
                    unit = string.Format("{0}", SensitivityController.GetVDCSelectedEU(Common.CommonConstant.WellKnownAcceleration).Name);
                }
                else if (iMode == IntegrationMode.Displacement)
                {
                    unit = string.Format("{0}", SensitivityController.GetVDCSelectedEU(Common.CommonConstant.WellKnownDisplacement).Name);
                }
                else if (iMode == IntegrationMode.Velocity)
                {
                    unit = string.Format("{0}", SensitivityController.GetVDCSelectedEU(Common.CommonConstant.WellKnownVelocity).Name);
                }
            }
            else
            {
                // Same mapping as the VDC branch, taken from the general unit selection.
                if (iMode == IntegrationMode.Acceleration)
                {
                    unit = string.Format("{0}", SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownAcceleration).Name);
                }
                else if (iMode == IntegrationMode.Displacement)
                {
                    unit = string.Format("{0}", SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownDisplacement).Name);
                }
                else if (iMode == IntegrationMode.Velocity)
                {
                    unit = string.Format("{0}", SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownVelocity).Name);
                }
            }
            return unit;
        }

        /// <summary>
        /// Get the selected unit of strain or stress for the strain conversion mode.
        /// </summary>
        /// <param name="unit">The default unit.</param>
        /// <param name="mode">The strain conversion mode.</param>
        /// <returns>The selected unit.</returns>
        protected string GetSelectedStrainStressUnit(string unit, StrainConversionMode mode)
        {
            // Default mode keeps the given unit.
            if (mode == StrainConversionMode.Default)
            {
                return unit;
            }

            // As for AVD units, VDC mode takes the unit from the VDC selection and other modes
            // from the general one.
            if (Common.SoftwareModeExtension.IsVDC(RecordingManager.Manager.SoftwareMode))
            {
                if (mode == StrainConversionMode.Strain)
                {
                    unit = string.Format("{0}", SensitivityController.GetVDCSelectedEU(Common.CommonConstant.WellKnownStrain).Name);
                }
                else if (mode == StrainConversionMode.Stress)
                {
                    // Stress is labelled with the selected pressure unit.
                    unit = string.Format("{0}", SensitivityController.GetVDCSelectedEU(Common.CommonConstant.WellKnownPressure).Name);
                }
            }
            else
            {
                if (mode == StrainConversionMode.Strain)
                {
                    unit = string.Format("{0}", SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownStrain).Name);
                }
                else if (mode == StrainConversionMode.Stress)
                {
                    // The non-VDC stress branch also uses the pressure quantity.
                    unit = string.Format("{0}", SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownPressure).Name);
                }
            }
            // A mode other than Strain or Stress leaves the unit as passed in.
            return unit;
        }

        /// <summary>
        /// Format label of unit to corresponding the display  style.
        /// </summary>
        /// <param name="label">The label that will be displayed in fron of the unit.</param>
        /// <param name="dimension">The dimension to query.</param>
        /// <param name="strainConversionMode">The strain conversion mode.</param>
        /// <param name="sigDataSetting">The SignalDataSetting, which contains DisplayFormat, IntegrationMode and others</param>
        /// <returns>label of the signal</returns>
        protected string FormatLabel(string label, int dimension, StrainConversionMode strainConversionMode, SignalDataSetting sigDataSetting)
        {
            // Any exception thrown while building the label makes the method return an empty
            // label.
            try
            {
                DisplayFormat displayFormat = sigDataSetting.DisplayFormat;
                IntegrationMode integMode = sigDataSetting.IntegrationMode;
                // Weighting and octave options come from the caller's setting; they are used only
                // for the dB prefix and the octave test below.
                _AcousticWeighting weightingType = sigDataSetting.WeightingType;
                _APSOctaveType optionOctaveType = sigDataSetting.APSOctaveType;
                // TrimEnd with an empty character array trims trailing white space from the unit.
                string unit = this.GetActualUnit(dimension, integMode, strainConversionMode, displayFormat).TrimEnd("".ToCharArray());
                // Swept THD signals are always labelled "%", even when they have no unit; the name
                // check runs before the empty-unit check for that reason.
                if (Name.Contains("Swept THD")) return "%";
                if (string.IsNullOrEmpty(unit)) return string.Empty;
                // A sound-level histogram's X axis is a level, so its unit is wrapped as
                // "dB(unit)" unless it already starts with "dB".
                if (dimension == 0 && this.Properties.isSLMHistogram && !unit.StartsWith("dB"))
                {
                    unit = string.Format("dB({0})", unit);
                }
                //SLM
                if (dimension == 0 && this.Properties.isSLMSignal)
                {
                    // The X axis of an SLM signal is always time: plain "Time" when a time format
                    // is set, otherwise "Time(...)" with the selected time unit.
                    if (CommonRecording.IsSetTimeFormat)
                    {
                        unit = "Time";
                    }
                    else
                    {
                        unit = string.Format("Time({0})", GetDisplayUnit(SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownTime).Name, dimension));
                    }
                    return unit;
                }
                // Plain time signals; octave traces, SLM time traces and SLM signals go to the
                // spectrum path instead.
                if (this.signalType == SignalType.Time && (!this.Properties.isOctaveTrace && !this.Properties.isSLMTimeTrace && !Properties.isSLMSignal))
                {
                    if (dimension == 0)
                    {
                        // Shock time data shown by sample points gets a fixed axis title.
                        if (this.Properties.isShockTimeWithPoints) return "Time (Points)";
                        // In Spider mode with a time format set, the caller's label is used alone,
                        // without a unit.
                        if (CommonRecording.IsSetTimeFormat && Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode)) return label;
                        // Parentheses are added only when the unit has none, so label "Time" with
                        // display unit "s" gives "Time (s)".
                        return string.Format(unit.Contains("(") ? "{1} {0}" : "{1} ({0})", GetDisplayUnit(unit, dimension), label);
                    }
                    else if (dimension == 1)
                    {
                        // Divided-average signals are ratios of the same unit, e.g. "g/g".
                        if (Properties.isDivAvgSignal)
                        {
                            return string.Format("{0}/{0}", unit);
                        }
                        return string.Format("{0}", unit);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // In real/imaginary display the two axes are simply "Re" and "Im"; dimension 2
                    // falls through to the code below.
                    if (displayFormat == DisplayFormat.RealImaginary)
                    {
                        if (dimension == 0) return "Re";
                        if (dimension == 1) return "Im";
                    }

                    if (dimension == 0)
                    {
                        // In Spider mode an RPM or Order Z-axis quantity overrides the unit; an
                        // empty label gives the display unit on its own.
                        if (Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode))
                        {
                            if (sigDataSetting.ZAxisQuantity == ZAxisQuantity.Rpm)
                            {
                                return string.Format("{1} ({0})", "RPM", label);
                            }
                            if (sigDataSetting.ZAxisQuantity == ZAxisQuantity.Order)
                            {
                                return string.Format("{1} ({0})", "Order", label);
                            }

                            return label == "" ? GetDisplayUnit(unit, dimension) : string.Format("{1} ({0})", GetDisplayUnit(unit, dimension), label);
                        }

                        // A label of "RPM" or "Order" is used as the whole axis title without a
                        // unit; any other label gets "label (unit)", or the unit alone when the
                        // label is empty.
                        switch (label)
                        {
                            case "RPM":
                                return "RPM";
                            case "Order":
                                return "Order";
                            default:
                                return (!string.IsNullOrEmpty(label)) ? string.Format("{1} ({0})", GetDisplayUnit(unit, dimension), label) : GetDisplayUnit(unit, dimension);
                        }
                    }
                    else if (dimension == 2)
                    {
                        // Dimension 2 shows the raw unit.
                        return unit;
                    }
                    else
                    {
                        if (dimension == 1)
                        {
                            DisplayFormatX dfX;
                            _SpectrumScalingType sst;
                            DisplayFormatY dfY;
                            FrequencyDomainSignalProperties signalProperties = this.Properties as FrequencyDomainSignalProperties;
                            // GetFormat splits the display format into X format, Y format and
                            // spectrum scaling used below.
                            CommonRecording.GetFormat(out dfX, out dfY, out sst, displayFormat);

                            // A recording that is null counts as not UFF.
                            bool isUFF = this.Recording != null && (this.Recording.RecordingProperty.RecordingType == RecordingType.UFF_ASCII || this.Recording.RecordingProperty.RecordingType == RecordingType.UFF_BINARAY);
                            // For UFF recordings the scaling follows the stored spectrum format
                            // instead of the display format; other spectrum formats keep the
                            // scaling from GetFormat.
                            if (isUFF)
                            {
                                switch (signalProperties.SpectrumFormat)
                                {
                                    case _SpectrumFormat.MagnitudeSpectrum:
                                        sst = _SpectrumScalingType.RMS;
                                        break;
                                    case _SpectrumFormat.PowerSpectrumDensity:
                                        sst = _SpectrumScalingType.UnitSquare_OnHertz;
                                        break;
                                    case _SpectrumFormat.EnergySpectrumDensity:
                                        sst = _SpectrumScalingType.UnitSquare_S_OnHertz;
                                        break;                                    
                                }
                            }
                            string labelFormat = "{0} {1} {2}";
                            string prefix = string.Empty;
                            string postfix = string.Empty;
                            string power = "²";

                            // Swept THD spectra read "dB" in dB formats and "%" in every other
                            // format.
                            if (Properties.isVCSSweptTHDSignal)
                            {
                                if (dfY == DisplayFormatY.dB || dfY == DisplayFormatY.dBMag) return "dB";
                                return "%";
                            }
                            // Error spectra are ratios of the signal's own unit, e.g. "g/g".
                            if (Properties.isVCSErrorSpectra)
                            {
                                return unit + "/" + unit;
                            }

                            bool isDB = false;
                            // Data counts as octave when the octave type is positive, or for an
                            // APS signal whose octave option is above no octave; a null
                            // signalProperties makes it false.
                            bool isOctave = signalProperties != null && (signalProperties.octaveType > 0 || (Properties.nvhType == _NVHType.APS && optionOctaveType > _APSOctaveType.aposNoOctave));
                            switch (dfY)
                            {
                                case DisplayFormatY.Mag:
                                    prefix = "Mag";
                                    break;
                                case DisplayFormatY.dBMag:
                                    string strWeight = "";
                                    // "(A)" is shown when A-weighting is requested, or when the
                                    // request is dBV or unknown and the signal itself is
                                    // A-weighted; isDB records this for the unit test below.
                                    if (((weightingType == _AcousticWeighting.dBV || weightingType == _AcousticWeighting.unknown) && Properties.weightingType == _AcousticWeighting.dBA)
                                        || weightingType == _AcousticWeighting.dBA)
                                    {
                                        strWeight = "(A)";
                                        isDB = true;
                                    }
                                    // The dB prefix is followed by the reference string
                                    // SensitivityController gives for this dimension's quantity.
                                    prefix = "dB" + strWeight + SensitivityController.GetFormateddBRefString(GetQuantity(dimension));
                                    break;
                                case DisplayFormatY.LogMag:
                                    prefix = "LogMag";
                                    break;
                                case DisplayFormatY.Real:
                                    prefix = "Real";
                                    break;
                                case DisplayFormatY.Imaginary:
                                    prefix = "Imaginary";
                                    break;
                                case DisplayFormatY.Phase:
                                    prefix = "Phase";
                                    unit = "(Degree)";
                                    power = string.Empty;
                                    break;
                                case DisplayFormatY.UnwrapPhase:
                                    prefix = "Unwrap Phase";
                                    unit = "(Degree)";
                                    power = string.Empty;
                                    break;
                                // Histogram frequency replaces the unit with the word "Frequency"
                                // and uses no prefix.
                                case DisplayFormatY.HistFreq:
                                    unit = "Frequency";
                                    break;
                                case DisplayFormatY.HistNormalized:
                                case DisplayFormatY.HistCumulative:
                                    break;
                                case DisplayFormatY.Phons:
                                    prefix = "Phon";
                                    break;
                                case DisplayFormatY.Sones:
                                    prefix = "Sone";
                                    break;
                            }

                            // When the unit already contains the prefix text, case-insensitively,
                            // the prefix is dropped to avoid showing it twice.
                            if (unit.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                prefix = string.Empty;
                            }
                            else if (isDB && unit.IndexOf(prefix.Replace("(A)", ""), StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                unit = unit.Replace("dB", prefix);
                                prefix = string.Empty;
                            }
                            else if (IsExportingUFF)
                            {
                                prefix = string.Empty;
                            }

                            // UFF labels show only prefix and unit, with no scaling suffix.
                            if (isUFF)
                            {
                                return string.Format("{0} {1}", prefix, unit);
                            }

                            string yLabel = string.Empty;
                            // Overall-level NVH signals get no scaling suffix.
                            if (Properties.nvhType == _NVHType.SingleOrderOverallLevel || Properties.nvhType == _NVHType.SlantOverallLevel){
                                yLabel = string.Format(labelFormat, prefix, unit, string.Empty);
                            }
                            else if (dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                            {
                                switch (sst)
                                {
                                    case _SpectrumScalingType.RMS:
                                        {
                                            // Every path in this case applies the same test, so
                                            // the square is added whenever the unit does not
                                            // already end in ")²".
                                            if (!(Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal))
                                            {
                                                if (!isOctave && !unit.EndsWith(")" + power))
                                                {
                                                    FormatUnitPowerString(ref unit, power, sst);
                                                }
                                                else if (isOctave)
                                                {
                                                    if (!unit.EndsWith(")" + power))
                                                    {
                                                        FormatUnitPowerString(ref unit, power, sst);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!unit.EndsWith(")" + power))
                                                {
                                                    FormatUnitPowerString(ref unit, power, sst);
                                                }
                                            }
                                            yLabel = string.Format(labelFormat, prefix, unit, "(RMS)");
                                            break;
                                        }
                                    // Peak-peak values are amplitudes, so a trailing ")²" loses
                                    // its "²", e.g. "(m/s)²" becomes "(m/s)".
                                    case _SpectrumScalingType.PeakPeak:
                                        if (!string.IsNullOrEmpty(power))
                                        {
                                            if (unit.EndsWith(")" + power))
                                            {
                                                int pos = unit.LastIndexOf(power);
                                                unit = unit.Remove(pos, 1);
                                            }
                                        }
                                        yLabel = string.Format(labelFormat, prefix, unit, "(peak-peak)");
                                        break;
                                    case _SpectrumScalingType.Peak:
                                        if (!string.IsNullOrEmpty(power))
                                        {
                                            if (unit.EndsWith(")" + power))
                                            {
                                                int pos = unit.LastIndexOf(power);
                                                unit = unit.Remove(pos, 1);
                                            }
                                        }

                                        // Spider sine signals show peak data without the
                                        // "(0-peak)" suffix.
                                        if (Properties.liveSignalType == LiveSignalType.SpiderSine)
                                        {
                                            yLabel = string.Format("{0} {1}", prefix, unit);
                                        }
                                        else
                                        {
                                            yLabel = string.Format(labelFormat, prefix, unit, "(0-peak)");
                                        }

                                        break;
                                    // RMS_RMS removes a trailing square like the peak cases and
                                    // ends with "(RMS)".
                                    case _SpectrumScalingType.RMS_RMS:
                                        if (!string.IsNullOrEmpty(power))
                                        {
                                            if (unit.EndsWith(")" + power))
                                            {
                                                int pos = unit.LastIndexOf(power);
                                                unit = unit.Remove(pos, 1);
                                            }
                                        }
                                        yLabel = string.Format(labelFormat, prefix, unit, "(RMS)");
                                        break;
                                    case _SpectrumScalingType.UnitSquare_OnHertz:
                                        // The square is added when the unit has no ")²" and no
                                        // "^2"; e.g. unit "g" with prefix "Mag" becomes "Mag g² /
                                        // Hz".
                                        if (!string.IsNullOrEmpty(power) && unit.LastIndexOf(")" + power) == -1 &&
                                            dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                                        {
                                            if (unit.IndexOf("^2") == -1)
                                            {
                                                FormatUnitPowerString(ref unit, power, sst);
                                            }
                                        }
                                        yLabel = string.Format(labelFormat, prefix, unit, "/ Hz");
                                        break;
                                    // Energy density squares the unit by the same rule and ends
                                    // with "* S / Hz".
                                    case _SpectrumScalingType.UnitSquare_S_OnHertz:
                                        if (!string.IsNullOrEmpty(power) && unit.LastIndexOf(")" + power) == -1 &&
                                            dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                                        {
                                            if (unit.IndexOf("^2") == -1)
                                            {
                                                FormatUnitPowerString(ref unit, power, sst);
                                            }
                                        }
                                        yLabel = string.Format(labelFormat, prefix, unit, "* S / Hz");
                                        break;
                                    // The squared unit and its suffix are wrapped in Sqrt, e.g.
                                    // "Mag Sqrt(g² * S / Hz)".
                                    case _SpectrumScalingType.SqrtUnitSquare_OnHertz:
                                        if (!string.IsNullOrEmpty(power) && unit.LastIndexOf(")" + power) == -1 &&
                                            dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                                        {
                                            if (unit.IndexOf("^2") == -1)
                                            {
                                                FormatUnitPowerString(ref unit, power, sst);
                                            }
                                        }
                                        string sUnitA = string.Format("{0} {1}", unit, "* S / Hz");
                                        yLabel = string.Format("{0} Sqrt({1})", prefix, sUnitA);
                                        break;
                                    // Same square rule as above, with "/ Hz" inside the Sqrt
                                    // wrapper.
                                    case _SpectrumScalingType.SqrtUnitSquare_S_OnHertz:
                                        if (!string.IsNullOrEmpty(power) && unit.LastIndexOf(")" + power) == -1 &&
                                            dfY != DisplayFormatY.Phase && dfY != DisplayFormatY.UnwrapPhase)
                                        {
                                            if (unit.IndexOf("^2") == -1)
                                            {
                                                FormatUnitPowerString(ref unit, power, sst);
                                            }
                                        }
                                        string sUnitB = string.Format("{0} {1}", unit, "/ Hz");
                                        yLabel = string.Format("{0} Sqrt({1})", prefix, sUnitB);
                                        break;
                                    default:
                                        // Without a prefix the bare unit is returned, which avoids
                                        // leading and trailing spaces in the label.
                                        if (string.IsNullOrEmpty(prefix)) yLabel = unit; else yLabel = string.Format(labelFormat, prefix, unit, string.Empty);
                                        break;
                                }
                            }
                            else
                            {
                                // Phase labels become e.g. "Phase (Degree)".
                                yLabel = string.Format("{0} {1}", prefix, unit);
                            }
                            // A label containing "%" collapses to "%", unless the unit contains
                            // the selected humidity unit's name.
                            if (yLabel.IndexOf("%") > -1 && !unit.Contains(SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownHumidity).Name))
                            {
                                yLabel = "%";
                            }
                            return yLabel;
                        }
                        else
                        {
                            return string.Empty;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Format label of unit to corresponding the display  style.
        /// </summary>
        /// <param name="label">The label that will be displayed in fron of the unit.</param>
        /// <param name="dimension">The dimension to query.</param>
        /// <returns>label of the signal</returns>
        protected string FormatLabel(string label, int dimension)
        {
            // Builds a setting from the signal's own display format, integration mode and Z-axis
            // quantity; the weighting and octave fields keep their defaults.
            return FormatLabel(label, dimension, sigProperties.strainConversionMode, new SignalDataSetting() { DisplayFormat = displayFormat, IntegrationMode = sigProperties.integrationMode, ZAxisQuantity = this.ZAxisQuantity });
        }

        /// <summary>
        /// Format label power.
        /// </summary>
        /// <param name="unit">The unit to append the power to.</param>
        /// <param name="power">The power notation.</param>
        /// <param name="sst">The spectrum scaling type.</param>
        protected void FormatUnitPowerString(ref string unit, string power, _SpectrumScalingType sst)
        {
            // Only the RMS and density scalings choose between appending the square and wrapping
            // the unit in parentheses first; all other scalings just append it.
            switch (sst)
            {
                case _SpectrumScalingType.RMS:
                case _SpectrumScalingType.UnitSquare_OnHertz:
                case _SpectrumScalingType.UnitSquare_S_OnHertz:
                case _SpectrumScalingType.SqrtUnitSquare_OnHertz:
                case _SpectrumScalingType.SqrtUnitSquare_S_OnHertz:
                    // The square is appended directly for a unit already in double parentheses, or
                    // for a single character with no "/" or "*"; otherwise the unit is wrapped, so
                    // "g" gives "g²" and "m/s" gives "(m/s)²".
                    if ((unit.StartsWith("((") && unit.EndsWith("))") && !(unit.StartsWith("(") && unit.EndsWith(")") && unit.Contains(")*("))) 
                        || (!(unit.Length > 1 || unit.EndsWith(power) || unit.Contains("/")) && !unit.Contains("*")))
                    {
                        unit = unit + power;
                    }
                    else
                    {
                        unit = "(" + unit + ")" + power;
                    }
                    break;
                default:
                    unit = unit + power;
                    break;
            }
        }
        #endregion

        #region private members

        /// <summary>
        /// Checks whether a unit of odd length has equal halves around its middle character, e.g.
        /// "g/g" has length 3, half 1, and "g" equals "g"; the middle character itself is not
        /// examined.
        /// </summary>
        private bool isSymmetryByUnit(string unit)
        {
            int half = unit.Length;
            // Units of even length, including the empty string, are never symmetric.
            if (half % 2 == 0) return false;
            half /= 2;
            string left = unit.Substring(0, half);
            string right = unit.Substring(half + 1);
            return left.Equals(right);
        }

        /// <summary>
        /// Returns where a ratio unit splits: the middle of a symmetric unit, else the last "/(",
        /// else the last "/", else -1.
        /// </summary>
        private int GetSymmetryIndexByUnit(string unit)
        {
            int index = -1;
            if (isSymmetryByUnit(unit))
            {
                index = unit.Length / 2;
            }
            // For "(m/s)/(N)" the unit is not symmetric and the last "/(" is at index 5, so the
            // split falls between "(m/s)" and "(N)" and not inside "m/s".
            if (index < 0) index = unit.LastIndexOf("/(");
            if (index < 0) index = unit.LastIndexOf('/');
            return index;
        }
        #endregion
    }
}
