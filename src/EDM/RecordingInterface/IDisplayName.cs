/*
 * Single settable DisplayName property, inherited by ISignal and ILiveSignal.
 */
namespace EDM.RecordingInterface
{
    public interface IDisplayName
    {
        string DisplayName { get; set; }
    }
}
