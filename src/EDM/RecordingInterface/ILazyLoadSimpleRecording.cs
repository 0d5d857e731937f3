using System;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// A recording that is opened only when Load is called.
    /// </summary>
    public interface ILazyLoadSimpleRecording
    {
        IRecording Recording { get; set; }
        DateTime CreateTime { get; }
        string RecordingPath { get; }
        void Load();
    }
}
