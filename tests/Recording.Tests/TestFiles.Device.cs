using System;
using System.IO;
using System.Text;

namespace Recording.Tests
{
    /// <summary>
    /// Hand-made device recordings (NAS .ods/.dat, DRD .datx/.ods), written byte by byte in the
    /// layouts of DRDConverter.Enum_Struct.cs: an ODS info block with two signal channels (Front
    /// in g, Rear in V) and a time quantity, one submatrix and independent local column per channel,
    /// then frames of float32 values, each after its X and Y local column headers.
    /// </summary>
    internal static partial class TestFiles
    {
        public static readonly string[] DeviceNames = { "Front", "Rear" };
        public static readonly string[] DeviceUnits = { "g", "V" };
        public const int DeviceFrameSize = 4;
        public const double DeviceStep = 0.5;

        /// <summary>The value of sample k of frame f of channel ch.</summary>
        public static float DeviceValue(int ch, int f, int k)
        {
            return (ch + 1) * 100 + f * DeviceFrameSize + k + 0.25f;
        }

        /// <summary>The values of frame f of channel ch.</summary>
        public static double[] DeviceValues(int ch, int f)
        {
            var v = new double[DeviceFrameSize];
            for (int k = 0; k < v.Length; k++) v[k] = DeviceValue(ch, f, k);
            return v;
        }

        /// <summary>
        /// The ODS info block: header, channel table, physical dimensions (time, acceleration,
        /// voltage), units s/g/V, quantities, measurement quantities Front, Rear, Time, the two
        /// submatrices of frames frames and their independent time columns. Its size is
        /// 336 + 32 + 2 * 496 + 3 * 32 + 3 * 152 + 3 * 136 + 3 * 256 + 2 * (164 + 104), and 496 more
        /// for each of extraChannels zero-filled channels after the two and 32 for each of
        /// extraDimensions zero-filled physical dimensions after the three.
        /// </summary>
        public static byte[] OdsInfo(int version, Guid guid, int frames, int firstLabel = 1, int extraDimensions = 0, int extraChannels = 0)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // tagOdsFileHeader
            w.Write(version); w.Write(0); w.Write(0); w.Write(7);
            Chars(w, "device test", 128); Chars(w, "tester", 128);
            Time(w);
            w.Write(3 + extraDimensions); w.Write(3); w.Write(3); w.Write(3); w.Write(2);
            w.Write(guid.ToByteArray());
            w.Write(0); w.Write(0); w.Write(0);
            // CHANNELTABLEHEADER
            w.Write(2 + extraChannels); w.Write(1024); w.Write(DeviceFrameSize); w.Write(12); w.Write(512); w.Write(0); w.Write(1); w.Write(0);
            // CHANNELTABLEELEMSPIDER: 496 bytes (version 10 on)
            for (int ch = 0; ch < 2; ch++)
            {
                w.Write(ch); w.Write(10); w.Write(1); w.Write(0f); w.Write(1f); w.Write(0f);
                Unit(w, DeviceUnits[ch], ch + 1);
                Quantity(w, ch == 0 ? "Acceleration" : "Voltage");
                Dimension(w, ch == 0 ? new float[] { 1, 0, -2, 0 } : new float[] { 2, 1, -3, -1 });
                w.Write(100f); w.Write(0f);
                w.Write(1); w.Write(0f); w.Write(0f); w.Write(0);
                Chars(w, "Device" + (firstLabel + ch), 128);
            }
            w.Write(new byte[496 * extraChannels]);
            Dimension(w, new float[] { 0, 0, 1, 0 });
            Dimension(w, new float[] { 1, 0, -2, 0 });
            Dimension(w, new float[] { 2, 1, -3, -1 });
            w.Write(new byte[32 * extraDimensions]);
            Unit(w, "s", 0); Unit(w, "g", 1); Unit(w, "V", 2);
            Quantity(w, "Time"); Quantity(w, "Acceleration"); Quantity(w, "Voltage");
            // AoMesurementQuantity: Front (unit g), Rear (unit V), Time (unit s)
            MeaQuantity(w, DeviceNames[0], 1, 1); MeaQuantity(w, DeviceNames[1], 2, 2); MeaQuantity(w, "Time", 0, 0);
            for (int ch = 0; ch < 2; ch++)
            {
                // AoSubmatrix: number_of_columns = frames, number_of_rows = values per frame
                Chars(w, DeviceNames[ch], 128); Time(w);
                w.Write(frames); w.Write(DeviceFrameSize); w.Write(1); w.Write(0); w.Write(0);
            }
            for (int ch = 0; ch < 2; ch++) LocalColumn(w, true, ch);
            return ms.ToArray();
        }

