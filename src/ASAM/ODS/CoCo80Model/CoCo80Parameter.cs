/*
 * Parameter whose constructors store a typed value as text through SetValue, along with its data
 * type and an optional unit. SaveToXML writes the data type, the value, the enum type name for
 * enum parameters, the unit id and the parameter set id. LoadFromXML reads the same children back.
 * It resolves the enum type by name and keeps the unit and parameter set only as ids.
 */
using System;
using System.Xml;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.CoCo80Model
{
    public class CoCo80Parameter : AoParameter
    {
        public CoCo80Parameter()
        {
            // Without a given name, the parameter is named CoCo80Parameter.
            this.Name = "CoCo80Parameter";
        }
        public CoCo80Parameter(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Every typed constructor chains to the name constructor first, so Name is already set
        /// when SetValue runs.
        /// </summary>
        public CoCo80Parameter(string name, _DataType dataType, string val)
            : this(name)
        {
            SetValue(dataType, val, null);
        }

        public CoCo80Parameter(string name, DateTime time)
            : this(name)
        {
            // The date and the time of the DateTime are both stored as text.
            SetValue(_DataType.DT_DATE, time.ToString(), null);
        }

        public CoCo80Parameter(string name, float val)
            : this(name)
        {
            // ToString on float, double and DateTime follows the current culture. So 1.5 is stored
            // as the text 1,5 under a culture that uses a decimal comma.
            SetValue(_DataType.DT_FLOAT, val.ToString(), null);
        }

        public CoCo80Parameter(string name, float val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.DT_FLOAT, val.ToString(), unit);
        }

        public CoCo80Parameter(string name, double val)
            : this(name)
        {
            SetValue(_DataType.DT_DOUBLE, val.ToString(), null);
        }

        public CoCo80Parameter(string name, double val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.DT_DOUBLE, val.ToString(), unit);
        }

        public CoCo80Parameter(string name, short val)
            : this(name)
        {
            SetValue(_DataType.DT_SHORT, val.ToString(), null);
        }

        public CoCo80Parameter(string name, short val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.DT_SHORT, val.ToString(), unit);
        }

        public CoCo80Parameter(string name, long val)
            : this(name)
        {
            SetValue(_DataType.DT_LONG, val.ToString(), null);
        }

        public CoCo80Parameter(string name, long val, AoUnit unit)
            : this(name)
        {
            SetValue(_DataType.DT_LONG, val.ToString(), unit);
        }

        public CoCo80Parameter(string name, string s)
            : this(name)
        {
            SetValue(_DataType.DT_STRING, s, null);
        }

        public override void LoadFromXML(XmlNode node)
        {
            // The base class is read first; after that, the children are read in the same order
            // SaveToXML writes them.
            base.LoadFromXML(node);

            Utils.ReadChild(node, CommonConstant.DataType, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref m_dataType);
            Utils.ReadChild(node, CommonConstant.value, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref m_value);
            string typeName = string.Empty;
            // The enum type name is read only for DT_ENUM parameters. An empty name leaves tag as
            // it was.
            if ( this.m_dataType == _DataType.DT_ENUM )
            {
                Utils.ReadChild(node, CommonConstant.EnumType, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
                    ref typeName);
                if ( !string.IsNullOrEmpty(typeName))
                {
                    this.tag = TypeHelper.GetType(typeName);
                }
            }
            typeName = string.Empty;
            // Unit and parameter set are kept only as ids in unitId and parentId; no objects are
            // looked up here.
            Utils.ReadChild(node, CommonConstant.Unit, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref unitId);
            Utils.ReadChild(node, CommonConstant.ParameterSet, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref parentId);
        }

        public override void SaveToXML(XmlNode node)
        {
            try
            {
                base.SaveToXML(node);

                Utils.AddChild(node, CommonConstant.DataType, this.m_dataType, false);

                Utils.AddChild(node, CommonConstant.value, m_value, false);
                if (this.m_dataType == _DataType.DT_ENUM)
                {
                    System.Type enumType = this.tag as Type;
                    if (enumType != null)
                    {
                        // Only the enum type's short Name is written, and that string is what
                        // LoadFromXML passes to TypeHelper.GetType.
                        Utils.AddChild(node, CommonConstant.EnumType, enumType.Name, false);
                    }

                }
                // The unit is written only when set; the parameter set is written without a null
                // check, so a missing one throws and is caught below.
                if (Unit != null)
                {
                    Utils.AddChild(node, CommonConstant.Unit, Unit.Id, false);
                }
                Utils.AddChild(node, CommonConstant.ParameterSet, ParameterSet.Id, false);
            }
            catch (Exception exc)
            {
                // An exception stops the writing and leaves the node with whatever children were
                // already added; it is reported only on the console.
                Console.Write(exc.Message);
            }
        }
    }


}
