/*
 * Recording type for GPS files, built on CommonRecording, that reads its data lazily through the
 * GPSRecordingReader created in InternalInitialize. PrepareRead calls Read once with the recording
 * path, and the reader's GPSFileHeader then parses the file and adds the GPS signals to this
 * recording.
 */
using System;
using System.IO;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    public class GPSRecording : CommonRecording
    {
        public GPSRecording()
        {

        }
        public GPSRecording(string recordingPath)
            : base(recordingPath)
        {

        }

        public GPSRecording(IRecording recording)
            : base(recording)
        {

        }

        public GPSRecording(IRecording recording, string recordingPath)
            : base(recording, recordingPath)
        {
            
        }

        /// <summary>
        /// Counts the signals already added, and returns 0 while Signals is null.
        /// </summary>
        public override int SignalCount
        {
            get 
            {
                if (Signals == null)
                {
                    return 0;
                }
                return Signals.Count; 
            }

        }

        /// <summary>
        /// Success depends only on the reader; the signals themselves are added by the header while
        /// the reader parses.
        /// </summary>
        public override bool Read(string recordingPath)
        {
            if (!this.reader.Read(recordingPath))
                return false;

            return true;
        }

        /// <summary>
        /// With the GPSRecordingReader set in InternalInitialize, the stream read returns true
        /// without reading, so this adds a single GPSSignal built without an index.
        /// </summary>
        public override bool Read(Stream recordingStream)
        {
            if (this.reader.Read(recordingStream))
            {
                ISignal signal = new GPSSignal(this);
                AddSignal(signal);
                return true;
            }
            else
            {
                return false;
            }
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

        protected override void InternalInitialize()
        {
            // The reader's constructor creates the GPSFileHeader that parses the file and adds its
            // signals to this recording.
            this.reader = new GPSRecordingReader(this);
            this.reader.Recording = this;

            this.property.Instruments = "GRS";
            this.property.RecordingType = RecordingType.GPS;
        }
        protected override void PrepareRead()
        {
            // onReading stops a nested call while a read is running. bReadOnce stays false after a
            // failed read, so the next call tries again.
            if (!bReadOnce && !onReading)
            {
                onReading = true;
                bReadOnce = Read(this.RecordingProperty.RecordingPath);
                onReading = false;
            }
        }
        protected override void RefreshRecordingProperty()
        {
            ;
        }
    }
}
