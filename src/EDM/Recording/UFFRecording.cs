/*
 * Represents a UFF recording and hands file parsing to a UFFRecordingReader and output to a
 * UFFRecordingWriter, both created by InternalInitialize and pointed back at this instance. After
 * a read, the current header supplies the user and the test note; CanExport reads the file itself
 * when no header is set yet. Writing a signal first builds a fresh header for it. SetUFFField
 * edits one field in place in the file: it counts CRLF line endings from a header's position and
 * then skips a per-field byte offset.
 */
using EDM.RecordingInterface;
using System.Collections.Generic;
using Common;
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace EDM.Recording
{
    public class UFFRecording : CommonRecording
    {
        internal const int frameSize = 1024;

        private UFFFileHeader curHeader;
        /// <summary>
        /// Only the path constructor creates this list; the other constructors leave it null until
        /// Headers is assigned.
        /// </summary>
        private List<UFFFileHeader> headers;

        [System.ComponentModel.DefaultValue(false)]
        public bool IsExternalUFFFile { get; set; }

        public UFFRecording()
        {
        }

        public UFFRecording(string recordingPath) : base(recordingPath)
        {
            headers = new List<UFFFileHeader>();
        }

        public UFFRecording(IRecording recording) : base(recording) { }

        public UFFRecording(IRecording recording, string recordingPath) : base(recording, recordingPath) { }

        public List<UFFFileHeader> Headers
        {
            get => headers;
            set => headers = value;
        }

        public UFFFileHeader CurrentHeader
        {
            get => curHeader;
            set => curHeader = value;
        }

        public override int SignalCount
        {
            get
            {
                // A missing signal list counts as zero signals.
                if (Signals == null)
                {
                    return 0;
                }
                else
                {
                    return Signals.Count;
                }
            }
        }

        protected override void InternalInitialize()
        {
            reader = new UFFRecordingReader();
            writer = new UFFRecordingWriter();
            reader.Recording = this;
            writer.Recording = this;
        }

        protected override void PrepareRead()
        {
            // onReading blocks re-entry while a read is running, and bReadOnce is set only by a
            // successful read, so a failed read is tried again on the next call.
            if (!bReadOnce && !onReading)
            {
                onReading = true;
                bReadOnce = Read(RecordingProperty.RecordingPath);
                onReading = false;
            }
        }

        public override bool Read(string recordingPath)
        {
            if (!(reader.Read(recordingPath)))
                return false;

            InitializePropertiesAfterRead();
            return true;
        }

        /// <summary>
        /// A stream read copies no header properties; it adds one UFFSignal with index 0 instead.
        /// </summary>
        public override bool Read(Stream recordingStream)
        {
            if (reader.Read(recordingStream))
            {
                ISignal uffSignal = new UFFSignal(this, 0u);
                AddSignal(uffSignal);
                return true;
            }

            return false;
        }

        private void InitializePropertiesAfterRead()
        {
            // Records 5 and 4 of the current header each give their first field, trimmed, so
            // CurrentHeader must be set by the time this runs.
            RecordingProperty.User = CurrentHeader[5][0].DataString.Trim();
            RecordingProperty.TestNote = CurrentHeader[4][0].DataString.Trim();
        }

        public override bool Write(string recordingPath)
        {
            return writer.Write(recordingPath);
        }

        public override bool Write(Stream recordingStream)
        {
            return writer.Write(recordingStream);
        }

        public override bool Write(IRecording srcRecording)
        {
            return writer.Write(srcRecording);
        }

        public override bool Write(ISignal signal)
        {
            var uffHeader = new UFFFileHeader(signal);
            uffHeader.Signal.Recording = this;
            // The header is built in binary form only when the recording type is UFF_BINARAY, and
            // it becomes CurrentHeader before the writer runs.
            uffHeader.InitializeRecordingLines((RecordingProperty.RecordingType == RecordingType.UFF_BINARAY), signal);

            CurrentHeader = uffHeader;

            return writer.Write(signal);
        }

        public override bool Export(RecordingType type, string savePath)
        {

            // The requested type is used only for this check; the output itself comes from
            // Write(savePath), and the exported event is raised on both success and failure.
            if (!CanExport(type))
            {
                return false;
            }

            if (Write(savePath))
            {
                OnRecordingExported(new RecordingExportArgs(ExportRecordingResult.Successfully, savePath, null));
                return true;
            }

            OnRecordingExported(new RecordingExportArgs(ExportRecordingResult.Failed, savePath, null));
            return false;
        }


        public override bool Export(RecordingType type, string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            // The status target and callback are stored in fields before the plain Export runs.
            exportStatus = status;
            delExportStatus = delStatus;
            return Export(type, savePath);
        }

        public override T[][] GetSignalFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return reader.GetFrame<T>(signalIndex, frameIndex, format, zQtt);
        }

        public override T[][] GetSignalFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Close()
        {
            // File lengths are taken before and after base.Close; only a change calls
            // UpdateMinMaxData with the old and new lengths, and the current header is closed
            // last.
            var fileLength = new FileInfo(RecordingProperty.RecordingPath).Length;
            IsClosed = base.Close();
            var newFileLength = new FileInfo(RecordingProperty.RecordingPath).Length;

            if (fileLength != newFileLength)
            {
                UpdateMinMaxData(fileLength, newFileLength);
            }

            if (curHeader != null)
            {
                curHeader.CloseHeader();
            }

            return IsClosed;
        }

        public override bool Import(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool CanExport(RecordingType type)
        {
            // With no current header, the file is read first and its first header is taken.
            if (curHeader == null)
            {
                if (!Read(RecordingProperty.RecordingPath))
                {
                    return false;
                }

                curHeader = headers[0];
            }

            // Export only goes to the opposite format: a binary header allows UFF_ASCII, and a
            // text header allows UFF_BINARAY.
            if (curHeader.IsBinary)
                return type == RecordingType.UFF_ASCII;
            else
                return type == RecordingType.UFF_BINARAY;
        }

        protected override void RefreshRecordingProperty()
        {
        }

        public void ReaderSetUFFField(UFFFileHeader targetHeader, int recordIndex, int fieldIndex, string newStr, 
            int padLeft2Digit, int padRight2Text)
        {
            (reader as UFFRecordingReader).SetUFFField(targetHeader, recordIndex, fieldIndex, newStr, 
                padLeft2Digit, padRight2Text);
        }

        /// <summary>
        /// Overwrites one field in place. After seeking to the header's position, the record index
        /// selects a line and the field index selects a byte offset, and the padded text is written
        /// there as ASCII.
        /// </summary>
        public void SetUFFField(UFFFileHeader targetHeader, int recordIndex, int fieldIndex, string newStr, 
            int padLeft2Digit, int padRight2Text)
        {
            var path = RecordingProperty.RecordingPath;
            var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

            fs.Seek(targetHeader.Position, SeekOrigin.Begin);

            int lineIndex = 0;
            bool bCRDetect = false;
            // A CR sets the flag, an LF right after it ends a line, and any other byte clears it.
            // With recordIndex 2 the loop stops after the third CRLF, at the start of the fourth
            // line from Position.
            while (lineIndex < recordIndex + 1)
            {
                var b = fs.ReadByte();
                // Reaching the end of the file before the line leaves the file unchanged.
                if (b < 0)
                {
                    fs.Close();
                    return;
                }
                var c = (char)b;
                if (c == '\r')
                {
                    bCRDetect = true;
                }
                else if (bCRDetect)
                {
                    if (c == '\n')
                    {
                        lineIndex++;
                    }
                    else
                    {
                        bCRDetect = false;
                    }
                }
            }

            // The offset comes from a fixed table indexed by record and then by field, and that
            // many bytes are read and discarded.
            var offset = CommonConstant.UFFFieldsOffset[recordIndex][fieldIndex];
            int i = 0;
            while (i++ < offset)
            {
                var c = (char)fs.ReadByte();
            }

            var sw = new StreamWriter(fs, Encoding.ASCII);
            // Left padding runs before right padding; each one cuts longer text and is skipped
            // when its width is zero or less, so "12" with padLeft2Digit 5 becomes "   12".
            if (padLeft2Digit > 0)
            {
                if (newStr.Length > padLeft2Digit)
                    newStr = newStr.Substring(0, padLeft2Digit);
                else
                    newStr = newStr.PadLeft(padLeft2Digit, ' ');
            }
            if(padRight2Text > 0)
            {
                if (newStr.Length > padRight2Text)
                    newStr = newStr.Substring(0, padRight2Text);
                else
                    newStr = newStr.PadRight(padRight2Text, ' ');
            }

            sw.Write(newStr);
            // Closing the writer flushes the text and also closes the FileStream.
            sw.Close();
        }
    }
}
