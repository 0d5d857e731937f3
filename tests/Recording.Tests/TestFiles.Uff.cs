using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Recording.Tests
{
    /// <summary>
    /// UFF dataset 58 files, ASCII or binary, as the UFF reader expects them: CRLF lines, the
    /// text records written 80 columns wide as the library writes them, several datasets one
    /// after the other.
    /// </summary>
    internal static partial class TestFiles
    {
        /// <summary>One dataset 58: header values and y (real/imaginary pairs when complex).</summary>
        public sealed class Uff58Set
        {
            public string Name = "sig1";
            public int DataType = 17;       // 17 time, 18 frequency
            public int Ordinate = 2;        // 2 real single, 4 real double, 5 complex single, 6 complex double
            public double XMin;
            public double Dx = 0.5;
            public double[] Y = { 1, 2, 3 };
            public bool Uneven;             // each point carries its own x (start + i * step)
            public string XLabel = "Time", XUnit = "s", YLabel = "Acceleration", YUnit = "g";
            public string Date = "05-Mar-24 13:07:09", Note = "test note", User = "tester";

            public bool IsComplex { get { return Ordinate == 5 || Ordinate == 6; } }
            public bool IsDouble { get { return Ordinate == 4 || Ordinate == 6; } }
            public int Points { get { return IsComplex ? Y.Length / 2 : Y.Length; } }
        }

        /// <summary>
        /// The datasets as one ASCII file (binary = false) or one binary file. binary files put
        /// the library's own 0x08 byte before each closing "    -1" line.
        /// </summary>
        public static byte[] Uff58File(bool binary, params Uff58Set[] sets)
        {
            var bytes = new List<byte>();
            foreach (Uff58Set s in sets)
            {
                var head = new StringBuilder();
                Line(head, "    -1");
                int bytesPerValue = s.IsDouble ? 8 : 4;
                int byteCount = s.Y.Length * bytesPerValue + (s.Uneven ? 4 * s.Points : 0);
                Line(head, binary
                    ? "    58b     1     2          11" + byteCount.ToString().PadLeft(12) + "     0     0           0           0"
                    : "    58");
                foreach (string text in new[] { s.Name, binary ? "UFF Binary Format" : "UFF ASCII Format", s.Date, s.Note, s.User })
                    Line(head, (" " + text).PadRight(80));
                Line(head, "    1         0    0         0 NONE               1   0 NONE               1   0");
                Line(head, string.Format("{0,10}{1,10}{2,10}{3,13}{4,13}{5,13}", s.Ordinate, s.Points, s.Uneven ? 0 : 1, E(s.XMin), E(s.Dx), E(0)));
                Line(head, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", s.DataType, 0, 0, 0, s.XLabel, s.XUnit));
                Line(head, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", 1, 0, 0, 0, s.YLabel, s.YUnit));
                Line(head, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", 0, 0, 0, 0, "NONE", "NONE"));
                Line(head, string.Format("{0,10}{1,5}{2,5}{3,5} {4,-20} {5,-20}", 0, 0, 0, 0, "NONE", "NONE"));
                bytes.AddRange(Encoding.ASCII.GetBytes(head.ToString()));

                int valuesPerPoint = s.IsComplex ? 2 : 1;
                double[] x = XOf(s);
                if (binary)
                {
                    for (int i = 0; i < s.Y.Length; i++)
                    {
                        if (s.Uneven && i % valuesPerPoint == 0)
                            bytes.AddRange(BitConverter.GetBytes((float)x[i / valuesPerPoint]));
                        bytes.AddRange(s.IsDouble ? BitConverter.GetBytes(s.Y[i]) : BitConverter.GetBytes((float)s.Y[i]));
                    }
                    bytes.Add(0x08);
                    bytes.AddRange(Encoding.ASCII.GetBytes("    -1\r\n"));
                    continue;
                }

                // E13.5 six a row, E20.12 four a row; complex points take two fields; uneven
                // points put an E13.5 x first (3, 2, 2 and 1 points a row).
                int width = s.IsDouble ? 20 : 13;
                int valuesPerRow = s.Uneven ? (s.IsDouble ? 2 : s.IsComplex ? 4 : 3) : s.IsDouble ? 4 : 6;
                var data = new StringBuilder();
                var row = new StringBuilder();
                for (int i = 0; i < s.Y.Length; i++)
                {
                    if (s.Uneven && i % valuesPerPoint == 0)
                        row.Append(E(x[i / valuesPerPoint]).PadLeft(13));
                    row.Append((s.IsDouble ? s.Y[i].ToString("0.000000000000E+00", CultureInfo.InvariantCulture) : E(s.Y[i])).PadLeft(width));
                    if (i % valuesPerRow == valuesPerRow - 1 || i == s.Y.Length - 1)
                    {
                        Line(data, row.ToString());
                        row.Clear();
                    }
                }
                Line(data, "    -1");
                bytes.AddRange(Encoding.ASCII.GetBytes(data.ToString()));
            }
            return bytes.ToArray();
        }

        public static string WriteBytes(string dir, string fileName, byte[] content)
        {
            string path = Path.Combine(dir, fileName);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>The x values a dataset's start and step give.</summary>
        public static double[] XOf(Uff58Set s)
        {
            return Enumerable.Range(0, s.Points).Select(i => s.XMin + s.Dx * i).ToArray();
        }

        private static void Line(StringBuilder sb, string text)
        {
            sb.Append(text).Append("\r\n");
        }

        private static string E(double v)
        {
            return v.ToString("0.00000E+00", CultureInfo.InvariantCulture);
        }
    }
}
