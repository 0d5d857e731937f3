/*
 * Exercises the time-stamp tools on recordings that have a .ts or .tsdat beside them, mostly the
 * stamped UFF built by TestFiles.StampedUff, along with TimeSegmentExporter ranges on one or more
 * signals. Each test opens its files through the shared RecordingManager.Manager and passes every
 * path it opened to CloseAll at the end. Expected times come from At and ExpectedNs, so they
 * follow the same stamp layout the tools read. The tests cover writing and reading .tsdat files,
 * mapping point indexes to times and back, finding spans without stamps, taking the sampling rate
 * from the stamps, and the text reports.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using EDM.Recording;
using EDM.RecordingInterface;
using EDM.Utils;
using Xunit;

namespace Recording.Tests
{
    /// <summary>
    /// Time-stamp tools on a UFF time recording with a hand-made .ts beside it (TestFiles.StampedUff):
    /// 160 points at 32 Hz whose stamps put points 32, 64, 96, 128 at start + 1, 2, 4, 5 s.
    /// </summary>
    public class TimeStampToolTests : TempFolderTests
    {
        /// <summary>
        /// Turns an offset in seconds from the stamped recording's start into the DateTimeNano the
        /// tools return. For example, At(3) is the time of point 80, halfway between the stamps at
        /// point 64 (2 s) and point 96 (4 s).
        /// </summary>
        private static DateTimeNano At(double seconds)
        {
            return new DateTimeNano(TestFiles.StampedStart, 0).AddSeconds(seconds);
        }

        /// <summary>
        /// Expected nanosecond offsets from the start for points from..to inclusive, rounded from
        /// TestFiles.StampedSeconds. The range holds to - from + 1 values, so (94, 98) gives five.
        /// </summary>
        private static ulong[] ExpectedNs(int from, int to)
        {
            return Enumerable.Range(from, to - from + 1).Select(i => (ulong)Math.Round(TestFiles.StampedSeconds(i) * 1e9)).ToArray();
        }

        /// <summary>
        /// Closes each given path on the shared manager; the tests pass the .ts path next to the
        /// UFF so that both get closed.
        /// </summary>
        private static void CloseAll(params string[] paths)
        {
            foreach (string p in paths)
                RecordingManager.Manager.CloseRecording(p);
        }

        /// <summary>
        /// The expected length, 256 + 160 * 8 = 1536 bytes, counts 8 bytes for each of the 160
        /// points on top of 256 bytes. Reopened, the file is one frame of 160 points at 32 Hz that
        /// starts at the recording's start and keeps the GUID and serial number set on the source.
        /// </summary>
        [Fact]
        public void GenerateTSDATFile_WritesOneStampPerPoint_AndOpensWithTheRecordingsHeader()
        {
            string uff = TestFiles.StampedUff(TestFiles.NewFolder(), "tsdatSig", out string ts);
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording rec));
            // Only ATFX recordings carry a file GUID and serial number; set them as one would.
            rec.RecordingProperty.FileGUID = "0f8fad5b-d9cb-469f-a165-70867728950e";
            rec.RecordingProperty.MasterSN = 90123;

            // The file is written beside the recording, with the same name and the .tsdat
            // extension, which is where the next line looks for it.
            Utility.GenerateTSDATFile(rec);

            string tsdat = Path.ChangeExtension(uff, "tsdat");
            Assert.Equal(256 + 160 * 8, new FileInfo(tsdat).Length);
            Assert.True(RecordingManager.Manager.OpenRecording(tsdat, out IRecording trec));
            Assert.Equal(1, trec.SignalCount);
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", trec.RecordingProperty.FileGUID);
            Assert.Equal(90123u, trec.RecordingProperty.MasterSN);
            ISignal tsig = trec.Signals[0];
            Assert.Equal(At(0), tsig.Properties.GeneratedTime);
            Assert.Equal(32, tsig.Properties.samplingRate);
            Assert.Equal(160ul, tsig.FrameSize);
            Assert.Equal(1ul, tsig.FrameCount);
            Assert.Equal(160ul, tsig.Properties.BlockSize);

            // stamps[0] holds the point indexes and stamps[1] holds each point's offset from the
            // start in nanoseconds.
            ulong[][] stamps = Utility.ReadTimeStampData(trec, 0, 159);
            Assert.Equal(Enumerable.Range(0, 160).Select(i => (ulong)i), stamps[0]);
            Assert.Equal(ExpectedNs(0, 159), stamps[1]);

            // Points 94 to 98 straddle the stamp at point 96 (4 s). Each UTC time is the UTC start
            // plus that point's nanosecond offset, and the indexes come back through points.
            var utc = Utility.ReadTimeStampDataUTCFormat(out ulong[] points, trec, 94, 98);
            Assert.Equal(new ulong[] { 94, 95, 96, 97, 98 }, points);
            DateTimeNano startUtc = new DateTimeNano(TestFiles.StampedStart.ToUniversalTime(), 0);
            Assert.Equal(ExpectedNs(94, 98).Select(ns => startUtc.AddNanoSeconds((long)ns)), utc);
            CloseAll(tsdat, uff, ts);

            // A recording of July 2010 in Moscow (+4 h then, +3 h today) takes the UTC offset of its own date.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // TZ changes only inside this try, so the finally block puts the previous zone back
            // even when an assertion fails.
            try
            {
                SetZone("Europe/Moscow");
                uff = TestFiles.WriteBytes(TestFiles.NewFolder(), "summer.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Dx = 1.0 / 32, Date = "05-Jul-10 13:07:09" }));
                Assert.True(RecordingManager.Manager.OpenRecording(uff, out rec));
                rec.RecordingProperty.FileGUID = "0f8fad5b-d9cb-469f-a165-70867728950e";
                Utility.GenerateTSDATFile(rec);
                tsdat = Path.ChangeExtension(uff, "tsdat");
                Assert.True(RecordingManager.Manager.OpenRecording(tsdat, out trec));
                // The UFF date, 13:07:09 Moscow local time, comes back unchanged as the .tsdat's
                // GeneratedTime.
                Assert.Equal(new DateTimeNano(new DateTime(2010, 7, 5, 13, 7, 9), 0), trec.Signals[0].Properties.GeneratedTime);
                CloseAll(tsdat, uff);
                // 09:07:09 is 13:07:09 less the +4 h offset of that date. The 5 passed to
                // TestFiles.Tsdat reappears as the second DateTimeNano argument of point 0's UTC
                // time.
                tsdat = TestFiles.Tsdat(TestFiles.NewFolder(), Guid.NewGuid(), 1, new DateTime(2010, 7, 5, 9, 7, 9), 0, 32, 1, 1, 5);
                Assert.True(RecordingManager.Manager.OpenRecording(tsdat, out trec));
                Assert.Equal(new DateTimeNano(new DateTime(2010, 7, 5, 9, 7, 9), 5), Utility.ReadTimeStampDataUTCFormat(out points, trec, 0, 0)[0]);
                CloseAll(tsdat);
            }
            finally
            {
                // Restores the saved TZ; if it was unset, zone is null and SetEnvironmentVariable
                // removes the variable again.
                SetZone(zone);
            }
        }

        /// <summary>
        /// Points the process at a time zone through the TZ variable. It then clears the cached
        /// TimeZoneInfo and culture data, so later local-time conversions use the new zone and not
        /// the one read earlier.
        /// </summary>
        private static void SetZone(string tz)
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
        }

        /// <summary>
        /// The stamps give a piecewise-linear map in which points between two stamps are evenly
        /// spaced. Points 0 to 32 cover 1 s, so point 16 is at 0.5 s; points 64 to 96 cover 2 s at
        /// 62.5 ms each, so point 80 is at 3 s.
        /// </summary>
        [Fact]
        public void StampMapping_PointIndexToTimeAndBack_FollowsTheStamps()
        {
            string uff = TestFiles.StampedUff(TestFiles.NewFolder(), "mapSig", out string ts);
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording rec));
            ISignal sig = rec.Signals[0];

            Assert.True(TimeStampReader.HaveValidNanoSeconds(sig));
            foreach (int i in new[] { 0, 16, 32, 80, 96, 150, 159 })
                Assert.Equal(At(TestFiles.StampedSeconds(i)), TimeStampReader.RealTime(sig, (ulong)i));
            // The string overload finds the signal by the recording's file name and the signal
            // name joined with an underscore.
            Assert.Equal(At(3), TimeStampReader.RealTime(Path.GetFileNameWithoutExtension(uff) + "_mapSig", 80));

            // timeDiff is passed by ref and receives the time from the found point to the
            // requested time.
            double timeDiff = 0;
            Assert.Equal(80ul, TimeStampReader.FindPointIndex(sig, At(3), ref timeDiff));
            Assert.Equal(0, timeDiff, 9);
            // 10 ms past point 80, where points are 62.5 ms apart: nearest is 80, 10 ms after it.
            Assert.Equal(80ul, TimeStampReader.FindPointIndex(sig, At(3.01), ref timeDiff));
            Assert.Equal(0.01, timeDiff, 9);
            Assert.Equal(150ul, TimeStampReader.FindPointIndex(sig, At(TestFiles.StampedSeconds(150)), ref timeDiff));
            // Past the end: the last point (159, at 5.96875 s) and the time after it.
            Assert.Equal(159ul, TimeStampReader.FindPointIndex(sig, At(6), ref timeDiff));
            // Point 159 lies 31 steps of 31.25 ms after point 128 (5 s), at 5.96875 s, so 6 s is
            // 0.03125 s beyond it.
            Assert.Equal(0.03125, timeDiff, 9);
            // The decimal overload takes its extra results by ref and still returns point 159 for
            // a time past the end.
            decimal indexOffset = 0, rate = 0, diff = 0;
            Assert.Equal(159ul, TimeStampReader.FindPointIndex(sig, At(6), ref indexOffset, ref rate, ref diff));
            // The end: the last stamp (point 128, 5 s) plus the 32 points after it at the last spacing.
            Assert.Equal(At(6), TimeStampReader.FindEndTime(sig));
            // With only the first stamp (point 32, 1 s) inside the 160 points, the 128 points after
            // it follow the spacing of the next interval (288 points in 18 s).
            string lateDir = TestFiles.NewFolder();
            DateTime u = TestFiles.StampedStart.ToUniversalTime();
            // The first record (count 1000 at the start) is the reference, and counts advance once
            // per 32 points. So count 1001 falls on point 32 and count 1010 on point 320, which is
            // 288 points and 18 s later.
            string lateTs = TestFiles.Ts(lateDir, TsLayout.Gps13508, 32f, new TsRecord(u, 1000), new TsRecord(u.AddSeconds(1), 1001), new TsRecord(u.AddSeconds(19), 1010), new TsRecord(u.AddSeconds(20), 1011));
            // The UFF takes the .ts file's base name, which is how the two files are paired in
            // these tests.
            string lateUff = TestFiles.WriteBytes(lateDir, Path.GetFileNameWithoutExtension(lateTs) + ".uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Name = "late", Dx = 1.0 / 32, Y = new double[160] }));
            Assert.True(RecordingManager.Manager.OpenRecording(lateUff, out IRecording late));
            // 288 points in 18 s is 16 points per second. Point 160 is 128 points after point 32,
            // so it lies 8 s after 1 s, at 9 s; with 160 points, that is also the end time.
            Assert.Equal(At(9), TimeStampReader.RealTime(late.Signals[0], 160));
            Assert.Equal(At(9), TimeStampReader.FindEndTime(late.Signals[0]));
            CloseAll(lateUff, lateTs);

            // The nanosecond x values for points 94 to 98 match the ones the .tsdat gave for the
            // same points.
            Assert.Equal(ExpectedNs(94, 98), TimeStampReader.GetNanoXDataUseTimeStamp(sig, 94ul, 98ul));
            // frame[0] holds each point's time in seconds taken from the stamps; frame[1] holds
            // the values, which this test expects to equal the point indexes 0 to 159.
            double[][] frame = TimeStampReader.GetFrameDataUseTimeStamp(sig, 0, sig.DisplayFormat, ZAxisQuantity.NotUsed);
            TestFiles.Near(Enumerable.Range(0, 160).Select(TestFiles.StampedSeconds).ToArray(), frame[0], 1e-9);
            TestFiles.Near(Enumerable.Range(0, 160).Select(i => (double)i).ToArray(), frame[1]);
            CloseAll(uff, ts);
        }

        [Fact]
        public void StampGaps_ValidAndLostSpans_RateAndStampTimes()
        {
            string uff = TestFiles.StampedUff(TestFiles.NewFolder(), "gapSig", out string ts);
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording rec));
            ISignal sig = rec.Signals[0];

            // Gaps of 2 s or more are lost (0): only the 2 s between the stamps at 2 and 4 s.
            var spans = TimeStampReader.GetInvalidGPSTime(sig, 2);
            // The start (0 s) and the end (6 s) act as edges, so the spans are 0 to 2 s with
            // stamps, 2 to 4 s lost, and 4 to 6 s with stamps. The 1 s gaps stay valid because
            // only gaps of at least 2 s count as lost.
            Assert.Equal(new[] { Tuple.Create(At(0), At(2), 1), Tuple.Create(At(2), At(4), 0), Tuple.Create(At(4), At(6), 1) }, spans);
            // A wider range adds lost spans before the start and after the end.
            spans = TimeStampReader.GetInvalidGPSTime(sig, 2, At(-3), At(9));
            // With a range of -3 s to 9 s, the 3 s before the recording and the 3 s after its end
            // are added as lost spans.
            Assert.Equal(new[] { Tuple.Create(At(-3), At(0), 0), Tuple.Create(At(0), At(2), 1), Tuple.Create(At(2), At(4), 0),
                Tuple.Create(At(4), At(6), 1), Tuple.Create(At(6), At(9), 0) }, spans);

            // TimeStampDic maps the signal to the time-stamp recording opened for it, whose first
            // signal carries the stamps.
            IRecording tsRec = TimeStampReader.TimeStampDic[sig];
            ISignal tsSig = tsRec.Signals[0];
            // 1 s from the start to the first stamp, and from the last stamp to the end.
            Assert.True(TimeStampReader.IsGPSLostInFront(tsSig, 1));
            // A gap equal to the threshold counts as lost: 1 s of gap is lost for a threshold of 1
            // s but not for 2 s.
            Assert.False(TimeStampReader.IsGPSLostInFront(tsSig, 2));
            Assert.True(TimeStampReader.IsGPSLostInLast(tsSig, 1));
            Assert.False(TimeStampReader.IsGPSLostInLast(tsSig, 2));

            // Only the four stamps come back, not the reference record at the start; they are
            // converted to local time to compare with At.
            Assert.Equal(new[] { At(1), At(2), At(4), At(5) }, Utility.GetTimeStampSignalAbosulteTime(tsSig).Select(t => t._SystemTime.LocalTime()));

            // Real rate: 3 count steps of 32 points in the 4 s between the first and last stamps.
            sig.Properties.isUseTimeStamp = true;
            // UpdateSignalSamp checks isUseTimeStamp. When it is set, the rate comes from the
            // stamps (96 points in 4 s = 24 Hz, x step 1/24 s); when it is cleared, the nominal 32
            // Hz comes back.
            TimeStampReader.UpdateSignalSamp(tsRec, sig);
            Assert.Equal(24, sig.Properties.samplingRate, 9);
            Assert.Equal(1 / 24.0, sig.Properties.xStep, 12);
            sig.Properties.isUseTimeStamp = false;
            TimeStampReader.UpdateSignalSamp(tsRec, sig);
            Assert.Equal(32, sig.Properties.samplingRate);
            CloseAll(uff, ts);
        }

        [Fact]
        public void TextFiles_SatelliteStatusAndTsTsdatCompare_AreWritten()
        {
            string uff = TestFiles.StampedUff(TestFiles.NewFolder(), "txtSig", out string ts);
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording rec));

            // Opening the file afterwards needs a desktop; here it fails and is only logged.
            Assert.True(TimeStampReader.GenerateSatelliteStatusfile(ts, false));
            // The report is written beside the .ts, its name having "_ts.txt" in place of ".ts".
            string[] lines = File.ReadAllLines(ts.Replace(".ts", "_ts.txt"));
            Assert.Equal(new[] { "version 13508", "samplingPoints 32", "flag True", "gpscount 5", "Is UTC false" }, lines.Take(5));
            // The report has nine lines: five header lines ("gpscount 5" includes the reference
            // record), then one line for each stamp after the reference, numbered 1 to 4. lines[7]
            // is stamp 3, the one at 4 s.
            Assert.Equal(9, lines.Length);
            Assert.Equal("3  " + At(4) + "  nGPSStatus 1  lon 1213456791  lat 312345680  height 45002  fixtype 9  numSV 0  3", lines[7]);

            // With the true argument the compare report shows UTC times, as its "Is UTC true" line
            // states.
            Assert.True(TimeStampReader.GenerateTSandTSDATComparefile(rec.Signals[0], ts, true));
            lines = File.ReadAllLines(ts.Replace(".ts", "_ts_dat.txt"));
            DateTimeNano utc = new DateTimeNano(TestFiles.StampedStart.ToUniversalTime(), 0);
            Assert.Equal("Start Time " + utc, lines[4]);
            Assert.Equal("Start GPSTimeCount 1000", lines[5]);
            Assert.Equal("Is UTC true", lines[6]);
            // The report has eleven lines: header lines through "Is UTC true", then stamps 1 to 4.
            // Stamp 3 carries count 1003 at point 96 (32 points per count step), and the .ts and
            // the .tsdat agree on its time, the UTC start plus 4 s.
            Assert.Equal(11, lines.Length);
            Assert.Equal("3  GPSTimeCount 1003  pointIndex 96  TSTime " + utc.AddSeconds(4) + "  TSDATTime " + utc.AddSeconds(4) + "  nGPSStatus 1  numSV 0  3", lines[9]);
            CloseAll(uff, ts);
        }

        [Fact]
        public void TimeSegmentExporter_WritesTheRangeOfOneOrSeveralSignals()
        {
            string dir = TestFiles.NewFolder();
            // Each signal has ten samples, and the exported rows show sample i at 0.5 * i s.
            double[] y1 = Enumerable.Range(0, 10).Select(i => (double)i).ToArray();
            double[] y2 = Enumerable.Range(0, 10).Select(i => 100.0 + i).ToArray();
            string uff = TestFiles.WriteBytes(dir, "two.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Name = "s1", Y = y1 }, new TestFiles.Uff58Set { Name = "s2", Y = y2 }));
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording rec));
            // The exporter is built on the first signal; AddExportCandidate adds the second, which
            // only ExportSegments writes, since ExportSegment writes s1 alone.
            var exporter = new TimeSegmentExporter(rec.Signals[0]);
            Assert.True(exporter.AddExportCandidate(rec.Signals[1]));

            string one = Path.Combine(dir, "one.txt");
            // 2.6 s lies between samples, so the rows stop at 2.5 s; the start, 1.0 s, falls on a
            // sample and is included.
            Assert.True(exporter.ExportSegment(one, 1.0, 2.6));
            Assert.Equal(new[] { "Exported Time Segment", "1.00000\t2.000000000000E+000", "1.50000\t3.000000000000E+000",
                "2.00000\t4.000000000000E+000", "2.50000\t5.000000000000E+000" }, File.ReadAllLines(one));
            // From the start: the first frame is cut at the stop time too.
            Assert.True(exporter.ExportSegment(one, 0, 1.0));
            Assert.Equal(new[] { "0.00000", "0.50000", "1.00000" }, File.ReadAllLines(one).Skip(1).Select(l => l.Split('\t')[0]));

            string several = Path.Combine(dir, "several.txt");
            Assert.True(exporter.ExportSegments(several, 0, 1.0));
            string[] lines = File.ReadAllLines(several);
            // Fourteen header lines come first. lines[14] names the columns, a time column and a
            // value column for each signal, with every cell followed by a tab.
            Assert.Equal("Time (s)\ts1g\tTime (s)\ts2g\t", lines[14]);
            Assert.Equal(new[] { "0.00000\t0.000000000000E+000\t0.00000\t1.000000000000E+002\t",
                "0.50000\t1.000000000000E+000\t0.50000\t1.010000000000E+002\t",
                "1.00000\t2.000000000000E+000\t1.00000\t1.020000000000E+002\t" }, lines.Skip(15));
            // The range is given in the signals' x units whatever time unit is selected.
            SensitivityController.SetSelectedEU("Time", "ms");
            // The selected Time unit is set to ms inside try, and finally sets Seconds back so the
            // global setting does not stay changed.
            try { Assert.True(exporter.ExportSegments(several, 0, 1.0)); }
            finally { SensitivityController.SetSelectedEU("Time", "Seconds"); }
            Assert.Equal(lines.Skip(15), File.ReadAllLines(several).Skip(15));

            // The second signal runs 0.25 s later: a sample out of the range leaves its cells empty.
            string late = TestFiles.WriteBytes(dir, "late.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Name = "s1", Y = y1 }, new TestFiles.Uff58Set { Name = "s2", XMin = 0.25, Y = y2 }));
            Assert.True(RecordingManager.Manager.OpenRecording(late, out IRecording lateRec));
            exporter = new TimeSegmentExporter(lateRec.Signals[0]);
            Assert.True(exporter.AddExportCandidate(lateRec.Signals[1]));
            // Rows follow sample index. s1 samples 2 to 4 lie at 1.0, 1.5 and 2.0 s, and s2's at
            // 1.25, 1.75 and 2.25 s. Within 1.1 to 2.1 s, index 2 has only s2 (value 102), index 3
            // has both, and index 4 has only s1 (value 4).
            Assert.True(exporter.ExportSegments(several, 1.1, 2.1));
            Assert.Equal(new[] { "\t\t1.25000\t1.020000000000E+002\t", "1.50000\t3.000000000000E+000\t1.75000\t1.030000000000E+002\t",
                "2.00000\t4.000000000000E+000\t\t\t" }, File.ReadAllLines(several).Skip(15));
            CloseAll(uff, late);
        }

        [Fact]
        public void TimeSegmentExporter_RangePastTheEnd_CutsOrRefuses()
        {
            string dir = TestFiles.NewFolder();
            string uff = TestFiles.WriteBytes(dir, "end.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Name = "e1", Y = Enumerable.Range(0, 10).Select(i => (double)i).ToArray() }));
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording rec));
            var exporter = new TimeSegmentExporter(rec.Signals[0]);
            string path = Path.Combine(dir, "out.txt");

            // The ten samples end at 4.5 s, and a stop far past the end is cut there, so 3.6 to
            // 100 gives the samples at 4.0 and 4.5 s.
            Assert.True(exporter.ExportSegment(path, 3.6, 100));
            Assert.Equal(new[] { "4.00000", "4.50000" }, File.ReadAllLines(path).Skip(1).Select(l => l.Split('\t')[0]));
            // ExportSegments given the bounds in reverse order writes the same rows.
            Assert.True(exporter.ExportSegments(path, 100, 3.6));
            Assert.Equal(new[] { "4.00000", "4.50000" }, File.ReadAllLines(path).Skip(15).Select(l => l.Split('\t')[0]));

            // A range wholly past the last sample returns false, as do an exporter built without a
            // signal and a null candidate.
            Assert.False(exporter.ExportSegment(path, 50, 100));
            Assert.False(exporter.ExportSegments(path, 50, 100));
            Assert.False(new TimeSegmentExporter().ExportSegment(path, 0, 1));
            Assert.False(new TimeSegmentExporter().ExportSegments(path, 0, 1));
            Assert.False(exporter.AddExportCandidate(null));
            CloseAll(uff);
        }

        [Fact]
        public void TimeSegmentExporter_MultiFrameAtfx_WritesTheRangeOnce()
        {
            string dir = TestFiles.NewFolder();
            // 4 frames of 64 points at 1/32 s: frame k runs from 2k s.
            float[] y = Enumerable.Range(0, 256).Select(i => (float)i).ToArray();
            string atfx = TestFiles.Atfx(dir, "frames", 0, 1 / 32.0, "s", true, new[] { "a", "b" }.Select(n => new TestFiles.AtfxSignal { Name = n, Quantity = "Acceleration", Unit = "g", UnitExponents = new[] { 1, 0, -2 }, Values = y }).ToArray(), 4);
            Assert.True(RecordingManager.Manager.OpenRecording(atfx, out IRecording rec));
            var exporter = new TimeSegmentExporter(rec.Signals[0]);
            Assert.True(exporter.AddExportCandidate(rec.Signals[1]));
            string path = Path.Combine(dir, "out.txt");
            // xs lists the expected x cells for points from..to, with point i at i/32 s printed to
            // five decimals.
            Func<int, int, string[]> xs = (from, to) => Enumerable.Range(from, to - from + 1).Select(i => string.Format("{0:F5}", i / 32.0)).ToArray();

            // 0.5 to 5.0 s is points 16 to 160, both ends included, running from frame 0 (points 0
            // to 63) through frame 1 into frame 2 (points 128 to 191).
            Assert.True(exporter.ExportSegment(path, 0.5, 5.0));
            Assert.Equal(xs(16, 160), File.ReadAllLines(path).Skip(1).Select(l => l.Split('\t')[0]));
            // 2.5 to 3.5 s is points 80 to 112, all inside frame 1 (points 64 to 127).
            Assert.True(exporter.ExportSegment(path, 2.5, 3.5));
            Assert.Equal(xs(80, 112), File.ReadAllLines(path).Skip(1).Select(l => l.Split('\t')[0]));
            // The last frame ends at point 255 (about 7.97 s), so 7 to 20 s is cut to points 224
            // to 255.
            Assert.True(exporter.ExportSegment(path, 7, 20));
            Assert.Equal(xs(224, 255), File.ReadAllLines(path).Skip(1).Select(l => l.Split('\t')[0]));
            Assert.True(exporter.ExportSegments(path, 0.5, 5.0));
            // Column 2 is the second signal's time column; its rows match the single-signal
            // export.
            Assert.Equal(xs(16, 160), File.ReadAllLines(path).Skip(15).Select(l => l.Split('\t')[2]));
            // no whole frame in the range: the rows come from the frame before it
            Assert.True(exporter.ExportSegments(path, 2.5, 3.5));
            Assert.Equal(xs(80, 112), File.ReadAllLines(path).Skip(15).Select(l => l.Split('\t')[2]));
            CloseAll(atfx);
        }

        [Fact]
        public void SignalsWithoutTwoStamps_HaveNoValidNanoseconds()
        {
            string dir = TestFiles.NewFolder();
            // No .ts beside the recording.
            string bare = TestFiles.WriteBytes(dir, "bare.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Name = "bare", Dx = 1.0 / 32, Y = new double[] { 1, 2, 3, 4 } }));
            Assert.True(RecordingManager.Manager.OpenRecording(bare, out IRecording rec));
            ISignal sig = rec.Signals[0];
            // Without a .ts the tools return fixed results: no valid nanoseconds,
            // DateTimeNano.MinValue times, a null x array and an empty span list.
            Assert.False(TimeStampReader.HaveValidNanoSeconds(sig));
            Assert.Equal(DateTimeNano.MinValue, TimeStampReader.RealTime(sig, 2));
            Assert.Null(TimeStampReader.GetNanoXDataUseTimeStamp(sig, 0ul, 3ul));
            Assert.Empty(TimeStampReader.GetInvalidGPSTime(sig, 60));
            // A name that matches no signal also gives MinValue.
            Assert.Equal(DateTimeNano.MinValue, TimeStampReader.RealTime("bare_nosuch", 2));

            // A .ts whose only stamp after the reference record has status 0 (no fix).
            DateTime u = TestFiles.StampedStart.ToUniversalTime();
            // The record at 1 s passes 0 as TsRecord's third argument, the status the comment
            // above refers to.
            string ts = TestFiles.Ts(dir, TsLayout.Gps13508, 32f, new TsRecord(u, 1000), new TsRecord(u.AddSeconds(1), 1001, 0), new TsRecord(u.AddSeconds(2), 1002));
            string uff = TestFiles.WriteBytes(dir, Path.GetFileNameWithoutExtension(ts) + ".uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { Name = "one", Dx = 1.0 / 32, Y = new double[] { 1, 2, 3, 4 } }));
            Assert.True(RecordingManager.Manager.OpenRecording(uff, out IRecording one));
            Assert.False(TimeStampReader.HaveValidNanoSeconds(one.Signals[0]));
            CloseAll(bare, uff, ts);
        }
    }
}
