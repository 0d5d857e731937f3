using System.IO;
using EDM.Recording;
using EDM.RecordingInterface;
using Xunit;

namespace Recording.Tests
{
    public class UffTests
    {
        [Fact]
        public void OpenRecording_UffAscii_ReadsNamesUnitsAndValues()
        {
            string dir = TestFiles.NewFolder();
            string path = TestFiles.Write(dir, "one.uff", TestFiles.Uff58("sig1", 17, 0, 0.001, new double[] { 1, 2, 3, 4, 5, 6 }));

            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording rec));
            Assert.Equal(1, rec.SignalCount);
            ISignal sig = rec.Signals[0];
            Assert.Equal("sig1", sig.Name);
            Assert.Equal(SignalType.Time, sig.Type);
            double[][] frame = sig.GetFrame<double>(0);
            TestFiles.Near(new double[] { 0, 0.001, 0.002, 0.003, 0.004, 0.005 }, frame[0]);
            TestFiles.Near(new double[] { 1, 2, 3, 4, 5, 6 }, frame[1]);
            Assert.True(RecordingManager.Manager.CloseRecording(path));
        }
    }
}
