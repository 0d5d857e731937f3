using System;
using System.IO;
using System.Text;

namespace Recording.Tests
{
    /// <summary>
    /// The record layouts of a .ts file, by the UInt32 that starts the file (Legacy has none: the
    /// file starts with the float points).
    /// </summary>
    public enum TsLayout : uint
    {
        Legacy = 0,
        Gps13508 = 13508,
        Gps12345 = 12345,
        Ptp15888 = 15888,
    }

    /// <summary>
    /// One .ts record. Time is written as the 16-byte SystemTime (year, month, day, hour, minute,
    /// second, ms, µs). For the 15888 layout Count is ptp_seconds and Status ptp_nseconds.
    /// Lon/Lat are degrees ×1e7, Height mm (13508 and 12345 only).
    /// </summary>
    internal struct TsRecord
    {
        public DateTime Time;
        public uint Count;
        public uint Status;
        public int Lon;
        public int Lat;
        public int Height;

        public TsRecord(DateTime time, uint count, uint status = 1, int lon = 0, int lat = 0, int height = 0)
        {
            Time = time;
            Count = count;
            Status = status;
            Lon = lon;
            Lat = lat;
            Height = height;
        }
    }

    internal static partial class TestFiles
    {
        /// <summary>
        /// Writes a .ts file of the given layout (TimeStampReader.Read). Record 0 is only the
        /// reader's reference (start count and time).
        /// </summary>
        public static string Ts(string dir, TsLayout layout, float points, params TsRecord[] records)
        {
            string path = Path.Combine(dir, "stamps_" + layout + ".ts");
            using (var bw = new BinaryWriter(File.Create(path)))
            {
                if (layout != TsLayout.Legacy)
                    bw.Write((uint)layout);
                bw.Write(points);
                if (layout == TsLayout.Gps13508 || layout == TsLayout.Ptp15888)
                {
                    bw.Write(1u);            // gps flag
                    bw.Write(new byte[32]);  // reserved
                }
                foreach (TsRecord r in records)
                {
                    WriteSystemTime(bw, r.Time);
                    bw.Write(r.Count);
                    bw.Write(r.Status);
                    if (layout == TsLayout.Gps13508 || layout == TsLayout.Gps12345)
                    {
                        bw.Write(r.Lon);
                        bw.Write(r.Lat);
                        bw.Write(r.Height);
                        bw.Write(3u);                          // fixtype
                        bw.Write(9u);                          // numSV
                        bw.Write(new byte[5 * 4]);             // CAScount, CAS, DRAN, tfom, tmode
                        if (layout == TsLayout.Gps12345)
                            bw.Write(new byte[2 * 4]);         // two more UInt32
                    }
                    else if (layout == TsLayout.Legacy)
                    {
                        bw.Write(3u);                          // fixtype
                        bw.Write(9u);                          // numSV
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Writes a .tsdat file (256-byte header, then one UInt64 stamp in ns per point).
        /// </summary>
        public static string Tsdat(string dir, Guid guid, uint sn, DateTime startUtc, uint ns, double rate, ulong frameSize, ulong frameCount, params ulong[] stamps)
        {
            string path = Path.Combine(dir, "stamps.tsdat");
            using (var bw = new BinaryWriter(File.Create(path)))
            {
                bw.Write((short)0);
                bw.Write(guid.ToByteArray());
                bw.Write(sn);
                bw.Write(startUtc.Year);
                bw.Write(startUtc.Month);
                bw.Write(startUtc.Day);
                bw.Write(startUtc.Hour);
                bw.Write(startUtc.Minute);
                bw.Write(startUtc.Second);
                bw.Write(ns);
                bw.Write(rate);
                bw.Write(frameSize);
                bw.Write(frameCount);
                bw.Write(new byte[182]);
                foreach (ulong s in stamps)
                    bw.Write(s);
            }
            return path;
        }

        /// <summary>
        /// One line of a .gps file: time in ms, velocity, two unused fields, distance, longitude,
        /// latitude (as d°m′s"H), altitude, satellites; fields split on single spaces.
        /// </summary>
        public static string GpsLine(double timeMs, double velocity, double distance, string lon, string lat, double altitude, int satellites)
        {
            return string.Join(" ", N(timeMs), N(velocity), "a", "b", N(distance), lon, lat, N(altitude), satellites.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes a UTF-8 .gps file of the given lines. (Numbers are parsed with a dot, in any culture.)
        /// </summary>
        public static string Gps(string dir, params string[] lines)
        {
            string path = Path.Combine(dir, "track.gps");
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", new UTF8Encoding(false));
            return path;
        }

        private static void WriteSystemTime(BinaryWriter bw, DateTime t)
        {
            bw.Write((ushort)t.Year);
            bw.Write((ushort)t.Month);
            bw.Write((ushort)t.Day);
            bw.Write((ushort)t.Hour);
            bw.Write((ushort)t.Minute);
            bw.Write((ushort)t.Second);
            bw.Write((ushort)t.Millisecond);
            bw.Write((ushort)t.Microsecond);
        }

        private static string N(double v)
        {
            return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
