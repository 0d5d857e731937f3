/*
 * Describes the object to TypeDescriptor-based tools such as a property grid, answering each
 * ICustomTypeDescriptor query with TypeDescriptor's default reflection over this instance. The one
 * change is the property list, where each descriptor comes back wrapped in a
 * GlobalizedPropertyDescriptor.
 */
using System;
using System.ComponentModel;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// Base of the property-grid objects. It describes itself with its own members, except that
    /// every property is wrapped in a GlobalizedPropertyDescriptor.
    /// </summary>
    [Serializable]
    public class PropertyGlobalizedObject : ICustomTypeDescriptor
    {
        /// <summary>
        /// Passing true skips custom type descriptors, so TypeDescriptor reflects on the class
        /// instead of calling back into these methods, which would recurse without end.
        /// </summary>
        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        public string GetClassName() => TypeDescriptor.GetClassName(this, true);

        public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);

        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        /// <summary>
        /// A null filter asks for every property.
        /// </summary>
        public PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection baseProperties = TypeDescriptor.GetProperties(this, attributes, true);
            // The wrappers keep the base collection's count and order; a class without properties
            // yields an empty collection.
            PropertyDescriptor[] properties = new PropertyDescriptor[baseProperties.Count];
            for (int i = 0; i < baseProperties.Count; i++)
            {
                properties[i] = new GlobalizedPropertyDescriptor(baseProperties[i]);
            }
            return new PropertyDescriptorCollection(properties);
        }

        /// <summary>
        /// Every descriptor, wrapped or not, is owned by this instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) => this;
    }
}
