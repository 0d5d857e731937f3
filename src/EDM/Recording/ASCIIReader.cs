/*
 * Opens an ASCII recording file and moves past its header lines so that reading can start at the
 * first data line; the other read and frame methods throw. Read(string) chooses CSV or plain text
 * from the file extension and stores that choice on the owning ASCIIRecording. It then opens the
 * file and peeks at the first character of each line, skipping lines until one begins with a sign,
 * a decimal point or a digit. The stream and the reader stay open in fields once this is done.
 */
using System;
using System.IO;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    /// <summary>
    /// ASCII格式读取实现
    /// </summary>
    class ASCIIReader : CommonRecordingReader
    {
        /// <summary>
        /// Wraps fileStream. It is created by Read(string) and kept in this field rather than
        /// disposed.
        /// </summary>
        StreamReader sr = null;
        /// <summary>
        /// Running total of the characters in the header lines skipped so far, not counting line
        /// breaks.
        /// </summary>
        long dataPos = 0;

        public ASCIIReader()
            : base()
        {
        }

        /// <summary>
        /// Returns null when Recording is not an ASCIIRecording. Read(string) dereferences it, so
        /// Recording must be set first; ASCIIRecording.InternalInitialize does this.
        /// </summary>
        public ASCIIRecording ASCRec
        {
            get { return Recording as ASCIIRecording; }
        }

        public override bool Read(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Read(string recordingPath)
        {
            // Comparison is case-insensitive through ToLower, so "run.CSV" selects CSV. Any other
            // extension returns false before the file is opened.
            string extension = Path.GetExtension(recordingPath);
            if (".csv" == extension.ToLower())
            {
                ASCRec.CSVFormat = true;
            }
            else if (".txt" == extension.ToLower())
            {
                ASCRec.CSVFormat = false;
            }
            else
            {
                return false;
            }

            // FileShare.ReadWrite lets other handles keep reading and writing the file while it is
            // open here.
            fileStream = new FileStream( recordingPath , FileMode.Open , FileAccess.Read, FileShare.ReadWrite);
            if (fileStream == null)
            {
                return false;
            }

            sr = new StreamReader(fileStream);

            int nextChar;
            // Characters that may start a numeric data line.
            string datasetDesp = "+-.0123456789";

            string strLine = null;
            // Peek does not consume, so the first data line stays unread. For example,
            // "Time,Value" is skipped and its 10 characters are added to dataPos, but "0.5,1.2"
            // ends the loop.
            while ((nextChar = sr.Peek()) != -1)
            {
                char c = Convert.ToChar(nextChar);
                if (datasetDesp.Contains(Convert.ToString(c)))
                {
                    break;
                }
                else
                {
                    strLine = sr.ReadLine();
                    dataPos += strLine.Length;
                }
            }
            // An empty file, or one holding only header lines, reaches end of stream and returns
            // false.
            if (nextChar == -1)
            {
                return false;
            }
            return true;
        }
    

        public override bool Read(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
