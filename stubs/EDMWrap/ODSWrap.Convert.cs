// Stand-in for ODSWrap, the program's native converter library (EDMWrap), which is not part of
// this project: the converter, written here in C#.
//
// RecordExporter hands it the recording's data as it streams in (everything after the ODS info
// block, and for circular recordings after the data start), in blocks, through ConvertWriteEx.
// The data is a run of frames. A frame is the X and Y AoLocalColumn headers (104 bytes each; Y
// names the submatrix and measurement quantity) and then number_of_rows float32 values of that
// submatrix. Files of version 4, 6, 112 and 113 (read without headers by GenerateATFXFileEx) and
// circular recordings (frames of 4 * nElemSize * nChannelNum bytes) have no headers: their frames
// follow the submatrices in turn, those with frames (circular: the first nChannelNum, of
// nElemSize values each).
//
// The values of submatrix i are written to "<filePath>.<i>.dat" as they come. Combining then
// appends those files, in submatrix order, to "<filePath>.dat", so that each channel's values lie
// in one piece (the layout GenerateATFXFile points the ATFX at); in the split layout (is4g) the
// "<filePath>.<i>.dat" files stay the data files. In the version 2 layout (isVersion2) the data
// file is the info block followed by the data exactly as it came (the layout GenerateATFXFileEx
// points at). GetLocalInfoes tells per submatrix with frames how many frames of what size were
// written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Common;

namespace EDMWrap
{
    public partial class ODSWrap : IDisposable
    {
        private static readonly int ColumnSize = Marshal.SizeOf(typeof(AoLocalColumnDSP));

        private string basePath;
        private bool isVersion2;
        private bool hasFrameHeaders;
        private bool isConverting;
        private AoSubmatrixDSP[] convertSubmatrices;
        private AoLocalColumnDSP[] convertLocalColumns;
        private AoMesurementQuantityDSP[] convertMeaQuantities;
        private List<int> headerlessOrder;
        private int headerlessFrameSize;
        private int headerlessNext;
        private byte[] pending = new byte[0];
        private int pendingSize;
        private FileStream[] snipStreams;
        private FileStream dataStream;
        private SortedDictionary<int, LocalInfo> localInfos = new SortedDictionary<int, LocalInfo>();
        private bool combine4g;

        public bool InitConverter(string filePath, byte[] info, int infoSize, int bufferSize, bool isVersion2)
        {
            return InitConverter(filePath, info, infoSize, null, 0, bufferSize, isVersion2);
        }

        /// <summary>
        /// Prepares the conversion of one recording into the data file(s) named after filePath (a
        /// path without extension). False if the info block can't be read.
        /// </summary>
        public bool InitConverter(string filePath, byte[] info, int infoSize, byte[] circularParam, int circularParamSize, int bufferSize, bool isVersion2)
        {
            Uninitialize();
            if (string.IsNullOrEmpty(filePath) || info == null) return false;
            byte[] infoCopy = new byte[Math.Min(infoSize, info.Length)];
            Array.Copy(info, infoCopy, infoCopy.Length);
            SetODSBuffer(infoCopy, infoCopy.Length);
            ODSFileHeader header = new ODSFileHeader();
            ChannelTableHeader chnHeader = new ChannelTableHeader();
            if (!ReadInfoHeader(ref header) || !ReadInfoChannelTableHeader(ref chnHeader)) return false;
            int size = CalcODSInfoSize(ref header, ref chnHeader);
            if (size > infoCopy.Length) return false;
            convertSubmatrices = new AoSubmatrixDSP[header.nSubMatrix_TotalNum];
            convertLocalColumns = new AoLocalColumnDSP[header.nSubMatrix_TotalNum];
            convertMeaQuantities = new AoMesurementQuantityDSP[header.nAoMesQuantity_TotalNum];
            if (!ReadInfoSubMatrices(ref convertSubmatrices) || !ReadInfoIndependentLocalColumns(ref convertLocalColumns)
                || !ReadInfoMeasurementQuantities(ref convertMeaQuantities)) return false;

            bool isCircular = circularParam != null;
            hasFrameHeaders = !isCircular && header.nVersion != 4 && header.nVersion != 6 && header.nVersion != 112 && header.nVersion != 113;
            headerlessOrder = new List<int>();
            headerlessFrameSize = 0;
            if (isCircular)
            {
                CircularFileParamHeader param = new CircularFileParamHeader();
                SetCircularParamBuffer(circularParam, circularParamSize);
                ReadInfoCicularParam(ref param);
                for (int i = 0; i < convertSubmatrices.Length && i < param.nChannelNum; i++) headerlessOrder.Add(i);
                headerlessFrameSize = (int)param.nElemSize;
            }
            else if (!hasFrameHeaders)
            {
                for (int i = 0; i < convertSubmatrices.Length; i++)
                {
                    if (convertSubmatrices[i].number_of_columns > 0) headerlessOrder.Add(i);
                }
            }

            try
            {
                basePath = filePath;
                this.isVersion2 = isVersion2;
                snipStreams = new FileStream[convertSubmatrices.Length];
                if (isVersion2)
                {
                    dataStream = new FileStream(basePath + ".dat", FileMode.Create, FileAccess.Write);
                    dataStream.Write(infoCopy, 0, size);
                }
            }
            catch (Exception)
            {
                Uninitialize();
                return false;
            }
            return true;
        }

