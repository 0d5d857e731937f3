using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Common
{
    /// <summary>
    /// XML helpers with which the ASAM ODS classes save and load themselves in ATFX files, plus a
    /// few conversions they share. Values are written with the invariant culture (enums by name,
    /// dates via TimeString) and lists of values as one text separated by spaces.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Appends an element name holding value to node. A new element takes the namespace of
        /// node, so it stays in the ATFX default namespace; withNS also gives it node's prefix.
        /// A null or empty value leaves the element empty.
        /// </summary>
        public static void AddChild(XmlNode node, string name, object value, bool withNS = false)
        {
            AppendChild(node, name, value, withNS);
        }

        /// <summary>
        /// AddChild with the element in the namespace and prefix of node, for rewriting nodes of
        /// a loaded file.
        /// </summary>
        public static void AddChildWithNS(XmlNode node, string name, object value)
        {
            AddChild(node, name, value, true);
        }

        /// <summary>
        /// AddChild that returns the new element, for elements that get children of their own.
        /// </summary>
        public static XmlNode AddAndReturnChild(XmlNode node, string name, object value)
        {
            return AppendChild(node, name, value, false);
        }

        /// <summary>
        /// Reads the child element prefix + name of node into value, converting its text to T
        /// (enum names case-insensitively, arrays from a list separated by spaces). Returns true
        /// when read, false when there is no such element and null when its text does not convert;
        /// in both of these cases value is left unchanged.
        /// </summary>
        public static bool? ReadChild<T>(XmlNode node, string name, string prefix, XmlNamespaceManager nsMgr, ref T value)
        {
            XmlNode child = node.SelectSingleNode(prefix + name, nsMgr);
            if (child == null)
            {
                return false;
            }
            try
            {
                value = (T)ConvertText(child.InnerText, typeof(T));
                return true;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Values separated by white space, e.g. "1.5 2 -3e-05" as double gives {1.5, 2, -3E-05}.
        /// </summary>
        public static T[] ParseDataString<T>(string data)
        {
            return (T[])ParseValues(data, typeof(T));
        }

        /// <summary>
        /// Ids separated by white space, as AsamBaseEntity.BuildIDListString writes them.
        /// </summary>
        public static List<T> ParseIDString<T>(string data)
        {
            return new List<T>(ParseDataString<T>(data));
        }

        /// <summary>
        /// The values as one text separated by spaces, the form ParseDataString reads.
        /// </summary>
        public static string BuildDataList<T>(T[] values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (T v in values)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(FormatValue(v));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends one s element per string to node, the ATFX form of a string sequence.
        /// </summary>
        public static void BuildDataListString(XmlNode node, string[] values)
        {
            foreach (string v in values)
            {
                AddChild(node, CommonConstant.s, v, false);
            }
        }

        /// <summary>
        /// Writes value as 4 bytes in machine byte order at offset and moves offset past them.
        /// </summary>
        public static void WriteBuffer(byte[] buffer, ref int offset, int value)
        {
            BitConverter.GetBytes(value).CopyTo(buffer, offset);
            offset += sizeof(int);
        }

        public static void WriteBuffer(byte[] buffer, ref int offset, float value)
        {
            BitConverter.GetBytes(value).CopyTo(buffer, offset);
            offset += sizeof(float);
        }

        /// <summary>
        /// Converts time, a wall-clock time in timeZone, to UTC. Without a zone it is returned as
        /// it is.
        /// </summary>
        public static DateTime GetUTCTime(DateTime time, TimeZoneInfo timeZone)
        {
            if (timeZone == null)
            {
                return time;
            }
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), timeZone);
        }

        /// <summary>
        /// Converts time, a wall-clock time in timeZone, to the local time of this machine.
        /// Without a zone it is returned as it is.
        /// </summary>
        public static DateTime GetLocalTime(DateTime time, TimeZoneInfo timeZone)
        {
            if (timeZone == null)
            {
                return time;
            }
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), timeZone, TimeZoneInfo.Local);
        }

        private static XmlElement AppendChild(XmlNode node, string name, object value, bool withNS)
        {
            // An XmlDocument has no OwnerDocument; it creates its root element itself.
            XmlDocument doc = node as XmlDocument ?? node.OwnerDocument;
            XmlElement element = withNS ? doc.CreateElement(node.Prefix, name, node.NamespaceURI)
                : doc.CreateElement(name, node.NamespaceURI);
            string text = FormatValue(value);
            if (text.Length > 0)
            {
                element.InnerText = text;
            }
            node.AppendChild(element);
            return element;
        }

        /// <summary>
        /// IConvertible values (numbers, bool, enum names, strings) with the invariant culture,
        /// others (TimeString) by ToString; null gives an empty text.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            IConvertible convertible = value as IConvertible;
            if (convertible != null)
            {
                return convertible.ToString(CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private static object ConvertText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text.Trim(), true);
            }
            if (type.IsArray)
            {
                return ParseValues(text, type.GetElementType());
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Array ParseValues(string data, Type elementType)
        {
            string[] items = data.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Array values = Array.CreateInstance(elementType, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                values.SetValue(ConvertText(items[i], elementType), i);
            }
            return values;
        }
    }
}
