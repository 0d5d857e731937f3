/*
 * Defines the shared base for recorded signals. Frame counts, sizes, names, dimensions and types
 * are read lazily through abstract hooks and cached in fields, and units and labels come from
 * abstract per-dimension accessors. Frame reads resolve their data from an override hook or from
 * the parent recording. They then pass through display, integration, octave and engineering-unit
 * settings. Several GetFrame overloads write the shared displayFormat and zAxisQuantity fields,
 * and can also change the Y unit, before reading. A later call without explicit settings inherits
 * those values. The UnApplyEUSetting pair rescales raw data rows from a signal's default factor
 * and offset into the currently selected engineering unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;
using Common;
using Common.Spider;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    public abstract partial class CommonSignal : ISignal, IDisplayName, IAnnotatable, IDisposable
    {
		#region static members

        /// <summary>
        /// Static display and RMS options are shared by every signal instance, so a change to one
        /// of them applies to all signals at once.
        /// </summary>
        public static bool IsRMSFrequencyRangeEnabled;
        public static bool IsRMSFrequencyDispEnabled;
        public static bool IsDisplayRMSForTimeSignals;
        public static bool IsDisplayRMSForFreqSignals;
        public static bool IsRPMDispEnabled;
        public static double RMSStartFrequency;
        public static double RMSEndFrequency;
        public static bool IsOverallRMSForTimeSignals;
        public static int NumOfSignificantDigits;
        public static ContunueTimeStream TimeStreamShowMode;
        public static bool IsAutoTestRunning;
        /// <summary>
        /// Starts false, so saved block signals keep their own start unless this is switched on.
        /// </summary>
        public static bool IsSavedBlockSigStartFromZero = false;
        private static Task calculateRmsTask = null;
        public static int Max3DDisplayTraces;
        #endregion

        /// <summary>
        /// Private flag that the members below never read or write.
        /// </summary>
        private bool isXstepSame = false;
        /// <summary>
        /// Set by the copy constructor to record that isComplexData already holds a value copied
        /// from the source signal.
        /// </summary>
        public bool isComplexDataChecked = false;
        #region protected data members

        /// <summary>
        /// The cached fields dimension, frameCount, frameSize, name and signalType use zero, empty
        /// or Unknown to mean "not loaded yet". Their properties call the matching Internal* hook
        /// only while the field still holds that value.
        /// </summary>
        protected ulong dimension;

        protected ulong frameCount;

        protected ulong frameSize;

        protected string name;

        protected object tag;

        /// <summary>
        /// Backing field for Recording. The getter may replace it with a reopened recording of the
        /// same runtime type.
        /// </summary>
        protected IRecording parentRecording;

        protected SignalType signalType;

        protected DisplayFormat displayFormat;

        protected ZAxisQuantity zAxisQuantity;

        protected SignalProperties sigProperties;

        protected Dictionary<int, double[][]> minmaxDataCache;

        protected MinMaxExtractor internalExtractor;

        protected IMinMaxExtractor globalDataExtractor = null;

        public Action<ExportStatus> delExportStatus;
        public ExportStatus exportStatus;

        #endregion

        #region private data members

        /// <summary>
        /// Set to true by the parameterless constructor, which every other constructor chains to.
        /// </summary>
        internal bool isValidSignal;

        /// <summary>
        /// contains peripheral signals of vector signal.
        /// </summary>
        protected List<ISignal> peripheralSignals;
        /// <summary>
        /// Created lazily by GetVCCurveSignals. The same list instance is returned each time, so a
        /// caller's additions persist.
        /// </summary>
        protected List<ISignal> vcCurveSignals;
        protected ChannelSensitivity chnSensitivity;
        public bool isComplexData;
        protected ulong signalIndex;
        protected List<AnnotationItem> annotationItems;
        #endregion

        #region constructors

        /// <summary>
        /// Sets the "not loaded" sentinels so the lazy property getters query the subclass on first
        /// access.
        /// </summary>
        protected CommonSignal()
        {
            signalType = SignalType.Unknown;
            displayFormat = DisplayFormat.Auto;
            zAxisQuantity = ZAxisQuantity.NotUsed;
            isValidSignal = true;
        }

        /// <summary>
        /// Copy constructor that takes the cached metadata and the property object from an existing
        /// signal. When bShallow is true, the parent recording is not copied, so the new signal has
        /// no recording to fall back on when reading frames. Properties is assigned by reference,
        /// not cloned, so both signals see the same SignalProperties instance.
        /// </summary>
        protected CommonSignal(ISignal signal, bool bShallow)
            : this()
        {
            displayFormat = DisplayFormat.Auto;

            dimension = signal.Dimension;
            frameCount = signal.FrameCount;
            frameSize = signal.FrameSize;
            name = signal.Name;
            signalIndex = signal.SignalIndex;
            signalType = signal.Type;

            if (!bShallow)
            {
                parentRecording = signal.Recording;
            }

            sigProperties = signal.Properties;
            isComplexData = signal.IsComplexData;
            // The complex flag was taken from the source above, so it is marked as already
            // determined.
            isComplexDataChecked = true;
        }

        protected CommonSignal(IRecording recording)
            : this(recording, 0)
        {
        }

        /// <summary>
        /// Assigns through the Recording property rather than the field. The setter then runs
        /// InitSignalProperties when a non-null recording is given. A null recording leaves the
        /// signal without properties initialisation.
        /// </summary>
        protected CommonSignal(IRecording recording, uint signalIndex)
            : this()
        {
            SignalIndex = signalIndex;
            Recording = recording;

            // When the recording is an ODS recording whose measurement is an NVH measurement, the
            // device serial numbers are copied into the recording properties. Otherwise they are
            // left untouched.
            if (Recording != null && Recording.RecordingProperty != null)
            {
                ODSRecording ur = parentRecording as ODSRecording;
                if (ur != null && ur?.ODSInstance?.Measurement is NVHMeasurement ms)
                {
                    Recording.RecordingProperty.DeviceSNs = ms.Device?.DeviceSNs;
                }
            }
        }
        #endregion

        #region virtual properties areas

        internal bool IsExportingUFF { get; set; }
        public bool IsMRSignalExportToCSV { get; set; }

        /// <summary>
        /// The base class reports no RPM support; subclasses override this to enable it.
        /// </summary>
        public virtual bool IsRPMEnabled { get { return false; } }

        /// <summary>
        /// The base class ignores autoGenerate and returns a lazily created, initially empty list.
        /// </summary>
        public virtual List<ISignal> GetVCCurveSignals(bool autoGenerate)
        {
            if (vcCurveSignals == null)
            {
                vcCurveSignals = new List<ISignal>();
            }
            return vcCurveSignals;
        }
        
        /// <summary>
        /// Created on first access, so callers never receive null and can add to the returned list
        /// directly.
        /// </summary>
        public virtual List<ISignal> PeripheralSignals
        {
            get
            {
                if (peripheralSignals == null)
                {
                    peripheralSignals = new List<ISignal>();
                }
                return peripheralSignals;
            }
        }

        /// <summary>
        /// Flag to indicate if Apply Window is selected.
        /// </summary>
        public virtual bool IsTimeBlockWithWindowApplied { get; set; }

        public virtual _WindowType WindowType { get; }

        #endregion

        #region Events

        /// <summary>
        /// Subscriptions go to the signalNameChanged delegate field, which is what the rename path
        /// raises.
        /// </summary>
        public event SignalRenameEventHandler SignalNameChanged
        {
            add { signalNameChanged += value; }
            remove { signalNameChanged -= value; }
        }

        /// <summary>
        /// Subscriptions go to the signalPropertyChanged delegate field.
        /// </summary>
        public event SignalPropertyChangedEventHandler SignalPropertyChanged
        {
            add { signalPropertyChanged += value; }
            remove { signalPropertyChanged -= value; }
        }

        #endregion

        #region Public properties

        public IMinMaxExtractor GlobalDataExtractor
        {
            get { return globalDataExtractor; }
        }

        public virtual object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        #region Properties

        /// <summary>
        /// The getter also refreshes duration whenever samplingRate is positive. duration =
        /// blockSize / (1 / xStep), which is blockSize × xStep. For example, blockSize 1024 with
        /// xStep 0.001 gives 1.024. The property object is returned even when the refresh is
        /// skipped, and it may be null.
        /// </summary>
        [Browsable(false)]
        public virtual SignalProperties Properties
        {
            [DebuggerStepThrough]
            get
            {
                if (sigProperties != null && sigProperties.samplingRate > 0)
                {
                    double duration = sigProperties.blockSize / (1.0 / sigProperties.xStep);
                    if (sigProperties.duration != duration)
                        sigProperties.duration = duration;
                }
                return sigProperties;
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Unit X of this signal")]
        public virtual string UnitX
        {
            get
            {
                return GetUnit(0);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Unit Y of this signal")]
        public virtual string UnitY
        {
            get
            {
                return GetUnit(1);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Label X of this signal")]
        public virtual string LabelX
        {
            get
            {
                return GetLabel(0);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Label Y of this signal")]
        public virtual string LabelY
        {
            get
            {
                return GetLabel(1);
            }
        }

        /// <summary>
        /// Created on first access and then reused, so every caller shares one extractor per
        /// signal.
        /// </summary>
        public MinMaxExtractor Extractor
        {
            get
            {
                if (internalExtractor == null)
                    internalExtractor = new MinMaxExtractor();
                return internalExtractor;
            }
        }

        /// <summary>
        /// Reads the name field rather than Name, so calling ToString never triggers the lazy name
        /// lookup. An unloaded name falls back to the type name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Called by the Recording setter after the parent changes. The base version does nothing
        /// and reports false.
        /// </summary>
        protected virtual bool InitSignalProperties()
        {
            return false;
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Description("Frame count of this signal")]
        public virtual ulong FrameCount
        {
            get
            {
                // If the subclass hook itself returns 0, nothing is cached and the hook runs again
                // on every access.
                if (frameCount == 0u)
                {
                    frameCount = InternalGetFrameCount();
                }
                return frameCount;
            }
            set { frameCount = value; }
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Description("Frame size of this signal")]
        public virtual ulong FrameSize
        {
            get
            {
                if (frameSize == 0u)
                {
                    frameSize = InternalGetFrameSize();
                }
                return frameSize;
            }
            set { frameSize = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("Untitled signal")]
        [Description("Name of this signal")]
        public virtual string Name
        {
            // Fills the name lazily from the subclass only while it is null or empty.
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = InternalGetSignalName();
                }
                return name;
            }
            set
            {
                // Empty names and unchanged names are ignored, so no rename event is raised for
                // them.
                if (!string.IsNullOrEmpty(value) && value != this.name)
                {
                    try
                    {
                        // The rename hook receives the old and new names before the field changes.
                        // If it throws, the exception is written to the console and the old name
                        // stays. If it succeeds, the new name is also mirrored into
                        // Properties.signalName.
                        SignalRenameArgs args = new SignalRenameArgs(name, value);
                        OnSignalNameChanged(args);
                        name = value;

                        Properties.signalName = name;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("Untitled signal")]
        [Description("Display Name of this signal")]
        public virtual string DisplayName
        {
            // An alias of Name, so setting it follows the same rename rules and raises the same
            // event.
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Description("Dimension of this signal")]
        public virtual ulong Dimension
        {
            get
            {
                if (dimension == 0u)
                {
                    dimension = InternalGetDimension();
                }
                return dimension;
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Signal Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue(SignalType.Unknown)]
        [ReadOnly(true)]
        [Description("Type of this signal")]
        public virtual SignalType Type
        {
            // Unknown is the "not loaded" marker, so assigning Unknown through the setter makes
            // the next read query InternalGetSignalType again.
            get
            {
                if (signalType == SignalType.Unknown)
                {
                    signalType = InternalGetSignalType();
                }
                return signalType;
            }
            set { signalType = value; }
        }

        [Browsable(false)]
        public virtual DisplayFormat DisplayFormat
        {
            get
            {
                return displayFormat;
            }
            set
            {
                if (displayFormat != value)
                {
                    displayFormat = value;
                }
            }
        }

        [Browsable(false)]
        public virtual ZAxisQuantity ZAxisQuantity
        {
            get
            {
                return zAxisQuantity;
            }
            set
            {
                if (value != zAxisQuantity)
                {
                    zAxisQuantity = value;
                }
            }
        }
        [Browsable(false)]
        public virtual IRecording Recording
        {
            // Reading this property can reopen the recording. If the parent is a CommonRecording
            // that has been closed and its file type is not CSV, ASCII, SAN_ESU or ASCII_Expand,
            // the manager opens it again by path. The new instance replaces the parent only when
            // it has the same runtime type. If it does not, the closed instance is still returned.
            get
            {
                CommonRecording cr = parentRecording as CommonRecording;
                if ((cr != null && cr.IsClosed))
                {
                    RecordingType rdType = RecordingManager.Manager.GetRecordingTypeByFileName(cr.RecordingProperty.RecordingPath);
                    if (!(rdType == RecordingType.CSV
                        || rdType == RecordingType.ASCII
                        || rdType == RecordingType.SAN_ESU
                        || rdType == RecordingType.ASCII_Expand))
                    {
                        IRecording recNode;
                        RecordingManager.Manager.OpenRecording(parentRecording.RecordingProperty.RecordingPath, out recNode);
                        if (recNode != null && recNode.GetType() == parentRecording.GetType())
                        {
                            parentRecording = recNode;
                        }
                    }
                }
                return parentRecording;
            }
            set
            {
                // Null and the current recording are ignored, so InitSignalProperties runs only on
                // a real change of parent.
                if (value != null && parentRecording != value)
                {
                    parentRecording = value;
                    InitSignalProperties();
                }
            }
        }

        /// <summary>
        /// Removes parentheses anywhere in the string, then trims superscript marks, the acute
        /// sign, the half sign and spaces from the ends only. For example, "(m/s²)" becomes "m/s"
        /// after both steps. Null or empty input is returned unchanged.
        /// </summary>
        protected string TrimQuantityString(string quantity)
        {
            if (!string.IsNullOrEmpty(quantity))
            {
                quantity = quantity.Replace("(", "").Replace(")", "").Trim('²', '³', '´', '½',' ');
            }
            return quantity;
        }

        /// <summary>
        /// The base class returns an empty quantity for every dimension. The AVD and strain checks
        /// below therefore report false unless a subclass supplies a quantity.
        /// </summary>
        public virtual string GetQuantity(int dimension)
        {
            return string.Empty;
        }

        public virtual AoPhysicalDimension GetPhysicDimension(int dimension)
        {
            return null;
        }

        /// <summary>
        /// Only the Y dimension (1) can need acceleration, velocity or displacement conversion. The
        /// target mode comes from Properties when the settings' display format is Auto, and from
        /// the settings otherwise. For AVD quantities, no conversion is needed when the target is
        /// Origin or the quantity already matches it: a velocity quantity with mode Velocity gives
        /// false, while an acceleration quantity with mode Displacement gives true. Other signals
        /// convert only when IsHSignalSupportAVDConversion accepts them and the mode's integer
        /// value differs from the type it reports.
        /// </summary>
        public virtual bool RequireAVDConversion(int dimension, SignalDataSetting sds = default(SignalDataSetting))
        {
            if (dimension != 1)
                return false;

            var im = sds.DisplayFormat == DisplayFormat.Auto ? Properties.integrationMode : sds.IntegrationMode;
            if (IsAVDSignal())
            {
                string qns = GetQuantity(1);

                if (im == IntegrationMode.Origin ||
                    (im == IntegrationMode.Acceleration && qns.Contains(CommonConstant.WellKnownAcceleration)) ||
                    (im == IntegrationMode.Displacement && qns.Contains(CommonConstant.WellKnownDisplacement)) ||
                    (im == IntegrationMode.Velocity && qns.Contains(CommonConstant.WellKnownVelocity)))
                    return false;
                else
                    return true;
            }
            else //non avd signals
            {
                int atype = 0;
                bool bHasH3HDB = false;
                if (IsHSignalSupportAVDConversion(out atype, out bHasH3HDB))
                {
                    if (im == IntegrationMode.Origin || (int)im == atype)
                        return false;
                    else
                        return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// True when the Y quantity name contains the well-known acceleration, velocity or
        /// displacement text. The match is by substring, not exact equality.
        /// </summary>
        public virtual bool IsAVDSignal()
        {
            string qns = GetQuantity(1);
            if (qns.Contains(CommonConstant.WellKnownAcceleration) || qns.Contains(CommonConstant.WellKnownVelocity) || qns.Contains(CommonConstant.WellKnownDisplacement))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Mirrors the AVD check for strain and stress: conversion is skipped in Origin mode or
        /// when the Y quantity already matches the target (strain for Strain, pressure for Stress).
        /// Any other dimension returns false.
        /// </summary>
        public virtual bool RequireStrainStressConversion(int dimension)
        {
            if (dimension != 1)
                return false;

            string qns = GetQuantity(1);
            if (Properties.strainConversionMode == StrainConversionMode.Origin ||
                (Properties.strainConversionMode == StrainConversionMode.Strain && qns.Contains(CommonConstant.WellKnownStrain)) ||
                (Properties.strainConversionMode == StrainConversionMode.Stress && qns.Contains(CommonConstant.WellKnownPressure)))
                return false;
            else
                return true;
        }

        /// <summary>
        /// True when the Y quantity name contains the well-known strain or pressure text.
        /// </summary>
        public virtual bool IsStrainStressSignal()
        {
            string qns = GetQuantity(1);
            if (qns.Contains(CommonConstant.WellKnownStrain) || qns.Contains(CommonConstant.WellKnownPressure))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds the label with the formatter chosen by software mode, VDC/VDS or standard. If
        /// that gives nothing, it falls back to UnitX for dimension 0 or UnitY for dimension 1.
        /// Dimensions beyond 1 have no fallback, and the final check turns a null result into an
        /// empty string.
        /// </summary>
        public virtual string GetLabelWithoutFormatPrefix(int dimension)
        {
            string qn = GetDisplayLabel(GetQuantity(dimension));
            string displayLabel = string.Empty;
            if (!RecordingManager.Manager.SoftwareMode.IsVDCOrVDS())
            {
                displayLabel = FormatLabelWithoutFormatPrefix(qn, dimension);
            }
            else
            {
                displayLabel = FormatVDCLabelWithoutFormatPrefix(qn, dimension);
            }

            if (string.IsNullOrEmpty(displayLabel))
            {
                if (dimension == 0)
                {
                    displayLabel = UnitX;
                }
                else if (dimension == 1)
                {
                    displayLabel = UnitY;
                }
                if (string.IsNullOrEmpty(displayLabel))
                {
                    displayLabel = string.Empty;
                }

            }

            return displayLabel;
        }

        #endregion Properties

        #endregion Public properties

        #region Member functions

        #region internal get database information functions

        /// <summary>
        /// Subclass hooks read from the underlying store. The lazy getters above call them only
        /// while the cached value is still at its sentinel.
        /// </summary>
        abstract protected SignalType InternalGetSignalType();

        abstract protected ulong InternalGetFrameCount();

        abstract protected ulong InternalGetFrameSize();

        abstract protected string InternalGetSignalName();

        abstract protected ulong InternalGetDimension();

        abstract protected bool InternalIsComplexData();

        #endregion

        #region APIs for geting signal data


        #region public data APIS V2

        abstract public string GetUnit(int dimension);

        abstract public void SetUnit(int dimension, string unitName, double factor, double offset);

        abstract public string GetLabel(int dimension);
        abstract public List<string> GetYLabel();
        abstract public string GetExportLabel(int dimension);

        /// <summary>
        /// Overwrites the shared display-format and Z-axis fields, so later parameterless GetFrame
        /// calls keep these values. The cast gives null unless T is double, because the frame is a
        /// double[][].
        /// </summary>
        [Obsolete]
        virtual public T[][] GetFrame<T>(int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            displayFormat = format;
            zAxisQuantity = zQtt;
            return GetFrame(frameIndex) as T[][];
        }

        [Obsolete]
        virtual public T[][] GetFrame<T>(int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            displayFormat = format;
            zAxisQuantity = zQtt;
            return GetFrame(startFrameIndex, endFrameIndex) as T[][];
        }

        /// <summary>
        /// Display format is the spectrum-scaling base plus the scaling value. An empty engiUnit
        /// falls back to the current Y unit. Except for strain-rosette, VC and oscillation-phase
        /// signals with a Y quantity, that unit is selected in SensitivityController, and its name,
        /// factor and offset become the Y unit before the frame is read.
        /// </summary>
        virtual public T[][] GetFrame<T>(int frameIndex, _SpectrumScalingType spectrum, string engiUnit = "")
        {
            displayFormat = DisplayFormat.Common__SpectrumScalingType_Begin + (int)spectrum;
            zAxisQuantity = ZAxisQuantity.NotUsed;
            if(engiUnit =="" )
            engiUnit = UnitY;
            if (!string.IsNullOrEmpty(sigProperties.yQuantity) && (Properties.NvhType != _NVHType.StrainRosette) && (Properties.NvhType != _NVHType.VC) && (Properties.NvhType != _NVHType.OscillationPhase))
            {
                SensitivityController.SetSelectedEU(sigProperties.yQuantity, engiUnit);
                NVHUnit uInfo = SensitivityController.GetUnit(sigProperties.yQuantity, engiUnit);
                SetUnit(1, uInfo.Name, uInfo.Factor, uInfo.Offset);
            }

            return GetFrame(frameIndex) as T[][];
        }

        /// <summary>
        /// Forces the log-magnitude EU RMS² format and re-applies the current Y unit through
        /// SensitivityController before reading. The format change stays on the signal afterwards.
        /// </summary>
        virtual public T[][] GetFrame<T>(int frameIndex)
        {
            displayFormat = DisplayFormat.Log_LogMag_EURMS2;
            zAxisQuantity = ZAxisQuantity.NotUsed;

            string eu = UnitY;
            if (!string.IsNullOrEmpty(sigProperties.yQuantity) && (Properties.NvhType != _NVHType.StrainRosette) && (Properties.NvhType != _NVHType.VC) && (Properties.NvhType != _NVHType.OscillationPhase))
            {
                SensitivityController.SetSelectedEU(sigProperties.yQuantity, eu);
                NVHUnit uInfo = SensitivityController.GetUnit(sigProperties.yQuantity, eu);
                SetUnit(1, uInfo.Name, uInfo.Factor, uInfo.Offset);
            }

            return GetFrame(frameIndex) as T[][];
        }

        virtual public T[][] GetFrame<T>(int startFrameIndex, int endFrameIndex)
        {
            return GetFrame(startFrameIndex, endFrameIndex) as T[][];
        }

        /// <summary>
        /// Snapshots the signal's current display format, Z quantity and the integration and strain
        /// modes from Properties. IsOrigion is left at its default, so data settings are applied.
        /// </summary>
        virtual public double[][] GetFrame(int frameIndex)
        {
            var dspSetting = new SignalDataSetting()
            {
                DisplayFormat = DisplayFormat,
                IntegrationMode = Properties.integrationMode,
                StrainConversionMode = Properties.strainConversionMode,
                ZAxisQuantity = ZAxisQuantity
            };
            return GetFrame(frameIndex, dspSetting);
        }

        /// <summary>
        /// The override hook OnFrameDataRequired is tried first, and the parent recording is used
        /// only when it returns null. The octave frequency mapping of row 0 runs only for data the
        /// hook supplied, on frequency signals whose octaveType is positive.
        /// </summary>
        virtual public double[][] GetFrame(int frameIndex, SignalDataSetting signalDataSetting)
        {
            double[][] values = OnFrameDataRequired(frameIndex);

            if (values == null)
            {
                if (this.Recording != null)
                {
                    values = this.Recording.GetSignalFrame(this, frameIndex);
                }
            }
            else
            {
                if (Properties.SignalType == SignalType.Frequency &&
                    ((FrequencyDomainSignalProperties)Properties).octaveType > 0)
                {
                    values[0] = GetOctaveRealFreqValueArray(((FrequencyDomainSignalProperties)Properties).octaveType, values[0]);
                }
            }

            // Unless the setting asks for origin data, display and unit settings are applied to
            // the values in place. Power spectra then get their frequency row remapped when an APS
            // octave type is set.
            if (values != null && !signalDataSetting.IsOrigion)
            {
                if (!signalDataSetting.IsOrigion)
                {
                    ApplyDataSettings(values, signalDataSetting);
                    if (signalDataSetting.APSOctaveType > 0 && Properties.nvhType == _NVHType.PowerSpectrum)
                    {
                        values[0] = GetOctaveRealFreqValueArray((int)signalDataSetting.APSOctaveType, values[0]);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// The spectrum value is used twice: offset from the scaling base for the data setting, and
        /// cast directly for the signal's own DisplayFormat. These two can differ.
        /// </summary>
        virtual public double[][] GetFrame(int frameIndex, _SpectrumScalingType spectrum, string engiUnit = "")
        {
            DisplayFormat dspFormat = DisplayFormat.Common__SpectrumScalingType_Begin + (int)spectrum;
            this.DisplayFormat = (DisplayFormat)spectrum;

            if (Type == SignalType.Frequency)
            {
                // The condition holds for strain-rosette, VC and FRF signals. These get fixed
                // format values, and a signal named "H(f)" gets its own pair.
                if (!(Properties.NvhType != _NVHType.StrainRosette && Properties.NvhType != _NVHType.VC) || Properties.NvhType == _NVHType.FRF)
                {
                    dspFormat = (DisplayFormat)1500;
                    DisplayFormat = (DisplayFormat)200;

                    if (Name == "H(f)")
                    {
                        dspFormat = (DisplayFormat)1200;
                        DisplayFormat = (DisplayFormat)200;
                    }
                }

                // Strain engineering-unit reciprocal power spectra use dB magnitude for the data
                // and a DisplayFormat offset by the spectrum value.
                if (Properties.MeasurementType == MeasurementConfigType.STREngineerringUnit && Properties.NvhType == _NVHType.PowerSpectrumReciprocal)
                {
                    dspFormat = DisplayFormat.Log_dBMag_EURMS2;
                    DisplayFormat = (DisplayFormat)130 + (int)spectrum;
                }

                Properties.specType = spectrum;

                // Spectrograms override the above, resetting the display format to Unknown and the
                // scaling type to Default.
                if (Properties.NvhType == _NVHType.Spectrogram)
                {
                    DisplayFormat = DisplayFormat.Unknown;
                    Properties.specType = _SpectrumScalingType.Default;
                }
            }

            // Only the format is set here, so integration mode, Z quantity and IsOrigion keep
            // their struct defaults, and data settings are applied when the frame is read.
            SignalDataSetting dataSetting = new SignalDataSetting()
            {
                DisplayFormat = dspFormat
            };

            if (engiUnit == "")
                engiUnit = UnitY;
            if (!string.IsNullOrEmpty(sigProperties.yQuantity) && (Properties.NvhType != _NVHType.StrainRosette) && (Properties.NvhType != _NVHType.VC) && (Properties.NvhType != _NVHType.OscillationPhase))
            {
                SensitivityController.SetSelectedEU(sigProperties.yQuantity, engiUnit);
                NVHUnit uInfo = SensitivityController.GetUnit(sigProperties.yQuantity, engiUnit);
                SetUnit(1, uInfo.Name, uInfo.Factor, uInfo.Offset);
            }

            return GetFrame(frameIndex, dataSetting);
        }
                
        /// <summary>
        /// A supplied setting is used unchanged and isOrigion is then ignored. Only the null case
        /// builds settings from the signal's current state with the given flag.
        /// </summary>
        virtual public double[][] GetFrame(int frameIndex, bool isOrigion = false, SignalDataSetting? signalDataSetting = null)
        {
            if (signalDataSetting == null)
            {
                signalDataSetting = new SignalDataSetting()
                {
                    DisplayFormat = DisplayFormat,
                    IntegrationMode = Properties.integrationMode,
                    StrainConversionMode = Properties.strainConversionMode,
                    ZAxisQuantity = ZAxisQuantity,
                    IsOrigion = isOrigion
                };
            }
            return GetFrame(frameIndex, signalDataSetting.Value);
        }

        /// <summary>
        /// Unlike the single-frame read, the recording is tried first and OnFramesDataRequired is
        /// the fallback. Settings are applied through the parameterless ApplyDataSettings, and no
        /// octave remapping is done.
        /// </summary>
        virtual public double[][] GetFrame(int startFrameIndex, int endFrameIndex)
        {
            double[][] values = null;
            if (this.Recording != null)
            {
                values = this.Recording.GetSignalFrame(this, startFrameIndex, endFrameIndex);
            }
            if (values == null)
            {
                values = OnFramesDataRequired(startFrameIndex, endFrameIndex);
            }
            if (values != null)
            {
                ApplyDataSettings(values);
            }

            return values;
        }
        #endregion public data APIS V2

        [Browsable(false)]
        public virtual ChannelSensitivity ChnSensitivity { get { return chnSensitivity; } }

        #endregion APIs for geting signal data

        /// <summary>
        /// NVH curve types, SLM histograms and SLM signals are returned as they are. Otherwise X
        /// and then Y are rescaled using the default factors and offsets in Properties.
        /// </summary>
        protected void UnApplyEUSetting(double[][] values)
        {
            if (Properties.nvhType == _NVHType.NVHCurve || Properties.nvhType == _NVHType.AWeightedNVHCurve
                || Properties.nvhType == _NVHType.PReferenceNVHCurve || Properties.nvhType == _NVHType.SReferenceNVHCurve || Properties.isSLMHistogram)
            {
                return;
            }

            if (Properties.isSLMSignal)
                return;
                
            UnApplyEUSetting(values, 0, Properties.defaultFactorX, Properties.defaultOffsetX);
            UnApplyEUSetting(values, 1, Properties.defaultFactorY, Properties.defaultOffsetY);
        }

        protected void UnApplyEUSetting(double[][] values, int dimension, double defaultFactor, double defautOffset)
        {
            string defaultEu = string.Empty;
            // A default factor of effectively zero (below 1e-12) is treated as unknown and derived
            // from the current unit name. Parentheses are stripped, "g" on Y becomes "g's", and
            // "millisecond" becomes "ms" before parsing. A parsed scale or offset above 1e-12 is
            // used and its quantity remembered. Otherwise the factor becomes 1. When a non-zero
            // factor is passed in, defaultEu stays empty.
            if (Math.Abs(defaultFactor) < 1.0e-12)
            {
                string uName = GetUnit(dimension);
                uName = uName.Trim('(', ')');
                if (uName == "g" && dimension == 1)
                {
                    uName = "g's";
                }
                if (uName.Contains("millisecond"))
                {
                    uName = uName.Replace("millisecond", "ms");
                }
                double ofst, scale;
                string qn;
                AoPhysicalDimension physicalDimension;
                SensitivityController.ParseUnit(ref uName, out qn, out physicalDimension, out scale, out ofst);
                if (scale > 1.0e-12 || ofst > 1.0e-12)
                {
                    defaultFactor = scale;
                    defautOffset = ofst;
                    defaultEu = qn;
                }
                else
                {
                    defaultFactor = 1.0;
                }
            }

            double unitExponent = 1.0;

            // The physical dimension comes from the subclass first and then from the remembered
            // quantity. If neither yields one, the data is left unchanged.
            AoPhysicalDimension pdInstance = GetPhysicDimension(dimension);
            if (pdInstance == null)
            {
                pdInstance = SensitivityController.GetPhyDimensionByQuantity(defaultEu);
                if (pdInstance == null)
                {
                    return;
                }
            }
            // For Y, the signal's own quantity wins when present. Otherwise the quantity parsed
            // from the unit is used, which is empty unless the factor was derived above.
            string yQuantity = string.Empty;
            if (dimension == 1 && !string.IsNullOrEmpty(GetQuantity(1)))
            {
                yQuantity = GetQuantity(1);
            }
            else
            {
                yQuantity = defaultEu;
            }
            // This branch covers data with no integration change: Origin mode, any dimension
            // except Y, or a Y quantity that already matches the mode. The selected unit's
            // exponent scales the factor. For example, factor 9.81 with exponent 2 gives 96.2361.
            if (Properties.integrationMode == IntegrationMode.Origin || dimension != 1 ||
                (Properties.integrationMode == IntegrationMode.Acceleration && yQuantity.Contains(CommonConstant.WellKnownAcceleration)) ||
                (Properties.integrationMode == IntegrationMode.Displacement && yQuantity.Contains(CommonConstant.WellKnownDisplacement)) ||
                (Properties.integrationMode == IntegrationMode.Velocity && yQuantity.Contains(CommonConstant.WellKnownVelocity)))
            {
                if (!RecordingManager.Manager.SoftwareMode.IsVDCOrVDS())
                {
                    SensitivityController.GetSelectedEU(pdInstance, defaultEu, out unitExponent);
                }
                else
                {
                    SensitivityController.GetVDCSelectedEU(pdInstance, defaultEu, out unitExponent);
                }
                double scale;
                // PA live signals skip the exponent except for reciprocal power spectra, so their
                // factor is applied as is.
                if (sigProperties.liveSignalType != LiveSignalType.PA)
                {
                    scale = Math.Pow(defaultFactor, unitExponent);
                }
                else
                {
                    if (Properties.nvhType == _NVHType.PowerSpectrumReciprocal)
                    {
                        scale = Math.Pow(defaultFactor, unitExponent);
                    }
                    else
                    {
                        scale = defaultFactor;
                    }
                }
                

                // The default offset is combined with the unit's offset. Values are rescaled only
                // when the scale differs from 1 or the offset from 0 by more than 1e-12, and the
                // offset is applied negated.
                double offsetDiff = defautOffset + GetUnitOffset(dimension);
                if ((Math.Abs(scale - 1.0) > 1.0e-12 || Math.Abs(offsetDiff) > 1.0e-12) && values != null)
                {
                    ApplyFactorAndOffset(values[dimension], scale, -offsetDiff);
                }
            }
            else
            {
                // This branch covers integration to a different quantity. The selected unit for
                // the target is taken from the mode: Acceleration, Velocity, or otherwise
                // Displacement. The VDC/VDS table is used in that software mode.
                NVHUnit curUnitInfo;
                // Well known quantity.
                if (Properties.integrationMode == IntegrationMode.Acceleration)
                {
                    if (!RecordingManager.Manager.SoftwareMode.IsVDCOrVDS())
                    {
                        curUnitInfo = SensitivityController.GetSelectedEU(CommonConstant.WellKnownAcceleration);
                    }
                    else
                    {
                        curUnitInfo = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownAcceleration);
                    }
                }
                else if (Properties.integrationMode == IntegrationMode.Velocity)
                {
                    if (!RecordingManager.Manager.SoftwareMode.IsVDCOrVDS())
                    {
                        curUnitInfo = SensitivityController.GetSelectedEU(CommonConstant.WellKnownVelocity);
                    }
                    else
                    {
                        curUnitInfo = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownVelocity);
                    }
                }
                else
                {
                    if (!RecordingManager.Manager.SoftwareMode.IsVDCOrVDS())
                    {
                        curUnitInfo = SensitivityController.GetSelectedEU(CommonConstant.WellKnownDisplacement);
                    }
                    else
                    {
                        curUnitInfo = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownDisplacement);
                    }
                }

                double factor;
                // Power and reciprocal power spectra of non-PA live signals square the factor, for
                // example 2 becomes 4, because those values hold squared amplitudes. Every other
                // case uses the factor unchanged.
                if ((Properties.nvhType == _NVHType.PowerSpectrum || Properties.nvhType == _NVHType.PowerSpectrumReciprocal) && Properties.liveSignalType != LiveSignalType.PA)
                {
                    factor = defaultFactor; factor *= factor;
                }
                else if (Properties.nvhType == _NVHType.PowerSpectrum)
                {
                    factor = defaultFactor;
                }
                else
                {
                    factor = defaultFactor;
                }
                // Only the target unit's offset is added here. The same 1e-12 thresholds decide
                // whether the row of this dimension is rescaled.
                double offset = defautOffset + curUnitInfo.Offset;
                if (Math.Abs(factor - 1.0) > 1.0e-12 || Math.Abs(offset) > 1.0e-12)
                {
                    ApplyFactorAndOffset(values[dimension], factor, -offset);
                }
            }
        }
        #endregion Member functions
    }
}