        public void StartConvert()
        {
            isConverting = basePath != null;
        }

        /// <summary>
        /// Converts the size bytes of buffer (halfEmpty 1: the block reaches the end of the
        /// recording, and only its size bytes are data). Bytes of a frame that isn't complete yet
        /// wait for the next block; a frame still incomplete at the end is left out. Returns 0, or
        /// -1 on a frame that names no submatrix of the info block, or when no conversion is
        /// running. saveEfficiency (how the native library paces its disk writes) changes nothing
        /// here.
        /// </summary>
        public int ConvertWriteEx(byte[] buffer, int size, int halfEmpty, int saveEfficiency)
        {
            if (!isConverting || buffer == null || size < 0 || size > buffer.Length) return -1;
            try
            {
                // The version 2 layout is written as it came; its frames are only counted, and a
                // wrong one stops the counting without failing the block.
                if (isVersion2) dataStream.Write(buffer, 0, size);
                if (pending.Length < pendingSize + size) Array.Resize(ref pending, pendingSize + size);
                Array.Copy(buffer, 0, pending, pendingSize, size);
                pendingSize += size;
                int used = 0;
                int result = 0;
                while (result == 0)
                {
                    int frameBytes = ConvertFrame(pending, used, pendingSize - used, out result);
                    if (frameBytes == 0) break;
                    used += frameBytes;
                }
                Array.Copy(pending, used, pending, 0, pendingSize - used);
                pendingSize -= used;
                return isVersion2 ? 0 : result;
            }
            catch (IOException)
            {
                return -1;
            }
        }

        public void StopConvertThread()
        {
            isConverting = false;
            CloseStreams();
        }

