/*
 * Holds one fixed-width text field with its declared type and width, converts the text to typed
 * values on request, and formats or replaces the text to fit the width. Type and width come from a
 * FieldInformation at construction; after that only the text changes, through DataString or
 * ReplaceField.
 */
using Common;
using System;
using System.Globalization;

namespace EDM.Recording
{
    public class UFFRecordField
    {
        private readonly Type dataType;
        private readonly uint fieldWidth;
        private string dataString;

        protected UFFRecordField() { }

        public UFFRecordField(string _dataString, FieldInformation _fieldInfo)
        {
            // The text is trimmed here, so width padding comes back only through ToString or
            // ReplaceField.
            dataString = _dataString.Trim();
            dataType = _fieldInfo.FieldType;
            fieldWidth = _fieldInfo.FieldWidth;
        }

        public string DataString
        {
            get => dataString;
            set => dataString = value;
        }

        public Type DataType => dataType;

        public uint FieldWidth => fieldWidth;

        public T GetValue<T>()
        {
            // Asking for any type other than DataType gives default(T) without trying a
            // conversion.
            if (typeof(T) != dataType) return default(T);

            var str = DataString;
            if (typeof(T).IsEnum)
            {
                if (typeof(T) == typeof(ResponseReferenceDirection))
                {
                    // The number is shifted by 6 before the enum lookup, so a stored "-3" becomes
                    // "3".
                    var i = int.Parse(str);
                    var j = 6;
                    i += j;
                    str = i.ToString();
                }
                return (T) Enum.Parse(typeof(T), str, true);
            }
            if (typeof(T).IsPrimitive || typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)Convert.ChangeType(str, typeof(T), CultureInfo.InvariantCulture);

            return default(T);
        }
        
        public override string ToString()
        {
            var ret = string.Empty;

            if (DataType == typeof(string))
            {
                // Strings get one leading space and are then right-padded or cut to FieldWidth,
                // so the fields after them stay in their columns.
                ret = DataString.PadLeft(DataString.Length + 1).PadRight(((int)FieldWidth)).Substring(0, (int)FieldWidth);
            }
            else if (DataType == typeof(DateTime))
            {
                // Dates use a two-digit day and year, an English abbreviated month and 24-hour
                // time, whatever the current culture is.
                ret = GetValue<DateTime>().ToString("dd'-'MMM'-'yy HH':'mm':'ss", new CultureInfo("en-US", false).DateTimeFormat);
            }
            else
            {
                // Other types are right-aligned, and text longer than FieldWidth is not cut here.
                ret = DataString.PadLeft((int) FieldWidth);
            }
            return ret;
        }

        /// <summary>
        /// Fits the new text to FieldWidth by cutting longer text and padding shorter text, on the
        /// right for strings and on the left otherwise. It stores the result untrimmed and returns
        /// the previous text.
        /// </summary>
        public string ReplaceField(string newDataString)
        {
            var actualLen = newDataString.Length;

            if (actualLen > FieldWidth)
                newDataString = newDataString.Substring(0, (int)FieldWidth);
            else if(actualLen < FieldWidth)
            {
                if (dataType == typeof(string))
                    newDataString = newDataString.PadRight((int)FieldWidth, ' ');
                else
                    newDataString = newDataString.PadLeft((int)FieldWidth, ' ');
            }


            var ret = dataString;
            dataString = newDataString;
            
            return ret;
        }
    }
}
