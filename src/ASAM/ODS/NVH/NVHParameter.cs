/*
 * Builds named NVH parameters from typed values. Each typed constructor turns the value into a
 * string and passes it, tagged with the matching _DataType, to SetValue, optionally with a unit.
 * Numbers and dates are formatted with the invariant culture, so the decimal separator is always a
 * point: 1.5f becomes "1.5" whatever the machine's locale is. Booleans become "True" or "False".
 */
using System;
using ASAM.ODS.BaseModel;
using System.Globalization;
namespace ASAM.ODS.NVH
{
    public class NVHParameter : AoParameter
    {
        /// <summary>
        /// Without arguments the parameter is named "NVHParameter" and has no value.
        /// </summary>
        public NVHParameter()
        {
            this.Name = "NVHParameter"; 
        }

        /// <summary>
        /// Sets only the name; no value or type is assigned.
        /// </summary>
        public NVHParameter(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// The constructor most typed overloads chain to; it always passes a null unit.
        /// </summary>
        public NVHParameter(string name, Common._DataType dataType, string val)
            : this(name)
        {
            SetValue(dataType, val, null);
        }

        /// <summary>
        /// The invariant culture writes dates in month/day/year order, independent of the local
        /// locale.
        /// </summary>
        public NVHParameter(string name, DateTime time)
            : this(name, Common._DataType.DT_DATE, time.ToString(System.Globalization.CultureInfo.InvariantCulture))
        {
        }

        public NVHParameter(string name, float val)
            : this(name, Common._DataType.DT_FLOAT, val.ToString(CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// The unit overloads call SetValue directly because the chained three-argument constructor
        /// cannot carry a unit.
        /// </summary>
        public NVHParameter(string name, float val, AoUnit unit)
            : this(name)
        {
            SetValue(Common._DataType.DT_FLOAT, val.ToString(CultureInfo.InvariantCulture), unit);
        }
        
        public NVHParameter(string name, double val)
            : this(name, Common._DataType.DT_DOUBLE, val.ToString(CultureInfo.InvariantCulture))
        {
        }

        public NVHParameter(string name, double val, AoUnit unit)
            : this(name)
        {
            SetValue(Common._DataType.DT_DOUBLE, val.ToString(CultureInfo.InvariantCulture), unit);
        }

        public NVHParameter(string name, short val)
            : this(name, Common._DataType.DT_SHORT, val.ToString(CultureInfo.InvariantCulture))
        {
        }

        public NVHParameter(string name, short val, AoUnit unit)
            : this(name)
        {
            SetValue(Common._DataType.DT_SHORT, val.ToString(CultureInfo.InvariantCulture), unit);
        }
        
        public NVHParameter(string name, long val)
            : this(name, Common._DataType.DT_LONG, val.ToString(CultureInfo.InvariantCulture))
        {
        }

        public NVHParameter(string name, long val, AoUnit unit)
            : this(name)
        {
            SetValue(Common._DataType.DT_LONG, val.ToString(CultureInfo.InvariantCulture), unit);
        }

        public NVHParameter(string name, string s)
            : this(name, Common._DataType.DT_STRING, s)
        {
        }

        /// <summary>
        /// bool.ToString is culture-independent, so no culture argument is needed here.
        /// </summary>
        public NVHParameter(string name, bool val)
            : this(name, Common._DataType.DT_BOOLEAN, val.ToString())
        {
        }
    }
}
