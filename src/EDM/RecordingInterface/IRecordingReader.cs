/*
 * Reader contract with a settable Recording, reading from another IRecording, a path or a stream,
 * and serving frames by signal index or ISignal through the same overloads as
 * IRecording.GetSignalFrame.
 */
using System.IO;

namespace EDM.RecordingInterface
{
    public interface IRecordingReader
    {
        IRecording Recording { get; set; }

        bool Read(IRecording recording);

        bool Read(string recordingPath);
        bool Read(Stream recordingStream);
        bool Close();

        T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt);
        T[][] GetFrame<T>(int signalIndex, int frameIndex);
        T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt);
        T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex);

        double[][] GetFrame(ISignal signal,int frameIndex);
        double[][] GetFrame(ISignal signal, int startFrameIndex, int endFrameIndex);
    }
}