        /// <summary>
        /// Starts combining the submatrix files into "&lt;filePath&gt;.dat"; with is4g they stay
        /// apart.
        /// </summary>
        public bool BeginCombine(bool is4g)
        {
            if (basePath == null) return false;
            isConverting = false;
            CloseSnipStreams();
            combine4g = is4g;
            if (is4g || isVersion2) return true;
            try
            {
                dataStream = new FileStream(basePath + ".dat", FileMode.Create, FileAccess.Write);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends the values of submatrix submatrixIndex to the data file.
        /// </summary>
        public bool CombineSnip(int submatrixIndex)
        {
            if (basePath == null || convertSubmatrices == null || submatrixIndex < 0 || submatrixIndex >= convertSubmatrices.Length) return false;
            if (combine4g || isVersion2) return true;
            if (dataStream == null) return false;
            string snipPath = SnipPath(submatrixIndex);
            if (!File.Exists(snipPath)) return true;
            try
            {
                using (FileStream snip = new FileStream(snipPath, FileMode.Open, FileAccess.Read))
                {
                    snip.CopyTo(dataStream);
                }
                File.Delete(snipPath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void EndCombine()
        {
            CloseStreams();
        }

        public void CombineAll(bool is4g)
        {
            if (!BeginCombine(is4g)) return;
            for (int i = 0; i < convertSubmatrices.Length; i++)
            {
                CombineSnip(i);
            }
            EndCombine();
        }

        /// <summary>
        /// The number of submatrices that received frames.
        /// </summary>
        public int GetDataFileCount()
        {
            return localInfos.Count;
        }

        /// <summary>
        /// One entry per submatrix with frames, in submatrix order: its frame count and size, the
        /// bytes of its values, and the X and Y headers of its first frame.
        /// </summary>
        public void GetLocalInfoes(ref LocalInfo[] localInfoes)
        {
            if (localInfoes == null || localInfoes.Length < localInfos.Count) localInfoes = new LocalInfo[localInfos.Count];
            int i = 0;
            foreach (LocalInfo info in localInfos.Values)
            {
                localInfoes[i++] = info;
            }
        }

        /// <summary>
        /// Drops the conversion: the files written so far are deleted.
        /// </summary>
        public void FreeConvert()
        {
            isConverting = false;
            CloseStreams();
            if (basePath == null || convertSubmatrices == null) return;
            for (int i = 0; i < convertSubmatrices.Length; i++)
            {
                if (File.Exists(SnipPath(i))) File.Delete(SnipPath(i));
            }
            if (File.Exists(basePath + ".dat")) File.Delete(basePath + ".dat");
            basePath = null;
        }

        public void Uninitialize()
        {
            isConverting = false;
            CloseStreams();
            basePath = null;
            convertSubmatrices = null;
            convertLocalColumns = null;
            convertMeaQuantities = null;
            pending = new byte[0];
            pendingSize = 0;
            headerlessNext = 0;
            localInfos.Clear();
        }

        public void Dispose()
        {
            Uninitialize();
        }

        /// <summary>
        /// Converts the frame at offset if it is all there: its values go to the submatrix file
        /// (version 2 layout: it is only counted). Returns its size in bytes, or 0 if it is not
        /// complete (or is wrong: result -1).
        /// </summary>
        private int ConvertFrame(byte[] data, int offset, int count, out int result)
        {
            result = 0;
            AoLocalColumnDSP localX = new AoLocalColumnDSP();
            AoLocalColumnDSP localY = new AoLocalColumnDSP();
            int sub;
            int headerSize = 0;
            if (hasFrameHeaders)
            {
                headerSize = 2 * ColumnSize;
                if (count < headerSize) return 0;
                byte[] header = new byte[headerSize];
                Array.Copy(data, offset, header, 0, headerSize);
                ReadFrame(header, headerSize, ref localX, ref localY);
                sub = localY.submatrix;
            }
            else
            {
                if (headerlessOrder.Count == 0)
                {
                    result = count > 0 ? -1 : 0;
                    return 0;
                }
                sub = headerlessOrder[headerlessNext];
            }
            if (sub < 0 || sub >= convertSubmatrices.Length)
            {
                result = -1;
                return 0;
            }
            int frameSize = hasFrameHeaders || headerlessFrameSize <= 0 ? convertSubmatrices[sub].number_of_rows : headerlessFrameSize;
            if (frameSize <= 0)
            {
                result = -1;
                return 0;
            }
            if (count < headerSize + frameSize * 4) return 0;
            if (!hasFrameHeaders)
            {
                localX = convertLocalColumns[sub];
                localY = HeaderlessLocalY(sub);
                headerlessNext = (headerlessNext + 1) % headerlessOrder.Count;
            }

            if (!isVersion2)
            {
                if (snipStreams[sub] == null) snipStreams[sub] = new FileStream(SnipPath(sub), FileMode.Create, FileAccess.Write);
                snipStreams[sub].Write(data, offset + headerSize, frameSize * 4);
            }
            AddFrame(sub, frameSize, localX, localY);
            return headerSize + frameSize * 4;
        }

        private void AddFrame(int sub, int frameSize, AoLocalColumnDSP localX, AoLocalColumnDSP localY)
        {
            LocalInfo info;
            if (!localInfos.TryGetValue(sub, out info))
            {
                info = new LocalInfo();
                info.SubmatrixIndex = sub;
                info.FrameSize = frameSize;
                info.LocalX = localX;
                info.LocalY = localY;
            }
            info.FrameCount++;
            info.DataComponentFileSize += frameSize * 4L;
            localInfos[sub] = info;
        }

        /// <summary>
        /// The Y column of a frame without headers: float values of the measurement quantity that
        /// carries the submatrix's label (else the one of the same index) in that submatrix.
        /// </summary>
        private AoLocalColumnDSP HeaderlessLocalY(int sub)
        {
            AoLocalColumnDSP localY = new AoLocalColumnDSP();
            localY.sequenceType = seq_rep_enum.@explicit;
            localY.raw_datatype = _DataType.DT_FLOAT;
            localY.submatrix = sub;
            localY.measurement_quantity = sub;
            for (int i = 0; i < convertMeaQuantities.Length; i++)
            {
                if (convertMeaQuantities[i].Label == convertSubmatrices[sub].Label)
                {
                    localY.measurement_quantity = i;
                    break;
                }
            }
            return localY;
        }

        private string SnipPath(int submatrixIndex)
        {
            return string.Format("{0}.{1}.dat", basePath, submatrixIndex);
        }

        private void CloseSnipStreams()
        {
            if (snipStreams == null) return;
            for (int i = 0; i < snipStreams.Length; i++)
            {
                if (snipStreams[i] != null)
                {
                    snipStreams[i].Dispose();
                    snipStreams[i] = null;
                }
            }
        }

        private void CloseStreams()
        {
            CloseSnipStreams();
            if (dataStream != null)
            {
                dataStream.Dispose();
                dataStream = null;
            }
        }
    }
}
