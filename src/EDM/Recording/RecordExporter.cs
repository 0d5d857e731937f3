/*
 * Turns a recording into an ATFX XML description plus binary data. It works in one of two ways:
 * Write receives raw record bytes as a stream, or ExportNASRecord reads an existing ODS
 * description file and its data file. In streaming mode, Write buffers incoming bytes in a
 * circular buffer and parses the ODS file header, channel table header and info block from the
 * start. It then feeds 5 MiB blocks to the ODSWrap converter, and when the last byte arrives it
 * flushes the tail and builds the XML through GenerateATFXFile or GenerateATFXFileEx, chosen by
 * the major part of AtfxExportVersion. Some records are switched to plain file writing instead,
 * where WriteStream appends to localFileName and rolls over to numbered volumes on non-NTFS
 * drives. Circular records (header version 300) carry an extra parameter block, skip ahead to
 * their data region and reorder bytes around the write cursor through a temporary file.
 */
using System;
using System.Linq;
using Common;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using ASAM.ODS;
using ASAM.ODS.NVH;
using ASAM.ODS.ATFXML;
using ASAM.ODS.BaseModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EDM.RecordingInterface;
using EDM.Utils;

namespace EDM.Recording {
    /// <summary>
    /// isAtfxDownload selects between the two modes of Write. Progress and errors go out through
    /// StatusNotify, which always sends the single status field, and ExportNASRecord also reports
    /// through an optional ExportStatus callback.
    /// </summary>
    public class RecordExporter : IDisposable {
        public delegate void StreamRecordingStatusNotifyEventHandler(object sender, StreamRecordingStatusNotifyEventArgs e);

        /// <summary>
        /// In conversion mode the getter reports all bytes received so far, and the setter moves
        /// writeOffset, which Write compares with totalLength to detect the end. In file mode the
        /// setter does nothing and the getter adds the closed volumes to the current position. For
        /// example, a closed volume of 4,000,000,000 bytes plus 100 bytes in the current one gives
        /// 4,000,000,100. A non-seekable stream reports only the closed volumes.
        /// </summary>
        public long offset {
            get { return isAtfxDownload ? totalReceivedSize : (mDataStream != null && mDataStream.CanSeek ? AllFinishedValumeSize + mDataStream.Position : AllFinishedValumeSize); }
            set { if (isAtfxDownload) writeOffset = value; }
        }

        /// <summary>
        /// In conversion mode this is the expected total byte count, and the stream ends when
        /// writeOffset reaches it. In file mode it reads the open stream's length, so Initialize
        /// must have opened a stream first.
        /// </summary>
        public long length {
            get { return isAtfxDownload ? totalLength : mDataStream.Length; }
            set { if (isAtfxDownload) totalLength = value; }
        }

        /// <summary>
        /// Its major part decides the flag passed to InitConverter and which XML builder runs at
        /// the end of the stream. The value must parse as a System.Version.
        /// </summary>
        public string AtfxExportVersion { get; set; }

        /// <summary>
        /// First comma-separated entry of DeviceSNs; for example "A1,B2" yields "A1". It is null
        /// when DeviceSNs is null.
        /// </summary>
        public string DeviceSN { get { return DeviceSNs?.Split(new char[] { ',' }).FirstOrDefault(); } }

        public string DeviceSNs { get; set; }

        /// <summary>
        /// True unless a circular record's cursor was moved past the data start. While it is false,
        /// Write holds back the bytes before the cursor and the valid tail of the data.
        /// </summary>
        private bool IsStartAtZero { get { return curfileOffset == 0; } }

        /// <summary>
        /// Set by ExportNASRecord when a submatrix with frames has a statistics-style name prefix.
        /// Such records take the streaming branch there instead of the direct XML branch.
        /// </summary>
        public bool IsNASStatsRecord { get; set; }

        protected Stream mDataStream;
        protected StreamRecordingStatus status;
        /// <summary>
        /// Sum of the sizes of the volume files already closed by the rollover in Write; the offset
        /// property adds it to the current stream position.
        /// </summary>
        protected long AllFinishedValumeSize;

        /// <summary>
        /// Together with the next field this gives the is4g threshold in GenerateATFXFile: 500 ×
        /// 1,048,576 = 524,288,000 bytes.
        /// </summary>
        private uint combineSize = 500;
        private uint combineSizeODSBinRecording = 1024 * 1024;

        /// <summary>
        /// Static, so all instances share one lock. It guards the release of odsWrap in the
        /// file-mode switch, at the end of the stream and after an error.
        /// </summary>
        protected static readonly object uninitializeLock = new object();
        /// <summary>
        /// Suffix number of the current volume file. It starts at 0, and each rollover in Write
        /// increments it before building the new .rec name.
        /// </summary>
        private int volumeid;
        /// <summary>
        /// Set by Initialize when opening for writing. Write splits output into volumes only when
        /// it is false.
        /// </summary>
        private bool isNTFS;
        private string localFileName;
        private string dataFileName;
        
        /// <summary>
        /// Position that Initialize(bool) seeks to; ExportNASRecord sets it to 0 before streaming.
        /// </summary>
        private long startOffset;

        /// <summary>
        /// Selects the conversion path of Write and the meaning of offset and length.
        /// ExportNASRecord's streaming branch sets it, and the switch to file mode inside Write
        /// clears it.
        /// </summary>
        private bool isAtfxDownload;
        /// <summary>
        /// These two flags track the parsing stages at the start of the stream; Write converts no
        /// data until both are true.
        /// </summary>
        private bool isHeaderReady;
        private bool isInfoReady;

        /// <summary>
        /// isCircularParamReady becomes true once the circular parameter block is read.
        /// isCircularRecord is taken from header version 300.
        /// </summary>
        private bool isCircularParamReady;
        private bool isCircularRecord;

        /// <summary>
        /// Reused block handed to the converter. It is allocated on first use and replaced by an
        /// exact-size array for the final tail.
        /// </summary>
        private byte[] recBuffer;
        private bool hasError = false;
        private string errorString = string.Empty;
        /// <summary>
        /// Holds received bytes until a whole block can be converted. It is created with
        /// BUFFER_SIZE * 2 capacity in ExportNASRecord and released when the stream ends.
        /// </summary>
        private CircularBuffer<byte> cbConvertBuffer;
        /// <summary>
        /// writeOffset counts received bytes for the end-of-stream test and can be moved through
        /// the offset setter. totalReceivedSize only grows and is what offset reports. totalLength
        /// is the expected byte count.
        /// </summary>
        private long writeOffset;
        private long totalReceivedSize;
        private long totalLength;
        /// <summary>
        /// Size of the ODS info block, computed once the header is parsed; 0 means it is not yet
        /// known.
        /// </summary>
        private int odsInfoSize = 0;
        /// <summary>
        /// Receives every buffered byte when Write switches to file mode, so they can be written to
        /// disk in one call.
        /// </summary>
        private byte[] writeBuffer = null;

        /// <summary>
        /// Converter used for decoding and writing. The methods here call SetODSBuffer with the
        /// bytes they need before the Read calls that follow it.
        /// </summary>
        private EDMWrap.ODSWrap odsWrap;
        private Common.CircularFileParamHeader circularFileParamHeader;
        private Common.ODSFileHeader odsHeader;
        private Common.ChannelTableHeader chnHeader;
        /// <summary>
        /// BUFFER_SIZE is 5 × 1024 × 1024 = 5,242,880 bytes, the block size fed to the converter.
        /// SizeOfODSAndChnHeader is how many bytes Write waits for before parsing the headers.
        /// CircularParamSize is the marshalled size of the circular parameter block.
        /// </summary>
        private static readonly int BUFFER_SIZE = 5 * 1024 * 1024;
        private static readonly int SizeOfODSAndChnHeader = new Common.ODSFileHeader().Size + new Common.ChannelTableHeader().Size;
        private static readonly int CircularParamSize = Marshal.SizeOf(typeof(Common.CircularFileParamHeader));

        /// <summary>
        /// Per-instance temporary file under the system temp directory, named by a new GUID without
        /// hyphens. It stores a circular record's bytes from before the cursor.
        /// </summary>
        private string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// curfileOffset is the cursor relative to the data region, rounded up to a whole frame.
        /// circularDataOffset is the absolute stream position where that region starts, and
        /// abortOffset counts bytes consumed before it. saveTempBufferSize counts bytes stored for
        /// replay and is counted back down while they are replayed.
        /// </summary>
        private ulong curfileOffset = 0;
        private ulong circularFiletotalSize = 0;
        private ulong circularDataOffset = 0;
        private ulong abortOffset = 0;
        private bool circularDataBegin = false;
        private ulong saveTempBufferSize = 0;

        /// <summary>
        /// bw writes and br reads the temp file. boundaryBuffer keeps the valid end of a circular
        /// record's data so that it is converted ahead of the saved bytes.
        /// </summary>
        private BinaryWriter bw;
        private BinaryReader br;
        private byte[] boundaryBuffer;

        /// <summary>
        /// Only stores the file name and default settings; no stream is opened until Initialize or
        /// ExportNASRecord.
        /// </summary>
        public RecordExporter(string filename) {
            this.localFileName = filename;
            status = new StreamRecordingStatus();
            AtfxExportVersion = "1.2.0.2";
        }

        public bool Initialize(bool forRead) { return Initialize(startOffset, forRead); }

