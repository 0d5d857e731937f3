using System;

namespace Common
{
    /// <summary>
    /// Turns type names stored in ATFX files back into types.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// Finds the enum type of this library whose short name (Type.Name, as the parameters
        /// write it for enum values) is typeName; null when there is none.
        /// </summary>
        public static Type GetType(string typeName)
        {
            foreach (Type t in typeof(TypeHelper).Assembly.GetTypes())
            {
                if (t.IsEnum && t.Name == typeName)
                {
                    return t;
                }
            }
            return null;
        }
    }
}
