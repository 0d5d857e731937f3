/*
 * Checks the signal helper classes against recordings built on disk: min/max envelope extraction
 * and its cache files, display-format conversion, unit parsing and engineering-unit selection,
 * time-axis formatting, export templates, annotations, lazy loading, host-panel information and
 * resource strings. Most tests write a file with TestFiles, open it through
 * RecordingManager.Manager, assert on what comes back and close it again by path. Envelope caches
 * live under Utility.AppDataPath in "MinMaxDatas", in files named after the .atfx name and its
 * current byte length, so a test recomputes that name whenever the file's length changes and
 * deletes the cache at the end. Static selections such as the chosen units and the resource-string
 * adapter are changed inside try/finally and put back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using EDM.Recording;
using EDM.RecordingInterface;
using EDM.Utils;
using Xunit;

namespace Recording.Tests
{
    public class SignalHelperTests : TempFolderTests
    {
        /// <summary>
        /// 2,099,200 samples; the envelope that AssertEnvelope expects for them has LongCount / 512
        /// + 2 = 4102 points.
        /// </summary>
        private const int LongCount = 2050 * 1024;

        // 2050 buckets of 1024 values: one level of 512 holds 4100 points plus both ends.
        private static float[] LongValues()
        {
            // Each value is (i * 7919 mod 2003 - 1001) / 100, so it lies in -10.01..10.01 and
            // jumps about, which puts minima and maxima at varied places in each bucket: i = 0
            // gives -10.01, i = 1 gives (1910 - 1001) / 100 = 9.09.
            var y = new float[LongCount];
            for (int i = 0; i < y.Length; i++)
                y[i] = ((long)i * 7919 % 2003 - 1001) / 100f;
            return y;
        }

        /// <summary>
        /// Every test signal gets the same unit exponents {1, 0, -2}, whatever its unit label, and
        /// no NVH type unless one is passed.
        /// </summary>
        private static TestFiles.AtfxSignal Signal(string name, string quantity, string unit, float[] values, string nvhType = null)
        {
            return new TestFiles.AtfxSignal { Name = name, Quantity = quantity, Unit = unit, UnitExponents = new[] { 1, 0, -2 }, Values = values, NvhType = nvhType };
        }

        /// <summary>
        /// Asserts that the open succeeds; the caller closes the recording by path through
        /// RecordingManager.Manager.CloseRecording.
        /// </summary>
        private static IRecording Open(string path)
        {
            IRecording rec;
            Assert.True(RecordingManager.Manager.OpenRecording(path, out rec));
            return rec;
        }

        // The first and last samples pinned at both ends, and between them each bucket of 1024
        // values as its minimum and maximum, in sample order.
        private static void AssertEnvelope(float[] y, double step, double[][] env)
        {
            // Two points per 1024-value bucket is y.Length / 512, plus the two pinned ends.
            Assert.Equal(y.Length / 512 + 2, env[0].Length);
            Assert.Equal(0.0, env[0][0]);
            Assert.Equal(y[0], env[1][0]);
            // The last x is (n - 1) * step, here 2099199 * 0.001 = 2099.199, compared to 6 decimal
            // places.
            Assert.Equal((y.Length - 1) * step, env[0][env[0].Length - 1], 6);
            Assert.Equal(y[y.Length - 1], env[1][env[1].Length - 1]);
            // Only whole buckets are checked; a partial bucket at the end is left to the pinned
            // last sample.
            for (int b = 0; b < y.Length / 1024; b++)
            {
                // The strict comparisons keep the first index of the minimum and of the maximum
                // when a value repeats in the bucket.
                int lo = b * 1024, hi = b * 1024;
                for (int i = b * 1024; i < (b + 1) * 1024; i++)
                {
                    if (y[i] < y[lo]) lo = i;
                    if (y[i] > y[hi]) hi = i;
                }
                // Bucket b takes envelope slots 1 + 2b and 2 + 2b, because slot 0 holds the pinned
                // first sample; the earlier of the two indices goes first.
                int first = Math.Min(lo, hi), second = Math.Max(lo, hi);
                Assert.Equal(y[first], env[1][1 + 2 * b]);
                Assert.Equal(y[second], env[1][2 + 2 * b]);
                Assert.Equal(first * step, env[0][1 + 2 * b], 3);
                Assert.Equal(second * step, env[0][2 + 2 * b], 3);
            }
        }

        /// <summary>
        /// Opening the recording alone builds the key-512 envelope and writes its cache file; later
        /// the file's new length after closing moves the cache to a new name.
        /// </summary>
        [Fact]
        public void MinMaxExtractor_AtOpen_KeepsEachBucketsMinAndMaxInACacheFile()
        {
            float[] y = LongValues();
            // A fresh name for each run, because the cache folder is shared and cache names come
            // from the file name.
            string name = "mm" + Guid.NewGuid().ToString("N");
            string path = TestFiles.Atfx(TestFiles.NewFolder(), name, 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", y) });
            string cacheDir = Path.Combine(Utility.AppDataPath, "MinMaxDatas");
            // The name joins the .atfx file name, its byte length and "__0.dat", so it no longer
            // matches once the file grows.
            string cache = Path.Combine(cacheDir, name + ".atfx" + new FileInfo(path).Length + "__0.dat");

            var sig = (CommonSignal)Open(path).Signals[0];
            AssertEnvelope(y, 0.001, sig.GlobalDataExtractor.GetExtractResult(512));
            Assert.True(File.Exists(cache));
            // A range ending inside the frame's first bucket, more buckets following in the frame.
            double[][] part = new MinMaxExtractor(sig, 512, 4096, false).Get3DBlockSignaExtractResult(0, 1);
            // Only the two values are compared, sorted, since the result keeps them in sample
            // order.
            Assert.Equal(new double[] { y.Take(1001).Min(), y.Take(1001).Max() }, part[1].OrderBy(v => v));
            // Resampled in groups of four values, each group keeps the first and last of its minimum and maximum.
            double[][] groups = new MinMaxExtractor().InternalExtractEx(new[] { new double[] { 0, 1, 2, 3, 4, 5, 6, 7 }, new double[] { 0, 1, 5, 2, 3, 4, 2, 1 } }, 2);
            // Traced: the first four values 0,1,5,2 have minimum 0 before maximum 5, giving
            // 0,0,5,5; the next 3,4,2,1 have maximum 4 before minimum 1, giving 4,4,1,1.
            Assert.Equal(new double[] { 0, 0, 5, 5, 4, 4, 1, 1 }, groups[1]);
            // Only the levels that were extracted exist; no level was made for key 16.
            Assert.Null(sig.GlobalDataExtractor.GetExtractResult(16));

            // Closing saves the annotation into the .atfx; the cache file follows its new length.
            Assert.True(sig.AddAnnotation(new AnnotationItem(AnnotationType.Text, sig, "Signal", "note", "", "")));
            // Closing writes the annotation into the .atfx, which changes its length and so the
            // cache name.
            Assert.True(RecordingManager.Manager.CloseRecording(path));
            string moved = Path.Combine(cacheDir, name + ".atfx" + new FileInfo(path).Length + "__0.dat");
            Assert.False(File.Exists(cache));
            Assert.True(File.Exists(moved));
            // The reopened signal reads its envelope from the renamed cache and must match the
            // same buckets.
            AssertEnvelope(y, 0.001, ((CommonSignal)Open(path).Signals[0]).GlobalDataExtractor.GetExtractResult(512));
            RecordingManager.Manager.CloseRecording(path);
            File.Delete(moved);

            // Frames of 256 values make buckets of four frames; the last bucket has the two left.
            var framed = new float[8202 * 256];
            // The 512 values past LongCount, the last two frames, stay zero.
            y.CopyTo(framed, 0);
            // The 50 sits in the last, partial bucket, so finding it shows that partial bucket is
            // still reduced.
            framed[framed.Length - 2] = 50;
            // The signal is written as 8202 frames of 256 values, 2,099,712 samples in all.
            string framedPath = TestFiles.Atfx(TestFiles.NewFolder(), name + "f", 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", framed) }, 8202);
            double[][] framedEnv = ((CommonSignal)Open(framedPath).Signals[0]).GlobalDataExtractor.GetExtractResult(512);
            Assert.Contains(50.0, framedEnv[1]);
            // The last envelope point still lands on the last sample, 2099711 * 0.001.
            Assert.Equal((framed.Length - 1) * 0.001, framedEnv[0].Last(), 6);
            RecordingManager.Manager.CloseRecording(framedPath);
            File.Delete(Path.Combine(cacheDir, name + "f.atfx" + new FileInfo(framedPath).Length + "__0.dat"));

            // A short signal has nothing to reduce.
            string shortPath = TestFiles.Atfx(TestFiles.NewFolder(), "short", 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", new float[] { 1, 2, 3 }) });
            var shortSig = (CommonSignal)Open(shortPath).Signals[0];
            // With three values the call still reports success, but no extractor is kept.
            Assert.True(shortSig.MinMaxExtract(512, 512, false));
            Assert.Null(shortSig.GlobalDataExtractor);
            RecordingManager.Manager.CloseRecording(shortPath);
        }

        /// <summary>
        /// Shows the envelope path that skips extraction at open: per-frame pairs are saved to a
        /// folder named by a GUID, merged into the recording's .bin data file and found there when
        /// the recording opens.
        /// </summary>
        [Fact]
        public void MinMaxExtractor_CacheSavedAndMergedIntoTheDataFile_IsReadAtOpen()
        {
            float[] y = LongValues();
            string dir = TestFiles.NewFolder();
            string name = "mm" + Guid.NewGuid().ToString("N");
            string path = TestFiles.Atfx(dir, name, 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", y) });
            // The data file's length before merging is kept to check how many bytes the merge
            // appends.
            string dataFile = Path.Combine(dir, name + ".bin");
            long dataLength = new FileInfo(dataFile).Length;

            // One min/max pair per frame of 1024 values, as a recorder collects them.
            var frames = new Dictionary<long, MinMaxDataPair>();
            // y.Length / 1024 = 2050 frames, keyed by frame index.
            for (int f = 0; f < y.Length / 1024; f++)
            {
                frames[f] = new MinMaxDataPair();
                frames[f].GenerateMinMaxPair(f, 1024, 0.001f, y.Skip(f * 1024).Take(1024).ToArray());
            }
            // A longer frame gives a pair per 1024 values, indexed from the frame start.
            var wide = new MinMaxDataPair();
            // Frame 1 of 2048 values i % 1024 starts at index 2048: minima 0 at 2048 and 3072,
            // maxima 1023 at 3071 and 4095, as the next line asserts.
            wide.GenerateMinMaxPair(1, 2048, 0.001f, Enumerable.Range(0, 2048).Select(i => (float)(i % 1024)).ToArray());
            Assert.Equal(new long[] { 2048, 3072, 3071, 4095 }, wide.minDataList.Concat(wide.maxDataList).Select(d => d.Index));
            // Frames missing at the end of a bucket repeat the last pair, not zeros.
            var last = new MinMaxDataPair();
            // One frame of four values whose minimum is 5 and maximum 8.
            last.GenerateMinMaxPair(0, 4, 1f, new float[] { 5, 8, 6, 7 });
            // Frames 0 to 3 are asked for but only frame 0 exists; zeros for the missing three
            // would have made the minimum 0.
            Assert.True(MinMaxExtractor.GetBufferByFrame(new Dictionary<long, MinMaxDataPair> { [0] = last }, 0, 3, out double[][] tail));
            Assert.Equal(new double[] { 5, 8 }, tail[1]);
            string guid = Guid.NewGuid().ToString("N");
            // The first and last samples and the last x, 2099.199, are stored with the pairs so
            // that the envelope ends can be pinned without reading the signal.
            MinMaxExtractor.SaveMinMaxDataInSeperateFile(frames, guid, 0, 1024, y[0], y[y.Length - 1], (y.Length - 1) * 0.001);
            string saved = Path.Combine(Utility.AppDataPath, "MinMaxDatas", guid, "0.dat");
            Assert.True(File.Exists(saved));

            // Merging moves the saved levels into the data file and removes the GUID folder.
            MinMaxExtractor.MergeMinMaxDataFiles(guid, dataFile);
            Assert.False(Directory.Exists(Path.GetDirectoryName(saved)));
            // signal index, level count, level key, point count, x and y, then the 1056-byte trailer
            Assert.Equal(dataLength + 16 + 2 * 8 * (y.Length / 512 + 2) + 1056, new FileInfo(dataFile).Length);

            // Opening finds the levels in the data file and extracts nothing itself.
            var sig = (CommonSignal)Open(path).Signals[0];
            AssertEnvelope(y, 0.001, sig.GlobalDataExtractor.GetExtractResult(512));
            Assert.Null(sig.GlobalDataExtractor.GetExtractResult(16));
            // No cache file under the app data folder is made for this recording.
            Assert.False(File.Exists(Path.Combine(Utility.AppDataPath, "MinMaxDatas", name + ".atfx" + new FileInfo(path).Length + "__0.dat")));
            // The signal's own samples still read back correctly from the data file with the
            // levels appended to it.
            Assert.Equal(y.Take(6).Select(v => (double)v), sig.GetFrame(0)[1].Take(6));
            RecordingManager.Manager.CloseRecording(path);

            // A merged block of two levels registers both keys and nothing else.
            string path2 = TestFiles.Atfx(dir, name + "2", 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", new float[] { 1, 2, 3 }) });
            // Two levels, keys 512 and 262144 (512 * 512), saved under the same GUID that the
            // earlier merge removed.
            MinMaxExtractor.SaveExtractResult(new Dictionary<int, double[][]> { [512] = new[] { new double[] { 0, 1 }, new double[] { 1, 3 } }, [262144] = new[] { new double[] { 0 }, new double[] { 3 } } }, guid, 0);
            MinMaxExtractor.MergeMinMaxDataFiles(guid, Path.Combine(dir, name + "2.bin"));
            Assert.Equal(new[] { 512, 262144 }, ((CommonSignal)Open(path2).Signals[0]).GlobalDataExtractor.ExtractingResult.Keys.OrderBy(k => k));
            RecordingManager.Manager.CloseRecording(path2);
        }

        /// <summary>
        /// With factor 2, keys 2 and 4 are built from the samples, and key 4 must hold the min and
        /// max of each 8 values, not of pairs taken from key 2.
        /// </summary>
        [Fact]
        public async Task MinMaxExtractor_SecondLevel_TakesTheMinAndMaxOfItsOwnBuckets()
        {
            string name = "mm" + Guid.NewGuid().ToString("N");
            // 20000 values, short enough for a full extraction in the test.
            float[] y = LongValues().Take(20000).ToArray();
            string path = TestFiles.Atfx(TestFiles.NewFolder(), name, 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", y) });
            string cache = Path.Combine(Utility.AppDataPath, "MinMaxDatas", name + ".atfx" + new FileInfo(path).Length + "__0.dat");
            // Factor 2: the first level (key 2) keeps the min and max of each 4 values, the second (key 4) of each 8.
            var mme = new MinMaxExtractor(Open(path).Signals[0], 2, 100, false);
            // Extracting runs on the thread pool; WaitAsync throws a TimeoutException if it has
            // not finished within 60 seconds.
            Assert.True(await Task.Run(() => mme.Extracting()).WaitAsync(TimeSpan.FromSeconds(60)));
            double[][] level = mme.GetExtractResult(4);
            // 20000 / 4 + 2 = 5002 points: 2500 buckets of 8 values, two points each, plus both
            // ends.
            Assert.Equal(y.Length / 4 + 2, level[1].Length);
            for (int b = 0; b < y.Length / 8; b++)
            {
                var bucket = y.Skip(b * 8).Take(8).Select(v => (double)v).ToArray();
                Assert.Equal(new[] { bucket.Min(), bucket.Max() }, level[1].Skip(1 + 2 * b).Take(2).OrderBy(v => v));
            }
            RecordingManager.Manager.CloseRecording(path);
            // Reopened, the cache file gives both levels' keys and nothing else.
            Assert.Equal(new[] { 2, 4 }, ((CommonSignal)Open(path).Signals[0]).GlobalDataExtractor.ExtractingResult.Keys.OrderBy(k => k));
            RecordingManager.Manager.CloseRecording(path);
            // The cache sits in the shared app data folder and is removed here.
            File.Delete(cache);
        }

        [Fact]
        public void DisplayFormatController_BuildsAdjustsAndSplitsFormats()
        {
            // Log, dBMag and PSD combine to the enum value Log_dBMag_EU2HZ.
            var built = new DisplayFormatController(DisplayFormatX.Log, DisplayFormatY.dBMag, _SpectrumScalingType.PSD);
            Assert.Equal(DisplayFormat.Log_dBMag_EU2HZ, built.DispFormat);
            // Each ReplaceElement changes the stored format, so the next call starts from its
            // result: Linear, then Mag, then RMS_RMS ends at Linear_Mag_EURMS.
            Assert.Equal(DisplayFormat.Linear_dBMag_EU2HZ, built.ReplaceElement(DisplayFormatX.Linear));
            Assert.Equal(DisplayFormat.Linear_Mag_EU2HZ, built.ReplaceElement(DisplayFormatY.Mag));
            Assert.Equal(DisplayFormat.Linear_Mag_EURMS, built.ReplaceElement(_SpectrumScalingType.RMS_RMS));

            var split = new DisplayFormatController(DisplayFormat.Log_LogMag_EUPeak);

            // Multi-resolution spectra keep PSD and peak, anything else becomes PSD.
            Assert.Equal(DisplayFormat.Log_LogMag_EUPeak, split.AdjustMRDisplayFormat());
            // built is at Linear_Mag_EURMS at this point, and RMS is turned into PSD, EU2HZ.
            Assert.Equal(DisplayFormat.Linear_Mag_EU2HZ, built.AdjustMRDisplayFormat());

            // Anything but a format part is refused and changes nothing; a missing part gives no format.
            Assert.Equal(DisplayFormat.Unknown, built.ReplaceElement(5));
            // The format is still the Linear_Mag_EU2HZ that AdjustMRDisplayFormat returned, so
            // that call also stored its result.
            Assert.Equal(DisplayFormat.Linear_Mag_EU2HZ, built.DispFormat);
            Assert.Equal(DisplayFormat.Unknown, new DisplayFormatController(DisplayFormatX.Unknown, DisplayFormatY.Mag, _SpectrumScalingType.RMS).DispFormat);
        }

        [Fact]
        public void GetFrame_InAnotherDisplayFormat_GivesDbMagnitudePhaseAndScalings()
        {
            string dir = TestFiles.NewFolder();
            // An FFT power spectrum (EU² RMS) of 6 lines 10 Hz apart.
            var power = new float[] { 1, 4, 9, 16, 100, 0.25f };
            string fftPath = TestFiles.Atfx(dir, "fft", 0, 10, "Hz", false, new[] { Signal("aps", "Acceleration", "g", power, "FFT") });
            ISignal fft = Open(fftPath).Signals[0];
            Func<DisplayFormat, double[]> y = df => fft.GetFrame(0, new SignalDataSetting { DisplayFormat = df })[1];
            // The stored EU² RMS values come back unchanged in the format that matches their
            // scaling.
            TestFiles.Near(power.Select(v => (double)v).ToArray(), y(DisplayFormat.Linear_Mag_EURMS2), 1e-6);
            TestFiles.Near(power.Select(v => Math.Sqrt(v)).ToArray(), y(DisplayFormat.Linear_Mag_EURMS), 1e-6);
            // Peak is √2 times RMS: 16 gives √32 ≈ 5.657.
            TestFiles.Near(power.Select(v => Math.Sqrt(2 * v)).ToArray(), y(DisplayFormat.Linear_Mag_EUPeak), 1e-6);
            // Peak-to-peak is twice the peak, √(8v): 16 gives ≈ 11.31.
            TestFiles.Near(power.Select(v => Math.Sqrt(8 * v)).ToArray(), y(DisplayFormat.Linear_Mag_EUPeakPeak), 1e-6);
            // dB of a power value is 10·log10: 100 gives 20 dB, 0.25 gives about -6.02 dB.
            TestFiles.Near(power.Select(v => 10 * Math.Log10(v)).ToArray(), y(DisplayFormat.Linear_dBMag_EURMS2), 1e-6);
            // per Hz: divided by the 10 Hz line spacing
            TestFiles.Near(power.Select(v => v / 10.0).ToArray(), y(DisplayFormat.Linear_Mag_EU2HZ), 1e-6);
            RecordingManager.Manager.CloseRecording(fftPath);

            // A complex spectrum 3+4i, 1, 2i, -1-i, stored as real/imaginary pairs: 4 DT_COMPLEX rows.
            string thaPath = TestFiles.Atfx(dir, "tha", 0, 10, "Hz", false, new[] { Signal("h", "Acceleration", "g", new float[] { 3, 4, 1, 0, 0, 2, -1, -1 }, "THA") });
            // Marking the quantity DT_COMPLEX with 4 rows makes the eight floats read as four
            // real/imaginary pairs.
            TestFiles.AtfxSet(thaPath, "NVHMeasurementQuantity", "h", "DataType", "DT_COMPLEX");
            TestFiles.AtfxSet(thaPath, "NVHSubmatrix", null, "NumberOfRows", "4");
            ISignal tha = Open(thaPath).Signals[0];
            Assert.True(tha.IsComplexData);
            Func<DisplayFormat, double[]> z = df => tha.GetFrame(0, new SignalDataSetting { DisplayFormat = df })[1].Take(4).ToArray();
            TestFiles.Near(new double[] { 3, 1, 0, -1 }, z(DisplayFormat.Linear_Real_EURMS2));
            TestFiles.Near(new double[] { 4, 0, 2, -1 }, z(DisplayFormat.Linear_Imaginary_EURMS2));
            // Phase is atan2 of the pair in degrees: 3+4i gives 53.130102, -1-i gives -135.
            TestFiles.Near(new double[] { 53.130102, 0, 90, -135 }, z(DisplayFormat.Linear_Phase_EURMS2), 1e-6);
            TestFiles.Near(new double[] { 5, 1, 2, Math.Sqrt(2) }, z(DisplayFormat.Linear_Mag_EURMS2), 1e-9);
            // dB of a complex line here is 10·log10 of its magnitude: |-1-i| = √2 gives 5·log10 2.
            TestFiles.Near(new double[] { 10 * Math.Log10(5), 0, 10 * Math.Log10(2), 5 * Math.Log10(2) }, z(DisplayFormat.Linear_dBMag_EURMS2), 1e-9);
            DisplayFormat magPhase = new DisplayFormatController(DisplayFormatX.Linear, DisplayFormatY.MagPhase, _SpectrumScalingType.RMS).DispFormat;
            // MagPhase interleaves magnitude and phase degrees line by line, so four lines give
            // eight values.
            TestFiles.Near(new double[] { 5, 53.130102, 1, 0, 2, 90, Math.Sqrt(2), -135 }, tha.GetFrame(0, new SignalDataSetting { DisplayFormat = magPhase })[1], 1e-6);
            // RealImaginary returns the stored pairs as they are.
            TestFiles.Near(new double[] { 3, 4, 1, 0, 0, 2, -1, -1 }, tha.GetFrame(0, new SignalDataSetting { DisplayFormat = DisplayFormat.RealImaginary })[1]);
            RecordingManager.Manager.CloseRecording(thaPath);

            // A 1/3 octave spectrum in loudness: sones double every 10 phons from 40 up, (P / 40) ^ 2.86 - 0.005 below.
            string octPath = TestFiles.Atfx(dir, "oct", 1000, Math.Pow(10, 0.1), "Hz", false, new[] { Signal("cpb", "Sound Pressure", "Pa", new float[] { 1e-6f, 1e-2f, 1 }, "CPB") });
            File.WriteAllText(octPath, File.ReadAllText(octPath).Replace("1.2.0.2", "1.2.0.1")); // older files generate the band axis
            // Sets the octave type parameter of the cpb signal to 3.
            TestFiles.AtfxParameters(octPath, "cpb", "octave type", "3");
            ISignal oct = Open(octPath).Signals[0];
            Func<DisplayFormatY, double[]> loud = f => oct.GetFrame(0, new SignalDataSetting { DisplayFormat = new DisplayFormatController(DisplayFormatX.Linear, f, _SpectrumScalingType.RMS).DispFormat })[1].Take(3).ToArray();
            double[] phons = loud(DisplayFormatY.Phons);
            // Sones are checked against the phons of the same bands: 50 phons gives 2 sones, 20
            // phons gives 0.5^2.86 - 0.005 ≈ 0.133.
            TestFiles.Near(phons.Select(p => p >= 40 ? Math.Pow(2, (p - 40) / 10) : Math.Pow(p / 40, 2.86) - 0.005).ToArray(), loud(DisplayFormatY.Sones), 1e-9);
            RecordingManager.Manager.CloseRecording(octPath);

            // An empty spectrum has no frame to show in any format.
            string emptyPath = TestFiles.Atfx(dir, "empty", 0, 10, "Hz", false, new[] { Signal("aps", "Acceleration", "g", new float[0], "FFT") });
            // With no values there is no frame, even with a dB format asked for.
            Assert.Null(Open(emptyPath).Signals[0].GetFrame(0, new SignalDataSetting { DisplayFormat = DisplayFormat.Linear_dBMag_EURMS2 }));
            RecordingManager.Manager.CloseRecording(emptyPath);
        }

        [Fact]
        public void SensitivityController_ParsesUnits_AndApplyEUSettingGivesASignalTheSelectedUnits()
        {
            string label = "g", quantity;
            double factor, offset;
            ASAM.ODS.BaseModel.AoPhysicalDimension dim;
            // "g" parses to Acceleration with factor 9.80665, offset 0 and dimension exponents
            // length 1, time -2.
            Assert.True(SensitivityController.ParseUnit(ref label, out quantity, out dim, out factor, out offset));
            Assert.Equal(("Acceleration", 9.80665, 0.0), (quantity, factor, offset));
            Assert.Equal((1, -2), (dim.LengthExp, dim.TimeExp));
            dim = SensitivityController.GetPhyDimensionByUnitLabel("g^2", out quantity, out factor, out offset);
            // Squaring doubles the exponents to (2, -4), while the factor returned stays 9.80665.
            Assert.Equal(("Acceleration^2", 9.80665, 2, -4), (quantity, factor, dim.LengthExp, dim.TimeExp));
            // Fahrenheit steps are 5/9 of a degree.
            Assert.Equal(5.0 / 9, SensitivityController.GetUnitFactor("Temperature", "°F"), 12);
            // 1 rad/s is 1 / (2π) ≈ 0.159155 Hz.
            Assert.Equal(1 / (2 * Math.PI), SensitivityController.GetUnitFactor("Frequency", "Rad/s"), 12);
            Assert.Equal("(ref 1E-12)", SensitivityController.GetFormateddBRefString("Sound Intensity"));
            Assert.Equal("Acceleration", SensitivityController.GetQuantityNameByUnit("mm/s²"));
            // A compound label not listed as a whole gets the combined factor of its parts.
            label = "mV/g"; quantity = "";
            Assert.True(SensitivityController.ParseUnitEx(ref label, ref quantity, out dim, out factor, out offset));
            // mV/g combines 0.001 for mV with 1 / 9.80665 for g, about 1.0197e-4; ParseUnitEx
            // takes the quantity by ref, here empty.
            Assert.Equal(0.001 / 9.80665, factor, 12);
            label = "mV/g";
            Assert.True(SensitivityController.ParseUnit(ref label, out quantity, out dim, out factor, out offset));
            Assert.Equal(0.001 / 9.80665, factor, 12);

            // An unknown unit parses to nothing and is no unit of its quantity.
            label = "furlong";
            Assert.False(SensitivityController.ParseUnit(ref label, out quantity, out dim, out factor, out offset));
            Assert.Null(dim);
            // The unknown label gives no unit of Acceleration, and parsing it against that
            // quantity fails.
            Assert.Null(SensitivityController.GetNullableUnit("Acceleration", "furlong/s²"));
            Assert.False(SensitivityController.ParseQuantityAndUnit("furlong/s²", "Acceleration", out dim, out factor, out offset));

            string path = TestFiles.Atfx(TestFiles.NewFolder(), "eu", 0, 0.5, "s", true, new[] { Signal("acc", "Acceleration", "g", new float[] { 1, 2, 3 }) });
            // The g unit in the file carries the 9.80665 factor, yet the frame still reads back 1,
            // 2, 3 in g.
            TestFiles.AtfxSet(path, "NVHUnit", "g", "Factor", "9.80665");
            ISignal sig = Open(path).Signals[0];
            try
            {
                Assert.Equal("g", sig.GetUnit(1));
                TestFiles.Near(new double[] { 1, 2, 3 }, sig.GetFrame(0)[1], 1e-6);

                // An unknown unit selects an empty one, which keeps the recorded unit.
                SensitivityController.SetSelectedEU("Acceleration", "furlong/s²");
                CommonRecording.ApplyEUSetting(sig);
                Assert.Equal("g", sig.GetUnit(1));

                // Both selections take effect at the next ApplyEUSetting: the y axis becomes
                // mm/s², the x axis ms.
                SensitivityController.SetSelectedEU("Acceleration", "mm/s²");
                SensitivityController.SetSelectedEU("Time", "ms");
                CommonRecording.ApplyEUSetting(sig);
                Assert.Equal("mm/s²", sig.GetUnit(1));
                Assert.Equal("ms", sig.GetUnit(0));
                // The signal's properties follow the new y unit as well as GetUnit.
                Assert.Equal("mm/s²", sig.Properties.yUnit);
            }
            finally
            {
                // The selection outlives the test, so it is put back even when an assertion fails.
                SensitivityController.SetSelectedEU("Acceleration", "m/s²");
                SensitivityController.SetSelectedEU("Time", "Seconds");
                RecordingManager.Manager.CloseRecording(path);
            }
        }

        [Fact]
        public void TimeAxisHelper_TurnsSignalTimesIntoExcelDatesAndText()
        {
            string path = TestFiles.Atfx(TestFiles.NewFolder(), "times", 0, 0.5, "s", true, new[] { Signal("acc", "Acceleration", "g", new float[] { 1, 2, 3, 4 }) });
            // A 0.5 s step gives x values 0, 0.5, 1 and 1.5.
            double[] x = Open(path).Signals[0].GetFrame(0)[0];
            RecordingManager.Manager.CloseRecording(path);

            // Axis seconds count from 2006-01-01, Excel day 38718.
            TimeAxisHelper.SetToDateTime(x);
            // SetToDateTime works in place, adding seconds as fractions of a day: 0.5 s is 0.5 /
            // 86400.
            TestFiles.Near(new[] { 38718, 38718 + 0.5 / 86400, 38718 + 1.0 / 86400, 38718 + 1.5 / 86400 }, x, 1e-9);
            var when = new DateTime(2024, 3, 5, 13, 7, 9, 250);
            // The round trip keeps the 250 ms part.
            Assert.Equal(when, TimeAxisHelper.XLDateToDateTimeEx(TimeAxisHelper.DateTimeToXLDateEx(when)));
            // 3600 seconds is one hour after the base instant of the axis.
            Assert.Equal(new DateTime(2006, 1, 1, 1, 0, 0), TimeAxisHelper.GetDateTimeFromXvalue(3600));

            // The unit follows the range end: 1.5 s gives milliseconds and the value 1500.
            Assert.Equal("m sec", TimeAxisHelper.AutoFormatTimeUnitString(0, 1.5));
            Assert.Equal("1500", TimeAxisHelper.AutoFormatTimeValueString(0, 1.5, 1.5));
            Assert.Equal("Sec", TimeAxisHelper.AutoFormatTimeUnitString(0, 500));
            // 2000 s switches to minutes and seconds; 125.7 s shows as 02:05, the fraction
            // dropped.
            Assert.Equal("MM:SS", TimeAxisHelper.AutoFormatTimeUnitString(0, 2000));
            Assert.Equal("02:05", TimeAxisHelper.AutoFormatTimeValueString(0, 2000, 125.7));
            Assert.Equal("HH:MM:SS", TimeAxisHelper.AutoFormatTimeUnitString(0, 7200));
            // 3725 s is 1 h 2 min 5 s, with the hour not zero-padded.
            Assert.Equal("1:02:05", TimeAxisHelper.AutoFormatTimeValueString(0, 7200, 3725));

            // No value, negative and NaN times are left as they are.
            Assert.Null(TimeAxisHelper.AutoFormatTimeValueString(0, 7200, double.NaN));
            var odd = new[] { -1.0, double.NaN };
            TimeAxisHelper.SetToDateTime(odd);
            Assert.Equal(-1.0, odd[0]);
            Assert.True(double.IsNaN(odd[1]));
            // An empty array is accepted.
            TimeAxisHelper.SetToDateTime(new double[0]);
        }

        [Fact]
        public void SigExportTemplate_SavedAndReadBack_KeepsSettings()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "tmpl.xml");
            // Three settings away from a fresh template's values, so the read-back can show each
            // one was saved.
            var tmpl = new SigExportTemplate { isUser = false, nValuePrecision = 7, isUseCommaAsDot = true };
            Assert.True(tmpl.SaveTemplate(path));

            var read = new SigExportTemplate();
            Assert.True(read.ReadTemplate(path));
            Assert.False(read.isUser);
            Assert.Equal(7, read.nValuePrecision);
            Assert.True(read.isUseCommaAsDot);
            // A missing file gives false rather than an exception.
            Assert.False(read.ReadTemplate(path + ".missing"));
        }

        [Fact]
        public void Annotations_SavedWhenTheAtfxIsClosed_AreReadBack()
        {
            string dir = TestFiles.NewFolder();
            string path = TestFiles.Atfx(dir, "notes", 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", new float[] { 1, 2, 3 }) });
            IRecording rec = Open(path);
            var sig = (IAnnotatable)rec.Signals[0];
            Assert.Empty(sig.Annotations);
            var text = new AnnotationItem(AnnotationType.Text, sig, "Signal", "peak at 2 ms", "", "");
            Assert.True(sig.AddAnnotation(text));
            // Adding the same item a second time is refused.
            Assert.False(sig.AddAnnotation(text));
            Assert.True(sig.AddAnnotation(new AnnotationItem(AnnotationType.ExternalImage, sig, "Signal", "photo", Path.Combine(dir, "rig.jpg"), "")));
            // The recording itself also takes annotations, separate from its signals.
            Assert.True(((IAnnotatable)rec).AddAnnotation(new AnnotationItem(AnnotationType.ExternalText, rec, "Recording", "log", Path.Combine(dir, "log.txt"), "")));
            // Annotations reach the file only when the recording is closed.
            Assert.True(RecordingManager.Manager.CloseRecording(path));

            rec = Open(path);
            sig = (IAnnotatable)rec.Signals[0];
            // Signal annotations come back in the order they were added.
            Assert.Equal(new[] { "peak at 2 ms", "photo" }, sig.Annotations.Select(a => a.Description));
            Assert.Equal(AnnotationType.ExternalImage, sig.GetAnnotationByType(AnnotationType.ExternalImage).Single().AnnotationType);
            Assert.Equal(Path.Combine(dir, "rig.jpg"), sig.Annotations[1].Location);
            AnnotationItem log = ((IAnnotatable)rec).Annotations.Single();
            Assert.Equal("log", log.Description);
            Assert.Equal(AnnotationType.ExternalText, log.AnnotationType);
            // Writing annotations leaves the signal's samples intact.
            Assert.Equal(new double[] { 1, 2, 3 }, rec.Signals[0].GetFrame(0)[1]);

            // Removing them all and closing leaves none in the file.
            Assert.True(sig.ClearAnnotation());
            // A second clear finds nothing to remove and returns false.
            Assert.False(sig.ClearAnnotation());
            Assert.True(RecordingManager.Manager.CloseRecording(path));
            Assert.Empty(((IAnnotatable)Open(path).Signals[0]).Annotations);
            RecordingManager.Manager.CloseRecording(path);
        }

        [Fact]
        public void LazyLoadSimpleRecording_Load_OpensTheRecordingItNames()
        {
            string path = TestFiles.Atfx(TestFiles.NewFolder(), "lazy", 0, 0.001, "s", true, new[] { Signal("acc", "Acceleration", "g", new float[] { 1, 2, 3 }) });
            var lazy = new LazyLoadSimpleRecording(path);
            // The creation time is available before Load, with no recording opened.
            Assert.Equal(new DateTime(2024, 3, 5, 13, 7, 9), lazy.CreateTime);
            // The recording is only opened by Load.
            Assert.Null(lazy.Recording);
            lazy.Load();
            Assert.Equal("acc", lazy.Recording.Signals[0].Name);
            Assert.Equal(new double[] { 1, 2, 3 }, lazy.Recording.Signals[0].GetFrame(0)[1]);
            RecordingManager.Manager.CloseRecording(path);

            var missing = new LazyLoadSimpleRecording(path + ".missing.atfx");
            // Loading a missing file leaves Recording null and does not throw.
            missing.Load();
            Assert.Null(missing.Recording);
        }

        [Fact]
        public void Utility_RecordingInformation_ForTheHostsPanels()
        {
            string path = TestFiles.Atfx(TestFiles.NewFolder(), "info", 0, 10, "Hz", false, new[]
            {
                Signal("ch1", "Acceleration", "g", new float[] { 1, 2, 3 }, "Spectrum"),
                Signal("ch2", "Acceleration", "m/s²", new float[] { 4, 5, 6 }, "Psd"),
            });
            // Test parameters on ch1: a name, a profile row and abort limits as JSON, and a notch
            // limit that is not JSON.
            TestFiles.AtfxParameters(path, "ch1", "_CI_testName", "sine sweep",
                "_CI_testProfile", "[{\"fFreq\":10,\"fProfile\":1,\"fHighAbort\":2,\"fHighAlarm\":1.5,\"fLowAlarm\":0.5,\"fLowAbort\":0.25}]",
                "_CI_testAbortLimit", "[{\"Key\":\"ch1\",\"Value\":[{\"fStartFreq\":10,\"fStartVal\":2,\"fEndFreq\":20,\"fEndVal\":3},{\"fStartFreq\":20,\"fStartVal\":3,\"fEndFreq\":40,\"fEndVal\":5}]}]",
                "_CI_testNotchLimit", "n/a");
            // Merge information per source, separated by "|": one channel from each of a.atfx and
            // b.atfx, with the second marked as overloaded.
            TestFiles.AtfxSet(path, "NVHMeasurement", null, "SigMap_SrcName", "a.atfx|b.atfx", "SigMap_ChName", "CH1|CH7", "SigMap_ChCount", "1|1", "Channel_Overload", "False|True");
            // Two equipment parts whose codes, status 2 against 0, type 1 against 3 and
            // integration 3 against none, map to the texts checked in the channel table.
            TestFiles.AtfxSet(path, "NVHTestEquipmentPart", "CH1", "ChannelType", "1", "QuantityName", "Acceleration", "EUName", "g", "EuFactor", "9.80665",
                "Sensitivity", "100", "SampleRate", "2560", "InputRange", "0", "ChannelStatus", "2", "SensorSN", "SN42", "SensorRange", "50", "Integration", "3");
            TestFiles.AtfxSet(path, "NVHTestEquipmentPart", "CH2", "ChannelType", "3", "QuantityName", "Acceleration", "EUName", "m/s²", "EuFactor", "1",
                "Sensitivity", "10", "SampleRate", "2560", "InputRange", "0", "ChannelStatus", "0", "SensorSN", "SN43", "SensorRange", "100");
            IRecording rec = Open(path);
            ISignal ch1 = rec.Signals[0];

            // Sensitivities are shown per the selected unit of the quantity.
            SensitivityController.SetSelectedEU("Acceleration", "g");
            // The table is built while g is selected and the selection is then put back to m/s².
            List<List<string>> channels = Utility.GetChannelTable(rec);
            SensitivityController.SetSelectedEU("Acceleration", "m/s²");
            Assert.Equal(new[] { "CH1", "Control", "Acceleration", "g", "100(mv/g)", "IEPE", "Auto", "SN42", "50", "Integration", "N/A", "2560Hz" }, channels[0]);
            // CH2's sensitivity of 10 in m/s² shows in g as 10 * 9.80665 ≈ 98.07, in a different
            // text form from CH1's.
            Assert.Equal(new[] { "CH2", "Monitor", "Acceleration", "g", "98.07 mv/(g)", "AC-Single End", "Auto", "SN43", "100", "No Integration", "N/A", "2560Hz" }, channels[1]);

            List<string> names = Utility.GetListOfNVHParameterSet();
            Assert.Equal("## Key Parameters ##", names[0]);
            Assert.True(names.IndexOf("_CI_testName") < names.IndexOf("## Other Parameters ##"));
            // The Spider section header follows _CI_PCTimeTrace in the parameter list.
            Assert.Equal("## For Spider ##", names[names.IndexOf("_CI_PCTimeTrace") + 1]);

            List<List<string>> props = Utility.GetListOfProperties(ch1.Properties);
            Assert.Contains(props, p => p[0] == "SignalName" && p[1] == "ch1");
            // No Duration row is listed for this signal.
            Assert.DoesNotContain(props, p => p[0] == "Duration");

            Assert.Equal(new[] { "DT_STRING", "sine sweep" }, Utility.GetSignalNVHParameter(ch1, "_CI_testName"));
            Assert.Equal(new[] { "10", "1", "2", "1.5", "0.5", "0.25" }, Utility.GetSignalProfileOrLimit(ch1, "_CI_testProfile").Single());
            // Abort limits give a row headed by the key, with each segment's start point and then
            // the last segment's end: 10 2, 20 3, then 40 5.
            Assert.Equal(new[] { "ch1", "10 2", "20 3", "40 5" }, Utility.GetSignalProfileOrLimit(ch1, "_CI_testAbortLimit").Select(r => string.Join(" ", r)));

            int sources;
            // Each merge row holds the source file, its channel, "info" and the signal name;
            // sources counts two files.
            Assert.Equal(new[] { "a.atfx CH1 info ch1", "b.atfx CH7 info ch2" }, Utility.GetMergeInfo(rec, out sources).Select(r => string.Join(" ", r)));
            Assert.Equal(2, sources);
            // Only the second entry of Channel_Overload is True, which names ch2.
            Assert.Equal("ch2", Utility.GetChannelOverload(rec));

            Assert.Equal(8, Utility.GetListOfSpectrumTypes(ch1).Count);
            // A Psd signal offers only scaling names 0 and 2, while the Spectrum signal offers
            // eight.
            Assert.Equal(new[] { ConstantEnumList.spectrumScalingTypeNames[0], ConstantEnumList.spectrumScalingTypeNames[2] }, Utility.GetListOfSpectrumTypes(rec.Signals[1]));
            Assert.Equal(SensitivityController.GetUnitNames("Acceleration"), Utility.GetSignalQuantityEngiUnitStrings(ch1));

            // What a recording or signal does not have gives empty answers.
            Assert.Empty(Utility.GetSignalNVHParameter(ch1, "_CI_testType"));
            Assert.Empty(Utility.GetSignalProfileOrLimit(ch1, "_CI_testAlarmLimit"));
            // A value that is not a JSON list gives no rows.
            Assert.Empty(Utility.GetSignalProfileOrLimit(ch1, "_CI_testNotchLimit"));
            RecordingManager.Manager.CloseRecording(path);

            // A plain UFF file has none of the ATFX equipment or merge data.
            string uffPath = TestFiles.WriteBytes(TestFiles.NewFolder(), "plain.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set()));
            IRecording uff = Open(uffPath);
            Assert.Empty(Utility.GetChannelTable(uff));
            Assert.Empty(Utility.GetMergeInfo(uff, out sources));
            Assert.Equal(0, sources);
            Assert.Equal("None", Utility.GetChannelOverload(uff));
            // No unit list for a signal of this recording.
            Assert.Null(Utility.GetSignalQuantityEngiUnitStrings(uff.Signals[0]));
            RecordingManager.Manager.CloseRecording(uffPath);
        }

        [Fact]
        public void RecordingManager_ResourceStrings_AreTheKeyOrTheHostsText()
        {
            // With no adapter registered, the key is returned, and formatting returns it without
            // using the arguments.
            Assert.Equal("StreamRecording_Combining01", RecordingManager.Manager.GetResourceString("StreamRecording_Combining01"));
            Assert.Equal("StreamRecording_Combining01", RecordingManager.Manager.FormatWithResourceString("StreamRecording_Combining01", 1, 2));

            // The adapter knows one key; a null answer for any other key falls back to the key
            // itself.
            DecoupleAdapter.Register(DecoupleAdapterKey.GetResourceString, key => (string)key == "StreamRecording_Combining01" ? "Combining {0} of {1}" : null);
            try
            {
                Assert.Equal("Combining {0} of {1}", RecordingManager.Manager.GetResourceString("StreamRecording_Combining01"));
                Assert.Equal("Combining 1 of 2", RecordingManager.Manager.FormatWithResourceString("StreamRecording_Combining01", 1, 2));
                // With no arguments the text comes back with its placeholders as they are.
                Assert.Equal("Combining {0} of {1}", RecordingManager.Manager.FormatWithResourceString("StreamRecording_Combining01"));
                Assert.Equal("Other_Key", RecordingManager.Manager.GetResourceString("Other_Key"));
            }
            finally
            {
                // Registering null removes the adapter again, which restores the key fallback
                // checked below.
                DecoupleAdapter.Register(DecoupleAdapterKey.GetResourceString, null);
            }
            Assert.Equal("StreamRecording_Combining01", RecordingManager.Manager.GetResourceString("StreamRecording_Combining01"));
        }
    }
}
