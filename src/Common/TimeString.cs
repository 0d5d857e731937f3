using System;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// An ASAM ODS date (DT_DATE, A_TIMESTRING): the digits yyyyMMddHHmmss, optionally followed by
    /// fraction digits of the second. ToString gives that text.
    /// </summary>
    public class TimeString
    {
        public DateTime Time { get; set; }

        /// <summary>
        /// Writes time as yyyyMMddHHmmss. Parts of a second are not written; a measurement keeps
        /// them apart (StartNanosecond).
        /// </summary>
        public static string BuildODSDateString(DateTime time)
        {
            return time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads yyyy[MM[dd[HH[mm[ss[fraction]]]]]]: parts left out are the start of the period,
        /// e.g. "20240315" is 15 March 2024 00:00:00, and "20240315120000123" is 12:00:00.123.
        /// Fraction digits count to 100 ns; any further digits are dropped.
        /// </summary>
        public static DateTime ParseODSDataString(string text)
        {
            string s = text.Trim();
            DateTime time = new DateTime(ReadPart(s, 0, 4, 1), ReadPart(s, 4, 2, 1), ReadPart(s, 6, 2, 1),
                ReadPart(s, 8, 2, 0), ReadPart(s, 10, 2, 0), ReadPart(s, 12, 2, 0));
            if (s.Length > 14)
            {
                string fraction = s.Substring(14);
                fraction = fraction.Length > 7 ? fraction.Substring(0, 7) : fraction.PadRight(7, '0');
                time = time.AddTicks(long.Parse(fraction, NumberStyles.None, CultureInfo.InvariantCulture));
            }
            return time;
        }

        public override string ToString()
        {
            return BuildODSDateString(Time);
        }

        /// <summary>
        /// The number of length digits at start, or missing when the text ends before start.
        /// </summary>
        private static int ReadPart(string s, int start, int length, int missing)
        {
            if (s.Length <= start)
            {
                return missing;
            }
            return int.Parse(s.Substring(start, length), NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}
