/*
 * FrameData pairs one frame's jagged array of samples with its signal and frame indexes. Equality
 * and hashing come from those two indexes alone, never from the data.
 */
namespace EDM.RecordingInterface
{
    public class FrameData<T>
    {
        public T[][] Datas;
        public int FrameIndex;
        public int SignalIndex;

        public FrameData(int signalIndex, int frameIndex, T[][] frameData)
        {
            this.SignalIndex = signalIndex;
            this.FrameIndex = frameIndex;
            this.Datas = frameData;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var other = obj as FrameData<T>;
            if (other == null)
            {
                return false;
            }
            return (this.SignalIndex == other.SignalIndex) && (this.FrameIndex == other.FrameIndex);
        }

        public override int GetHashCode()
        {
            return FrameDataHashCode(this.SignalIndex, this.FrameIndex);
        }

        /// <summary>
        /// Packs the pair into one int; for example, signal 2 and frame 15 give 2000015. Pairs stay
        /// distinct only while frameIndex is below 1,000,000 and the product does not overflow.
        /// </summary>
        internal static int FrameDataHashCode(int signalIndex, int frameIndex)
        {
            return (signalIndex * 1000000) + frameIndex;
        }
    }
}
