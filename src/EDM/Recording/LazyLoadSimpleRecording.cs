/*
 * Holds a recording path and the recording time read at construction, and opens the recording only
 * when Load is first called. Load checks and opens under a lock, so concurrent callers open it
 * once. If OpenRecording fails, Recording stays null and a later Load tries again.
 */
using System;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    public class LazyLoadSimpleRecording: ILazyLoadSimpleRecording
    {
        private readonly object syncObj = new object();

        public IRecording Recording { get; set; }

        public DateTime CreateTime { get; private set; }


        public string RecordingPath { get; protected set; }

        public LazyLoadSimpleRecording(string recordingPath)
        {
            RecordingPath = recordingPath;
            CreateTime = RecordingManager.Manager.GetRecordingTime(recordingPath);
        }

        public void Load()
        {
            lock (syncObj)
            {
                if (Recording == null)
                {
                    LoadRecording();
                }
            }
        }


        /// <summary>
        /// Overrides run inside Load's lock, and only while Recording is null.
        /// </summary>
        protected virtual void LoadRecording()
        {
            IRecording recording;
            if (RecordingManager.Manager.OpenRecording(RecordingPath, out recording))
            {
                Recording = recording;
            }
        }
    }
}
