/*
 * Merges the split pieces of a recording (.datx, .ods and .ext files with base names in one
 * folder) into combined .dat, .ods and .ext files, one output folder per run of consecutive split
 * numbers, and can pass those folders on for ATFX export. CombineDRDFiles groups files via
 * FindMissingSplits, then for each index range calls CombineODSFiles, CombineDATXFiles and, when
 * every piece has extract data, CombineEXTFiles, which needs the ODS info size CombineDATXFiles
 * returns. On an exception it falls back to GenerateDRDFilesOnlyDATX. Byte offsets are sums of
 * marshaled struct sizes and header counts; progress lives in shared fields and failures in
 * errorMSG.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;


namespace ALMELIX.Reader
{
    public partial class DRDConverter
    {
        /// <summary>
        /// A public delegate field, not an event; every caller checks it for null before invoking
        /// it. The sender argument varies: the file count, an output path or the folder list.
        /// </summary>
        public EventHandler<ProgressArgs> ReportProgress;

        /// <summary>
        /// Holds the message of the last failure. It is set just before a method returns null or
        /// false and is not cleared on success, so read it only after a failed call.
        /// </summary>
        private string errorMSG = "";
        public string ErrorMSG
        {
            get { return errorMSG; }
            set { errorMSG = value; }
        }

        /// <summary>
        /// Replacement labels written into the submatrix and measurement-quantity records of
        /// combined files, indexed by signal-channel position. The list holds eight entries, for
        /// positions 0 to 7.
        /// </summary>
        private List<string> correctSubMatrixLabels = new List<string> { "436831", "436832", "436833", "436834", "436835", "436836", "436837", "436838" };

        /// <summary>
        /// Progress state shared by all combine and convert methods. Each processed file adds step
        /// to percentProgress, and the methods also set percentProgress to fixed values such as 5,
        /// 65 and 100 at milestones.
        /// </summary>
        private int percentProgress = 0;
        private int step = 0;

        /// <summary>
        /// Payload of ReportProgress: Percentage carries the running percentProgress and Message
        /// names the current stage.
        /// </summary>
        public class ProgressArgs : EventArgs
        {
            public int Percentage { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Status callback that ConvertDATATFXFileSimple passes to the export.
        /// </summary>
        private Action<EDM.RecordingInterface.ExportStatus> delStatus2;

        /// <summary>
        /// Returns the output folder paths, one per contiguous split range, or null with errorMSG
        /// set. fileFolder is a list of file paths filtered by substring, so any name containing
        /// ".ods" counts as an ODS file. onlyDATX skips ODS and EXT merging and rebuilds the .ods
        /// from the combined .dat. mergeAll skips the split analysis and merges every .datx into
        /// one folder. File order follows the array as given.
        /// </summary>
        public List<string> CombineDRDFiles(string[] fileFolder, bool onlyDATX = false, bool mergeAll = false)
        {
            if (fileFolder == null)
            {
                errorMSG = "The selected folder for combination is empty or null.";
                return null;
            }

            string[] totalFiles = fileFolder.Where(file => file.Contains(".datx") || file.Contains(".ods") || file.Contains(".ext")).ToArray();
            string[] datxFiles = fileFolder.Where(file => file.Contains(".datx")).ToArray();
            string[] odsFiles = fileFolder.Where(file => file.Contains(".ods")).ToArray();
            string[] extFiles = fileFolder.Where(file => file.Contains(".ext")).ToArray();

            //stops combination if there are no files or no datx files in the folder provided
            if (totalFiles.Length == 0 || datxFiles.Length == 0)
            {
                errorMSG = "The selected folder for combination is empty or does not contain any .datx files.";
                return null;
            }

            // commonFileNames holds base names without extension, in input order. Later methods
            // rebuild each path as commonFilePath + name + extension, so indexes into this list
            // are the file indexes used everywhere.
            List<string> commonFileNames = new List<string>();
            string commonFilePath = "";

            //make a list of file names that don't contain the file's extension
            for (int i = 0; i < datxFiles.Length; i++)
            {
                // Paths are split on the directory separator. The folder is taken from the first .datx
                // file, so every file is assumed to share that folder.
                string[] fileNameArr = datxFiles[i].Split(new string[] { Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.None);
                // Only the first path sets the folder: every segment but the last is joined back
                // with trailing separators. For example, C:\rec\a.datx gives the folder C:\rec\
                // and the name a.
                if (i == 0)
                    for (int j = 0; j < fileNameArr.Length - 1; j++)
                        commonFilePath += fileNameArr[j] + Path.DirectorySeparatorChar;

                commonFileNames.Add(Path.ChangeExtension(fileNameArr[fileNameArr.Length - 1], null));
            }

            // Only .datx files are counted. The .ods and .ext files are opened later by base name,
            // so each name needs its own .ods, and its .ext unless onlyDATX, in the same folder.
            int totalFileCount = datxFiles.Length;

            if (!AvailableSpace(commonFileNames, commonFilePath))
            {
                errorMSG = "Not enough space in current directory.";
                return null;
            }

            //identifies where there a split numbers that are not in increasing incrementation.
            //makes the splits for combination
            List<List<int>> splits = new List<List<int>> { new List<int>() { 0, totalFileCount } };
            // Each inner list holds flat pairs [start, end] of split numbers as half-open ranges.
            // With mergeAll the single pair [0, totalFileCount] covers every file.
            if (!mergeAll) splits = FindMissingSplits(totalFileCount, commonFileNames, commonFilePath);

            List<int> splitValues = new List<int>();
            int startIndex = 0;
            List<string> newSplitFiles = new List<string>();

            for (int i = 0; i < splits.Count; i++)
            {
                // One Recording_N folder per group of files sharing guid.Data1, numbered from 1.
                string recordFolder = commonFilePath + "Recording_" + (i + 1) + Path.DirectorySeparatorChar;

                for (int j = 0; j < splits[i].Count; j = j + 2)
                {
                    // The folder name uses the range's first base name and the 1-based range: pair
                    // [0, 3] with name a gives a_1-3. startIndex then advances by the range's file
                    // count, so the next range is named after its own first file.
                    string newFolderForSplit = recordFolder + commonFileNames[startIndex] + "_" + (splits[i][j] + 1) + "-" + splits[i][j + 1];
                    // splitValues flattens every pair in creation order. Pair k is therefore at
                    // indexes 2k and 2k+1 and lines up with newSplitFiles[k] in the loop below.
                    splitValues.Add(splits[i][j]);
                    splitValues.Add(splits[i][j + 1]);
                    Directory.CreateDirectory(newFolderForSplit + Path.DirectorySeparatorChar);
                    newSplitFiles.Add(newFolderForSplit);

                    startIndex = startIndex + splits[i][j + 1] - splits[i][j];
                }
            }

            #region Combine Functions & Steps
            try
            {
                percentProgress = 5;
                if (ReportProgress != null) ReportProgress(totalFileCount, new ProgressArgs { Percentage = percentProgress, Message = "File paths prep completed. Starting ODS combining." });

                //calculate the step of the percentage progress for each file. 95% is used as the maximum,
                //the end is reported as 100%
                bool containsEXT = false;
                // containsEXT is true only when every base name has a non-empty .ext; otherwise no
                // .ext output is written at all.
                if (!onlyDATX) containsEXT = CountEXTFileSizes(totalFileCount, commonFileNames, commonFilePath);
                // Integer division spreads about 95 percent over three passes per file and range.
                // Ten files in one folder give 95/10 = 9, /3 = 3. Without EXT only two passes run,
                // so the file count is weighted by two thirds: 95/(10*0.667) = 14.25, /3 = 4.75,
                // floored to 4. With more than 95 files the EXT branch yields 0.
                if (containsEXT) step = (95 / totalFileCount) / 3 / newSplitFiles.Count;
                else step = (int)(Math.Floor((95.00 / (totalFileCount * 0.6666666666666666)) / 3.00 / newSplitFiles.Count));

                // combinedIndex and currentEndDATX bound the half-open index range [combinedIndex,
                // currentEndDATX) into commonFileNames for the current folder. Both advance by
                // each range's file count, so ranges are taken back to back in list order.
                int combinedIndex = 0;
                int currentEndDATX = 0;
                startIndex = 0;
                for (int i = 0; i < newSplitFiles.Count; i++)
                {
                    // Output files take the base name of the range's first file. startIndex still
                    // points at that file when the names are built and is advanced just after.
                    string newFileDAT = newSplitFiles[i] + Path.DirectorySeparatorChar + commonFileNames[startIndex] + ".dat";
                    string newFileODS = newSplitFiles[i] + Path.DirectorySeparatorChar + commonFileNames[startIndex] + ".ods";
                    string newFileEXT = newSplitFiles[i] + Path.DirectorySeparatorChar + commonFileNames[startIndex] + ".ext";

                    int start = splitValues[i * 2];
                    int end = splitValues[(i * 2) +1];
                    int difference = end - start;
                    currentEndDATX += difference;
                    startIndex += difference;

                    if (onlyDATX)
                    {
                        if (!GenerateDRDFilesOnlyDATX(newFileDAT, combinedIndex, currentEndDATX, commonFileNames, commonFilePath))
                        {
                            errorMSG = "Exception has occurred during combining only DATX files and generating the necessary files.";
                            return null;
                        }
                    }
                    else
                    {
                        //This sections takes care of combining the ods files, datx files, and ext files. Uses its own progress percentage updates
                        CombineODSFiles(newFileODS, combinedIndex, currentEndDATX, commonFileNames, commonFilePath);
                        // The ODS result is not used. CombineDATXFiles returns the ODS info size
                        // of the last .datx in the range, which CombineEXTFiles needs as the base
                        // of the combined trailer's ulDataLength.
                        int odsFileSize = CombineDATXFiles(newFileDAT, combinedIndex, currentEndDATX, commonFileNames, commonFilePath);
                        // EXT output is produced only when .ext paths were passed in and every
                        // piece has non-empty extract data.
                        if (extFiles.Length != 0 & containsEXT) CombineEXTFiles(newFileEXT, combinedIndex, currentEndDATX, commonFileNames, commonFilePath, odsFileSize);
                    }
                    combinedIndex += difference;
                }

                percentProgress = 100;
                if (ReportProgress != null) ReportProgress(totalFileCount, new ProgressArgs { Percentage = percentProgress, Message = "All ods, datx, ext files combined." });
                return newSplitFiles;
                    
            }
            catch (Exception ex)
            {
                // Any exception in the main pass restarts every folder from scratch in only-DATX
                // mode. The combine methods open outputs with FileMode.Create, so files already
                // written are overwritten.
                errorMSG = "Exception has occurred during combining DRD files. Switching to only combining DATX files and generating the necessary files. Exception message: " + ex.Message;

                int combinedIndex = 0;
                int currentEndDATX = 0;
                startIndex = 0;
                bool returnCheck = true;
                for (int i = 0; i < newSplitFiles.Count; i++)
                {
                    string newFileDAT = newSplitFiles[i] + Path.DirectorySeparatorChar + commonFileNames[startIndex] + ".dat";

                    int start = splitValues[i * 2];
                    int end = splitValues[(i * 2) + 1];
                    int difference = end - start;
                    currentEndDATX += difference;
                    startIndex += difference;

                    // Every folder is attempted even after one fails; &= keeps the result false
                    // once any folder fails.
                    returnCheck &= GenerateDRDFilesOnlyDATX(newFileDAT, combinedIndex, currentEndDATX, commonFileNames, commonFilePath);

                    combinedIndex += difference;
                }

                // A folder that fails makes the whole fallback fail.
                if (returnCheck) return newSplitFiles;
                else
                {
                    errorMSG = "Exception has occurred during combining only DATX files and generating the necessary files. Exception message: " + ex.Message;
                    return null;
                }
            }
            #endregion
        }

        #region DATX & ODS Files
        /// <summary>
        /// Builds a combined .dat for indexes [minIndex, maxIndex), then a matching .ods made only
        /// of the leading ODS info bytes of that .dat, without local info records. Returns false on
        /// any exception, including division by zero when maxIndex is 0 and the size check below.
        /// Progress is reset to 5 and later 65, so it restarts for each folder.
        /// </summary>
        private bool GenerateDRDFilesOnlyDATX(string outputFileDAT, int minIndex, int maxIndex, List<string> commonFileNames, string commonFilePath)
        {
            #region Struct Sizes
            //similar sectioning to combining ODS & DATX methods.
            //uses same methods to create the ODS file
            int nOdsFileHeaderLen = Marshal.SizeOf(typeof(tagOdsFileHeader));
            int nDatHeaderLen = Marshal.SizeOf(typeof(_tDATNHeader));
            int nAoSubmatrixLen = Marshal.SizeOf(typeof(AoSubmatrix));
            int nLocalInfoLen = Marshal.SizeOf(typeof(LOCALINFO));
            int nChannelTableHeaderLen = Marshal.SizeOf(typeof(CHANNELTABLEHEADER));
            int nChannelTableElemLen = Marshal.SizeOf(typeof(tagChannelTableElem));
            int nChannelTableElemSpiderLen = Marshal.SizeOf(typeof(CHANNELTABLEELEMSPIDER));
            int nAoMesurementQuantityLen = Marshal.SizeOf(typeof(AoMesurementQuantity));
            int nAoQuantityLen = Marshal.SizeOf(typeof(AoQuantity));
            int nAoUnitLen = Marshal.SizeOf(typeof(AoUnit));
            int nAoPhysicalDimensionLen = Marshal.SizeOf(typeof(AoPhysicalDimension));
            int nAoLocalColumnLen = Marshal.SizeOf(typeof(AoLocalColumn));
            int odsSize = 0;
            #endregion

            try
            {
                // The DATX step spreads 45 percent over maxIndex with integer division: maxIndex 9
                // gives 45/9 = 5, /3 = 1 per file. Indexes above 45 give 0.
                percentProgress = 5;
                if (ReportProgress != null) ReportProgress(outputFileDAT, new ProgressArgs { Percentage = percentProgress, Message = "Only DATX file conversion prep complete." });

                //progress step for combining the datx files
                step = (45 / maxIndex) / 3;

                //Fill in DATX 
                CombineDATXFiles(outputFileDAT, minIndex, maxIndex, commonFileNames, commonFilePath);

                percentProgress = 65;
                if (ReportProgress != null) ReportProgress(outputFileDAT, new ProgressArgs { Percentage = percentProgress, Message = "Creating ODS file." });

                //Create ODS file using datx file
                int channelTableElemSize;
                // The .ods is written beside the .dat with the same base name.
                string outputODSFile = Path.ChangeExtension(outputFileDAT, ".ods");

                using (FileStream fileStreamOutputODS = new FileStream(outputODSFile, FileMode.Create, FileAccess.Write))
                {
                    // CombineDATXFiles leaves out the 80-byte .datx header, so the combined .dat
                    // starts with the first file's ODS header and is read from offset 0 here.
                    using (FileStream fileStream = new FileStream(outputFileDAT, FileMode.Open, FileAccess.ReadWrite))
                    {
                        int checkOffset = nOdsFileHeaderLen;
                        tagOdsFileHeader sHeader = ReadByteToStruct<tagOdsFileHeader>(fileStream, 0, checkOffset);
                        CHANNELTABLEHEADER sChannelTableHeader = ReadByteToStruct<CHANNELTABLEHEADER>(fileStream, checkOffset, nChannelTableHeaderLen);

                        if (sHeader.nVersion < 10) { channelTableElemSize = nChannelTableElemLen * sChannelTableHeader.nTotalChannelNum; }
                        else { channelTableElemSize = nChannelTableElemSpiderLen * sChannelTableHeader.nTotalChannelNum; }

                        //total bytes size of current ods file
                        odsSize = CalcODSInfoSize(sHeader, sChannelTableHeader);
                        // A negative or oversized byte count from corrupt header fields throws
                        // before the copy, and the catch turns that into false.
                        if (odsSize < 0 || odsSize > fileStream.Length)
                            throw new InvalidDataException("The ODS info size read from the file exceeds the file length.");

                        fileStream.Seek(0, SeekOrigin.Begin);
                        fileStreamOutputODS.Seek(0, SeekOrigin.Begin);
                        // Copies exactly the sections counted by CalcODSInfoSize into the new
                        // .ods. The sample data after them stays only in the .dat.
                        byte[] odsByte = new byte[odsSize];
                        fileStream.Read(odsByte, 0, odsSize);
                        fileStreamOutputODS.Write(odsByte, 0, odsSize);

                        fileStream.Close();
                    }

                    fileStreamOutputODS.Close();
                }

                percentProgress = 100;
                if (ReportProgress != null) ReportProgress(outputFileDAT, new ProgressArgs { Percentage = percentProgress, Message = "ODS file created. Only DATX conversion completed." });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the byte length of the ODS info block from its header counts. 480 and 496 are
        /// the two channel-entry sizes, 336 the ODS header and 32 the channel table header.
        /// Example: version 10 with 2 channels, 2 measurement quantities, 2 quantities, 2 units, 1
        /// dimension and 2 submatrices gives 992 + 512 + 272 + 304 + 32 + 328 + 208 + 336 + 32 =
        /// 3016.
        /// </summary>
        private int CalcODSInfoSize(tagOdsFileHeader m_pHeader, CHANNELTABLEHEADER m_pChannelHeader)
        {
            int nODSIfNum = 0;
            if (m_pHeader.nVersion < 10)
                nODSIfNum += 480 * m_pChannelHeader.nTotalChannelNum;
            else
                nODSIfNum += 496 * m_pChannelHeader.nTotalChannelNum;
            nODSIfNum += m_pHeader.nAoMesQuantity_TotalNum * 256;
            nODSIfNum += m_pHeader.nAoQuantity_TotalNum * 136;
            nODSIfNum += m_pHeader.nAoUnit_TotalNum * 152;
            nODSIfNum += m_pHeader.nPhys_dimention_TotalNum * 32;
            nODSIfNum += m_pHeader.nSubMatrix_TotalNum * 164;
            // A second per-submatrix term of 104 bytes, the marshaled size of one AoLocalColumn.
            nODSIfNum += m_pHeader.nSubMatrix_TotalNum * 104;
            nODSIfNum += 336;
            nODSIfNum += 32;
            return nODSIfNum;
        }

        /// <summary>
        /// True only when each of the first totalFileCount base names has an .ext of non-zero
        /// length. A missing or unopenable file returns false at once. Opening with ReadWrite also
        /// needs write access to each file.
        /// </summary>
        private bool CountEXTFileSizes(int totalFileCount, List<string> commonFileNames, string commonFilePath)
        {
            int countEXT = 0;
            for (int i = 0; i < totalFileCount; i++)
            {
                string newFileEXT = commonFilePath +  commonFileNames[i] + ".ext";

                try
                {
                    using (FileStream fileStream = new FileStream(newFileEXT, FileMode.Open, FileAccess.ReadWrite))
                    {
                        if (fileStream.Length != 0) countEXT++;
                        fileStream.Close();
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return (countEXT == totalFileCount);
        }

        //Checks if the selected folder has enough space for combination
        private bool AvailableSpace(List<string> commonFileNames, string commonFilePath)
        {
            // Free space is taken from the drive holding the shared folder. TotalFreeSpace ignores
            // per-user quotas, unlike the AvailableFreeSpace used in ConvertDATATFXFile.
            DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(commonFilePath));
            double filesSize = 0;

            //includes one ods file in calculation
            bool odsOnce = true;
            FileInfo fileInfo;
            for (int i = 0; i < commonFileNames.Count; i++)
            {
                //get file sizes for .datx, .ext, and .ods
                string currentFileName = commonFilePath + commonFileNames[i];

                if (File.Exists(currentFileName + ".datx"))
                {
                    fileInfo = new FileInfo(currentFileName + ".datx");
                    filesSize += fileInfo.Length;
                }
                if (File.Exists(currentFileName + ".ext"))
                {
                    fileInfo = new FileInfo(currentFileName + ".ext");
                    filesSize += fileInfo.Length;
                }
                // odsOnce stays true until a non-empty .ods is counted, so one .ods size at most
                // enters the estimate. Empty ones add 0 and do not end the search.
                if (File.Exists(currentFileName + ".ods") & odsOnce)
                {
                    fileInfo = new FileInfo(currentFileName + ".ods");
                    filesSize += fileInfo.Length;
                    if (fileInfo.Length != 0) odsOnce = false;
                }
            }

            // The estimate is the input size: all .datx and .ext files plus one .ods. The
            // comparison is strict, so equal sizes fail.
            return (filesSize < driveInfo.TotalFreeSpace);
        }

        //Reads the selected folder for missing splits in the datx files.
        private List<List<int>> FindMissingSplits(int totalFileCount, List<string> commonFileNames, string commonFilePath)
        {
            //get size of .datx header; each .datx file should having a starting split number
            //in the _tDATNHeader. Check if the guid is the same and split numbers are in incremental
            //order. If split numbers are not numbered correctly, then check which files the surrounding ones
            //use for combination.
            int nDatxFileHeaderLen = Marshal.SizeOf(typeof(_tDATNHeader));
            // validSplits gets one list of splitNum values per run of consecutive files whose
            // .datx guid.Data1 matches. A run ends when a file's Data1 differs from the run's
            // first file.
            List<List<int>> validSplits = new List<List<int>>();
            List<int> currentSplitGroup = new List<int>();
            bool finished = false;
            int start = 0;
            _tDATNHeader firstDatHeader = new _tDATNHeader();

            //loop of finding split groups
            do
            {
                //searching current split group
                for (int i = start; i < totalFileCount; i++)
                {
                    string fileLocation = commonFilePath + commonFileNames[i] + ".datx";
                    // Each .datx is opened with ReadWrite even though only its header is read, so
                    // a read-only file throws here.
                    using (FileStream fileStreamRead = new FileStream(fileLocation, FileMode.Open, FileAccess.ReadWrite))
                    {
                        byte[] datHeaderByteFirst = new byte[nDatxFileHeaderLen];
                        fileStreamRead.Seek(0, SeekOrigin.Begin);
                        fileStreamRead.Read(datHeaderByteFirst, 0, nDatxFileHeaderLen);

                        GCHandle handleDAT = GCHandle.Alloc(datHeaderByteFirst, GCHandleType.Pinned);
                        _tDATNHeader datHeader = (_tDATNHeader)Marshal.PtrToStructure(handleDAT.AddrOfPinnedObject(), typeof(_tDATNHeader));
                        handleDAT.Free();

                        if (i == 0) firstDatHeader = datHeader;
                        // A Data1 change or the last file closes the current group. On a change
                        // the loop breaks with start = i, so the outer do-while rescans file i and
                        // it becomes the first member of the next group. Example: Data1 A,A,A,B,B
                        // with splits 1,2,3,1,2 gives groups [1,2,3] and [1,2].
                        if (firstDatHeader.guid.Data1 != datHeader.guid.Data1 || ((i + 1) == totalFileCount))
                        {
                            if (firstDatHeader.guid.Data1 == datHeader.guid.Data1 && ((i + 1) == totalFileCount))
                                currentSplitGroup.Add((int)datHeader.splitNum);
                            validSplits.Add(currentSplitGroup);
                            // When the very last file begins a new group, it is added as a
                            // one-element group here, because no later pass reads it.
                            if(firstDatHeader.guid.Data1 != datHeader.guid.Data1 && (i + 1) == totalFileCount)
                            {
                                currentSplitGroup = new List<int>();
                                currentSplitGroup.Add((int)datHeader.splitNum);
                                validSplits.Add(currentSplitGroup);
                            }
                            start = i;
                            firstDatHeader = datHeader;
                            currentSplitGroup = new List<int>();
                            break;
                        }
                        else
                            currentSplitGroup.Add((int)datHeader.splitNum);

                        fileStreamRead.Close();
                    }
                }

                // Stops after a group closes at the final file. After a Data1 change earlier,
                // start is below totalFileCount - 1 and scanning resumes from there.
                if ((start + 1) == totalFileCount) finished = true;
            } while (!finished);

            List<List<int>> validSplitRanges = new List<List<int>>();
            foreach (List<int> each in validSplits)
            {
                // A repeated split number in any group disables the analysis. The result is one
                // range over all files, the same as mergeAll.
                if (each.Count != each.Distinct().Count())
                {
                    //duplicate numbers present, return just one split
                    validSplitRanges.Add(new List<int> { 0, totalFileCount });
                    return validSplitRanges;
                }

            }

            //check for range splits
            validSplitRanges = new List<List<int>>();
            // Turns each group into flat [first - 1, last] pairs, one per run of consecutive
            // numbers. Example: [1,2,4,5] becomes [0,2,3,5] and [1,2,3] becomes [0,3]. end - start
            // is the run's file count, which is what CombineDRDFiles advances by.
            int startRangeNumber = 0;
            foreach (List<int> each in validSplits)
            {
                List<int> validSplitRange = new List<int>();
                for (int i = 0; i < each.Count; i++)
                {
                    if (i == 0) // starting number
                    {
                        //there must always be at least 1 number
                        startRangeNumber = each[i];
                    }
                    if (i != each.Count - 1) // not last index
                    {
                        //split not in a range
                        if (each[i] + 1 != each[i + 1])
                        {
                            validSplitRange.Add(startRangeNumber - 1);
                            validSplitRange.Add(each[i]);
                            startRangeNumber = each[i + 1];
                        }
                    }
                    else
                    {
                        validSplitRange.Add(startRangeNumber - 1);
                        validSplitRange.Add(each[i]);
                    }
                }
                validSplitRanges.Add(validSplitRange);
            }

            return validSplitRanges;
        }

        /// <summary>
        /// Reads byteSize bytes at fileStartPos and marshals them into one T through a pinned
        /// buffer. If fewer bytes are available, the unread part of the buffer stays zero.
        /// </summary>
        private T ReadByteToStruct<T>(FileStream fileStream, int fileStartPos, int byteSize) where T : struct
        {
            byte[] sHeaderBytes = new byte[byteSize];
            fileStream.Seek(fileStartPos, SeekOrigin.Begin);
            fileStream.Read(sHeaderBytes, 0, byteSize);

            GCHandle handle = GCHandle.Alloc(sHeaderBytes, GCHandleType.Pinned);
            T sHeader = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return sHeader;
        }

        /// <summary>
        /// Reads arraySize consecutive records of singleStructSize bytes each. The bounds check
        /// uses long arithmetic, so a large count cannot overflow before the comparison. A count of
        /// zero returns an empty array. One unmanaged buffer the size of one record is reused for
        /// every element and freed at the end.
        /// </summary>
        private T[] ReadByteToStruct<T>(FileStream fileStream, int fileStartPos, int singleStructSize, int arraySize) where T : struct
        {
            if (arraySize < 0 || fileStartPos < 0 || (arraySize > 0 && fileStartPos + (long)arraySize * singleStructSize > fileStream.Length))
                throw new InvalidDataException("The structure count read from the file exceeds the file length.");

            int readByteSize = arraySize * singleStructSize;
            byte[] readBytes = new byte[readByteSize];
            fileStream.Seek(fileStartPos, SeekOrigin.Begin);
            fileStream.Read(readBytes, 0, readByteSize);

            //this array is what is returned at the end, and will contain all converted structures.
            T[] storedStructs = new T[arraySize];

            IntPtr intPtr = Marshal.AllocHGlobal(singleStructSize);
            for (int i = 0; i < arraySize; i++)
            {
                //this copies the information needed for conversion; the source is the read bytes, sourceIndex is the start point,
                //target is the previously allocated intPtr. startIndex is where intPtr will start to be converted in. Length is
                //length copying from target.
                Marshal.Copy(readBytes, (i * singleStructSize), intPtr, singleStructSize);
                storedStructs[i] = (T)Marshal.PtrToStructure(intPtr, typeof(T));
            }

            Marshal.FreeHGlobal(intPtr);
            return storedStructs;
        }

        /* Combines the ODS files of a split recording into one valid ODS file. The first valid ODS file is copied, then the number of columns
           in the submatrices, the submatrix and measurement quantity labels and the local info are corrected to cover all combined files.
           */
        private bool CombineODSFiles(string outputFileODS, int minIndex, int maxIndex, List<string> commonFileNames, string commonFilePath)
        {
            #region Struct Sizes
            int nOdsFileHeaderLen = Marshal.SizeOf(typeof(tagOdsFileHeader));
            int nAoSubmatrixLen = Marshal.SizeOf(typeof(AoSubmatrix));
            int nLocalInfoLen = Marshal.SizeOf(typeof(LOCALINFO));
            int nChannelTableHeaderLen = Marshal.SizeOf(typeof(CHANNELTABLEHEADER));
            int nChannelTableElemLen = Marshal.SizeOf(typeof(tagChannelTableElem));
            int nChannelTableElemSpiderLen = Marshal.SizeOf(typeof(CHANNELTABLEELEMSPIDER));
            int nAoMesurementQuantityLen = Marshal.SizeOf(typeof(AoMesurementQuantity));
            int nAoQuantityLen = Marshal.SizeOf(typeof(AoQuantity));
            int nAoUnitLen = Marshal.SizeOf(typeof(AoUnit));
            int nAoPhysicalDimensionLen = Marshal.SizeOf(typeof(AoPhysicalDimension));
            int channelTableElemSize; //sizeof(tagChannelTableElem) * nTotalChannelNum
            #endregion

            int[] paddingSpace = new int[128];
            for (int i = 0; i < paddingSpace.Length; i++) { paddingSpace[i] = 0; }

            int localInfoSize = 0;
            ulong dataLengthTotal = 0;
            // Local info of the first valid file, room for 64 channels. These records are written
            // back at the end with the combined data size and frame counts.
            LOCALINFO[] ldLocalInfo = new LOCALINFO[64];
            // After the first valid file this refers to that file's own submatrix array, and later
            // files add their column counts into it.
            AoSubmatrix[] saveAoSub = new AoSubmatrix[32];
            // Stays true until a file is copied to the output. A skipped file leaves it true, so
            // the next file becomes the base.
            bool firstODS = true;
            int odsIfSize = 0;
            int calcChData = 0;
            int currentSubMatrixSize = 0;
            int currentMesQuanSize = 0;
            Guid comparisonGuid = new Guid();
            int nSubMatrixTotalNum = 0;
            int subMatrixStart = 0;

            using (FileStream fileStreamOutputODS = new FileStream(outputFileODS, FileMode.Create, FileAccess.Write))
            {
                for (int i = minIndex; i < maxIndex; i++)
                {
                    int nCalChData = 0;
                    string currentFileODS = commonFilePath + commonFileNames[i] + ".ods";
                    using (FileStream fileStream = new FileStream(currentFileODS, FileMode.Open, FileAccess.ReadWrite))
                    {
                        //prep for checking if this is not a corrupted/empty file; sometimes they can be truncated to 0kb
                        int checkOffset = nOdsFileHeaderLen;
                        tagOdsFileHeader sHeader = ReadByteToStruct<tagOdsFileHeader>(fileStream, 0, checkOffset);

                        // A file counts as valid only with a non-empty Name, a non-zero version
                        // and a guid other than the default. A truncated or zero-length file reads
                        // as a zeroed header and fails all three tests.
                        bool continueLoop = sHeader.Name != "" && sHeader.nVersion != 0 && sHeader.guid != comparisonGuid;
                        // An invalid file is skipped unless it is the last in the range, because
                        // the last iteration does the write-back. In that case it still runs, but
                        // its submatrices are not read and its local info is not used.
                        if (!continueLoop && i != maxIndex-1)
                        {
                            //if fail, go to next file
                            fileStream.Close();
                            continue;
                        }

                        // The submatrix count comes from the first valid file and is used for
                        // every later file, so all pieces are expected to share it.
                        if (firstODS) nSubMatrixTotalNum = sHeader.nSubMatrix_TotalNum;

                        CHANNELTABLEHEADER sChannelTableHeader = ReadByteToStruct<CHANNELTABLEHEADER>(fileStream, checkOffset, nChannelTableHeaderLen);

                        //determine which struct to read based on sHeader version number
                        if (sHeader.nVersion < 10) { channelTableElemSize = nChannelTableElemLen * sChannelTableHeader.nTotalChannelNum; }
                        else { channelTableElemSize = nChannelTableElemSpiderLen * sChannelTableHeader.nTotalChannelNum; }

                        checkOffset += nChannelTableHeaderLen; //go to start of channel table elem

                        if (sHeader.nVersion < 10)
                        {
                            tagChannelTableElem[] sChannelTableElem = ReadByteToStruct<tagChannelTableElem>(fileStream, checkOffset, nChannelTableElemLen, sChannelTableHeader.nTotalChannelNum);
                        }
                        else
                        {
                            CHANNELTABLEELEMSPIDER[] sChannelTableElem = ReadByteToStruct<CHANNELTABLEELEMSPIDER>(fileStream, checkOffset, nChannelTableElemSpiderLen, sChannelTableHeader.nTotalChannelNum);
                            // Counts signal channels (non-zero nChannelType). Only version 10+
                            // entries have this field, so older files leave nCalChData at 0 and
                            // get no label or local-info changes.
                            for (int j = 0; j < sChannelTableElem.Length; j++) { if (sChannelTableElem[j].nChannelType != 0) nCalChData++; }
                        }

                        // Skips the channel entries, physical dimensions, units and quantities by
                        // count times record size, landing on the measurement quantities.
                        checkOffset += (channelTableElemSize +                                    //go to Phys_Dimension
                                        sHeader.nPhys_dimention_TotalNum 
                                        * nAoPhysicalDimensionLen +                             //go to Aounit
                                        sHeader.nAoUnit_TotalNum 
                                        * nAoUnitLen +                                          //go to Aoquantity
                                        sHeader.nAoQuantity_TotalNum 
                                        * nAoQuantityLen);                                      //go to Aomesquantity
                        int mesQuantStart = checkOffset;
                        currentMesQuanSize = sHeader.nAoMesQuantity_TotalNum * nAoMesurementQuantityLen;
                        AoMesurementQuantity[] aoMesQuant = ReadByteToStruct<AoMesurementQuantity>(fileStream, checkOffset, nAoMesurementQuantityLen, sHeader.nAoMesQuantity_TotalNum);
                        checkOffset += currentMesQuanSize; //go to submatrix

                        // subMatrixStart and the submatrix array come from valid files only. An
                        // invalid last file gets an empty array, and writing uses the offset saved
                        // from the last valid file.
                        if (continueLoop || firstODS) subMatrixStart = checkOffset;
                        currentSubMatrixSize = nSubMatrixTotalNum * nAoSubmatrixLen;
                        AoSubmatrix[] aoSubmatrix = (continueLoop || firstODS)
                            ? ReadByteToStruct<AoSubmatrix>(fileStream, checkOffset, nAoSubmatrixLen, nSubMatrixTotalNum)
                            : new AoSubmatrix[nSubMatrixTotalNum];
                        // saveAoSub becomes the same array instance. On the first file the
                        // inequality check below is therefore false, and its columns are not added
                        // twice.
                        if (firstODS)
                        {
                            saveAoSub = new AoSubmatrix[nSubMatrixTotalNum];
                            saveAoSub = aoSubmatrix;
                        }

                        //determine where to end ODS file
                        odsIfSize = CalcODSInfoSize(sHeader, sChannelTableHeader);

                        //size of the local info section that follows the ODS info
                        if (continueLoop) localInfoSize = (int)fileStream.Length - odsIfSize;

                        //local info only takes into account the channels that have signals
                        if (firstODS) calcChData = nCalChData;
                        // Local info records follow the ODS info. Their count is the first valid
                        // file's signal-channel count, and localInfoSize is the byte tail after
                        // odsIfSize. Example: a 4000-byte file with 3544 bytes of ODS info leaves
                        // 456 bytes, two 228-byte records.
                        LOCALINFO[] lnLocalInfo = new LOCALINFO[calcChData];
                        if (localInfoSize != 0 && continueLoop) { lnLocalInfo = ReadByteToStruct<LOCALINFO>(fileStream, odsIfSize, nLocalInfoLen, calcChData); }
                       
                        //first ods file is copied as a whole
                        if (firstODS)
                        {
                            // The whole first valid file, local info included, is copied. The
                            // later writes overwrite its measurement quantities, submatrices and
                            // local info in place.
                            fileStream.Seek(0, SeekOrigin.Begin);
                            fileStream.CopyTo(fileStreamOutputODS);

                            if (localInfoSize != 0) 
                            { 
                                //keep the local info of the first file
                                for (int j = 0; j< calcChData; j++)
                                {
                                    ldLocalInfo[j] = lnLocalInfo[j];
                                }
                            }

                            firstODS = false;
                        }

                        //other ODS files after the first need to be combined with first
                        if (continueLoop)
                        {
                            #region Combing ODS & submatrix
                            // Adds this file's columns per signal channel into the first file's
                            // records. Example: 100 columns in the first file and 120 in the
                            // second give 220.
                            if (saveAoSub != aoSubmatrix)
                            {
                                for (int j = 0; j < calcChData; j++)
                                {
                                    saveAoSub[j].number_of_columns = saveAoSub[j].number_of_columns + aoSubmatrix[j].number_of_columns;
                                }
                            }
                            // Every valid file, the first included, adds its channel 0
                            // m_ulDataSize. The total of channel 0 then becomes the data size of
                            // every channel.
                            if (localInfoSize != 0) dataLengthTotal += lnLocalInfo[0].m_ulDataSize;
                            #endregion
                        }

                        // Write-back happens once, on the last index. The measurement quantities
                        // come from the last file read and are written at that file's offsets,
                        // which line up with the output only when all pieces share one layout.
                        if (i == (maxIndex - 1)) // end of file, write all changed structs in file stream
                        {
                            #region Edit Output .ods File
                            for (int j = 0; j < nCalChData; j++)
                            {
                                // Labels are set to the fixed list for each signal channel counted
                                // in the last file.
                                if (saveAoSub[j].Label != correctSubMatrixLabels[j]) saveAoSub[j].Label = correctSubMatrixLabels[j];
                                if (aoMesQuant[j].Label != correctSubMatrixLabels[j]) aoMesQuant[j].Label = correctSubMatrixLabels[j];
                            }

                            //convert all struct arrays of BYTE to write to file stream
                            byte[] mesQArrayBytes = new byte[currentMesQuanSize];
                            // Each record is marshaled into one reused unmanaged buffer and then
                            // copied into its slot of the byte array.
                            IntPtr tempPointer = Marshal.AllocHGlobal(nAoMesurementQuantityLen);
                            for (int j = 0; j < sHeader.nAoMesQuantity_TotalNum; j++)
                            {
                                Marshal.StructureToPtr(aoMesQuant[j], tempPointer, true);
                                Marshal.Copy(tempPointer, mesQArrayBytes, j * nAoMesurementQuantityLen, nAoMesurementQuantityLen);
                            }
                            Marshal.FreeHGlobal(tempPointer);

                            byte[] subMatrixArrayBytes = new byte[currentSubMatrixSize];
                            tempPointer = Marshal.AllocHGlobal(nAoSubmatrixLen);
                            for (int j = 0; j < nSubMatrixTotalNum; j++)
                            {
                                Marshal.StructureToPtr(saveAoSub[j], tempPointer, true);
                                Marshal.Copy(tempPointer, subMatrixArrayBytes, j * nAoSubmatrixLen, nAoSubmatrixLen);
                            }
                            Marshal.FreeHGlobal(tempPointer);

                            // Sized to the last valid file's whole local-info tail. Bytes past the
                            // last rebuilt record stay zero and are written as such.
                            byte[] localInfoArrayBytes = new byte[localInfoSize];
                            if (localInfoSize != 0 && continueLoop)
                            {
                                tempPointer = Marshal.AllocHGlobal(nLocalInfoLen);
                                for (int j = 0; j < calcChData; j++)
                                {
                                    // Each record starts from the first file's copy, then takes
                                    // the summed data size and, as frame count, its channel's
                                    // combined column count.
                                    lnLocalInfo[j] = ldLocalInfo[j];
                                    lnLocalInfo[j].m_ulDataSize = dataLengthTotal;
                                    lnLocalInfo[j].m_dwFrameNum = (uint)saveAoSub[j].number_of_columns;
                                    Marshal.StructureToPtr(lnLocalInfo[j], tempPointer, true);
                                    Marshal.Copy(tempPointer, localInfoArrayBytes, j * nLocalInfoLen, nLocalInfoLen);
                                }
                                Marshal.FreeHGlobal(tempPointer);
                            }

                            //write the changed structs into the output ODS file
                            fileStreamOutputODS.Seek(mesQuantStart, SeekOrigin.Begin);
                            fileStreamOutputODS.Write(mesQArrayBytes, 0, currentMesQuanSize);

                            fileStreamOutputODS.Seek(subMatrixStart, SeekOrigin.Begin);
                            fileStreamOutputODS.Write(subMatrixArrayBytes, 0, currentSubMatrixSize);

                            //write the local info starting from the ODS info size
                            if (localInfoSize != 0 && continueLoop)
                            {
                                // Local info is written right after the ODS info, at the last
                                // file's odsIfSize.
                                fileStreamOutputODS.Seek(odsIfSize, SeekOrigin.Begin);
                                fileStreamOutputODS.Write(localInfoArrayBytes, 0, localInfoSize);
                            }
                            #endregion
                        }

                        fileStream.Close();
                    }

                    // Every input file, skipped or not, advances progress by one step.
                    percentProgress = percentProgress + step;
                    if (ReportProgress != null) ReportProgress(outputFileODS, new ProgressArgs { Percentage = percentProgress, Message = "Combining ODS files." });
                }

                fileStreamOutputODS.Close();
            }

            
            return true;
        }

        /* Combines datx files in order into one .dat file. The first file is copied without its datx header, the following files are appended
           without their datx header and ODS info. Also corrects the submatrix columns and labels in the combined file.
           */
        private int CombineDATXFiles(string outputFileDAT, int minIndex, int maxIndex, List<string> commonFileNames, string commonFilePath)
        {
            #region Struct Sizes
            int nOdsFileHeaderLen = Marshal.SizeOf(typeof(tagOdsFileHeader));
            int nDatHeaderLen = Marshal.SizeOf(typeof(_tDATNHeader));
            int nAoSubmatrixLen = Marshal.SizeOf(typeof(AoSubmatrix));
            int nLocalInfoLen = Marshal.SizeOf(typeof(LOCALINFO));
            int nChannelTableHeaderLen = Marshal.SizeOf(typeof(CHANNELTABLEHEADER));
            int nChannelTableElemLen = Marshal.SizeOf(typeof(tagChannelTableElem));
            int nChannelTableElemSpiderLen = Marshal.SizeOf(typeof(CHANNELTABLEELEMSPIDER));
            int nAoMesurementQuantityLen = Marshal.SizeOf(typeof(AoMesurementQuantity));
            int nAoQuantityLen = Marshal.SizeOf(typeof(AoQuantity));
            int nAoUnitLen = Marshal.SizeOf(typeof(AoUnit));
            int nAoPhysicalDimensionLen = Marshal.SizeOf(typeof(AoPhysicalDimension));
            int odsFileSize = 0;
            #endregion

            int validSubmatrixSize = 0;
            // Per-channel sum of number_of_columns over all files in the range, indexed by channel
            // position.
            int[] combinedValidSubmatrix = new int[128]; // based on maximum signal channels = 128
            for (int i = 0; i < combinedValidSubmatrix.Length; i++) { combinedValidSubmatrix[i] = 0; };
            ulong combinedLocalInfoSize = 0;
            LOCALINFO[] combinedLocalInfo = new LOCALINFO[64];

            using (FileStream fileStreamOutputDATX = new FileStream(outputFileDAT, FileMode.Create, FileAccess.Write))
            {
                for (int i = minIndex; i < maxIndex; i++)
                {
                    int nCalChData = 0;

                    string currentFileDATX = commonFilePath + commonFileNames[i] + ".datx";

                    using (FileStream fileStream = new FileStream(currentFileDATX, FileMode.Open, FileAccess.ReadWrite))
                    {
                        _tDATNHeader sDatHeader = ReadByteToStruct<_tDATNHeader>(fileStream, 0, nDatHeaderLen);

                        int checkOffset = nOdsFileHeaderLen;
                        // The ODS header follows the .datx header, so it is read at nDatHeaderLen.
                        // checkOffset holds just the header length here and becomes an absolute
                        // position on the next step.
                        tagOdsFileHeader sHeader = ReadByteToStruct<tagOdsFileHeader>(fileStream, nDatHeaderLen, checkOffset);

                        checkOffset += nDatHeaderLen;

                        CHANNELTABLEHEADER sChannelTableHeader = ReadByteToStruct<CHANNELTABLEHEADER>(fileStream, checkOffset, nChannelTableHeaderLen);

                        //determine which struct to read based on sHeader version number
                        int channelTableElemSize;
                        if (sHeader.nVersion < 10) { channelTableElemSize = nChannelTableElemLen * sChannelTableHeader.nTotalChannelNum; }
                        else { channelTableElemSize = nChannelTableElemSpiderLen * sChannelTableHeader.nTotalChannelNum; }

                        checkOffset += nChannelTableHeaderLen; //go to start of channel table elem

                        if (sHeader.nVersion < 10)
                        {
                            tagChannelTableElem[] sChannelTableElem = ReadByteToStruct<tagChannelTableElem>(fileStream, checkOffset, nChannelTableElemLen, sChannelTableHeader.nTotalChannelNum);
                        }
                        else
                        {
                            CHANNELTABLEELEMSPIDER[] sChannelTableElem = ReadByteToStruct<CHANNELTABLEELEMSPIDER>(fileStream, checkOffset, nChannelTableElemSpiderLen, sChannelTableHeader.nTotalChannelNum);
                            // determine how many valid signal channels there are, versus just channel info
                            for (int j = 0; j < sChannelTableElem.Length; j++) { if (sChannelTableElem[j].nChannelType != 0) nCalChData++; }
                        }

                        checkOffset += (channelTableElemSize + //go to Phys_Dimension
                                        sHeader.nPhys_dimention_TotalNum * nAoPhysicalDimensionLen + //go to Aounit
                                        sHeader.nAoUnit_TotalNum * nAoUnitLen + //go to Aoquantity
                                        sHeader.nAoQuantity_TotalNum * nAoQuantityLen); //go to Aomesquantity
                        int mesQuantStart = checkOffset;
                        int currentMesQuanSize = sHeader.nAoMesQuantity_TotalNum * nAoMesurementQuantityLen;
                        AoMesurementQuantity[] aoMesQuant = ReadByteToStruct<AoMesurementQuantity>(fileStream, checkOffset, nAoMesurementQuantityLen, sHeader.nAoMesQuantity_TotalNum);
                        checkOffset += currentMesQuanSize; //go to submatrix

                        int currentSubMatrixSize = sHeader.nSubMatrix_TotalNum * nAoSubmatrixLen;
                        AoSubmatrix[] aoSubmatrix = ReadByteToStruct<AoSubmatrix>(fileStream, checkOffset, nAoSubmatrixLen, sHeader.nSubMatrix_TotalNum);

                        #region ODS Info Size

                        //size of the ODS info that follows the datx header
                        odsFileSize = CalcODSInfoSize(sHeader, sChannelTableHeader);

                        #endregion

                        //utilize calcChData to determine how many times the block is read
                        int arrayLocationSize = 0;

                        // Number of channel positions whose columns are summed and whose labels
                        // are fixed. While validSubmatrixSize is 0 it is this file's
                        // signal-channel count.
                        if (validSubmatrixSize == 0) { arrayLocationSize = nCalChData; }
                        else arrayLocationSize = (validSubmatrixSize / nLocalInfoLen);

                        // The first file is copied from just after its .datx header, so its ODS
                        // info is kept. Later files skip both, so only their data is appended. The
                        // output therefore starts with an ODS header at offset 0.
                        if (i == minIndex) fileStream.Seek(nDatHeaderLen, SeekOrigin.Begin);
                        else fileStream.Seek(nDatHeaderLen + odsFileSize, SeekOrigin.Begin); // skips to datx data and skips ods file

                        // CopyTo reads from the current position to the end of the input and
                        // appends at the output's current position.
                        fileStream.CopyTo(fileStreamOutputDATX);

                        for (int j = 0; j < arrayLocationSize; j++)
                        {
                            // Columns are summed for every file, the first included. Example: 100,
                            // 120 and 80 columns give 300 for that channel.
                            combinedValidSubmatrix[j] += aoSubmatrix[j].number_of_columns;
                        }

                        if (i == maxIndex - 1) // end of file, write all changed structs in file stream
                        {
                            #region Edit Output .datx File
                            for (int j = 0; j < arrayLocationSize; j++)
                            {
                                // The last file's records are patched and written over the first
                                // file's ODS info in the output. They land on the right bytes only
                                // when all files in the range share the same layout.
                                if (aoSubmatrix[j].Label != correctSubMatrixLabels[j]) aoSubmatrix[j].Label = correctSubMatrixLabels[j];
                                if (aoMesQuant[j].Label != correctSubMatrixLabels[j]) aoMesQuant[j].Label = correctSubMatrixLabels[j];
                                aoSubmatrix[j].number_of_columns = combinedValidSubmatrix[j]; //only submatrix has a correct number of columns
                            }

                            //convert all struct arrays of BYTE to write to file stream
                            byte[] mesQArrayBytes = new byte[currentMesQuanSize];
                            IntPtr tempPointer = Marshal.AllocHGlobal(nAoMesurementQuantityLen);
                            for (int j = 0; j < sHeader.nAoMesQuantity_TotalNum; j++)
                            {
                                Marshal.StructureToPtr(aoMesQuant[j], tempPointer, true);
                                Marshal.Copy(tempPointer, mesQArrayBytes, j * nAoMesurementQuantityLen, nAoMesurementQuantityLen);
                            }
                            Marshal.FreeHGlobal(tempPointer);

                            byte[] subMatrixArrayBytes = new byte[currentSubMatrixSize];
                            tempPointer = Marshal.AllocHGlobal(nAoSubmatrixLen);
                            for (int j = 0; j < sHeader.nSubMatrix_TotalNum; j++)
                            {
                                Marshal.StructureToPtr(aoSubmatrix[j], tempPointer, true);
                                Marshal.Copy(tempPointer, subMatrixArrayBytes, j * nAoSubmatrixLen, nAoSubmatrixLen);
                            }
                            Marshal.FreeHGlobal(tempPointer);

                            //the output file has no datx header, so the offsets move back by its size
                            mesQuantStart = mesQuantStart - nDatHeaderLen;
                            fileStreamOutputDATX.Seek(mesQuantStart, SeekOrigin.Begin);
                            fileStreamOutputDATX.Write(mesQArrayBytes, 0, currentMesQuanSize);

                            // checkOffset still points at the submatrices in the input, so
                            // subtracting the header length gives their position in the output.
                            checkOffset = checkOffset - nDatHeaderLen;
                            fileStreamOutputDATX.Seek(checkOffset, SeekOrigin.Begin);
                            fileStreamOutputDATX.Write(subMatrixArrayBytes, 0, currentSubMatrixSize);
                            #endregion
                        }

                        fileStream.Close();
                    }

                    percentProgress = percentProgress + step;
                    if (ReportProgress != null) ReportProgress(outputFileDAT, new ProgressArgs { Percentage = percentProgress, Message = "Combining DATX files." });
                }

                fileStreamOutputDATX.Close();
            }
            
            // Returns the ODS info size of the last file, or 0 when the range is empty.
            return odsFileSize;
        }
        #endregion

        #region EXT Files
        /// <summary>
        /// Merges the .ext files of indexes [minIndex, maxIndex). For each channel with a non-zero
        /// length in its trailer, a file holds an EXTRACTHEAD, x data, an EXTRACTHEADY and y data,
        /// followed by a FILEEND trailer. The x and y bytes of each channel are gathered across
        /// files into in-memory buffers. They are written once, at the last index, with the first
        /// file's heads, the summed dwReduDataSize and a rebuilt trailer.
        /// </summary>
        private bool CombineEXTFiles(string outputFileEXT, int minIndex, int maxIndex, List<string> commonFileNames, string commonFilePath, int odsFileSize)
        {
            #region Structure Offsets & Sizes
            int nFileEndLen = Marshal.SizeOf(typeof(FILEEND));
            int nExtractHeadLen = Marshal.SizeOf(typeof(EXTRACTHEAD));
            int nExtractHeadYLen = Marshal.SizeOf(typeof(EXTRACTHEADY));
            #endregion

            // Each channel's x and y data is capped at 24 MiB across the whole range. The checks
            // below throw InvalidDataException before a read could go past that.
            int maxExtractDataBytes = 24 * 1024 * 1024;
            byte[][] extractDataArrays = new byte[128][];
            // Fill level of each buffer: index 2j for channel j's x data, 2j+1 for its y data.
            int[] extractDataArraysOffset = new int[256]; // x and y data offsets, 2 per channel
            Array.Clear(extractDataArraysOffset, 0, 256); // clears all data from the array.

            // ulDataLength starts at the ODS info size, and each file adds its own ulDataLength
            // minus that size, so the info block is counted once. Example: a base of 2000 with
            // files of 5000 and 6000 gives 2000 + 3000 + 4000 = 9000.
            FILEEND sFileEnd = new FILEEND
            {
                ulDataLength = (ulong)odsFileSize,
                ulExtDataLength = new ulong[128]
            };

            // Head records per channel position, room for 64 channels.
            EXTRACTHEAD[] combinedExtractHead = new EXTRACTHEAD[64];
            EXTRACTHEADY[] combinedExtractHeadY = new EXTRACTHEADY[64];
            uint limitSplitDW = 0;


            using (FileStream fileStreamOutputEXT = new FileStream(outputFileEXT, FileMode.Create, FileAccess.Write))
            {
                for (int i = minIndex; i < maxIndex; i++)
                {
                    string currentFileEXT = commonFilePath + commonFileNames[i] + ".ext";
                    using (FileStream fileStream = new FileStream(currentFileEXT, FileMode.Open, FileAccess.ReadWrite))
                    {
                        //skip empty ext files, otherwise read the file end of the current ext file
                        if (fileStream.Length == 0)
                        {
                            fileStream.Close();
                            continue;
                        }
                        byte[] fileEndByte = new byte[nFileEndLen];
                        // The trailer is the last Marshal.SizeOf(FILEEND) bytes; a file shorter
                        // than that makes this seek throw.
                        fileStream.Seek(fileStream.Length - nFileEndLen, SeekOrigin.Begin);
                        fileStream.Read(fileEndByte, 0, nFileEndLen);

                        GCHandle handle = GCHandle.Alloc(fileEndByte, GCHandleType.Pinned);
                        FILEEND currentFileEnd = (FILEEND)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FILEEND));
                        handle.Free();

                        int currentOffset = 0;
                        int countChData = 0;
                        // Channels with a zero length have no block in the file. The blocks of the
                        // others follow each other in channel order from offset 0, tracked by
                        // currentOffset.
                        for (int j = 0; j < currentFileEnd.ulExtDataLength.Length; j++)
                        {
                            if (currentFileEnd.ulExtDataLength[j] != 0)
                            {
                                sFileEnd.ulExtDataLength[j] += currentFileEnd.ulExtDataLength[j];

                                //array hold extract data bytes for selected channel. size is max block size of extract data, one each for x and y data
                                byte[] tempExtractDataArrayX = new byte[maxExtractDataBytes];
                                byte[] tempExtractDataArrayY = new byte[maxExtractDataBytes];

                                int xExtractDataBlockIndex = j * 2; // x information for block j
                                int yExtractDataBlockIndex = (j * 2) + 1; // y information for block j

                                //using block size of extract data
                                if (currentFileEnd.ulExtDataLength[j] < 32 || currentFileEnd.ulExtDataLength[j] > (ulong)fileStream.Length)
                                    throw new InvalidDataException("The extract data length read from the file is out of range.");
                                // A channel block is its heads plus equal x and y halves, and 24 +
                                // 8 = 32 bytes of heads are removed before halving. Example: a
                                // length of 4032 gives (4032 - 32) / 2 = 2000 bytes each.
                                int dataSize = (int)(currentFileEnd.ulExtDataLength[j] - 32) / 2; // -32 for end size
                                if (dataSize > maxExtractDataBytes - extractDataArraysOffset[xExtractDataBlockIndex] ||
                                    dataSize > maxExtractDataBytes - extractDataArraysOffset[yExtractDataBlockIndex])
                                    throw new InvalidDataException("The extract data length read from the file is out of range.");

                                //if this is the first piece of data, clear the extractDataArrays
                                if (i == minIndex)
                                {
                                    // Buffers are allocated only at the first index of the range,
                                    // so they start empty for each output file.
                                    extractDataArrays[xExtractDataBlockIndex] = new byte[maxExtractDataBytes];
                                    extractDataArrays[yExtractDataBlockIndex] = new byte[maxExtractDataBytes];
                                }

                                //temp arrays going to be editted and returned to extractDataArrays
                                extractDataArrays[xExtractDataBlockIndex].CopyTo(tempExtractDataArrayX, 0);
                                // The new arrays take the current buffer contents, the next piece
                                // is read in after the fill level, and then they replace the
                                // buffers. Each channel thus allocates two fresh 24 MiB arrays per
                                // file.
                                extractDataArrays[yExtractDataBlockIndex].CopyTo(tempExtractDataArrayY, 0);

                                byte[] extractHeadByte = new byte[nExtractHeadLen];

                                fileStream.Seek(currentOffset, SeekOrigin.Begin);
                                fileStream.Read(extractHeadByte, 0, nExtractHeadLen);

                                handle = GCHandle.Alloc(extractHeadByte, GCHandleType.Pinned);
                                // The first file's head is kept whole. Later files only add their
                                // dwReduDataSize, so nCh, dwReduCount, dwReduIndex and fBegin stay
                                // from the first.
                                EXTRACTHEAD extractHead = (EXTRACTHEAD)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(EXTRACTHEAD));
                                handle.Free();

                                //start of combined size is zero, thus it is equal to the first extract head of the channel data
                                if (i == minIndex) combinedExtractHead[j] = extractHead;
                                else combinedExtractHead[j].dwReduDataSize += extractHead.dwReduDataSize;

                                currentOffset += nExtractHeadLen; //go to extractData

                                fileStream.Seek(currentOffset, SeekOrigin.Begin);
                                fileStream.Read(tempExtractDataArrayX, extractDataArraysOffset[xExtractDataBlockIndex], dataSize);

                                currentOffset += dataSize;
                                extractDataArraysOffset[xExtractDataBlockIndex] += dataSize;
                                extractDataArrays[xExtractDataBlockIndex] = tempExtractDataArrayX;


                                //the combined EXTRACTHEADY is equal to the first extract head Y of the channel data
                                if (i == minIndex)
                                {
                                    // Only the first file's y head is stored, so the y fBegin
                                    // comes from the start of the range. Later y heads are stepped
                                    // over.
                                    byte[] extractHeadYByte = new byte[nExtractHeadYLen];

                                    fileStream.Seek(currentOffset, SeekOrigin.Begin);
                                    fileStream.Read(extractHeadYByte, 0, nExtractHeadYLen);

                                    handle = GCHandle.Alloc(extractHeadYByte, GCHandleType.Pinned);
                                    combinedExtractHeadY[j] = (EXTRACTHEADY)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(EXTRACTHEADY));
                                    handle.Free();
                                }

                                currentOffset += nExtractHeadYLen; //go to extractData

                                fileStream.Seek(currentOffset, SeekOrigin.Begin);
                                fileStream.Read(tempExtractDataArrayY, extractDataArraysOffset[yExtractDataBlockIndex], dataSize);

                                currentOffset += dataSize;
                                extractDataArraysOffset[yExtractDataBlockIndex] += dataSize;
                                extractDataArrays[yExtractDataBlockIndex] = tempExtractDataArrayY;

                                countChData++;
                            }
                        }

                        sFileEnd.ulDataLength += (currentFileEnd.ulDataLength - (ulong)odsFileSize);
                        // On the last index the gathered blocks are written one after another from
                        // offset 0, and the trailer follows them.
                        if (i == maxIndex - 1)
                        {
                            #region Combine All Structure Bytes to Bytes for File Writing

                            int totalCopiedLen = 0;

                            IntPtr tempPtr1 = Marshal.AllocHGlobal(nExtractHeadLen);

                            // Covers channel positions 0 to countChData - 1 of the last file and
                            // writes those whose length in the last file's trailer is non-zero.
                            for (int j = 0; j < countChData; j++)
                            {
                                if (currentFileEnd.ulExtDataLength[j] != 0)
                                {
                                    int xExtractDataBlockIndex = j * 2; // x information for block j
                                    int yExtractDataBlockIndex = (j * 2) + 1; // y information for block j

                                    //first write extract head x start block size
                                    byte[] extractHeadXArrayBytes = new byte[nExtractHeadLen];
                                    tempPtr1 = Marshal.AllocHGlobal(nExtractHeadLen);
                                    Marshal.StructureToPtr(combinedExtractHead[j], tempPtr1, true);
                                    Marshal.Copy(tempPtr1, extractHeadXArrayBytes, 0, nExtractHeadLen);
                                    Marshal.FreeHGlobal(tempPtr1);

                                    fileStreamOutputEXT.Seek(totalCopiedLen, SeekOrigin.Begin);
                                    fileStreamOutputEXT.Write(extractHeadXArrayBytes, 0, nExtractHeadLen);

                                    totalCopiedLen += nExtractHeadLen;

                                    //write extract body data x information
                                    if (extractDataArrays[xExtractDataBlockIndex] != null)
                                    {
                                        fileStreamOutputEXT.Seek(totalCopiedLen, SeekOrigin.Begin);
                                        // Only the filled part of each buffer is written, as given
                                        // by its fill level.
                                        fileStreamOutputEXT.Write(extractDataArrays[xExtractDataBlockIndex], 0, extractDataArraysOffset[xExtractDataBlockIndex]);
                                    }

                                    totalCopiedLen += extractDataArraysOffset[xExtractDataBlockIndex];

                                    //repeat process for y info
                                    byte[] extractHeadYArrayBytes = new byte[nExtractHeadYLen];
                                    tempPtr1 = Marshal.AllocHGlobal(nExtractHeadYLen);
                                    Marshal.StructureToPtr(combinedExtractHeadY[j], tempPtr1, true);
                                    Marshal.Copy(tempPtr1, extractHeadYArrayBytes, 0, nExtractHeadYLen);
                                    Marshal.FreeHGlobal(tempPtr1);

                                    fileStreamOutputEXT.Seek(totalCopiedLen, SeekOrigin.Begin);
                                    fileStreamOutputEXT.Write(extractHeadYArrayBytes, 0, nExtractHeadYLen);

                                    totalCopiedLen += nExtractHeadYLen;

                                    if (extractDataArrays[yExtractDataBlockIndex] != null)
                                    {
                                        fileStreamOutputEXT.Seek(totalCopiedLen, SeekOrigin.Begin);
                                        fileStreamOutputEXT.Write(extractDataArrays[yExtractDataBlockIndex], 0, extractDataArraysOffset[yExtractDataBlockIndex]);
                                    }

                                    totalCopiedLen += extractDataArraysOffset[yExtractDataBlockIndex];
                                }
                            }

                            #endregion

                            #region CreateFileEnd & Combined Struct Copying

                            //create FileEnd with the combined extract data lengths
                            sFileEnd.dwFlag = 0xFEDCBA98;
                            for (int j = 0; j < countChData; j++)
                            {
                                // Each written channel's length is rebuilt from its x fill level:
                                // both halves plus the heads. Example: 2000 bytes of x gives 2000
                                // * 2 + 24 + 8 = 4032.
                                sFileEnd.ulExtDataLength[j] = (ulong)(((extractDataArraysOffset[j * 2]) * 2) + nExtractHeadLen + nExtractHeadYLen); //row 0 x, 1 y, 2 x, 3 y, etc
                            }

                            byte[] endByte = new byte[nFileEndLen];

                            tempPtr1 = Marshal.AllocHGlobal(nFileEndLen);
                            Marshal.StructureToPtr(sFileEnd, tempPtr1, true);
                            Marshal.Copy(tempPtr1, endByte, 0, nFileEndLen);
                            Marshal.FreeHGlobal(tempPtr1);

                            fileStreamOutputEXT.Seek(totalCopiedLen, SeekOrigin.Begin);
                            fileStreamOutputEXT.Write(endByte, 0, nFileEndLen);

                            #endregion
                        }

                        fileStream.Close();
                    }

                    // Each input file, including a skipped empty one, advances progress by one
                    // step.
                    percentProgress = percentProgress + step;
                    if (ReportProgress != null) ReportProgress(outputFileEXT, new ProgressArgs { Percentage = percentProgress, Message = "Combining EXT files." });
                }

                fileStreamOutputEXT.Close();
            }

            return true;
        }
        #endregion

        #region Convert to ATFX

        /* Converts a combined DRD file to ATFX. Returns whether conversion was successful.
         */
        public bool ConvertDATATFXFile(List<string> fileFolder, Action<EDM.RecordingInterface.ExportStatus> delStatus, EDM.RecordingInterface.ExportStatus status)
        {
            if (fileFolder == null)
            {
                errorMSG = "The selected folder for conversion is empty or null.";
                return false;
            }

            try
            {
                percentProgress = 5;
                // The message changes when exactly one folder is given, meaning the split numbers
                // formed one unbroken run.
                string reportMessage = "Converting combined DRD files to ATFX. There are " + fileFolder.Count + " folders due to missing files.";
                if (fileFolder.Count == 1) reportMessage = "Converting combined DRD files to ATFX. Only 1 folder counted. Does not appear to be any missing files. This may take a while depending on how large the recording is.";
                if (ReportProgress != null) ReportProgress(fileFolder, new ProgressArgs { Percentage = percentProgress, Message = reportMessage });


                // Each folder adds 95 / folder count with integer division. Three folders give 31
                // each, reaching 98 with the starting 5.
                step = 95 / fileFolder.Count;
                int folderCount = fileFolder.Count;
                foreach(string fileFolderPath in fileFolder)
                {
                    string[] wholeFolderFiles = Directory.GetFiles(fileFolderPath);
                    // These are substring tests, so any name containing ".dat", ".datx" names
                    // included, counts as a data file.
                    string[] fileFolderTotalFiles = wholeFolderFiles.Where(file => file.Contains(".dat") || file.Contains(".ods")).ToArray();
                    string[] fileFolderDATXFiles = wholeFolderFiles.Where(file => file.Contains(".dat")).ToArray();
                    string[] fileFolderODSFiles= wholeFolderFiles.Where(file => file.Contains(".ods")).ToArray();

                    // Space is checked against the first matched data file: three times its size
                    // must be free for the current user, as AvailableFreeSpace reports it.
                    if (fileFolderDATXFiles.Length != 0 && File.Exists(fileFolderDATXFiles[0]))
                    {
                        FileInfo fileInfo = new FileInfo(fileFolderDATXFiles[0]);
                        // requires three times the dat file size as free space
                        DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(fileFolderDATXFiles[0]));
                        if ((fileInfo.Length * 3) > driveInfo.AvailableFreeSpace)
                        {
                            errorMSG = "Not enough space in current directory.";
                            return false;
                        }
                    }
                    //if there are no split files in the folder provided
                    if (fileFolderTotalFiles.Length == 0)
                    {
                        errorMSG = "The selected folder for conversion is empty.";
                        return false;
                    }
                    if (fileFolderDATXFiles.Length == 0)
                    {
                        errorMSG = "The selected folder for conversion does not contain any .dat files.";
                        return false;
                    }
                    if (fileFolderODSFiles.Length == 0)
                    {
                        errorMSG = "The selected folder for conversion does not contain any .ods files.";
                        return false;
                    }

                    // Folders are exported in turn. A failing check on a later folder returns
                    // false after the earlier folders have already been exported.
                    EDM.Recording.CommonRecording.ExportNASFolderRecording(fileFolderPath, delStatus, status);
                    folderCount--;
                    percentProgress = percentProgress + step;

                    if (ReportProgress != null) ReportProgress(fileFolder, new ProgressArgs { Percentage = percentProgress, Message = "Converting combined DRD files to ATFX. " + folderCount + " folders left." });
                }

                return true;
            }
            catch (Exception ex)
            {
                errorMSG = "Exception has occurred during converting DRD files. Exception message: " + ex.Message;
                return false;
            }
        }

        /* Creates an ExportStatus and calls ConvertDATATFXFile with the stored status delegate. */
        public bool ConvertDATATFXFileSimple(List<string> fileFolder)
        {
            // A fresh ExportStatus is created for each call and handed on together with the
            // delStatus2 callback.
            EDM.RecordingInterface.ExportStatus status = new EDM.RecordingInterface.ExportStatus();
            return ConvertDATATFXFile(fileFolder, delStatus2, status);
        }
        #endregion

        #region MinMax

        /* Unused method due to requirements. Would have reduced time by extracting during combination with the MinMaxExtractor.
         */
        private bool MinMaxExtract(EDM.RecordingInterface.ISignal sourceSignal, int reduceFactorCount, int minReducePoints, string filepath)
        {
            // The output path is filepath\MinMaxDatas\_<signal name>.ext, built with a backslash
            // separator whatever the platform.
            string changeNameOfSignal = String.Format("_{0}.ext", sourceSignal.Name);
            string realSavePath = filepath + "\\MinMaxDatas\\" + changeNameOfSignal;

            try
            {
                EDM.Recording.MinMaxExtractor recordingMinMax = new EDM.Recording.MinMaxExtractor(sourceSignal, reduceFactorCount, minReducePoints, false, true, realSavePath);
                recordingMinMax.Extracting();

                return true;
            }
            catch (Exception ex)
            {
                errorMSG = "Exception has occurred during MinMax extraction of selected signal. Exception message: " + ex.Message;
                return false;
            }
        }

        #endregion

    }
}
