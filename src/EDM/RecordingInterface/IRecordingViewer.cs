/*
 * Generic viewer contract that holds a recording, adds or removes views by signal and frame index,
 * starts, pauses and stops them, and raises DataPrepared with FrameData<T>.
 */
namespace EDM.RecordingInterface
{
    public delegate void DataPreparedEventHanlder<T>(IRecording rec, FrameData<T> data);

    public interface IRecordingViewer<T>
    {
        IRecording Recording { get; set; }
        event DataPreparedEventHanlder<T> DataPrepared;
        bool AddView(int signalIndex,int frameIndex);
        bool RemoveView(int signalIndex);
        bool ClearView();
        bool StopView();
        bool PauseView();
        bool StartView();
    }
}
