/*
 * Holds the descriptive metadata of one recorded or computed signal: sampling, axis start, step,
 * units and scaling, per-trace caches, and many boolean flags that mark which kind of measurement
 * the signal came from. Most state is in public fields that other code fills in directly.
 * Read-only properties format or combine those fields for a property grid, using the
 * component-model attributes to hide, group and order them. Instrument, serial number, annotation
 * and version data come from a shared RecordingProperty object, and each property falls back to a
 * default when that object is null. Clone builds a new instance and fills it through the virtual
 * CopyTo, which derived classes can extend.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Common;
using Common.Spider;
using System.Collections.Concurrent;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// Contains signal set properties: initial x and z offsets, scales, range and Unit names.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(Common.PropertySorter))]
    public class SignalProperties: PropertyGlobalizedObject, ICloneable
    {
        /// <summary>
        /// Records which member a setter last changed. In this class only the SignalName setter
        /// writes it, and only when the name really changes.
        /// </summary>
        public SignalPropertyMembers whoChanged;
        /// <summary>
        /// Common recording properties associated with signal, like device, instrument, host PC etc
        /// </summary>
        protected RecordingProperty recordingProperties;
        /// <summary>
        /// The raw field behind the read-only SignalType property. Callers set it directly because
        /// the property has no setter.
        /// </summary>
        public SignalType signalType;
        public string signalName;
        /// <summary>
        /// Stored in hertz as a plain number. The SamplingRate property turns it into a display
        /// string.
        /// </summary>
        public double samplingRate;
        public ulong blockSize;
        /// <summary>
        /// Recomputed and overwritten each time the Duration property is read, so any value written
        /// here directly lasts only until the next read.
        /// </summary>
        public double duration;
        public string xUnit;
        public string yUnit;
        public string yUnitCur;
        public string zUnit;
        public _NVHType nvhType;
        public _AcqCalcMethod acqCalcMethod;
        public string xName;
        public double xStart;
        public double xStep;
        public double zStart;
        public double zStep;
        public double xStepLow;
        public double multiResStopFreq;
        public bool isMultiResolutionSignal;
        public int nSignalType;
        public bool isXDataExplicit;
        public bool isZDataExplicit;
        /// <summary>
        /// Arrays for the x and z axes. CopyTo assigns the same array reference to the copy, so
        /// both objects then share one array.
        /// </summary>
        public double[] xData;
        public double[] zData;
        public string yQuantity;
        public string xQuantity;
        public string zQuantity;
        public bool isDSATimeTrace;
        public bool isDivAvgSignal;
        public bool isOTStatisticPhase;
        public bool isPCTimeTrace;
        public bool isCrossPlotSignal;
        public bool isSpiderTriggerSignal;
        public bool isSoundPressure;
        public bool isSLMSignal;
        public bool isSLMHistogram;
        public bool isSLMTimeTrace;
        public bool isOctaveTrace;
        public bool isHistogram;
        public bool isSweptSineAPS;
        public bool isSweptSineCPS;
        public bool isSweptSineFRF;
        public bool isSweptSineFHIS;
        public bool isReadings;
        public bool isDSASignal;
        public bool isVCSRandomSignal;
        public bool isSpiderHSignal;
        public bool isVCSHSignal;
        public bool isVCSSineSignal;
        public bool isPASineSignal;
        public bool isVCSSweptTHDSignal;
        public bool isVCSShockSignal;
        public bool isVCSTTHOptimizedAbort;
        public bool isVCSTWRSignal;
        public bool isShakerShockTestSignal;
        public bool isStatistics;
        public bool isTachoRPMStream;
        public bool isMDA_FRS;
        public bool isDualPhaseSignal;
        public bool is3DSignal;
        public bool isHasTachoRPM;
        public bool xAxisLogFormat;
        public bool isCommonScope;
        public bool isOctWeightedTraceSignal;
        public bool isInputHistogramSignal;
        public bool isUseTimeStamp;
        public bool isTimeStampSourceSignal;
        public bool isVCSErrorSpectra;
        public _AcousticWeighting weightingType;
        public float RPMForGH;
        public int BreakRevolutionForGH;
        public bool bContainsModalInfo;
        public string maResponseEntity;
        public int maResponseID;
        /// <summary>
        /// Both modal direction fields start as NONE, so a signal without modal data never holds an
        /// undefined direction.
        /// </summary>
        public ResponseReferenceDirection maResponseDirection = ResponseReferenceDirection.NONE;
        public string maReferenceEntity;
        public int maReferenceID;
        public ResponseReferenceDirection maReferenceDirection = ResponseReferenceDirection.NONE;
        public string defaultUnitX;
        public double defaultFactorX;
        public double defaultOffsetX;
        public string defaultUnitY;
        public double defaultFactorY;
        public double defaultOffsetY;
        public string defaultUnitZ;
        public double defaultFactorZ;
        public double defaultOffsetZ;
        public double CurOffsetX;
        public double CurOffsetY;
        public double CurOffsetZ;
        public double overallRMS;
        public double overallPeak;
        public double startXforRMS;
        public double endXforRMS;
        public double CurRPM1;
        public double CurRPM2;
        public double CurRPM3;
        public double shakerShockVel;
        public double shakerShockSTDVel;
        public DateTime captureTime;
        public IntegrationMode integrationMode;
        public StrainConversionMode strainConversionMode;
        public bool IsInverseHSignal;
        public LiveSignalType liveSignalType;
        public VCSSignalType vcsSignalType;
        public VCSSignalProperty vcsProperties;
        public DSASignalProperty dsaProperties;
        public _SpectrumScalingType specType;
        public bool isImportedSignal;
        /// <summary>
        /// Per-key pairs of numbers. The field may stay null, and CopyTo copies it into a new
        /// dictionary only when it is set.
        /// </summary>
        public Dictionary<string, Tuple<double, double>> PeakCache;

        /// <summary>
        /// Hidden from both data binding and the property grid. This is the only way shown here to
        /// replace the shared recording metadata after construction, apart from CopyTo.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public RecordingProperty RecordingProperties {
            get { return recordingProperties; }
            set { recordingProperties = value; }
        }


        /// <summary>
        /// Description of recording (i.e. when , where make etc)
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_UserAnnotation")]
        [PropertyOrderEx(OrderItem.RecordingAnnotation)]
        public string UserAnnotation {
            // Read-only. When no recording metadata is attached it shows an empty string instead
            // of throwing.
            get { return recordingProperties == null ? string.Empty : recordingProperties.UserAnnotation; }
        }

        [Bindable(false)]
        [Browsable(false)]
        public MeasurementConfigType MeasurementType {
            // Falls back to MeasurementConfigType.None when there is no recording metadata, so
            // callers can test the type without a null check.
            get { return recordingProperties == null ? MeasurementConfigType.None : recordingProperties.MeasurementType; }
        }
        

        /// <summary>
        /// Type of data stored under this signal set
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_SignalType")]
        public SignalType SignalType
        {
            // Exposes the public signalType field without a setter, so the property grid cannot
            // change it.
            get { return this.signalType; }
        }
        /// <summary>
        /// Signal itself timestamp
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_GeneratedTime")]
        [PropertyOrderEx(OrderItem.SignalGeneratedTime)]
        public DateTimeNano GeneratedTime {
            get {
                // Returns the generatedTime field declared further down. That field starts at
                // CommonConstant.BaseTime until something assigns it.
                return this.generatedTime;

            }
        }

        /// <summary>
        /// Name of the signal in SignalSet
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Name of this signal.")]
        [PropertyOrderEx(OrderItem.SignalName)]
        public string SignalName
        {
            get { return signalName; }
            set
            {
                // Null, empty or unchanged names are ignored, so whoChanged is only updated by a
                // real rename. The comparison uses string.Compare, and a null current name
                // compares unequal to any non-empty value.
                if (string.IsNullOrEmpty(value) || string.Compare(value, signalName) == 0)
                    return;
                this.signalName = value;
                whoChanged = SignalPropertyMembers.SignalName;
            }
        }

        /// <summary>
        /// Sample rate of data stored in the signal
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_SamplingRate")]
        [PropertyOrderEx(OrderItem.SignalSamplingRate)]
        public string SamplingRate
        {
            get
            {
                string unit = string.Empty;
                // Works on a local copy so that the stored rate in hertz is never changed by
                // formatting.
                double SR = this.samplingRate;
                // Rates from 1000 Hz up are shown in kilohertz. For example, 51200 becomes "51.20
                // kHz", while 800 stays "800.00 Hz" with an empty prefix.
                if (SR >= 1000)
                {
                    SR = SR / 1000;
                    unit = "k";
                }
                // The "f2" format always gives two decimals and follows the current culture's
                // decimal separator.
                return string.Format("{0:f2} {1}Hz", SR, unit);
            }
        }

        /// <summary>
        /// Data stored in accordance with this or lower power of 2 sizes
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_BlockSize")]
        [PropertyOrderEx(OrderItem.SignalSize)]
        public virtual ulong BlockSize {
            // Virtual so that a derived signal type can report its own size.
            get { return this.blockSize; }
        }

        /// <summary>
        /// Number of frames
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_FrameCount")]
        [PropertyOrderEx(OrderItem.TimeHistoryBlockCount)]
        public ulong FrameCount
        {
            // Auto-property initialised to 1 rather than 0, and carried over by CopyTo.
            get;
            set;
        } = 1;

        /// <summary>
        /// Duration of one block in seconds
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_Duration")]
        [PropertyOrderEx(OrderItem.Duration)]
        public virtual string Duration
        {
            get
            {
                // Equivalent to blockSize times xStep, with the ulong size converted to double.
                // For example, 1024 samples at xStep 1/1024 give 1.0, shown as "1 (s)". An xStep
                // of 0 gives 1/0 = infinity and a duration of 0, shown as "0.00000 (s)".
                duration = blockSize / (1 / xStep);
                // Formats with five significant digits through GetValidNumberString, then appends
                // the fixed "(s)" label.
                return string.Format("{0} {1}", GetValidNumberString(duration, 5), "(s)");
            }
        }

        /// <summary>
        /// Unit name for x axis
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_XUnit")]
        [PropertyOrderEx(OrderItem.XAxisUnit)]
        public string UnitX
        {
            get { return xUnit; }
        }

        /// <summary>
        /// Unit name for y axis
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_YUnit")]
        [PropertyOrderEx(OrderItem.YAxisUnit)]
        public virtual string UnitY
        {
            get { return yUnit; }
        }

        /// <summary>
        /// Unit name for z axis values
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_ZUnit")]
        [PropertyOrderEx(OrderItem.ZAxisUnit)]
        public string UnitZ
        {
            // A missing z unit shows as "N/A", while UnitX and UnitY return their fields
            // unchanged, even when null.
            get { return string.IsNullOrEmpty(zUnit) ? "N/A" : zUnit; }

        }

        /// <summary>
        /// Instruments used for the recording
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Instrument Information")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Instrument used.")]
        [PropertyOrderEx(OrderItem.Instrument)]
        public string Instruments => recordingProperties?.Instruments;


        /// <summary>
        /// Serial numbers of the recording devices
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Instrument Information")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording Master Equipment Serial Number.")]
        [PropertyOrderEx(OrderItem.SerialNumber)]
        public string DeviceSN => recordingProperties?.DeviceSNs;

        /// <summary>
        /// Version the recording was saved with
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Instrument Information")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording file version.")]
        [PropertyOrderEx(OrderItem.SysVersion)]
        public Version SoftwareVersion => recordingProperties?.SavingVersion;

        /// <summary>
        /// NvhType and AcquisitionCalculateMethod are hidden from the grid and only expose their
        /// fields for code that reads them.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_NVHType")]
        public _NVHType NvhType
        {
            get { return nvhType; }
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_AcqCalcMethod")]
        public _AcqCalcMethod AcquisitionCalculateMethod
        {
            get { return acqCalcMethod; }
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_IsVCSSignal")]
        public bool IsVCSSignal
        {
            get
            {
                // True when any of these four VCS flags is set. Other VCS-named flags, such as the
                // H, swept THD, error spectra and optimized abort flags, do not count here.
                return isVCSRandomSignal || isVCSSineSignal || isVCSShockSignal || isVCSTWRSignal;
            }
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [LocDescription("SignalProperties_Description_IsLocalRecordSignal")]
        public bool IsLocalRecordSignal
        {
            get
            {
                // True for any of these four sources: H signal, PC time trace, DSA time trace or
                // cross plot.
                return isSpiderHSignal || isPCTimeTrace || isDSATimeTrace || isCrossPlotSignal;
            }
        }

        #region Method
        /// <summary>
        /// Copies this object's state into an existing instance field by field, so a field added to
        /// the class keeps its default on copies unless it is also assigned here. Derived classes
        /// can override it to copy their extra members, and Clone relies on it.
        /// </summary>
        protected virtual void CopyTo(SignalProperties bro)
        {
            bro.acqCalcMethod = this.acqCalcMethod;
            bro.bContainsModalInfo = this.bContainsModalInfo;
            bro.blockSize = this.blockSize;
            bro.FrameCount = this.FrameCount;
            // The current factors are declared further down, default to 1 and are copied alongside
            // the current offsets.
            bro.CurFactorX = this.CurFactorX;
            bro.CurFactorY = this.CurFactorY;
            bro.CurFactorZ = this.CurFactorZ;
            bro.CurOffsetX = this.CurOffsetX;
            bro.CurOffsetY = this.CurOffsetY;
            bro.CurOffsetZ = this.CurOffsetZ;
            bro.defaultFactorX = this.defaultFactorX;
            bro.defaultFactorY = this.defaultFactorY;
            bro.defaultFactorZ = this.defaultFactorZ;
            bro.defaultOffsetX = this.defaultOffsetX;
            bro.defaultOffsetY = this.defaultOffsetY;
            bro.defaultOffsetZ = this.defaultOffsetZ;
            bro.defaultUnitX = this.defaultUnitX;
            bro.defaultUnitY = this.defaultUnitY;
            bro.defaultUnitZ = this.defaultUnitZ;
            bro.duration = this.duration;
            bro.generatedTime = this.generatedTime;
            bro.integrationMode = this.integrationMode;
            bro.strainConversionMode = this.strainConversionMode;
            bro.youngsFactor = this.youngsFactor;
            bro.IsForDisplay = IsForDisplay;
            bro.isSpiderTriggerSignal = this.isSpiderTriggerSignal;
            bro.isHistogram = this.isHistogram;
            bro.isOctaveTrace = this.isOctaveTrace;
            bro.isReadings = this.isReadings;
            bro.isSLMHistogram = this.isSLMHistogram;
            bro.isSLMSignal = this.isSLMSignal;
            bro.isSLMTimeTrace = this.isSLMTimeTrace;
            bro.isSoundPressure = this.isSoundPressure;
            bro.isStatistics = this.isStatistics;
            bro.isSweptSineAPS = this.isSweptSineAPS;
            bro.isSweptSineCPS = this.isSweptSineCPS;
            bro.isSweptSineFRF = this.isSweptSineFRF;
            bro.isSweptSineFHIS = this.isSweptSineFHIS;
            bro.isUseTimeStamp = this.isUseTimeStamp;
            bro.isVCSSineSignal = this.isVCSSineSignal;
            bro.isPASineSignal = this.isPASineSignal;
            bro.isVCSRandomSignal = this.isVCSRandomSignal;
            bro.isSpiderHSignal = this.isSpiderHSignal;
            bro.isVCSSweptTHDSignal = this.isVCSSweptTHDSignal;
            bro.isVCSShockSignal = this.isVCSShockSignal;
            bro.isVCSTWRSignal = this.isVCSTWRSignal;
            bro.isVCSTTHOptimizedAbort = this.isVCSTTHOptimizedAbort;
            bro.isTachoRPMStream = this.isTachoRPMStream;
            bro.isVCSErrorSpectra = this.isVCSErrorSpectra;
            bro.isMDA_FRS = isMDA_FRS;
            bro.isDualPhaseSignal = isDualPhaseSignal;
            bro.isXDataExplicit = isXDataExplicit;
            bro.isZDataExplicit = isZDataExplicit;
            bro.isOctWeightedTraceSignal = this.isOctWeightedTraceSignal;
            bro.is3DSignal = this.is3DSignal;
            bro.isHasTachoRPM = this.isHasTachoRPM;
            bro.LiveLabelX = this.LiveLabelX;
            bro.LiveLabelY = this.LiveLabelY;
            bro.LiveLabelZ = this.LiveLabelZ;
            bro.maReferenceDirection = this.maReferenceDirection;
            bro.maReferenceEntity = this.maReferenceEntity;
            bro.maReferenceID = this.maReferenceID;
            bro.maResponseDirection = this.maResponseDirection;
            bro.maResponseEntity = this.maResponseEntity;
            bro.maResponseID = this.maResponseID;
            bro.nSignalType = this.nSignalType;
            bro.nvhType = this.nvhType;
            bro.overallRMS = overallRMS;
            bro.overallPeak = overallPeak;
            bro.startXforRMS = startXforRMS;
            bro.endXforRMS = endXforRMS;
            // The three trace dictionaries get new instances filled with the same entries, so
            // later changes to one object's dictionaries do not show up in the other. The values
            // themselves are copied as they are.
            bro.DicTraceXMinMax = new ConcurrentDictionary<string, KeyValuePair<double, double>>(DicTraceXMinMax);
            bro.DicTraceInComposite = new ConcurrentDictionary<string, bool>(DicTraceInComposite);
            bro.DicTraceAVD = new ConcurrentDictionary<string, bool>(DicTraceAVD);
            bro.CurRPM1 = CurRPM1;
            bro.CurRPM2 = CurRPM2;
            bro.CurRPM3 = CurRPM3;
            // The recording metadata object is assigned as is rather than cloned.
            bro.recordingProperties = this.recordingProperties;
            bro.rpm = this.rpm;
            bro.samplingRate = this.samplingRate;
            bro.signalName = this.signalName;
            bro.signalType = this.signalType;
            bro.slmDeltaT = this.slmDeltaT;
            bro.xAxisLogFormat = this.xAxisLogFormat;
            // Arrays are reference types, so the copy and the source share the same xData (and,
            // below, the same zData) array. Writing into one array changes it for both.
            bro.xData = this.xData;
            bro.xName = this.xName;
            bro.xQuantity = this.xQuantity;
            bro.xStart = this.xStart;
            bro.xStep = this.xStep;
            bro.xUnit = this.xUnit;
            bro.yPeak = this.yPeak;
            bro.yQuantity = this.yQuantity;
            bro.yUnit = this.yUnit;
            bro.yUnitCur = this.yUnitCur;
            bro.yValley = this.yValley;
            bro.zData = this.zData;
            bro.zQuantity = this.zQuantity;
            bro.zStart = this.zStart;
            bro.zStep = this.zStep;
            bro.zUnit = this.zUnit;
            bro.captureTime = this.captureTime;
            bro.liveSignalType = this.liveSignalType;
            bro.vcsSignalType = this.vcsSignalType;
            bro.MinMaxIndex = this.MinMaxIndex;
            bro.isSineOrShockSpecturm = this.isSineOrShockSpecturm;
            bro.isShockTimeWithPoints = this.isShockTimeWithPoints;
            bro.CurRPM1 = this.CurRPM1;
            bro.CurRPM2 = this.CurRPM2;
            bro.isPCTimeTrace = this.isPCTimeTrace;
            bro.isCommonScope = this.isCommonScope;
            bro.isMIMOHMatrix = this.isMIMOHMatrix;
            bro.mimoLowFreq = this.mimoLowFreq;
            bro.mimoHighFreq = this.mimoHighFreq;
            bro.mimoSampleRate = this.mimoSampleRate;
            bro.mimoControlSignalNum = this.mimoControlSignalNum;
            bro.isVCSHSignal = this.isVCSHSignal;
            bro.isInputHistogramSignal = this.isInputHistogramSignal;
            bro.specType = this.specType;
            bro.isDivAvgSignal = this.isDivAvgSignal;
            bro.isOTStatisticPhase = this.isOTStatisticPhase;
            bro.isLimitSignal = this.isLimitSignal;
            bro.isImportedSignal = this.isImportedSignal;
            bro.isMultiResolutionSignal = this.isMultiResolutionSignal;
            bro.xStepLow = this.xStepLow;
            bro.multiResStopFreq = this.multiResStopFreq;
            // The VCS and DSA sub-properties are copied with their own Clone. Because the result
            // is cast with "as", the copy gets null if Clone returns a different type.
            if (this.vcsProperties != null)
            {
                bro.vcsProperties = this.vcsProperties.Clone() as VCSSignalProperty;
            }
            else
            {
                bro.vcsProperties = null;
            }

            if (this.dsaProperties != null)
            {
                bro.dsaProperties = this.dsaProperties.Clone() as DSASignalProperty;
            }
            else
            {
                bro.dsaProperties = null;
            }
            // When the source has no peak cache, nothing is assigned, so the copy keeps whatever
            // it already had, which is null for a new instance.
            if (this.PeakCache != null)
            {
                bro.PeakCache = new Dictionary<string, Tuple<double, double>>(this.PeakCache);
            }
        }

        /// <summary>
        /// Always creates a base SignalProperties, so a derived class must override this method to
        /// get a copy of its own type. The virtual CopyTo call still runs the derived copy logic on
        /// that new object.
        /// </summary>
        public virtual object Clone()
        {
            SignalProperties bro = new SignalProperties();
            this.CopyTo(bro);
            return bro;
        }

        /// <summary>
        /// Formats a value with the given number of significant digits (fixed digits for zero)
        /// </summary>
        protected string GetValidNumberString(double dValue, int digits)
        {
            // Non-positive digit counts, infinities and NaN skip the format strings and use the
            // default ToString.
            if (digits <= 0 || double.IsInfinity(dValue) || double.IsNaN(dValue))
                return dValue.ToString();
            // Zero is printed in fixed notation, because "G" would give just "0". For example,
            // with five digits it becomes "0.00000".
            if (dValue == 0)
                return dValue.ToString("F" + digits);
            // "G" keeps the given number of significant digits and switches to exponent form for
            // large values. With five digits, 0.0123456 gives "0.012346" and 123456.7 gives
            // "1.2346E+05".
            return dValue.ToString("G" + digits);
        }
        #endregion      
        public DateTimeNano generatedTime = CommonConstant.BaseTime;
        /// <summary>
        /// Defaults to -1, meaning no index has been set. CopyTo carries it over.
        /// </summary>
        public int MinMaxIndex = -1;
        /// <summary>
        /// Starts at the extreme opposite values, so that the first real sample compared against
        /// them replaces both the peak and the valley.
        /// </summary>
        public double yPeak = Double.MinValue;
        public double yValley = Double.MaxValue;
        /// <summary>
        /// The current factors default to 1, so applying them leaves values unchanged until they
        /// are set.
        /// </summary>
        public double CurFactorX = 1;
        public double CurFactorY = 1;
        public double CurFactorZ = 1;
        /// <summary>
        /// [symbol, minMax]
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public ConcurrentDictionary<string, KeyValuePair<double,double>> DicTraceXMinMax { get; private set; } = new ConcurrentDictionary<string, KeyValuePair<double, double>>();
        /// <summary>
        /// [symbol, RMS]
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public ConcurrentDictionary<string, double> DicTraceRMS { get; } = new ConcurrentDictionary<string, double>();
        /// <summary>
        /// Has a private setter like DicTraceXMinMax, so only this class can replace the instance,
        /// which CopyTo does with a new copy. DicTraceRMS has no setter at all, and CopyTo does not
        /// touch it.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public ConcurrentDictionary<string, bool> DicTraceInComposite { get; private set; } = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Maps a symbol to a flag. Like the composite map, each clone gets its own new copy.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public ConcurrentDictionary<string, bool> DicTraceAVD { get; private set; } = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Defaults to 3600 and is copied as is by CopyTo.
        /// </summary>
        public double rpm = 3600;
        public bool IsAdvLimitMomentSignal = false;
        public bool isLimitSignal = false;
        public double youngsFactor = 1;
        public double slmDeltaT = 0;
        /// <summary>
        /// Starts at 1. CopyTo does not assign it, so a clone keeps this default.
        /// </summary>
        public double scaleFactor = 1d;
        public bool IsForDisplay = true;
        public string LiveLabelX = string.Empty;
        public string LiveLabelY = string.Empty;
        public string LiveLabelZ = string.Empty;
        /// <summary>
        /// NaN marks both the first x value and the sweep frequency as not yet known. Any
        /// comparison with NaN is false, so callers need double.IsNaN to test them.
        /// </summary>
        public double FirstPointXValue = double.NaN;
        public double sweepFrequency = double.NaN;
        public bool isSineOrShockSpecturm = false;
        public bool isShockTimeWithPoints = false;



        /// <summary>
        /// The MIMO range and rate default to NaN, and the control signal count defaults to -1,
        /// until set. CopyTo copies all five MIMO fields.
        /// </summary>
        public bool isMIMOHMatrix = false;
        public double mimoLowFreq = double.NaN;
        public double mimoHighFreq = double.NaN;
        public double mimoSampleRate = double.NaN;
        public int mimoControlSignalNum = -1;

        /// <summary>
        /// is EMA-Sine for 3-ports
        /// </summary>
        public bool isEMASine = false;
        /// <summary>
        /// Dwelling frequencies (D-FRF) for EMA Sine
        /// </summary>
        public string dwellingFreqsForEMASine = "";
    }
}
