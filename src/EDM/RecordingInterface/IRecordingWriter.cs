/*
 * Writer counterpart of IRecordingReader: a settable Recording, Write to a recording, path, stream
 * or signal, and Close.
 */
using System.IO;

namespace EDM.RecordingInterface
{
    public interface IRecordingWriter
    {
        IRecording Recording { get; set; }

        bool Write(IRecording recording);

        bool Write(string recordingPath);
        bool Write(Stream recordingStream);
        bool Write(ISignal signal);
        bool Close();
    }
}
