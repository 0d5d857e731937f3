/*
 * Delegate types for callbacks that look up an ISignal by names or device identifiers, for
 * handlers that supply frame data as jagged double arrays, and for export, property-change and
 * rename event handlers.
 */
namespace EDM.RecordingInterface
{
    /// <summary>
    /// Receives two indices into list rather than two elements, so the handler reads the elements
    /// itself.
    /// </summary>
    public delegate int CompareIt<T>(int index1, int index2, T[] list);

    public delegate ISignal DelGetPALiveSignal(string signalName);

    public delegate ISignal DelGetPALiveSignalByDisplayName(string displayName);

    public delegate ISignal DelGetSignal(string recName, string signalName);

    public delegate ISignal DelGetSpiderLiveSignal(uint deviceId, string sn, int signalID, string signalName);

    public delegate ISignal DelGetTDRProfileSignal(string recName, string signalName);

    public delegate ISignal DelVDCGetSignal(string recName, string signalName, global::Common.VDCSignalType type);

    public delegate double[][] FrameDataRequiredHandler(int frameSz, int frame);

    /// <summary>
    /// Takes a frame range frame1 to frame2, where FrameDataRequiredHandler takes a single frame
    /// index.
    /// </summary>
    public delegate double[][] FramesDataRequiredHandler(int frameSz, int frame1, int frame2);

    /// <summary>
    /// A handler must assign both out parameters before returning, even when it returns false.
    /// </summary>
    public delegate bool ODSPropertiesRequiredHandler(SignalAdapterStructure sas, int sigIndex, out SignalProperties sigProperties, out bool bApplyToRemaining);

    public delegate void PropertiesRequiredHandler(int signalcount);

    public delegate void RecordingExportedEventHandler(object sender, RecordingExportArgs e);

    public delegate void SignalExportedEventHandler(object sender, SignalExportArgs e);

    public delegate void SignalPropertyChangedEventHandler(object sender, SignalPropertyChangeArgs e);

    public delegate void SignalRenameEventHandler(SignalRenameArgs e);
}