        /// <summary>The two LOCALINFO entries (228 bytes each) of an .ods file.</summary>
        public static byte[] OdsLocalInfos(int frames)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            for (int ch = 0; ch < 2; ch++)
            {
                w.Write(ch); w.Write((ulong)(frames * DeviceFrameSize * 4)); w.Write(frames); w.Write(DeviceFrameSize);
                LocalColumn(w, true, ch);
                LocalColumn(w, false, ch);
            }
            return ms.ToArray();
        }

        /// <summary>Frames first .. first + count - 1, each channel's frame after its X and Y headers.</summary>
        public static byte[] DeviceFrames(int first, int count)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            for (int f = first; f < first + count; f++)
            {
                for (int ch = 0; ch < 2; ch++)
                {
                    LocalColumn(w, true, ch);
                    LocalColumn(w, false, ch);
                    for (int k = 0; k < DeviceFrameSize; k++) w.Write(DeviceValue(ch, f, k));
                }
            }
            return ms.ToArray();
        }

        /// <summary>
        /// A NAS recording in dir: name.ods (info block, local infos) and name.dat (info block,
        /// frames first .. first + frames - 1). The channels are labelled Device(first + 1) and
        /// Device(first + 2). Returns the path of the .ods.
        /// </summary>
        public static string NasRecording(string dir, string name, int version, int frames, int first = 0)
        {
            byte[] info = OdsInfo(version, Guid.NewGuid(), frames, first + 1);
            File.WriteAllBytes(Path.Combine(dir, name + ".dat"), Concat(info, DeviceFrames(first, frames)));
            string ods = Path.Combine(dir, name + ".ods");
            File.WriteAllBytes(ods, Concat(info, OdsLocalInfos(frames)));
            return ods;
        }

        /// <summary>
        /// A wrapped circular NAS recording (version 300) in dir: name.ods holds the info block
        /// only; name.dat holds the info block, the 40-byte circular parameter block
        /// (CircularFileParamHeader: sectors of 512 bytes, data from the first sector after them
        /// (8 for the plain info block), total size, write cursor, write loop 1, 2 channels,
        /// DeviceFrameSize values) and, from that sector, frames
        /// of both channels' values without headers. The oldest frame 0 lies at the cursor slot,
        /// the frames before it wrapped round to slot 0. Returns the path of the .ods.
        /// </summary>
        public static string CircularNasRecording(string dir, string name, int frames, int cursor, int extraDimensions = 0, int extraChannels = 0)
        {
            byte[] info = OdsInfo(300, Guid.NewGuid(), frames, extraDimensions: extraDimensions, extraChannels: extraChannels);
            int frameBytes = 2 * DeviceFrameSize * 4;
            int dataStart = (info.Length + 40 + 511) / 512 * 512;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(info);
            w.Write(512u); w.Write((uint)(dataStart / 512)); w.Write((ulong)(frames * frameBytes)); w.Write((ulong)(dataStart + cursor * frameBytes));
            w.Write(1u); w.Write(2u); w.Write((uint)DeviceFrameSize); w.Write(0);
            w.Write(new byte[dataStart - ms.Length]);
            for (int slot = 0; slot < frames; slot++)
            {
                int f = (slot - cursor + frames) % frames;
                for (int ch = 0; ch < 2; ch++)
                    for (int k = 0; k < DeviceFrameSize; k++) w.Write(DeviceValue(ch, f, k));
            }
            File.WriteAllBytes(Path.Combine(dir, name + ".dat"), ms.ToArray());
            string ods = Path.Combine(dir, name + ".ods");
            File.WriteAllBytes(ods, info);
            return ods;
        }

        /// <summary>
        /// One split part of a DRD recording in dir: name.datx (the 80-byte _tDATNHeader with guid
        /// and splitNum, the info block of this part, its frames) and name.ods. Returns the .datx.
        /// </summary>
        public static string DrdPart(string dir, string name, Guid guid, int splitNum, int firstFrame, int frames)
        {
            byte[] info = OdsInfo(110, guid, frames);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(guid.ToByteArray()); w.Write(guid.ToByteArray());
            foreach (ushort v in new ushort[] { 2024, 3, 2, 5, 13, 7, 9, 0 }) w.Write(v);
            w.Write(1); w.Write(splitNum); for (int i = 0; i < 6; i++) w.Write(0);
            w.Write(info);
            w.Write(DeviceFrames(firstFrame, frames));
            string datx = Path.Combine(dir, name + ".datx");
            File.WriteAllBytes(datx, ms.ToArray());
            File.WriteAllBytes(Path.Combine(dir, name + ".ods"), Concat(info, OdsLocalInfos(frames)));
            File.WriteAllBytes(Path.Combine(dir, name + ".ext"), Ext(ms.Length - 80));
            return datx;
        }

        /// <summary>
        /// An .ext file: per channel an EXTRACTHEAD (24 bytes), two x doubles, an EXTRACTHEADY and
        /// two y doubles, then the 1056-byte FILEEND (flag, data length, 128 block lengths, version).
        /// </summary>
        private static byte[] Ext(long dataLength)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            for (int ch = 0; ch < 2; ch++)
            {
                w.Write(1); w.Write(1u); w.Write((uint)ch); w.Write(16u); w.Write(0.0);
                w.Write(0.0); w.Write(1.0);
                w.Write(0.0);
                w.Write(-1.0 - ch); w.Write(1.0 + ch);
            }
            w.Write(0xFEDCBA98UL); w.Write((ulong)dataLength);
            for (int i = 0; i < 128; i++) w.Write(i < 2 ? 64UL : 0UL);
            w.Write(1u); w.Write(0u); w.Write(1u); w.Write(0u);
            return ms.ToArray();
        }

        public static byte[] Concat(byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }

        /// <summary>
        /// AoLocalColumn (104 bytes): the X column is independent, implicit linear over time
        /// (start 0, step DeviceStep); the Y column holds explicit float values of channel ch.
        /// </summary>
        private static void LocalColumn(BinaryWriter w, bool x, int ch)
        {
            w.Write(x ? 1 : 0); w.Write(0u); w.Write(0.0); w.Write(0.0);
            w.Write(x ? 2 : 0); w.Write(3); w.Write(x ? 2 : ch); w.Write(ch);
            w.Write(0.0); w.Write(x ? DeviceStep : 0.0);
            for (int i = 2; i < 8; i++) w.Write(0.0);
        }

        private static void MeaQuantity(BinaryWriter w, string label, int quantity, int unit)
        {
            Chars(w, label, 128);
            w.Write(1); w.Write(0); w.Write(0.0); w.Write(0.0); w.Write(0.0); w.Write(0.0);
            // AoParamSet (80 bytes): nvhType 36 (ASAM_NVHT_RAW), everything else 0
            w.Write(36);
            for (int i = 1; i < 20; i++) w.Write(0);
            w.Write(quantity); w.Write(unit);
        }

        private static void Unit(BinaryWriter w, string name, int dimension)
        {
            Chars(w, name, 128); w.Write(dimension); w.Write(0); w.Write(1.0); w.Write(0.0);
        }

        private static void Quantity(BinaryWriter w, string name)
        {
            Chars(w, name, 128); w.Write(3); w.Write(0);
        }

        /// <summary>AoPhysicalDimension: the exponents of length, mass, time, current, then 0s.</summary>
        private static void Dimension(BinaryWriter w, float[] exps)
        {
            for (int i = 0; i < 8; i++) w.Write(i < exps.Length ? exps[i] : 0f);
        }

        private static void Time(BinaryWriter w)
        {
            foreach (ushort v in new ushort[] { 2024, 3, 5, 13, 7, 9, 0, 0 }) w.Write(v);
        }

        private static void Chars(BinaryWriter w, string s, int size)
        {
            var b = new byte[size];
            Encoding.ASCII.GetBytes(s, 0, s.Length, b, 0);
            w.Write(b);
        }
    }
}
