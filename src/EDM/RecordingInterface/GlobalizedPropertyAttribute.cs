/*
 * Marks a property with a resource name and an optional table name. It only stores the two
 * strings, which default to empty, and does no lookup itself.
 */
using System;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// Allowed once per property and inheritable, so overriding properties can see the base
    /// declaration's attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        private string resourceName = string.Empty;
        private string resourceTable = string.Empty;

        public GlobalizedPropertyAttribute(string name)
        {
            resourceName = name;
        }

        public string Name
        {
            get
            {
                return resourceName;
            }
            set
            {
                resourceName = value;
            }
        }

        public string Table
        {
            get
            {
                return resourceTable;
            }
            set
            {
                resourceTable = value;
            }
        }
    }
}
