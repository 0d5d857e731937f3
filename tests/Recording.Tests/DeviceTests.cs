using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALMELIX.Reader;
using EDM.Recording;
using EDM.RecordingInterface;
using Xunit;

namespace Recording.Tests
{
    /// <summary>
    /// Device recordings (NAS .ods/.dat, streamed recordings, DRD parts) to ATFX, through
    /// RecordExporter and the ODSWrap stand-in, read back with RecordingManager.
    /// </summary>
    public class DeviceTests : TempFolderTests
    {
        /// <summary>
        /// Opens atfx and checks its signals: names, x unit s, y units, step DeviceStep, and the
        /// values of the frames given per signal (channel and first frame, frame count).
        /// </summary>
        private static void CheckAtfx(string atfx, string[] names, int[] channels, int[] firsts, int[] frameCounts)
        {
            Assert.True(RecordingManager.Manager.OpenRecording(atfx, out IRecording rec));
            try
            {
                Assert.Equal(names, rec.Signals.Select(s => s.Name).ToArray());
                for (int i = 0; i < names.Length; i++)
                {
                    ISignal sig = rec.Signals[i];
                    Assert.Equal("s", sig.GetUnit(0));
                    Assert.Equal(TestFiles.DeviceUnits[channels[i]], sig.GetUnit(1));
                    Assert.Equal((ulong)frameCounts[i], sig.FrameCount);
                    foreach (int f in new[] { 0, frameCounts[i] - 1 })
                    {
                        double[][] frame = sig.GetFrame<double>(f);
                        TestFiles.Near(new[] { 0, TestFiles.DeviceStep, 2 * TestFiles.DeviceStep, 3 * TestFiles.DeviceStep }, frame[0]);
                        TestFiles.Near(TestFiles.DeviceValues(channels[i], firsts[i] + f), frame[1]);
                    }
                }
            }
            finally
            {
                Assert.True(RecordingManager.Manager.CloseRecording(atfx));
            }
        }

        [Fact]
        public void ExportNASRecord_OdsWithDat_BecomesAtfx()
        {
            string dir = TestFiles.NewFolder();

            Assert.True(new RecordExporter(Path.Combine(dir, "nas.atfx")).ExportNASRecord(TestFiles.NasRecording(dir, "nas", 110, 3)));

            CheckAtfx(Path.Combine(dir, "nas.atfx"), TestFiles.DeviceNames, new[] { 0, 1 }, new[] { 0, 0 }, new[] { 3, 3 });
        }

        [Fact]
        public void OpenRecording_DataFileCutShort_ReadsNoValueOfAnotherFrame()
        {
            string dir = TestFiles.NewFolder();
            string atfx = Path.Combine(dir, "nas.atfx");
            Assert.True(new RecordExporter(atfx).ExportNASRecord(TestFiles.NasRecording(dir, "nas", 110, 3)));
            using (var data = new FileStream(Path.Combine(dir, "nas.dat"), FileMode.Open))
                data.SetLength(data.Length - 4);

            Assert.True(RecordingManager.Manager.OpenRecording(atfx, out IRecording rec));
            ISignal rear = rec.Signals[1];
            rear.GetFrame<double>(1);
            double[] last = rear.GetFrame<double>(2)[1];
            Assert.True(RecordingManager.Manager.CloseRecording(atfx));
            double[] expected = TestFiles.DeviceValues(1, 2);
            expected[expected.Length - 1] = 0;
            TestFiles.Near(expected, last);
        }

        [Fact]
        public void ExportNASFolderRecording_TwoRecordings_BecomeOneAtfx()
        {
            string dir = TestFiles.NewFolder();
            TestFiles.NasRecording(dir, "b", 110, 1, first: 10);
            TestFiles.NasRecording(dir, "a", 110, 2);
            var status = new ExportStatus();

            CommonRecording.ExportNASFolderRecording(dir, s => { }, status);

            Assert.True(status.IsExportSuccessed);
            // Ordered by the channel number that ends the first channel label: Device1 (a), Device11 (b).
            CheckAtfx(Path.Combine(dir, Path.GetFileName(dir) + ".atfx"), new[] { "Front", "Rear", "Front", "Rear" },
                new[] { 0, 1, 0, 1 }, new[] { 0, 0, 10, 10 }, new[] { 2, 2, 1, 1 });
            Assert.False(File.Exists(Path.Combine(dir, "a.atfx")));
        }

        [Fact]
        public void Write_StreamedChunks_LandOnDisk()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "stream.rec");
            byte[] data = TestFiles.Concat(TestFiles.OdsInfo(110, Guid.NewGuid(), 2), TestFiles.DeviceFrames(0, 2));
            var exporter = new RecordExporter(path);

