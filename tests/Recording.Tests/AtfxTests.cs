/*
 * Exercises ATFX recordings end to end through the shared RecordingManager: each test builds an
 * input with TestFiles.Atfx in a fresh folder, opens it, checks signal names, units and frame
 * values against numbers derived from the X start and step it was built with, and often writes,
 * exports or converts it and reopens the result to check the round trip. Each successful
 * OpenRecording is later closed by CloseRecording on the same path, since the manager keeps the
 * data file open until then, as the first test checks with TestFiles.IsOpen. AssertTextExport and
 * DataRows read the text and CSV exports back by their header lines and numeric rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EDM.Recording;
using EDM.RecordingInterface;
using Xunit;

namespace Recording.Tests
{
    public class AtfxTests : TempFolderTests
    {
        /// <summary>
        /// One manager shared by all tests; CloseRecording is given the path that was opened, not
        /// the recording object, so a test must close with the exact path it opened.
        /// </summary>
        private static readonly RecordingManager Manager = RecordingManager.Manager;

        /// <summary>
        /// Writes hand.atfx and its data file hand.bin with two time signals of four values each, X
        /// stepping by 0.25 s from xStart, so the default X is 0.5, 0.75, 1, 1.25. With frameCount
        /// 2 the four values split into two frames of two samples, which the block and stream tests
        /// rely on (frame 1 of accel holds 3 and 4).
        /// </summary>
        private static string TwoTimeSignals(string dir, int frameCount = 1, double xStart = 0.5)
        {
            return TestFiles.Atfx(dir, "hand", xStart, 0.25, "s", true, new[]
            {
                new TestFiles.AtfxSignal { Name = "accel", Quantity = "Acceleration", Unit = "m/s^2", UnitExponents = new[] { 1, 0, -2 }, Values = new float[] { 1, 2, 3, 4 }, NvhType = "Time" },
                new TestFiles.AtfxSignal { Name = "volt", Quantity = "Voltage", Unit = "V", UnitExponents = new[] { 2, 1, -3 }, Values = new float[] { -1.5f, -2.5f, 3.5f, 4.5f }, NvhType = "Time" },
            }, frameCount: frameCount);
        }

        [Fact]
        public void OpenRecording_HandMadeAtfx_ReadsNamesUnitsAndValues_AndCloseReleasesFiles()
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir);
            string data = Path.Combine(dir, "hand.bin");

            // OpenRecording answers true and hands the recording out through the out parameter;
            // signals keep the order in which the file lists them.
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            Assert.Equal(new[] { "accel", "volt" }, rec.Signals.Select(s => s.Name).ToArray());
            Assert.Equal("hand made note", rec.RecordingProperty.TestNote);
            Assert.Equal("hand", rec.RecordingProperty.User);
            ISignal volt = rec.Signals[1];
            Assert.Equal(SignalType.Time, volt.Type);
            Assert.Equal("s", volt.GetUnit(0));
            Assert.Equal("V", volt.GetUnit(1));
            // The unit written as m/s^2 comes back as m/s² from GetUnit; index 0 is the X unit and
            // index 1 the Y unit.
            Assert.Equal("m/s²", rec.Signals[0].GetUnit(1));
            Assert.Equal(1UL, volt.FrameCount);
            Assert.Equal(4UL, volt.FrameSize);
            // GetFrame returns one array per axis: [0] the X values, [1] the Y values.
            double[][] frame = volt.GetFrame<double>(0);
            // X is derived from start and step: 0.5 + 0.25·i for i = 0..3 gives 0.5, 0.75, 1,
            // 1.25.
            TestFiles.Near(new double[] { 0.5, 0.75, 1, 1.25 }, frame[0]);
            TestFiles.Near(new double[] { -1.5, -2.5, 3.5, 4.5 }, frame[1]);
            TestFiles.Near(new double[] { 1, 2, 3, 4 }, rec.Signals[0].GetFrame<double>(0)[1]);
            // While the recording is open the data file stays held open; closing must release both
            // it and the .atfx.
            Assert.True(TestFiles.IsOpen(data));

            Assert.True(Manager.CloseRecording(path));
            Assert.False(TestFiles.IsOpen(data));
            Assert.False(TestFiles.IsOpen(path));
        }

        [Fact]
        public void OpenRecording_AtfxWithCommentInInstanceData_Opens()
        {
            string path = TwoTimeSignals(TestFiles.NewFolder());
            // An XML comment placed directly after the instance_data start tag must be skipped by
            // the parser, not taken as an instance element.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<instance_data>", "<instance_data><!-- hand made -->"));

            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            Assert.Equal(new[] { "accel", "volt" }, rec.Signals.Select(s => s.Name).ToArray());
            Assert.True(Manager.CloseRecording(path));
        }

        [Fact]
        public void OpenRecording_HandMadeSpectrum_TakesXFromStartAndStep()
        {
            // With the flag false the signal reads as a frequency signal; X is again start plus
            // step: 10 + 2.5·i for five values gives 10, 12.5, 15, 17.5, 20 Hz.
            string path = TestFiles.Atfx(TestFiles.NewFolder(), "spec", 10, 2.5, "Hz", false, new[]
            {
                new TestFiles.AtfxSignal { Name = "spectrum", Quantity = "Voltage", Unit = "V", UnitExponents = new[] { 2, 1, -3 }, Values = new float[] { 0.5f, 1, 2, 4, 8 } },
            });

            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            ISignal sig = Assert.Single(rec.Signals);
            Assert.Equal("spectrum", sig.Name);
            Assert.Equal(SignalType.Frequency, sig.Type);
            Assert.Equal("Hz", sig.GetUnit(0));
            double[][] frame = sig.GetFrame<double>(0);
            TestFiles.Near(new double[] { 10, 12.5, 15, 17.5, 20 }, frame[0]);
            TestFiles.Near(new double[] { 0.5, 1, 2, 4, 8 }, frame[1]);
            Assert.True(Manager.CloseRecording(path));

            // an order spectrum through the plain ATFX reader comes back scaled
            path = TestFiles.Atfx(TestFiles.NewFolder(), "order", 0, 1, "Hz", false, new[]
            {
                new TestFiles.AtfxSignal { Name = "order", Quantity = "Voltage", Unit = "V", UnitExponents = new[] { 2, 1, -3 }, Values = new float[] { 0.5f, 1, 2, 4, 8 }, NvhType = "ORDER_RPM_SPECTRUM" },
            });
            // Rewrites the order spectrum file with the argument 5 before it is read by the ATFX
            // reader used directly below.
            TestFiles.AtfxToCoCo80OrderSpectrum(path, 5);
            // Constructed directly instead of through the manager, so it is read with Read and
            // released with Close rather than CloseRecording.
            var plain = new ODSATFXMLRecording(path);
            Assert.True(plain.Read(path));
            // this reader keeps the data file path made from the file URI, which is relative off Windows
            plain.ExternalFiles.FileComponents[0].FileName = Path.ChangeExtension(path, ".bin");
            ISignal order = Assert.Single(plain.Signals);
            // scaleFactor is set after Read and before GetFrame, so the frame read below is the
            // one that carries the scaling; the expected X and the first five Y values are the
            // original Y values times 2, followed by 7 and 8.
            order.Properties.scaleFactor = 2;
            frame = order.GetFrame<double>(0);
            TestFiles.Near(new double[] { 1, 2, 4, 8, 16 }, frame[0]);
            TestFiles.Near(new double[] { 1, 2, 4, 8, 16, 7, 8 }, frame[1]);
            Assert.True(plain.Close());
        }

        [Fact]
        public void OpenRecording_RefusedAtfx_GivesFalseOrRethrows()
        {
            string dir = TestFiles.NewFolder();
            string missingData = TwoTimeSignals(dir);
            File.Delete(Path.Combine(dir, "hand.bin"));
            // A data file that is gone makes opening throw FileNotFoundException instead of
            // answering false.
            Assert.Throws<FileNotFoundException>(() => Manager.OpenRecording(missingData, out _));

            // the component file must lie in the folder of the .atfx
            string outside = TestFiles.NewFolder();
            string escaping = TwoTimeSignals(outside);
            // The component becomes ../hand.bin and the .atfx moves into inner, so the reference
            // points at outside/hand.bin: the file exists, yet it lies outside the folder of the
            // .atfx, and opening answers false.
            File.WriteAllText(escaping, File.ReadAllText(escaping).Replace("<filename>hand.bin</filename>", "<filename>../hand.bin</filename>"));
            string inner = Path.Combine(outside, "inner");
            Directory.CreateDirectory(inner);
            File.Move(escaping, Path.Combine(inner, "hand.atfx"));
            Assert.False(Manager.OpenRecording(Path.Combine(inner, "hand.atfx"), out _));

            // Truncated XML answers false.
            string broken = TestFiles.Write(dir, "broken.atfx", "<atfx_file><files><component><filename>");
            Assert.False(Manager.OpenRecording(broken, out _));
            // A well-formed file with documentation and application_model but no files element
            // throws NotSupportedException rather than answering false.
            Assert.Throws<NotSupportedException>(() => Manager.OpenRecording(TestFiles.Write(dir, "nofile.atfx", "<atfx_file><documentation/><application_model/></atfx_file>"), out _));
        }

        [Fact]
        public void Write_OpenedAtfx_OpensAgainWithTheSameSignals()
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir);
            // Sets FlagIntDiff of the NVHTestEquipment to 2 so the round trip can check a device
            // field; it comes back as 2UL on Device.FlagIntDiff after reopening the second copy.
            TestFiles.AtfxSet(path, "NVHTestEquipment", "rig", "FlagIntDiff", "2");
            string first = Path.Combine(dir, "first.atfx");
            string second = Path.Combine(dir, "second.atfx");

            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            var ods = (ODSNVHATFXMLRecording)rec;
            // The open recording writes a copy to a new path while its own file stays open.
            Assert.True(ods.Write(first));
            // writing must not make the recording read its file a second time
            Assert.Equal(3, ods.MeasQuantities.Count);
            // A second Write right after the first checks that the first left the recording able
            // to write again.
            Assert.True(ods.Write(second));
            Assert.True(Manager.CloseRecording(path));

            // The second copy is reopened, so names, units, user, device flag and values must
            // survive two writes in a row.
            Assert.True(Manager.OpenRecording(second, out IRecording again));
            Assert.Equal(new[] { "accel", "volt" }, again.Signals.Select(s => s.Name).ToArray());
            Assert.Equal("V", again.Signals[1].GetUnit(1));
            Assert.Equal("hand", again.RecordingProperty.User);
            Assert.Equal(2UL, ((ASAM.ODS.NVH.NVHMeasurement)((ODSNVHATFXMLRecording)again).Measurement).Device.FlagIntDiff);
            double[][] frame = again.Signals[1].GetFrame<double>(0);
            TestFiles.Near(new double[] { 0.5, 0.75, 1, 1.25 }, frame[0]);
            TestFiles.Near(new double[] { -1.5, -2.5, 3.5, 4.5 }, frame[1]);
            Assert.True(Manager.CloseRecording(second));
        }

        [Fact]
        public void BlockExport_WritesThreeDimensionalAtfxAtTheGivenPath()
        {
            string dir = TestFiles.NewFolder();
            // Two frames of two samples with X starting at 0: every frame's X is 0, 0.25.
            string path = TwoTimeSignals(dir, frameCount: 2, xStart: 0);
            string block = Path.Combine(dir, "block.atfx"), b0 = Path.Combine(dir, "b0.atfx"), copy = Path.Combine(dir, "copy.atfx");

            // each signal in turn; the source still reads and writes
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            var ods = (ODSNVHATFXMLRecording)rec;
            // Exports only volt as a block recording; the values go to block.dat beside
            // block.atfx, named after it, as checked after closing.
            Assert.True(ods.Export(RecordingType.ODS_ATF_XML_BLOCK, block, rec.Signals[1]));
            Assert.True(ods.Export(RecordingType.ODS_ATF_XML_BLOCK, b0, rec.Signals[0]));
            // After two exports the source still serves frames (accel frame 0 is 1, 2) and can
            // still write a full copy.
            TestFiles.Near(new double[] { 1, 2 }, rec.Signals[0].GetFrame<double>(0)[1]);
            Assert.True(ods.Write(copy));
            Assert.True(Manager.CloseRecording(path));
            Assert.True(File.Exists(Path.Combine(dir, "block.dat")));

            Assert.True(Manager.OpenRecording(b0, out IRecording b0Rec));
            Assert.Equal("accel", Assert.Single(b0Rec.Signals).Name);
            // The block file of accel keeps both frames; frame 1 holds the second half of accel, 3
            // and 4.
            TestFiles.Near(new double[] { 3, 4 }, b0Rec.Signals[0].GetFrame<double>(1)[1]);
            Assert.True(Manager.CloseRecording(b0));
            Assert.True(Manager.OpenRecording(copy, out IRecording copyRec));
            Assert.Equal(new[] { "accel", "volt" }, copyRec.Signals.Select(s => s.Name).ToArray());
            TestFiles.Near(new double[] { 3.5, 4.5 }, copyRec.Signals[1].GetFrame<double>(1)[1]);
            Assert.True(Manager.CloseRecording(copy));

            Assert.True(Manager.OpenRecording(block, out IRecording blockRec));
            ISignal sig = Assert.Single(blockRec.Signals);
            // A block recording opens as one three-dimensional signal; its frame count and size
            // are those of the source, two frames of two samples.
            Assert.IsType<NVH3DSignal>(sig);
            Assert.Equal("volt", sig.Name);
            Assert.Equal("V", sig.GetUnit(1));
            Assert.Equal(2UL, sig.FrameCount);
            Assert.Equal(2UL, sig.FrameSize);
            // A 3D frame has a third array: for frame index 1 it holds the single value 1, beside
            // X 0, 0.25 and Y 3.5, 4.5.
            double[][] frame = sig.GetFrame<double>(1);
            TestFiles.Near(new double[] { 0, 0.25 }, frame[0]);
            TestFiles.Near(new double[] { 3.5, 4.5 }, frame[1]);
            TestFiles.Near(new double[] { 1 }, frame[2]);

            // a 3D signal is exported the same way
            string again = Path.Combine(dir, "again.atfx");
            // Exporting the 3D signal again yields a block file that reads back the same frame 1
            // values.
            Assert.True(((ODSATFXMLRecording)blockRec).Export(RecordingType.ODS_ATF_XML_BLOCK, again, sig));
            Assert.True(Manager.CloseRecording(block));
            Assert.True(Manager.OpenRecording(again, out IRecording againRec));
            Assert.Equal("volt", Assert.Single(againRec.Signals).Name);
            TestFiles.Near(new double[] { 3.5, 4.5 }, againRec.Signals[0].GetFrame<double>(1)[1]);
            Assert.True(Manager.CloseRecording(again));

            // three 2D submatrices (x and y column each) beside the X, Y, Z triple make no signal
            // and are written back
            string mixed = Path.Combine(dir, "mixed.atfx"), mixedCopy = Path.Combine(dir, "mixedcopy.atfx");
            // Three submatrices with Ids 400, 410 and 420, each with an independent column Id+1
            // and a dependent column Id+2, both implicit_linear, appended just before the end of
            // instance_data of the block file.
            string extra = "";
            for (int k = 0; k < 3; k++)
            {
                int id = 400 + 10 * k;
                extra += $"<NVHSubmatrix><Id>{id}</Id><Name>extra{k}</Name><NumberOfRows>2</NumberOfRows><Measurement>3</Measurement><LocalColumns>{id + 1} {id + 2}</LocalColumns></NVHSubmatrix>"
                    + $"<NVHLocalColumn><Id>{id + 1}</Id><Name>x{k}</Name><Independent>1</Independent><SequenceRepresentation>implicit_linear</SequenceRepresentation><GenerationParameters>0 1</GenerationParameters><MeaQuantity>15</MeaQuantity><Submatrix>{id}</Submatrix></NVHLocalColumn>"
                    + $"<NVHLocalColumn><Id>{id + 2}</Id><Name>y{k}</Name><Independent>0</Independent><SequenceRepresentation>implicit_linear</SequenceRepresentation><GenerationParameters>1 1</GenerationParameters><MeaQuantity>105</MeaQuantity><Submatrix>{id}</Submatrix></NVHLocalColumn>";
            }
            File.WriteAllText(mixed, File.ReadAllText(block).Replace("</instance_data>", extra + "</instance_data>"));
            Assert.True(Manager.OpenRecording(mixed, out IRecording mixedRec));
            // The extra submatrices make no signal: only volt is listed.
            Assert.Equal("volt", Assert.Single(mixedRec.Signals).Name);
            Assert.True(((ODSNVHATFXMLRecording)mixedRec).Write(mixedCopy));
            Assert.True(Manager.CloseRecording(mixed));
            // extra2, the last one added, is in the written copy, so Write keeps submatrices that
            // carry no signal.
            Assert.Contains("<Name>extra2</Name>", File.ReadAllText(mixedCopy));
        }

        [Fact]
        public void Convert3DBlockRecordingToTimeStream_WritesStreamThatOpens()
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir, frameCount: 2, xStart: 0);
            string block = Path.Combine(dir, "block.atfx");
            string stream = Path.Combine(dir, "out", "stream.atfx");
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            // The block input holds accel only, so the stream has one signal.
            Assert.True(((ODSATFXMLRecording)rec).Export(RecordingType.ODS_ATF_XML_BLOCK, block, rec.Signals[0]));
            Assert.True(Manager.CloseRecording(path));

            Assert.True(Manager.OpenRecording(block, out IRecording blockRec));
            ((ODSNVHATFXMLRecording)blockRec).Convert3DBlockRecordingToTimeStream(stream);
            Assert.True(Manager.CloseRecording(block));

            Assert.True(Manager.OpenRecording(stream, out IRecording streamRec));
            ISignal sig = Assert.Single(streamRec.Signals);
            // The converted signal is named after the block signal with the prefix TimeStream_,
            // keeps the Y unit and reads as a time signal.
            Assert.Equal("TimeStream_accel", sig.Name);
            Assert.Equal(SignalType.Time, sig.Type);
            Assert.Equal("m/s²", sig.GetUnit(1));
            Assert.Equal(2UL, sig.FrameCount);
            // Both frames come back with X 0, 0.25 and the Y values split as in the source: 1, 2
            // then 3, 4.
            TestFiles.Near(new double[] { 0, 0.25 }, sig.GetFrame<double>(0)[0]);
            TestFiles.Near(new double[] { 1, 2 }, sig.GetFrame<double>(0)[1]);
            TestFiles.Near(new double[] { 3, 4 }, sig.GetFrame<double>(1)[1]);
            Assert.True(Manager.CloseRecording(stream));
        }

        [Fact]
        public void ModalAnalysisChange_StaysInTheFileAfterAnnotationsAreSaved()
        {
            string path = TwoTimeSignals(TestFiles.NewFolder());
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            var volt = (CommonSignal)rec.Signals[1];
            // Changes the modal response entity from NONE to wheel, then adds a text annotation;
            // CloseRecording saves, and the file must still hold the changed property beside the
            // annotation.
            volt.FirePropertyChangedEvent(SignalPropertyMembers.ModalAnalysis_ResponseEntity, "NONE", "wheel");
            Assert.True(volt.AddAnnotation(new AnnotationItem(AnnotationType.Text, volt, "Signal", "note", "", "")));
            Assert.True(Manager.CloseRecording(path));

            string text = File.ReadAllText(path);
            // The property is stored under the name with the _CI_ prefix and its new value.
            Assert.Contains("_CI_ModalAnalysis_ResponseEntity", text);
            Assert.Contains("<Value>wheel</Value>", text);
        }

        [Fact]
        public void GetArbitaryFrame_VersionTwoAtfx_ReadsBlocksWithinAndAcrossFrames()
        {
            // Eight values in two frames of four, X from 0 stepping by 0.25.
            string path = TestFiles.Atfx(TestFiles.NewFolder(), "hand", 0, 0.25, "s", true, new[]
            {
                new TestFiles.AtfxSignal { Name = "accel", Quantity = "Acceleration", Unit = "m/s^2", UnitExponents = new[] { 1, 0, -2 }, Values = new float[] { 1, 2, 3, 4, 5, 6, 7, 8 } },
            }, frameCount: 2);
            // exporter version 2: each frame is one block of four float32 values
            File.WriteAllText(path, File.ReadAllText(path).Replace("<exporter_version>1.2.0.2</exporter_version>", "<exporter_version>2.0.0.0</exporter_version>")
                .Replace("<blocksize>4</blocksize>", "<blocksize>16</blocksize>").Replace("<valperblock>1</valperblock>", "<valperblock>4</valperblock>"));
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            var sig = (CommonSignal)rec.Signals[0];

            // GetArbitaryFrame takes a start sample and a count: start 1, count 2 gives samples 1
            // and 2, X 0.25, 0.5 and Y 2, 3, all within frame 0.
            double[][] within = sig.GetArbitaryFrame(1, 2);
            TestFiles.Near(new double[] { 0.25, 0.5 }, within[0]);
            TestFiles.Near(new double[] { 2, 3 }, within[1]);
            // Start 3, count 3 spans frames: sample 3 of frame 0 (value 4) then samples 0 and 1 of
            // frame 1 (5 and 6).
            TestFiles.Near(new double[] { 4, 5, 6 }, sig.GetArbitaryFrame(3, 3)[1]);
            Assert.True(Manager.CloseRecording(path));
        }

        [Theory]
        [InlineData(".uff")]
        [InlineData(".txt")]
        [InlineData(".csv")]
        public void ExportSignals_AtfxSignals_ReadBack(string ext)
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir);
            string dest = Path.Combine(dir, "export" + ext);
            Assert.True(Manager.OpenRecording(path, out IRecording rec));

            // ExportSignals picks the format from the destination extension and answers
            // Successfully for UFF, text and CSV.
            Assert.Equal(ExportSignalResult.Successfully, Manager.ExportSignals(new List<ISignal>(rec.Signals), dest));
            // For text formats a second export goes to a destination named after the volt signal,
            // to check how file names are formed.
            bool text = ext == ".txt" || ext == ".csv";
            if (text)
                Assert.Equal(ExportSignalResult.Successfully, Manager.ExportSignals(new List<ISignal>(rec.Signals), Path.Combine(dir, "volt" + ext)));
            Assert.True(Manager.CloseRecording(path));

            // Text exports write one file per signal, named destination_signal, and keep the Y
            // unit as written in the ATFX (m/s^2), not as GetUnit shows it.
            if (text)
            {
                // one file per signal, named after it
                AssertTextExport(Path.Combine(dir, "export_volt" + ext), ext, "V", new double[] { 0.5, 0.75, 1, 1.25 }, new double[] { -1.5, -2.5, 3.5, 4.5 });
                // a destination named after a signal is that signal's file; the others add their names
                AssertTextExport(Path.Combine(dir, "volt_accel" + ext), ext, "m/s^2", new double[] { 0.5, 0.75, 1, 1.25 }, new double[] { 1, 2, 3, 4 });
                // The destination named volt holds the volt signal itself, while accel went to
                // volt_accel.
                AssertTextExport(Path.Combine(dir, "volt" + ext), ext, "V", new double[] { 0.5, 0.75, 1, 1.25 }, new double[] { -1.5, -2.5, 3.5, 4.5 });
                return;
            }
            // A UFF export holds all signals in one file and reads back through the manager; the
            // values are compared within 1e-6.
            Assert.True(Manager.OpenRecording(dest, out IRecording back));
            Assert.Equal(new[] { "accel", "volt" }, back.Signals.Select(s => s.Name).ToArray());
            Assert.Equal("V", back.Signals[1].GetUnit(1));
            double[][] frame = back.Signals[1].GetFrame<double>(0);
            TestFiles.Near(new double[] { 0.5, 0.75, 1, 1.25 }, frame[0], 1e-6);
            TestFiles.Near(new double[] { -1.5, -2.5, 3.5, 4.5 }, frame[1], 1e-6);
            Assert.True(Manager.CloseRecording(dest));
        }

        [Theory]
        [InlineData(RecordingType.UFF_ASCII, ".uff")]
        [InlineData(RecordingType.ASCII, ".txt")]
        [InlineData(RecordingType.CSV, ".csv")]
        public void SignalExport_AtfxSignal_ReadBack(RecordingType type, string ext)
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir);
            string dest = Path.Combine(dir, "signal" + ext);
            Assert.True(Manager.OpenRecording(path, out IRecording rec));

            // Exports a single signal with an empty progress callback; the type argument, not the
            // extension, chooses the format.
            Assert.True(((CommonSignal)rec.Signals[1]).Export(type, dest, s => { }, new ExportStatus()));
            Assert.True(Manager.CloseRecording(path));

            if (ext == ".txt" || ext == ".csv")
            {
                AssertTextExport(dest, ext, "V", new double[] { 0.5, 0.75, 1, 1.25 }, new double[] { -1.5, -2.5, 3.5, 4.5 });
                // Text and CSV single-signal exports carry the recording's test note, separated by
                // a comma for CSV and a tab for text.
                Assert.Contains("Test Notes:" + (ext == ".csv" ? "," : "\t") + "hand made note", File.ReadAllText(dest));
                return;
            }
            Assert.True(Manager.OpenRecording(dest, out IRecording back));
            ISignal sig = Assert.Single(back.Signals);
            Assert.Equal("volt", sig.Name);
            TestFiles.Near(new double[] { -1.5, -2.5, 3.5, 4.5 }, sig.GetFrame<double>(0)[1], 1e-6);
            Assert.True(Manager.CloseRecording(dest));
        }

        [Fact]
        public void SignalExport_UffSignalToAtfx_OpensWithItsValues()
        {
            string dir = TestFiles.NewFolder();
            // a frequency signal: opening the UFF leaves its frame count and size unread
            string uff = TestFiles.WriteBytes(dir, "plain.uff", TestFiles.Uff58File(false, new TestFiles.Uff58Set { DataType = 18, XLabel = "Frequency", XUnit = "Hz" }));
            string atfx = Path.Combine(dir, "signal.atfx");
            // The frequency UFF signal is exported to ATFX without its frame count and size having
            // been read on open, and must still write its values.
            Assert.True(Manager.OpenRecording(uff, out IRecording rec));
            Assert.True(((CommonSignal)rec.Signals[0]).Export(RecordingType.ATFX, atfx, s => { }, new ExportStatus()));
            Assert.True(Manager.CloseRecording(uff));

            Assert.True(Manager.OpenRecording(atfx, out IRecording back));
            // The UFF signal is named sig1 and its three Y values 1, 2, 3 survive the trip into
            // ATFX.
            Assert.Equal("sig1", Assert.Single(back.Signals).Name);
            TestFiles.Near(new double[] { 1, 2, 3 }, back.Signals[0].GetFrame<double>(0)[1]);
            Assert.True(Manager.CloseRecording(atfx));
        }

        [Fact]
        public void ExportRecording_WholeAtfxToTxtAndCsv_ThroughEachOverload()
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir);
            double[] x = { 0.5, 0.75, 1, 1.25 };

            // The path-based overload with no callback answers a result code; the text file for
            // volt is named a_volt.txt.
            Assert.Equal(ExportRecordingResult.Successfully, CommonRecording.ExportRecording(path, Path.Combine(dir, "a.txt"), null));
            AssertTextExport(Path.Combine(dir, "a_volt.txt"), ".txt", "V", x, new double[] { -1.5, -2.5, 3.5, 4.5 });

            var status = new ExportStatus();
            // The overload with a callback reports through the status object; ExportInformation is
            // shown as the failure message.
            CommonRecording.ExportRecording(path, Path.Combine(dir, "b.csv"), s => { }, status);
            Assert.True(status.IsExportSuccessed, status.ExportInformation);
            AssertTextExport(Path.Combine(dir, "b_volt.csv"), ".csv", "V", x, new double[] { -1.5, -2.5, 3.5, 4.5 });
            // both type flags set export both types
            CommonRecording.ExportRecording(path, Path.Combine(dir, "f.csv"), s => { }, new ExportStatus { IsExportTimeSingal = true, IsExportFrequencySingal = true });
            // With both type flags set the time signals are still exported.
            AssertTextExport(Path.Combine(dir, "f_volt.csv"), ".csv", "V", x, new double[] { -1.5, -2.5, 3.5, 4.5 });

            // all signals into one file
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            // Save2OneTxtFileType 1 writes all signals into one file, each section starting with a
            // Signal Name: line.
            status = new ExportStatus { Save2OneTxtFileType = 1 };
            CommonRecording.ExportRecording(rec, Path.Combine(dir, "c.csv"), s => { }, status);
            Assert.True(status.IsExportSuccessed, status.ExportInformation);
            Assert.True(Manager.CloseRecording(path));
            string[] lines = File.ReadAllLines(Path.Combine(dir, "c.csv"));
            Assert.Contains("Signal Name:,accel", lines);
            Assert.Contains("Signal Name:,volt", lines);
            // Column 1 of all data rows, in file order: accel's four values then volt's.
            TestFiles.Near(new double[] { 1, 2, 3, 4, -1.5, -2.5, 3.5, 4.5 }, DataRows(lines, ',').Select(r => r[1]).ToArray(), 1e-6);

            // the recording side by side, frame after frame: a user abort after the first frame
            // answers false
            path = TwoTimeSignals(TestFiles.NewFolder(), 2);
            Assert.True(Manager.OpenRecording(path, out rec));
            // The status callback clears EnableExportation on the source, so Write stops after its
            // first frame.
            var aborted = new ASCIIRecording(Path.Combine(dir, "e.csv"), true) { exportStatus = new ExportStatus { Save2OneTxtFileType = 1 }, delExportStatus = s => rec.EnableExportation = false };
            Assert.False(aborted.Write(rec));
            aborted.Close();
            // The flag cleared by the abort callback stays cleared on the recording and is set
            // back before it is written again.
            rec.EnableExportation = true;
            // both type flags set keep both types
            var both = new ASCIIRecording(Path.Combine(dir, "d.csv"), true) { exportStatus = new ExportStatus { Save2OneTxtFileType = 1, IsExportTimeSingal = true, IsExportFrequencySingal = true }, delExportStatus = s => { } };
            Assert.True(both.Write(rec));
            both.Close();
            // Counts the non-empty lines after the first line starting with X(, the column header,
            // that is the data rows.
            Func<string, int> rowCount = f => File.ReadAllLines(Path.Combine(dir, f)).SkipWhile(l => !l.StartsWith("X(")).Skip(1).Count(l => l.Length > 0);
            // Four rows: two frames of two samples, with both signals side by side in each row.
            Assert.Equal(4, rowCount("d.csv"));
            Assert.True(Manager.CloseRecording(path));

            // a sound level meter frame of 26 values writes its 19 labeled rows
            string slm = TestFiles.Atfx(dir, "slm", 0, 1, "s", true, new[] { new TestFiles.AtfxSignal { Name = "slm", Quantity = "Voltage", Unit = "V", UnitExponents = new[] { 2, 1, -3 }, Values = Enumerable.Range(0, 26).Select(i => (float)i).ToArray() } });
            Assert.True(Manager.OpenRecording(slm, out rec));
            // Marking the signal as a sound level meter signal changes how its 26 values are
            // written.
            rec.Signals[0].Properties.isSLMSignal = true;
            var slmCsv = new ASCIIRecording(Path.Combine(dir, "slm.csv"), true) { exportStatus = new ExportStatus { Save2OneTxtFileType = 1 }, delExportStatus = s => { } };
            Assert.True(slmCsv.Write(rec));
            slmCsv.Close();
            Assert.Equal(19, rowCount("slm.csv"));
            Assert.True(Manager.CloseRecording(slm));
        }

        [Fact]
        public void Exports_ThatCantBeDone_ReturnTheirFailure()
        {
            string dir = TestFiles.NewFolder();
            string path = TwoTimeSignals(dir);
            Assert.True(Manager.OpenRecording(path, out IRecording rec));
            // ExportSignals cannot write ATFX and answers UnsupportedFormat.
            Assert.Equal(ExportSignalResult.UnsupportedFormat, Manager.ExportSignals(new List<ISignal>(rec.Signals), Path.Combine(dir, "copy.atfx")));
            // a UFF write cancelled at its first frame answers false
            var cancelled = new ExportStatus();
            cancelled.Initialize(false, false, 1);
            cancelled.IsCancelRequired = true;
            // Initialize prepares the status for one item before the cancel request is set, so the
            // UFF write stops at its first frame and answers false.
            Assert.False(((CommonSignal)rec.Signals[1]).Export(RecordingType.UFF_ASCII, Path.Combine(dir, "x.uff"), s => { }, cancelled));
            // The file the cancelled write left behind is removed so the final folder check holds.
            File.Delete(Path.Combine(dir, "x.uff"));
            Assert.True(Manager.CloseRecording(path));
            // ExportRecording cannot write ATFX either and answers UnsupportFormat.
            Assert.Equal(ExportRecordingResult.UnsupportFormat, CommonRecording.ExportRecording(path, Path.Combine(dir, "copy2.atfx"), null));

            // With the data file gone, both ExportRecording overloads throw FileNotFoundException
            // instead of returning a result.
            File.Delete(Path.Combine(dir, "hand.bin"));
            Assert.Throws<FileNotFoundException>(() => CommonRecording.ExportRecording(path, Path.Combine(dir, "missing.txt"), null));
            Assert.Throws<FileNotFoundException>(() => CommonRecording.ExportRecording(path, Path.Combine(dir, "missing.csv"), s => { }, new ExportStatus()));

            // Only hand.atfx is left: none of the refused or failed exports created a file.
            Assert.Equal(new[] { "hand.atfx" }, Directory.GetFiles(dir).Select(Path.GetFileName).ToArray());
        }

        /// <summary>
        /// Checks a text or CSV export: the separator follows the extension, the Y Axis Unit line
        /// must match exactly, and columns 0 and 1 of the data rows are compared with the expected
        /// X and Y within 1e-6.
        /// </summary>
        private static void AssertTextExport(string file, string ext, string yUnit, double[] x, double[] y)
        {
            char sep = ext == ".csv" ? ',' : '\t';
            string[] lines = File.ReadAllLines(file);
            Assert.Contains("Y Axis Unit:" + sep + yUnit, lines);
            double[][] rows = DataRows(lines, sep);
            TestFiles.Near(x, rows.Select(r => r[0]).ToArray(), 1e-6);
            TestFiles.Near(y, rows.Select(r => r[1]).ToArray(), 1e-6);
        }

        private static double[][] DataRows(string[] lines, char sep)
        {
            // A line counts as data when it starts with a sign, a point or a digit, as header
            // lines start with letters; values are parsed with the invariant culture so a point is
            // the decimal mark on any machine.
            return lines.Where(l => l.Length > 0 && "+-.0123456789".IndexOf(l[0]) >= 0)
                .Select(l => l.Split(sep).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }
    }
}
