/*
 * Wraps one signal of an ASAM ODS recording, choosing its submatrix by the inherited signalIndex.
 * Signal type, frame size, units, labels and parameters are read from that submatrix's local
 * columns and measurement quantities, and InitSignalProperties gathers them into sigProperties.
 * Export to UFF, CSV and ASCII hands the signal to writer recordings, with an optional portion
 * range: GetPortionSignalExportParam sets it up and GetPortionFrameExportData applies it to each
 * frame. Renames, modal-analysis parameter edits and annotations are written into the recording's
 * ATFX XML document, which is then saved to RecordingPath. The static AsamBaseEntity.NsMgr and
 * NamespacePrefix are shared state; a rename sets them, and the XPath lookups in GetParameterNode
 * read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using ASAM.ODS.BaseModel;
using ASAM.ODS.CoCo80Model;
using ASAM.ODS.NVH;
using Common;
using EDM.RecordingInterface;
using EDM.Utils;

namespace EDM.Recording
{
    /// <summary>
    /// Signal whose data and metadata live in one submatrix of an ODS recording. Most lookups cast
    /// Recording to ODSRecording and call GetSubmatrixByIndex with signalIndex. The XML-editing
    /// members also need an ODSATFXMLRecording that holds an XmlDocument.
    /// </summary>
    public class ODSSignal : CommonSignal
    {
        public ODSSignal()
            : base ()
        {
        }

        public ODSSignal(ISignal signal ,bool bShallow)
            : base(signal,bShallow)
        {
        }

        public ODSSignal(IRecording recording)
            :base(recording)
        {

        }

        /// <summary>
        /// The signalIndex kept by the base constructor becomes the submatrix index in every
        /// GetSubmatrixByIndex call in this class.
        /// </summary>
        public ODSSignal(IRecording recording, uint signalIndex)
            : base(recording, signalIndex)
        {

        }
        /// <summary>
        /// Finds the channel sensitivity lazily for ATFX XML recordings and caches it in
        /// chnSensitivity. A sensitivity matches when its equipment part's ToString equals the
        /// measurement quantity name of the dependent column, ignoring case. For example, a
        /// quantity named "ACC1" matches a part whose ToString gives "acc1". For other recording
        /// types the cached field is returned unchanged.
        /// </summary>
        [Browsable(false)]
        public override ChannelSensitivity ChnSensitivity
        {
            get
            {
                // The search runs again while nothing is cached or the cached sensitivity has no
                // equipment part. Once a match with a part is stored, the lists are not walked
                // again.
                if (this.Recording is ODSATFXMLRecording && (chnSensitivity == null || chnSensitivity.EquipmentPart == null))
                {
                    ODSATFXMLRecording rec = this.Recording as ODSATFXMLRecording;
                    if (rec != null && rec.ChnSensitivities.Count > 0)
                    {
                        // First pass. It only accepts equipment parts that have a LabelTitle, and
                        // it takes the first match in list order.
                        foreach (ChannelSensitivity sens in rec.ChnSensitivities)
                        {
                            NVHTestEquipmentPart NVHEquipmentPart = sens.EquipmentPart;
                            AoLocalColumn dependentColumn = GetDependentLocalColumn();
                            if (NVHEquipmentPart != null && NVHEquipmentPart.LabelTitle != null
                                && dependentColumn != null && dependentColumn.MeasurementQuantity.Name.ToLower().Equals(NVHEquipmentPart.ToString().ToLower()))
                            {
                                chnSensitivity = sens;
                                break;
                            }
                        }
                        // Second pass, reached only if the first found nothing. It also accepts
                        // parts that have a Name but no LabelTitle, so a sensitivity is still
                        // found for parts that were never labelled.
                        if (chnSensitivity == null)
                        {
                            foreach (ChannelSensitivity sens in rec.ChnSensitivities)
                            {
                                NVHTestEquipmentPart NVHEquipmentPart = sens.EquipmentPart;
                                AoLocalColumn dependentColumn = GetDependentLocalColumn();
                                if (NVHEquipmentPart != null && ((NVHEquipmentPart.LabelTitle != null && dependentColumn != null && dependentColumn.MeasurementQuantity.Name.ToLower().Equals(NVHEquipmentPart.ToString().ToLower())) ||
                                    (NVHEquipmentPart.Name != null && dependentColumn != null && dependentColumn.MeasurementQuantity.Name.ToLower().Equals(NVHEquipmentPart.ToString().ToLower()))))
                                {
                                    chnSensitivity = sens;
                                    break;
                                }
                            }
                        }
                        // A matched sensitivity with no quantity gets the quantity of dimension 1,
                        // the y axis. The export methods later pass this quantity to
                        // SensitivityController.GetSelectedEU.
                        if (chnSensitivity != null && string.IsNullOrEmpty(chnSensitivity.Quantity))
                        {
                            chnSensitivity.Quantity = GetQuantity(1);
                        }
                    }
                }
                return chnSensitivity;
            }
        }

        #region override base methods

        /// <summary>
        /// Fills sigProperties from the submatrix. It takes time, name, NVH settings, frame size,
        /// units and the x-axis generation parameters. Remote binary recordings return true at once
        /// and leave the properties as they are.
        /// </summary>
        protected override bool InitSignalProperties()
        {
            if (this.Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_REMOTE_BIN)
            {
                return true;
            }

            // When InternalGetSignalType creates sigProperties, it makes a
            // FrequencyDomainSignalProperties for frequency signals. The cast in the frequency
            // branch below relies on that subtype.
            SignalType sigType = this.Type;
            sigProperties.RecordingProperties = this.Recording.RecordingProperty;
            sigProperties.signalType = sigType;
            sigProperties.generatedTime = InternalGetGeneratedTime();
            sigProperties.signalName = InternalGetSignalName();
                
            sigProperties.xName = GetQuantityName(0);
            // The parameter set belongs to the dependent column's measurement quantity. If it is
            // not a CoCo80ParameterSet, the cast yields null and the next line throws.
            CoCo80ParameterSet paramSet = InternalGetParameterSet() as CoCo80ParameterSet;
            sigProperties.nvhType = paramSet.NVHType;
            sigProperties.acqCalcMethod = paramSet.AcqCalcMethod;
            // For a frequency signal the block is a single spectrum, so its size is the frame
            // size, one row per line. For a time signal the block holds every frame: 4 frames of
            // 2048 samples give a blockSize of 8192.
            if (sigProperties.signalType == SignalType.Frequency)
            {
                sigProperties.blockSize = InternalGetFrameSize();
                // The filter, window, averaging and scaling settings below only apply to spectra,
                // so they are copied only into the frequency-domain subtype.
                FrequencyDomainSignalProperties freqProperties = sigProperties as FrequencyDomainSignalProperties;
                freqProperties.amplitudeScaling = paramSet.AmplitudeScaling;
                freqProperties.averageMode = paramSet.AverageMode;
                freqProperties.expConstant = paramSet.ExpConstant;
                freqProperties.numberOfAverages = paramSet.NumberOfAverages;
                freqProperties.filterType = paramSet.FilterType;
                freqProperties.cutValue = paramSet.FilterEdgeFrequency;
                freqProperties.cutWidth = paramSet.FilterLowerEdgeFrequency;
                freqProperties.octaveType = (int)paramSet.FilterUpperEdgeFrequency;
                freqProperties.filterRollOff = paramSet.FilterRollOff;
                freqProperties.filterLowerRollOff = paramSet.FilterLowerRollOff;
                freqProperties.filterUpperRollOff = paramSet.FilterUpperRollOff;
                freqProperties.spectrumFormat = paramSet.SpectrumFormat;
                freqProperties.windowType = paramSet.WindowType;
                freqProperties.windowCorrectionMode = paramSet.WindowCorrectMode;
                freqProperties.energyFactor = paramSet.EnergyFactor;
                freqProperties.amplitudeFactor = paramSet.AmplitudeFactor;
                freqProperties.weightingType = paramSet.AcousticWeighting;
            }
            else
            {
                sigProperties.blockSize = InternalGetFrameSize() * InternalGetFrameCount();
            }
            //Set physical unit
            sigProperties.xUnit = GetLabel(0);
            sigProperties.yUnit = GetLabel(1);
            //Get signal generation parameters
            CoCo80LocalColumn column = (GetSpecialLocalColumn(0)) as CoCo80LocalColumn;
            if (sigProperties.signalType == SignalType.Frequency)
            {
                sigProperties.xStart = (float)column.GenerationParameters[0];
                // The frequency rate is the line spacing times twice the inherited FrameSize. A
                // spacing of 1 Hz with 1024 lines gives 2048 Hz.
                sigProperties.samplingRate = (float)(column.GenerationParameters[1] * FrameSize * 2);
            }
            else   // Time
            {
                sigProperties.xStart = 0;
                // The time rate is the reciprocal of the sample step, so a step of 0.0005 s gives
                // 2000 Hz. A time axis always starts at 0 here, whatever the stored start value
                // is.
                sigProperties.samplingRate = (float)(1 / column.GenerationParameters[1]);
            }
            sigProperties.xStep = (float)column.GenerationParameters[1];
            // The x values are implied by xStart and xStep, so no explicit array is kept. The z
            // axis is unused: a signal here has two dimensions only.
            sigProperties.isXDataExplicit = false;
            sigProperties.xData = null;

            sigProperties.zStart = 0;
            sigProperties.zStep = 0;
            sigProperties.isZDataExplicit = false;
            sigProperties.zData = null;

            sigProperties.isPCTimeTrace = false;
            sigProperties.isDivAvgSignal = false;
            return true;
        }

        /// <summary>
        /// Returns the first column in the submatrix that is not independent, which holds the
        /// measured values. A frequency signal also needs the NVHType parameter of that column's
        /// quantity to parse to something other than Unknown. Returns null when no column
        /// qualifies.
        /// </summary>
        protected virtual AoLocalColumn GetDependentLocalColumn()
        {
            ODSRecording grec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(grec != null);

            AoSubmatrix submatrix = grec.GetSubmatrixByIndex((int)signalIndex);
            foreach (AoLocalColumn column in submatrix.LocalColumns)
            {
                if (Type == SignalType.Frequency)
                {
                    // Enum.Parse ignores case here and throws if the stored text names no _NVHType
                    // member. Nothing in this method catches that exception.
                    _NVHType identifier = (_NVHType)Enum.Parse(typeof(_NVHType), column.MeasurementQuantity.ParameterSet["NVHType"].Value, true);
                    if (column.Independent == 0 && identifier != _NVHType.Unknown)
                        return column;
                }
                else if (column.Independent == 0)
                    return column;
            }
            return null;
        }

        /// <summary>
        /// Maps a dimension to its column. Dimension 0 is the submatrix's independent column.
        /// Dimension 1 is the first column stored as explicit values (sr_explicit). Any other
        /// dimension gives null.
        /// </summary>
        protected virtual AoLocalColumn GetSpecialLocalColumn(int dimension)
        {
            ODSRecording grec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(grec != null);

            AoSubmatrix submatrix = grec.GetSubmatrixByIndex((int)signalIndex);
            System.Diagnostics.Debug.Assert(submatrix != null);

            if (dimension == 0)
            {
                return submatrix.GetIndependentColumn();
            }
            else if (dimension == 1)
            {
                foreach (AoLocalColumn column in submatrix.LocalColumns)
                {
                    if (column.SequenceType == seq_rep_enum.sr_explicit)
                    {
                        return column;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Get unit of the specified dimension
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public override string GetUnit(int dimension)
        {
            // The Debug.Assert calls only run in debug builds. In a release build a missing
            // column, quantity or unit shows up as a NullReferenceException.
            AoLocalColumn column = GetSpecialLocalColumn(dimension);
            System.Diagnostics.Debug.Assert(column != null);
            AoMeasurementQuantity quantity = column.MeasurementQuantity;
            System.Diagnostics.Debug.Assert(quantity != null);
            AoUnit unit = quantity.Unit;
            System.Diagnostics.Debug.Assert(unit != null);
            // The raw unit name of the dimension's quantity goes through GetDisplayUnit, so
            // callers get the display form rather than the stored ODS name.
            return GetDisplayUnit(unit.Name, dimension);
        }

        /// <summary>
        /// Set unit of the specified dimension
        /// </summary>
        /// <param name="dimension"></param>
        /// <param name="unit"></param>
        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
            if (!(this.Properties.nvhType == _NVHType.Coherence || this.Properties.nvhType == _NVHType.Time || this.Properties.nvhType == _NVHType.Order||
                this.Properties.nvhType == _NVHType.Autocorrelation || this.Properties.nvhType == _NVHType.Sweep
                || this.Properties.isSLMHistogram || this.Properties.isSLMSignal))
            {

                if (this.Properties.isOTStatisticPhase)
                    return;
                AoLocalColumn column = GetSpecialLocalColumn(dimension);
                System.Diagnostics.Debug.Assert(column != null);
                AoMeasurementQuantity quantity = column.MeasurementQuantity;
                System.Diagnostics.Debug.Assert(quantity != null);
                AoUnit unit = quantity.Unit;
                System.Diagnostics.Debug.Assert(unit != null);
                quantity.Unit.Name = unitName;
                quantity.Unit.Factor = factor;
                quantity.Unit.Offset = offset;
            }
        }

        /// <summary>
        /// Get label of the specified dimension
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public override string GetLabel(int dimension)
        {
            // Labels for display and for export share one path, so GetLabel and GetExportLabel
            // always agree.
            string label = GetExportLabel(dimension);
            return label;
        }

        /// <summary>
        /// Returns the name of the AoQuantity linked to the dimension's measurement quantity. That
        /// is the physical quantity, not the signal name. InitSignalProperties uses it for the
        /// x-axis name, and GetExportLabel uses it as the label source.
        /// </summary>
        public virtual string GetQuantityName(int dimension)
        {
            AoLocalColumn column = GetSpecialLocalColumn(dimension);
            System.Diagnostics.Debug.Assert(column != null);
            AoMeasurementQuantity quantity = column.MeasurementQuantity;
            System.Diagnostics.Debug.Assert(quantity != null);
            AoQuantity iQuantity = quantity.Quantity;
            System.Diagnostics.Debug.Assert(iQuantity != null);
            return iQuantity.Name;
        }

        public override string GetExportLabel(int dimension)
        {
            String label = GetDisplayLabel(GetQuantityName(dimension));

            if (RecordingManager.Manager.SoftwareMode.IsCoCoDSA() || RecordingManager.Manager.SoftwareMode.IsPA() || RecordingManager.Manager.SoftwareMode.IsWFE() || RecordingManager.Manager.SoftwareMode.IsSpider())
                return FormatLabel(label, dimension);
            else
                return FormatVDCLabel(label, dimension);
        }

        /// <summary>
        /// Get the specified parameter of the signal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameterKey"></param>
        /// <returns></returns>
        public override T GetParameter<T>(string parameterKey)
        {
            try
            {
                // If the parameter set is not an NVHParameterSet, the cast yields null. The next
                // line then throws, and the catch turns that into default(T).
                NVHParameterSet parameterset = InternalGetParameterSet() as NVHParameterSet;
                AoParameter aoParam = parameterset.Parameters.Where<AoParameter>(b => b.Name == parameterKey).FirstOrDefault<AoParameter>();

                return aoParam == null ? default(T) : (T)Convert.ChangeType(aoParam.Value, typeof(T));
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Get the specified parameter type of the signal
        /// </summary>
        /// <param name="parameterKey"></param>
        /// <returns></returns>
        public override string GetParameterType(string parameterKey)
        {
            try
            {
                NVHParameterSet parameterset = InternalGetParameterSet() as NVHParameterSet;
                AoParameter aoParam = parameterset.Parameters.Where<AoParameter>(b => b.Name == parameterKey).FirstOrDefault<AoParameter>();
                return aoParam == null ? "Data not found" : aoParam.DataType.ToString();
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
                return "Data not found";
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Only frequency signals can be complex. A submatrix with more than one local column
        /// counts as complex when any column's raw type is DT_COMPLEX or DT_DCOMPLEX. A time
        /// signal, or a single-column submatrix, gives false.
        /// </summary>
        protected override bool InternalIsComplexData()
        {
            bool isComplex = false;
            if (Type == SignalType.Frequency)
            {
                ODSRecording rec = this.Recording as ODSRecording;
                System.Diagnostics.Debug.Assert(rec != null);

                if (rec != null)
                {
                    AoSubmatrix submatrix = rec.GetSubmatrixByIndex((int)signalIndex);
                    System.Diagnostics.Debug.Assert(submatrix != null);
                    if (submatrix != null)
                    {
                        if (submatrix.LocalColumns.Count > 1)
                        {
                            foreach (AoLocalColumn column in submatrix.LocalColumns)
                            {
                                if (column.RawDataType == _DataType.DT_COMPLEX || column.RawDataType == _DataType.DT_DCOMPLEX)
                                {
                                    isComplex = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return isComplex;
        }

        /// <summary>
        /// Classifies the signal by the physical dimension of the independent column's unit. Time
        /// exponent -1 with the other checked exponents at 0, as in Hz (1/s), means frequency. Any
        /// other dimension, such as seconds, means time. The result is Unknown when the recording
        /// is not an ODSRecording or has no submatrix at this index.
        /// </summary>
        protected override SignalType InternalGetSignalType()
        {
            ODSRecording rec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(rec != null);

            if (rec != null)
            {
                AoSubmatrix submatrix = rec.GetSubmatrixByIndex((int)signalIndex);
                System.Diagnostics.Debug.Assert(submatrix != null);
                if (submatrix != null)
                {
                    AoLocalColumn column = submatrix.GetIndependentColumn();
                    System.Diagnostics.Debug.Assert(column != null);
                    AoMeasurementQuantity quantity = column.MeasurementQuantity;
                    System.Diagnostics.Debug.Assert(quantity != null);
                    AoUnit unit = quantity.Unit;
                    AoPhysicalDimension pd = unit.PhysDimention;
                    if (pd.TimeExp == -1 && pd.AngleExp == 0 && pd.CurrentExp == 0 && pd.LengthExp == 0 &&
                        pd.LuminousIntensityExp == 0 && pd.MassExp == 0 && pd.MolarAmountExp == 0 &&
                        pd.AngleExp == 0)
                    {
                        // This also creates sigProperties on first use, with the subtype that
                        // suits the detected domain. Existing properties are kept, so their
                        // subtype is not changed later.
                        if (sigProperties == null)
                        {
                            sigProperties = new FrequencyDomainSignalProperties();
                        }
                        return SignalType.Frequency;
                    }
                    else
                    {
                        if (sigProperties == null)
                        {
                            sigProperties = new SignalProperties();
                        }
                        return SignalType.Time;
                    }
                }
                else
                {
                    return SignalType.Unknown;
                }
            }
            else
            {
                return SignalType.Unknown;
            }
        }

        /// <summary>
        /// Returns the submatrix's frame count, or 0 when there is no submatrix.
        /// </summary>
        protected override ulong InternalGetFrameCount()
        {
            ODSRecording rec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(rec != null);

            AoSubmatrix submatrix = rec.GetSubmatrixByIndex((int)signalIndex);
            System.Diagnostics.Debug.Assert(submatrix != null);
            if (submatrix != null)
            {
                return (uint)submatrix.FrameCount;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// A time submatrix stores its frames one after another in rows, so the frame size is rows
        /// divided by frames, truncated to a whole number. For example, 10000 rows in 3 frames give
        /// 3333. A frequency submatrix has one row per spectral line, so its frame size is the row
        /// count. An unknown type, or a time signal without a submatrix, falls back to 512.
        /// </summary>
        protected override ulong InternalGetFrameSize()
        {
            ODSRecording rec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(rec != null);

            AoSubmatrix submatrix = rec.GetSubmatrixByIndex((int)signalIndex);
            System.Diagnostics.Debug.Assert(submatrix != null);
            switch (Type)
            {
                case SignalType.Time:
                    if (submatrix != null)
                    {
                        return (uint)(submatrix.NumberOfRows / submatrix.FrameCount);
                    }
                    else
                    {
                        return (uint)512;
                    }
                case SignalType.Frequency:
                    return (uint)submatrix.NumberOfRows;
                case SignalType.Unknown:
                    break;
            }
            return (uint)512;
        }

        protected override string InternalGetSignalName()
        {
            ODSRecording rec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(rec != null);

            AoSubmatrix submatrix = rec.GetSubmatrixByIndex((int)signalIndex);
            System.Diagnostics.Debug.Assert(submatrix != null);
            // The signal name is the submatrix name. ODSSignal_SignalNameChanged renames the
            // matching CoCo80Submatrix element in the XML for the same reason.
            return submatrix.Name;
        }

        protected override ulong InternalGetDimension()
        {
            // Every ODS signal here is treated as two-dimensional: x from the independent column
            // and y from the dependent one.
            return 2;
        }

        protected virtual DateTimeNano InternalGetGeneratedTime()
        {
            ODSRecording rec = this.Recording as ODSRecording;
            System.Diagnostics.Debug.Assert(rec != null);

            AoSubmatrix submatrix = rec.GetSubmatrixByIndex((int)signalIndex);
            System.Diagnostics.Debug.Assert(submatrix != null);

            AoMeasurement measurement = submatrix.Measurement;
            // The generated time is the end time of the measurement that owns the submatrix, not
            // its start.
            return (DateTimeNano)measurement.MeasurementEnd;
        }

        /// <summary>
        /// Reads the parameter set from the dependent column's quantity. A null column from
        /// GetDependentLocalColumn throws here. A set of another type is returned as null because
        /// of the as-cast.
        /// </summary>
        protected virtual AoParameterSet InternalGetParameterSet()
        {
            AoLocalColumn column = GetDependentLocalColumn();
            AoMeasurementQuantity quantity = column.MeasurementQuantity;
            CoCo80ParameterSet paramSet = quantity.ParameterSet as CoCo80ParameterSet;
            return paramSet;
        }

        public override bool Export(RecordingType type, string savePath)
        {
            switch (type)
            {
                case RecordingType.ODS_ATF_XML:
                    break;
                case RecordingType.ODS_ATF_CLA:
                    break;
                case RecordingType.ODS_ATF_BIN:
                    break;
                case RecordingType.ODS_ATF_REMOTE_BIN:
                    break;
                case RecordingType.UFF_ASCII:
                    break;
                case RecordingType.UFF_BINARAY:
                    break;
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
                    break;
                case RecordingType.UNKNOWN:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reports which target formats this signal type accepts.
        /// </summary>
        public override bool CanExport(RecordingType type)
        {
            switch (type)
            {
                case RecordingType.ODS_ATF_XML:
                case RecordingType.UFF_ASCII:
                case RecordingType.UFF_BINARAY:
                case RecordingType.ASCII:
                case RecordingType.CSV:
                case RecordingType.MATLAB:
                case RecordingType.WAV:
                    return true;
                case RecordingType.PACIFIC_RAW:
                case RecordingType.SAVEPOINT:
                case RecordingType.Image:
                case RecordingType.ODS_ATF_XML_BLOCK:
                case RecordingType.UNKNOWN:
                    break;
            }
            return false;
        }

        /// <summary>
        /// DefaultValue attributes only inform designers and serializers. The real starting values
        /// are the C# defaults, false and 0, until GetPortionSignalExportParam sets them.
        /// </summary>
        [DefaultValue("false")]
        public bool IsPortionExport { get; set; }

        [DefaultValue(0)]
        public int PortionExportStartXIndex { get; set; }

        [DefaultValue(0)]
        public int PortionExportEndXIndex { get; set; }

        [DefaultValue(0)]
        public int PortionExportStartFrame { get; set; }

        [DefaultValue(0)]
        public int PortionExportEndFrame { get; set; }

        /// <summary>
        /// When this is non-zero, the (starX, endX) overload of GetPortionSignalExportParam sets
        /// both the start and end frame to this index instead of working them out from the sample
        /// positions.
        /// </summary>
        [DefaultValue(0)]
        public int PortionDisplayFrameIndex { get;set; }

        [DefaultValue(0)]
        public int PortionExportFrameCount { get; set; }

        /// <summary>
        /// The number of samples per exported frame. It is the whole FrameSize when portion export
        /// is off, or when the range spans more than one frame. For a range within one frame it is
        /// the range length.
        /// </summary>
        [DefaultValue(0)]
        public ulong PortionExportFrameSize { get; set; }

        /// <summary>
        /// Turns portion mode on only when the status asks for the displayed portion and the signal
        /// is not an SLM signal. This method does not set the index and frame values;
        /// GetPortionFrameExportData reads those, and they come from the (starX, endX) overload.
        /// </summary>
        protected void GetPortionSignalExportParam(ExportStatus status)
        {
            if (status.IsExportDisplayPortionSignal && !sigProperties.isSLMSignal)
            {
                IsPortionExport = true;
            }
            else
            {
                IsPortionExport = false;
                // With portion export off, the frame size goes back to the full signal frame so
                // that writers see whole frames.
                PortionExportFrameSize = FrameSize;
            }
        }

        /// <summary>
        /// Turns absolute sample positions into a frame number and an offset within the frame. With
        /// FrameSize 1024, starX 2100 and endX 2200, the offsets are 52 and 152, both frames are 2,
        /// and the range is 101 samples in one frame. The method expects endX &gt;= starX, because
        /// in an unchecked context the ulong subtraction below wraps.
        /// </summary>
        public void GetPortionSignalExportParam(ulong starX, ulong endX)
        {
            PortionExportStartXIndex = (int)(starX % FrameSize);
            PortionExportEndXIndex = (int)(endX % FrameSize);
            if (PortionDisplayFrameIndex == 0)
            {
                PortionExportStartFrame = (int)(starX / FrameSize);
                PortionExportEndFrame = (int)(endX / FrameSize);
            }
            else
            {
                PortionExportStartFrame = PortionDisplayFrameIndex;
                PortionExportEndFrame = PortionDisplayFrameIndex;
            }
            // The range includes both ends, hence the + 1. Past one frame, the count is 1 plus
            // whole frames: starX 0 and endX 5119 with FrameSize 1024 give 5120 samples and 6
            // frames.
            ulong totalSize = endX - starX + 1;
            if (totalSize <= FrameSize)
            {
                PortionExportFrameCount = 1;
                PortionExportFrameSize = totalSize;
            }
            else
            {
                PortionExportFrameSize = FrameSize;
                PortionExportFrameCount = 1 + (int)(totalSize / FrameSize);
            }
            //Export only Valid range.
            if (PortionExportFrameCount > 5)
            {
                // Above five frames the per-frame offsets are widened to 0 through frameSize-1.
                // The first and last frames are then exported in full, not cut at the sub-frame
                // positions.
                PortionExportEndXIndex = (int)PortionExportFrameSize - 1;
                PortionExportStartXIndex = 0;
            }
        }

        /// <summary>
        /// Cuts one frame down to the portion range while portion mode is on. frameData[0] holds x
        /// values and frameData[1] holds y values. Arrays after index 1 are copied unchanged.
        /// Frames that are neither the start nor the end frame, including middle frames, give
        /// copyLength 0 and come back as the same array.
        /// </summary>
        internal double[][] GetPortionFrameExportData(double[][] frameData, int frameIndex, bool isMoreFrame = false)
        {
            if (!IsPortionExport)
                return frameData;
            int copyLength = 0;
            int start = 0;
            bool isComplex = false;
            // Complex y data is interleaved real and imaginary, so it is twice as long as x.
            // Starts and lengths are doubled for it below.
            if (frameData[0].Length * 2 == frameData[1].Length)
                isComplex = true;
            // The whole range lies in this one frame: PortionExportFrameSize samples are copied,
            // starting at the start offset.
            if (PortionExportStartFrame == frameIndex && PortionExportStartFrame == PortionExportEndFrame) 
            {
                if (frameData[0].Length < (int)PortionExportFrameSize)
                {
                    // A frame shorter than the planned size shrinks the range to that frame. This
                    // changes the stored properties, so later calls see the shorter values.
                    PortionExportEndXIndex = frameData[0].Length - 1;
                    PortionExportFrameSize = (ulong)frameData[0].Length;
                }
                copyLength = (int)PortionExportFrameSize;
                start = PortionExportStartXIndex;
            }
            else if (PortionExportStartFrame == frameIndex)
            {
                // First frame of a range over several frames: the copy runs from the start offset
                // to the end of the frame. With FrameSize 1024 and offset 1000, that is 24
                // samples.
                copyLength = (int)FrameSize - PortionExportStartXIndex;
                start = PortionExportStartXIndex;
            }
            else if (PortionExportEndFrame == frameIndex)
            {
                // Last frame: the copy runs from index 0 through the end offset. An end offset of
                // 76 copies 77 samples, and start stays 0.
                copyLength = PortionExportEndXIndex + 1;
            }
            if (copyLength == 0)
                return frameData;
            double[][] newFrameData = new double[frameData.Length][];
            newFrameData[0] = new double[copyLength];
            Array.Copy(frameData[0], start, newFrameData[0], 0, copyLength);
            if (isComplex)
            {
                newFrameData[1] = new double[copyLength * 2];
                Array.Copy(frameData[1], start * 2, newFrameData[1], 0, copyLength * 2);
            }
            else
            {
                newFrameData[1] = new double[copyLength];
                Array.Copy(frameData[1], start, newFrameData[1], 0, copyLength);
            }
            for (int i = 2; i < frameData.Length; i++)
            {
                newFrameData[i] = new double[frameData[i].Length];
                Array.Copy(frameData[i], newFrameData[i], frameData[i].Length);
            }
            return newFrameData;
        }


        /// <summary>
        /// True for signals with several frames that are not SLM signals and are either in the
        /// frequency domain or of the spectrum, FRF, ECM or IDENT NVH types. frameCount is the
        /// inherited field.
        /// </summary>
        public bool IsMoreFrame
        {
            get
            {
                bool isSLMSignal = this.Properties.isSLMSignal;
                bool isFrequency = this.Type == SignalType.Frequency;
                bool isIdentOrFreqResponse = (this.Properties.nvhType == _NVHType.Spectrum || this.Properties.nvhType == _NVHType.FreqResponseFunction || this.Properties.nvhType == _NVHType.ECM) ||
                        this.Properties.nvhType == _NVHType.IDENT;
                return (frameCount > 1 && !isSLMSignal && (isFrequency || isIdentOrFreqResponse));
            }
        }

        /// <summary>
        /// Stores the status callback and status in inherited fields for later progress reports,
        /// and works out portion mode before the writer runs. UFF ASCII and UFF binary share one
        /// writer. Every other type clears portion mode and returns false.
        /// </summary>
        public override bool Export(RecordingType type, string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            delExportStatus = delStatus;
            exportStatus = status;
            GetPortionSignalExportParam(status);
            switch (type)
            {
                case RecordingType.UFF_ASCII:
                case RecordingType.UFF_BINARAY:
                    return ATFX2UFF(savePath, delStatus, status);
                case RecordingType.CSV:
                    return ATFX2CSV(savePath, delStatus, status);
                case RecordingType.ASCII:
                    return ATFX2ASCII(savePath, delStatus, status);
                default:
                    IsPortionExport = false;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Writes the signal through ASCIIRecording. The second constructor argument is false here
        /// and true in ATFX2CSV, which is the only difference between the two methods. Any failure,
        /// including in the writer's constructor, is reported through status and the callback, and
        /// false is returned. The writer is closed in finally once it exists.
        /// </summary>
        protected bool ATFX2ASCII(string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            ASCIIRecording rec = null;
            try
            {
                string filePath = savePath;
                rec = new ASCIIRecording(filePath, false);
                rec.delExportStatus = delStatus;
                rec.exportStatus = status;
                if (this.Recording != null)
                {
                    // Recording-level metadata is copied onto the writer so that the exported file
                    // carries the same device, instrument, user, note and bar-code details.
                    rec.RecordingProperty.DeviceSNs = this.Recording.RecordingProperty.DeviceSNs;
                    rec.RecordingProperty.Instruments = this.Recording.RecordingProperty.Instruments;
                    rec.RecordingProperty.User = this.Recording.RecordingProperty.User;
                    rec.RecordingProperty.TestNote = this.Recording.RecordingProperty.TestNote;
                    rec.BarCodeProperty = (this.Recording as CommonRecording).BarCodeProperty;
                }
                // The sensitivity map is keyed by the signal name. After the unit change, a
                // template set to transfer uses the transferred value, or the original value if
                // the transferred one is 0; for example, 0 and 10.2 give 10.2. Otherwise only a
                // non-zero original value is added. Without a sensitivity the map stays empty.
                Dictionary<string, double> chnSens = new Dictionary<string, double>();
                if (ChnSensitivity != null)
                {
                    SigExportTemplate sigExportTemp = RecordingManager.Manager.SignalExportTemplate;
                    // The sensitivity is switched to the unit chosen for its quantity before its
                    // value is read. The Sensitivity read on the next line is then in that unit.
                    ChnSensitivity.ChangeUnit(SensitivityController.GetSelectedEU(ChnSensitivity.Quantity));
                    double transferedVal = ChnSensitivity.Sensitivity;
                    double origValue = ChnSensitivity.GetOrigSensitivity();
                    if (sigExportTemp.isTransferSensitivity)
                        chnSens.Add(this.Name, (transferedVal == 0 ? origValue : transferedVal));
                    else if (origValue != 0)
                        chnSens.Add(this.Name, origValue);
                }
                rec.ExportInputChannelSensitivities = chnSens;

                return rec.Write(this);
            }
            catch (Exception ex)
            {
                status.ExporteException = ex;
                status.ExportInformation = ex.Message;
                status.IsExportSuccessed = false;
                delStatus(status);
                return false;
            }
            finally
            {
                if (rec != null)
                {
                    rec.Close();
                }
            }
        }

        /// <summary>
        /// CSV variant of ATFX2ASCII, with the same metadata copy, sensitivity map and error
        /// reporting.
        /// </summary>
        protected bool ATFX2CSV(string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            ASCIIRecording rec = null;
            try
            {
                string filePath = savePath;
                rec = new ASCIIRecording(filePath, true);
                rec.delExportStatus = delStatus;
                rec.exportStatus = status;
                if (this.Recording != null)
                {
                    rec.RecordingProperty.DeviceSNs = this.Recording.RecordingProperty.DeviceSNs;
                    rec.RecordingProperty.Instruments = this.Recording.RecordingProperty.Instruments;
                    rec.RecordingProperty.User = this.Recording.RecordingProperty.User;
                    rec.RecordingProperty.TestNote = this.Recording.RecordingProperty.TestNote;
                    rec.BarCodeProperty = (this.Recording as CommonRecording).BarCodeProperty;
                }
                Dictionary<string, double> chnSens = new Dictionary<string, double>();
                if (ChnSensitivity != null)
                {
                    SigExportTemplate sigExportTemp = RecordingManager.Manager.SignalExportTemplate;
                    ChnSensitivity.ChangeUnit(SensitivityController.GetSelectedEU(ChnSensitivity.Quantity));
                    double transferedVal = ChnSensitivity.Sensitivity;
                    double origValue = ChnSensitivity.GetOrigSensitivity();
                    if (sigExportTemp.isTransferSensitivity)
                        chnSens.Add(this.Name, (transferedVal == 0 ? origValue : transferedVal));
                    else if (origValue != 0)
                        chnSens.Add(this.Name, origValue);
                }
                rec.ExportInputChannelSensitivities = chnSens;
                return rec.Write(this);
            }
            catch (Exception ex)
            {
                status.ExporteException = ex;
                status.ExportInformation = ex.Message;
                status.IsExportSuccessed = false;
                delStatus(status);
                return false;
            }
            finally
            {
                if (rec != null)
                {
                    rec.Close();
                }
            }
        }

        /// <summary>
        /// The UFF writer is created outside the try, so a constructor failure reaches the caller
        /// instead of the status callback. The result of Write is returned.
        /// </summary>
        protected bool ATFX2UFF(string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            UFFRecording rec = new UFFRecording(savePath);
            try
            {
                // IsExportingUFF is set only for the length of the write. The finally block clears
                // it and closes the writer, even when Write throws. Unlike the ASCII and CSV
                // paths, no sensitivity map is passed to the UFF writer.
                IsExportingUFF = true;
                rec.delExportStatus = delStatus;
                rec.exportStatus = status;
                if (this.Recording != null)
                {
                    rec.RecordingProperty.DeviceSNs = this.Recording.RecordingProperty.DeviceSNs;
                    rec.RecordingProperty.Instruments = this.Recording.RecordingProperty.Instruments;
                    rec.RecordingProperty.User = this.Recording.RecordingProperty.User;
                    rec.RecordingProperty.TestNote = this.Recording.RecordingProperty.TestNote;
                    rec.BarCodeProperty = (this.Recording as CommonRecording).BarCodeProperty;
                }
                return rec.Write(this);
            }
            catch (Exception ex)
            {
                status.ExporteException = ex;
                status.ExportInformation = ex.Message;
                status.IsExportSuccessed = false;
                delStatus(status);
                return false;
            }
            finally
            {
                IsExportingUFF = false;
                rec.Close();
            }
        }

        #endregion

        protected override void OnSignalPropertyChanged(object sender, SignalPropertyChangeArgs e)
        {
            // Only renames and the six modal-analysis members do work here. Every other member
            // falls through, and the base handler always runs last.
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
                    // Old and new values are cast to string. A non-string value throws
                    // InvalidCastException before the rename reaches the XML.
                    SignalRenameArgs renameArgs = new SignalRenameArgs((string)e.OldValue,(string)e.NewValue);
                    ODSSignal_SignalNameChanged(renameArgs);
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
                default:
                    break;
            }

            base.OnSignalPropertyChanged(sender, e);
        }

        /// <summary>
        /// Sets the value of the modal-analysis parameter for this signal in the ATFX XML and saves
        /// the document to RecordingPath. GetParameterNode finds the parameter or creates it.
        /// Nothing happens when no node can be found or made.
        /// </summary>
        protected virtual void OnModalAnalysisPropertyChanged(SignalPropertyMembers propMem, object oldValue, object newValue)
        {
            XmlNode paramNode = GetParameterNode(propMem);
            if (paramNode != null)
            {
                string valueXPath = XmlNamespacedElementName("Value", AsamBaseEntity.NamespacePrefix);
                XmlNode valueNode = paramNode.SelectSingleNode(valueXPath, AsamBaseEntity.NsMgr);

                // The value node is taken by position as the next-to-last child. In the layout
                // GetParameterNode builds (Id, Name, DataType, Value, ParameterSet), that child is
                // Value.
                valueNode = paramNode.LastChild.PreviousSibling;
                if (valueNode != null)
                {
                    valueNode.InnerText = newValue.ToString();

                    string sAtfxPath = this.Recording.RecordingProperty.RecordingPath;
                    XmlDocument xmlDoc = paramNode.OwnerDocument;
                    // The document saved here is the one GetParameterNode searched, which is the
                    // recording's in-memory XMLDoc when it has one.
                    xmlDoc.Save(sAtfxPath);
                }

            }
        }

        /// <summary>
        /// Maps a modal-analysis member to its _CI_ parameter name. It then follows the XML links:
        /// the NVHMeasurementQuantity whose Name equals the signal name, its ParameterSet id, the
        /// NVHParameterSet with that Id, and the NVHParameter nodes that refer to that set. It
        /// returns the parameter with the wanted name, or a new one added to instance_data. The
        /// result is null for other members, missing links, or a set with no parameters at all.
        /// </summary>
        private XmlNode GetParameterNode(SignalPropertyMembers propMem)
        {
            #region
            /***********************************************
                 * A parameter xml xmlNamespace=":http://www.asam.net/nvh/1.0.0
                 * <NVHParameter
                    xmlns="http://www.asam.net/nvh/1.0.0">
                    <Id>21</Id>
                    <Name>_CI_ModalAnalysis_ResponseEntity</Name>
                    <DataType>DT_STRING</DataType>
                    <Value>ProxyTestEquipmentPart</Value>
                    <ParameterSet>2</ParameterSet>
                    </NVHParameter>
                 * Distinguish parameterName
                 * _CI_ModalAnalysis_ResponseEntity
                 * _CI_ModalAnalysis_ResponseID
                 * _CI_ModalAnalysis_ResponseDirection
                 * _CI_ModalAnalysis_ReferenceEntity
                 * _CI_ModalAnalysis_ReferenceID
                 * _CI_ModalAnalysis_ReferenceDirection
            ************************************************/
            #endregion

            string parameterName = string.Empty;
            #region distinguish parameterName
            //_CI_ModalAnalysis_ResponseEntity
            if (propMem == SignalPropertyMembers.ModalAnalysis_ResponseEntity)
            {
                parameterName = "_CI_ModalAnalysis_ResponseEntity";
            }
            //_CI_ModalAnalysis_ResponseID
            else if (propMem == SignalPropertyMembers.ModalAnalysis_ResponseID)
            {
                parameterName = "_CI_ModalAnalysis_ResponseID";
            }
            //_CI_ModalAnalysis_ResponseDirection
            else if (propMem == SignalPropertyMembers.ModalAnalysis_ResponseDirection)
            {
                parameterName = "_CI_ModalAnalysis_ResponseDirection";
            }
            //_CI_ModalAnalysis_ReferenceEntity
            else if (propMem == SignalPropertyMembers.ModalAnalysis_ReferenceEntity)
            {
                parameterName = "_CI_ModalAnalysis_ReferenceEntity";
            }
            //_CI_ModalAnalysis_ReferenceID
            else if (propMem == SignalPropertyMembers.ModalAnalysis_ReferenceID)
            {
                parameterName = "_CI_ModalAnalysis_ReferenceID";
            }
            //_CI_ModalAnalysis_ReferenceDirection
            else if (propMem == SignalPropertyMembers.ModalAnalysis_ReferenceDirection)
            {
                parameterName = "_CI_ModalAnalysis_ReferenceDirection";
            }
            else
            {
                return null;
            }
            #endregion
            string atfxPath = this.Recording.RecordingProperty.RecordingPath;
            ODSATFXMLRecording xmlRec = this.Recording as ODSATFXMLRecording;
            XmlDocument doc = xmlRec != null ? xmlRec.XMLDoc : null;
            // The recording's own XmlDocument is used when present, so later saves of it keep
            // these edits. Otherwise the file is read from disk.
            if (doc == null)
            {
                doc = new XmlDocument();
                doc.Load(atfxPath);
            }
            XmlNode xmlElem = doc.DocumentElement;
            string preFix = AsamBaseEntity.NamespacePrefix;
            XmlNode instance = xmlElem.SelectSingleNode(preFix + CommonConstant.instance_data, AsamBaseEntity.NsMgr);
            // The largest Id is taken before the search. It is only used when a new parameter has
            // to be created.
            int maxId = GetMaxElementId(instance);
            string measQuantityName = XmlNamespacedElementName("NVHMeasurementQuantity", preFix);
            string nameName = XmlNamespacedElementName("Name", preFix);
            string sigName = this.Name;
            // XPathLiteral quotes the signal name, so names that contain quote characters still
            // give a valid XPath predicate.
            string xpathMeasQuan = string.Format("{0}[{1}={2}]", measQuantityName, nameName, XPathLiteral(sigName));
            XmlNode measQuanNode = instance.SelectSingleNode(xpathMeasQuan, AsamBaseEntity.NsMgr);
            if (measQuanNode != null)
            {
                XmlNode paramSetNode = measQuanNode.SelectSingleNode(XmlNamespacedElementName("ParameterSet", preFix), AsamBaseEntity.NsMgr);
                //node ParameterSet
                string sElement = paramSetNode.InnerText;
                if (!string.IsNullOrEmpty(sElement))
                {
                    //NVHParameterSet
                    string setName = XmlNamespacedElementName("NVHParameterSet", preFix);
                    string idName = XmlNamespacedElementName("Id", preFix);
                    xpathMeasQuan = string.Format("{0}[{1}={2}]", setName, idName, XPathLiteral(sElement));
                    XmlNode nvhParamSet = instance.SelectSingleNode(xpathMeasQuan, AsamBaseEntity.NsMgr);
                    if (nvhParamSet != null)
                    {
                        //NVHParameter
                        string paramName = XmlNamespacedElementName("NVHParameter", preFix);
                        string paramSetName = XmlNamespacedElementName("ParameterSet", preFix);
                        xpathMeasQuan = string.Format("{0}[{1}={2}]", paramName, paramSetName, XPathLiteral(sElement));
                        XmlNodeList paramNodes = instance.SelectNodes(xpathMeasQuan, AsamBaseEntity.NsMgr);
                        if (paramNodes != null && paramNodes.Count > 0)
                        {
                            XmlNode retNode = null;
                            foreach (XmlNode param in paramNodes)
                            {
                                xpathMeasQuan = XmlNamespacedElementName("Name", preFix);
                                XmlNode nameNode = param.SelectSingleNode(xpathMeasQuan, AsamBaseEntity.NsMgr);
                                if (nameNode != null)
                                {
                                    string text = nameNode.InnerText;
                                    // string.Compare without options compares with case, so
                                    // "_ci_modalanalysis_responseid" would not match and a second
                                    // parameter would be created.
                                    if (string.Compare(text, parameterName) == 0)
                                    {
                                        retNode = param;
                                        break;
                                    }
                                }
                            }
                            if (retNode != null)
                            {
                                return retNode;
                            }
                            else
                            {
                                // The new parameter gets an Id one above the largest numeric Id
                                // anywhere in the document: with a maximum of 57 it becomes 58. It
                                // cannot clash with any existing element Id.
                                int idx = maxId + 1;
                                string name = parameterName;
                                string dtxmlns = "DT_STRING";
                                paramName = "NVHParameter";
                                string idxmlns = "Id";
                                string namexmlns = "Name";
                                string dataTypexmlns = "DataType";
                                string valuexmlns = "Value";
                                paramSetName = "ParameterSet";
                                // The children are created in the ODS namespace in the order Id,
                                // Name, DataType, Value, ParameterSet.
                                // OnModalAnalysisPropertyChanged depends on that order to find
                                // Value as the next-to-last child. Value starts empty and is
                                // filled by the caller.
                                XmlNode parameternode = doc.CreateElement(paramName, CommonConstant.odsxmlns);
                                XmlNode idnode = doc.CreateElement(idxmlns, CommonConstant.odsxmlns);
                                idnode.InnerText = idx.ToString();
                                parameternode.AppendChild(idnode);
                                XmlNode namenode = doc.CreateElement(namexmlns, CommonConstant.odsxmlns);
                                namenode.InnerText = name;
                                parameternode.AppendChild(namenode);
                                XmlNode datatypenode = doc.CreateElement(dataTypexmlns, CommonConstant.odsxmlns);
                                datatypenode.InnerText = dtxmlns;
                                parameternode.AppendChild(datatypenode);
                                XmlNode valuenode = doc.CreateElement(valuexmlns, CommonConstant.odsxmlns);
                                parameternode.AppendChild(valuenode);
                                XmlNode parametersetnode = doc.CreateElement(paramSetName, CommonConstant.odsxmlns);
                                parametersetnode.InnerText = sElement;
                                parameternode.AppendChild(parametersetnode);
                                // The node is only added to the in-memory document here. Writing
                                // to disk is left to the caller.
                                instance.AppendChild(parameternode);
                                //node parameters
                                xpathMeasQuan = XmlNamespacedElementName("Parameters", preFix);
                                XmlNode nvhpazRefnode = nvhParamSet.SelectSingleNode(xpathMeasQuan, AsamBaseEntity.NsMgr);
                                if (nvhpazRefnode != null)
                                {
                                    // Parameters holds a space-separated list of ids, so " 58" is
                                    // appended to link the new parameter to its set. If the set
                                    // has no Parameters element, the new node exists but is not
                                    // listed in the set.
                                    nvhpazRefnode.InnerText += string.Format(" {0}", idx.ToString());
                                }
                                return parameternode;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so the quote style is chosen to suit
        /// the content. Text without an apostrophe goes in single quotes, and text with only
        /// apostrophes goes in double quotes. Text with both is joined with concat: a'b"c becomes
        /// concat('a',"'",'b"c'). Null becomes the empty literal.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private int GetMaxElementId(XmlNode instance)
        {
            int maxId = 0;
            if (instance != null)
            {
                // An XPath starting with // searches from the document root even when called on
                // instance, so Ids of every element type in the file are included.
                string xpathId = "//" + XmlNamespacedElementName("Id", AsamBaseEntity.NamespacePrefix);
                XmlNodeList list = instance.SelectNodes(xpathId, AsamBaseEntity.NsMgr);
                if (list != null && list.Count > 0)
                {
                    int id = 0;
                    foreach (XmlNode node in list)
                    {
                        // Ids that are not integers are skipped. With no numeric Ids, or with no
                        // instance node, the maximum is 0.
                        if (int.TryParse(node.InnerText, out id))
                        {
                            if (id > maxId)
                            {
                                maxId = id;
                            }
                        }
                    }
                }
            }
            return maxId;
        }

        private string XmlNamespacedElementName(string nameElement, string xmlns)
        {
            // The prefix is simply put in front of the name. An empty prefix gives the bare
            // element name, which suits documents without a namespace.
            return xmlns + nameElement;
        }

        #region Atfx Rename

        /// <summary>
        /// Renames the signal in the ATFX XML. It updates the first MeaQuantity and the first
        /// CoCo80Submatrix whose name equals the old name, then saves to RecordingPath. On the way
        /// it resets the static AsamBaseEntity.NsMgr and NamespacePrefix from the document, and
        /// other XPath lookups in this class use those values afterwards.
        /// </summary>
        protected virtual void ODSSignal_SignalNameChanged(SignalRenameArgs e)
        {
            string oldName = e.OldName;
            string newName = e.NewName;
            if (oldName == null || this.Recording == null)
                return;
            XmlDocument doc = (this.Recording as ODSATFXMLRecording).XMLDoc;
            if (doc == null)
                return;
            if (doc.DocumentElement.NamespaceURI == CommonConstant.odsxmlns)
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
                nsMgr.AddNamespace(CommonConstant.prefixOdsWithoutColon, CommonConstant.odsxmlns);
                var exporterVersionNode = doc.DocumentElement.SelectSingleNode(string.Format("{0}{1}/{0}{2}", CommonConstant.prefixOds,CommonConstant.documentation,CommonConstant.exporter_version), nsMgr);
                if (exporterVersionNode != null)
                {
                    Version ver = new System.Version("1.0.0.0");
                    // System.Version throws on version text it cannot parse, and nothing in this
                    // method catches that exception.
                    Version thisVer = new System.Version(exporterVersionNode.InnerText);
                    if (thisVer > ver)
                    {
                        AsamBaseEntity.NsMgr = nsMgr;
                        AsamBaseEntity.NamespacePrefix = CommonConstant.prefixOds;
                    }
                    else
                    {
                        AsamBaseEntity.NsMgr = null;
                        AsamBaseEntity.NamespacePrefix = string.Empty;
                    }
                }
                else
                {
                    AsamBaseEntity.NsMgr = null;
                    AsamBaseEntity.NamespacePrefix = string.Empty;
                }
            }
            else
            {
                AsamBaseEntity.NsMgr = null;
                AsamBaseEntity.NamespacePrefix = string.Empty;
            }
            var instanceNode = doc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.instance_data,AsamBaseEntity.NsMgr);
            var meaQuantityNodes = instanceNode.SelectNodes(AsamBaseEntity.NamespacePrefix + "MeaQuantity", AsamBaseEntity.NsMgr);
            if (meaQuantityNodes != null)
            {
                foreach (XmlNode node in meaQuantityNodes)
                {
                    // The element after the first child, normally the one after Id, is treated as
                    // the name node. Only the first element with the old name is renamed, and the
                    // loop stops there.
                    var nameNode = node.FirstChild.NextSibling;
                    if (nameNode.InnerText == e.OldName)
                    {
                        nameNode.InnerText = e.NewName;
                        break;
                    }
                }
            }

            var submatrixNodes = instanceNode.SelectNodes(AsamBaseEntity.NamespacePrefix + "CoCo80Submatrix",AsamBaseEntity.NsMgr);
            if(submatrixNodes !=null)
            {
                foreach (XmlNode subNode in submatrixNodes)
                {
                    var nameNode = subNode.FirstChild.NextSibling;
                    if (nameNode.InnerText == e.OldName)
                    {
                        nameNode.InnerText = e.NewName;
                        break;
                    }
                }
            }
            doc.Save(this.Recording.RecordingProperty.RecordingPath);
        }

        #endregion Atfx Rename

        #region Atfx Annotation

        /// <summary>
        /// Loads annotations only from ATFX XML recordings. Other types return true with nothing
        /// loaded. The quantity's references are tagged "Signal", and each local column's
        /// references are tagged "PointList". Any exception gives false.
        /// </summary>
        public override bool LoadAnnotations()
        {
            try
            {
                if (Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML)
                {
                    ODSRecording grec = this.Recording as ODSRecording;
                    AoSubmatrix submatrix = grec.GetSubmatrixByIndex((int)signalIndex);
                    System.Diagnostics.Debug.Assert(submatrix != null);
                    AoLocalColumn localColumn = submatrix.GetAnyDependentColumn();
                    System.Diagnostics.Debug.Assert(localColumn != null);

                    AoMeasurementQuantity quantity = localColumn.MeasurementQuantity;
                    LoadAnnotationFromODSObject(quantity, this, "Signal");
                    foreach (AoLocalColumn column in submatrix.LocalColumns)
                    {
                        LoadAnnotationFromODSObject(column, this, "PointList");
                    }

                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns each external reference of an ODS entity into an annotation on annoObj. A
        /// reference with a ViewType becomes a ChartAnnotationItem that also carries marker indices
        /// and the frame index. Any other reference becomes a plain AnnotationItem. Font, colours
        /// and raw text are applied to both kinds.
        /// </summary>
        internal static void LoadAnnotationFromODSObject(AsamBaseEntity entity, IAnnotatable annoObj, string flag)
        {
            foreach (T_EXTERNALREFERENCE reference in entity.ExternalReference)
            {
                AnnotationType type = AnnotationItem.GetAnnotationTypeByLocation(reference.Location);
                AnnotationItem item = null;
                if (!string.IsNullOrEmpty(reference.ViewType))
                {
                    item = new ChartAnnotationItem(type, annoObj, flag, reference.Description, reference.Location, reference.MimeType);
                    ChartAnnotationItem chItem = item as ChartAnnotationItem;
                    chItem.IsMarkerValid = reference.IsMarkerValid;
                    chItem.LastIndex = reference.LastIndex;
                    chItem.FirstIndex = reference.FirstIndex;
                    chItem.FrameIndex = reference.FrameIndex;
                    try
                    {
                        // The view type is parsed with case, and text that does not parse is
                        // ignored, so the item keeps its default ViewType rather than failing the
                        // load.
                        chItem.ViewType = (ChartAnnoViewType)Enum.Parse(typeof(ChartAnnoViewType), reference.ViewType, false);
                    }
                    catch
                    {
                    }
                   
                }
                else
                {
                    item = new AnnotationItem(type, annoObj, flag, reference.Description, reference.Location, reference.MimeType);
                }
                item.FillSettings(reference.FontColorArgb, reference.Family, reference.IsBold, reference.IsItalic, reference.IsUnderline, reference.FontSize, reference.BackColorArgb);
                item.RawText = reference.RawText;
                annoObj.AddAnnotation(item);
            }
        }

        /// <summary>
        /// Rebuilds the quantity's external references from the current annotations whose ToString
        /// is "Signal", then writes them to the XML. Items tagged "Point" or anything else, and
        /// items with no annotated object, are left out. Only ATFX XML recordings are handled;
        /// others return true. Any exception gives false.
        /// </summary>
        public override bool SaveAnnotations()
        {
            try
            {
                if (Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML)
                {
                    ODSRecording grec = this.Recording as ODSRecording;
                    AoSubmatrix submatrix = grec.GetSubmatrixByIndex((int)signalIndex);
                    System.Diagnostics.Debug.Assert(submatrix != null);
                    AoLocalColumn localColumn = submatrix.GetAnyDependentColumn();
                    System.Diagnostics.Debug.Assert(localColumn != null);
                    AoMeasurementQuantity quantity = localColumn.MeasurementQuantity;

                    // forceSave records whether references existed before the clear. Removing
                    // every annotation then still reaches the file: 2 stored references and 0
                    // annotations give forceSave true, and the XML nodes are removed.
                    bool forceSave = quantity.ExternalReference.Count > 0;
                    quantity.ExternalReference.Clear();
                    List<AsamBaseEntity> itemNeedSave = new List<AsamBaseEntity>();
                    itemNeedSave.Add(quantity);
                    foreach (AnnotationItem item in Annotations)
                    {
                        if (item.AnnotationedItem == null)
                            continue;
                        switch (item.ToString())
                        {
                            case "Signal":
                                // A plain AnnotationItem keeps only its description and location.
                                // A chart item also keeps view type, indices and marker state, and
                                // it keeps styling only when it has an AnnotationSetting.
                                var chItem = item as ChartAnnotationItem;
                                if (chItem == null)
                                {
                                    quantity.AddExternalReference(item.Description, item.Location);
                                    break;
                                }
                                var es = chItem.AnnotationSetting;
                                if (es != null)
                                {
                                    quantity.AddExternalReference(chItem.Description, chItem.Location, chItem.ViewType.ToString(),
                                        chItem.FirstIndex, chItem.LastIndex, chItem.IsMarkerValid, chItem.FrameIndex, es.FontColorArgb,
                                        es.Family, es.IsBold, es.IsItalic, es.IsUnderline, es.FontSize, es.BackColorArgb, chItem.RawText);
                                   
                                }
                                else
                                    quantity.AddExternalReference(chItem.Description, chItem.Location, chItem.ViewType.ToString(), chItem.FirstIndex,
                                        chItem.LastIndex, chItem.IsMarkerValid, chItem.FrameIndex);
                                break;
                            case "Point":
                                break;
                            default:
                                break;
                        }
                    }
                    InternalSaveAnotations(itemNeedSave, this.Recording, forceSave);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the entities' external references into the ATFX XML and saves it to
        /// RecordingPath. Each entity is found as the element named after its runtime type under
        /// instance_data, with a matching Id. The save is skipped when there is no document, or
        /// when forceSave is off and no entity has any reference.
        /// </summary>
        internal static void InternalSaveAnotations(List<AsamBaseEntity> itemNeedSave, IRecording recording, bool forceSave = false)
        {
            XmlDocument doc = (recording as ODSATFXMLRecording).XMLDoc;
            if (doc == null)
                return;

            if (!forceSave)
            {
                bool isAnyReference = false;
                foreach (AsamBaseEntity entity in itemNeedSave)
                {
                    if (!entity.ExternalReference.IsCollectionNullOrEmpty())
                    {
                        isAnyReference = true;
                        break;
                    }
                }
                if (!isAnyReference)
                    return;
            }

            XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
            nsMgr.AddNamespace(CommonConstant.prefixOdsWithoutColon, CommonConstant.odsxmlns);
            bool saved = false;
            var xpathMQ = "/atfx_file/instance_data/{0}";
            string prefix = string.Empty;
            // An XPath with a prefix is needed when the root element is in the ODS namespace.
            // Otherwise plain /atfx_file/instance_data paths are used.
            if (doc.DocumentElement.NamespaceURI == CommonConstant.odsxmlns)
            {
                prefix = CommonConstant.prefixOds;
                xpathMQ = "/" + CommonConstant.prefixOds + "atfx_file/" + CommonConstant.prefixOds + "instance_data/" + CommonConstant.prefixOds + "{0}";
            }

            foreach (AsamBaseEntity entity in itemNeedSave)
            {
                XmlNodeList mqNodeList = doc.DocumentElement.SelectNodes(String.Format(xpathMQ, entity.GetType().Name), nsMgr);
                foreach (XmlNode mqNode in mqNodeList)
                {
                    XmlNode idNode = mqNode.SelectSingleNode(prefix + CommonConstant.Id, nsMgr);

                    // ulong.Parse throws on an Id that is not numeric. The exception propagates
                    // here, and SaveAnnotations turns it into a false result.
                    ulong mqId = ulong.Parse(idNode.InnerText);

                    if (mqId == entity.Id)
                    {
                        XmlNode mimeNode = mqNode.SelectSingleNode(prefix + CommonConstant.MimeType, nsMgr);
                        // MimeType and ExternalReferences are created when references exist and
                        // removed when none remain. An ExternalReferences node that is kept is
                        // emptied first, so the list below replaces the stored one instead of
                        // adding to it.
                        if (mimeNode == null && entity.ExternalReference.Count > 0)
                        {
                            mimeNode = doc.CreateElement(CommonConstant.MimeType, CommonConstant.odsxmlns);
                            mimeNode.InnerText = entity.MimeType;
                            mqNode.AppendChild(mimeNode);
                        }
                        else if (entity.ExternalReference.Count == 0 && mimeNode != null)
                        {
                            mqNode.RemoveChild(mimeNode);
                        }

                        XmlNode externalReferenceNode = mqNode.SelectSingleNode(prefix
                            + CommonConstant.ExternalReferences, nsMgr);
                        if (externalReferenceNode == null && entity.ExternalReference.Count > 0)
                        {
                            externalReferenceNode = doc.CreateElement(CommonConstant.ExternalReferences, CommonConstant.odsxmlns);
                            mqNode.AppendChild(externalReferenceNode);
                        }
                        else if (entity.ExternalReference.Count == 0 && externalReferenceNode != null)
                        {
                            mqNode.RemoveChild(externalReferenceNode);
                        }
                        else if (externalReferenceNode != null)
                        {
                            externalReferenceNode.RemoveAll();
                        }
                        foreach (T_EXTERNALREFERENCE reference in entity.ExternalReference)
                        {
                            XmlNode eRefNode = doc.CreateElement(CommonConstant.external_reference, CommonConstant.odsxmlns);
                            externalReferenceNode.AppendChild(eRefNode);
                            XmlNode refNode = doc.CreateElement(CommonConstant.description, CommonConstant.odsxmlns);
                            // The description goes in a CDATA section, so markup characters in
                            // annotation text survive without escaping.
                            refNode.AppendChild(doc.CreateCDataSection(reference.Description));
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.mimetype, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.MimeType;
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.location, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.Location;
                            eRefNode.AppendChild(refNode);
                            if (!string.IsNullOrEmpty(reference.ViewType))
                            {
                                refNode = doc.CreateElement(CommonConstant.ViewType, CommonConstant.odsxmlns);
                                refNode.InnerText = reference.ViewType;
                                eRefNode.AppendChild(refNode);
                            }
                            // Index values below 0 are treated as unset and left out.
                            // IsMarkerValid is written only when it is true.
                            if (reference.FirstIndex >= 0)
                            {
                                refNode = doc.CreateElement(CommonConstant.FirstIndex, CommonConstant.odsxmlns);
                                refNode.InnerText = reference.FirstIndex.ToString();
                                eRefNode.AppendChild(refNode);
                            }
                            if (reference.LastIndex >= 0)
                            {
                                refNode = doc.CreateElement(CommonConstant.LastIndex, CommonConstant.odsxmlns);
                                refNode.InnerText = reference.LastIndex.ToString();
                                eRefNode.AppendChild(refNode);
                            }
                            if (reference.FrameIndex >= 0)
                            {
                                refNode = doc.CreateElement(CommonConstant.FrameIndex, CommonConstant.odsxmlns);
                                refNode.InnerText = reference.FrameIndex.ToString();
                                eRefNode.AppendChild(refNode);
                            }
                            if (reference.IsMarkerValid)
                            {
                                refNode = doc.CreateElement(CommonConstant.IsMarkerValid, CommonConstant.odsxmlns);
                                refNode.InnerText = reference.IsMarkerValid.ToString();
                                eRefNode.AppendChild(refNode);
                            }
                            refNode = doc.CreateElement(CommonConstant.FontColor, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.FontColorArgb.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.BackColor, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.BackColorArgb.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.FamilyName, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.Family.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.IsBold, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.IsBold.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.IsItalic, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.IsItalic.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.IsUnderLine, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.IsUnderline.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.FontSize, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.FontSize.ToString();
                            eRefNode.AppendChild(refNode);
                            refNode = doc.CreateElement(CommonConstant.RawText, CommonConstant.odsxmlns);
                            refNode.InnerText = reference.RawText;
                            eRefNode.AppendChild(refNode);
                        }
                        // Only the first element with the entity's Id is updated. A document with
                        // at least one updated entity is then saved once, after all entities are
                        // done.
                        saved = true;
                        break;
                    }
                }
            }
            if (saved)
            {
                doc.Save(recording.RecordingProperty.RecordingPath);
            }
        }

        #endregion Atfx Annotation

        public override void SaveSignalInfoToXML(XmlNode node)
        {
            base.SaveSignalInfoToXML(node);
        }

        public override List<string> GetYLabel()
        {
            // The first label is always the y-axis export label. Transmissibility, OBF and
            // cross-spectrum frequency signals get the same label a second time. As a side effect,
            // their DisplayFormat is switched to RealImagPhase.
            List<string> ylabels = new List<string>();
            ylabels.Add(GetExportLabel(1));
            if (Type == SignalType.Frequency && (Properties.NvhType == _NVHType.Transmissibility || Properties.NvhType == _NVHType.OBF || Properties.NvhType == _NVHType.CrossSpectrum))
            {
                this.DisplayFormat = DisplayFormat.RealImagPhase;
                ylabels.Add(GetExportLabel(1));
            }
            return ylabels;
        }
    }
}