            Assert.True(exporter.Initialize(false));
            for (int at = 0; at < data.Length; at += 1000)
            {
                byte[] chunk = data.Skip(at).Take(1000).ToArray();
                Assert.True(exporter.Write(chunk, chunk.Length) > 0);
            }
            Assert.Equal(data.Length, exporter.offset);
            exporter.Uninitialize();

            Assert.Equal(data, File.ReadAllBytes(path));
        }

        /// <summary>
        /// Version 200 recordings are streamed through Write in ATFX mode: the converter gets the
        /// data in 5 MiB blocks that cut frames, combines each channel's values and the ATFX points
        /// at them.
        /// </summary>
        [Fact]
        public void ExportNASRecord_StreamedInChunks_BecomesAtfx()
        {
            string dir = TestFiles.NewFolder();
            const int frames = 14000;
            string ods = TestFiles.NasRecording(dir, "big", 200, frames);
            var status = new ExportStatus();

            Assert.True(new RecordExporter(Path.Combine(dir, "big.atfx")).ExportNASRecord(ods, null, s => { }, status));

            Assert.Equal(2L * frames * TestFiles.DeviceFrameSize * 4, new FileInfo(Path.Combine(dir, "big.dat")).Length);
            Assert.Empty(Directory.GetFiles(dir, "big.*.dat"));
            CheckAtfx(Path.Combine(dir, "big.atfx"), TestFiles.DeviceNames, new[] { 0, 1 }, new[] { 0, 0 }, new[] { frames, frames });
        }

        /// <summary>
        /// A wrapped circular recording (version 300) is converted from its write cursor on, so the
        /// oldest frame comes first.
        /// </summary>
        [Fact]
        public void ExportNASRecord_WrappedCircularRecording_StartsAtWriteCursor()
        {
            string dir = TestFiles.NewFolder();

            Assert.True(new RecordExporter(Path.Combine(dir, "loop.atfx")).ExportNASRecord(TestFiles.CircularNasRecording(dir, "loop", 5, cursor: 2)));

            CheckAtfx(Path.Combine(dir, "loop.atfx"), TestFiles.DeviceNames, new[] { 0, 1 }, new[] { 0, 0 }, new[] { 5, 5 });

            // an info block ending 24 bytes before the first 4 MiB read ends, so that the circular
            // parameter block comes in the next read
            dir = TestFiles.NewFolder();
            Assert.True(new RecordExporter(Path.Combine(dir, "loop.atfx")).ExportNASRecord(TestFiles.CircularNasRecording(dir, "loop", 5, cursor: 2, extraDimensions: 14, extraChannels: 8448)));
            CheckAtfx(Path.Combine(dir, "loop.atfx"), TestFiles.DeviceNames, new[] { 0, 1 }, new[] { 0, 0 }, new[] { 5, 5 });
        }

        /// <summary>
        /// A wrapped circular recording of several 5 MiB blocks, whose last read leaves more than a
        /// block queued, still comes out oldest frame first.
        /// </summary>
        [Fact]
        public void ExportNASRecord_LargeWrappedCircularRecording_StartsAtWriteCursor()
        {
            string dir = TestFiles.NewFolder();
            const int frames = 450000;

            Assert.True(new RecordExporter(Path.Combine(dir, "loop.atfx")).ExportNASRecord(TestFiles.CircularNasRecording(dir, "loop", frames, cursor: 100000)));

            CheckAtfx(Path.Combine(dir, "loop.atfx"), TestFiles.DeviceNames, new[] { 0, 1 }, new[] { 0, 0 }, new[] { frames, frames });
        }

        /// <summary>
        /// A channel whose quantity has no NVH type (0) gets no "nvh_type" parameter; it is
        /// exported all the same.
        /// </summary>
        [Fact]
        public void ExportNASRecord_QuantityWithoutNvhType_BecomesAtfx()
        {
            string dir = TestFiles.NewFolder();
            string ods = TestFiles.NasRecording(dir, "nas", 110, 3);
            // nvhType of the first measurement quantity (Front): after the records before the
            // quantities, its 128-byte label and 40 bytes.
            int nvhTypeAt = 336 + 32 + 2 * 496 + 3 * 32 + 3 * 152 + 3 * 136 + 128 + 40;
            foreach (string file in new[] { ods, Path.ChangeExtension(ods, ".dat") })
            {
                byte[] bytes = File.ReadAllBytes(file);
                BitConverter.GetBytes(0).CopyTo(bytes, nvhTypeAt);
                File.WriteAllBytes(file, bytes);
            }

            Assert.True(new RecordExporter(Path.Combine(dir, "nas.atfx")).ExportNASRecord(ods));

            CheckAtfx(Path.Combine(dir, "nas.atfx"), TestFiles.DeviceNames, new[] { 0, 1 }, new[] { 0, 0 }, new[] { 3, 3 });
        }

        /// <summary>
        /// Three split parts: p1 and p2 of one recording (split numbers 1, 2), p3 of another. They
        /// are combined into Recording_1/p1_1-2 and Recording_2/p3_1-1, each converted to an ATFX
        /// named after its folder; the combine labels the signal channels Ch1 and Ch2.
        /// </summary>
        [Fact]
        public void CombineDRDFiles_SplitParts_ConvertToAtfxPerRecording()
        {
            string dir = TestFiles.NewFolder();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            var datx = new[]
            {
                TestFiles.DrdPart(dir, "p1", first, 1, 0, 2),
                TestFiles.DrdPart(dir, "p2", first, 2, 2, 1),
                TestFiles.DrdPart(dir, "p3", second, 1, 0, 1),
            };
            var files = datx.Concat(datx.Select(f => Path.ChangeExtension(f, ".ods"))).Concat(datx.Select(f => Path.ChangeExtension(f, ".ext"))).ToArray();
            var converter = new DRDConverter();

            List<string> folders = converter.CombineDRDFiles(files);

            Assert.Equal(new[] { Path.Combine(dir, "Recording_1", "p1_1-2"), Path.Combine(dir, "Recording_2", "p3_1-1") }, folders);
            Assert.True(converter.ConvertDATATFXFileSimple(folders), converter.ErrorMSG);
            CheckAtfx(Path.Combine(folders[0], "p1_1-2.atfx"), new[] { "Ch1", "Ch2" }, new[] { 0, 1 }, new[] { 0, 0 }, new[] { 3, 3 });
            CheckAtfx(Path.Combine(folders[1], "p3_1-1.atfx"), new[] { "Ch1", "Ch2" }, new[] { 0, 1 }, new[] { 0, 0 }, new[] { 1, 1 });
        }

        /// <summary>
        /// A last part whose .ods is empty is left out of the combined .ods, which keeps the first
        /// part's channel table.
        /// </summary>
        [Fact]
        public void CombineDRDFiles_EmptyLastOds_KeepsChannelTable()
        {
            string dir = TestFiles.NewFolder();
            Guid guid = Guid.NewGuid();
            var datx = new[] { TestFiles.DrdPart(dir, "p1", guid, 1, 0, 2), TestFiles.DrdPart(dir, "p2", guid, 2, 2, 1) };
            File.WriteAllBytes(Path.ChangeExtension(datx[1], ".ods"), new byte[0]);
            var files = datx.Concat(datx.Select(f => Path.ChangeExtension(f, ".ods"))).Concat(datx.Select(f => Path.ChangeExtension(f, ".ext"))).ToArray();

            List<string> folders = new DRDConverter().CombineDRDFiles(files);

            // The channel table: 2 channels of 496 bytes after the 336-byte header and the 32-byte table header.
            byte[] before = File.ReadAllBytes(Path.ChangeExtension(datx[0], ".ods")).Skip(368).Take(2 * 496).ToArray();
            Assert.Equal(before, File.ReadAllBytes(Path.Combine(folders[0], "p1.ods")).Skip(368).Take(2 * 496).ToArray());
        }

        [Fact]
        public void ExportNASRecord_TruncatedHeader_ReturnsFalseWithStatus()
        {
            string dir = TestFiles.NewFolder();
            string ods = TestFiles.NasRecording(dir, "bad", 110, 1);
            File.WriteAllBytes(ods, File.ReadAllBytes(ods).Take(300).ToArray());
            var status = new ExportStatus();

            Assert.False(new RecordExporter(Path.Combine(dir, "bad.atfx")).ExportNASRecord(ods, null, s => { }, status));

            Assert.Equal("Failed to read header buffer", status.ExportInformation);
            Assert.False(File.Exists(Path.Combine(dir, "bad.atfx")));
        }

        [Fact]
        public void DrdJobs_RefuseMissingInput()
        {
            string dir = TestFiles.NewFolder();
            var converter = new DRDConverter();
            Assert.Null(converter.CombineDRDFiles(new[] { Path.Combine(dir, "a.ods") }));
            Assert.Contains("does not contain any .datx files", converter.ErrorMSG);
            File.WriteAllBytes(Path.Combine(dir, "x.dat"), new byte[8]);
            Assert.False(converter.ConvertDATATFXFileSimple(new List<string> { dir }));
            Assert.Contains("does not contain any .ods files", converter.ErrorMSG);
        }
    }
}
