/*
 * Represents a recording in ASCII (CSV or text) format and forwards its path and stream operations
 * to its own ASCIIReader and ASCIIWriter. InternalInitialize creates both and points them back at
 * this recording, which gives the reader access to CSVFormat. Writing another recording or signal
 * adds its signals here, runs the writer, then calls ClearSignals, so the signals are only held
 * for one write. Stream reading, import, export and frame access return false or null, and
 * SignalCount is fixed at 1.
 */
using System.Collections.Generic;
using System.IO;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    /// <summary>
    /// ASCII format recording
    /// contains a list of ASCII singles
    /// </summary>
    public class ASCIIRecording : CommonRecording
    {        
        /// <summary>
        /// True for CSV and false for plain text. It is set by the (path, isCsv) constructor or by
        /// ASCIIReader.Read from the file extension.
        /// </summary>
        private bool bIsCSVFormat;

        /// <summary>
        /// Maps channel name to sensitivity. It is null until assigned, and the setter stores the
        /// given dictionary itself.
        /// </summary>
        private Dictionary<string, double> exportInputChannelSensitivities = null;   // name <-> value for interpolation data export
        public Dictionary<string, double> ExportInputChannelSensitivities
        {
            set
            {
                exportInputChannelSensitivities = value;
            }
            get
            {
                return exportInputChannelSensitivities;
            }
        }

        public ASCIIRecording()
            : base()
        {

        }

        public ASCIIRecording(string recordingPath, bool isCsv)
            : base(recordingPath)
        {
            bIsCSVFormat = isCsv;
        }

        // Based on IRecording, convert it to ASCII format recording
        public ASCIIRecording(IRecording recording) : base(recording)
        {
            
        }

        // Based on IRecording, convert it to ASCII format recording to local path
        public ASCIIRecording(IRecording recording, string recordingPath)
            : base(recording, recordingPath)
        {
      
        }

        public bool CSVFormat
        {
            get
            {
                return bIsCSVFormat;
            }
            set
            {
                bIsCSVFormat = value;
            }
        }

        #region 读,写与转换

        // read from local file
        public override bool Read(string recordingPath)
        {
            // Depends on InternalInitialize having set reader to an ASCIIReader. If it has not,
            // the "as" cast yields null and this line throws.
            return (reader as ASCIIReader).Read(recordingPath);
        }

        // read from binary stream
        public override bool Read(Stream recordingStream)
        {
            return false;
        }

        // write to local path
        public override bool Write(string recordingPath)
        {
            return (writer as ASCIIWriter).Write(recordingPath);
        }

        // write to memory stream
        public override bool Write(Stream recodingStream)
        {
            return (writer as ASCIIWriter).Write(recodingStream);
        }

        /// <summary>
        /// Copies the source's signals in order, skipping this step when the source is null or has
        /// none. The writer still receives srcRecording either way.
        /// </summary>
        public override bool Write(IRecording srcRecording)
        {
            if (null != srcRecording && srcRecording.Signals.Count > 0)
            {
                foreach (ISignal signal in srcRecording.Signals)
                {
                    AddSignal(signal);
                }
            }

            bool ret = (writer as ASCIIWriter).Write(srcRecording);

            // Runs after the writer returns, whether it reported success or failure, so the added
            // signals don't carry into the next write.
            ClearSignals();

            return ret;
        }

        // write IRecording(ASCIIRecording)-->ASCIISignal, output align ASCII file
        public override bool Write(ISignal signal)
        {
            // Same add, write, clear pattern as Write(IRecording), applied to a single signal.
            AddSignal(signal);
            bool ret = (writer as ASCIIWriter).Write(signal);

            ClearSignals();

            return ret;
        }

        public override bool Import(IRecording recording)
        {
            
            return false;
        }

        public override bool Export(RecordingType type, string savePath)
        {

            return false;
        }

        public override bool CanExport(RecordingType type)
        {
            return false;        
        }

        #endregion

        #region 数据访问

        public override T[][] GetSignalFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return null;
        }

        public override T[][] GetSignalFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return null;
        }

        #endregion

        protected override void InternalInitialize()
        {
            // initialize reader and writer;
            writer = new ASCIIWriter();
            // The Recording back-reference lets ASCIIReader.ASCRec and the writer reach this
            // instance.
            writer.Recording = this;

            reader = new ASCIIReader();
            reader.Recording = this;            
        }

        protected override void PrepareRead()
        {
        }

        protected override void RefreshRecordingProperty()
        {
        }

        /// <summary>
        /// Constant, whatever signals have been added.
        /// </summary>
        public override int SignalCount
        {
            get
            {
                return 1;
            }
        }
    }
}
