/*
 * Represents one signal of a UFF recording, either read from the recording's file headers or built
 * as a copy of another signal so it can be exported in UFF form. The recording-and-index
 * constructor takes the header at that index, fills the signal properties from its numbered
 * records and fields, and turns the stored function type into an NVH type and spectrum format. The
 * external-signal constructor copies the source's properties, works out the start abscissa for a
 * whole or portion export, and derives the function type from the NVH type. Afterwards, renames
 * and modal-analysis property changes are written back into the recording's header fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASAM.ODS.BaseModel;
using Common;
using EDM.Recording;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    using SmartD = EDM.Utils.Utility;

    // ReSharper disable CheckNamespace
    public class UFFSignal : CommonSignal
    // ReSharper restore CheckNamespace
    {
        #region Fields

        /// <summary>
        /// Set from header record 6 when read from a file, or by DecideOnFunctionType when copied
        /// from another signal; the default and recording-only constructors leave it at the enum's
        /// default value.
        /// </summary>
        private FunctionType funcType;

        #endregion

        #region Constructings

        /// <summary>
        /// Initilize an instance which is null
        /// </summary>
        public UFFSignal()
        {
        }

        /// <summary>
        /// Initilize an instance which does not have the record line for parse
        /// </summary>
        /// <param name="signal">The signal </param>
        public UFFSignal(ISignal signal, bool bShallow) : base(signal, bShallow)
        {
            // Runs after the base constructor, then overwrites frame layout, name, index, type and
            // the whole property object with values taken from the source signal.
            this.InitilizeFromExternal(signal);
        }

        /// <summary>
        /// Initilize an instance which has the record line for parse
        /// </summary>
        /// <param name="recording"></param>
        public UFFSignal(IRecording recording)
            : base(recording)
        {
        }

        /// <summary>
        /// Initilize an instance which has the record line for parse
        /// </summary>
        /// <param name="recording"></param>
        /// <param name="signalIndex"></param>
        public UFFSignal(IRecording recording, uint signalIndex)
            : base(recording, signalIndex)
        {
            // The cast needs the recording to be a UFFRecording; any other recording type yields
            // null and the indexing throws a NullReferenceException.
            this.Header = (Recording as UFFRecording).Headers[(int)signalIndex];
            
            // Must come after the header is in place, because every property below is read from
            // that header's records and fields.
            InitializePropertiesFromUFFHeader();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// 初始化UFF特有的特性
        /// </summary>
        private void InitializeUFFSpecificProperties()
        {
        }

        /// <summary>
        /// Initilize the properties from an external signal.
        /// </summary>
        /// <param name="srcSignal"></param>
        public void InitilizeFromExternal(ISignal srcSignal)
        {
            // Frame layout, complex flag, name, index and type are copied straight into the base
            // fields before the property object is built, so this.Type below already reflects the
            // source's type.
            this.displayFormat = srcSignal.DisplayFormat;
            this.frameCount = srcSignal.FrameCount;
            this.frameSize = srcSignal.FrameSize;
            isComplexData = srcSignal.IsComplexData;
            isComplexDataChecked = true;
            this.name = srcSignal.Name;
            this.signalIndex = srcSignal.SignalIndex;
            this.signalType = srcSignal.Type;

            SignalProperties sig;
            double xStart;
            // Frequency signals get frequency-domain properties; the source's Properties is cast
            // the same way, so a source that is not frequency-domain would give a null sourceProps
            // and a NullReferenceException on the first copy.
            if (this.Type == SignalType.Frequency){
                sig = new FrequencyDomainSignalProperties();
                FrequencyDomainSignalProperties destProps = sig as FrequencyDomainSignalProperties;
                FrequencyDomainSignalProperties sourceProps = srcSignal.Properties as FrequencyDomainSignalProperties;

                destProps.amplitudeFactor = sourceProps.amplitudeFactor;
                destProps.amplitudeScaling = sourceProps.AmplitudeScaling;
                destProps.averageMode = sourceProps.averageMode;
                destProps.energyFactor = sourceProps.energyFactor;
                destProps.expConstant = sourceProps.expConstant;
                destProps.cutValue = sourceProps.cutValue;
                destProps.cutWidth = sourceProps.cutWidth;
                destProps.filterLowerRollOff = sourceProps.filterLowerRollOff;
                destProps.filterRollOff = sourceProps.filterRollOff;
                destProps.filterType = sourceProps.FilterType;
                destProps.octaveType = sourceProps.octaveType;
                destProps.filterUpperRollOff = sourceProps.filterUpperRollOff;
                destProps.numberOfAverages = sourceProps.numberOfAverages;
                destProps.spectrumFormat = sourceProps.SpectrumFormat;
                destProps.windowCorrectionMode = sourceProps.windowCorrectionMode;
                destProps.windowType = sourceProps.windowType;
                destProps.nvhType = srcSignal.Properties.NvhType;

                // A spectrum format chosen here may still be overridden below for autospectrum and
                // sound-level spectrum signals.
                if ( srcSignal.Recording == null ){
                    // for dac file export need the real unit．
                    destProps.spectrumFormat = _SpectrumFormat.RealUnit;
                }

                // For these two NVH types the export settings decide the spectrum format; only the
                // three scaling types handled in the switch change it, any other value leaves the
                // format as copied or set above.
                if (srcSignal.Properties.NvhType == _NVHType.Autospectrum
                    || srcSignal.Properties.NvhType == _NVHType.SoundLevelSpectrum)
                {
                    DisplayFormat df;
                    DisplayFormatY dfy;
                    _SpectrumScalingType st;
                    RecordingManager.Manager.GetSpectrumFormatExportSetting(destProps.NvhType, 
                        destProps.isHistogram || destProps.isSLMHistogram, destProps.octaveType, out df, out dfy, out st);
                    switch (st)
                    {
                        case _SpectrumScalingType.PowerSpectralDensity:
                            destProps.spectrumFormat = _SpectrumFormat.PowerSpectralDensity;
                            break;
                        case _SpectrumScalingType.EnergySpectralDensity:
                            destProps.spectrumFormat = _SpectrumFormat.ESD;
                            break;
                        case _SpectrumScalingType.realUnit:
                            destProps.spectrumFormat = _SpectrumFormat.RealUnit;
                            break;
                    }
                }
            }
            else
            {
                sig = new SignalProperties();
            }

            // Fields shared by both property kinds are copied for time and frequency signals
            // alike.
            sig.acqCalcMethod = srcSignal.Properties.AcquisitionCalculateMethod;
            sig.blockSize = srcSignal.Properties.BlockSize;
            sig.generatedTime = srcSignal.Properties.GeneratedTime;
            sig.isXDataExplicit = srcSignal.Properties.isXDataExplicit;
            sig.isZDataExplicit = srcSignal.Properties.isZDataExplicit;
            sig.nvhType = srcSignal.Properties.NvhType;
            sig.samplingRate = srcSignal.Properties.samplingRate;
            sig.signalName = srcSignal.Properties.SignalName;
            sig.signalType = srcSignal.Properties.SignalType;
            sig.isPCTimeTrace = srcSignal.Properties.isPCTimeTrace;

            // Start from the source's own xStart; both branches below replace it with the first
            // abscissa of the exported frame when that frame has x data.
            xStart = srcSignal.Properties.xStart;
			// Portion export takes frame count, frame size and start from the portion settings, so
			// xStart becomes the x value at the portion's first sample inside its start frame.
			if (srcSignal is ODSSignal && (srcSignal as ODSSignal).IsPortionExport)//局部导出
            {
                ODSSignal tmp = srcSignal as ODSSignal;
                this.frameCount = (ulong)tmp.PortionExportFrameCount;
                this.frameSize = tmp.PortionExportFrameSize;
                double[][] xy = srcSignal.GetFrame(tmp.PortionExportStartFrame);
                if (xy != null && xy[0] != null)
                {
                    xStart = xy[0][tmp.PortionExportStartXIndex];
                    // Multi-resolution signals keep the full frame size and start at the first x
                    // of the frame instead of the portion's start index.
                    if (srcSignal.Properties.isMultiResolutionSignal)
                    {                        
                        this.frameSize = tmp.FrameSize;
                        xStart = xy[0][0];
                    }                    
                }
                // Live non-frequency signals recompute the start from the duration instead of the
                // frame data; a portion starting at index 0 always starts at 0.
                if (srcSignal is ILiveSignal && srcSignal.Properties.SignalType != SignalType.Frequency)
                {
                    if (tmp.PortionExportStartXIndex == 0)
                        xStart = 0;
                    else if (SmartD.IsTimeUnit(srcSignal.GetUnit(0)))
                    {
                        // Duration is treated as seconds: duration 2, FrameSize 1000 and start
                        // index 250 give 0.5, then 500 for a millisecond unit, 0.5/60 for minutes
                        // or 0.5/3600 for hours.
                        xStart = (srcSignal.Properties.duration * tmp.PortionExportStartXIndex) / ((double)srcSignal.FrameSize);
                        if(SmartD.IsMilliSecondUnit(srcSignal.GetUnit(0)))
                            xStart *= 1000;
                        else if (SmartD.IsHourUnit(srcSignal.GetUnit(0)))
                            xStart /= 3600;
                        else if(SmartD.IsMinuteUnit(srcSignal.GetUnit(0)))
                            xStart /= 60;

                        // Labels the copy as time data so the export treats the x axis as time
                        // even when the source reported another type.
                        sig.xQuantity = CommonConstant.WellKnownTime;
                        sig.signalType = SignalType.Time;
                    }
                }
            }
            else
            {
                // Whole export starts at the first x of frame 0; with no frame data the source's
                // Properties.xStart is kept.
                double[][] xy = srcSignal.GetFrame(0);
                if (xy != null && xy[0] != null)
                {
                    xStart = xy[0][0];
                }
                if (srcSignal is ILiveSignal && srcSignal.Properties.SignalType != SignalType.Frequency)
                {
                    // Live non-frequency signals with a time unit on x are exported starting at 0
                    // and labelled as time data.
                    if (SmartD.IsTimeUnit(srcSignal.Properties.defaultUnitX))
                    {
                        xStart = 0;
                        sig.xQuantity = CommonConstant.WellKnownTime;
                        sig.signalType = SignalType.Time;
                    }
                }
            }
            
            sig.xStart = xStart;
			// The cast requires the source to derive from CommonSignal; the step used is the one
			// after linear interpolation, not the source's stored xStep.
			sig.xStep = (srcSignal as CommonSignal).GetXStepAfterLinearInter();
            sig.xUnit = srcSignal.Properties.defaultUnitX;
            sig.yUnit = srcSignal.Properties.defaultUnitY;
            sig.zStart = srcSignal.Properties.zStart;
            sig.zStep = srcSignal.Properties.zStep;
            sig.zUnit = srcSignal.Properties.defaultUnitZ;
            // Flags sound pressure when this signal's dimension-1 quantity contains the well-known
            // sound-pressure name.
            sig.isSoundPressure = GetQuantity(1).Contains(CommonConstant.WellKnownSoundPressure);

            this.sigProperties = sig;

            // Runs last, once the new property object and its NVH type and spectrum format are in
            // place.
            funcType = DecideOnFunctionType();
            
        }

        // default is General
        private FunctionType DecideOnFunctionType()
        {
            FunctionType res = FunctionType.General;
            // Maps the NVH type to a function type. Autospectrum kinds split by domain and
            // spectrum format, e.g. an autospectrum in PowerSpectralDensity format gives
            // PowerSpectralDensity, while one on a time signal gives Time_Response; Nyquist and
            // unlisted types go by domain.
            switch (Properties.NvhType)
            {
                case _NVHType.Autospectrum:
                case _NVHType.SoundLevelSpectrum:
                    if ( Type == SignalType.Time)
                    {
                        res = FunctionType.Time_Response;
                    }
                    else
                    {
                        // Only reached for non-time signals, and the cast assumes their properties
                        // are frequency-domain; formats outside the four listed fall back to
                        // General.
                        _SpectrumFormat spectrumFormat = (Properties as FrequencyDomainSignalProperties).SpectrumFormat;
                        switch (spectrumFormat)
                        {
                            case _SpectrumFormat.Power:
                                res = FunctionType.Spectrum;
                                break;
                            case _SpectrumFormat.RealUnit:
                                res = FunctionType.Autospectrum;
                                break;
                            case _SpectrumFormat.PowerSpectralDensity:
                                res = FunctionType.PowerSpectralDensity;
                                break;
                            case _SpectrumFormat.ESD:
                                res = FunctionType.EnergySpectralDensity;
                                break;
                            default:
                                res = FunctionType.General;
                                break;
                        }
                    }
                    
                    break;

                case _NVHType.CrossSpectrum:
                case _NVHType.SoundLevelCrossSpectrum:
                    res = FunctionType.Cross_Spectrum;
                    break;

                case _NVHType.AutoCorrelation:
                    res = FunctionType.AutoCorrelation;
                    break;

                case _NVHType.CrossCorrelation:
                    res = FunctionType.CrossCorrelation;
                    break;

                case _NVHType.TransferFunction:
                    res = FunctionType.Frequency_Response_Function;
                    break;

                case _NVHType.Time:
                    res = FunctionType.Time_Response;
                    break;

                case _NVHType.Others:
                    res = FunctionType.General;
                    break;

                case _NVHType.CoherenceSpectrum:
                case _NVHType.MultipleCoherence:
                    res = FunctionType.Coherence_Function;
                    break;

                case _NVHType.LinearSpectrum:
                case _NVHType.SoundLevelLinearSpectrum:
                    res = FunctionType.Spectrum;
                    break;

                case _NVHType.ShockResponseSpectrum:
                    res = FunctionType.ShockResponseSpectrum;
                    break;

                case _NVHType.Nyquist:
                default:
                    if (Type == SignalType.Frequency)
                    {
                        res = FunctionType.General;
                    }
                    else
                    {
                        res = FunctionType.Time_Response;
                    }
                    break;
            }

            return res;
        }

        /// <summary>
        /// Inverse of DecideOnFunctionType for a read file: sets NVH type and spectrum format from
        /// the function type. Spectrum cases cast to frequency-domain properties, so they need a
        /// frequency signal; correlations, often on a time abscissa, set the format only there.
        /// </summary>
        private void ParseFunctionType()
        {
            // Init the properties
            switch (funcType)
            {
                // General does not map back to itself on a frequency signal: it becomes
                // LinearSpectrum, which DecideOnFunctionType turns into Spectrum.
                case FunctionType.General:
                    if ( Type == SignalType.Frequency)
                    Properties.nvhType = _NVHType.LinearSpectrum;
                    else
                        Properties.nvhType = _NVHType.Others;
                    break;
                case FunctionType.Time_Response:
                    Properties.nvhType = _NVHType.Time;
                    break;
                case FunctionType.Autospectrum:
                    Properties.nvhType = _NVHType.Autospectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.RealUnit;
                    break;
                case FunctionType.Cross_Spectrum:
                    Properties.nvhType = _NVHType.CrossSpectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.RealUnit;
                    break;
                case FunctionType.Frequency_Response_Function:
                    Properties.nvhType = _NVHType.TransferFunction;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.RealUnit;
                    break;
                case FunctionType.Coherence_Function:
                    Properties.nvhType = _NVHType.CoherenceSpectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.RealUnit;
                    break;

                // The null-conditional lets a correlation on a time signal set only its NVH type;
                // the other spectrum cases throw if the properties are not frequency-domain.
                case FunctionType.AutoCorrelation:
                    Properties.nvhType = _NVHType.AutoCorrelation;
                    (Properties as FrequencyDomainSignalProperties)?.spectrumFormat = _SpectrumFormat.RealUnit;
                    break;
                case FunctionType.CrossCorrelation:
                    Properties.nvhType = _NVHType.CrossCorrelation;
                    (Properties as FrequencyDomainSignalProperties)?.spectrumFormat = _SpectrumFormat.RealUnit;
                    break;
                case FunctionType.PowerSpectralDensity:
                    Properties.nvhType = _NVHType.Autospectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.PowerSpectralDensity;
                    break;
                case FunctionType.EnergySpectralDensity:
                    Properties.nvhType = _NVHType.Autospectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.ESD;
                    break;
                // Spectrum and ShockResponseSpectrum both store the Power format, so
                // DecideOnFunctionType maps them back to Spectrum and ShockResponseSpectrum
                // respectively.
                case FunctionType.Spectrum:
                    Properties.nvhType = _NVHType.LinearSpectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.Power;
                    break;
                case FunctionType.ShockResponseSpectrum:
                    Properties.nvhType = _NVHType.ShockResponseSpectrum;
                    (Properties as FrequencyDomainSignalProperties).spectrumFormat = _SpectrumFormat.Power;
                    break;
                // Any other function type leaves NVH type and spectrum format as they were.
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the NVH type for funcType and also writes it to Properties.nvhType. Unlike
        /// ParseFunctionType it leaves the spectrum format alone, folds all four spectrum kinds
        /// into Autospectrum, and sends ShockResponseSpectrum and unknown values to Time.
        /// </summary>
        public _NVHType FromFunctionType()
        {
            _NVHType type;
            switch (funcType)
            {
                case FunctionType.General:
                    if (Type == SignalType.Frequency)
                        type = _NVHType.LinearSpectrum;
                    else
                        type = _NVHType.Others;
                    break;

                case FunctionType.Time_Response:
                    type = _NVHType.Time;
                    break;
                case FunctionType.Autospectrum:
                case FunctionType.PowerSpectralDensity:
                case FunctionType.EnergySpectralDensity:
                case FunctionType.Spectrum:
                    // To Autospectrum here, just opposite to Init
                    type = _NVHType.Autospectrum;
                    break;
                case FunctionType.Cross_Spectrum:
                    type = _NVHType.CrossSpectrum;
                    break;
                case FunctionType.Frequency_Response_Function:
                    type = _NVHType.TransferFunction;
                    break;
                case FunctionType.Coherence_Function:
                    type = _NVHType.CoherenceSpectrum;
                    break;
                case FunctionType.AutoCorrelation:
                    type = _NVHType.AutoCorrelation;
                    break;
                case FunctionType.CrossCorrelation:
                    type = _NVHType.CrossCorrelation;
                    break;
                default:
                    type = _NVHType.Time;
                    break;

            }
            Properties.nvhType = type;
            return type;
        }

        /// <summary>
        /// Read-only; only the two initialisation paths set the backing field.
        /// </summary>
        public FunctionType FunctionType
        {
            get { return funcType; }
        }

        #endregion
        
        #region Based on UFFHeader
        /// <summary>
        /// Initilize the properties from the UFF header
        /// </summary>
        private void InitializePropertiesFromUFFHeader()
        {
            // Header fields are addressed as Header[record][field]; each value is read as the type
            // the property needs.
            SignalType signalType = Type;
            Properties.signalType = signalType;
            Properties.signalName = Header[1][0].DataString.Trim();            
            Properties.blockSize = (ulong)Header[7][1].GetValue<long>();
            Properties.generatedTime =  (DateTimeNano)Header[3][0].GetValue<DateTime>();
            // A zero in this field marks the x values as stored explicitly rather than given by
            // start and step.
            Properties.isXDataExplicit = (Header[7][2].GetValue<int>() == 0);

            Properties.maResponseEntity = Header[6][4].GetValue<string>();
            Properties.xName = Header[8][4].DataString.Trim();
            Properties.xStart = Header[7][3].GetValue<float>();
            Properties.xStep = Header[7][4].GetValue<float>();
            if(Properties.SignalType==SignalType.Time){
                // Time signals take the rate from the step, e.g. an xStep of 0.0001 gives 10000.
                Properties.samplingRate=1/Properties.xStep;
                Properties.xQuantity = CommonConstant.WellKnownTime;
            }
            if (Properties.SignalType == SignalType.Frequency)
            {
                // Frequency signals take twice the last abscissa: xStart 0, xStep 12.5 and
                // BlockSize 2048 give (0 + 25600) * 2 = 51200; BlockSize was read above, so this
                // order matters.
                Properties.samplingRate = (Properties.xStart + Properties.xStep * Properties.BlockSize) * 2;
                Properties.xQuantity = CommonConstant.WellKnownFrequency;
            }
            // Combines the label and unit fields of record 8, e.g. label "Time" and unit "s" give
            // "Time (s)".
            Properties.xUnit = Header[8][4].DataString.Trim() + " (" + Header[8][5].DataString.Trim() + ")";
            Properties.yUnit = Header[9][5].DataString.Trim();
            // The file's units are the stored units (factor 1): the UFF writer takes the units
            // from these and GetRawFrame leaves the values as stored.
            Properties.defaultUnitX = Header[8][5].DataString.Trim();
            Properties.defaultUnitY = Header[9][5].DataString.Trim();
            Properties.defaultFactorX = 1;
            Properties.defaultFactorY = 1;

            // Use unit parser instead
            if (Properties.xQuantity == null && !string.IsNullOrEmpty(Properties.xUnit))
            {
                // A local copy is passed because ParseUnit takes it by ref; Properties.xUnit keeps
                // its text whatever the parser writes back.
                string unit = Properties.xUnit;
                string quantity;
                AoPhysicalDimension physicalDimension;
                double factor;
                double offset;
                bool isSuccess = SensitivityController.ParseUnit(ref unit, out quantity, out physicalDimension, out factor, out offset);
                if (isSuccess && !string.IsNullOrEmpty(quantity))
                {
                    Properties.xQuantity = quantity;
                }
            }

            if (Properties.yQuantity == null && !string.IsNullOrEmpty(Properties.yUnit))
            {
                string unit = Properties.yUnit;
                // Only the copy given to the parser is rewritten; yUnit and defaultUnitY keep the
                // file's "g".
                if (unit == "g")
                {
                    unit = "g's";
                }
                
                string quantity;
                AoPhysicalDimension physicalDimension;
                double factor;
                double offset;
                bool isSuccess = SensitivityController.ParseUnit(ref unit, out quantity, out physicalDimension, out factor, out offset);
                if (isSuccess && !string.IsNullOrEmpty(quantity))
                {
                    Properties.yQuantity = quantity;
                }
            }

            this.Name = Properties.SignalName;
            // The function type must be read before ParseFunctionType, which turns it into NVH
            // type and spectrum format and needs frequency-domain properties for the spectrum
            // cases.
            funcType = Header[6][0].GetValue<FunctionType>();// Read the function type
            ParseFunctionType(); // Update the NVH type

            // The field is refreshed from the properties so later header write-backs branch on the
            // type just read.
            this.signalType = Properties.SignalType;
            // A value of 1 in record 6, field 1 marks a multi-resolution signal; any other value
            // clears the flag.
            Properties.isMultiResolutionSignal = Header[6][1].GetValue<int>() == 1;

            // frequency,get the Octave and Weighting information
            if (this.signalType == SignalType.Frequency)
            {
                FrequencyDomainSignalProperties fprops = this.Properties as FrequencyDomainSignalProperties;
                if (fprops != null)
                {
                    try
                    {
                        // Octave data is read from record 4: the text before "$octave", after its
                        // last '#', is split on commas, e.g. "#3,2$octave" gives octave type 3 and
                        // weighting enum value 2.
                        string maResponseString = this.Header[4][0].DataString;
                        int index = -1;
                        if ((index = maResponseString.IndexOf("$octave")) != -1)
                        {
                            string afterOctaveString = maResponseString.Substring(0, index);
                            int backIndex = afterOctaveString.LastIndexOf('#');
                            if (backIndex != -1)
                            {
                                string substringResult = afterOctaveString.Substring(backIndex + 1);
                                string[] giveNumbers = substringResult.Split(',');
                                if (giveNumbers != null && giveNumbers.Length > 0)
                                {
                                    string octaveGiven = giveNumbers[0];
                                    int octaveType = 0;
                                    if (int.TryParse(octaveGiven, out octaveType))
                                    {
                                        fprops.octaveType = octaveType;
                                        // Finding an octave type overrides the sampling rate
                                        // computed above with a fixed 51200.
                                        fprops.samplingRate = 51200;
                                        // weighting type given
                                        if (giveNumbers.Length > 1)
                                        {
                                            string weightGiven = giveNumbers[1];
                                            // Enum.Parse accepts a member name or a number; a
                                            // value it rejects throws into the empty catch,
                                            // leaving octaveType and samplingRate set but
                                            // weightingType unchanged.
                                            fprops.weightingType = (_AcousticWeighting)Enum.Parse(typeof (_AcousticWeighting), weightGiven);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            

            // Takes the recording-level properties from the owning recording, so Recording must be
            // set by the base constructor.
            Properties.RecordingProperties = this.Recording.RecordingProperty;
        }

        /// <summary>
        /// Reads and writes the recording's header list at this signal's SignalIndex; the recording
        /// must be a UFFRecording.
        /// </summary>
        private UFFFileHeader Header
        {
            get { return (this.Recording as UFFRecording).Headers[(int)SignalIndex]; }
            set { (this.Recording as UFFRecording).Headers[(int)SignalIndex] = value; }
        }

        #endregion

        #region Public methods


        #region Get Record Line functions

        /// <summary>
        /// Dimension 0 maps to header record 8, 1 to 9, 2 to 10 and 3 to 11; any other dimension
        /// returns null, which the callers turn into an empty string.
        /// </summary>
        private UFFRecordLine GetRecordLine(int dimension)
        {
            UFFRecording rec = this.Recording as UFFRecording;
            UFFRecordLine line = null;

            if (dimension == 0)
            {
                line = rec.Headers[(int)SignalIndex][8];
            }
            else if (dimension == 1)
            {
                line = rec.Headers[(int)SignalIndex][9];
            }
            else if (dimension == 2)
                line = rec.Headers[(int)SignalIndex][10];

            else if (dimension == 3)
            {
                line = rec.Headers[(int)SignalIndex][11];
            }

            return line;
        }

        #endregion

        #region Get unit information

        /// <summary>
        /// The unit is field 5 of the dimension's record line, passed through GetDisplayUnit with
        /// the dimension.
        /// </summary>
        public override string GetUnit(int dimension)
        {
            UFFRecordLine line = GetRecordLine(dimension);

            if (line != null)
            {
                return GetDisplayUnit(line[5].DataString,dimension);
            }
            else
            {
                return string.Empty;
            }
        }

       

        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
        }

        #endregion

        #region Get label information

        /// <summary>
        /// Shows squared units with a superscript, e.g. "m/s^2" becomes "m/s²".
        /// </summary>
        public override string GetLabel(int dimension)
        {
            string res = GetExportLabel(dimension);
            res = res.Replace("^2","²");
            return res;
        }

       

        /// <summary>
        /// A one-entry list holding the raw export label of dimension 1, without the superscript
        /// replacement GetLabel applies.
        /// </summary>
        public override List<string> GetYLabel()
        {
            List<string> yLabel = new List<string> { GetExportLabel(1) };
            return yLabel;
        }
        

        /// <summary>
        /// The label is field 4 of the dimension's record line, formatted by FormatLabel.
        /// </summary>
        public override string GetExportLabel(int dimension)
        {
            UFFRecordLine line = GetRecordLine(dimension);

            if (line != null)
            {
                return FormatLabel(line[4].DataString, dimension);
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Parse and set the value of is complex data
        /// </summary>
        /// <returns></returns>
        protected override bool InternalIsComplexData()
        {
            // Record 7, field 0 holds the ordinate data type; only the complex single and complex
            // double kinds count as complex.
            UFFRecordLine dataLine = Header[7];
            R7F1_OrdinateDataType dataType = dataLine[0].GetValue<R7F1_OrdinateDataType>();

            return (dataType == R7F1_OrdinateDataType.ComplexSingle
                || dataType == R7F1_OrdinateDataType.ComplexDouble);
        }

        /// <summary>
        /// Parse and set the signal type
        /// </summary>
        /// <returns></returns>
        protected override EDM.RecordingInterface.SignalType InternalGetSignalType()
        {
            // Record 8, field 0 decides the type; only Time and Frequency are recognised, and
            // every other specific data type gives Unknown.
            UFFRecordLine dataLine = Header[8];
            R8F1_SpecificDataType dataType = dataLine[0].GetValue<R8F1_SpecificDataType>();
            SignalType signalType = SignalType.Unknown;

            switch (dataType)
            {
                case R8F1_SpecificDataType.Time:
                    signalType = SignalType.Time;
                    break;
                case R8F1_SpecificDataType.Frequency:
                    signalType = SignalType.Frequency;
                    break;
                case R8F1_SpecificDataType.Unknown:
                case R8F1_SpecificDataType.Stress:
                case R8F1_SpecificDataType.Strain:
                case R8F1_SpecificDataType.Temperature:
                case R8F1_SpecificDataType.HeatFlux:
                case R8F1_SpecificDataType.Displacement:
                case R8F1_SpecificDataType.ReactionForce:
                case R8F1_SpecificDataType.Velocity:
                case R8F1_SpecificDataType.Acceleration:
                case R8F1_SpecificDataType.ExcitationForce:
                case R8F1_SpecificDataType.Pressure:
                case R8F1_SpecificDataType.Mass:
                case R8F1_SpecificDataType.Rpm:
                case R8F1_SpecificDataType.Order:
                default:
                    signalType = SignalType.Unknown;
                    break;
            }

            // Each call replaces sigProperties with a fresh object matching the domain, so
            // anything stored in it before is dropped.
            if (signalType == EDM.RecordingInterface.SignalType.Frequency)
            {
                sigProperties = new FrequencyDomainSignalProperties();
            }
            else
            {
                sigProperties = new SignalProperties();
            }


            return signalType;
        }

        /// <summary>
        /// Parse and set the frame count
        /// </summary>
        /// <returns></returns>
        protected override ulong InternalGetFrameCount()
        {
            // As many frames as the points need, the last one holding the rest: 2500 time points
            // give 2 frames of 2048; a frequency signal (or one with no points) is one frame.
            return FrameSize == 0 ? 1 : (Properties.BlockSize + FrameSize - 1) / FrameSize;
        }

        /// <summary>
        /// Parse and set the frame size
        /// </summary>
        /// <returns></returns>
        protected override ulong InternalGetFrameSize()
        {
            // A frequency signal is one frame of BlockSize points; other types split into frames
            // of CalculateFrameSize points, which InternalGetFrameCount then counts.
            if ( Type == SignalType.Frequency)
            {
                return Properties.BlockSize;
            }
            else
            {
                return (ulong)CalculateFrameSize();
            }
        }

        protected override string InternalGetSignalName()
        {      
            return Properties.SignalName;
        }

        protected override ulong InternalGetDimension()
        {
            // Always 2 dims for ordinate & abscissa
            return 2;
        }

        public override bool Export(RecordingType type, string savePath)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Only ODS_ATF_XML and UFF_BINARAY return true; every other type, including
        /// ODS_ATF_XML_BLOCK, ends at false.
        /// </summary>
        public override bool CanExport(RecordingType type)
        {
            switch (type)
            {
                case RecordingType.ODS_ATF_XML:
                case RecordingType.UFF_BINARAY:
                    return true;                    
                case RecordingType.ASCII:
                    break;
                case RecordingType.CSV:
                    break;
                case RecordingType.MATLAB:
                    break;
                case RecordingType.TDM:
                    break;
                case RecordingType.TDMS:
                    break;
                case RecordingType.WAV:
                    break;
                case RecordingType.PACIFIC_RAW:
                    break;
                case RecordingType.SAVEPOINT:
                    break;
                case RecordingType.Image:
                    break;
                case RecordingType.ODS_ATF_XML_BLOCK:
                default:
                    break;
            }

            return false;
        }

        #region Notification


        /// <summary>
        /// Response the notification of signal property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnSignalPropertyChanged(object sender, SignalPropertyChangeArgs e)
        {
            // Only a rename and the six modal-analysis members write back to the header; all other
            // members fall through, and the base handler runs after the switch in every case.
            switch (e.PropertyEntity)
            {
                case SignalPropertyMembers.None:
                    break;
                case SignalPropertyMembers.AcquisitionCalculateMethod:
                    break;
                case SignalPropertyMembers.BlockSize:
                    break;
                case SignalPropertyMembers.GenerateTime:
                    break;
                case SignalPropertyMembers.NVHType:
                    break;
                case SignalPropertyMembers.SampleRate:
                    break;
                case SignalPropertyMembers.SignalName:
                    // Old and new values are cast to string, so a rename event must carry string
                    // values.
                    SignalRenameArgs arg = new SignalRenameArgs((string)e.OldValue, (string)e.NewValue);
                    this.UFFSignal_SignalNameChanged(arg);
                    break;
                case SignalPropertyMembers.SignalType:
                    break;
                case SignalPropertyMembers.UnitX:
                    break;
                case SignalPropertyMembers.UnitY:
                    break;
                case SignalPropertyMembers.UnitZ:
                    break;
                case SignalPropertyMembers.AmplitudeFactor:
                    break;
                case SignalPropertyMembers.AmplitudeScaling:
                    break;
                case SignalPropertyMembers.AverageMode:
                    break;
                case SignalPropertyMembers.EnergyFactor:
                    break;
                case SignalPropertyMembers.NumberOfLines:
                    break;
                case SignalPropertyMembers.SpectrumAverageMode:
                    break;
                case SignalPropertyMembers.SpectrumFormat:
                    break;
                case SignalPropertyMembers.ModalAnalysis_ResponseEntity:
                case SignalPropertyMembers.ModalAnalysis_ResponseID:
                case SignalPropertyMembers.ModalAnalysis_ResponseDirection:
                case SignalPropertyMembers.ModalAnalysis_ReferenceEntity:
                case SignalPropertyMembers.ModalAnalysis_ReferenceID:
                case SignalPropertyMembers.ModalAnalysis_ReferenceDirection:
                    OnModalAnalysisPropertyChanged(e.PropertyEntity, e.OldValue, e.NewValue);
                    break;
            }
            base.OnSignalPropertyChanged(sender, e);
        }

        /// <summary>
        /// Writes one modal-analysis value into record 6 of the header; the member picks the field
        /// number and the begin and end indices handed to SetUFFField, and other members return
        /// without writing.
        /// </summary>
        private void OnModalAnalysisPropertyChanged(SignalPropertyMembers propMem, object oldValue, object newValue)
        {
            int recordNr = 6;
            int fieldNr = 0;
            string curOldValue = (string)oldValue;
            // newValue must be non-null, as it is converted with ToString.
            string curNewValue = newValue.ToString();
            int dataBeginIndex = 0;
            int dataEndIndex = 0;

            if (propMem == EDM.RecordingInterface.SignalPropertyMembers.ModalAnalysis_ResponseEntity)
            {
                fieldNr = 4;
                dataEndIndex = 10;
            }
            else if (propMem == EDM.RecordingInterface.SignalPropertyMembers.ModalAnalysis_ResponseID)
            {
                fieldNr = 5;
                dataBeginIndex = 10;
            }
            else if (propMem == EDM.RecordingInterface.SignalPropertyMembers.ModalAnalysis_ResponseDirection)
            {
                fieldNr = 6;
                dataBeginIndex = 4;
            }
            else if (propMem == EDM.RecordingInterface.SignalPropertyMembers.ModalAnalysis_ReferenceEntity)
            {
                fieldNr = 7;
                dataEndIndex = 10;
            }
            else if (propMem == EDM.RecordingInterface.SignalPropertyMembers.ModalAnalysis_ReferenceID)
            {
                fieldNr = 8;
                dataBeginIndex = 10;
            }
            else if (propMem == EDM.RecordingInterface.SignalPropertyMembers.ModalAnalysis_ReferenceDirection)
            {
                fieldNr = 9;
                dataBeginIndex = 4;
            }
            else			
            {
                return;
            }

            if (fieldNr == 6 || fieldNr == 9)
            {
                ResponseReferenceDirectionList l = new ResponseReferenceDirectionList();
                ResponseReferenceDirection dir = l.Find(curNewValue);
                // Direction fields store the looked-up direction's enum value minus 6, e.g. a
                // direction whose enum value is 9 is written as "3".
                curNewValue = ((int)dir - 6).ToString();
            }
            
            UFFRecording rec = Recording as UFFRecording;
            // Time signals write only their own header.
            if (signalType == SignalType.Time)
            {
                rec.SetUFFField(Header, recordNr, fieldNr, curNewValue, dataBeginIndex, dataEndIndex);
            }
            else if (signalType == SignalType.Frequency)
            {
                // Frequency signals rewrite one header per frame, starting at their own header;
                // other types that are neither time nor frequency are not written.
                for (int i = 0; i < (int)FrameCount; i++)
                {
                    // Frequency signals write the header at SignalIndex and at each following
                    // index up to FrameCount.
                    UFFFileHeader item = rec.Headers[(int)SignalIndex + i];
                    rec.SetUFFField(item, recordNr, fieldNr, curNewValue, dataBeginIndex, dataEndIndex);
                }
            }
        }

        private void UFFSignal_SignalNameChanged(SignalRenameArgs e)
        {
            string oldName = e.OldName;
            string newName = e.NewName;
            // A rename with no previous name leaves the header unchanged.
            if (oldName == null)
                return;
          
            UFFRecording rec = Recording as UFFRecording;
            if (signalType == SignalType.Time)
            {
                // The new name goes into record 1, field 0, with 0 and 80 as the index pair passed
                // to ReaderSetUFFField; frequency signals repeat this for each frame's header.
                rec.ReaderSetUFFField(Header, 1, 0, newName, 0, 80);
            }
            else if (signalType == SignalType.Frequency)
            {
                for (int i = 0; i < (int)FrameCount; i++)
                {
                    UFFFileHeader item = rec.Headers[(int)SignalIndex + i];
                    rec.ReaderSetUFFField(item, 1, 0, newName, 0, 80);
                }
            }
        }

        #endregion
        #endregion

        public override double[][] GetRawFrame(int frameIndex)
        {
            // UFFRecording works on the array returned by the base class before it is handed back,
            // so values stay in the file's stored units, matching the factor-1 default units set
            // from the header.
            double[][] xyData = base.GetRawFrame(frameIndex);
            UnApplyEUSetting(xyData);
            return xyData;
        }

        public override double[][] GetRawFrame(int startFrameIndex, int endFrameIndex)
        {
            // Same as the single-frame overload, applied to the whole frame range.
            double[][] xyData = base.GetRawFrame(startFrameIndex, endFrameIndex);
            UnApplyEUSetting(xyData);
            return xyData;
        }

    }
}
