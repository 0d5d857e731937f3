/*
 * Contract for a recording: an ordered set of ISignal objects with per-signal frame count, frame
 * size, dimension count, name, units and labels, plus frame reads, reading and writing by path or
 * stream, export to RecordingType formats and import. Frames come back as jagged arrays. Overloads
 * taking DisplayFormat and ZAxisQuantity choose the presentation, and the range overloads take a
 * start and an end frame index.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EDM.RecordingInterface
{
    public interface IRecording
    {
        /// <summary>
        /// The property of recording
        /// </summary>
        RecordingProperty RecordingProperty { get; set; }

        /// <summary>
        /// The signals in recording
        /// </summary>
        List<ISignal> Signals { get; }

        ISignal this[int index] { get; }

        int SignalCount { get; }

        ulong GetSignalFrameCount(int signalIndex);
        ulong GetSignalFrameSize(int signalIndex);

        ulong GetSignalDimensionCount(int signalIndex);

        string GetSignalName(int signalIndex);

        string GetSignalUnit(int signalIndex, int dimensionIndex);

        string GetSignalLabel(int signalIndex, int dimensionIndex);

        /// <summary>
        /// Signals are addressed by position in these overloads and by ISignal object in the
        /// double[][] overloads below.
        /// </summary>
        T[][] GetSignalFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt);
        T[][] GetSignalFrame<T>(int signalIndex, int frameIndex);
        T[][] GetSignalFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt);
        T[][] GetSignalFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex);

        double[][] GetSignalFrame(ISignal signal,int frameIndex);
        double[][] GetSignalFrame(ISignal signal, int startFrameIndex, int endFrameIndex);

        bool Read(string recordingPath);
        bool Read(Stream recordingStream);

        bool Write(string recordingPath);
        bool Write(Stream recodingStream);
        /// <summary>
        /// Write accepts four sources: a path, a stream, a whole recording or a single signal.
        /// </summary>
        bool Write(IRecording srcRecording);
        bool Write(ISignal signal);

        bool CanExport(RecordingType type);

        bool Export(RecordingType type, string savePath);
        bool Export(RecordingType type, string savePath, Action<ExportStatus> delStatus, ExportStatus status);

        bool Export(RecordingType type, string savePath, ISignal signal);
        bool Export(RecordingType type, string savePath, ISignal signal,
            Action<ExportStatus> delStatus, ExportStatus status);

        bool Import(IRecording recording);

        bool Close();

        event RecordingExportedEventHandler RecordingExported;

        bool EnableExportation { get; set; }
    }
}
