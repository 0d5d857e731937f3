/*
 * Forms the shared base for recording writers. Derived classes implement the four abstract Write
 * overloads, while this base holds the recording being written and an optional file stream,
 * exposes a CommonRecording's export status, and closes the stream. Recording must hold a
 * CommonRecording before DelExportStatus or ExportStatus is read, since the as-cast yields null
 * otherwise.
 */
using System;
using System.IO;
using EDM.RecordingInterface;
using Common;

namespace EDM.Recording
{
    public abstract class CommonRecordingWriter : IRecordingWriter
    {
        protected Action<ExportStatus> DelExportStatus
        {
            get
            {
                return (recording as CommonRecording).delExportStatus;
            }
        }
        protected ExportStatus ExportStatus
        {
            get
            {
                return (recording as CommonRecording).exportStatus;
            }
        }

        #region IRecordingWriter 成员

        public abstract bool Write(IRecording recording);
        public abstract bool Write(string recordingPath);
        public abstract bool Write(Stream recordingStream);
        public abstract bool Write(IRecording recording, string recordingPath);

        public IRecording Recording
        {
            get
            {
                return recording;
            }
            set
            {
                recording = value;
            }
        }

        /// <summary>
        /// Per-signal writing does nothing by default and reports success; derived writers may
        /// override it.
        /// </summary>
        public virtual bool Write(ISignal signal)
        {
            return true;
        }

        public virtual bool Close()
        {
            CloseWriter();

            return true;
        }

        #endregion

        #region 附属方法
        /// <summary>
        /// Clearing the field after disposal means a repeated Close finds nothing to release.
        /// </summary>
        protected virtual void CloseWriter()
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
        }

        #endregion

        #region 成员变量
        /// <summary>
        /// 操作的文件；可能为临时文件
        /// </summary>
        protected FileStream fileStream;
        /// <summary>
        /// 引擎变量
        /// </summary>
        protected IRecording recording;
        #endregion
    }
}
