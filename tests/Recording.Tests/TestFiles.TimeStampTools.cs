using System;
using System.IO;
using System.Linq;

namespace Recording.Tests
{
    internal static partial class TestFiles
    {
        /// <summary>Start (local time) of the UFF recording made by StampedUff.</summary>
        public static readonly DateTime StampedStart = new DateTime(2024, 3, 5, 13, 7, 9);

        /// <summary>
        /// A UFF time recording of 160 points at 32 Hz (y = point index, start StampedStart) with a
        /// layout-13508 .ts of the same name beside it, 32 points per second, so one count step is
        /// 32 samples. Record 0 (count 1000) is the reference at the start; stamps follow at counts
        /// 1001-1004 = points 32, 64, 96, 128, at start + 1, 2, 4 and 5 s (the third interval lasts
        /// 2 s instead of 1). Returns the UFF path; tsPath is the .ts beside it.
        /// </summary>
        public static string StampedUff(string dir, string signalName, out string tsPath)
        {
            DateTime u = StampedStart.ToUniversalTime();
            tsPath = Ts(dir, TsLayout.Gps13508, 32f,
                new TsRecord(u, 1000),
                new TsRecord(u.AddSeconds(1), 1001, 1, 1213456789, 312345678, 45000),
                new TsRecord(u.AddSeconds(2), 1002, 1, 1213456790, 312345679, 45001),
                new TsRecord(u.AddSeconds(4), 1003, 1, 1213456791, 312345680, 45002),
                new TsRecord(u.AddSeconds(5), 1004, 1, 1213456792, 312345681, 45003));
            double[] y = Enumerable.Range(0, 160).Select(i => (double)i).ToArray();
            return WriteBytes(dir, Path.GetFileNameWithoutExtension(tsPath) + ".uff", Uff58File(false, new Uff58Set { Name = signalName, Dx = 1.0 / 32, Y = y }));
        }

        /// <summary>Seconds after StampedStart of point i of StampedUff, interpolated between the stamps.</summary>
        public static double StampedSeconds(int i)
        {
            if (i <= 64) return i / 32.0;
            if (i <= 96) return 2 + (i - 64) / 16.0;
            return 4 + (i - 96) / 32.0;
        }
    }
}
