using System;
using Common;
using ASAM.ODS.NVH;
using EDM.RecordingInterface;
using EDM.Utils;


namespace EDM.Recording
{
    /// <summary>
    /// Converts time-axis values (seconds scaled by the selected time unit factor) to calendar
    /// dates and Excel-style serial dates, and picks display formats for time spans.
    /// </summary>
    public static class TimeAxisHelper
    {

        private static DateTime dt20060101 = CommonConstant.BaseTime;
        /// <summary>
        /// Day zero of Excel serial dates, so a serial of 1.0 falls on 1899-12-31.
        /// </summary>
        public static readonly DateTime XLStartDateTime = new DateTime(1899, 12, 30);

        #region Constants
        private const double MonthsPerYear = 12.0;   // Number of months in a year.
        private const double HoursPerDay = 24.0;   // Number of hours in a day.
        private const double MinutesPerHour = 60.0;   // Number of minutes in an hour.
        private const double SecondsPerMinute = 60.0;   // Number of seconds in a minute.
        private const double MinutesPerDay = 1440.0;   // Number of minutes in a day.
        private const double SecondsPerDay = 86400.0;   // Number of seconds in a day.
        private const double MillisecondsPerSecond = 1000.0;   // Number of milliseconds in a second.
        private const double MillisecondsPerDay = 86400000.0;   // Number of milliseconds in a day.
        private const double MicrosecondPerMilliseconds = 1000.0;   // Number of microseconds in a millisecond.
        private const double MicrosecondPerDay = 86400000000.0;   // Number of microseconds in a day.
        private const double NanosecondPerMicrosecond = 1000.0;   // Number of nanosecond in a microsecond.
        private const double NanosecondPerDay = 86400000000000.0;   // Number of nanosecond in a day.
        private const double XLDay1 = 2415018.5000;   // Convert an XLDate to a Julian day by adding this number.
        #endregion

        /// <summary>
        /// Factor of the time engineering unit currently selected, read from the VDC table when the
        /// software runs in VDC mode.
        /// </summary>
        public static double GetTimeFactor()
        {
            NVHUnit factory;
            if (RecordingManager.Manager.SoftwareMode.IsVDC())
            {
                factory = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownTime);
            }
            else
            {
                factory = SensitivityController.GetSelectedEU(CommonConstant.WellKnownTime);
            }

            return factory.Factor;
        }

        /// <summary>
        /// Example: a factor of 1.0 gives 10,000,000 ticks per axis unit, since a second holds that
        /// many ticks.
        /// </summary>
        public static double GetTimeFactorInTicks()
        {
            double eu = GetTimeFactor() * TimeSpan.TicksPerSecond;

            return eu;
        }

        /// <summary>
        /// Rewrites the array in place from axis values to Excel serial dates; NaN and negative
        /// entries keep their axis value.
        /// </summary>
        public static void SetToDateTime(double[] drawDataXValue)
        {
            if (drawDataXValue == null || drawDataXValue.Length <= 0) return;
            double tickFactor = GetTimeFactorInTicks();
            for (int i = 0; i < drawDataXValue.Length; ++i)
            {
                if(double.IsNaN(drawDataXValue[i]))
                    continue;

                if (drawDataXValue[i] < 0)
                {
                    continue;
                }
                // The cast to long truncates, so sub-tick fractions are dropped; an offset beyond
                // DateTime range makes AddTicks throw.
                double ticks = (drawDataXValue[i] * tickFactor);                
                DateTime xValue = dt20060101.AddTicks((long)ticks);
                drawDataXValue[i] = DateTimeToXLDateEx(xValue);
            }   
        }

        public static DateTime GetDateTimeFromXvalue(double xValue)
        {            
            // Zero and NaN both count as no value and return the current local time instead of the
            // base time.
            if (!double.IsNaN(xValue) && xValue != 0)
            {
                double tickFactor = GetTimeFactorInTicks();
                double ticks = xValue * tickFactor;
                DateTime xValueDt = dt20060101.AddTicks((long)ticks);
                return xValueDt;
            }
            return DateTime.Now;
        }


        /// <summary>
        /// Converts a Date structure to a double representing the XL Date.
        /// </summary>
        public static double DateTimeToXLDateEx(DateTime dt)
        {
            // Fractional days after 1899-12-30; an input of 1900-01-01 00:00 gives 2.0.
            return (dt - XLStartDateTime).TotalDays;
        }

        /// <summary>
        /// Converts an XLDate to the Date representation.
        /// </summary>
        public static DateTime XLDateToDateTimeEx(double xlDate)
        {
            int year, month, day, hour, minute, second;
            double millis, micros;
            XLDateToCalendarDate(xlDate, out year, out month, out day, out hour, out minute, out second, out millis, out micros);
            DateTime dtEx = new DateTime(year, month, day, hour, minute, second);
            // millis already holds the sub-millisecond part and the half millisecond added for
            // rounding, so only its whole milliseconds are added.
            dtEx = dtEx.AddMilliseconds((int)millis);
            return dtEx;
        }


