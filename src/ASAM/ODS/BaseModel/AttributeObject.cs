using Common;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// this is high level attribute object, all sub attribute object should extends this abstract class
    /// </summary>
    public abstract class AttributeObject
    {
        #region properties
        /// <summary>
        /// Returns null and ignores writes here; only subclasses that carry a unit override it.
        /// </summary>
        public virtual AoUnit Unit
        {
            set
            {
                //do nothing in high level, that is for LocalColumn attribute
            }
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Returns -1 and ignores writes unless a subclass overrides it.
        /// </summary>
        public virtual short Flag
        {
            set
            {
                //do nothing in high level
            }
            get
            {
                return -1;
            }
        }
        #endregion
    }

    /// <summary>
    /// this is the abstract typed attribute class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class TypeAbsAttribute<T> : AttributeObject
    {

    }
    /// <summary>
    /// this class represents basic attribute structure in atfx file
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TypeAttribute<T> : TypeAbsAttribute<T>
    {
        protected T m_byte;
        public virtual T Value
        {
            set
            {
                m_byte = value;
            }
            get
            {
                return m_byte;
            }
        }
    }

    /// <summary>
    /// this class represents special structure for such as col in localcolumn
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TypeSeqAttribute<T> : TypeAbsAttribute<T>
    {
        #region Fields
        /// <summary>
        /// Holds a whole sequence of values under one attribute and is null until set.
        /// </summary>
        protected T[] m_bytes = null;
        #endregion

        #region properties
        public virtual T[] Value
        {
            set
            {
                m_bytes = value;
            }
            get
            {
                return m_bytes;
            }
        }
        #endregion
    }

    /// <summary>
    /// this class represents instance attribute structure 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TypeInstAttribute<T> : TypeAttribute<T>, IInstanceAttributeAbstract
    {
        #region Fields
        protected string m_name = null;
        #endregion
        #region properties
        public virtual string Name
        {
            set
            {
                m_name = value;
            }
            get
            {
                return m_name;
            }
        }
        /// <summary>
        /// Returns this same object viewed as an AttributeObject, not a separate copy.
        /// </summary>
        public virtual AttributeObject Base
        {
            get
            {
                return this;
            }
        }
        #endregion
    }

    /// <summary>
    /// most commonly type
    /// </summary>
    public class ByteInstAttribute : TypeInstAttribute<byte>
    {
    }
}
