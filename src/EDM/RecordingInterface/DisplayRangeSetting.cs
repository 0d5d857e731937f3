/*
 * Carries axis and profile display options as public mutable fields with no logic. The two
 * delegate fields let a caller supply conversions between DateTime and double X-axis values.
 */
using System;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;
using Common;

namespace EDM.RecordingInterface
{
    public class DisplayRangeSetting
    {
        public bool IsSineFit;

        public bool IsComposite;

        public bool IsDate;
        public bool IsYAxisAuto;

        public int ProfileEndIndex;

        public int ProfileStartIndex;

        public int ZeroPointIndex;

        public double XAxisMin;

        public double XAxisMax;

        public double CurrentX;

        public Func<DateTime,double> DateTimeToXLDateEx;

        public Func<double, DateTime> XLDateToDateTimeEx;

        public DisplayRangeSetting(){
        }
    }
}
