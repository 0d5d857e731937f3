/*
 * Presents a time-stamp file as a recording whose signals all draw their data from one
 * TimeStampReader header. TimeStampRecording creates its reader in InternalInitialize and reads
 * lazily through PrepareRead. Reading from a stream adds one TimeStampSignal.
 * TimeStampRecordingReader answers every GetFrame overload with the same whole-file array set,
 * chosen by signal index, so frame indices and display formats do not change the result.
 * TimeStampSignal keeps per-axis units, sets an index-dependent y label in InitilizeSignal, and
 * exports to CSV through a temporary ASCIIRecording.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Common;
using ASAM.ODS.BaseModel;
using EDM.RecordingInterface;
using EDM.Utils;

namespace EDM.Recording
{
    /// <summary>
    /// Hands all reading to the TimeStampRecordingReader created in InternalInitialize. Its signals
    /// come from AddSignal calls in the stream Read.
    /// </summary>
    public class TimeStampRecording : CommonRecording
    {
        public TimeStampRecording() : base() { }
        public TimeStampRecording(string recordingPath) : base(recordingPath) { }
        public TimeStampRecording(IRecording recording) : base(recording) { }
        public TimeStampRecording(IRecording recording, string recordingPath) : base(recording, recordingPath) { }


        /// <summary>
        /// Reports 0 until a Read has populated the list, including while Signals is still null.
        /// </summary>
        public override int SignalCount
        {
            get 
            {
                if (Signals == null)
                    return 0;
                else
                    return Signals.Count;
            }
        }

        /// <summary>
        /// Succeeds when the reader finds the file and loads its header; unlike the stream
        /// overload, no signal is added here.
        /// </summary>
        public override bool Read(string recordingPath)
        {
            if (!reader.Read(recordingPath))
                return false;

            return true;
        }
        /// <summary>
        /// With the TimeStampRecordingReader set in InternalInitialize, whose stream overload
        /// returns true without reading, this appends one TimeStampSignal built from the recording
        /// alone. Each further call appends another one.
        /// </summary>
        public override bool Read(Stream recordingStream)
        {
            if (!reader.Read(recordingStream)) return false;

            ISignal addedSignal = new TimeStampSignal(this);

            AddSignal(addedSignal);

            return true;
        }

        public override bool Write(string recordingPath)
        {
            throw new NotImplementedException();
        }

        public override bool Write(Stream recodingStream)
        {
            throw new NotImplementedException();
        }

        public override bool Write(IRecording srcRecording)
        {
            throw new NotImplementedException();
        }

        public override bool Import(IRecording recording)
        {
            throw new NotImplementedException();
        }

        public override bool CanExport(RecordingType type)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Must run before any Read, since both Read overloads go through the reader created here.
        /// The reader also gets a back-reference to this recording. Instrument and recording type
        /// are fixed values, not taken from the file.
        /// </summary>
        protected override void InternalInitialize()
        {
            reader = new TimeStampRecordingReader(this);
            reader.Recording = this;

            property.Instruments = "GRS";
            property.RecordingType = RecordingType.TimeStamp; 
        }

        /// <summary>
        /// Reads the file at RecordingPath until one read succeeds. bReadOnce stays false after a
        /// failed read, so a later call retries. onReading blocks a nested call made while Read is
        /// still running.
        /// </summary>
        protected override void PrepareRead()
        {
            if (!bReadOnce && !onReading)
            {
                onReading = true;
                bReadOnce = Read(RecordingProperty.RecordingPath);
                onReading = false;
            }
        }

        protected override void RefreshRecordingProperty()
        {
        }
    }

    /// <summary>
    /// Keeps a single TimeStampReader header built against the recording in the constructor. Only
    /// the path overload loads it, and every GetFrame overload serves copies of its arrays.
    /// </summary>
    public class TimeStampRecordingReader : CommonRecordingReader
    {
        /// <summary>
        /// Parsed file content; GetDataFromHeader reads GPSCount and the frame arrays from it on
        /// each call.
        /// </summary>
        private TimeStampReader header = null;
        public TimeStampRecordingReader(TimeStampRecording recording)
        {
            header = new TimeStampReader(recording);
        }

        public override bool Read(IRecording recording)
        {
            return true;
        }

        /// <summary>
        /// Checks that the file exists first, so the header is only asked to parse paths that
        /// exist. A missing file returns false and leaves the header as it was.
        /// </summary>
        public override bool Read(string recordingPath)
        {
            if (!File.Exists(recordingPath))
            {
                return false;
            }

            header.Read(recordingPath);
            return true;
        }

        /// <summary>
        /// The stream is not read; the header keeps whatever a path read loaded.
        /// </summary>
        public override bool Read(Stream recordingStream)
        {
            return true;
        }

        /// <summary>
        /// Frame index, format and z quantity are ignored, and the full data for the signal is
        /// returned. The as cast yields null unless T is double.
        /// </summary>
        public override T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return GetDataFromHeader(signalIndex) as T[][];
        }

        /// <summary>
        /// Same result as the single-frame overload; the frame range does not narrow it.
        /// </summary>
        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
           return GetDataFromHeader(signalIndex) as T[][];
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex)
        {
            return GetDataFromHeader(signalIndex) as T[][];
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex)
        {
            return GetDataFromHeader(signalIndex) as T[][];
        }

        /// <summary>
        /// Builds a fresh copy whose first row is always FrameData[0], the shared x axis; the
        /// second row depends on the signal index. Each row has GPSCount.Count elements, e.g. 120
        /// GPS entries give two 120-element rows. Index 4 adds a third row, so latitude and
        /// longitude share one x.
        /// </summary>
        private double[][] GetDataFromHeader(int signalIndex)
        {
            int size = header.GPSCount.Count;
            // Rows are sized before the null check, so when nothing was read, or the index is
            // outside 0–7, callers get zero-filled rows rather than null.
            double[][] data = new double[2][];
            data[0] = new double[size];
            data[1] = new double[size];

            if (header.FrameData == null)
                return data;
            // Index meanings match the y labels in TimeStampSignal.InitilizeSignal: 0 actual time
            // stamp, 1 offset, 2 offset minus correction, 3 points, 4 latitude and longitude, 5
            // longitude, 6 latitude, 7 altitude.
            if (signalIndex == 0)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.FrameData[1], data[1], size);
            }
            else if (signalIndex == 1)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.DeltaFrameData, data[1], size);
            }
            else if (signalIndex == 2)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.CorrectionFrameData[1], data[1], size);
            }
            else if (signalIndex == 3)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.CountFrameData, data[1], size);
            }
            else if (signalIndex == 4)
            {
                // Replaces the two-row default with three rows for the combined position signal.
                data = new double[3][];
                data[0] = new double[size];
                data[1] = new double[size];
                data[2] = new double[size];
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.LatFrameData, data[1], size);
                Array.Copy(header.LonFrameData, data[2], size);
            }
            else if (signalIndex == 5)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.LonFrameData, data[1], size);
            }
            else if (signalIndex == 6)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.LatFrameData, data[1], size);
            }
            else if (signalIndex == 7)
            {
                Array.Copy(header.FrameData[0], data[0], size);
                Array.Copy(header.HeightFrameData, data[1], size);
            }
            return data;
        }
    }

    /// <summary>
    /// Adds no behaviour beyond TimeStampSignal. Its indexed constructor sets the same Time type
    /// that the base constructor sets.
    /// </summary>
    public class TimeStampGPSSignal : TimeStampSignal
    {
        public TimeStampGPSSignal() : base() { }
        public TimeStampGPSSignal(ISignal signal, bool bShallow) : base(signal, bShallow)
        {
        }

        public TimeStampGPSSignal(IRecording recording) : base(recording) { }

        public TimeStampGPSSignal(IRecording recording, uint signalIndex) : base(recording, signalIndex)
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();

            Type = SignalType.Time;
            Properties.signalType = SignalType.Time;
        }
    }

    /// <summary>
    /// Signal view over one index of a time-stamp recording. InitilizeSignal creates UnitX, UnitY
    /// and UnitZ, and GetUnit and GetUnitFactor read them, so InitilizeSignal must run before
    /// either.
    /// </summary>
    public class TimeStampSignal : CommonSignal
    {
        /// <summary>
        /// Source for InternalGetFrameSize; while it is null the signal reports a frame size of 0.
        /// </summary>
        public TimeStampReader Header { get; set; }

        public TimeStampSignal() : base() { }
        public TimeStampSignal(ISignal signal, bool bShallow) : base(signal, bShallow)
        {
        }

        public TimeStampSignal(IRecording recording) : base(recording) { }

        /// <summary>
        /// Ensures the properties object exists before tagging the signal as Time, so the type can
        /// be recorded in it right away.
        /// </summary>
        public TimeStampSignal(IRecording recording, uint signalIndex) : base(recording, signalIndex)
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();

            Type = SignalType.Time;
            Properties.signalType = SignalType.Time;
        }

        public AoUnit UnitX { get; set; }

        public AoUnit UnitY { get; set; }

        public AoUnit UnitZ { get; set; }

        /// <summary>
        /// Fills signal properties and units from signalIndex. Any exception is logged and
        /// swallowed, which can leave the signal partly initialized.
        /// </summary>
        public void InitilizeSignal()
        {
            try
            {
                if (sigProperties == null)
                    sigProperties = new SignalProperties();
                Type = SignalType.Time;
                isComplexData = false;
                
                sigProperties.RecordingProperties = this.Recording.RecordingProperty;
                sigProperties.signalType = SignalType.Time;
                sigProperties.signalName = name;
                sigProperties.FrameCount = FrameCount;
                // The label chosen here also serves as the y unit name; an index beyond 7 leaves
                // it empty.
                string yUnitName = string.Empty;
                if (signalIndex == 0)
                    yUnitName = "Actual time stamp (s)";
                else if (signalIndex == 1)
                    yUnitName = "Time offset(Measured-Nominal) (s)";
                else if (signalIndex == 2)
                    yUnitName = "(Measured-Nominal)-Correction (s)";
                else if(signalIndex == 3)
                    yUnitName = "Points";
                else if (signalIndex == 4)
                    yUnitName = "deg";
                else if (signalIndex == 5)
                    yUnitName = "East longitude (deg)";
                else if (signalIndex == 6)
                    yUnitName = "North latitude (deg)";
                else if (signalIndex == 7)
                    yUnitName = "Altitude (m)";
                
                // X is always time in seconds. Y gets no quantity, because GetQuantity returns an
                // empty string for every dimension except 0.
                sigProperties.xUnit = "Seconds";
                sigProperties.yUnit = yUnitName;
                sigProperties.xQuantity = GetQuantity(0);
                sigProperties.yQuantity = GetQuantity(1);

                // Only x is resolved through SensitivityController. Y is a plain unit with factor
                // 1 and offset 0, so y values display unscaled.
                AoUnit unitx = SensitivityController.GetUnit(sigProperties.xQuantity, sigProperties.xUnit);
                AoUnit unity = new AoUnit();
                unity.Name = yUnitName;
                unity.Factor = 1;
                unity.Offset = 0;
                // New objects are created first because CopyAoUnit fills an existing target.
                // Copying keeps the stored units separate from unitx and unity. UnitZ also
                // receives the y unit.
                UnitX = new AoUnit();
                UnitY = new AoUnit();
                UnitZ = new AoUnit();
                CopyAoUnit(UnitX, unitx);
                CopyAoUnit(UnitY, unity);
                CopyAoUnit(UnitZ, unity);

                // The defaults keep the initial names, trimmed, along with the factors and
                // offsets; SetUnit later changes only UnitX, UnitY and UnitZ.
                sigProperties.defaultUnitX = TrimUnitString(unitx.Name);
                sigProperties.defaultFactorX = unitx.Factor;
                sigProperties.defaultOffsetX = unitx.Offset;
                sigProperties.defaultUnitY = TrimUnitString(unity.Name);
                sigProperties.defaultFactorY = unity.Factor;
                sigProperties.defaultOffsetY = unity.Offset;

                // Only the combined position signal, index 4, has a third axis, so only it gets z
                // unit settings.
                if (signalIndex == 4)
                {
                    sigProperties.zUnit = "deg";
                    sigProperties.zQuantity = GetQuantity(2);
                    sigProperties.defaultUnitZ = TrimUnitString(unity.Name);
                    sigProperties.defaultFactorZ = unity.Factor;
                    sigProperties.defaultOffsetZ = unity.Offset;
                }
                
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
            }
        }

        /// <summary>
        /// Copies name, factor and offset field by field into target, so the caller's object is
        /// updated in place.
        /// </summary>
        private void CopyAoUnit(AoUnit target, AoUnit source)
        {
            if (target == null)
                target = new AoUnit();
            target.Name = source.Name;
            target.Factor = source.Factor;
            target.Offset = source.Offset;
        }

        private void CopyAoUnit(AoUnit target, string name, double factor, double offset)
        {
            target.Name = name;
            target.Factor = factor;
            target.Offset = offset;
        }

        /// <summary>
        /// Dimension 0, and any value other than 1 or 2, falls back to UnitX.
        /// </summary>
        public override string GetUnit(int dimension)
        {
            string unitName = UnitX.Name;
            if (dimension == 1)
                unitName = UnitY.Name;
            if (dimension == 2)
                unitName = UnitZ.Name;
            return GetDisplayUnit(unitName, dimension);
        }

        /// <summary>
        /// Other dimensions are ignored. Only the live unit changes; the default settings from
        /// InitilizeSignal stay as they were.
        /// </summary>
        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
            if (dimension == 0)
            {
                CopyAoUnit(UnitX, unitName, factor, offset);
            }
            else if (dimension == 1)
            {
                CopyAoUnit(UnitY, unitName, factor, offset);
            }
            else if (dimension == 2)
            {
                CopyAoUnit(UnitZ, unitName, factor, offset);
            }
        }
        /// <summary>
        /// Only the x axis has a quantity, the well-known time constant; every other dimension
        /// returns an empty string.
        /// </summary>
        public override string GetQuantity(int dimension)
        {
            if (dimension == 0)
                return CommonConstant.WellKnownTime;
            else
            {
                return string.Empty;
            }
        }

        public override string GetLabel(int dimension)
        {
            return GetUnit(dimension);
        }

        /// <summary>
        /// Returns a single entry: the y unit name, which is the index-specific label set in
        /// InitilizeSignal.
        /// </summary>
        public override List<string> GetYLabel()
        {
            List<string> labels = new List<string>(){ GetUnit(1) };
            return labels;
        }

        /// <summary>
        /// The x column is labelled "Nominal time (&lt;selected time unit&gt;)", using the
        /// engineering unit currently selected for time. The other axes use their unit names.
        /// </summary>
        public override string GetExportLabel(int dimension)
        {
            if (dimension == 0)
            {
                return string.Format("{0} ({1})", "Nominal time", SensitivityController.GetSelectedEU(CommonConstant.WellKnownTime).ToString());
            }
            return GetUnit(dimension);
        }

        /// <summary>
        /// For dimensions other than 0 the quantity is empty, so the lookup receives an empty
        /// string.
        /// </summary>
        public override ASAM.ODS.BaseModel.AoPhysicalDimension GetPhysicDimension(int dimension)
        {
            AoPhysicalDimension pDim = SensitivityController.GetPhyDimensionByQuantity(GetQuantity(dimension));
            return pDim;
        }

        /// <summary>
        /// X uses the global time factor, while y and z use their stored unit factors. Any factor
        /// of zero or below becomes 1, e.g. a UnitY factor of 0 yields 1, so scaling never
        /// multiplies by zero or flips the sign.
        /// </summary>
        protected internal override double GetUnitFactor(int dimension)
        {
            double factor = SensitivityController.GetTimeFactor();
            
            if (dimension == 1)
                factor = UnitY.Factor;
            if (dimension == 2)
                factor = UnitZ.Factor;
            if (factor <= 0)
                factor = 1;
            return factor;
        }

        protected override SignalType InternalGetSignalType()
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();
            return SignalType.Time;
        }

        /// <summary>
        /// The whole series counts as one frame, which matches GetFrame ignoring frame indices.
        /// </summary>
        protected override ulong InternalGetFrameCount()
        {
            return 1;
        }

        /// <summary>
        /// Frame size is the GPS entry count. Signal 2 instead uses the length of the first
        /// correction row when correction data has rows. E.g. 300 GPS entries and a 280-long
        /// correction row give 280 for signal 2 and 300 for the others.
        /// </summary>
        protected override ulong InternalGetFrameSize()
        {
            if (Header != null)
            {
                if (signalIndex == 2 && Header.CorrectionFrameData != null && Header.CorrectionFrameData.Length != 0)
                    return (ulong)Header.CorrectionFrameData[0].Length;
                else
                    return (ulong)Header.GPSCount.Count;
            }
            else
                return 0;
        }

        protected override string InternalGetSignalName()
        {
            return Properties.SignalName;
        }

        protected override ulong InternalGetDimension()
        {
            return 2;
        }
        protected override bool InternalIsComplexData()
        {
            return false;
        }

        #region ISignal Members

        /// <summary>
        /// Only the two UFF types, ASCII, CSV and MATLAB answer true; every other listed type, and
        /// any unlisted one, reaches the final false.
        /// </summary>
        public override bool CanExport(RecordingType type)
        {
            switch (type)
            {
                case RecordingType.UFF_ASCII:
                case RecordingType.UFF_BINARAY:
                case RecordingType.ASCII:
                case RecordingType.CSV:
                case RecordingType.MATLAB:
                    return true;
                case RecordingType.ODS_ATF_XML:
                    break;
                case RecordingType.ODS_ATF_CLA:
                    break;
                case RecordingType.ODS_ATF_BIN:
                    break;
                case RecordingType.ODS_ATF_REMOTE_BIN:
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

        #endregion

        #region ISignalExport Members
        public override bool Export(RecordingType type, string savePath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stores the status callback and status object on the signal before dispatching. Only CSV
        /// is handled; any other type returns false without writing.
        /// </summary>
        public override bool Export(RecordingType type, string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            delExportStatus = delStatus;
            exportStatus = status;
            switch (type)
            {
                case RecordingType.CSV:
                    return TS2CSV(savePath, delStatus, status);
            }
            return false;
        }


        /// <summary>
        /// Writes this signal through a temporary ASCIIRecording opened on savePath. When there is
        /// an owning recording, its device, instrument, user, note and bar-code metadata are copied
        /// over. The finally block closes the writer on both success and failure.
        /// </summary>
        protected bool TS2CSV(string savePath, Action<RecordingInterface.ExportStatus> delStatus, ExportStatus status)
        {
            ASCIIRecording ascii = null;
            try
            {
                string newFilePath = savePath;

                ascii = new ASCIIRecording(newFilePath, true);
                ascii.delExportStatus = delStatus;
                ascii.exportStatus = status;
                if (Recording != null)
                {
                    ascii.RecordingProperty.DeviceSNs = Recording.RecordingProperty.DeviceSNs;
                    ascii.RecordingProperty.Instruments = Recording.RecordingProperty.Instruments;
                    ascii.RecordingProperty.User = Recording.RecordingProperty.User;
                    ascii.RecordingProperty.TestNote = Recording.RecordingProperty.TestNote;
                    ascii.BarCodeProperty = (Recording as CommonRecording).BarCodeProperty;
                }
                
                // Sensitivities are keyed by signal name; when there is no channel sensitivity, an
                // empty map is passed.
                Dictionary<string, double> exportChnInputSensitivities = new Dictionary<string, double>();
                if (ChnSensitivity != null)
                {
                    SigExportTemplate exportTemplate = RecordingManager.Manager.SignalExportTemplate;

                    // Sensitivity is read after switching to the engineering unit selected for its
                    // quantity.
                    ChnSensitivity.ChangeUnit(SensitivityController.GetSelectedEU(ChnSensitivity.Quantity));
                    double newSens = ChnSensitivity.Sensitivity;
                    double origSens = ChnSensitivity.GetOrigSensitivity();
                    // With transfer on, the converted value is exported, falling back to the
                    // original when it is 0; e.g. new 0 and original 10.2 exports 10.2. With
                    // transfer off, only a nonzero original value is exported.
                    if (exportTemplate.isTransferSensitivity)
                    {
                        exportChnInputSensitivities.Add(Name, newSens == 0 ? origSens : newSens);
                    }
                    else
                    {
                        // not export sensitivity when it is zero
                        if (origSens != 0)
                            exportChnInputSensitivities.Add(Name, origSens);
                    }
                }
                ascii.ExportInputChannelSensitivities = exportChnInputSensitivities;

                // The export result is the result of the ASCII write.
                return ascii.Write(this);

            }
            catch (Exception ex)
            {
                // Failures are reported through the status object and the callback instead of
                // propagating; the callback is skipped when it is null.
                status.ExporteException = ex;
                status.ExportInformation = ex.Message;
                status.IsExportSuccessed = false;
                if (delStatus != null)
                    delStatus(status);

                return false;
            }
            finally
            {
                if (ascii != null)
                {
                    ascii.Close();
                }
            }
        }
        #endregion




    }
}
