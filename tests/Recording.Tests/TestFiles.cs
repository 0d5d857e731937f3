using System;
using System.IO;
using System.Text;

// The library keeps process-wide state (the recording cache, the selected units, the resource
// handler), as the one program that hosts it does: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Recording.Tests
{
    /// <summary>
    /// Builds small input files by hand, as the readers expect them (see the formats of each reader).
    /// </summary>
    internal static partial class TestFiles
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rec_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// One UFF 58 dataset, ASCII, real single, even spacing; every line ends in CRLF.
        /// dataType 17 = time, 18 = frequency.
        /// </summary>
        public static string Uff58(string name, int dataType, double xmin, double dx, double[] y, string xLabel = "Time", string xUnit = "s", string yLabel = "Acceleration", string yUnit = "g")
        {
            var sb = new StringBuilder();
            Line(sb, "    -1");
            Line(sb, "    58");
            Line(sb, name);
            Line(sb, "UFF ASCII Format");
            Line(sb, "05-Mar-24 13:07:09");
            Line(sb, "test note");
            Line(sb, "tester");
            Line(sb, "    1         0    0         0 NONE               1   0 NONE               1   0");
            Line(sb, string.Format("{0,10}{1,10}{2,10}{3,13}{4,13}{5,13}", 2, y.Length, 1, E(xmin), E(dx), E(0)));
            Line(sb, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", dataType, 0, 0, 0, xLabel, xUnit));
            Line(sb, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", 1, 0, 0, 0, yLabel, yUnit));
            Line(sb, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", 0, 0, 0, 0, "NONE", "NONE"));
            Line(sb, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", 0, 0, 0, 0, "NONE", "NONE"));
            var row = new StringBuilder();
            for (int i = 0; i < y.Length; i++)
            {
                row.Append(E(y[i]).PadLeft(13));
                if (i % 6 == 5 || i == y.Length - 1)
                {
                    Line(sb, row.ToString());
                    row.Clear();
                }
            }
            Line(sb, "    -1");
            return sb.ToString();
        }

        public static string Write(string dir, string fileName, string text)
        {
            string path = Path.Combine(dir, fileName);
            File.WriteAllText(path, text, Encoding.ASCII);
            return path;
        }

        public static void Near(double[] expected, double[] actual, double tolerance = 1e-9)
        {
            Xunit.Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Xunit.Assert.True(Math.Abs(expected[i] - actual[i]) <= tolerance, "at " + i + ": expected " + expected[i] + ", got " + actual[i]);
        }

        private static void Line(StringBuilder sb, string text)
        {
            sb.Append(text).Append("\r\n");
        }

        private static string E(double v)
        {
            return v.ToString("0.00000E+00", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