        /// <summary>
        /// In conversion mode nothing is opened and the method returns true. Otherwise it opens
        /// localFileName, either for reading with shared read access or for writing with
        /// FileMode.OpenOrCreate, which keeps existing bytes rather than truncating, then seeks to
        /// offset. Any exception is logged and gives false.
        /// </summary>
        public bool Initialize(long offset, bool forRead) {
            try {
                if (!isAtfxDownload) {
                    if (forRead) mDataStream = new FileStream(localFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    else {
                        mDataStream = new FileStream(localFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                        // The drive format decides whether Write must split output at the 32-bit
                        // size limit. If the drive is not ready, isNTFS keeps its previous value.
                        DriveInfo info = new DriveInfo(this.localFileName);
                        if (info.IsReady) isNTFS = info.DriveFormat == "NTFS";
                    }
                    if (mDataStream == null) return false;
                    mDataStream.Seek(offset, SeekOrigin.Begin);
                }
                return true;
            } catch (Exception ex) {
                Utility.Log(ex);

                return false;
            }
        }

        public event StreamRecordingStatusNotifyEventHandler StatusNotify;
        
        /// <summary>
        /// Wraps the status object in new event arguments and raises the event; nothing happens
        /// when no handler is attached.
        /// </summary>
        private void OnStatusNotify() {
            if (StatusNotify != null) {
                StreamRecordingStatusNotifyEventArgs e = new StreamRecordingStatusNotifyEventArgs(status);
                StatusNotify(this, e);
            }
        }

        /// <summary>
        /// Exports an existing ODS description file. It reads the header, channel table header and
        /// info block from odsDespFile, then the local infos that follow, and takes one of two
        /// branches. With local infos, a header version other than 200 and no statistics submatrix,
        /// it builds version 2 XML directly over the existing data file. Otherwise it resets the
        /// streaming state and feeds the data file through Write, which converts it and writes the
        /// XML when the last byte arrives. Short reads, an unusable info size, a failed submatrix
        /// read or cancellation return false.
        /// </summary>
        public bool ExportNASRecord(string odsDespFile, string savePath = null, Action<ExportStatus> delStatusExport = null, ExportStatus statusExport = null) {
            using (FileStream nasFileStream = new FileStream(odsDespFile, FileMode.Open, FileAccess.Read)) {
                string datFilePath = string.Empty;
                // Without savePath, both outputs sit next to odsDespFile with the ATFX and
                // ATFX-data extensions. With savePath, the data file goes next to savePath and
                // shares its base name.
                if (string.IsNullOrEmpty(savePath)) {
                    this.localFileName = Path.Combine(Path.GetDirectoryName(odsDespFile), Path.GetFileNameWithoutExtension(odsDespFile) + Common.CommonConstant.atfxFileExt);
                    datFilePath = Path.Combine(Path.GetDirectoryName(odsDespFile), Path.GetFileNameWithoutExtension(odsDespFile) + Common.CommonConstant.atfxFileDataExt);
                } else {
                    this.localFileName = savePath;
                    datFilePath = Path.Combine(Path.GetDirectoryName(localFileName), Path.GetFileNameWithoutExtension(localFileName) + Common.CommonConstant.atfxFileDataExt);
                }
                byte[] headerInfoBuffer = null;
                // The first read takes only the fixed headers, because the info block size can
                // only be computed from them.
                headerInfoBuffer = new byte[odsHeader.Size + chnHeader.Size];
                if (nasFileStream.Read(headerInfoBuffer, 0, headerInfoBuffer.Length) == headerInfoBuffer.Length) {
                    odsWrap = new EDMWrap.ODSWrap();
                    odsWrap.SetODSBuffer(headerInfoBuffer, headerInfoBuffer.Length);
                    odsWrap.ReadInfoHeader(ref odsHeader);
                    odsWrap.ReadInfoChannelTableHeader(ref chnHeader);
                } else {
                    Trace.WriteLine("ExportNASRecord: failed to read header buffer");
                    updateExportStatus("Failed to read header buffer", ref statusExport, ref delStatusExport);
                    return false;
                }
                int odsInfoSize = odsWrap.CalcODSInfoSize(ref odsHeader, ref chnHeader);
                if (odsInfoSize <= 0) {
                    Trace.WriteLine("ExportNASRecord: failed to calculate ods info size");
                    updateExportStatus("Failed to calculate ods info size", ref statusExport, ref delStatusExport);
                    return false;
                }
                // Reads again from the start, so the buffer given to odsWrap holds the complete
                // info block with the headers included.
                nasFileStream.Seek(0, SeekOrigin.Begin);
                headerInfoBuffer = null;
                headerInfoBuffer = new byte[odsInfoSize];
                if (nasFileStream.Read(headerInfoBuffer, 0, headerInfoBuffer.Length) == headerInfoBuffer.Length) {
                    odsWrap.SetODSBuffer(headerInfoBuffer, headerInfoBuffer.Length);
                } else {
                    Trace.WriteLine("ExportNASRecord: failed to read ods buffer");
                    updateExportStatus("Failed to read ods buffer", ref statusExport, ref delStatusExport);
                    return false;
                }
                // Each array slot gets a new struct before the array is passed by reference to the
                // read.
                AoSubmatrixDSP[] submatrices = new AoSubmatrixDSP[odsHeader.nSubMatrix_TotalNum];
                for (int i = 0; i < submatrices.Length; i++) {
                    submatrices[i] = new AoSubmatrixDSP();
                }
                if (odsWrap.ReadInfoSubMatrices(ref submatrices)) {
                    foreach (AoSubmatrixDSP submatrixDSP in submatrices) {
                        AoSubmatrix submatrix = new NVHSubmatrix();
                        submatrix.ImportFormDSPStruct(submatrixDSP);
                        submatrix.Name = Utility.ASCIIStringToString(submatrix.Name);
                        string smlowername = submatrix.Name.ToLower();
                        // Any submatrix with frames whose lowercased name starts with one of these
                        // prefixes marks the record as statistics. The first match stops the scan
                        // and raises StatusNotify.
                        if (submatrix.FrameCount > 0 && (smlowername.StartsWith("rms(") || smlowername.StartsWith("peak(")
                            || smlowername.StartsWith("pkpk(") || smlowername.StartsWith("avg(") || smlowername.StartsWith("stdev(")
                            || smlowername.StartsWith("ppv("))){
                            IsNASStatsRecord = true;
                            this.status.IsNASStatsRecord = true;
                            OnStatusNotify();
                            break;
                        }
                    }
                } else {
                    Trace.WriteLine("ExportNASRecord: failed to read ods elements");
                    updateExportStatus("Failed to read ods elements", ref statusExport, ref delStatusExport);
                    return false;
                }
                //以上读出了数据文件的头和submatrix信息
                headerInfoBuffer = null;
                // Whatever follows the info block in the description file is read as local infos,
                // one entry per 228 bytes; for example, 684 trailing bytes give 3 entries. An
                // empty remainder leaves oldLocalInfos null, which leads to the streaming branch
                // below.
                headerInfoBuffer = new byte[nasFileStream.Length - nasFileStream.Position];
                LocalInfo[] oldLocalInfos = null;
                if (headerInfoBuffer.Length != 0) {
                    int localColumnCount = headerInfoBuffer.Length / 228;
                    oldLocalInfos = new LocalInfo[localColumnCount];
                    if (nasFileStream.Read(headerInfoBuffer, 0, headerInfoBuffer.Length) == headerInfoBuffer.Length) {
                        odsWrap.GetLocalInfoesEx(headerInfoBuffer, localColumnCount, ref oldLocalInfos);
                    }
                }
                // The info size is passed so that SortedLocalInfos can skip to the first frame of
                // the data file.
                LocalInfo[] localInfos = SortedLocalInfos(datFilePath, infoSize: odsInfoSize, localInfos: oldLocalInfos);
                // The direct branch passes odsInfoSize as initOffset because the data file begins
                // with the info block, as the seek in SortedLocalInfos also assumes.
                if (localInfos != null && odsHeader.nVersion != 200 && !IsNASStatsRecord) {
                    this.AtfxExportVersion = "2.0.0.0";
                    return GenerateATFXFileEx(needCombine: false, localInfoes: localInfos, is4g: false, initOffset: odsInfoSize);
                } else {
                    // From here the instance is rebuilt for streaming: a new converter, output
                    // named after the data file with the ATFX extension, conversion mode on, and
                    // fresh headers so that Write parses them again from the stream.
                    odsWrap?.Dispose();
                    odsWrap = null;
                    
                    odsWrap = new EDMWrap.ODSWrap();
                    this.localFileName = Path.ChangeExtension(datFilePath, CommonConstant.atfxFileExt);

                    startOffset = 0;
                    isNTFS = true;
                    volumeid = 0;
                    AllFinishedValumeSize = 0;

                    // isAtfxDownload must be set before offset is assigned, because the offset
                    // setter only moves writeOffset in conversion mode.
                    isAtfxDownload = true;
                    dataFileName = Path.ChangeExtension(localFileName, CommonConstant.atfxFileDataExt);
                    offset = 0;
                    totalReceivedSize = 0;

                    odsHeader = new ODSFileHeader();
                    chnHeader = new ChannelTableHeader();
                    isHeaderReady = isInfoReady = false;
                    // The whole data file length becomes the end marker, and Write builds the XML
                    // when writeOffset reaches it.
                    totalLength = new FileInfo(datFilePath).Length;
                    Debug.Assert(totalLength > 0);
                    // Capacity is twice the block size. Once conversion runs, the drain loop in
                    // Write leaves less than one block behind, so a 4 MiB chunk from the loop
                    // below fits on top of it.
                    cbConvertBuffer = new CircularBuffer<byte>(BUFFER_SIZE * 2, true);
                    AtfxExportVersion = "1.2.0.2";
                    status = new StreamRecordingStatus();

                    // Any file already at the .rec path is deleted, then the data file is moved
                    // there. The stream is read from the new name, which frees the old data path.
                    string recFilePath = Path.ChangeExtension(datFilePath, CommonConstant.recFileExt);
                    Utility.DeleteFileEx(recFilePath);
                    System.IO.File.Move(datFilePath, recFilePath);

                    updateExportStatus("Exporting " + Path.GetFileName(this.localFileName), ref statusExport, ref delStatusExport);

                    using (FileStream tmpFileStream = new FileStream(recFilePath, FileMode.Open, FileAccess.Read)) {
                        byte[] buffer = new byte[1024 * 1024 * 4];
                        int writesize;
                        // Progress starts from the caller's current percent and grows by each
                        // chunk's share of MaxPercentOfStage. For example, with a 400 MiB file and
                        // MaxPercentOfStage 50, each 4 MiB chunk adds 0.5, so the callback first
                        // fires after the third chunk at 1.5 above the start. Cancellation is
                        // checked only when both a callback and a status are given, and it returns
                        // false with the stream partly fed.
                        float preCount = statusExport != null ? statusExport.Percent : 0;
                        float exportCount = preCount;
                        while (true) {
                            int readsize = tmpFileStream.Read(buffer, 0, buffer.Length);
                            if (readsize > 0) {
                                writesize = this.Write(buffer, readsize);
                                if (delStatusExport != null && statusExport != null) {
                                    if (statusExport.IsCancelRequired) return false;
                                    exportCount += writesize * statusExport.MaxPercentOfStage * 1.0f / this.totalLength;
                                    if (exportCount - preCount > 1) {
                                        preCount = exportCount;
                                        statusExport.Percent = (int)exportCount;
                                        delStatusExport(statusExport);
                                    }
                                }
                                Debug.Assert(writesize == readsize, string.Format("ExportNASRecord: wirte size {0} != read size {1}", writesize, readsize));
                            } else break;
                        }
                    }
                    // A final callback reports the last state even when the percent has not moved
                    // by more than one since the previous report.
                    if (delStatusExport != null && statusExport != null) {
                        delStatusExport(statusExport);
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Reorders local infos to match the order in which their frames appear in the data file.
        /// For each entry it reads one frame with its two column headers after the info block,
        /// decodes the Y column, and appends the first entry whose LocalY measurement quantity and
        /// submatrix match. The read size comes from the entry at the same position in the input
        /// order. If any read is short or finds no match, the counts differ and the input order is
        /// returned unchanged; null input returns null.
        /// </summary>
        private LocalInfo[] SortedLocalInfos(string dataFilePath, int infoSize, LocalInfo[] localInfos) {
            if (localInfos == null) return null;
            int columnHeaderSize = new AoLocalColumnDSP().Size;
            List<LocalInfo> sortedLocalInfos = new List<LocalInfo>();
            using (FileStream dataFileStream = new FileStream(dataFilePath, FileMode.Open, FileAccess.Read)) {
                dataFileStream.Seek(infoSize, SeekOrigin.Begin);
                byte[] buffer;
                foreach (var chnInfo in localInfos) {
                    buffer = new byte[columnHeaderSize * 2 + chnInfo.FrameSize * 4];
                    if (dataFileStream.Read(buffer, 0, buffer.Length) == buffer.Length) {
                        AoLocalColumnDSP localX = new AoLocalColumnDSP();
                        AoLocalColumnDSP localY = new AoLocalColumnDSP();
                        odsWrap.ReadFrame(buffer, buffer.Length, ref localX, ref localY);
                        foreach (var oldChnInfo in localInfos) {
                            LocalInfo tmpChnInfo = oldChnInfo;
                            if (tmpChnInfo.LocalY.measurement_quantity == localY.measurement_quantity && tmpChnInfo.LocalY.submatrix == localY.submatrix) {
                                sortedLocalInfos.Add(tmpChnInfo);
                                break;
                            }
                        }
                    }
                }
            }
            if (sortedLocalInfos.Count != localInfos.Length) {
                sortedLocalInfos.Clear();
                sortedLocalInfos.AddRange(localInfos);
            }
            return sortedLocalInfos.ToArray();
        } 

        /// <summary>
        /// Builds the version 1 XML. When needCombine is set it first merges the submatrices in the
        /// converter, one CombineSnip call per submatrix with a status event after each, and
        /// returns false at the first failure. It then reads every ODS element group from the info
        /// block into an NVH model and groups the independent X columns. Next it attaches one Y
        /// column per data channel with its external data location, removes unused quantities,
        /// parameter sets and dimensions, and writes the XML to localFileName.
        /// </summary>
        private bool GenerateATFXFile(bool needCombine = true, LocalInfo[] localInfoes = null) {
            // Above 524,288,000 bytes the data is described as one file per submatrix. For
            // example, a 600,000,000-byte record is split and a 100,000,000-byte one is not.
            bool is4g = (totalLength > combineSizeODSBinRecording * combineSize);
            status.IsCombining = true;
            status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_StartCombineData");
            status.TotalCombineStep = odsHeader.nSubMatrix_TotalNum;
            status.CurrentCombineStep = 0;
            OnStatusNotify();
            if (needCombine) {
                if (odsWrap.BeginCombine(is4g)) {
                    for (int i = 0; i < odsHeader.nSubMatrix_TotalNum; i++) {
                        if (!odsWrap.CombineSnip(i)) {
                            status.IsCombining = true;
                            status.IsError = true;
                            status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_CombineErrorAt") + i.ToString();
                            OnStatusNotify();
                            return false;
                        }
                        status.CurrentCombineStep++;
                        status.Message = RecordingManager.Manager.FormatWithResourceString("StreamRecording_Combining01", status.CurrentCombineStep, status.TotalCombineStep);
                        OnStatusNotify();
                    }
                    odsWrap.EndCombine();
                    status.IsCombining = false;
                    status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_CombineCompleted");
                    OnStatusNotify();
                } else {
                    status.IsError = true;
                    status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_FailedToStartCombine");
                    OnStatusNotify();
                    return false;
                }
            }
            // localFileName must already hold the XML path, because the external data file names
            // are derived from its directory and base name.
            string xmlFileName = this.localFileName;
            var atfx = new ODSNVHATFXMLRecording();
            atfx.Documentation.ExporterVersion = AtfxExportVersion;
            atfx.Documentation.EDMVersion = Utility.AppVersion.ToString();
            if (Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode)) {
                atfx.RecordingProperty.Instruments = RecordingManager.Manager.GetResourceString("Spider");
                if (!string.IsNullOrWhiteSpace(odsHeader.TestNote)) {
                    atfx.Documentation.UserAnnotation = Utility.ASCIIStringToString(odsHeader.TestNote);
                }
            }
            var ods = new NVHODSInstance();
            atfx.ODSInstance = ods;
            ods.Measurement.MeasurementBegin = (DateTime)odsHeader.tmCreateTime._SystemTime;
            ods.ODSHeader = odsHeader;
            var env = atfx.Environment as NVHEnvironment;
            var test = env.DefaultMeasurement.Test as NVHTest;
            // For these bar-code layouts, Name holds four 32-character slices, and Description
            // holds a 64-character slice followed by two 32-character ones. Each slice goes to the
            // test property chosen below, and the operator slice becomes a user with a
            // resource-string password. Other layouts use the header owner as the user and copy
            // the test note.
            if (odsHeader.nReserved1 == Common.CommonConstant.SingleFrameBarCodeData || odsHeader.nReserved1 == Common.CommonConstant.MultipleFramesBarCodeData || odsHeader.nReserved1 == Common.CommonConstant.MDAFrameBarCodeData) {
                string partNumber = Utility.SubStringEx(odsHeader.Name, 0, 32);
                string serialNumber = Utility.SubStringEx(odsHeader.Name, 32, 32);
                string userNumber = Utility.SubStringEx(odsHeader.Name, 64, 32);
                string testName = Utility.SubStringEx(odsHeader.Name, 96, 32);
                string operatorName = Utility.SubStringEx(odsHeader.Description, 0, 64);
                string instruments = Utility.SubStringEx(odsHeader.Description, 64, 32);
                string instrumentUsed = Utility.SubStringEx(odsHeader.Description, 96, 32);

                test = env.DefaultMeasurement.Test as NVHTest;
                test.Name = Utility.ASCIIStringToString(instruments);
                test.PartNum = serialNumber;
                test.SerialNum = userNumber;
                test.InstrumentUsed = Utility.ASCIIStringToString(instrumentUsed);
                test.UserNum = testName;
                test.Operator = operatorName;
                test.FileName = partNumber;

                var user = new NVHUser();
                user.Name = operatorName;
                user.Password = RecordingManager.Manager.GetResourceString("ODSRecordingReader_Password");
                atfx.AddUser(user);
            } else {
                var user = new NVHUser();
                user.Name = odsHeader.Owner;
                user.Password = "(N/A)";
                ods.AddUser(user);

                env.TestNote = Utility.ASCIIStringToString(ods.ODSHeader.TestNote);
            }
            // When the header gave no instrument, a resource string chosen by software mode is
            // used; any other mode leaves it empty.
            if (string.IsNullOrEmpty(test.InstrumentUsed)) {
                if (Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode)) {
                    test.InstrumentUsed = RecordingManager.Manager.GetResourceString("Spider");
                }
                else if (Common.SoftwareModeExtension.IsCoCo(RecordingManager.Manager.SoftwareMode)) {
                    test.InstrumentUsed = RecordingManager.Manager.GetResourceString("ConnectionWizardForm_Coco");
                }
            }
            // Versions below 10 use the plain channel table, and all later versions use the Spider
            // table.
            if (odsHeader.nVersion < 10) {
                ChannelTable chnTable = new ChannelTable(chnHeader.nTotalChannelNum);
                odsWrap.ReadInfoChannelTable(chnTable);
                ods.AddChannelTable(chnTable);
            } else {
                SpiderChannelTable chnTable = new SpiderChannelTable(chnHeader.nTotalChannelNum);
                odsWrap.ReadInfoSpiderChannelTable(chnTable);
                ods.AddChannelTable(chnTable);
                // For versions 117 and 300 the data file's last write time is also set to the
                // creation time. A failure there is only logged and does not stop the export.
                if (odsHeader.nVersion == 117 || odsHeader.nVersion == 300) {
                    atfx.Documentation.FileGUID = odsHeader.guid.Guid.ToString();
                    atfx.Documentation.LastDataWriteTimeUTC = odsHeader.tmCreateTime._UTCTime;

                    string dataPath = Path.ChangeExtension(xmlFileName, CommonConstant.atfxFileDataExt);
                    if (File.Exists(dataPath)) {
                        try {
                            var fileinfo = new FileInfo(dataPath) { LastWriteTimeUtc = odsHeader.tmCreateTime._UTCTime };
                        } catch (Exception e) {
                            Utility.Log(e);
                        }
                    }
                } else {
                    atfx.Documentation.FileGUID = odsHeader.guid.Guid.ToString();
                }
            }
            if (!string.IsNullOrEmpty(DeviceSNs)) {
                (atfx.ODSInstance.Measurement as NVHMeasurement).Device.DeviceSNs = DeviceSNs;
            }
            // Each element group is sized by its count in the header. A failed read of any group
            // returns false before anything is written.
            AoPhysicalDimensionDSP[] physDimsDSPs = new AoPhysicalDimensionDSP[odsHeader.nPhys_dimention_TotalNum];
            for (int i = 0; i < physDimsDSPs.Length; i++) {
                physDimsDSPs[i] = new AoPhysicalDimensionDSP();
            }
            if (odsWrap.ReadInfoPhysicalDimensions(ref physDimsDSPs)) {
                foreach (AoPhysicalDimensionDSP physDimsDSP in physDimsDSPs) {
                    AoPhysicalDimension physDims = new NVHPhysicalDimension();
                    physDims.ImportFormDSPStruct(physDimsDSP);
                    ods.AddPhysicalDimension(physDims);
                }
            } else return false;
            AoUnitDSP[] unitDSPs = new AoUnitDSP[odsHeader.nAoUnit_TotalNum];
            for (int i = 0; i < unitDSPs.Length; i++) {
                unitDSPs[i] = new AoUnitDSP();
            }
            if (odsWrap.ReadInfoUnits(ref unitDSPs)) {
                foreach (AoUnitDSP unitDSP in unitDSPs) {
                    AoUnit unit = new NVHUnit();
                    unit.ImportFormDSPStruct(unitDSP);
                    ods.AddUnit(unit);
                }
            } else return false;
            AoQuantityDSP[] quantityDSPs = new AoQuantityDSP[odsHeader.nAoQuantity_TotalNum];
            for (int i = 0; i < quantityDSPs.Length; i++) {
                quantityDSPs[i] = new AoQuantityDSP();
            }
            if (odsWrap.ReadInfoQuantities(ref quantityDSPs)) {
                foreach (AoQuantityDSP quantityDSP in quantityDSPs) {
                    AoQuantity quantity = new NVHQuantity();
                    quantity.ImportFormDSPStruct(quantityDSP);
                    ods.AddQuantity(quantity);
                }
            } else return false;
            AoMesurementQuantityDSP[] meaQuanDSPs = new AoMesurementQuantityDSP[odsHeader.nAoMesQuantity_TotalNum];
            for (int i = 0; i < meaQuanDSPs.Length; i++) {
                meaQuanDSPs[i] = new AoMesurementQuantityDSP();
            }
            // Every measurement quantity starts as DCOMPLEX and gets its own parameter set linked
            // back to it. The data loop below replaces the type with each channel's raw type.
            if (odsWrap.ReadInfoMeasurementQuantities(ref meaQuanDSPs)) {
                foreach (AoMesurementQuantityDSP meaQuanDSP in meaQuanDSPs) {
                    AoMeasurementQuantity meaq = new NVHMeasurementQuantity();
                    meaq.ImportFormDSPStruct(meaQuanDSP);
                    meaq.DataType = Common._DataType.eT_DCOMPLEX;
                    meaq.Name = Utility.ASCIIStringToString(meaq.Name);
                    ods.AddMeasurementQuantity(meaq);
                    AoParameterSet paramSet = new NVHParameterSet();
                    paramSet.ImportFormDSPStruct(meaQuanDSP.paramset);
                    ods.AddParameterSet(paramSet);
                    (paramSet as NVHParameterSet).MeaQuantity = meaq;
                }
            } else return false;
            AoSubmatrixDSP[] submatrices = new AoSubmatrixDSP[odsHeader.nSubMatrix_TotalNum];
            for (int i = 0; i < submatrices.Length; i++) {
                submatrices[i] = new AoSubmatrixDSP();
            }
            if (odsWrap.ReadInfoSubMatrices(ref submatrices)) {
                foreach (AoSubmatrixDSP submatrixDSP in submatrices) {
                    AoSubmatrix submatrix = new NVHSubmatrix();
                    submatrix.ImportFormDSPStruct(submatrixDSP);
                    submatrix.Name = Utility.ASCIIStringToString(submatrix.Name);
                    ods.AddSubmatrix(submatrix);
                }
            } else return false;

            // When no local infos are passed, they come from the converter together with their
            // count.
            int dataFileCount = 0;
            if (localInfoes == null) {
                dataFileCount = odsWrap.GetDataFileCount();
                localInfoes = new LocalInfo[dataFileCount];
                foreach (var l in localInfoes) {
                    l.Initialize();
                }
                odsWrap.GetLocalInfoes(ref localInfoes);
            } else {
                dataFileCount = localInfoes.Length;
            }
            // With is4g, each submatrix that has frames gets its own external file named
            // base.index.dat, such as rec.3.dat for submatrix 3 of rec.atfx. Otherwise a single
            // base.dat serves all channels.
            if (is4g) {
                foreach (var localInfo in localInfoes) {
                    if (localInfo.FrameCount == 0) continue;
                    var sm = ods.Submatrices[localInfo.SubmatrixIndex];
                    ExternalFileComponent ec = new ExternalFileComponent();
                    ec.Identifier = "External__" + Path.GetFileNameWithoutExtension(xmlFileName) + "_" + localInfo.SubmatrixIndex;
                    ec.FileName = Path.Combine(Path.GetDirectoryName(xmlFileName), string.Format("{0}.{1}.{2}", Path.GetFileNameWithoutExtension(xmlFileName), localInfo.SubmatrixIndex, "dat"));
                    atfx.AddExternalComponent(ec);
                }
            } else {
                var ec = new ExternalFileComponent();
                ec.Identifier = "External__" + Path.GetFileNameWithoutExtension(xmlFileName);
                ec.FileName = Path.Combine(Path.GetDirectoryName(xmlFileName), string.Format("{0}.{1}", Path.GetFileNameWithoutExtension(xmlFileName), "dat"));
                atfx.AddExternalComponent(ec);
            }
            int submatrixCount = ods.Submatrices.Count;
            int localColumnIndex = 0;
            // Submatrices whose row count, frame count, X measurement quantity and generation
            // parameters agree share one output submatrix. The key string is reduced to its int
            // hash, and the first X column seen for a hash becomes the shared independent column.
            const string SPECTRUM_LOCAL_COLUMNS_CHECK_FORMAT = "{0},{1},{2},{3}";
            AoLocalColumnDSP[] localColumnDSP = new AoLocalColumnDSP[submatrixCount];
            AoLocalColumn[] localColumns = new AoLocalColumn[submatrixCount];
            Dictionary<int, AoLocalColumn> checkLocalColumnsDic = new Dictionary<int, AoLocalColumn>();
            Dictionary<int, List<AoSubmatrix>> canUseSubmatricesMap = new Dictionary<int, List<AoSubmatrix>>();
            // Reads one independent column per submatrix. Its generation parameters are replaced
            // by those of the first local info that points at the same submatrix.
            odsWrap.ReadInfoIndependentLocalColumns(ref localColumnDSP);
            foreach (AoLocalColumnDSP localColumnDSPStruct in localColumnDSP) {
                AoLocalColumn localColumn = new NVHLocalColumn();
                AoSubmatrix submatrix = ods.Submatrices[localColumnIndex];
                localColumn.ImportFormDSPStruct(localColumnDSPStruct);
                localColumn.SubmatrixIndex = localColumnIndex;
                (localColumn as NVHLocalColumn).AxisType = NVHAxisType.X_Axis;
                foreach (LocalInfo li in localInfoes) {
                    LocalInfo chnInfo = li;
                    if (chnInfo.SubmatrixIndex == localColumnIndex) {
                        localColumn.GenerationParameters = new double[] {
                            chnInfo.LocalX.gp1, chnInfo.LocalX.gp2, chnInfo.LocalX.gp3, chnInfo.LocalX.gp4, chnInfo.LocalX.gp5, chnInfo.LocalX.gp6, chnInfo.LocalX.gp7, chnInfo.LocalX.gp8,
                        };
                        break;
                    }
                }
                localColumns[localColumnIndex] = localColumn;

                var localColumnCheckString = string.Format(SPECTRUM_LOCAL_COLUMNS_CHECK_FORMAT, submatrix.NumberOfRows, submatrix.FrameCount,
                     localColumnDSPStruct.measurement_quantity, (localColumn as NVHLocalColumn).GetGenerateParametersHashCode());

                localColumnIndex++;
                if (!checkLocalColumnsDic.ContainsKey(localColumnCheckString.GetHashCode())) {
                    localColumn.MeasurementQuantity = atfx.Measurement.MeasurementQuantities[localColumn.MeasurementQuantityIndex];
                    checkLocalColumnsDic.Add(localColumnCheckString.GetHashCode(), localColumn);
                }
                // For each hash this lists every source submatrix that produced the key; the data
                // loop skips a channel whose submatrix is not in its list.
                Utility.AddObjectToDicList(canUseSubmatricesMap, localColumnCheckString.GetHashCode(), submatrix, true);
            }

            // One new submatrix per distinct key, holding only its shared X column at this point.
            Dictionary<int, AoSubmatrix> preGenerateSubmatrix = new Dictionary<int, AoSubmatrix>();
            foreach (var hascode in checkLocalColumnsDic.Keys) {
                NVHSubmatrix newSubmatrix = new NVHSubmatrix();
                newSubmatrix.Measurement = atfx.Measurement;
                newSubmatrix.AddLocalColumns(checkLocalColumnsDic[hascode]);
                preGenerateSubmatrix.Add(hascode, newSubmatrix);
            }
            localColumnIndex = 0;
            long externalProcessing = 0;
            NVHTypeList nvhTypeList = new NVHTypeList();
            // Each channel with frames adds a Y column to the shared submatrix of its key. Frame
            // count and row count are overwritten per channel, so the last channel in a group
            // decides them. Rows are FrameSize × FrameCount, for example 1024 × 10 = 10,240.
            foreach (LocalInfo li in localInfoes) {
                LocalInfo chnInfo = li;
                if (chnInfo.FrameCount <= 0) continue;
                localColumnIndex = chnInfo.SubmatrixIndex;
                AoSubmatrix submatrix = ods.Submatrices[chnInfo.SubmatrixIndex];
                var localColumnCheckString = string.Format(SPECTRUM_LOCAL_COLUMNS_CHECK_FORMAT, submatrix.NumberOfRows, submatrix.FrameCount,
                    localColumns[localColumnIndex].MeasurementQuantityIndex, (localColumns[localColumnIndex] as NVHLocalColumn).GetGenerateParametersHashCode());
                List<AoSubmatrix> canReadSubmatrices = canUseSubmatricesMap[localColumnCheckString.GetHashCode()];
                if (!canReadSubmatrices.Contains(submatrix)) continue;

                AoSubmatrix oldSubmatrix = preGenerateSubmatrix[localColumnCheckString.GetHashCode()];
                AoLocalColumn independentLocalColumn = oldSubmatrix.LocalColumns[0];
                Debug.Assert(independentLocalColumn.Independent == 1);
                AoLocalColumn dependentLocalColumn = new NVHLocalColumn();
                dependentLocalColumn.Name = "Data_of_" + submatrix.Name;
                (dependentLocalColumn as NVHLocalColumn).AxisType = NVHAxisType.Y_Axis;
                oldSubmatrix.AddLocalColumns(dependentLocalColumn);
                oldSubmatrix.FrameCount = chnInfo.FrameCount;
                oldSubmatrix.NumberOfRows = chnInfo.FrameSize * chnInfo.FrameCount;
                dependentLocalColumn.MeasurementQuantity = ods.MeasQuantities[chnInfo.LocalY.measurement_quantity];
                independentLocalColumn.MeasurementQuantity = ods.MeasQuantities[chnInfo.LocalX.measurement_quantity];
                dependentLocalColumn.GenerationParameters = chnInfo.LocalY.GenerationParameters;
                independentLocalColumn.GenerationParameters = chnInfo.LocalX.GenerationParameters;
                AoMeasurementQuantity meaq = dependentLocalColumn.MeasurementQuantity;
                if (meaq.DataType != chnInfo.LocalY.raw_datatype) {
                    meaq.DataType = chnInfo.LocalY.raw_datatype;
                }
                // In this layout each channel's floats sit in one contiguous run. Length is the
                // byte size divided by 4 and StartOffset accumulates, so two channels of 8000
                // bytes start at 0 and 8000 with 2000 values each. With is4g, each file starts at
                // 0.
                AoExternalComponent externalComponent = null;
                externalComponent = new AoExternalComponent();
                externalComponent.FilenameURL = is4g ? string.Format("External__{0}_{1}", Path.GetFileNameWithoutExtension(xmlFileName), chnInfo.SubmatrixIndex) : string.Format("External__{0}", Path.GetFileNameWithoutExtension(xmlFileName));
                externalComponent.Length = chnInfo.DataComponentFileSize / 4;
                externalComponent.ValueType = TypeSpec.T_Float;
                externalComponent.BlockSize = 4;
                externalComponent.StartOffset = is4g ? 0 : externalProcessing;
                externalComponent.ValuePerBlock = 1;
                externalComponent.Description = string.Format("Data of {0}", submatrix.Name);
                externalProcessing += chnInfo.DataComponentFileSize;
                dependentLocalColumn.ExternalComponent = externalComponent;
                // The quantity's nvh_type parameter picks the MIME type. Both calls in this class
                // pass octave type 0 and not-3D.
                _NVHType nvhType = nvhTypeList.Find(meaq.ParameterSet["nvh_type"]?.Value?.ToString());
                AssignMeaqMimeTypeString(meaq, nvhType, 0, false);
                // For modal data, the bracketed part of the submatrix name is scanned for sign,
                // node number and direction letter. One match is stored as the reference; two
                // matches are the response and then the reference. For example, "H[+12x,-3Y]"
                // gives response 12 with +X and reference 3 with -Y. Any other count adds nothing.
                if (ods.IsModalData) {
                    var reg = new Regex(@"\[.+\]");
                    var m = reg.Match(submatrix.Name);
                    if (m.Success) {
                        string dofInfo = m.Value;
                        Regex r1 = new Regex(@"(?<v1>[+-])(?<v2>[\d]+)(?<v3>[xyzXYZrtpRTP])");
                        MatchCollection mc = r1.Matches(dofInfo);
                        if (mc.Count == 1) {
                            var dofMatch = mc[0];
                            AoParameter para1 = new NVHParameter("_CI_ModalAnalysis_ReferenceID", dofMatch.Groups["v2"].Value);
                            AoParameter para2 = new NVHParameter("_CI_ModalAnalysis_ReferenceDirection", dofMatch.Groups["v1"].Value + dofMatch.Groups["v3"].Value.ToUpper());
                            meaq.ParameterSet.AddParameter(para1);
                            meaq.ParameterSet.AddParameter(para2);
                        } else if (mc.Count == 2) {
                            var dofMatch = mc[0];
                            AoParameter para1 = new NVHParameter("_CI_ModalAnalysis_ResponseID", dofMatch.Groups["v2"].Value);
                            AoParameter para2 = new NVHParameter("_CI_ModalAnalysis_ResponseDirection", dofMatch.Groups["v1"].Value + dofMatch.Groups["v3"].Value.ToUpper());
                            meaq.ParameterSet.AddParameter(para1);
                            meaq.ParameterSet.AddParameter(para2);
                            dofMatch = mc[1];
                            para1 = new NVHParameter("_CI_ModalAnalysis_ReferenceID", dofMatch.Groups["v2"].Value);
                            para2 = new NVHParameter("_CI_ModalAnalysis_ReferenceDirection", dofMatch.Groups["v1"].Value + dofMatch.Groups["v3"].Value.ToUpper());
                            meaq.ParameterSet.AddParameter(para1);
                            meaq.ParameterSet.AddParameter(para2);
                        }
                    }
                }
            }

            //生成整理后的Submatrix和MeaQ集合,并将非连续型的数据的Submatrix分离出来
            atfx.Measurement.Submatrices.Clear();
            // Only shared submatrices that gained at least one Y column are kept. Those left with
            // just their X column record that column's quantity here.
            List<AoMeasurementQuantity> meaqHadDataColumn = new List<AoMeasurementQuantity>();
            foreach (var sub in preGenerateSubmatrix.Values) {
                if (sub.LocalColumns.Count > 1) atfx.Measurement.Submatrices.Add(sub);
                else if (sub.LocalColumns.Count == 1) meaqHadDataColumn.Add(sub.LocalColumns[0].MeasurementQuantity);
            }
            // The quantities kept are those of the groups' X columns, except ones in X-only
            // groups, plus every quantity used by a column in a kept submatrix; each of these also
            // gets its column linked.
            List<AoMeasurementQuantity> meaqNeedCheck = new List<AoMeasurementQuantity>();
            foreach (var hascode in checkLocalColumnsDic.Keys) {
                AoLocalColumn noDataColumn = checkLocalColumnsDic[hascode];
                var meaq = atfx.Measurement.MeasurementQuantities[noDataColumn.MeasurementQuantityIndex];
                if (!meaqHadDataColumn.Contains(meaq)) {
                    meaqNeedCheck.Add(meaq);
                }
            }
            foreach (var hascode in preGenerateSubmatrix.Keys) {
                AoSubmatrix preSubmatrix = preGenerateSubmatrix[hascode];
                if (preSubmatrix.LocalColumns.Count == 1) continue;
                foreach (AoLocalColumn lc in preSubmatrix.LocalColumns) {
                    var meaq = lc.MeasurementQuantity;
                    if (meaq != null) {
                        meaq.AddLocalColumns(lc);
                        if (!meaqNeedCheck.Contains(meaq)) meaqNeedCheck.Add(meaq);
                    }
                }
            }
            // Quantities outside that set are removed together with their parameter sets. Then any
            // parameter set that no kept quantity owns, compared by reference, is removed too.
            List<AoMeasurementQuantity> needRemoveMQ = new List<AoMeasurementQuantity>();
            foreach (var meaq in atfx.MeasQuantities) {
                if (!meaqNeedCheck.Contains(meaq)) {
                    needRemoveMQ.Add(meaq);
                }
            }
            foreach (var meaq in needRemoveMQ) {
                ods.ParamSets.Remove(meaq.ParameterSet);
                atfx.MeasQuantities.Remove(meaq);
            }

            List<AoParameterSet> needRemoveParameterSet = new List<AoParameterSet>();
            foreach (var paraSet in atfx.ParamSets) {
                bool hadFound = false;
                foreach (var meaq in meaqNeedCheck) {
                    if (meaq.ParameterSet == null || (meaq.ParameterSet != null && !object.ReferenceEquals(meaq.ParameterSet, paraSet))) { continue; }
                    hadFound = true; break;
                }
                if (!hadFound) {
                    needRemoveParameterSet.Add(paraSet);
                }
            }
            foreach (var paraSet in needRemoveParameterSet) {
                ods.ParamSets.Remove(paraSet);
            }

            // Each physical dimension is linked to only the first unit that references its id.
            // Dimensions that no unit references are removed.
            List<AoPhysicalDimension> removedPD = new List<AoPhysicalDimension>();
            foreach (var pd in ods.PhyDimensions) {
                bool hadFounded = true;
                foreach (var unit in ods.UnitGroup.Units) {
                    if (unit.PhysDimention.Id == pd.Id) {
                        pd.AddUnits(unit);
                        hadFounded = false;
                        break;
                    }
                }
                if (hadFounded) removedPD.Add(pd);
            }
            foreach (var pd in removedPD) {
                ods.PhyDimensions.Remove(pd);
            }
            removedPD.Clear();

            // The converter thread is stopped only in the combine case, before the XML write whose
            // result is returned.
            if (needCombine) odsWrap.StopConvertThread();
            return atfx.Write(localFileName);
        }

        /// <summary>
        /// Builds the version 2 XML, either over a data file produced by the converter
        /// (needCombine, one CombineAll call) or directly over an existing data file from
        /// ExportNASRecord. Element reading and pruning follow GenerateATFXFile. Here, however,
        /// timestamps use the system time field, X columns are grouped without their generation
        /// parameters, and each channel is described as interleaved frames starting initOffset
        /// bytes into the file.
        /// </summary>
        private bool GenerateATFXFileEx(bool needCombine = true, LocalInfo[] localInfoes = null, bool is4g = false, int initOffset = 0) {
            if (needCombine) odsWrap.CombineAll(is4g);
            string xmlFileName = this.localFileName;
            var atfx = new ODSNVHATFXMLRecording();
            atfx.Documentation.ExporterVersion = AtfxExportVersion;
            atfx.Documentation.EDMVersion = Utility.AppVersion.ToString();
            if (Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode)) {
                atfx.RecordingProperty.Instruments = RecordingManager.Manager.GetResourceString("Spider");
            }
            var ods = new NVHODSInstance();
            atfx.ODSInstance = ods;
            ods.Measurement.MeasurementBegin = (DateTime)odsHeader.tmCreateTime._SystemTime;
            ods.ODSHeader = odsHeader;
            var env = atfx.Environment as NVHEnvironment;
            var test = env.DefaultMeasurement.Test as NVHTest;
            if (odsHeader.nReserved1 == Common.CommonConstant.SingleFrameBarCodeData || odsHeader.nReserved1 == Common.CommonConstant.MultipleFramesBarCodeData || odsHeader.nReserved1 == Common.CommonConstant.MDAFrameBarCodeData) {
                string partNumber = Utility.SubStringEx(odsHeader.Name, 0, 32);
                string serialNumber = Utility.SubStringEx(odsHeader.Name, 32, 32);
                string userNumber = Utility.SubStringEx(odsHeader.Name, 64, 32);
                string testName = Utility.SubStringEx(odsHeader.Name, 96, 32);
                string operatorName = Utility.SubStringEx(odsHeader.Description, 0, 64);
                string instruments = Utility.SubStringEx(odsHeader.Description, 64, 32);
                string instrumentUsed = Utility.SubStringEx(odsHeader.Description, 96, 32);

                test = env.DefaultMeasurement.Test as NVHTest;
                test.Name = Utility.ASCIIStringToString(instruments);
                test.PartNum = serialNumber;
                test.SerialNum = userNumber;
                test.InstrumentUsed = Utility.ASCIIStringToString(instrumentUsed);
                test.UserNum = testName;
                test.Operator = operatorName;
                test.FileName = partNumber;

                var user = new NVHUser();
                user.Name = operatorName;
                user.Password = RecordingManager.Manager.GetResourceString("ODSRecordingReader_Password");
                atfx.AddUser(user);
            } else {
                var user = new NVHUser();
                user.Name = odsHeader.Owner;
                user.Password = "(N/A)";
                ods.AddUser(user);

                env.TestNote = Utility.ASCIIStringToString(ods.ODSHeader.TestNote);
            }
            if (string.IsNullOrEmpty(test.InstrumentUsed)) {
                if (Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode)) {
                    test.InstrumentUsed = RecordingManager.Manager.GetResourceString("Spider");
                } else if (Common.SoftwareModeExtension.IsCoCo(RecordingManager.Manager.SoftwareMode)) {
                    test.InstrumentUsed = RecordingManager.Manager.GetResourceString("ConnectionWizardForm_Coco");
                }
            }
            if (odsHeader.nVersion < 10) {
                ChannelTable chnTable = new ChannelTable(chnHeader.nTotalChannelNum);
                odsWrap.ReadInfoChannelTable(chnTable);
                ods.AddChannelTable(chnTable);
            } else {
                SpiderChannelTable chnTable = new SpiderChannelTable(chnHeader.nTotalChannelNum);
                odsWrap.ReadInfoSpiderChannelTable(chnTable);
                ods.AddChannelTable(chnTable);
                if (odsHeader.nVersion == 117 || odsHeader.nVersion == 300) {
                    atfx.Documentation.FileGUID = odsHeader.guid.Guid.ToString();
                    atfx.Documentation.LastDataWriteTimeUTC = (DateTime)odsHeader.tmCreateTime._SystemTime;

                    string dataPath = Path.ChangeExtension(xmlFileName, CommonConstant.atfxFileDataExt);
                    if (File.Exists(dataPath)) {
                        try {
                            var fileinfo = new FileInfo(dataPath) { LastWriteTimeUtc = (DateTime)odsHeader.tmCreateTime._SystemTime };
                        } catch (Exception e) {
                            Utility.Log(e);
                        }
                    }
                } else {
                    atfx.Documentation.FileGUID = odsHeader.guid.Guid.ToString();
                }
            }
            if (!string.IsNullOrEmpty(DeviceSNs)) {
                (atfx.ODSInstance.Measurement as NVHMeasurement).Device.DeviceSNs = DeviceSNs;
            }
            AoPhysicalDimensionDSP[] physDimsDSPs = new AoPhysicalDimensionDSP[odsHeader.nPhys_dimention_TotalNum];
            for (int i = 0; i < physDimsDSPs.Length; i++) {
                physDimsDSPs[i] = new AoPhysicalDimensionDSP();
            }
            if (odsWrap.ReadInfoPhysicalDimensions(ref physDimsDSPs)) {
                foreach (AoPhysicalDimensionDSP physDimsDSP in physDimsDSPs) {
                    AoPhysicalDimension physDims = new NVHPhysicalDimension();
                    physDims.ImportFormDSPStruct(physDimsDSP);
                    ods.AddPhysicalDimension(physDims);
                }
            } else return false;
            AoUnitDSP[] unitDSPs = new AoUnitDSP[odsHeader.nAoUnit_TotalNum];
            for (int i = 0; i < unitDSPs.Length; i++) {
                unitDSPs[i] = new AoUnitDSP();
            }
            if (odsWrap.ReadInfoUnits(ref unitDSPs)) {
                foreach (AoUnitDSP unitDSP in unitDSPs) {
                    AoUnit unit = new NVHUnit();
                    unit.ImportFormDSPStruct(unitDSP);
                    ods.AddUnit(unit);
                }
            } else return false;
            AoQuantityDSP[] quantityDSPs = new AoQuantityDSP[odsHeader.nAoQuantity_TotalNum];
            for (int i = 0; i < quantityDSPs.Length; i++) {
                quantityDSPs[i] = new AoQuantityDSP();
            }
            if (odsWrap.ReadInfoQuantities(ref quantityDSPs)) {
                foreach (AoQuantityDSP quantityDSP in quantityDSPs) {
                    AoQuantity quantity = new NVHQuantity();
                    quantity.ImportFormDSPStruct(quantityDSP);
                    ods.AddQuantity(quantity);
                }
            } else return false;
            AoMesurementQuantityDSP[] meaQuanDSPs = new AoMesurementQuantityDSP[odsHeader.nAoMesQuantity_TotalNum];
            for (int i = 0; i < meaQuanDSPs.Length; i++) {
                meaQuanDSPs[i] = new AoMesurementQuantityDSP();
            }
            if (odsWrap.ReadInfoMeasurementQuantities(ref meaQuanDSPs)) {
                foreach (AoMesurementQuantityDSP meaQuanDSP in meaQuanDSPs) {
                    AoMeasurementQuantity meaq = new NVHMeasurementQuantity();
                    meaq.ImportFormDSPStruct(meaQuanDSP);
                    meaq.DataType = Common._DataType.eT_DCOMPLEX;
                    meaq.Name = Utility.ASCIIStringToString(meaq.Name);
                    ods.AddMeasurementQuantity(meaq);
                    AoParameterSet paramSet = new NVHParameterSet();
                    paramSet.ImportFormDSPStruct(meaQuanDSP.paramset);
                    ods.AddParameterSet(paramSet);
                    (paramSet as NVHParameterSet).MeaQuantity = meaq;
                }
            } else return false;
            AoSubmatrixDSP[] submatrices = new AoSubmatrixDSP[odsHeader.nSubMatrix_TotalNum];
            for (int i = 0; i < submatrices.Length; i++) {
                submatrices[i] = new AoSubmatrixDSP();
            }
            if (odsWrap.ReadInfoSubMatrices(ref submatrices)) {
                foreach (AoSubmatrixDSP submatrixDSP in submatrices) {
                    AoSubmatrix submatrix = new NVHSubmatrix();
                    submatrix.ImportFormDSPStruct(submatrixDSP);
                    submatrix.Name = Utility.ASCIIStringToString(submatrix.Name);
                    ods.AddSubmatrix(submatrix);
                }
            } else return false;
            int dataFileCount = 0;
            if (localInfoes == null) {
                dataFileCount = odsWrap.GetDataFileCount();
                localInfoes = new LocalInfo[dataFileCount];
                foreach (var l in localInfoes) {
                    l.Initialize();
                }
                odsWrap.GetLocalInfoes(ref localInfoes);
            } else {
                dataFileCount = localInfoes.Length;
            }
            if (is4g) {
                foreach (var localInfo in localInfoes) {
                    if (localInfo.FrameCount == 0) continue;
                    var sm = ods.Submatrices[localInfo.SubmatrixIndex];
                    var ec = new ExternalFileComponent();
                    ec.Identifier = "External__" + Path.GetFileNameWithoutExtension(xmlFileName) + "_" + localInfo.SubmatrixIndex;
                    ec.FileName = Path.Combine(Path.GetDirectoryName(xmlFileName), string.Format("{0}.{1}.{2}", Path.GetFileNameWithoutExtension(xmlFileName), localInfo.SubmatrixIndex, "dat"));
                    atfx.AddExternalComponent(ec);
                }
            } else {
                var ec = new ExternalFileComponent();
                ec.Identifier = "External__" + Path.GetFileNameWithoutExtension(xmlFileName);
                ec.FileName = Path.Combine(Path.GetDirectoryName(xmlFileName), string.Format("{0}.{1}", Path.GetFileNameWithoutExtension(xmlFileName), "dat"));
                atfx.AddExternalComponent(ec);
            }

            int localColumnIndex = 0;
            // The key is rows, frames and X measurement quantity, kept as the string itself, such
            // as "10240;10;2".
            const string SPECTRUM_LOCAL_COLUMNS_CHECK_FORMAT = "{0};{1};{2}";
            int submatrixCount = ods.Submatrices.Count;
            AoLocalColumnDSP[] localColumnDSP = new AoLocalColumnDSP[submatrixCount];
            AoLocalColumn[] localColumns = new AoLocalColumn[submatrixCount];
            Dictionary<string, AoLocalColumn> checkLocalColumnsDic = new Dictionary<string, AoLocalColumn>();
            odsWrap.ReadInfoIndependentLocalColumns(ref localColumnDSP);
            foreach (AoLocalColumnDSP localColumnDSPStruct in localColumnDSP) {
                AoLocalColumn localColumn = new NVHLocalColumn();
                AoSubmatrix submatrix = ods.Submatrices[localColumnIndex];
                var localColumnCheckString = string.Format(SPECTRUM_LOCAL_COLUMNS_CHECK_FORMAT, submatrix.NumberOfRows, submatrix.FrameCount, localColumnDSPStruct.measurement_quantity);
                localColumn.ImportFormDSPStruct(localColumnDSPStruct);
                localColumn.SubmatrixIndex = localColumnIndex;
                (localColumn as NVHLocalColumn).AxisType = NVHAxisType.X_Axis;
                localColumns[localColumnIndex] = localColumn;
                localColumnIndex++;
                if (!checkLocalColumnsDic.ContainsKey(localColumnCheckString)) {
                    localColumn.MeasurementQuantity = atfx.Measurement.MeasurementQuantities[localColumn.MeasurementQuantityIndex];
                    checkLocalColumnsDic.Add(localColumnCheckString, localColumn);
                }
            }
            Dictionary<string, AoSubmatrix> preGenerateSubmatrix = new Dictionary<string, AoSubmatrix>();
            foreach (var hascode in checkLocalColumnsDic.Keys) {
                NVHSubmatrix preGenerateSubmatrixElement = new NVHSubmatrix();
                preGenerateSubmatrixElement.Measurement = atfx.Measurement;
                preGenerateSubmatrixElement.AddLocalColumns(checkLocalColumnsDic[hascode]);
                preGenerateSubmatrix.Add(hascode, preGenerateSubmatrixElement);
            }
            localColumnIndex = 0;
            long externalProcessing = 0;
            NVHTypeList nvhTypeList = new NVHTypeList();
            // Only channels with frames are described, and their order here is the order of frames
            // inside each data block.
            List<LocalInfo> realDataColumns = new List<LocalInfo>();
            int writeUnitValueOffset = 0;

            foreach (LocalInfo li in localInfoes) {
                LocalInfo chnInfo = li;
                if (chnInfo.FrameCount <= 0) continue;
                realDataColumns.Add(chnInfo);
            }

            Debug.Assert(realDataColumns.Count > 0);

            //数据文件是否有头信息
            bool dataHasHeader = (odsHeader.nVersion == 4 || odsHeader.nVersion == 6 || odsHeader.nVersion == 112 || odsHeader.nVersion == 113);
            // Versions 4, 6, 112 and 113 count no column headers per frame. Every other version
            // reserves two AoLocalColumnDSP sizes ahead of each frame in the layout.
            AoLocalColumnDSP localColumnDsp = new AoLocalColumnDSP();
            int dataHeaderSize = dataHasHeader ? 0 : localColumnDsp.Size * 2;

            // allFrameSize is one block: a frame of every channel plus headers. For example, frame
            // sizes 1024 and 512 with no headers give 4096 + 2048 = 6144 bytes.
            int allFrameSize = 0;
            int frameInfoOffset = 0;
            foreach (LocalInfo li in realDataColumns) {
                allFrameSize += li.FrameSize * 4 + dataHeaderSize;
            }

            foreach (var li in realDataColumns) {
                LocalInfo chnInfo = li;

                writeUnitValueOffset = chnInfo.FrameSize * 4 + dataHeaderSize;

                localColumnIndex = chnInfo.SubmatrixIndex;
                AoSubmatrix submatrix = ods.Submatrices[chnInfo.SubmatrixIndex];
                var localColumnCheckString = string.Format(SPECTRUM_LOCAL_COLUMNS_CHECK_FORMAT, submatrix.NumberOfRows, submatrix.FrameCount, localColumns[localColumnIndex].MeasurementQuantityIndex);
                AoSubmatrix oldSubmatrix = preGenerateSubmatrix[localColumnCheckString];
                AoLocalColumn independentLocalColumn = oldSubmatrix.LocalColumns[0];
                Debug.Assert(independentLocalColumn.Independent == 1);
                AoLocalColumn dependentLocalColumn = new NVHLocalColumn();
                dependentLocalColumn.Name = "Data_of_" + submatrix.Name;
                (dependentLocalColumn as NVHLocalColumn).AxisType = NVHAxisType.Y_Axis;
                oldSubmatrix.AddLocalColumns(dependentLocalColumn);
                oldSubmatrix.FrameCount = chnInfo.FrameCount;
                oldSubmatrix.NumberOfRows = chnInfo.FrameSize * chnInfo.FrameCount;
                dependentLocalColumn.MeasurementQuantity = ods.MeasQuantities[chnInfo.LocalY.measurement_quantity];
                independentLocalColumn.MeasurementQuantity = ods.MeasQuantities[chnInfo.LocalX.measurement_quantity];
                dependentLocalColumn.GenerationParameters = chnInfo.LocalY.GenerationParameters;
                independentLocalColumn.GenerationParameters = chnInfo.LocalX.GenerationParameters;
                var meaq = dependentLocalColumn.MeasurementQuantity;
                if (meaq.DataType != chnInfo.LocalY.raw_datatype) {
                    meaq.DataType = chnInfo.LocalY.raw_datatype;
                }
                // In this layout the file holds blocks of allFrameSize bytes, each with one frame
                // per channel. This channel's FrameSize floats start ValueOffset bytes into each
                // block, and Length counts all of its values. In the example above, the second
                // channel has ValueOffset 4096 and 512 values per block.
                AoExternalComponent externalComponent = null;
                externalComponent = new AoExternalComponent();
                externalComponent.FilenameURL = is4g ? string.Format("External__{0}_{1}", Path.GetFileNameWithoutExtension(xmlFileName), chnInfo.SubmatrixIndex) : string.Format("External__{0}", Path.GetFileNameWithoutExtension(xmlFileName));
                externalComponent.StartOffset = initOffset;
                externalComponent.Length = chnInfo.FrameCount * chnInfo.FrameSize;
                externalComponent.ValueType = TypeSpec.T_Float;
                externalComponent.BlockSize = allFrameSize;
                externalComponent.ValuePerBlock = chnInfo.FrameSize;
                externalComponent.ValueOffset = GetValueOffset(frameInfoOffset, realDataColumns, dataHeaderSize) + dataHeaderSize;
                externalComponent.Description = string.Format("Data of {0}", submatrix.Name);
                externalProcessing += chnInfo.DataComponentFileSize;
                dependentLocalColumn.ExternalComponent = externalComponent;
                // As in the older path, a quantity without an "nvh_type" parameter passes null to
                // the lookup.
                _NVHType nvhType = nvhTypeList.Find(meaq.ParameterSet["nvh_type"]?.Value?.ToString());
                AssignMeaqMimeTypeString(meaq, nvhType, 0, false);

                if (ods.IsModalData) {
                    var reg = new Regex(@"\[.+\]");
                    var m = reg.Match(submatrix.Name);
                    if (m.Success) {
                        string dofInfo = m.Value;
                        Regex r1 = new Regex(@"(?<v1>[+-])(?<v2>[\d]+)(?<v3>[xyzXYZrtpRTP])");
                        MatchCollection mc = r1.Matches(dofInfo);
                        if (mc.Count == 1) {
                            var dofMatch = mc[0];
                            AoParameter para1 = new NVHParameter("_CI_ModalAnalysis_ReferenceID", dofMatch.Groups["v2"].Value);
                            AoParameter para2 = new NVHParameter("_CI_ModalAnalysis_ReferenceDirection", dofMatch.Groups["v1"].Value + dofMatch.Groups["v3"].Value.ToUpper());
                            meaq.ParameterSet.AddParameter(para1);
                            meaq.ParameterSet.AddParameter(para2);
                        } else if (mc.Count == 2) {
                            var dofMatch = mc[0];
                            AoParameter para1 = new NVHParameter("_CI_ModalAnalysis_ResponseID", dofMatch.Groups["v2"].Value);
                            AoParameter para2 = new NVHParameter("_CI_ModalAnalysis_ResponseDirection", dofMatch.Groups["v1"].Value + dofMatch.Groups["v3"].Value.ToUpper());
                            meaq.ParameterSet.AddParameter(para1);
                            meaq.ParameterSet.AddParameter(para2);
                            dofMatch = mc[1];
                            para1 = new NVHParameter("_CI_ModalAnalysis_ReferenceID", dofMatch.Groups["v2"].Value);
                            para2 = new NVHParameter("_CI_ModalAnalysis_ReferenceDirection", dofMatch.Groups["v1"].Value + dofMatch.Groups["v3"].Value.ToUpper());
                            meaq.ParameterSet.AddParameter(para1);
                            meaq.ParameterSet.AddParameter(para2);
                        }
                    }
                }
                // The position among realDataColumns, used to compute the next channel's
                // ValueOffset.
                frameInfoOffset++;
            }

            //生成整理后的Submatrix和MeaQ集合,并将非连续型的数据的Submatrix分离出来
            atfx.Measurement.Submatrices.Clear();
            List<AoMeasurementQuantity> meaqHadDataColumn = new List<AoMeasurementQuantity>();
            foreach (var sub in preGenerateSubmatrix.Values) {
                if (sub.LocalColumns.Count > 1) atfx.Measurement.Submatrices.Add(sub);
                else if (sub.LocalColumns.Count == 1) meaqHadDataColumn.Add(sub.LocalColumns[0].MeasurementQuantity);
            }
            List<AoMeasurementQuantity> meaqNeedCheck = new List<AoMeasurementQuantity>();
            foreach (var hascode in checkLocalColumnsDic.Keys) {
                AoLocalColumn noDataColumn = checkLocalColumnsDic[hascode];
                var meaq = atfx.Measurement.MeasurementQuantities[noDataColumn.MeasurementQuantityIndex];
                if (!meaqHadDataColumn.Contains(meaq)) {
                    meaqNeedCheck.Add(meaq);
                }
            }
            foreach (var locdata in preGenerateSubmatrix.Values) {
                if (locdata.LocalColumns.Count == 1) continue;
                foreach (AoLocalColumn lc in locdata.LocalColumns) {
                    var meaq = lc.MeasurementQuantity;
                    if (meaq != null) {
                        meaq.AddLocalColumns(lc);
                        if (!meaqNeedCheck.Contains(meaq)) meaqNeedCheck.Add(meaq);
                    }
                }
            }
            List<AoMeasurementQuantity> needRemoveMQ = new List<AoMeasurementQuantity>();
            foreach (var meaq in atfx.MeasQuantities) {
                if (!meaqNeedCheck.Contains(meaq)) {
                    needRemoveMQ.Add(meaq);
                }
            }
            foreach (var meaq in needRemoveMQ) {
                ods.ParamSets.Remove(meaq.ParameterSet);
                atfx.MeasQuantities.Remove(meaq);
            }

            List<AoParameterSet> needRemoveParameterSet = new List<AoParameterSet>();
            foreach (var paraSet in atfx.ParamSets) {
                bool hadFound = false;
                foreach (var meaq in meaqNeedCheck) {
                    if (meaq.ParameterSet == null || (meaq.ParameterSet != null && !object.ReferenceEquals(meaq.ParameterSet, paraSet))) { continue; }
                    hadFound = true; break;
                }
                if (!hadFound) {
                    needRemoveParameterSet.Add(paraSet);
                }
            }
            foreach (var paraSet in needRemoveParameterSet) {
                ods.ParamSets.Remove(paraSet);
            }

            List<AoPhysicalDimension> removedPD = new List<AoPhysicalDimension>();
            foreach (var pd in ods.PhyDimensions) {
                bool hadFounded = true;
                foreach (var unit in ods.UnitGroup.Units) {
                    if (unit.PhysDimention.Id == pd.Id) {
                        pd.AddUnits(unit);
                        hadFounded = false;
                        break;
                    }
                }
                if (hadFounded) removedPD.Add(pd);
            }
            foreach (var pd in removedPD) {
                ods.PhyDimensions.Remove(pd);
            }
            removedPD.Clear();

            if (needCombine) odsWrap.StopConvertThread();
            return atfx.Write(localFileName);
        }

        /// <summary>
        /// Reads only the fixed ODS and channel-table headers from the start of a file, using a
        /// temporary converter. It returns false when the file is shorter than both headers or when
        /// either decode fails. The caller's structs supply the sizes and receive the values.
        /// </summary>
        public static bool ReadFileHeaderAndChannelTable(string nasODSFilePath, ref Common.ODSFileHeader odsHeader, ref Common.ChannelTableHeader chnHeader) {
            using (FileStream nasFileStream = new FileStream(nasODSFilePath, FileMode.Open, FileAccess.Read)) {
                byte[] headerInfoBuffer = new byte[odsHeader.Size + chnHeader.Size];
                if (nasFileStream.Read(headerInfoBuffer, 0, headerInfoBuffer.Length) == headerInfoBuffer.Length) {
                    EDMWrap.ODSWrap tmpOdsWrap = new EDMWrap.ODSWrap();
                    tmpOdsWrap.SetODSBuffer(headerInfoBuffer, headerInfoBuffer.Length);
                    return tmpOdsWrap.ReadInfoHeader(ref odsHeader) && tmpOdsWrap.ReadInfoChannelTableHeader(ref chnHeader);
                }
                return false;
            }
        }

        /// <summary>
        /// Decides whether the current info block holds octave data. It is true when a measurement
        /// quantity has an octave type from 1 to 24, or a user-define value of 2 or 4, and a
        /// submatrix with the same label has at least one column. A failed read of the independent
        /// columns, submatrices or quantities gives false.
        /// </summary>
        private bool IsOctaveData() {
            AoLocalColumnDSP[] localColumnDSPs = new AoLocalColumnDSP[odsHeader.nSubMatrix_TotalNum];
            if (!odsWrap.ReadInfoIndependentLocalColumns(ref localColumnDSPs)) return false;
            AoSubmatrixDSP[] submatrixDSPs = new AoSubmatrixDSP[odsHeader.nSubMatrix_TotalNum];
            if (!odsWrap.ReadInfoSubMatrices(ref submatrixDSPs)) return false;
            AoMesurementQuantityDSP[] meaQuanDSPs = new AoMesurementQuantityDSP[odsHeader.nAoMesQuantity_TotalNum];
            if (odsWrap.ReadInfoMeasurementQuantities(ref meaQuanDSPs)) {
                for (int i = 0; i < meaQuanDSPs.Length; i++) {
                    var meaQuanDSP = meaQuanDSPs[i];
                    if (!(meaQuanDSP.paramset.nOctaveType > 0 && meaQuanDSP.paramset.nOctaveType <= 24) && meaQuanDSP.paramset.nUserDefine != 2
                        && meaQuanDSP.paramset.nUserDefine != 4) { continue; }
                    foreach (var submatrixDSP in submatrixDSPs) {
                        if (submatrixDSP.Label == meaQuanDSP.Label && submatrixDSP.number_of_columns > 0) { return true; }
                    }
                }
                return false;
            } else return false;
        }

        /// <summary>
        /// Sets the ASAM MIME type on a quantity. Any positive octaveType takes precedence;
        /// otherwise the NVH type picks streamed, spectrum or referenced spectrum, each with a 3D
        /// form. Types that are not listed leave the MIME type unchanged.
        /// </summary>
        private void AssignMeaqMimeTypeString(AoMeasurementQuantity meaq, _NVHType type, int octaveType,  bool is3D) {
            if (octaveType > 0) {
                if (is3D) {
                    meaq.MimeType = "application/x-asam.aomeasurementquantity.octavespectrum3D";
                } else {
                    meaq.MimeType = "application/x-asam.aomeasurementquantity.octavespectrum";
                }
                return;
            }
            switch (type) {
                case _NVHType.RealTime:
                case _NVHType.LinearSpectrum:
                    if (is3D) {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.streamed3D";
                    } else {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.streamed";
                    }
                    break;
                case _NVHType.OverallLevel:
                case _NVHType.AutoSpectrum:
                case _NVHType.PowerSpectrum:
                case _NVHType.PowerSpectralDensity:
                case _NVHType.Order_Level_Versus_Angle:
                case _NVHType.Octave:
                    if (is3D) {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.spectrum3D";
                    } else {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.spectrum";
                    }
                    break;
                case _NVHType.PartLevelVersusFrequency:
                case _NVHType.PartLevelVersusRPM:
                case _NVHType.Order_Level_Versus_RPM:
                case _NVHType.Part_Level_Versus_Angle:
                case _NVHType.CrossSpectrum:
                case _NVHType.Coherence:
                case _NVHType.FrequencyResponse:
                case _NVHType.ComplianceFunction:
                case _NVHType.ImpulseResponse:
                case _NVHType.Order_From_TachSignal:
                    if (is3D) {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.referencedspectrum3D";
                    } else {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.referencedspectrum";
                    }
                    break;
            }
        }

        /// <summary>
        /// Sums the frame bytes and headers of the channels before signalIndex. For example, frame
        /// sizes 1024 and 512 with headerSize 0 give 0 for index 0 and 4096 for index 1.
        /// </summary>
        private int GetValueOffset(int signalIndex, List<LocalInfo> realDataColumns, int headerSize) {
            var offset = 0;
            for (int i = 0; i < signalIndex; i++) {
                offset += realDataColumns[i].FrameSize * 4 + headerSize;
            }
            return offset;
        }

        /// <summary>
        /// Accepts the next chunk of a recording. In file mode it writes straight to the stream. In
        /// conversion mode it buffers the chunk, parses the headers and info block once enough
        /// bytes exist, may switch to file mode, and converts whole blocks. When writeOffset
        /// reaches totalLength it flushes the rest and builds the XML. It returns writeSize while
        /// conversion continues, and 0 after an error reported through StatusNotify.
        /// </summary>
        public int Write(byte[] data, int writeSize) {
            if (!isAtfxDownload) {
                // On non-NTFS drives, a write that would take the file past UInt32.MaxValue bytes
                // first closes the current volume. Its size is added to AllFinishedValumeSize, and
                // Uninitialize also releases any converter and buffer still held. A new file named
                // base.recN is then opened with the next volume id, for example base.rec1.
                if (!isNTFS) {
                    if ((mDataStream.Position + writeSize) > (UInt32.MaxValue))
                        {
                            AllFinishedValumeSize += mDataStream.Position;
                            Uninitialize();
                            volumeid++;
                            var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(localFileName), System.IO.Path.GetFileNameWithoutExtension(localFileName));
                            path += ".rec" + volumeid;
                            localFileName = path;
                            if (!Initialize(false)) return -1;
                        }
                }
                return WriteStream(data, writeSize);
            } else {
                // Both counters advance before anything is parsed, so offset reports received
                // bytes even while the headers are incomplete.
                totalReceivedSize += writeSize;
                writeOffset += writeSize;

                cbConvertBuffer.Put(data, 0, writeSize);

                if (!isHeaderReady || !isInfoReady) {
                    // The headers are copied, not consumed, so the info block read later still
                    // starts at byte 0 of the buffer.
                    if (!isHeaderReady && cbConvertBuffer.Size >= SizeOfODSAndChnHeader) {
                        byte[] headerInfoBuffer = new byte[SizeOfODSAndChnHeader];
                        cbConvertBuffer.CopyTo(0, headerInfoBuffer, 0, headerInfoBuffer.Length);
                        odsWrap.SetODSBuffer(headerInfoBuffer, headerInfoBuffer.Length);
                        isHeaderReady = odsWrap.ReadInfoHeader(ref odsHeader) && odsWrap.ReadInfoChannelTableHeader(ref chnHeader);
                        isHeaderReady = isHeaderReady && (odsHeader.nSubMatrix_TotalNum > 0 && odsHeader.nSubMatrix_TotalNum < 8192);      // 检查子矩阵数量是否合理
                        Debug.Assert(isHeaderReady);
                        headerInfoBuffer = null;
                        isCircularRecord = odsHeader.nVersion == 300;
                    }

                    // The info size is computed once, on the first call after the headers are
                    // parsed.
                    if (isHeaderReady && odsInfoSize == 0) {
                        odsInfoSize = odsWrap.CalcODSInfoSize(ref odsHeader, ref chnHeader);
                    }

                    // A circular record also waits for its parameter block, which follows the info
                    // block and is read in the same pass.
                    if (!isInfoReady && odsInfoSize > 0 && cbConvertBuffer.Size >= odsInfoSize + (isCircularRecord ? CircularParamSize : 0)) {
                        byte[] infoBuffer = new byte[odsInfoSize];
                        cbConvertBuffer.CopyTo(0, infoBuffer, 0, infoBuffer.Length);
                        odsWrap.SetODSBuffer(infoBuffer, infoBuffer.Length);
                        // Octave data, nReserved1 equal to 0x12345678 or
                        // MultipleFramesBarCodeData, a positive nReserved2, or version 5 sends the
                        // record to plain file writing, unless its version is 4 or 6. The buffered
                        // bytes, headers included, are then written to localFileName from offset
                        // 0.
                        bool isOctaveData = IsOctaveData();
                        if (((odsHeader.nReserved1 == 0x12345678 || odsHeader.nReserved1 == CommonConstant.MultipleFramesBarCodeData || odsHeader.nReserved2 > 0)
                            || isOctaveData || odsHeader.nVersion == 5) && odsHeader.nVersion != 4 && odsHeader.nVersion != 6) {
                            // The converter release at the end of the stream and after an error
                            // uses the same lock.
                            lock (uninitializeLock) {
                                isAtfxDownload = false;
                                odsWrap.Uninitialize();
                                odsWrap = null;
                                writeBuffer = cbConvertBuffer.ToArray();
                                cbConvertBuffer.Clear();
                                Initialize(0, false);
                            }
                            // The recursive call takes the file-mode branch because isAtfxDownload
                            // is now false, and its result is returned in place of writeSize.
                            return Write(writeBuffer, writeBuffer.Length);
                        }

                        // The info block is consumed here. For circular records, abortOffset
                        // starts counting the bytes consumed before the data region.
                        isInfoReady = true;
                        cbConvertBuffer.Skip(odsInfoSize, true);
                        if (isCircularRecord) abortOffset += (ulong)odsInfoSize;

                        // Non-circular records start the converter at once with the info block.
                        // The last argument is true when AtfxExportVersion's major part is at
                        // least 2, the same test that later picks GenerateATFXFileEx.
                        if (!isCircularRecord) {
                            Version astfxVersion = new Version(this.AtfxExportVersion);
                            if (odsWrap.InitConverter(Path.Combine(Path.GetDirectoryName(this.localFileName), Path.GetFileNameWithoutExtension(this.localFileName)), infoBuffer, odsInfoSize, BUFFER_SIZE, astfxVersion.Major >= 2)) {
                                odsWrap.StartConvert();
                            }
                        } else {
                            // The circular parameter block is fully buffered here, because this
                            // branch waits for it together with the info block.
                            if (!isCircularParamReady && cbConvertBuffer.Size >= CircularParamSize) {
                                byte[] param = new byte[CircularParamSize];
                                cbConvertBuffer.Get(param, 0, param.Length);
                                abortOffset += (ulong)CircularParamSize;

                                odsWrap.SetCircularParamBuffer(param, CircularParamSize);
                                odsWrap.ReadInfoCicularParam(ref circularFileParamHeader);
                                // The data region starts at sector size × start sector, for
                                // example 512 × 8 = 4096 bytes into the stream.
                                circularDataOffset = (ulong)(circularFileParamHeader.nSectorSize * circularFileParamHeader.nFileStartSector);
                                circularFiletotalSize = circularFileParamHeader.nTotalFileSize;

                                // The cursor is used only after at least one write loop. It is
                                // taken relative to the data region and rounded up to a whole
                                // frame of 4-byte values across all channels. For example, 1024
                                // elements × 2 channels give 8192-byte frames, so a cursor 20,000
                                // bytes in has remainder 3616 and becomes 24,576. A cursor that
                                // was rounded is logged.
                                if (circularFileParamHeader.nCurWriteLoop > 0) {
                                    var singleframeSize = (ulong)(4 * circularFileParamHeader.nElemSize * circularFileParamHeader.nChannelNum);
                                    var fileoffset = circularFileParamHeader.nCurFileOffset - circularDataOffset;
                                    var modulo = fileoffset % singleframeSize;

                                    if (modulo != 0) {
                                        curfileOffset = singleframeSize * (fileoffset / singleframeSize) + singleframeSize;
                                    }
                                    else {
                                        curfileOffset = singleframeSize * (fileoffset / singleframeSize);
                                    }

                                    if (curfileOffset != fileoffset) {
                                        Utility.Log(new Exception(string.Format("The circular file({0}) cursor has been changed.{1}-{2}={3}", this.localFileName, fileoffset, curfileOffset, (int)fileoffset - (int)curfileOffset)));
                                    }
                                }
                                // A failure in InitConverter is only logged, and the parameter
                                // block is not parsed again because the flag is already set.
                                try {
                                    isCircularParamReady = true;
                                    var astfxVersion = new Version(this.AtfxExportVersion);
                                    if (odsWrap.InitConverter(Path.Combine(Path.GetDirectoryName(this.localFileName), Path.GetFileNameWithoutExtension(this.localFileName)), infoBuffer, odsInfoSize, param, CircularParamSize, BUFFER_SIZE, astfxVersion.Major >= 2)) {
                                        odsWrap.StartConvert();
                                    }
                                } catch (Exception ex) {
                                    Utility.Log(ex);
                                }
                            }
                        }
                    }
                }

                // Skips whatever lies between the consumed blocks and the data region, across as
                // many calls as needed. For example, with 3000 bytes consumed and the region at
                // 4096, 1096 bytes are dropped once that many are buffered. circularDataBegin
                // turns true only when abortOffset reaches the region exactly.
                if (isCircularRecord && isCircularParamReady && !circularDataBegin) {
                    if (abortOffset < circularDataOffset) {
                        if ((ulong)cbConvertBuffer.Size > circularDataOffset - abortOffset) {
                            var skipsize = (int)(circularDataOffset - abortOffset);
                            cbConvertBuffer.Skip(skipsize, true);
                            abortOffset += (ulong)skipsize;
                        } else {
                            var skipsize = cbConvertBuffer.Size;
                            cbConvertBuffer.Skip(cbConvertBuffer.Size, true);
                            abortOffset += (ulong)skipsize;
                        }
                    }

                    if (abortOffset == circularDataOffset) {
                        circularDataBegin = true;
                    }
                }

                // Until parsing is done, or until a circular record reaches its data, the chunk is
                // only buffered.
                if (!isHeaderReady || !isInfoReady) return writeSize;
                else if (isCircularRecord && !circularDataBegin) return writeSize;

                // tempfileSize is the length of valid data; bytes beyond it in the final block are
                // not converted. Records that reach here with nReserved2 above 0 can only be
                // versions 4 or 6, because the file-mode switch takes the others. For versions
                // below 800, the length is then nReserved3 read as an unsigned 32-bit value.
                long tempfileSize = totalLength;
                if (!isCircularRecord && odsHeader.nReserved2 > 0 && odsHeader.nVersion < 800) {
                    byte[] tempbuffer = BitConverter.GetBytes(odsHeader.nReserved3);
                    tempfileSize = BitConverter.ToUInt32(tempbuffer, 0);
                }

                if (cbConvertBuffer.Size >= BUFFER_SIZE) {
                    if (recBuffer == null) {
                        recBuffer = new byte[BUFFER_SIZE];
                    }
                    // Converts whole blocks; after this loop, fewer than BUFFER_SIZE bytes remain
                    // buffered.
                    while (cbConvertBuffer.Size >= BUFFER_SIZE) {
                        //当为循环记录且数据区起始地址不为0时，需要处理处理边界数据
                        if (isCircularRecord && !IsStartAtZero && curfileOffset - saveTempBufferSize != 0) {
                            // Bytes before the cursor go to the temp file first, at most one block
                            // per pass, until saveTempBufferSize reaches curfileOffset. For
                            // example, a 24,576-byte cursor saves 24,576 bytes before any
                            // conversion, and the loop condition is rechecked after each pass.
                            int putCount = (curfileOffset - saveTempBufferSize) > (ulong)BUFFER_SIZE ? BUFFER_SIZE : (int)(curfileOffset - saveTempBufferSize);
                            byte[] buffer = new byte[putCount];
                            cbConvertBuffer.Get(buffer, 0, buffer.Length);
                            SaveTempBuffer(buffer);
                            continue;
                        }

                        // blockEnd is the stream position just after the block about to be taken:
                        // writeOffset minus the bytes that will still be buffered afterwards.
                        long blockEnd = writeOffset - (cbConvertBuffer.Size - BUFFER_SIZE);
                        bool halfEmpty = blockEnd >= tempfileSize;
                        // For example, with tempfileSize 100 MiB and the block ending at 103 MiB,
                        // count is 5 MiB minus 3 MiB, which is 2 MiB of valid bytes.
                        var count = halfEmpty ? Convert.ToInt32(BUFFER_SIZE - (blockEnd - tempfileSize)) : BUFFER_SIZE;
                        // For a circular record with a moved cursor, the valid part of the block
                        // that crosses tempfileSize is kept in boundaryBuffer instead of being
                        // converted. Only the first such block is kept.
                        if (isCircularRecord && !IsStartAtZero && halfEmpty) {
                            cbConvertBuffer.Get(recBuffer, 0, BUFFER_SIZE);
                            if (boundaryBuffer == null && count > 0) {
                                boundaryBuffer = new byte[count];//为了避免二次赋值,就必须在这里做判断
                                Array.Copy(recBuffer, boundaryBuffer, count);
                            }
                        } else {
                            cbConvertBuffer.Get(recBuffer, 0, BUFFER_SIZE);
                            // A negative count means the whole block lies past the valid data, and
                            // nothing is converted. The flag marks the block that crosses the end.
                            // A nonzero return from the converter is reported, but conversion
                            // continues.
                            if (count >= 0) {
                                if (odsWrap.ConvertWriteEx(recBuffer, count, halfEmpty ? 1 : 0, saveEfficiency: 0) != 0) {
                                    status.IsError = true;
                                    status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_LocalcolumnError");
                                    OnStatusNotify();
                                }
                            }
                        }
                    }
                }

                // End of stream. For a circular record with a moved cursor, the valid tail becomes
                // boundaryBuffer if no block captured it, and the remaining bytes before the
                // cursor are saved. Then the tail followed by the saved bytes is fed to the
                // converter in blocks of up to BUFFER_SIZE, with the last one flagged as final.
                if (writeOffset == totalLength) {
                    if (isCircularRecord && !IsStartAtZero) {
                        if (boundaryBuffer == null) {
                            // When no earlier block supplied it, the tail size is the buffered
                            // bytes minus those past tempfileSize and minus those still due for
                            // the temp file.
                            int count = (int)(curfileOffset - saveTempBufferSize);
                            boundaryBuffer = new byte[cbConvertBuffer.Size - (writeOffset - tempfileSize) - count];
                        }
                        if (curfileOffset - saveTempBufferSize != 0) {
                            byte[] buffer = new byte[(int)(curfileOffset - saveTempBufferSize)];
                            cbConvertBuffer.Get(buffer, 0, buffer.Length);
                            SaveTempBuffer(buffer);
                        }
                        cbConvertBuffer.Get(boundaryBuffer, 0, boundaryBuffer.Length);
                        saveTempBufferSize += (ulong)boundaryBuffer.Length;
                        // saveTempBufferSize now counts the tail plus the saved bytes, and
                        // ReadTempBuffer counts it down to zero.
                        while (saveTempBufferSize != 0) {
                            var readSize = Math.Min((int)saveTempBufferSize, BUFFER_SIZE);
                            var halfEmpty = (int)saveTempBufferSize > BUFFER_SIZE ? 0 : 1;
                            var buffer = ReadTempBuffer(readSize);
                            if (odsWrap.ConvertWriteEx(buffer, readSize, halfEmpty, saveEfficiency: 0) != 0) {
                                status.IsError = true;
                                status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_LocalcolumnError");

                                OnStatusNotify();
                            }
                        }
                    } else {
                        // Otherwise the remaining valid bytes are converted as the final block.
                        // For example, 3 MiB buffered with writeOffset 1 MiB past tempfileSize
                        // converts 2 MiB.
                        if (cbConvertBuffer.Size > 0) {
                            int count = Convert.ToInt32(cbConvertBuffer.Size - (writeOffset - tempfileSize));
                            if(count >= 0) {
                                recBuffer = new byte[count];
                                cbConvertBuffer.Get(recBuffer, 0, count);
                                if (odsWrap.ConvertWriteEx(recBuffer, count, 1, saveEfficiency: 0) != 0) {
                                    status.IsError = true;
                                    status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_LocalcolumnError");
                                    OnStatusNotify();
                                }
                            }
                        }
                    }
                   
                    // The buffer is released before the XML is built, so a later call in
                    // conversion mode would find no buffer.
                    cbConvertBuffer.Clear(true);
                    cbConvertBuffer = null;
                    recBuffer = null;

                    try {
                        // The XML builder is chosen by the major part of AtfxExportVersion, the
                        // same test used for InitConverter. An exception is logged and reported,
                        // and the converter is released in every case.
                        if (!hasError) {
                            Version astfxVersion = new Version(this.AtfxExportVersion);
                            if (astfxVersion.Major >= 2) {
                                GenerateATFXFileEx(needCombine: true, localInfoes: null, is4g: false, initOffset: odsInfoSize);
                            } else {
                                GenerateATFXFile();
                            }
                            Trace.WriteLine("Generate atfx file done:" + Path.GetFileName(this.localFileName));
                        } else {
                            status.IsError = true;
                            status.Message = RecordingManager.Manager.GetResourceString("StreamRecording_LocalcolumnError");
                            OnStatusNotify();
                        }
                    } catch (Exception ex) {
                        Utility.Log(ex);
                        status.IsError = true;
                        status.Message = ex.Message;
                        OnStatusNotify();
                    } finally {
                        lock (uninitializeLock) {
                            if (odsWrap != null) {
                                odsWrap.Uninitialize();
                                odsWrap = null;
                            }
                        }
                    }
                } else if (hasError) {
                    // Before the end of the stream, an error releases the converter after
                    // FreeConvert and returns 0. The message defaults to the local-column error
                    // text.
                    status.IsError = true;
                    if (string.IsNullOrEmpty(errorString)) {
                        errorString = RecordingManager.Manager.GetResourceString("StreamRecording_LocalcolumnError");
                    }
                    status.Message = errorString;
                    OnStatusNotify();
                    lock (uninitializeLock) {
                        if (odsWrap != null) {
                            odsWrap.FreeConvert();
                            odsWrap.Uninitialize();
                            odsWrap = null;
                        }
                    }
                    return 0;
                }
                return writeSize;
            }
        }

        /// <summary>
        /// Writes the chunk, looping while Position shows bytes left. The return value counts loop
        /// passes rather than bytes. After an exception the stream is moved back to where the chunk
        /// began and -1 is returned; with no open stream the result is 0.
        /// </summary>
        private int WriteStream(byte[] DataBuf, int WriteSize) {
            long CurrPos;
            int tempSize = 0;
            int ReturnVal = 0;
            if (mDataStream != null) {
                long PreviousPos = mDataStream.Position;
                try {
                    while (WriteSize > 0) {
                        CurrPos = mDataStream.Position;
                        mDataStream.Write(DataBuf, tempSize, WriteSize);
                        tempSize = (int)(mDataStream.Position - CurrPos);
                        WriteSize -= tempSize;
                        ReturnVal++;
                    }
                } catch {
                    mDataStream.Seek(PreviousPos, SeekOrigin.Begin);
                    return -1;
                }
            }
            return ReturnVal;
        }

        /// <summary>
        /// Writes a chunk at saveTempBufferSize in the temp file, creating the file on first use,
        /// and passes the seek position as an int. Once the saved size reaches curfileOffset, the
        /// writer is closed.
        /// </summary>
        private bool SaveTempBuffer(byte[] buffer) {
            if (bw == null) {
                bw = new BinaryWriter(new FileStream(tempPath, FileMode.OpenOrCreate));
            }
            bw.Seek((int)saveTempBufferSize, SeekOrigin.Begin);
            bw.Write(buffer);
            saveTempBufferSize += (ulong)buffer.Length;
            if (saveTempBufferSize >= curfileOffset) {
                bw.Close();
                bw.Dispose();
                bw = null;
            }
            return true;
        }

        /// <summary>
        /// Returns the next size bytes for replay and counts saveTempBufferSize down by size. The
        /// first call puts boundaryBuffer in front and fills the rest from the temp file, then
        /// drops boundaryBuffer; later calls read only the file. When the count reaches zero, the
        /// reader is closed and the file deleted. Any exception yields null.
        /// </summary>
        private byte[] ReadTempBuffer(int size) {
            if (bw != null) {
                bw.Close();
                bw.Dispose();
                bw = null;
            }
            string path = tempPath;
            try {
                if (br == null) {
                    br = new BinaryReader(new FileStream(path, FileMode.Open));
                }
                if (!Utility.IsCollectionNullOrEmpty(boundaryBuffer)) {
                    saveTempBufferSize -= (ulong)size;
                    byte[] buffer = new byte[size];
                    //有可能buffersize小于size
                    if (size > boundaryBuffer.Length) {
                        boundaryBuffer.CopyTo(buffer, 0);
                        br.ReadBytes(size - boundaryBuffer.Length).CopyTo(buffer, boundaryBuffer.Length);
                    } else {
                        boundaryBuffer.CopyTo(buffer, 0);
                    }
                    boundaryBuffer = null;
                    return buffer;
                }
                saveTempBufferSize -= (ulong)size;
                return br.ReadBytes(size);
            } catch(Exception) {
                return null;
            } finally {
                if (saveTempBufferSize == 0 && System.IO.File.Exists(path)) {
                    br.Close();
                    System.IO.File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Same as Dispose; the volume rollover in Write calls it to close the current file.
        /// </summary>
        public void Uninitialize() {
            this.Dispose();
        }

        /// <summary>
        /// Reports only when both a callback and a status object were given, and returns the status
        /// either way.
        /// </summary>
        private ExportStatus updateExportStatus(string msg, ref ExportStatus statusExport, ref Action<ExportStatus> delStatusExport) {
            if (delStatusExport != null && statusExport != null) {
                statusExport.ExportInformation = msg;
                delStatusExport(statusExport);
            }
            return statusExport;
        }

        /// <summary>
        /// Releases the converter, closes the stream and clears the buffer. Each field is set to
        /// null afterwards, so a second call releases nothing more.
        /// </summary>
        public void Dispose() {
            if (odsWrap != null) {
                odsWrap.Uninitialize();
                odsWrap = null;
            }
            if (mDataStream != null) {
                mDataStream.Close();
                mDataStream = null;
            }
            if (cbConvertBuffer != null) {
                cbConvertBuffer.Clear(true);
                cbConvertBuffer = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
