/*
 * Holds one named parameter value as text, together with a data type, an optional unit and the
 * parameter set it belongs to. The typed constructors pass their value to SetValue, turning
 * numbers into text with ToString. LoadFromXML and SaveToXML carry the data type, the value text,
 * an enum type name kept in Tag and the parent set id. ParentSetID exposes the parent id read from
 * XML.
 */
using System;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoParameter : AsamBaseEntity
    {
        public const long BID = 44;

        public AoParameter()
        {
            // Without a name argument, the text AoParameter serves as the parameter's name.
            base.Name = "AoParameter";
        }

        public AoParameter(string name)
        {
            base.Name = name;
        }

        public AoParameter(string name, _DataType dataType, string val)
            : this(name)
        {
            SetValue(dataType, val, null);
        }

        public AoParameter(string name, DateTime time)
            : this(name)
        {
            // The date and time text, formatted with the current culture, is stored.
            SetValue(_DataType.Date, time.ToString(), null);
        }

        public AoParameter(string name, float val)
            : this(name)
        {
            // Numbers are stored as culture-formatted ToString text; LoadFromXML turns commas into
            // dots only for Float and Double values it reads.
            SetValue(_DataType.Float, val.ToString(), null);
        }

        public AoParameter(string name, float val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.Float, val.ToString(), unit);
        }

        public AoParameter(string name, double val)
            : this(name)
        {
            SetValue(_DataType.Double, val.ToString(), null);
        }

        public AoParameter(string name, double val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.Double, val.ToString(), unit);
        }

        public AoParameter(string name, short val)
            : this(name)
        {
            SetValue(_DataType.Short, val.ToString(), null);
        }

        public AoParameter(string name, short val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.Short, val.ToString(), unit);
        }

        public AoParameter(string name, long val)
            : this(name)
        {
            SetValue(_DataType.Long, val.ToString(), null);
        }

        public AoParameter(string name, long val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.Long, val.ToString(), unit);
        }
        public AoParameter(string name, string s)
            : this(name)
        {
            SetValue(_DataType.String, s, null);
        }

        #region prop area
        //unit
        protected AoUnit m_unit = null;
        public AoUnit Unit
        {
            get { return m_unit; }
            set 
            { 
                m_unit = value;
                // Assigning through this setter also registers the parameter with the unit,
                // whereas SetValue assigns m_unit directly and skips that registration.
                if (m_unit != null) m_unit.AddParameter(this);
            }
        }

        //unitId: temporary use
        protected ulong unitId = 0;

        //data type
        protected _DataType m_dataType = 0;
        public _DataType DataType
        {
            get { return m_dataType; }
        }

        //value
        protected string m_value = null;
        public string Value
        {
            get { return m_value; }
        }

        // stores additional information
        protected object tag = null;
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        protected AoParameterSet m_parent = null;
        /// <summary>
        /// Holds the parent set id read from XML; it stays 0 until LoadFromXML reads one, and
        /// assigning ParameterSet does not update it.
        /// </summary>
        protected ulong parentId = 0;
        internal ulong ParentSetID
        {
            get
            {
                return parentId;
            }
        }
        public AoParameterSet ParameterSet
        {
            get { return m_parent; }
            // Assigning the set does not add the parameter to the set's list;
            // AoParameterSet.AddParameter sets this link when it adds the parameter.
            set { m_parent = value; }
        }

        #endregion

        public void SetValue(_DataType dataType, string val)
        {
            SetValue(dataType, val, null);
        }

        public void SetValue(_DataType dataType, string val, AoUnit unit)
        {
            // Replaces the type, text and unit together, so passing a null unit clears any earlier
            // unit.
            m_dataType = dataType;
            m_value = val;
            m_unit = unit;
        }

        public override void LoadFromXML(XmlNode node)
        {
            // The base entity fields are read first, then the value fields below.
            base.LoadFromXML(node);

            //value data
            Utils.ReadChild<_DataType>(node, CommonConstant.DataType, NamespacePrefix, NsMgr, ref m_dataType);
            Utils.ReadChild<string>(node, CommonConstant.Value, NamespacePrefix, NsMgr, ref m_value);
			// Float and Double values have commas replaced.
			if ((m_dataType == _DataType.Float || m_dataType == _DataType.Double) && m_value != null)
			{
				// For example, a stored text of 1,5 becomes 1.5; a null value is left alone.
				m_value = m_value.Replace(",", ".");
			}

            string temp = string.Empty;
            if (m_dataType == _DataType.Enum)
            {
                Utils.ReadChild<string>(node, CommonConstant.EnumType, NamespacePrefix, NsMgr, ref temp);
                if (!string.IsNullOrEmpty(temp))
                {
                    // TypeHelper resolves the enum type from the saved type name; an empty
                    // EnumType child leaves Tag unchanged.
                    tag = TypeHelper.GetType(temp);
                }
            }
            temp = string.Empty;
            Utils.ReadChild<ulong>(node, CommonConstant.ParameterSet, NamespacePrefix, NsMgr, ref parentId);
        }

        public override void SaveToXML(XmlNode node)
        {
            try
            {
                base.SaveToXML(node);

                Utils.AddChild(node, CommonConstant.DataType, m_dataType, false);
                Utils.AddChild(node, CommonConstant.Value, m_value, false);
				if (this.m_dataType == _DataType.Enum)
				{
					Type t = tag as Type;
					if (t != null)
					{
						// Only the short type name is written, and LoadFromXML passes that name
						// back to TypeHelper.GetType.
						Utils.AddChild(node, CommonConstant.EnumType, t.Name, false);
					}
				}
                // When no ParameterSet is linked, the id read on load is written instead.
                if (ParameterSet != null)
                    Utils.AddChild(node, CommonConstant.ParameterSet, ParameterSet.Id, false);
                else
                    Utils.AddChild(node, CommonConstant.ParameterSet, parentId, false);
            }
            catch (Exception e)
            {
                // The message is printed to the console and the exception is then passed on to the
                // caller.
                Console.Write(e.Message);
                throw e;
            }

        }
    }

}
