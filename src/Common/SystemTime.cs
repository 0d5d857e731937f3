using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// A device time stamp (16 bytes, eight little-endian UInt16): date and time down to the
    /// microsecond, without a day of week. The .ts files store UTC in it, ODS headers local time.
    /// </summary>
    [Serializable]
    public struct SystemTime
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
        public ushort wMicroseconds;

        public static readonly int Size = Marshal.SizeOf(typeof(SystemTime));

        internal SystemTime(DateTime time)
        {
            wYear = (ushort)time.Year;
            wMonth = (ushort)time.Month;
            wDay = (ushort)time.Day;
            wHour = (ushort)time.Hour;
            wMinute = (ushort)time.Minute;
            wSecond = (ushort)time.Second;
            wMilliseconds = (ushort)time.Millisecond;
            wMicroseconds = (ushort)time.Microsecond;
        }

        /// <summary>
        /// The time as stored. Fields that do not form a valid time (e.g. all zero) give a
        /// DateTimeNano that holds no time, whose IsValidNano is false.
        /// </summary>
        public DateTimeNano _SystemTime
        {
            get
            {
                try
                {
                    return new DateTimeNano(new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds, wMicroseconds), 0);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return new DateTimeNano();
                }
            }
        }

        /// <summary>
        /// The stored time taken as local time and converted to UTC. Throws if it holds no time.
        /// </summary>
        public DateTime _UTCTime
        {
            get { return ((DateTime)_SystemTime).ToUniversalTime(); }
        }

        public void Read(BinaryReader reader)
        {
            wYear = reader.ReadUInt16();
            wMonth = reader.ReadUInt16();
            wDay = reader.ReadUInt16();
            wHour = reader.ReadUInt16();
            wMinute = reader.ReadUInt16();
            wSecond = reader.ReadUInt16();
            wMilliseconds = reader.ReadUInt16();
            wMicroseconds = reader.ReadUInt16();
        }
    }
}
