/*
 * Wraps an existing PropertyDescriptor and forwards every overridden member to it unchanged: value
 * get, set and reset, the serialization check, name, types and the read-only flag. The
 * base(PropertyDescriptor) constructor copies the wrapped descriptor's name and attributes.
 * Members not overridden here, such as DisplayName and Description, therefore come from that
 * copied metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace EDM.RecordingInterface
{
    public class GlobalizedPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor basePropertyDescriptor = null;
        private Dictionary<CultureInfo, Dictionary<string, string>> dicCultureKeyValueCache = null;
        private string localizedName = string.Empty;

        /// <summary>
        /// Keeps a reference to the wrapped descriptor; it must not be null, since every override
        /// dereferences it.
        /// </summary>
        public GlobalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor) : base(basePropertyDescriptor)
        {
            this.basePropertyDescriptor = basePropertyDescriptor;
            dicCultureKeyValueCache = new Dictionary<CultureInfo, Dictionary<string, string>>();
        }

        public override bool CanResetValue(object component)
        {
            return basePropertyDescriptor.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get
            {
                return basePropertyDescriptor.ComponentType;
            }
        }

        public override object GetValue(object component)
        {
            return basePropertyDescriptor.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get
            {
                return basePropertyDescriptor.IsReadOnly;
            }
        }

        /// <summary>
        /// Name comes from the wrapped descriptor, so lookups by property name still match the real
        /// property.
        /// </summary>
        public override string Name
        {
            get
            {
                return basePropertyDescriptor.Name;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return basePropertyDescriptor.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            basePropertyDescriptor.ResetValue(component);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return basePropertyDescriptor.ShouldSerializeValue(component);
        }

        /// <summary>
        /// Reads and writes both go straight through the wrapped descriptor; this class adds no
        /// conversion of the value.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            basePropertyDescriptor.SetValue(component, value);
        }
    }
}
