/*
 * Checks UFF dataset 58 handling through the shared RecordingManager.Manager and CommonRecording.
 * It covers opening ASCII and binary forms with single, double and complex values, refusing
 * malformed files, rewriting LF line ends, exporting signals to UFF, TXT and CSV, converting whole
 * files between forms, and editing header fields in place. The test data is a set of
 * TestFiles.Uff58Set descriptions written out by TestFiles.Uff58File. TwoSets and Freq build the
 * usual pair of one time and one frequency dataset, and AssertSignals compares an opened recording
 * with the descriptions it was built from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using EDM.Recording;
using EDM.RecordingInterface;
using Xunit;

namespace Recording.Tests
{
    public class UffTests : TempFolderTests
    {
        // A time signal of 2500 points is 2 frames of 2048, the second holding the other 452:
        // every point is read through the frames (one by one or as a range) with its own x, and
        // kept through an export to UFF and CSV.
        [Fact]
        public void LongTimeSignal_KeepsEveryPointThroughExport()
        {
            string dir = TestFiles.NewFolder();
            // i % 97 repeats every 97 points, a period that does not divide 2048, so the second
            // frame starts at a different value than the first.
            var set = new TestFiles.Uff58Set { Name = "long", Dx = 0.001, Y = Enumerable.Range(0, 2500).Select(i => (double)(i % 97)).ToArray() };
            string path = TestFiles.WriteBytes(dir, "long.uff", TestFiles.Uff58File(false, set));
            string dest = Path.Combine(dir, "copy.uff");

            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording rec));
            ISignal sig = rec.Signals[0];
            // 2500 points split as 2048 + 452, so FrameSize stays 2048 and FrameCount is 2.
            Assert.Equal(new ulong[] { 2, 2048 }, new[] { sig.FrameCount, sig.FrameSize });
            // GetFrame(0, 1) reads both frames as one range; its x row must equal the x rows of
            // the two single frames joined together.
            double[][] first = sig.GetFrame<double>(0), second = sig.GetFrame<double>(1), both = sig.GetFrame<double>(0, 1);
            TestFiles.Near(TestFiles.XOf(set), first[0].Concat(second[0]).ToArray(), 1e-6);
            TestFiles.Near(set.Y, first[1].Concat(second[1]).ToArray());
            TestFiles.Near(TestFiles.XOf(set), both[0], 1e-6);
            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(rec.Signals, dest));
            // The CSV export names its file after the destination plus the signal name, so
            // copy.csv gives the copy_long.csv read below.
            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(rec.Signals, Path.Combine(dir, "copy.csv")));
            RecordingManager.Manager.CloseRecording(path);

            Assert.True(RecordingManager.Manager.OpenRecording(dest, out IRecording copy));
            double[][] frames = copy.Signals[0].GetFrame<double>(0, 1);
            TestFiles.Near(TestFiles.XOf(set), frames[0], 1e-6);
            TestFiles.Near(set.Y, frames[1]);
            RecordingManager.Manager.CloseRecording(dest);
            // Data rows start after the line that begins with "X:", and column 1 holds the y
            // value.
            string[][] rows = File.ReadLines(Path.Combine(dir, "copy_long.csv")).SkipWhile(l => !l.StartsWith("X:")).Skip(1).Select(l => l.Split(',')).ToArray();
            TestFiles.Near(set.Y, rows.Select(r => Num(r[1])).ToArray());
        }

        // A signal that starts at 0.5 s: the view of 0.75 to 1.25 s ends at 1.25 s.
        [Fact]
        public void GetGlobalViewData_SignalStartingLate_EndsAtTheGivenX()
        {
            // x runs as 0.5 + 0.25 k, so 0.75, 1.0 and 1.25 s are samples 1, 2 and 3, with values
            // 2, 3 and 4; the view includes its end at 1.25 s.
            var set = new TestFiles.Uff58Set { XMin = 0.5, Dx = 0.25, Y = new double[] { 1, 2, 3, 4, 5, 6, 7, 8 } };
            string path = TestFiles.WriteBytes(TestFiles.NewFolder(), "late.uff", TestFiles.Uff58File(false, set));
            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording rec));
            double[][] view = rec.Signals[0].GetGlobalViewData(1, 0.75, 1.25, false);
            RecordingManager.Manager.CloseRecording(path);
            TestFiles.Near(new double[] { 0.75, 1, 1.25 }, view[0], 1e-9);
            TestFiles.Near(new double[] { 2, 3, 4 }, view[1]);
        }

        // Several datasets (time and frequency) per form: ASCII and binary, single, double and
        // complex values; CloseRecording then leaves no handle on the file.
        [Theory]
        [InlineData("uff", false, 6)]
        [InlineData("buff", true, 2)]
        [InlineData("buff", true, 5)]
        public void OpenRecording_EachUffForm_ReadsEveryDatasetAndCloseReleasesTheFile(string ext, bool binary, int ordinate)
        {
            // ordinate chooses how values are stored: in TwoSets, 5 and 6 give complex data, and 4
            // and 6 give a first value that needs double precision.
            TestFiles.Uff58Set[] sets = TwoSets(ordinate);
            string path = TestFiles.WriteBytes(TestFiles.NewFolder(), "rec." + ext, TestFiles.Uff58File(binary, sets));

            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording rec));
            AssertSignals(sets, rec, 1e-12);
            // GetFrame(0, 0) is the one-frame range form; it must also give the frequency signal's
            // values.
            TestFiles.Near(sets[1].Y, rec.Signals[1].GetFrame(0, 0)[1], 1e-12);
            Assert.True(RecordingManager.Manager.CloseRecording(path));

            // IsOpen reports whether a handle is still held on the file after CloseRecording.
            Assert.False(TestFiles.IsOpen(path));

            // an auto correlation (function type 7) on a time abscissa
            string corr = TestFiles.Write(TestFiles.NewFolder(), "corr.uff", Encoding.ASCII.GetString(TestFiles.Uff58File(false, new TestFiles.Uff58Set())).Replace("    1         0    0", "    7         0    0"));
            Assert.True(RecordingManager.Manager.OpenRecording(corr, out IRecording corrRec));
            Assert.Equal(Common._NVHType.AutoCorrelation, corrRec.Signals[0].Properties.nvhType);
            Assert.True(RecordingManager.Manager.CloseRecording(corr));
        }

        [Theory]
        [InlineData(8, "         2                   1  0.00000E+00  5.00000E-01  0.00000E+00")] // blank point count
        [InlineData(4, " not a date")]
        [InlineData(1, "    59")]
        [InlineData(1, "    58b     1     2          12          12     0     0           0           0")] // 12 ASCII lines
        [InlineData(0, "")] // empty file
        public void OpenRecording_RefusedUff_ReturnsFalse(int lineIndex, string line)
        {
            string text = Encoding.ASCII.GetString(TestFiles.Uff58File(false, new TestFiles.Uff58Set()));
            // Splitting on CRLF matches the line ends TestFiles.Uff58File writes, so lineIndex
            // counts lines of the file.
            List<string> lines = text.Split("\r\n").ToList();
            lines[lineIndex] = line;
            if (line.Length == 0)
                lines = new List<string>();

            Assert.False(RecordingManager.Manager.OpenRecording(TestFiles.Write(TestFiles.NewFolder(), "bad.uff", string.Join("\r\n", lines)), out IRecording rec));
        }

        [Fact]
        public void OpenRecording_LfLineEnds_AreRewrittenWithCrlf()
        {
            TestFiles.Uff58Set[] sets = TwoSets(2);
            string crlf = Encoding.ASCII.GetString(TestFiles.Uff58File(false, sets));
            // The same text with bare LF line ends opens the same signals; after CloseRecording
            // the file on disk equals the CRLF text exactly.
            string path = TestFiles.Write(TestFiles.NewFolder(), "lf.uff", crlf.Replace("\r\n", "\n"));

            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording rec));
            AssertSignals(sets, rec, 1e-12);
            Assert.True(RecordingManager.Manager.CloseRecording(path));
            Assert.Equal(crlf, File.ReadAllText(path));

            // a binary-block file ending in a bare LF keeps its bytes
            byte[] bin = TestFiles.Uff58File(true, sets);
            // Drops the last two bytes and ends the file with a single LF instead; this binary
            // file must come back byte for byte after close.
            bin = bin.Take(bin.Length - 2).Append((byte)'\n').ToArray();
            string binPath = TestFiles.WriteBytes(TestFiles.NewFolder(), "lf.buff", bin);
            Assert.True(RecordingManager.Manager.OpenRecording(binPath, out IRecording binRec));
            AssertSignals(sets, binRec, 1e-12);
            Assert.True(RecordingManager.Manager.CloseRecording(binPath));
            Assert.Equal(bin, File.ReadAllBytes(binPath));
        }

        // The signals of a UFF recording, time and frequency, written over an existing file of each
        // UFF form (replaced, not appended to) and read back; the writer stores single precision.
        [Theory]
        [InlineData("uff")]
        [InlineData("buff")]
        public void ExportSignals_ToUff_ReadsBackTheSameSignals(string ext)
        {
            string dir = TestFiles.NewFolder();
            TestFiles.Uff58Set[] sets = TwoSets(2);
            string src = TestFiles.WriteBytes(dir, "src.uff", TestFiles.Uff58File(false, sets));
            // dest already holds a UFF file of the same sets, so the export must replace it;
            // appending would leave more than the two expected signals.
            string dest = TestFiles.WriteBytes(dir, "dest." + ext, TestFiles.Uff58File(false, sets));
            Assert.True(RecordingManager.Manager.OpenRecording(src, out IRecording rec));
            // a header built from a signal: record 7 holds type, point count and x start/step
            UFFFileHeader built = new UFFFileHeader((UFFSignal)rec.Signals[1], ext == "buff");
            UFFRecordLine rec7 = built[7];
            // rec7[1] is the point count, 4, and rec7[4] is the x step, 2.5.
            Assert.Equal(new object[] { 4L, 1, 2.5f }, new object[] { rec7[1].GetValue<long>(), rec7[2].GetValue<int>(), rec7[4].GetValue<float>() });
            // a binary line 0 gives the data's byte count: 4 real points of 4 bytes
            if (ext == "buff") Assert.Equal(new[] { 16L, 16L }, new[] { built.B_ByteCount, built[0][5].GetValue<long>() });
            // numbers set on a line are written with a point and a plain minus in a comma culture
            CultureInfo culture = CultureInfo.CurrentCulture;
            // sv-SE uses a comma as the decimal separator. The culture is set only inside try and
            // restored in finally, so the rest of the test run keeps the original culture.
            CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
            try
            {
                rec7.SetFieldValue(R7F1_OrdinateDataType.RealSingle, 4L, 1, 0.5f, 2.5f, 0f);
                built[6].SetFieldValue(Common.FunctionType.General, 0, 0, 0, "a", 1, (Common.ResponseReferenceDirection)3, "b", 1, Common.ResponseReferenceDirection.NoType);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // DataString is the text stored for a field, expected here in invariant form.
            Assert.Equal(new[] { "0.5", "2.5", "-3" }, new[] { rec7[3].DataString, rec7[4].DataString, built[6][6].DataString });

            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(new List<ISignal>(rec.Signals), dest));
            RecordingManager.Manager.CloseRecording(src);

            Assert.True(RecordingManager.Manager.OpenRecording(dest, out IRecording back));
            // The tolerance is 1e-6 because the values come back through single precision.
            AssertSignals(sets, back, 1e-6);
            Assert.True(RecordingManager.Manager.CloseRecording(dest));
            // Record 6: no response or reference direction (0), as in the source.
            string rec6 = File.ReadLines(dest).ElementAt(7);
            // The two direction fields are the four characters at columns 51 and 76 of the eighth
            // line of the file.
            Assert.Equal("0 0", rec6.Substring(51, 4).Trim() + " " + rec6.Substring(76, 4).Trim());
        }

        // TXT/CSV: one file per signal (dest_<signal name>.ext) with the ASCIIWriter header lines
        // and x/y rows.
        [Theory]
        [InlineData("txt", "\t")]
        [InlineData("csv", ",")]
        public void ExportSignals_ToTxtCsv_WritesHeaderLinesAndValues(string ext, string sep)
        {
            string dir = TestFiles.NewFolder();
            TestFiles.Uff58Set[] sets = TwoSets(2);
            string src = TestFiles.WriteBytes(dir, "src.uff", TestFiles.Uff58File(false, sets));
            Assert.True(RecordingManager.Manager.OpenRecording(src, out IRecording rec));

            // Each signal gets its own file, out_<name>.ext.
            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(new List<ISignal>(rec.Signals), Path.Combine(dir, "out." + ext)));
            // a live time signal that is no file signal starts its x axis at zero
            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(new List<ISignal> { new LiveSignal(rec.Signals[0]) }, Path.Combine(dir, "sig1." + ext)));
            Assert.Contains("X Axis Start Value:" + sep + "0.00000000E+000", File.ReadAllLines(Path.Combine(dir, "sig1." + ext)));
            RecordingManager.Manager.CloseRecording(src);

            foreach (TestFiles.Uff58Set s in sets)
            {
                string[] lines = File.ReadAllLines(Path.Combine(dir, "out_" + s.Name + "." + ext));
                // value finds the one line that starts with the label and the separator and
                // returns the rest, trimmed; Single throws if the label is missing or repeated.
                Func<string, string> value = label => lines.Single(l => l.StartsWith(label + sep)).Substring(label.Length + sep.Length).Trim();
                Assert.Equal(s.Note, value("Test Notes:"));
                Assert.Equal(s.User, value("User:"));
                Assert.Equal(s.Name, value("Signal Name:"));
                Assert.Equal(s.XMin, Num(value("X Axis Start Value:")), 9);
                Assert.Equal(s.Dx, Num(value("X Axis Step:")), 9);
                Assert.Equal(s.YUnit, value("Y Axis Unit:"));
                // Energy Factor is checked only for the frequency sets (DataType 18), where it
                // must be 0.
                if (s.DataType == 18)
                    Assert.Equal(0, Num(value("Energy Factor:")));
                string[][] rows = lines.SkipWhile(l => !l.StartsWith("X:")).Skip(1).Select(l => l.Split(sep)).ToArray();
                TestFiles.Near(TestFiles.XOf(s), rows.Select(r => Num(r[0])).ToArray(), 1e-9);
                TestFiles.Near(s.Y, rows.Select(r => Num(r[1])).ToArray(), 1e-9);
            }

            // A spectrum of two frames written frame after frame, not as one sheet: each frame
            // starts on its own "Z index" line.
            string spec = TestFiles.Atfx(dir, "spec", 0, 2.5, "Hz", false, new[] { new TestFiles.AtfxSignal { Name = "spec", Quantity = "Voltage", Unit = "V", UnitExponents = new[] { 2, 1, -3 }, Values = new float[] { 1, 2, 3, 4 } } }, 2);
            Assert.True(RecordingManager.Manager.OpenRecording(spec, out IRecording specRec));
            // isMultiFramesLayoutAsSheet lives on the manager's shared export template, so it is
            // set to false only around this export and then back to true.
            RecordingManager.Manager.SignalExportTemplate.isMultiFramesLayoutAsSheet = false;
            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(new List<ISignal>(specRec.Signals), Path.Combine(dir, "spec." + ext)));
            RecordingManager.Manager.SignalExportTemplate.isMultiFramesLayoutAsSheet = true;
            RecordingManager.Manager.CloseRecording(spec);
            // In the frame-after-frame layout the second frame begins with a line reading "Z index
            // = 1" between separators.
            Assert.Contains(sep + "Z index = 1" + sep, File.ReadAllLines(Path.Combine(dir, "spec." + ext)));
        }

        [Fact]
        public void ExportSignals_Refusals_ReturnFailureResultsAndLeaveNoFile()
        {
            string dir = TestFiles.NewFolder();
            string src = TestFiles.WriteBytes(dir, "src.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set()));
            // a value the reader cannot parse: the signal opens but its data cannot be read
            string text = Encoding.ASCII.GetString(TestFiles.Uff58File(false, new TestFiles.Uff58Set())).Replace("2.00000E+00", "2.0000XE+00");
            string bad = TestFiles.Write(dir, "bad.uff", text);
            Assert.True(RecordingManager.Manager.OpenRecording(src, out IRecording rec));
            Assert.True(RecordingManager.Manager.OpenRecording(bad, out IRecording badRec));
            var m = RecordingManager.Manager;

            // Each refusal has its own result: a null list gives SourceSignalError, an unknown
            // extension gives UnsupportedFormat, a missing folder gives Failed, and unreadable
            // data gives anything but Successfully.
            Assert.Equal(ExportSignalResult.SourceSignalError, m.ExportSignals(null, Path.Combine(dir, "a.uff")));
            Assert.Equal(ExportSignalResult.UnsupportedFormat, m.ExportSignals(new List<ISignal>(rec.Signals), Path.Combine(dir, "a.xyz")));
            Assert.Equal(ExportSignalResult.Failed, m.ExportSignals(new List<ISignal>(rec.Signals), Path.Combine(dir, "missing", "a.csv")));
            Assert.NotEqual(ExportSignalResult.Successfully, m.ExportSignals(new List<ISignal>(badRec.Signals), Path.Combine(dir, "b.buff")));
            Assert.NotEqual(ExportSignalResult.Successfully, m.ExportSignals(new List<ISignal>(badRec.Signals), Path.Combine(dir, "b.csv")));

            // Afterwards the folder holds only the two source files, so no refused export has left
            // a file behind.
            Assert.Equal(new[] { "bad.uff", "src.uff" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            m.CloseRecording(src);
            m.CloseRecording(bad);
        }

        // A whole file converted ASCII to binary and back (single, double, complex, explicit x), through
        // ExportRecording(path, path, handler).
        [Theory]
        [InlineData("uff", false, "buff", 2, false)]
        [InlineData("unv", false, "bunv", 4, false)]
        [InlineData("uff", false, "buff", 6, false)]
        [InlineData("unv", false, "bunv", 4, true)]
        [InlineData("buff", true, "uff", 2, false)]
        [InlineData("bunv", true, "unv", 4, false)]
        [InlineData("buff", true, "uff", 5, false)]
        [InlineData("bunv", true, "unv", 6, true)]
        public void ExportRecording_ConvertsBetweenAsciiAndBinary(string srcExt, bool srcBinary, string destExt, int ordinate, bool uneven)
        {
            string dir = TestFiles.NewFolder();
            TestFiles.Uff58Set[] sets = TwoSets(ordinate);
            foreach (TestFiles.Uff58Set s in sets)
                s.Uneven = uneven;
            string src = TestFiles.WriteBytes(dir, "src." + srcExt, TestFiles.Uff58File(srcBinary, sets));
            string dest = Path.Combine(dir, "dest." + destExt);

            // ExportRecording with a null handler converts src to dest in a single call.
            Assert.Equal(ExportRecordingResult.Successfully, CommonRecording.ExportRecording(src, dest, null));

            if (srcBinary)
            {
                // The ASCII result has two "    -1" delimiter lines per dataset, one opening it
                // and one closing it. That file is then converted back to the source form.
                Assert.Equal(2 * sets.Length, File.ReadAllLines(dest).Count(l => l == "    -1"));
                Assert.Equal(ExportRecordingResult.Successfully, CommonRecording.ExportRecording(dest, Path.Combine(dir, "back." + srcExt), null));
            }
            Assert.True(RecordingManager.Manager.OpenRecording(dest, out IRecording back));
            AssertSignals(sets, back, 1e-12);
            Assert.True(RecordingManager.Manager.CloseRecording(dest));
        }

        // Upper-case extensions are taken as their lower-case forms: OUT.BUFF is binary UFF,
        // whole file converted or signals exported.
        [Fact]
        public void ExportRecording_UpperCaseExtension_WritesBinaryUff()
        {
            string dir = TestFiles.NewFolder();
            TestFiles.Uff58Set[] sets = TwoSets(2);
            string src = TestFiles.WriteBytes(dir, "src.uff", TestFiles.Uff58File(false, sets));
            string whole = Path.Combine(dir, "OUT.BUFF"), signals = Path.Combine(dir, "SIG.BUFF");

            // Both the whole-file conversion and the signal export receive upper-case .BUFF names.
            Assert.Equal(ExportRecordingResult.Successfully, CommonRecording.ExportRecording(src, whole, null));
            Assert.True(RecordingManager.Manager.OpenRecording(src, out IRecording rec));
            Assert.Equal(ExportSignalResult.Successfully, RecordingManager.Manager.ExportSignals(new List<ISignal>(rec.Signals), signals));
            RecordingManager.Manager.CloseRecording(src);
            foreach (string dest in new[] { whole, signals })
            {
                Assert.True(RecordingManager.Manager.OpenRecording(dest, out IRecording back));
                // The tolerance is 1e-6 because the signal export stores single precision; the
                // whole-file copy also passes at this tolerance.
                AssertSignals(sets, back, 1e-6);
                Assert.True(RecordingManager.Manager.CloseRecording(dest));
            }
        }

        [Fact]
        public void ExportRecording_StatusOverloads_ConvertAndReportSuccess()
        {
            string dir = TestFiles.NewFolder();
            TestFiles.Uff58Set[] sets = TwoSets(4);
            string src = TestFiles.WriteBytes(dir, "src.uff", TestFiles.Uff58File(false, sets));
            string byPath = Path.Combine(dir, "bypath.buff");
            string byRecording = Path.Combine(dir, "byrec.bunv");
            var reports = new List<string>();

            // The path overload converts the file by name, and both handlers add each
            // ExportInformation to reports; the last entry must read "Export Success".
            var status1 = new ExportStatus();
            CommonRecording.ExportRecording(src, byPath, s => reports.Add(s.ExportInformation), status1);
            Assert.True(RecordingManager.Manager.OpenRecording(src, out IRecording rec));
            // With IsRecordingShouldClose set, the IRecording overload closes rec after exporting,
            // which IsRecordingOpening(src) confirms below.
            var status2 = new ExportStatus { IsRecordingShouldClose = true };
            CommonRecording.ExportRecording(rec, byRecording, s => reports.Add(s.ExportInformation), status2);

            // The status message is passed as the assertion's user message, so a failure shows the
            // reason.
            Assert.True(status1.IsExportSuccessed, status1.ExportInformation);
            Assert.True(status2.IsExportSuccessed, status2.ExportInformation);
            Assert.Equal("Export Success", reports.Last());
            Assert.False(RecordingManager.Manager.IsRecordingOpening(src));
            foreach (string dest in new[] { byPath, byRecording })
            {
                Assert.True(RecordingManager.Manager.OpenRecording(dest, out IRecording back));
                AssertSignals(sets, back, 1e-12);
                Assert.True(RecordingManager.Manager.CloseRecording(dest));
            }
        }

        [Fact]
        public void ExportRecording_Refusals_ReturnUnsupportFormatAndWriteNothing()
        {
            string dir = TestFiles.NewFolder();
            string src = TestFiles.WriteBytes(dir, "src.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set()));

            // Both destinations are ASCII forms like the source, and the conversion is refused
            // with UnsupportFormat.
            Assert.Equal(ExportRecordingResult.UnsupportFormat, CommonRecording.ExportRecording(src, Path.Combine(dir, "same.unv"), null));
            var status = new ExportStatus();
            // The status overload reports the refusal through IsExportSuccessed and
            // ExportInformation, not through a return value.
            CommonRecording.ExportRecording(src, Path.Combine(dir, "same.uff"), s => { }, status);
            Assert.False(status.IsExportSuccessed);
            Assert.Equal("Recording Format Not Supported", status.ExportInformation);

            // Only src.uff remains, so neither refusal wrote a file.
            Assert.Equal(new[] { "src.uff" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        }

        // Renaming the second signal (as the property grid does) and changing a header field in
        // place: the file reopens with the new values and the same data.
        [Fact]
        public void SetUFFField_RenamesAndChangesHeaderFieldsInPlace()
        {
            // Two frequency sets, the second starting at 10 Hz.
            TestFiles.Uff58Set[] sets = { Freq("f1", 2), Freq("f2", 2) };
            sets[1].XMin = 10;
            string path = TestFiles.WriteBytes(TestFiles.NewFolder(), "rec.uff", TestFiles.Uff58File(false, sets));
            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording rec));
            var uff = (UFFRecording)rec;

            // FirePropertyChangedEvent with the old and new names renames the second signal in the
            // file.
            rec.Signals[1].FirePropertyChangedEvent(SignalPropertyMembers.SignalName, "f2", "renamed");
            // SetUFFField writes a new value into a header field of the first dataset; the reader
            // variant on the next line changes a field of the second dataset that is not the last
            // one on its line.
            uff.SetUFFField(uff.Headers[0], 6, 4, "NODE7", 0, 10);
            uff.ReaderSetUFFField(uff.Headers[1], 8, 4, "Freq", 0, 20); // a field before the line's last
            // The edits are in the file after CloseRecording, and the reopened recording shows the
            // new name and fields with unchanged data.
            Assert.True(RecordingManager.Manager.CloseRecording(path));

            Assert.True(RecordingManager.Manager.OpenRecording(path, out IRecording back));
            sets[1].Name = "renamed";
            AssertSignals(sets, back, 1e-12);
            Assert.Equal("NODE7", back.Signals[0].Properties.maResponseEntity);
            // The second signal's response entity stays "NONE", so the first edit changed only the
            // first dataset.
            Assert.Equal("NONE", back.Signals[1].Properties.maResponseEntity);
            Assert.Equal("Freq", back.Signals[1].Properties.xName);
            Assert.True(RecordingManager.Manager.CloseRecording(path));
        }

        /// <summary>
        /// A UFFSignal copied from a file signal that also implements ILiveSignal, used to export a
        /// live signal; its members return fixed values or frame 0.
        /// </summary>
        private sealed class LiveSignal : UFFSignal, ILiveSignal
        {
            public LiveSignal(ISignal signal) : base(signal, false) { }
            public double[][] GetLastDisplayFrameData(bool isOriginalData) { return GetFrame(0); }
            public bool IsRequiredForDisplay { get; set; }
            public bool IsRefreshing { get { return false; } }
            public int AvailableFrameCount { get { return (int)FrameCount; } }
            public double DataLength { get { return FrameSize; } }
            public bool IsDataConditioningSignal { get { return false; } }
            public bool IsTachoRPMTrace { get { return false; } }
            public bool IsOctaveTimeTrace { get { return false; } }
        }

        /// <summary>
        /// Builds a time set, sig1, starting at 0.5 s with 0.25 s steps, followed by a frequency
        /// set from Freq. Complex ordinates 5 and 6 get ten values, the others seven. For 4 and 6
        /// the first value has more digits than single precision holds, so the 1e-12 comparisons
        /// show that double values are kept.
        /// </summary>
        private static TestFiles.Uff58Set[] TwoSets(int ordinate)
        {
            bool complex = ordinate == 5 || ordinate == 6;
            var time = new TestFiles.Uff58Set
            {
                Name = "sig1",
                Ordinate = ordinate,
                XMin = 0.5,
                Dx = 0.25,
                Y = complex ? new double[] { 1, -1, 2.5, 0, -3, 0.125, 4, 8, 0.5, -0.5 } : new double[] { 1, -2, 3.5, 4, 5, -6.25, 7 },
            };
            if (ordinate == 4 || ordinate == 6)
                time.Y[0] = 1.234567890123;
            return new[] { time, Freq("f1", ordinate) };
        }

        /// <summary>
        /// Frequency set (DataType 18) of four values, or six for complex ordinates, at 2.5 Hz
        /// steps from 0 Hz, with a fixed date that AssertSignals parses back.
        /// </summary>
        private static TestFiles.Uff58Set Freq(string name, int ordinate)
        {
            bool complex = ordinate == 5 || ordinate == 6;
            return new TestFiles.Uff58Set
            {
                Name = name,
                DataType = 18,
                Ordinate = ordinate,
                XMin = 0,
                Dx = 2.5,
                Y = complex ? new double[] { 0.5, 1, -2, 3, 4, -0.25 } : new double[] { 0.5, 1, -2, 3 },
                XLabel = "Frequency",
                XUnit = "Hz",
                YLabel = "Velocity",
                YUnit = "m/s",
                Date = "15-Apr-23 08:30:00",
            };
        }

        /// <summary>
        /// Compares an opened recording with the sets in order. The test note and user come from
        /// the first set. For each signal it checks name, type (DataType 17 is time, anything else
        /// frequency), units and the date read as dd-MMM-yy HH:mm:ss, then x within 1e-9 and y
        /// within tolerance.
        /// </summary>
        private static void AssertSignals(TestFiles.Uff58Set[] sets, IRecording rec, double tolerance)
        {
            Assert.Equal(sets.Length, rec.SignalCount);
            Assert.Equal(sets[0].Note, rec.RecordingProperty.TestNote);
            Assert.Equal(sets[0].User, rec.RecordingProperty.User);
            for (int i = 0; i < sets.Length; i++)
            {
                TestFiles.Uff58Set s = sets[i];
                ISignal sig = rec.Signals[i];
                Assert.Equal(s.Name, sig.Name);
                Assert.Equal(s.DataType == 17 ? SignalType.Time : SignalType.Frequency, sig.Type);
                Assert.Equal(s.XUnit, sig.GetUnit(0));
                Assert.Equal(s.YUnit, sig.GetUnit(1));
                Assert.Equal(DateTime.ParseExact(s.Date, "dd-MMM-yy HH:mm:ss", CultureInfo.InvariantCulture), sig.Properties.GeneratedTime._DateTime);
                double[][] frame = sig.GetFrame<double>(0);
                TestFiles.Near(TestFiles.XOf(s), frame[0], 1e-9);
                TestFiles.Near(s.Y, frame[1], tolerance);
            }
        }

        /// <summary>
        /// Parses with the invariant culture, because the exported files write a decimal point.
        /// </summary>
        private static double Num(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
