using System;

namespace Common
{
    /// <summary>
    /// The host's time display preference. Both flags are off until the host sets them.
    /// </summary>
    public class TimeFormatSetting
    {
        public static TimeFormatSetting Current { get; } = new TimeFormatSetting();

        /// <summary>
        /// Times are shown as HH:MM:SS instead of a number in the time unit.
        /// </summary>
        public bool DisplayInHHMMSS { get; set; }

        /// <summary>
        /// With DisplayInHHMMSS, times are shown as clock times (day values) rather than offsets.
        /// </summary>
        public bool IsAbsolute { get; set; }
    }
}
