/*
 * Maps an application element or enumeration, read from or written to XML, onto base attributes or
 * a .NET enum type. The constructor seeds an element map with an Id attribute map and a Name
 * attribute map. LoadFromXML picks element or enum mode from the node's name, then either fills
 * attribute maps or resolves an enum type, and SaveToXML writes back the same shape for the mode
 * held in MapType. Each attribute map added through AddAttributeMap or the AttributeMapping setter
 * gets NameMapping pointing back at this instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoNameMap : AsamBaseEntity
    {
        public AoNameMap()
            : base()
        {
            // Element mode is the default; LoadFromXML switches to enum mode only for an
            // application_enumeration node.
            mapType = Common.MapType.ElementMap;
            AoAttributeMap idMap = new AoAttributeMap();
            idMap.AttrType = Common.AttributeType.ApplicationAttribute;
            idMap.Name = Common.CommonConstant.Id;
            idMap.BaseAttr = Common.CommonConstant.id;
            // Of the two default maps, only the Id map sets Obligatory here.
            idMap.Obligatory = true;
            AddAttributeMap(idMap);
            AoAttributeMap nameMap = new AoAttributeMap();
            nameMap.AttrType = Common.AttributeType.ApplicationAttribute;
            nameMap.Name = Common.CommonConstant.Name;
            nameMap.BaseAttr = Common.CommonConstant.name;
            AddAttributeMap(nameMap);
        }

        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                // Keeps EntityName in step with Name whenever Name is assigned through this
                // setter; code that writes m_name directly, such as LoadFromXML, bypasses this
                // copy.
                entityName = value;
            }
        }

        public const long BID = 46;

        #region props
        protected string entityName = null;
        public string EntityName
        {
            get
            {
                return entityName;
            }
        }

        // aliasnames: maybe none-base element of ASAM-BaseEntity, but other objects
        protected List<string> aliasNames = null;
        public List<string> AliasNames
        {
            get { return aliasNames; }
            set { aliasNames = value; }
        }

        protected List<AoAttributeMap> attributeMapping = null;
        public List<AoAttributeMap> AttributeMapping
        {
            get { return attributeMapping; }
            set 
            { 
                attributeMapping = value;
                if (attributeMapping != null)
                {
                    // Each map in a list assigned here gets the same back-link that
                    // AddAttributeMap sets, and a null list is stored without error.
                    foreach (AoAttributeMap itor in attributeMapping)
                    {
                        itor.NameMapping = this;
                    }
                }
            }
        }

        protected AoEnvironment environment = null;
        public AoEnvironment Environment
        {
            get { return environment; }
            set { environment = value; }
        }
        #endregion

        public void AddAttributeMap(AoAttributeMap mapping)
        {
            // The back-link is set only when AddChildInstance reports that the map was added.
            if (AddChildInstance(ref attributeMapping, mapping))
            {
                mapping.NameMapping = this;
            }
        }

        /// <summary>
        /// Returns true when every item child of node matches, in order, the enum member at the
        /// same position: the names must be equal and the value text must equal the member's value
        /// cast to int, so the third item must read names[2] and values[2] as decimal text. More
        /// items than members fails, while fewer items than members passes, because only the listed
        /// items are compared.
        /// </summary>
        private bool ValidateEnumType(Type t, XmlNode node)
        {
            XmlNodeList xnl = node.SelectNodes(CommonConstant.item);
            string[] names = Enum.GetNames(t);
            Array values = Enum.GetValues(t);
            int i = 0;
            foreach (XmlNode xn in xnl)
            {
                string name, value;
                name = value = string.Empty;
                if (i >= names.Length)
                {
                    return false;
                }
                string name1 = names[i];  
                int value1 = (int)values.GetValue(i);
                Utils.ReadChild<string>(xn, CommonConstant.name, NamespacePrefix, NsMgr, ref name);
                Utils.ReadChild<string>(xn, CommonConstant.value, NamespacePrefix, NsMgr, ref value);
                if (name != name1 || value != value1.ToString())
                {
                    return false;
                }
                i++;
            }
            return true;
        }

        public override void LoadFromXML(XmlNode node)
        {
            // The name is read into m_name directly, so the Name setter and its entityName copy do
            // not run here.
            Utils.ReadChild(node, CommonConstant.name, NamespacePrefix, NsMgr, ref m_name);
            if (node.Name == CommonConstant.application_enumeration)
            {
                mapType = Common.MapType.EnumMap;

                // Only the enumeration branch copies the read name into entityName, and it uses
                // that name after CommonConstant.EnumNS to build the type name to resolve.
                entityName = m_name;
                Type t = Type.GetType(CommonConstant.EnumNS + entityName);
                // enumType stays unchanged unless the type resolves, is an enum and matches the
                // XML items; if any check fails, MapType is still EnumMap but there is no enum
                // type, so SaveToXML then writes only the name.
                if (t != null && t.IsEnum && ValidateEnumType(t, node))
                {
                    enumType = t;
                }
            }
            else if (node.Name == CommonConstant.application_element)
            {
                mapType = Common.MapType.ElementMap;

                Utils.ReadChild(node, CommonConstant.basetype, NamespacePrefix, NsMgr, ref baseTypeName);
                // The assertion runs only in debug builds; release builds accept an empty base
                // type.
                System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(baseTypeName));

                // Application attributes are added before relation attributes, and SaveToXML
                // writes the mappings back in list order.
                XmlNodeList xmlAttrs = node.SelectNodes(CommonConstant.application_attribute);
                foreach (XmlNode xn in xmlAttrs)
                {
                    AoAttributeMap aam = new AoAttributeMap();
                    aam.AttrType = Common.AttributeType.ApplicationAttribute;
                    aam.LoadFromXML(xn);
                    AddAttributeMap(aam);
                }

                xmlAttrs = node.SelectNodes(CommonConstant.relation_attribute);
                foreach (XmlNode xn in xmlAttrs)
                {
                    AoAttributeMap aam = new AoAttributeMap();
                    aam.AttrType = Common.AttributeType.RelationAttribute;
                    aam.LoadFromXML(xn);
                    AddAttributeMap(aam);
                }
            }
            else
            {
                // Any node that is neither an application element nor an application enumeration
                // is rejected.
                throw new ArgumentException("Invalidate map name");
            }
        }

        public override void SaveToXML(XmlNode node)
        {
            Utils.AddChild(node, CommonConstant.name, m_name, false);
            if (mapType == Common.MapType.ElementMap)
            {
                Utils.AddChild(node, CommonConstant.basetype, baseTypeName, false);
                // Each mapping gets a child element named after its AttrType, and the mapping
                // writes its own content into that child.
                foreach (AoAttributeMap itor in attributeMapping)
                {
                    XmlNode xn = null;
                    if (itor.AttrType == Common.AttributeType.ApplicationAttribute)
                    {
                        xn = Utils.AddAndReturnChild(node, CommonConstant.application_attribute, "");
                    }
                    else if (itor.AttrType == Common.AttributeType.RelationAttribute)
                    {
                        xn = Utils.AddAndReturnChild(node, CommonConstant.relation_attribute, "");
                    }
                    itor.SaveToXML(xn);
                }
            }
            else if (mapType == Common.MapType.EnumMap && enumType != null)
            {
                // Items are written in Enum.GetNames order with their int values, which is the
                // same order and form ValidateEnumType checks, so a saved enum map passes
                // validation when it is read back against the same enum type.
                string[] names = Enum.GetNames(enumType);
                Array values = Enum.GetValues(enumType);
                for (int i = 0; i < names.Length; i++)
                {
                    XmlNode xn = Utils.AddAndReturnChild(node, CommonConstant.item, "");
                    Utils.AddChild(xn, CommonConstant.name, names[i], false);
                    Utils.AddChild(xn, CommonConstant.value, (int)values.GetValue(i), false);
                }
            }
        }

        // The type of this name map, which can be Element type or Enum type
        private Common.MapType mapType;
        public Common.MapType MapType
        {
            get
            {
                return mapType;
            }
            set
            {
                mapType = value;
            }
        }

        // Record the base element name which can been map to the real class
        private string baseTypeName;
        public string BaesTypeName
        {
            get
            {
                return baseTypeName;
            }
            set
            {
                baseTypeName = value;
            }
        }

        /// <summary>
        /// Set only when LoadFromXML resolves and validates the enum, or through the property;
        /// SaveToXML needs it in order to write enum items.
        /// </summary>
        private Type enumType;
        public Type EnumType
        {
            get
            {
                return enumType;
            }
            set
            {
                enumType = value;
            }
        }
    }
}
