using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Common
{
    /// <summary>
    /// Display order keys of the property grid; a lower value is shown first.
    /// </summary>
    public enum OrderItem
    {
        UsrName,
        Instrument,
        TestNote,
        TestFileName,
        TestFileSavedPath,
        TestFileType,
        FileVersion,
        TestFileCreatedPath,
        MasterEquipSN,
        UsrAnnotation,
        RecordingAnnotation,
        SignalGeneratedTime,
        SignalName,
        SignalSamplingRate,
        SignalSize,
        TimeHistoryBlockCount,
        Duration,
        XAxisUnit,
        YAxisUnit,
        ZAxisUnit,
        SerialNumber,
        SysVersion,
    }

    /// <summary>
    /// Places a property at its OrderItem in a PropertySorter listing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PropertyOrderEx : Attribute
    {
        public PropertyOrderEx(OrderItem item)
        {
            Item = item;
        }

        public OrderItem Item { get; }
    }

    /// <summary>
    /// Description given by resource key. The text comes from the host's GetResourceString
    /// handler (DecoupleAdapter); without one, or for an unknown key, it is the key itself.
    /// </summary>
    public class LocDescription : DescriptionAttribute
    {
        public LocDescription(string key) : base(key)
        {
        }

        public override string Description
        {
            get
            {
                string text = DecoupleAdapter.Execute<string>(DecoupleAdapterKey.GetResourceString, DescriptionValue);
                return string.IsNullOrEmpty(text) ? DescriptionValue : text;
            }
        }
    }

    /// <summary>
    /// Lists an object's properties by their PropertyOrderEx item, then by name. Properties
    /// without the attribute come last.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
            List<KeyValuePair<int, string>> order = new List<KeyValuePair<int, string>>();
            foreach (PropertyDescriptor pd in properties)
            {
                PropertyOrderEx attr = (PropertyOrderEx)pd.Attributes[typeof(PropertyOrderEx)];
                order.Add(new KeyValuePair<int, string>(attr == null ? int.MaxValue : (int)attr.Item, pd.Name));
            }
            order.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : string.CompareOrdinal(a.Value, b.Value));
            string[] names = new string[order.Count];
            for (int i = 0; i < order.Count; i++)
            {
                names[i] = order[i].Value;
            }
            return properties.Sort(names);
        }
    }
}