        /// <summary>
        /// Converts an XLDate to the Date representation on the Julian calendar.
        /// </summary>
        public static void XLDateToCalendarDate(double xlDate,
            out int year, out int month, out int day, out int hour, out int minute, out int second,
            out double millis, out double micros)
        {
            double jDay = XLDateToJulianDay(xlDate);
            JulianDayToCalendarDate(jDay,
                out year, out month, out day, out hour, out minute, out second, out millis, out micros);
        }

        /// <summary>
        /// Converts a julian (XL) date to the Date representation on the Julian calendar.
        /// </summary>
        public static void JulianDayToCalendarDate(double jDay,
            out int year, out int month, out int day, out int hour, out int minute, out int second, 
            out double millisecond, out double microsecond)
        {
            // Adds half a millisecond expressed in days (0.0005 / 86400), so a value just below a
            // whole second does not truncate to the previous second.
            jDay += 5.787037037037037E-09D;
            // Julian days start at noon; adding 0.5 moves the boundary to midnight before the
            // integer day is split off.
            double z = Math.Floor(jDay + 0.5);
            double f = jDay + 0.5 - z;
            // Gregorian correction for century years not divisible by 400; 1867216.25 is the
            // Julian day of the 1582 switch.
            double alpha = Math.Floor((z - 1867216.25)/36524.25);
            double a = z + 1 + alpha - Math.Floor(alpha/4);
            double b = a + 1524;
            double c = Math.Floor((b - 122.1)/365.25);
            double d = Math.Floor(365.25*c);
            double e = Math.Floor((b - d)/30.6001);

            day = (int) Math.Floor(b - d - Math.Floor(30.6001*e) + f);
            // Months are counted from March here, so e of 14 or 15 maps to January or February of
            // the next year.
            month = (int) ((e < 14) ? (e - 1) : (e - 13));
            year = (int) ((month > 2) ? (c - 4716) : (c - 4715));

            // Fraction of the civil day measured from midnight, always in [0, 1).
            double dtTime = jDay - 0.5 - Math.Floor(jDay - 0.5);

            // Each step keeps only the fractional part and scales it to the next smaller unit;
            // 0.75 days gives hour 18, minute 0.
            dtTime = (dtTime - (long)dtTime) * HoursPerDay;
            hour = (int) dtTime;

            dtTime = (dtTime - (long)dtTime) * MinutesPerHour;
            minute = (int) dtTime;

            dtTime = (dtTime - (long)dtTime) * SecondsPerMinute;
            second = (int) dtTime;

            dtTime = (dtTime - (long)dtTime) * MillisecondsPerSecond;
            millisecond = dtTime;

            dtTime = (dtTime - (long)dtTime) * MicrosecondPerMilliseconds;
            microsecond = dtTime;
        }

        /// <summary>
        /// Converts an XLDate to the Julian day representation.
        /// </summary>
        public static double XLDateToJulianDay(double xlDate)
        {
            // Example: an Excel serial of 0 maps to Julian day 2415018.5, midnight of 1899-12-30.
            return xlDate + XLDay1;
        }

        /// <summary>
        /// Picks the display unit from the span max minus min, using the same thresholds as
        /// AutoFormatTimeValueString so labels and values agree.
        /// </summary>
        public static string AutoFormatTimeUnitString(double dMin, double dMax)
        {
            double dT = double.NaN;
            string strUnit = String.Empty;
            double dTmpMin = dMin;
            double dTmpMax = dMax;

            dT = dTmpMax - dTmpMin;
            
            // Spans under 61 are shown in milliseconds, under 1000 in seconds, under 3600 as
            // minutes and seconds, otherwise as hours, minutes and seconds.
            if (dT < 61)
            {
                strUnit = "m sec";
            }
            else if (dT < 1000)
            {
                strUnit = "Sec";
            }
            else if (dT < 3600)
            {
                strUnit = "MM:SS";
            }
            else
            {
                strUnit = "HH:MM:SS";
            }

            return strUnit;   
            
        }

        /// <summary>
        /// Returns null for NaN; otherwise formats the value in the unit that
        /// AutoFormatTimeUnitString chooses for the same span.
        /// </summary>
        public static string AutoFormatTimeValueString(double dMin, double dMax, double dVal)
        {
            double dT = double.NaN;
            double dTmpVal = double.NaN;

            if(double.IsNaN(dVal)) return null;

            double dTmpMin = dMin;
            double dTmpMax = dMax;

            dT = dTmpMax - dTmpMin;

            dTmpVal = dVal;

            if (dT < 61)
            {
                return String.Format("{0:f0}", dTmpVal * MillisecondsPerSecond);
            }
            else if (dT < 1000)
            {
                return String.Format("{0:f0}", dTmpVal);
            }
            else if (dT < 3600)
            {
                // Example: 125.7 gives "02:05"; fractions are truncated, not rounded.
                int iMin = (int)(dTmpVal / 60);
                int iSec = (int)(dTmpVal - iMin * 60);
                return String.Format("{0:d2}:{1:d2}", iMin, iSec);
            }
            else
            {
                // Hours are not zero-padded and may exceed 24; 3725 gives "1:02:05".
                int iHour = (int)(dTmpVal / 3600);
                int iMin = (int)((dTmpVal - iHour * 3600) / 60);
                int iSec = (int)(dTmpVal - iHour * 3600 - iMin * 60);
                return String.Format("{0}:{1:d2}:{2:d2}", iHour, iMin, iSec);
            }
        }
    }
}
