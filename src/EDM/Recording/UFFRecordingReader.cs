/*
 * Reads a UFF recording from disk. Read normalizes the file's line endings, opens a shared stream
 * and walks it block by block, attaching one UFFSignal to each header it parses. GetFrame picks a
 * header as the recording's CurrentHeader, turns frame indexes into a point offset and count, and
 * passes them to RetrieveFrameData. That method branches on binary or text data and on even or
 * uneven spacing, and each reader fills a two-row array: abscissas in row 0, and ordinates in row
 * 1 with complex values as interleaved real/imaginary pairs. The fileStream field is shared by
 * every read and by SetUFFField, and each path reopens it when it finds it closed or unsuitable.
 */
using System;
using Common;
using System.Linq;
using EDM.Recording;
using EDM.RecordingInterface;
using System.IO;
using EDM.Utils;
using System.Globalization;
using ASAM.ODS.NVH;

namespace EDM.Recording
{
    /// <summary>
    /// Reader built on CommonRecordingReader. The recording it works on is cast to UFFRecording in
    /// ReadHeaders and in GetFrame, and the result is used without a null check.
    /// </summary>
    internal class UFFRecordingReader : CommonRecordingReader
    {
        /// <summary>
        /// Returns false for a missing file or when not even a first header can be read. On success
        /// the recording holds one header and one signal for each block found.
        /// </summary>
        public override bool Read(String recordingPath)
        {
            if (!File.Exists(recordingPath))
                return false;

            // Line endings are normalized before the long-lived stream is opened, because
            // normalizing may delete the file and move a rewritten copy into its place.
            CheckingNewLineChar(recordingPath);
            // The stream is kept in the fileStream field for later frame reads and field writes.
            // ReadHeaders may close it again, and later reads detect that through CanRead or
            // CanWrite.
            fileStream = new FileStream(recordingPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (!ReadHeaders(fileStream))
                return false;
            
            return true;
        }

        /// <summary>
        /// Makes sure a text file ends in a CR LF pair by rewriting every line when the ending is a
        /// lone CR or a bare LF. This is best effort: any exception is swallowed and the file is
        /// left as it was.
        /// </summary>
        private void CheckingNewLineChar(string recordingPath)
        {
            try
            {
                bool needReplacing = false;
                using (var stream = new FileStream(recordingPath, FileMode.Open))
                {
                    using (var reader = new BinaryReader(stream))
                    {
                        // Files of two bytes or fewer are never checked or rewritten.
                        if (stream.Length > 2)
                        {
                            // The two characters read are the last two of the file, in file order.
                            // lastChar gets the second-to-last character and secondLastChar gets
                            // the final one, so the first test matches a file ending in CR
                            // followed by LF.
                            stream.Seek(-2, SeekOrigin.End);
                            var lastChar = reader.ReadChar();
                            var secondLastChar = reader.ReadChar();
                            // There are three outcomes. An ending of CR LF needs nothing. A final
                            // CR, or a final LF with no CR before it, marks the file for
                            // rewriting. Any other final character leaves the file untouched.
                            if (lastChar == '\r' && secondLastChar == '\n')
                            {

                            }
                            else if (secondLastChar == '\r')
                            {
                                //wrong linefeed
                                needReplacing = true;
                            }
                            else if (lastChar != '\r' && secondLastChar == '\n')
                            {
                                //wrong linefeed
                                needReplacing = true;
                            }
                        }
                    }
                }

                // A binary-block file ("    58b") is left as it is: its packed values are not text
                // lines and would be corrupted by the rewrite.
                if (needReplacing && !File.ReadLines(recordingPath).Any(line => line.StartsWith("    58b")))
                {
                    // The rewritten copy goes to an EDM\SE folder under the user's roaming
                    // application data, named with a double underscore before the original file
                    // name.
                    var tempDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        "EDM", "SE");
                    Directory.CreateDirectory(tempDir);
                    var tempFile = Path.Combine(tempDir, "__" + Path.GetFileName(recordingPath));
                    // A leftover copy from an earlier run is removed first, since
                    // FileMode.CreateNew throws when the target already exists.
                    Utility.DeleteFileEx(tempFile);
                    using (var stream = new FileStream(tempFile, FileMode.CreateNew))
                    {
                        using (var writer = new StreamWriter(stream))
                        {
                            writer.NewLine = "\r\n";
                            // ReadAllLines splits on CR, LF or CR LF, and WriteLine writes CR LF
                            // after each line. Every line break is rewritten, not only the last
                            // one.
                            foreach (var line in File.ReadAllLines(recordingPath))
                            {
                                writer.WriteLine(line);
                            }
                        }
                    }
                    // The original is deleted before the move, because File.Move does not
                    // overwrite an existing target.
                    if (File.Exists(tempFile))
                    {
                        Utility.DeleteFileEx(recordingPath);
                        File.Move(tempFile, recordingPath);
                        Utility.DeleteFileEx(tempFile);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reading from a stream is not implemented; it reports success without filling the
        /// recording.
        /// </summary>
        public override bool Read(Stream recordingStream)
        {
            return true;
        }

        /// <summary>
        /// Reading from another recording object is likewise a no-op that reports success.
        /// </summary>
        public override bool Read(IRecording recording)
        {
            return true;
        }
        /// <summary>
        /// read headers and groups
        /// </summary>
        private bool ReadHeaders(FileStream fs)
        {
            // The headers and signals found are collected into this UFFRecording.
            UFFRecording uffRec = recording as UFFRecording;

            string fileName = fs.Name;
            var fInfo = new FileInfo(fileName);

            // The loops stop two bytes before the end, so a trailing line break on its own does
            // not start another header.
            long fileLengthInByte = fInfo.Length;
            long headerPosition = 0; //start position
            // Signal ids run from 0 and are added in step with Headers, so a signal's id equals
            // its header's index. GetFrame relies on this to find a signal by index.
            uint signalId = 0;

            // External files are parsed with the encoding detected from their byte order mark. The
            // passed stream is the fileStream field, and closing it here leaves that field closed
            // after the scan, so frame reads reopen it. The scan itself uses a local stream.
            if (uffRec.IsExternalUFFFile)
            {
                fs.Close();
                var fileEncoding = Utility.GetEncodingBOM(fileName);
                fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                while (headerPosition < fileLengthInByte - 2)
                {
                    UFFFileHeader fileHeader = new UFFFileHeader();
                    fileHeader.IsExternalUFFHeader = true;
                    // ReadExternalHeader advances headerPosition past the block it parsed. A
                    // failed parse ends the scan but keeps the headers already read.
                    if (fileHeader.ReadExternalHeader(fs, fileEncoding, ref headerPosition))
                    {
                        uffRec.Headers.Add(fileHeader);
                        UFFSignal signal = new UFFSignal(uffRec, signalId);
                        fileHeader.Signal = signal;
                        uffRec.AddSignal(signal);
                        signalId++;
                    }
                    else
                    {
                        fs.Close();
                        fs.Dispose();
                        break;
                    }

                }
                // The local stream is released here in every case; it is not kept for later reads.
                fs.Close();
                fs.Dispose();

            }
            else
            {
                // This is the same scan with the fixed-layout parser, running on the field's own
                // stream. A failed parse closes that stream and ends the scan.
                while (headerPosition < fileLengthInByte - 2)
                {
                    UFFFileHeader fileHeader = new UFFFileHeader();
                    if (fileHeader.ReadHeader(fs, ref headerPosition))
                    {
                        uffRec.Headers.Add(fileHeader);
                        UFFSignal signal = new UFFSignal(uffRec, signalId);
                        fileHeader.Signal = signal;
                        uffRec.AddSignal(signal);
                        signalId++;
                    }
                    else
                    {
                        fs.Close();
                        fs.Dispose();
                        break;
                    }
                }
            }


            // If headerPosition is still 0, no header moved the position. Anything partly added is
            // cleared and the read fails.
            if (headerPosition == 0)
            {
                uffRec.Headers.Clear();
                uffRec.ClearSignals();
                return false;
            }
            else
            {
                // The first header becomes current, so CurrentHeader is set after every successful
                // read.
                uffRec.CurrentHeader = uffRec.Headers[0];
                return true;
            }
        }

        /// <summary>
        /// Returns one frame as two rows, abscissa then ordinate. It returns null when the frame
        /// starts past the data, when the reader rejects the data, or when retrieval throws;
        /// exceptions are logged here, not rethrown.
        /// </summary>
        public override T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            UFFRecording uffRec = this.Recording as UFFRecording;
            // The signal is found through the header list, which works because ReadHeaders adds
            // headers and signals in step.
            ISignal signal = uffRec.Headers[signalIndex].Signal;

            if (signal.Type == SignalType.Frequency)
            {
            }

            // CurrentHeader must be set before RetrieveFrameData, which takes the file position,
            // spacing, layout and data type from it.
            uffRec.CurrentHeader = uffRec.Headers[signalIndex];

            long eachFrameSize = (long)signal.FrameSize;
            // This is the number of whole frames: 1000 points with FrameSize 256 give 3.
            long frameCount = uffRec.CurrentHeader.PointsCount / eachFrameSize;

            long pointsOffset = frameIndex * eachFrameSize;
            // A frequency signal's header holds its frame from the first point, so reading always
            // starts there whatever frameIndex is.
            if (signal.Type == SignalType.Frequency)
            {
                pointsOffset = 0;
            }

            int pointsCount = (int)eachFrameSize;
            // With 1000 points and FrameSize 256, frameIndex 3 starts at 768 and overruns, so
            // pointsCount becomes 1000 - 3*256 = 232. An offset exactly at the end, such as 1024
            // points at frameIndex 4, gives 0 points and empty rows.
            if (pointsOffset > uffRec.CurrentHeader.PointsCount)
            {
                return null;
            }
            else if (pointsOffset + (long)signal.FrameSize > uffRec.CurrentHeader.PointsCount)
            {
                pointsCount = (int)(uffRec.CurrentHeader.PointsCount - frameCount * eachFrameSize);
            }

            double[][] outputFrame = null;
            try
            {
                // Only a double[][] survives this cast, so data comes back only when T is double.
                outputFrame = RetrieveFrameData<T>(pointsOffset, pointsCount, uffRec) as double[][];
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
            }
            if (outputFrame == null) return null;

            // When an octave band type is set, row 0 is replaced by the frequencies returned from
            // GetOctaveRealFreqValueArray.
            if (signal.Properties.SignalType == SignalType.Frequency && (signal.Properties as FrequencyDomainSignalProperties).octaveType > 0)//倍频程计算
            {
                outputFrame[0] = (signal as CommonSignal).GetOctaveRealFreqValueArray((signal.Properties as FrequencyDomainSignalProperties).octaveType, outputFrame[0]);
            }
            // Only row 1 is scaled, and for complex data that row holds both the real and the
            // imaginary values. The abscissa row is left unscaled.
            ScaleFrameData(outputFrame[1], signal.Properties.scaleFactor, 0);
            // For display of response functions and deflection shapes without octave bands, the
            // rows are copied into new arrays of length ceil(length * rate). With rate at 1 every
            // value is kept.
            if (signal.Type == SignalType.Frequency && signal.Properties.IsForDisplay)
            {
                var props = signal.Properties as FrequencyDomainSignalProperties;
                if ((
                    signal.Properties.NvhType == _NVHType.FREQUENCY_RESPONSE_FUNCTION ||
                    signal.Properties.NvhType == _NVHType.ORDER_RESPONSE_FUNCTION ||
                    signal.Properties.NvhType == _NVHType.FREQUENCY_RESPONSE_FUNCTION_LOCAL ||
                    signal.Properties.NvhType == _NVHType.OPERATING_DEFLECTION_SHAPE ||
                    signal.Properties.NvhType == _NVHType.ORDER_OPERATING_DEFLECTION_SHAPE) &&
                    props.octaveType == OctaveType.NONE)
                {
                    float rate = 1F;
                    // Complex data holds two ordinate values per abscissa, so row 1 is copied with
                    // count * 2: 512 frequencies copy 512 and 1024 values.
                    if (signal.IsComplexData)
                    {
                        //实部
                        long count = (long)Math.Ceiling(outputFrame[0].Length * rate);
                        if (count > 0)
                        {
                            double[] fre = new double[count];
                            Array.Copy(outputFrame[0], fre, count);
                            outputFrame[0] = fre;

                            //虚部
                            count = count * 2;
                            fre = new double[count];
                            Array.Copy(outputFrame[1], fre, count);
                            outputFrame[1] = fre;
                        }
                    }
                    else
                    {
                        // Real data copies each row to its own length, and an empty row is left as
                        // it is.
                        for (int i = 0; i < outputFrame.Length; i++)
                        {
                            long count = (long)Math.Ceiling(outputFrame[i].Length * rate);

                            if (count > 0)
                            {
                                double[] fre = new double[count];
                                Array.Copy(outputFrame[i], fre, count);
                                outputFrame[i] = null;
                                outputFrame[i] = fre;
                            }
                        }
                    }
                }
            }
            return outputFrame as T[][];

        }

        /// <summary>
        /// Returns frames startFrameIndex through endFrameIndex as one block, or null when the
        /// start lies past the data or the reader fails. Unlike the single-frame overload,
        /// exceptions from retrieval are not caught here.
        /// </summary>
        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            UFFRecording uffRec = this.Recording as UFFRecording;
            ISignal signal = uffRec.Headers[signalIndex].Signal;

            if (signal.Type == SignalType.Frequency)
            {
                // A frequency signal keeps each frame in its own header, counted from the signal's
                // own header.
                signalIndex += startFrameIndex;
            }

            uffRec.CurrentHeader = uffRec.Headers[signalIndex];


            long eachFrameSize = (long)signal.FrameSize;
            long frameCount = uffRec.CurrentHeader.PointsCount / eachFrameSize;

            long pointsOffset = startFrameIndex * eachFrameSize;
            // The header chosen above holds the frequency data from its first point, so reading
            // starts at 0.
            if (signal.Type == SignalType.Frequency)
            {
                pointsOffset = 0;
            }
            // The block spans (endFrameIndex - startFrameIndex + 1) frames. Frames 2 to 4 at
            // FrameSize 256 start at point 512 and ask for 768 points, and with 1000 points in the
            // header the overrun branch cuts that to 1000 - 512 = 488.
            int pointsCount = (int)eachFrameSize * (endFrameIndex - startFrameIndex + 1);

            if (pointsOffset > uffRec.CurrentHeader.PointsCount)
            {
                return null;
            }
            else if (pointsOffset + (long)signal.FrameSize * (endFrameIndex - startFrameIndex + 1) > uffRec.CurrentHeader.PointsCount)
            {
                // On overrun, the points from the first frame to the signal's last point are
                // requested; the last frame holds only the rest.
                pointsCount = (int)(uffRec.CurrentHeader.PointsCount - pointsOffset);
            }

            // As in the single-frame overload, the result is kept only when T is double.
            double[][] outputFrame = RetrieveFrameData<T>(pointsOffset, pointsCount, uffRec) as double[][];
            if (outputFrame == null) return null;
            if (signal.Properties.SignalType == SignalType.Frequency && (signal.Properties as FrequencyDomainSignalProperties).octaveType > 0)//倍频程计算
            {
                outputFrame[0] = (signal as CommonSignal).GetOctaveRealFreqValueArray((signal.Properties as FrequencyDomainSignalProperties).octaveType, outputFrame[0]);
            }
            ScaleFrameData(outputFrame[1], signal.Properties.scaleFactor, 0);
            return outputFrame as T[][];

        }

        /// <summary>
        /// Decoding is chosen from the current header, which the caller must already have set.
        /// </summary>
        private T[][] RetrieveFrameData<T>(long pointsOffset, int pointsCount, UFFRecording uffRec)
        {
            if (uffRec.CurrentHeader.IsBinary)
            {
                return RetrieveFrameDataBinary<T>(pointsOffset, pointsCount, uffRec);
            }
            else
            {
                return RetrieveFrameDataAscii<T>(pointsOffset, pointsCount, uffRec);
            }
        }

        /// <summary>
        /// Even spacing lets the abscissa be computed from the header, while uneven spacing reads
        /// it from the file beside each value.
        /// </summary>
        private T[][] RetrieveFrameDataAscii<T>(long pointsOffset, int pointsCount, UFFRecording uffRecA)
        {
            if (uffRecA.CurrentHeader.IsEvenSpacing)
            {
                return RetrieveFrameDataAsciiEven<T>(pointsOffset, pointsCount, uffRecA);
            }
            else
            {
                return RetrieveFrameDataAsciiUneven<T>(pointsOffset, pointsCount, uffRecA);
            }
        }

        /// <summary>
        /// Returns a reader placed at point pointsOffset of the current header's text data.
        /// fileStream is opened read-only when absent, and reopened read-write when a close has
        /// made it unreadable.
        /// </summary>
        private BinaryReader InitializeStartPositionAscii(long pointsOffset, UFFRecording uffRecA)
        {
            if (fileStream == null)
            {
                fileStream = new FileStream(
                    this.Recording.RecordingProperty.RecordingPath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite);
            }
            else
            {
                if (!fileStream.CanRead)
                {
                    fileStream = new FileStream(
                            fileStream.Name,
                            FileMode.Open,
                            FileAccess.ReadWrite,
                            FileShare.ReadWrite) ;
                }
            }

            UFFFileHeader header = uffRecA.CurrentHeader;
            long hdrPosition = header.Position;

            // The reader wraps a synchronized view of the shared stream and is never disposed, so
            // fileStream stays open for later reads.
            BinaryReader br = new BinaryReader(Stream.Synchronized(fileStream));

            LocateHeaderTail(br, header);

            // Every full row of PointsPerRow values ends in a two-byte line break, so the skip is
            // the characters of the earlier points plus two per full row. With PointsPerRow 4,
            // CharsPerPoint 20 and offset 10, that is 2 rows and 10*20 + 2*2 = 204 bytes.
            long rowsToSkip = pointsOffset / header.PointsPerRow;
            long bytesToSkip = pointsOffset * header.CharsPerPoint + rowsToSkip * 2;

            // The seek is relative to the header tail that LocateHeaderTail left the stream at.
            br.BaseStream.Seek(bytesToSkip, SeekOrigin.Current);
            return br;
        }

        // Locate at header end in case it's not a std format with fixed length header 
        private void LocateHeaderTail(BinaryReader br, UFFFileHeader hdr)
        {
            // The stream ends just after the CR LF that closes the header. If the two characters
            // at Position + HeaderLength - 2 are not CR LF, each step backs up one byte after
            // reading two. The two-character window therefore moves forward one byte at a time
            // until it sits on CR LF.
            br.BaseStream.Seek(hdr.Position + hdr.HeaderLength - 2, SeekOrigin.Begin);
            char[] endMark = br.ReadChars(2);
            if ((endMark[0] != '\r') || (endMark[1] != '\n'))
            {
                do
                {
                    // seek backwards
                    br.BaseStream.Seek(-1, SeekOrigin.Current);
                    endMark = br.ReadChars(2);
                } while ((endMark[0] != '\r') || (endMark[1] != '\n'));
            }
        }

        /// <summary>
        /// Reads pointsCount evenly spaced text points, or returns null when less than 13 bytes per
        /// point remain or a value fails to parse. A data type outside the four cases handled also
        /// yields null.
        /// </summary>
        private T[][] RetrieveFrameDataAsciiEven<T>(long pointsOffset, int pointsCount, UFFRecording uffRecAE)
        {
            BinaryReader br = InitializeStartPositionAscii(pointsOffset, uffRecAE);

            if (br == null)
            {
                return null;
            }
            if (!PointsFitInStream(br, pointsCount, 13))
            {
                return null;
            }
            UFFFileHeader fileHeader = uffRecAE.CurrentHeader;
            // posInLine is the 1-based column of the first point within its row, used to know when
            // to step over a line break. Offset 10 with 4 values per row starts at column 3.
            int posInLine = Convert.ToInt32(pointsOffset % fileHeader.PointsPerRow) + 1;
            double[][] retVal = null;
            switch (fileHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    if (!ReadEvenReal_Ascii(br, fileHeader, pointsOffset, pointsCount, posInLine, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.RealDouble:
                    if (!ReadEvenReal_Ascii(br, fileHeader, pointsOffset, pointsCount, posInLine, false, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexSingle:
                    if (!ReadEvenComplex_Ascii(br, fileHeader, pointsOffset, pointsCount, posInLine, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexDouble:
                    if (!ReadEvenComplex_Ascii(br, fileHeader, pointsOffset, pointsCount, posInLine, false, ref retVal))
                        retVal = null;
                    break;
            }
            return retVal as T[][];
        }

        /// <summary>
        /// Fills row 0 with computed abscissas and row 1 with parsed ordinates, each 13 characters
        /// wide for single and 20 for double. It returns false at the first value that does not
        /// parse, and the caller then discards the partly filled arrays.
        /// </summary>
        private bool ReadEvenReal_Ascii(BinaryReader br, UFFFileHeader fileHeader, long pointsOffset,
            int pointsCount, int posInLine, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount];
            // The unit factor divides only the increment term, and a factor of 0 is treated as 1.
            // With AbscissaMin 10, AbscissaInc 0.5, pointsOffset 4 and factor 1, point i = 2 gets
            // 10 + 0.5 * 6 = 13.
            NVHUnit nvhUnit = SensitivityController.GetUnit(fileHeader.AbscissaLabel, fileHeader.AbscissaUnit);
            int len = 0;
            if (isSingle)
                len = 13;
            else
                len = 20;

            // Values in external files are not read at one fixed width: when the peeked character
            // code is 45, one extra character is read for that value.
            if (fileHeader.IsExternalUFFHeader)
            {
                for (int i = 0; i < pointsCount; i++)
                {
                    result[0][i] =
                        fileHeader.AbscissaMin + fileHeader.AbscissaInc * (i + pointsOffset) / (nvhUnit.Factor == 0 ? 1 : nvhUnit.Factor);
                    char[] x = null;
                    int peekNum = br.PeekChar();
                    if (peekNum == 45)
                        x = br.ReadChars(len + 1);
                    else
                        x = br.ReadChars(len);
                    string xStr = new string(x);
                    double xd = 0;
                    if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                    {
                        return false;
                    }
                    result[1][i] = xd;
                    // After the last value of a row, the two-byte line break is skipped and
                    // counting restarts at column 1.
                    if (posInLine == fileHeader.PointsPerRow)
                    {
                        br.BaseStream.Seek(2, SeekOrigin.Current);
                        posInLine = 1;
                    }
                    else posInLine++;
                }
                return true;
            }

            for (int i = 0; i < pointsCount; i++)
            {
                result[0][i] = fileHeader.AbscissaMin + fileHeader.AbscissaInc * (i + pointsOffset) / (nvhUnit.Factor == 0 ? 1 : nvhUnit.Factor);
                char[] x = new char[len];
                x = br.ReadChars(len);
                string xStr = new string(x);
                double xd = 0;
                // On a parse failure the reader moves on by five more value widths before false is
                // returned, and the values read are not used.
                if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out xd))
                {
                    char[] y = new char[len * 5];
                    y = br.ReadChars(len * 5);
                    return false;
                }
                result[1][i] = xd;
                if (posInLine == fileHeader.PointsPerRow)
                {
                    br.BaseStream.Seek(2, SeekOrigin.Current);
                    posInLine = 1;
                }
                else posInLine++;
            }
            return true;
        }

        /// <summary>
        /// Complex text points go into row 1 interleaved, so point i fills slots 2i and 2i+1. Each
        /// part has the same width as a real value.
        /// </summary>
        private bool ReadEvenComplex_Ascii(BinaryReader br, UFFFileHeader fileHeader,
                long pointsOffset, int pointsCount, int posInLine, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount * 2];//stores complex values

            int len = 0;
            if (isSingle)
                len = 13;
            else
                len = 20;
            NVHUnit nvhUnit = SensitivityController.GetUnit(fileHeader.AbscissaLabel, fileHeader.AbscissaUnit);

            if (fileHeader.IsExternalUFFHeader)
            {
                for (int i = 0; i < pointsCount; i++)
                {
                    result[0][i] =
                        fileHeader.AbscissaMin + fileHeader.AbscissaInc * (i + pointsOffset) / (nvhUnit.Factor == 0 ? 1 : nvhUnit.Factor);
                    //Real part
                    char[] x = null;
                    // The real and imaginary parts are each widened by one character on their own
                    // when their peeked code is 45.
                    int peekNum = br.PeekChar();
                    if (peekNum == 45)
                        x = br.ReadChars(len + 1);
                    else
                        x = br.ReadChars(len);
                    string xStr = new string(x);
                    double xd = 0;
                    if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                    {
                        return false;
                    }

                    result[1][2 * i] = xd;

                    //Imaginary part
                    peekNum = br.PeekChar();
                    if (peekNum == 45)
                        x = br.ReadChars(len + 1);
                    else
                        x = br.ReadChars(len);
                    string xStr2 = new string(x);
                    double xd2 = 0;
                    if (!double.TryParse(xStr2, NumberStyles.Float, CultureInfo.InvariantCulture, out xd2))
                    {
                        return false;
                    }
                    result[1][2 * i + 1] = xd2;


                    if (posInLine == fileHeader.PointsPerRow)
                    {
                        br.BaseStream.Seek(2, SeekOrigin.Current);
                        posInLine = 1;
                    }
                    else posInLine++;
                }
                return true;
            }

            for (int i = 0; i < pointsCount; i++)
            {
                result[0][i] =
                    fileHeader.AbscissaMin + fileHeader.AbscissaInc * (i + pointsOffset) / (nvhUnit.Factor == 0 ? 1 : nvhUnit.Factor);
                //Real part
                char[] x = new char[len * 2];
                // Both parts are read as one block of twice the width and split at len.
                x = br.ReadChars(len * 2);
                string xStr = new string(x, 0, len);
                double xd = 0;
                if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                {
                    return false;
                }

                result[1][2 * i] = xd;

                //Imaginary part,start from len
                string xStr2 = new string(x, len, len);
                double xd2 = 0;
                if (!double.TryParse(xStr2, NumberStyles.Float, CultureInfo.InvariantCulture, out xd2))
                {
                    return false;
                }
                result[1][2 * i + 1] = xd2;


                if (posInLine == fileHeader.PointsPerRow)
                {
                    br.BaseStream.Seek(2, SeekOrigin.Current);
                    posInLine = 1;
                }
                else posInLine++;
            }
            return true;
        }

        /// <summary>
        /// Each uneven point carries its own abscissa in the file, so nothing is computed from
        /// AbscissaMin or AbscissaInc. Null comes back on too little data, a parse failure or an
        /// unhandled data type.
        /// </summary>
        private T[][] RetrieveFrameDataAsciiUneven<T>(long pointsOffset, int pointsCount, UFFRecording uffRecAU)
        {
            BinaryReader br = InitializeStartPositionAscii(pointsOffset, uffRecAU);

            if (br == null)
            {
                return null;
            }
            if (!PointsFitInStream(br, pointsCount, 13))
            {
                return null;
            }
            UFFFileHeader fileHeader = uffRecAU.CurrentHeader;
            // The starting column is found the same way as in the even reader, so line breaks are
            // skipped at the same places.
            int posInLine = Convert.ToInt32(pointsOffset % fileHeader.PointsPerRow) + 1;

            double[][] retVal = null;
            switch (fileHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    if (!ReadUnevenReal_Ascii(br, fileHeader, pointsCount, posInLine, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.RealDouble:
                    if (!ReadUnevenReal_Ascii(br, fileHeader, pointsCount, posInLine, false, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexSingle:
                    if (!ReadUnevenComplex_Ascii(br, fileHeader, pointsCount, posInLine, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexDouble:
                    if (!ReadUnevenComplex_Ascii(br, fileHeader, pointsCount, posInLine, false, ref retVal))
                        retVal = null;
                    break;
            }
            return retVal as T[][];
        }

        /// <summary>
        /// Each entry is a 13-character abscissa followed by an ordinate of 13 or 20 characters.
        /// The file's abscissa values go straight into row 0.
        /// </summary>
        private bool ReadUnevenReal_Ascii(BinaryReader br, UFFFileHeader fileHeader,
                int pointsCount, int posInLine, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount];

            int len = 0;
            if (isSingle)
                len = 13;
            else
                len = 20;

            if (fileHeader.IsExternalUFFHeader)
            {
                for (int i = 0; i < pointsCount; i++)
                {
                    //Abscissa part
                    int peekNum = br.PeekChar();
                    char[] x = null;
                    if (peekNum == 45)
                        x = br.ReadChars(14);
                    else
                        x = br.ReadChars(13);
                    string xStr = new string(x);
                    double xd = 0;
                    if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                    {
                        return false;
                    }
                    result[0][i] = xd;

                    //Ordinate part
                    peekNum = br.PeekChar();
                    if (peekNum == 45)
                        x = br.ReadChars(len + 1);
                    else
                        x = br.ReadChars(len);
                    string xStr2 = new string(x);
                    double xd2 = 0;
                    if (!double.TryParse(xStr2, NumberStyles.Float, CultureInfo.InvariantCulture, out xd2))
                    {
                        return false;
                    }
                    result[1][i] = xd2;

                    if (posInLine == fileHeader.PointsPerRow)
                    {
                        br.BaseStream.Seek(2, SeekOrigin.Current);
                        posInLine = 1;
                    }
                    else posInLine++;
                }
                return true;
            }


            for (int i = 0; i < pointsCount; i++)
            {
                //Abscissa part
                char[] x = new char[13 + len];
                // Abscissa and ordinate are read as one block of 13 + len characters and split at
                // 13.
                x = br.ReadChars(13 + len);
                string xStr = new string(x, 0, 13);
                double xd = 0;
                if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                {
                    return false;
                }
                result[0][i] = xd;

                //Ordinate part
                string xStr2 = new string(x, 13, len);
                double xd2 = 0;
                if (!double.TryParse(xStr2, NumberStyles.Float, CultureInfo.InvariantCulture, out xd2))
                {
                    return false;
                }
                result[1][i] = xd2;

                if (posInLine == fileHeader.PointsPerRow)
                {
                    br.BaseStream.Seek(2, SeekOrigin.Current);
                    posInLine = 1;
                }
                else posInLine++;
            }
            return true;
        }

        /// <summary>
        /// Each point is an abscissa followed by real and imaginary ordinates, and row 1
        /// interleaves the parts at 2i and 2i+1.
        /// </summary>
        private bool ReadUnevenComplex_Ascii(BinaryReader br, UFFFileHeader fileHeader,
            int pointsCount, int posInLine, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount * 2];//stores complex values

            int len = 0;
            if (isSingle)
                len = 13;
            else
                len = 20;

            if (fileHeader.IsExternalUFFHeader)
            {
                for (int i = 0; i < pointsCount; i++)
                {
                    //Abscissa part
                    int peekNum = br.PeekChar();
                    char[] x = null;
                    if (peekNum == 45)
                        x = br.ReadChars(14);
                    else
                        x = br.ReadChars(13);
                    string xStr = new string(x);
                    double xd = 0;
                    if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                    {
                        return false;
                    }

                    result[0][i] = xd;

                    //Real part
                    peekNum = br.PeekChar();
                    if (peekNum == 45)
                        x = br.ReadChars(len + 1);
                    else
                        x = br.ReadChars(len);
                    string xStr2 = new string(x);
                    double xd2 = 0;
                    if (!double.TryParse(xStr2, NumberStyles.Float, CultureInfo.InvariantCulture, out xd2))
                    {
                        return false;
                    }

                    result[1][2 * i] = xd2;

                    //Imaginary part
                    peekNum = br.PeekChar();
                    if (peekNum == 45)
                        x = br.ReadChars(len + 1);
                    else
                        x = br.ReadChars(len);
                    string xStr3 = new string(x);
                    double xd3 = 0;
                    if (!double.TryParse(xStr3, NumberStyles.Float, CultureInfo.InvariantCulture, out xd3))
                    {
                        return false;
                    }
                    result[1][2 * i + 1] = xd3;


                    if (posInLine == fileHeader.PointsPerRow)
                    {
                        br.BaseStream.Seek(2, SeekOrigin.Current);
                        posInLine = 1;
                    }
                    else posInLine++;
                }
                return true;

            }


            for (int i = 0; i < pointsCount; i++)
            {
                //Abscissa part
                char[] x = new char[13 + len * 2];
                // One block of 13 + 2*len characters holds all three fields: abscissa at 0, real
                // part at 13 and imaginary part at 13 + len.
                x = br.ReadChars(13 + len * 2);
                string xStr = new string(x, 0, 13);
                double xd = 0;
                if (!double.TryParse(xStr, NumberStyles.Float, CultureInfo.InvariantCulture, out xd))
                {
                    return false;
                }

                result[0][i] = xd;

                //Real part
                string xStr2 = new string(x, 13, len);
                double xd2 = 0;
                if (!double.TryParse(xStr2, NumberStyles.Float, CultureInfo.InvariantCulture, out xd2))
                {
                    return false;
                }

                result[1][2 * i] = xd2;

                //Imaginary part
                string xStr3 = new string(x, 13 + len, len);
                double xd3 = 0;
                if (!double.TryParse(xStr3, NumberStyles.Float, CultureInfo.InvariantCulture, out xd3))
                {
                    return false;
                }
                result[1][2 * i + 1] = xd3;


                if (posInLine == fileHeader.PointsPerRow)
                {
                    br.BaseStream.Seek(2, SeekOrigin.Current);
                    posInLine = 1;
                }
                else posInLine++;
            }
            return true;
        }

        private T[][] RetrieveFrameDataBinary<T>(long pointsOffset, int pointsCount, UFFRecording uffRecB)
        {
            // This uses the same spacing split as the text path, applied to packed binary values.
            if (uffRecB.CurrentHeader.IsEvenSpacing)
            {
                return RetrieveFrameDataBinaryEven<T>(pointsOffset, pointsCount, uffRecB);
            }
            else
            {
                return RetrieveFrameDataBinaryUneven<T>(pointsOffset, pointsCount, uffRecB);
            }
        }

        /// <summary>
        /// Positions a binary reader at the first requested point. A stream that is no longer
        /// readable is replaced by a new read-write stream on the same file; an open one is reused,
        /// so no stream is left open after Close.
        /// </summary>
        private BinaryReader InitializeStartPositionBinary(long pointsOffset, UFFRecording uffRecB)
        {
            if (fileStream == null)
            {
                fileStream = new FileStream(
                    this.Recording.RecordingProperty.RecordingPath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite);
            }
            else if (!fileStream.CanRead)
            {
                fileStream = new FileStream(
                    fileStream.Name,
                    FileMode.Open,
                    FileAccess.ReadWrite,
                    FileShare.ReadWrite);
            }

            UFFFileHeader header = uffRecB.CurrentHeader;
            long hdrPosition = header.Position;

            // Unlike the text path, the stream is used directly without a Stream.Synchronized
            // wrapper, and the reader is not disposed.
            BinaryReader br = new BinaryReader(fileStream);

            // Locate at header end in case it's not a std format with fixed length header 
            LocateHeaderTail(br, header);

            // Binary data has no line breaks, so the skip is just the offset times the bytes per
            // point: offset 512 at 8 bytes per point skips 4096 bytes.
            long bytesToSkip = pointsOffset * header.B_BytesPerPoint;
            br.BaseStream.Seek(bytesToSkip, SeekOrigin.Current);
            return br;
        }

        private T[][] RetrieveFrameDataBinaryEven<T>(long pointsOffset, int pointsCount, UFFRecording uffRecBE)
        {
            BinaryReader br = InitializeStartPositionBinary(pointsOffset, uffRecBE);

            if (br == null)
            {
                return null;
            }
            // The space check assumes 4 bytes per point, so it rejects a request only when even
            // single-precision values could not fit.
            if (!PointsFitInStream(br, pointsCount, sizeof(float)))
            {
                return null;
            }
            double[][] retVal = null;
            UFFFileHeader fileHeader = uffRecBE.CurrentHeader;
            switch (fileHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    if (!ReadEvenReal_Binary(br, fileHeader, pointsOffset, pointsCount, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.RealDouble:
                    if (!ReadEvenReal_Binary(br, fileHeader, pointsOffset, pointsCount, false, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexSingle:
                    if (!ReadEvenComplex_Binary(br, fileHeader, pointsOffset, pointsCount, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexDouble:
                    if (!ReadEvenComplex_Binary(br, fileHeader, pointsOffset, pointsCount, false, ref retVal))
                        retVal = null;
                    break;
            }
            return retVal as T[][];
        }

        private bool ReadEvenReal_Binary(BinaryReader br, UFFFileHeader fileHeader,
                long pointsOffset, int pointsCount, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount];
            NVHUnit nvhUnit = SensitivityController.GetUnit(fileHeader.AbscissaLabel, fileHeader.AbscissaUnit);
            // Abscissas are computed as in the text reader. Values are decoded by BinaryReader,
            // which reads little-endian.
            for (int i = 0; i < pointsCount; i++)
            {
                result[0][i] =
                    fileHeader.AbscissaMin + fileHeader.AbscissaInc * (i + pointsOffset) / (nvhUnit.Factor == 0 ? 1 : nvhUnit.Factor);
                if (isSingle)
                {
                    result[1][i] = br.ReadSingle();
                }
                else
                {
                    result[1][i] = br.ReadDouble();
                }
            }
            return true;
        }

        private bool ReadEvenComplex_Binary(BinaryReader br, UFFFileHeader fileHeader,
                long pointsOffset, int pointsCount, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount * 2];//stores complex values
            NVHUnit nvhUnit = SensitivityController.GetUnit(fileHeader.AbscissaLabel, fileHeader.AbscissaUnit);
            // Each point reads a real value and then an imaginary one at the same precision,
            // stored at 2i and 2i+1.
            for (int i = 0; i < pointsCount; i++)
            {
                result[0][i] =
                    fileHeader.AbscissaMin + fileHeader.AbscissaInc * (i + pointsOffset) / (nvhUnit.Factor == 0 ? 1 : nvhUnit.Factor);
                if (isSingle)
                {
                    result[1][2 * i] = br.ReadSingle();
                    result[1][2 * i + 1] = br.ReadSingle();
                }
                else
                {
                    result[1][2 * i] = br.ReadDouble();
                    result[1][2 * i + 1] = br.ReadDouble();
                }
            }
            return true;
        }

        private T[][] RetrieveFrameDataBinaryUneven<T>(long pointsOffset, int pointsCount, UFFRecording uffRecBU)
        {
            BinaryReader br = InitializeStartPositionBinary(pointsOffset, uffRecBU);

            if (br == null)
            {
                return null;
            }
            // As in the even binary path, the check counts 4 bytes per point.
            if (!PointsFitInStream(br, pointsCount, sizeof(float)))
            {
                return null;
            }
            double[][] retVal = null;
            UFFFileHeader fileHeader = uffRecBU.CurrentHeader;
            switch (fileHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    if (!ReadUnevenReal_Binary(br, fileHeader, pointsCount, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.RealDouble:
                    if (!ReadUnevenReal_Binary(br, fileHeader, pointsCount, false, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexSingle:
                    if (!ReadUnevenComplex_Binary(br, fileHeader, pointsCount, true, ref retVal))
                        retVal = null;
                    break;

                case R7F1_OrdinateDataType.ComplexDouble:
                    if (!ReadUnevenComplex_Binary(br, fileHeader, pointsCount, false, ref retVal))
                        retVal = null;
                    break;
            }
            return retVal as T[][];
        }

        private bool ReadUnevenReal_Binary(BinaryReader br, UFFFileHeader fileHeader,
                int pointsCount, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount];

            // The abscissa is read as single precision in both branches; only the ordinate
            // switches between single and double precision.
            for (int i = 0; i < pointsCount; i++)
            {
                if (isSingle)
                {
                    result[0][i] = br.ReadSingle();
                    result[1][i] = br.ReadSingle();
                }
                else
                {
                    result[0][i] = br.ReadSingle();
                    result[1][i] = br.ReadDouble();
                }
            }
            return true;
        }

        private bool ReadUnevenComplex_Binary(BinaryReader br, UFFFileHeader fileHeader,
            int pointsCount, bool isSingle, ref double[][] result)
        {
            result = new double[2][];
            result[0] = new double[pointsCount];
            result[1] = new double[pointsCount * 2];//stores complex values
            // The abscissa is read as single precision in both branches, followed by the real and
            // imaginary parts at the chosen precision.
            for (int i = 0; i < pointsCount; i++)
            {
                if (isSingle)
                {
                    result[0][i] = br.ReadSingle();
                    result[1][2 * i] = br.ReadSingle();
                    result[1][2 * i + 1] = br.ReadSingle();
                }
                else
                {
                    result[0][i] = br.ReadSingle();
                    result[1][2 * i] = br.ReadDouble();
                    result[1][2 * i + 1] = br.ReadDouble();
                }
            }
            return true;
        }

        // the requested points must be backed by data left in the stream
        private static bool PointsFitInStream(BinaryReader br, int pointsCount, int minBytesPerPoint)
        {
            // Integer division rounds down, so 1300 bytes left at 13 bytes per point allow up to
            // 100 points. A negative count, or a position past the end, fails the check.
            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            return pointsCount >= 0 && remaining >= 0 && pointsCount <= remaining / minBytesPerPoint;
        }

        private static object objLock = new object();

        /// <summary>
        /// Overwrites one field of a header's text in place. It skips recordIndex + 1 CR LF pairs
        /// from the header's position, then the field's byte offset from
        /// CommonConstant.UFFFieldsOffset, and writes newStr there sized by the padding arguments.
        /// It returns without writing if the end of the file comes first.
        /// </summary>
        public void SetUFFField(UFFFileHeader targetHeader, int recordIndex, int fieldIndex, string newStr, int padLeft2Digit, int padRight2Text)
        {
            // A stream that cannot write, because it is closed or was opened read-only by a frame
            // read, is replaced by a read-write one that lets others only read.
            if (!fileStream.CanWrite)
            {
                var fileName = fileStream.Name;
                fileStream = null;
                fileStream = new FileStream(fileName,
                    FileMode.Open,
                    FileAccess.ReadWrite,
                    FileShare.Read);
            }
            fileStream.Seek(targetHeader.Position, SeekOrigin.Begin);
            //move the pointer to the tartgetRecord line
            int i = 0;
            bool gotBreaker = false;
            // A CR sets gotBreaker, a following LF counts one line, and any other character clears
            // the flag. So recordIndex 0 stops at the first character after the first CR LF.
            while (i < recordIndex + 1)
            {
                int b = fileStream.ReadByte();
                if (b < 0)
                {
                    return;
                }
                char a = (char)b;
                if (a == '\r')
                {
                    gotBreaker = true;
                    continue;
                }
                else if (gotBreaker)
                {
                    if (a == '\n')
                        i++;
                    else
                        gotBreaker = false;

                }
            }

            // Bytes, not characters, are skipped to reach the field, one ReadByte at a time.
            int offset = CommonConstant.UFFFieldsOffset[recordIndex][fieldIndex];
            int j = 0;
            while ((j++) < offset)
            {
                fileStream.ReadByte();
            }

            // Only the field's bytes are written; the line's own CR LF stays where it is.
            var sw = new StreamWriter(fileStream);
            // A positive padLeft2Digit fixes a right-aligned width: "42" at width 5 becomes three
            // spaces then "42". Longer text is cut to the width.
            if (padLeft2Digit > 0)
            {
                if (newStr.Length > padLeft2Digit)
                    newStr = newStr.Substring(0, padLeft2Digit);
                else
                    newStr = newStr.PadLeft(padLeft2Digit, ' ');
            }
            // The text width counts the bytes the writer's UTF-8 makes, so a non-ASCII name does
            // not run into the next line.
            if (padRight2Text > 0)
            {
                // Characters are dropped from the end until the encoded length fits, then spaces
                // fill to exactly padRight2Text bytes: "ab" at width 5 becomes "ab" plus three
                // spaces.
                while (sw.Encoding.GetByteCount(newStr) > padRight2Text)
                    newStr = newStr.Substring(0, newStr.Length - 1);
                newStr += new string(' ', padRight2Text - sw.Encoding.GetByteCount(newStr));
            }
            sw.Write(newStr);
            // Closing the writer flushes the field and also closes fileStream, so the next frame
            // read or field write opens a new stream.
            sw.Close();
        }

        /// <summary>
        /// The overloads without a display format and z-axis quantity are not supported by this
        /// reader.
        /// </summary>
        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex)
        {
            throw new NotSupportedException();
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex)
        {
            throw new NotSupportedException();
        }


    }
}
