namespace EDM.RecordingInterface
{
    /// <summary>
    /// A recording that is opened only when Load is called; no member is called through the
    /// interface.
    /// </summary>
    public interface ILazyLoadSimpleRecording
    {
    }
}
