/*
 * Contract for a signal that caches frames by index and tracks a settable reference count.
 */
namespace EDM.RecordingInterface
{
    public interface ICacheableSignal
    {
        int ReferencedCount { get; set; }

        double[][] GetCachedFrame(int frameIndex, bool applyDisplayFormat = true);

        void CachingFrame(int frameIndex, double[][] frameData = null);
    }
}
