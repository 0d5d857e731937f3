/*
 * Carries the outcome and combine progress of a stream recording operation, and wraps it in
 * EventArgs so handlers receive it.
 */
using System;

namespace EDM.Recording
{
    public class StreamRecordingStatus
    {

        public bool IsError;

        /// <summary>
        /// 操作完成! or 系统出现异常,请转换失败！……等状态信息
        /// </summary>
        public string Message;
        //合并状态相关信息
        public bool IsCombining;
        public int TotalCombineStep;
        public int CurrentCombineStep;
        public bool IsNASStatsRecord;

    }

    public class StreamRecordingStatusNotifyEventArgs : EventArgs
    {
        private StreamRecordingStatus status;
        public StreamRecordingStatus Status
        {
            get { return this.status; }
        }

        public StreamRecordingStatusNotifyEventArgs(StreamRecordingStatus status)
        {
            // Keeps the reference rather than a copy, so handlers see later changes made to the
            // same status object.
            this.status = status;
        }
    }

}
