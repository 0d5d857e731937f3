/*
 * Loads, saves and exports ASAM ODS recordings stored as ATFX XML. A recording opened from a path
 * is first scanned for the mass-data file it names, and is rejected if that file is missing.
 * InternalInitialize pairs the recording with a dedicated reader and writer; Read, Write and
 * XMLDoc go through them. After a read, signals are built from the submatrices, then annotations
 * and summary properties are loaded. Export turns signals into ASCII or CSV files through
 * ASCIIRecording, and reports progress through the exportStatus and delExportStatus fields that
 * the status-taking Export overload stores.
 */
using ASAM.ODS;
using ASAM.ODS.BaseModel;
using ASAM.ODS.CoCo80Model;
using Common;
using EDM.RecordingInterface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace EDM.Recording
{
    /// <summary>
    /// Recording type for ATFX XML files: ODS entities kept by the base class, an XML reader and
    /// writer bound to this instance, ASCII/CSV export, and annotations kept as external references
    /// on the measurement.
    /// </summary>
    public class ODSATFXMLRecording : ODSRecording
    {
        /// <summary>
        /// Returns the document loaded by the reader, or null while no reader is assigned; the
        /// reader is expected to be the ODSATFXMLRecordignReader that InternalInitialize creates.
        /// </summary>
        public XmlDocument XMLDoc
        {
            get
            {
                if (reader != null)
                {
                    return (reader as ODSATFXMLRecordignReader).XMLDoc;
                }
                else
                {
                    return null;
                }
            }
        }

        public ODSATFXMLRecording()
            : base()
        {

        }

        /// <summary>
        /// Builds on the base copy and then copies the ODS entities of the source through
        /// CopyRecording.
        /// </summary>
        public ODSATFXMLRecording(IRecording recording)
            : base(recording)
        {
            CopyRecording(recording);
        }

        /// <summary>
        /// CheckMassData runs right after the base constructor, so a file whose mass data cannot be
        /// found throws here, before any caller can read it.
        /// </summary>
        public ODSATFXMLRecording(string recordingPath)
            : base(recordingPath)
        {
            CheckMassData(recordingPath);
        }

        /// <summary>
        /// Same as the single-recording copy constructor, with a target path also given to the base
        /// class.
        /// </summary>
        public ODSATFXMLRecording(IRecording recording, string recordingPath)
            : base(recording, recordingPath)
        {
            CopyRecording(recording);
        }

        /// <summary>
        /// 第一版conceptME XML ODS xml的实现方式，需要检查XML文件中，是否存在与其对应的massdata文件，如果没有，就拒绝加载
        /// </summary>
        protected void CheckMassData(string recordingPath)
        {
            // Invalid XML characters are tolerated, so the scan is not stopped by content that is
            // not needed for this check.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;
            XmlReader reader = XmlReader.Create(recordingPath, settings);
            try
            {
                bool isContinue = false;
                bool isFindFileName = false;
                // Streams through the file and does not build a DOM. Once a "filename" element has
                // been seen, the next text node is taken as the mass-data file name. Reaching
                // "application_model" first ends the scan with no mass data found.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "filename")
                        {
                            isFindFileName = true;
                        }
                        else if (reader.Name == "application_model")
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (reader.NodeType == XmlNodeType.Text && isFindFileName)
                        {
                            // The name is resolved against the folder of the ATFX file, e.g.
                            // C:\data\run.atfx with text "run.bin" gives C:\data\run.bin;
                            // Path.Combine returns the text unchanged when it is already a rooted
                            // path.
                            string filePath = System.IO.Path.Combine(Path.GetDirectoryName(recordingPath), reader.Value);
                            if (!File.Exists(filePath))
                            {
                                string ok = "确定";
                                throw new FileNotFoundException(ok, filePath);
                            }
                            else
                            {
                                isContinue = true;
                                break;
                            }
                        }
                    }
                }
                // Reached without a found mass-data file when the XML ends or "application_model"
                // comes before any filename text.
                if (!isContinue)
                {
                    throw new NotSupportedException(string.Format("{0} is not a supported ATFX file.", recordingPath));
                }

            }
            finally
            {
                // The XmlReader is closed on every exit, including both exceptions thrown above.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// The base initialization runs first, then the recording type is fixed and a reader and
        /// writer are created. Each is given this recording, so Read, Write and XMLDoc work on it.
        /// </summary>
        protected override void InternalInitialize()
        {
            base.InternalInitialize();
            RecordingProperty.RecordingType = RecordingType.ODS_ATF_XML;
            reader = new ODSATFXMLRecordignReader();
            writer = new ODSATFXMLRecordingWriter();
            reader.Recording = this;
            writer.Recording = this;
        }

        /// <summary>
        /// Takes summary fields from the environment only when it is a CoCo80Environment. Each
        /// field is overwritten only when its source has a value, so earlier values stay otherwise;
        /// the user is the first entry of UserGroup.
        /// </summary>
        protected override void RefreshRecordingProperty()
        {
            CoCo80Environment coco80Env = Environment as CoCo80Environment;
            if (coco80Env != null)
            {
                if (!string.IsNullOrEmpty(coco80Env.TestNote))
                {
                    property.TestNote = coco80Env.TestNote;
                }
                if (coco80Env.Device != null && !string.IsNullOrEmpty(coco80Env.Device.Name))
                {
                    property.Instruments = coco80Env.Device.Name;
                }
                if (UserGroup != null && UserGroup.Users != null && UserGroup.Users.Count > 0)
                {
                    property.User = UserGroup.Users[0].Name;
                }
                if (coco80Env.DefaultMeasurement != null)
                {
                    property.CreateTime = coco80Env.DefaultMeasurement.MeasurementBegin;
                }
            }
        }

        /// <summary>
        /// Sources that are not ODSRecording copy nothing. Environment and measurement are added
        /// first, then dimensions, units, quantities, parameter sets, users and other entities, in
        /// that order.
        /// </summary>
        protected virtual void CopyRecording(IRecording recording)
        {
            if (recording != null && (recording as ODSRecording) != null)
            {
                ODSRecording odsRecording = recording as ODSRecording;
                AddEnvironment(odsRecording.Environment);
                AddMeasurement(odsRecording.Measurement);
                AddAnnotationIfNeccessary(recording);
                foreach (AoPhysicalDimension aoDimension in odsRecording.PhyDimensions)
                {
                    AddPhysicalDimension(aoDimension);
                }
                foreach (AoUnit aoUnit in odsRecording.UnitGroup.Units)
                {
                    AddUnit(aoUnit);
                }
                foreach (AoQuantity aoQuantity in odsRecording.QuantityGroup.Quantities)
                {
                    AddQuantity(aoQuantity);
                }
                foreach (AoParameterSet aoParameterSet in odsRecording.ParamSets)
                {
                    AddParameterSet(aoParameterSet);
                }
                if (odsRecording.UserGroup.Users != null && odsRecording.UserGroup.Users.Count > 0)
                {
                    foreach (AoUser aoUser in odsRecording.UserGroup.Users)
                    {
                        // The group links are cleared on the user objects of the source recording
                        // itself before each user is added here.
                        aoUser.Groups.Clear();
                        AddUser(aoUser);
                    }
                }
                foreach(AoAny any in odsRecording.AnySet){
                    AddAny(any);
                }
            }
        }

        protected void AddAnnotationIfNeccessary(IRecording recording)
        {
        }

        /// <summary>
        /// onReading is raised for the duration of the load. After one successful read, later calls
        /// return true without reading again; a failed read leaves bReadOnce false, so it can be
        /// retried.
        /// </summary>
        public override bool Read(string recordingPath)
        {
            onReading = true;
            if (!bReadOnce)
            {
                bool result = reader.Read(recordingPath);
                if (result)
                {
                    int count = SignalCount;
                    // Submatrix i becomes signal i only when it has more than one local column, so
                    // signal indexes follow submatrix indexes and can have gaps, e.g. only
                    // submatrices 0 and 2 qualifying gives signals 0 and 2.
                    for (int i = 0; i < count; i++)
                    {
                        var subm = GetSubmatrixByIndex(i);
                        if (subm.LocalColumns != null && subm.LocalColumns.Count > 1)
                        {
                            ISignal signal = new ODSSignal(this, Convert.ToUInt32(i));
                            AddSignal(signal);
                        }
                    }
                    // Runs after the signals are added because LoadAnnotations walks the Signals
                    // list.
                    LoadAnnotations();
                    RefreshRecordingProperty();
                }
                bReadOnce = result;
            }
            onReading = false;
            return bReadOnce;
        }

        public override bool Read(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Saving is handed entirely to the writer created in InternalInitialize.
        /// </summary>
        public override bool Write(string recordingPath)
        {
            return writer.Write(recordingPath);
        }

        public override bool Write(System.IO.Stream recodingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(IRecording srcRecording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reports true for UFF (ASCII and binary), ASCII, CSV, MATLAB, TDMS, WAV and RPC short
        /// binary time. It reports false for the ATF formats, UNKNOWN, remote binary and any type
        /// not listed.
        /// </summary>
        public override bool CanExport(RecordingType type)
        {
            switch (type)
            {
                case RecordingType.UNKNOWN:
                    break;
                case RecordingType.ODS_ATF_XML:
                    return false;
                case RecordingType.ODS_ATF_CLA:
                    return false;
                case RecordingType.ODS_ATF_BIN:
                    return false;
                case RecordingType.UFF_ASCII:
                    return true;
                case RecordingType.UFF_BINARAY:
                    return true;
                case RecordingType.ASCII:
                    return true;
                case RecordingType.CSV:
                    return true;
                case RecordingType.MATLAB:
                    return true;
                case RecordingType.TDMS:
                    return true;
                case RecordingType.WAV:
                    return true;
                case RecordingType.ODS_ATF_REMOTE_BIN:
                    break;
                case RecordingType.RPC_SHORT_BIN_TIME:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Only ASCII and CSV produce files, both through ATFX2ASCII with the CSV flag set
        /// accordingly; every other type and every exception gives false. The stored exportStatus
        /// and delExportStatus are left as they are.
        /// </summary>
        public override bool Export(RecordingType type, string recordingPath)
        {
            try
            {
                switch (type)
                {
                    case RecordingType.UNKNOWN:
                        break;
                    case RecordingType.ODS_ATF_XML:
                        break;
                    case RecordingType.ODS_ATF_CLA:
                        break;
                    case RecordingType.ODS_ATF_BIN:
                        break;
                    case RecordingType.ASCII:
                        return ATFX2ASCII(recordingPath, false);
                    case RecordingType.CSV:
                        return ATFX2ASCII(recordingPath, true);
                    case RecordingType.ODS_ATF_REMOTE_BIN:
                        break;
                    case RecordingType.UFF_ASCII:
                        break;
                    case RecordingType.UFF_BINARAY:
                        break;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool Export(RecordingType type, string recordingPath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            try
            {
                // Both are stored in fields so that ATFX2ASCII, and each ASCIIRecording it
                // creates, can report progress and check for cancellation.
                delExportStatus = delStatus;
                exportStatus = status;
                switch (type)
                {
                    case RecordingType.UNKNOWN:
                        break;
                    case RecordingType.ODS_ATF_XML:
                        break;
                    case RecordingType.ODS_ATF_CLA:
                        break;
                    case RecordingType.ODS_ATF_BIN:
                        break;
                    case RecordingType.ASCII:
                        return ATFX2ASCII(recordingPath, false);
                    case RecordingType.CSV:
                        return ATFX2ASCII(recordingPath, true);
                    case RecordingType.ODS_ATF_REMOTE_BIN:
                        break;
                    case RecordingType.UFF_ASCII:
                        break;
                    case RecordingType.UFF_BINARAY:
                        break;
                }
                return false;
            }
            catch (Exception e)
            {
                // The exception is kept in the caller's status object so the failure reason
                // reaches the caller even though only false is returned.
                status.ExporteException = e;
                return false;
            }
        }

        /// <summary>
        /// Exports one signal. savePath is the target file for ASCII/CSV, and block output goes
        /// through ConvertToBlockSignal; exceptions turn into false.
        /// </summary>
        public override bool Export(RecordingType type, string savePath, ISignal signal)
        {
            try
            {
                switch (type)
                {
                    case RecordingType.UNKNOWN:
                        break;
                    case RecordingType.ODS_ATF_XML:
                        break;
                    case RecordingType.ODS_ATF_CLA:
                        break;
                    case RecordingType.ODS_ATF_BIN:
                        break;
                    case RecordingType.ODS_ATF_XML_BLOCK:
                        return ConvertToBlockSignal(signal, savePath);
                    case RecordingType.ASCII:
                        return ATFX2ASCII(savePath, signal, false);
                    case RecordingType.CSV:
                        return ATFX2ASCII(savePath, signal, true);
                    case RecordingType.ODS_ATF_REMOTE_BIN:
                        break;
                    case RecordingType.UFF_ASCII:
                        break;
                    case RecordingType.UFF_BINARAY:
                        break;
                }
                // Types that are not handled here report failure, like the whole-recording
                // Export overloads, which return false.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected virtual bool ConvertToBlockSignal(ISignal signal, string savePath)
        {
            return true;
        }

        /// <summary>
        /// An existing directory is used as it is; any other value is treated as a file path, and
        /// its folder is used and created if missing. For example, D:\out\run.csv gives D:\out.
        /// </summary>
        protected string GetExportRoot(string directory)
        {
            string exportPath;
            if (!Directory.Exists(directory))
            {
                exportPath = Path.GetDirectoryName(directory);
            }
            else
            {
                exportPath = directory;
            }
            if (!Directory.Exists(exportPath))
            {
                Directory.CreateDirectory(exportPath);
            }
            return exportPath;
        }

        protected bool ATFX2ASCII(string recordingPath, ISignal signal, bool toCSV)
        {
            // IsForDisplay is cleared while the signal is written and put back on both the success
            // and the failure path.
            bool isForDisplay = signal.Properties.IsForDisplay;
            signal.Properties.IsForDisplay = false;
            string filePath = recordingPath;
            // The target is deleted and recreated empty, so no earlier content survives in the
            // file.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            File.Create(filePath).Close();

            // A one-signal ASCIIRecording carries this recording's instrument, user, test note and
            // barcode. Write(this) takes the data from this recording.
            var asciiRecording = new ASCIIRecording(filePath, toCSV);
            asciiRecording.RecordingProperty.Instruments = RecordingProperty.Instruments;
            asciiRecording.RecordingProperty.User = RecordingProperty.User;
            asciiRecording.RecordingProperty.TestNote = RecordingProperty.TestNote;
            asciiRecording.BarCodeProperty = BarCodeProperty;
            ASCIISignal asciiSignal = new ASCIISignal(signal, true);
            asciiRecording.delExportStatus = delExportStatus;
            asciiRecording.exportStatus = exportStatus;
            asciiRecording.AddSignal(asciiSignal);
            if (asciiRecording.Write(this))
            {
                signal.Properties.IsForDisplay = isForDisplay;
                asciiRecording.Close();
                return true;
            }
            signal.Properties.IsForDisplay = isForDisplay;
            asciiRecording.Close();
            return false;
        }

        /// <summary>
        /// True when every signal is a time signal, and also when there are no signals; the first
        /// signal of any other type gives false.
        /// </summary>
        private bool IsTimeSignalFile()
        {
            foreach (var item in Signals)
            {
                switch (item.Type)
                {
                    case SignalType.Time:
                        continue;
                    default:
                        return false;
                }
            }
            return true;
        }

        protected bool ATFX2ASCII(string directory, bool toCSV)
        {
            // The base name comes from the given path, e.g. D:\out\run.csv gives "run", and every
            // output file is named after it.
            string fileName = Path.GetFileNameWithoutExtension(directory);
            string exportPath = GetExportRoot(directory);
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(exportPath) && Directory.Exists(exportPath));
            // Collects one path per signal in signal order, with an empty string for each signal
            // that was filtered out.
            string[] exportFilePaths = new string[this.Signals.Count];
            int ix = 0;
            int total = this.Signals.Count;
            bool isError = false;
            // exportStatus and delExportStatus are set only by the Export overload that takes a
            // status; without one, one file per signal is written and no progress is reported.
            if (exportStatus == null || exportStatus.Save2OneTxtFileType < 2)
            {
                foreach (var signal in this.Signals)
                {
                    // A single set type flag keeps only its type; with both set, or neither, every
                    // signal is exported. A signal that is filtered out still moves the progress
                    // forward, so the percentage reaches 100 at the end of the signal list.
                    if (exportStatus != null && exportStatus.IsExportFrequencySingal && !exportStatus.IsExportTimeSingal && signal.Type != SignalType.Frequency)
                    {
                        exportFilePaths[ix] = "";
                        ix++;
                        if (exportStatus != null)
                        {
                            if (exportStatus.IsCancelRequired)
                            {
                                return false;
                            }
                            exportStatus.CurrentExportDestFileName = "";
                            exportStatus.ExportInformation = $@"ExportRecordingData {ix}-{total}";
                            // Integer percentage of signals handled so far, e.g. 3 of 8 gives 37
                            // after truncation.
                            exportStatus.Percent = (int)((float)ix * 100f / total);
                            // delExportStatus is called without a null check, which relies on the
                            // status-taking Export overload setting it together with exportStatus.
                            delExportStatus(exportStatus);
                        }
                    }
                    else if (exportStatus != null && exportStatus.IsExportTimeSingal && !exportStatus.IsExportFrequencySingal && signal.Type != SignalType.Time)
                    {
                        exportFilePaths[ix] = "";
                        ix++;
                        if (exportStatus != null)
                        {
                            if (exportStatus.IsCancelRequired)
                            {
                                return false;
                            }
                            exportStatus.CurrentExportDestFileName = "";
                            exportStatus.ExportInformation = $@"ExportRecordingData {ix}-{total}";
                            exportStatus.Percent = (int)((float)ix * 100f / total);
                            delExportStatus(exportStatus);
                        }
                    }
                    else
                    {
                        bool isForDisplay = signal.Properties.IsForDisplay;
                        signal.Properties.IsForDisplay = false;
                        // Default target, used as it stands when there is one signal, or when all
                        // signals share one file.
                        string filePath = Path.Combine(exportPath, $@"{fileName}.{(toCSV ? "csv" : "txt")}");
                        // One file per signal: with more than one signal each gets its own name,
                        // e.g. run_Ch1.csv, and any existing file of that name is deleted and
                        // recreated empty.
                        if (exportStatus == null || exportStatus.Save2OneTxtFileType <= 0)
                        {
                            if (this.Signals.Count > 1)
                            {
                                filePath = Path.Combine(exportPath, $@"{fileName}_{signal.Name}.{(toCSV ? "csv" : "txt")}");
                            }
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }
                            File.Create(filePath).Close();
                        }
                        else
                        {
                            // Save2OneTxtFileType 1: every signal goes into the same file,
                            // numbered when curFileIndex is above 0, e.g. run_2.txt for index 2.
                            // The file is only created when absent, so existing content is not
                            // removed here.
                            if (exportStatus.curFileIndex > 0)
                            {
                                filePath = Path.Combine(exportPath, $@"{fileName}_{exportStatus.curFileIndex}.{(toCSV ? "csv" : "txt")}");
                            }
                            if (!File.Exists(filePath))
                            {
                                File.Create(filePath).Close();
                            }
                        }
                        var asciiRecording = new ASCIIRecording(filePath, toCSV);
                        asciiRecording.RecordingProperty.Instruments = RecordingProperty.Instruments;
                        asciiRecording.RecordingProperty.User = RecordingProperty.User;
                        asciiRecording.RecordingProperty.TestNote = RecordingProperty.TestNote;
                        asciiRecording.BarCodeProperty = BarCodeProperty;
                        asciiRecording.exportStatus = exportStatus;
                        asciiRecording.delExportStatus = delExportStatus;
                        // A failed write is remembered; the loop stops after this signal's cleanup
                        // and the method returns false.
                        if (!asciiRecording.Write(signal)) isError = true;
                        exportFilePaths[ix] = filePath;
                        ix++;
                        if (exportStatus != null)
                        {
                            // Cancellation is checked after the signal's file is written and
                            // before progress is reported, and IsForDisplay is restored before
                            // returning.
                            if (exportStatus.IsCancelRequired)
                            {
                                signal.Properties.IsForDisplay = isForDisplay;
                                return false;
                            }
                            exportStatus.CurrentExportDestFileName = filePath;
                            exportStatus.ExportInformation = $@"ExportRecordingData {ix}-{total}";
                            exportStatus.Percent = (int)((float)ix * 100f / total);
                            delExportStatus(exportStatus);
                        }
                        asciiRecording.Close();
                        signal.Properties.IsForDisplay = isForDisplay;
                        if (isError)
                            break;
                    }
                }
            }
            else
            {
                // Save2OneTxtFileType 2 or more: the whole recording is written through
                // Write(this) into a single file. The same numbering rule applies, and
                // exportStatus is known to be set on this path.
                string filePath = Path.Combine(exportPath, $@"{fileName}.{(toCSV ? "csv" : "txt")}");
                if (exportStatus.curFileIndex > 0)
                {
                    filePath = Path.Combine(exportPath, $@"{fileName}_{exportStatus.curFileIndex}.{(toCSV ? "csv" : "txt")}");
                }
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Close();
                }
                var asciiRecording = new ASCIIRecording(filePath, toCSV);
                asciiRecording.RecordingProperty.Instruments = RecordingProperty.Instruments;
                asciiRecording.RecordingProperty.User = RecordingProperty.User;
                asciiRecording.RecordingProperty.TestNote = RecordingProperty.TestNote;
                asciiRecording.BarCodeProperty = BarCodeProperty;
                asciiRecording.exportStatus = exportStatus;
                asciiRecording.delExportStatus = delExportStatus;
                if (!asciiRecording.Write(this)) isError = true;
                exportFilePaths[ix] = filePath;
                ix++;
                // The whole recording counts as one step, so the single progress report shows 1-1
                // and 100 percent.
                total = 1;
                if (exportStatus != null)
                {
                    if (exportStatus.IsCancelRequired)
                    {
                        return false;
                    }
                    exportStatus.CurrentExportDestFileName = filePath;
                    exportStatus.ExportInformation = $@"ExportRecordingData {ix}-{total}";
                    exportStatus.Percent = (int)((float)ix * 100f / total);
                    delExportStatus(exportStatus);
                }
                asciiRecording.Close();
            }
            return !isError;
        }

        /// <summary>
        /// Predicts UFF output names without writing anything, and creates the folder when toPath
        /// is not an existing directory. The list has one entry per signal: frequency signals get
        /// fileName_signalName, and all other signals share fileName, so entries can repeat.
        /// </summary>
        public List<string> GetRecordingExportNames(string toPath, RecordingType type)
        {
            List<string> fileNames = new List<string>();
            string fileName = Path.GetFileNameWithoutExtension(toPath);
            string directory = String.Empty;
            if (!Directory.Exists(toPath))
            {
                directory = Path.GetDirectoryName(toPath);
                Directory.CreateDirectory(directory);
            }
            else
            {
                directory = toPath;
            }

            string filePath = String.Empty;
            // A target ending in "unv" selects unv/bunv extensions, anything else uff/buff;
            // UFF_ASCII takes the first of each pair and other types the buffered one.
            bool isUnvFile = Path.GetExtension(toPath).EndsWith("unv");
            string uffExtension = isUnvFile ? "unv" : "uff";
            string bufferUFFExtension = isUnvFile ? "bunv" : "buff";
            foreach (var signal in Signals)
            {
                filePath = $@"{directory}\{fileName}.{(type == RecordingType.UFF_ASCII ? uffExtension : bufferUFFExtension)}";
                if (signal.Type == SignalType.Frequency)
                {
                    filePath = $@"{directory}\{fileName}_{signal.Name}.{(type == RecordingType.UFF_ASCII ? uffExtension : bufferUFFExtension)}";
                }
                fileNames.Add(filePath);
            }
            return fileNames;
        }

        public override bool Import(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// An index with no signal gives an empty string rather than an error; otherwise the signal
        /// gives the unit for the requested dimension.
        /// </summary>
        public override string GetSignalUnit(int signalIndex, int dimensionIndex)
        {
            var signal = this[signalIndex];
            if (signal != null)
            {
                return signal.GetUnit(dimensionIndex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the documentation node under the document root with the ODS namespace prefix and
        /// manager, refreshes it from the documentation object and saves the whole document over
        /// RecordingPath. Any failure, including no loaded document, no documentation or no node,
        /// gives false.
        /// </summary>
        public virtual bool UpdateDocumentation()
        {
            var doc = XMLDoc;
            if (doc != null && documentation != null)
            {
                XmlNode root = doc.DocumentElement;
                var documentNode = root.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.documentation, AsamBaseEntity.NsMgr);
                if (documentNode != null)
                {
                    try
                    {
                        this.documentation.UpdateXML(documentNode);
                        doc.Save(property.RecordingPath);
                        return true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each signal that supports annotations loads its own; the recording-level annotations are
        /// then read from the measurement under the "Recording" key. The result is true in every
        /// case.
        /// </summary>
        public override bool LoadAnnotations()
        {
            foreach (var sig in Signals)
            {
                IAnnotatable annSig = sig as IAnnotatable;
                if (annSig != null)
                {
                    annSig.LoadAnnotations();
                }
            }
            ODSSignal.LoadAnnotationFromODSObject(ODSInstance.Measurement, this, "Recording");
            return true;
        }

        public override bool SaveAnnotations()
        {
            AoMeasurement meas = ODSInstance.Measurement;
            //Clear annotation external reference
            List<AsamBaseEntity> source = new List<AsamBaseEntity>();
            source.Add(meas);
            // Removing every reference before re-adding the current Annotations means deleted
            // annotations do not remain in the measurement.
            meas.ExternalReference.Clear();
            foreach (AnnotationItem item in this.Annotations)
            {
                meas.AddExternalReference(item.Description, item.Location);
            }
            // The measurement is passed as the only source entity, so the recording-level
            // annotations are stored on it.
            ODSSignal.InternalSaveAnotations(source, this, false);
            return true;
        }
    }
}
