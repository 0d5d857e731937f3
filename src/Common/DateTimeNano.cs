using System;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// A time to the nanosecond: a DateTime of whole seconds plus the nanoseconds within that
    /// second (ms_us_ns, 0 to 999 999 999). Arithmetic carries the nanoseconds across second
    /// boundaries. The default value holds no time: _DateTime is DateTime.MinValue, IsNanoTime and
    /// IsValidNano are false, and converting it to DateTime throws InvalidOperationException.
    /// </summary>
    [Serializable]
    public struct DateTimeNano
    {
        private const long NanosecondsPerSecond = 1000000000L;
        private const long NanosecondsPerTick = 100L;

        public static readonly DateTimeNano MinValue = new DateTimeNano(DateTime.MinValue, 0);

        /// <summary>
        /// Whole seconds; null when no time is held.
        /// </summary>
        private DateTime? seconds;
        private uint nanoseconds;

        /// <summary>
        /// The part of dateTime below a second is added to nanoseconds; a total of a second or more
        /// carries into the seconds.
        /// </summary>
        public DateTimeNano(DateTime dateTime, uint nanoseconds)
        {
            long subSecondTicks = dateTime.Ticks % TimeSpan.TicksPerSecond;
            long nanos = subSecondTicks * NanosecondsPerTick + nanoseconds;
            this.seconds = dateTime.AddTicks(nanos / NanosecondsPerSecond * TimeSpan.TicksPerSecond - subSecondTicks);
            this.nanoseconds = (uint)(nanos % NanosecondsPerSecond);
        }

        /// <summary>
        /// The time to 100 ns; DateTime.MinValue when no time is held.
        /// </summary>
        public DateTime _DateTime
        {
            get { return seconds.GetValueOrDefault().AddTicks(nanoseconds / NanosecondsPerTick); }
        }

        public int Year { get { return _DateTime.Year; } }
        public int Month { get { return _DateTime.Month; } }
        public int Day { get { return _DateTime.Day; } }
        public int Hour { get { return _DateTime.Hour; } }
        public int Minute { get { return _DateTime.Minute; } }
        public int Second { get { return _DateTime.Second; } }

        /// <summary>
        /// Nanoseconds within the second (milliseconds, microseconds and nanoseconds together).
        /// </summary>
        public uint ms_us_ns
        {
            get { return nanoseconds; }
        }

        /// <summary>
        /// True when a time is held, e.g. one read from a time stamp.
        /// </summary>
        public bool IsNanoTime
        {
            get { return seconds.HasValue; }
        }

        /// <summary>
        /// True when a valid time is held. The nanosecond part is always below a second, so this
        /// is false only for a time that was never set or could not be formed (see
        /// SystemTime._SystemTime).
        /// </summary>
        public bool IsValidNano
        {
            get { return seconds.HasValue; }
        }

        /// <summary>
        /// Adds value nanoseconds, which may be negative. Throws if no time is held.
        /// </summary>
        public DateTimeNano AddNanoSeconds(long value)
        {
            long wholeSeconds = value / NanosecondsPerSecond;
            long nanos = nanoseconds + value % NanosecondsPerSecond;
            if (nanos < 0)
            {
                nanos += NanosecondsPerSecond;
                wholeSeconds--;
            }
            else if (nanos >= NanosecondsPerSecond)
            {
                nanos -= NanosecondsPerSecond;
                wholeSeconds++;
            }
            DateTimeNano result = new DateTimeNano();
            result.seconds = seconds.Value.AddTicks(wholeSeconds * TimeSpan.TicksPerSecond);
            result.nanoseconds = (uint)nanos;
            return result;
        }

        /// <summary>
        /// Adds value seconds, rounded to the nanosecond.
        /// </summary>
        public DateTimeNano AddSeconds(double value)
        {
            return AddNanoSeconds((long)Math.Round(value * NanosecondsPerSecond));
        }

        /// <summary>
        /// Adds value seconds without the rounding error of a double, rounded to the nanosecond.
        /// </summary>
        public DateTimeNano AddSecondsEx(decimal value)
        {
            return AddNanoSeconds((long)decimal.Round(value * NanosecondsPerSecond));
        }

        public DateTimeNano AddMinutes(double value)
        {
            return AddNanoSeconds((long)Math.Round(value * 60 * NanosecondsPerSecond));
        }

        /// <summary>
        /// Takes the time as UTC and gives it in local time, keeping the nanoseconds. A value that
        /// holds no time is returned as it is.
        /// </summary>
        public DateTimeNano LocalTime()
        {
            if (!seconds.HasValue)
            {
                return this;
            }
            return new DateTimeNano(DateTime.SpecifyKind(seconds.Value, DateTimeKind.Utc).ToLocalTime(), nanoseconds);
        }

        /// <summary>
        /// Seconds from start to end, end minus start; a value that holds no time counts as
        /// DateTime.MinValue.
        /// </summary>
        public static double SubTimeNano(DateTimeNano start, DateTimeNano end)
        {
            long wholeSeconds = (end.seconds.GetValueOrDefault().Ticks - start.seconds.GetValueOrDefault().Ticks) / TimeSpan.TicksPerSecond;
            long nanos = (long)end.nanoseconds - start.nanoseconds;
            return wholeSeconds + (double)nanos / NanosecondsPerSecond;
        }

        private static int Compare(DateTimeNano a, DateTimeNano b)
        {
            int result = a.seconds.GetValueOrDefault().CompareTo(b.seconds.GetValueOrDefault());
            return result != 0 ? result : a.nanoseconds.CompareTo(b.nanoseconds);
        }

        public static bool operator <(DateTimeNano a, DateTimeNano b)
        {
            return Compare(a, b) < 0;
        }

        public static bool operator >(DateTimeNano a, DateTimeNano b)
        {
            return Compare(a, b) > 0;
        }

        public static bool operator <=(DateTimeNano a, DateTimeNano b)
        {
            return Compare(a, b) <= 0;
        }

        public static bool operator >=(DateTimeNano a, DateTimeNano b)
        {
            return Compare(a, b) >= 0;
        }

        public static implicit operator DateTimeNano(DateTime value)
        {
            return new DateTimeNano(value, 0);
        }

        /// <summary>
        /// The time to 100 ns. Throws InvalidOperationException if no time is held.
        /// </summary>
        public static implicit operator DateTime(DateTimeNano value)
        {
            return value.seconds.Value.AddTicks(value.nanoseconds / NanosecondsPerTick);
        }

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss followed by the nine digits of the nanoseconds.
        /// </summary>
        public override string ToString()
        {
            return seconds.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                + "." + nanoseconds.ToString("D9", CultureInfo.InvariantCulture);
        }
    }
}
