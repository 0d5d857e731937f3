using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// The attributes map attribute (short AttrMap) contains the meta information about an attribute. 
    /// AttrMap exists only for AoAttribute which are instances of this entity type. 
    /// AoAttribute should be a child of AoAttributeMap in the tree.
    /// </summary>
    /// <remarks>
    /// In the model the attribute map item is a separate entity, because
    /// attributes allows description with more than a single existence in the tree.
    /// Each attribute map item may have several attribute children,
    /// belonging to different types in the application element type tree.
    /// </remarks>
    [Serializable]
    public class AoAttributeMap : AsamBaseEntity
    {
        #region Constants
        /// <summary>
        /// The base entity type of this instance
        /// </summary>
        public const long BID = 47;
        #endregion

        #region Private Variables
        /// <summary>
        /// It describes whether this attribute map item defines an atomic attribute or a reference attribute.
        /// </summary>
        private AttributeType attrType;
        /// <summary>
        /// For AttrType = ATOMIC and DataType = ENUM only: Name or meaning, specified for numerical values of enumerations in EnumType.
        /// </summary>
        private Type enumType = null;
        /// <summary>
        /// For AttrType = ATOMIC only: The base attribute is a means to postpone the definition of some metadata on the current attribute. 
        /// This definition can be found on the base attribute instead, which is specified by its name.
        /// The base attribute is optional. If it is not provided, it is not possible to postpone the definition of the metadata, 
        /// and the metadata definitions should be found here (see below, e.g DataType).
        /// The metadata element that may be referenced from the base attribute in this way include:
        /// the data type, the enumeration type (if any), length, unit, default value, and minimum/maximum value. 
        /// The number of referenced attributes is not limited, but only one level of referencing is possible. 
        /// </summary>
        private string baseAttr;
        /// <summary>
        /// For AttrType = ATOMIC only: Mandatory if BaseAttr is not provided (see above).
        /// The legal values of DataType = datatype, defined in ASAM Common AoConstant
        /// </summary>
        private _DataType dataType;
        /// <summary>
        /// For AttrType = ATOMIC only: In case AutoGenerate = true and the attribute is not instanced explicitly, 
        /// it is generated automatically by the ODS server, on opening the application element.   
        /// If BaseAttr is provided, AutoGenerate is inherited from the base attribute. AutoGenerate is optional.
        /// </summary>
        private bool autoGenerate;
        /// <summary>
        /// For AttrType = ATOMIC only: In case Obligatory = true, the attribute must be instanced explicitly when the application element is created. 
        /// If BaseAttr is provided, Obligatory is inherited from the base attribute. Obligatory is optional.
        /// </summary>
        private bool obligatory;
        /// <summary>
        /// For AttrType = ATOMIC, S_String and S_BString only: In case Unique=true, 
        /// an attribute of this type is a UNIQUE constrained attribute.
        /// </summary>
        private bool unique;
        /// <summary>
        /// The maximum length in bytes
        /// </summary>
        private Int64 length;
        /// <summary>
        /// For AttrType = NAVIGATION only: 
        /// If BaseRelation is specified (mandatory only for bidirectional relations) the attribute is said to be a mandatory navigational attribute. 
        /// It must be instanced, because BaseRelation specifies the attribute, which contains a Relation of RelationRange 1:N 
        /// (Remark: There could exist other unidirectional relations also with a RelationRange 1:N, 
        /// but for these cases no BaseRelation is allowed assigned).
        /// If BaseRelation is not specified the attribute is said to be an optional navigational attribute. 
        /// Instances of navigational attributes are accessible in the ASAM-ODS V5 in the compliant implementation.
        /// Examples:The attribute 'ExternalComponent' on the applicationelementtype AoExternalComponent is defined as an optional navigational attribute with attributetype NAVIGATION. 
        /// Further information:In ASAM-ODS V4 the information about bidirectional relations was incomplete, because of the missing of the attribute BaseRelation. 
        /// Nearly all navigational attributes in ASAM-ODS V4 are directed to classes where the navigational attribute is a child in the containment hierarchy. 
        /// Examples: AoMeasurement.Submatrices, AoSubmatrix.LocalColumns or AoMeasurementQuantity.ProtocolInfo. 
        /// Because in these examples the RelationRange is 1:N, they are also bidirectional.
        /// </summary>
        private string baseRelation;
        /// <summary>
        /// ApplicationElementType of the related entity
        /// </summary>
        private string refTo;
        /// <summary>
        /// Described that the 'MinOccurs' number of attribute instances must exist for the element. 
        /// The value is a number. (default 0)
        /// </summary>
        private String minOccurs = null;
        /// <summary>
        /// Described that the 'MaxOccurs' number of attribute instances can exist for the element. 
        /// Supported values are either a non negative integer number or the string 'unbounded'. (default 1)
        /// </summary>
        private String maxOccurs = null;
        /// <summary>
        /// 'refTo' is the ApplicationElementType of the related entity
        /// 'InverseName' is a free identifier string, which is used by the inverse AoAttributeMap instance as the 'AttributeName'
        /// </summary>
        private string inverseName;
        ///<summary>
        ///This name is used for the mapping between XML and the attribute names of the model.
        ///If it is not set than the XML tag 'Name' is used to name the attribute.
        ///</summary>
        protected string attributeName = null;
        ///<summary>
        ///OPTIONAL list of alias names for this attribute
        ///</summary>
        protected List<String> aliasNames = null;
        ///<summary>
        ///OPTIONAL mapping for specific attribute values->names. This concept is used for ENUMs and BITFIELADs.
        ///</summary>
        protected AoNameMap nameMapping = null;
        #endregion

        #region Properties

        /// <summary>
        /// This name is used for the mapping between XML and the attribute names of the model.
        /// If it is not set than the XML tag 'Name' is used to name the attribute.
        /// </summary>
        public string AttributeName
        {
            // Read-only from outside. The constructors set it from the name, and LoadFromXML
            // overwrites it with the name read from XML.
            get { return attributeName; }
        }


        /// <summary>
        /// OPTIONAL list of alias names for this attribute
        /// </summary>
        public List<String> AliasNames
        {
            get { return aliasNames; }
            set { aliasNames = value; }
        }


        /// <summary>
        /// OPTIONAL mapping for specific attribute values->names. 
        /// This concept is used for ENUMs and BITFIELADs.
        /// </summary>
        public AoNameMap NameMapping
        {
            get { return nameMapping; }
            set { nameMapping = value; }
        }

        /// <summary>
        /// Adds a new alias name for the current attribute
        /// </summary>
        /// <param name="aliasName">New alias name</param>
        public void AddAliasNames(string aliasName)
        {
            // The list is passed by reference so the helper can replace the field itself, not only
            // add to the list it points at.
            AddChildInstance(ref aliasNames, aliasName);
        }


        /// <summary>
        /// For all kind of data
        /// </summary>
        public AttributeType AttrType
        {
            get { return attrType; }
            set { attrType = value; }
        }
        /// <summary>
        /// For AttrType = ATOMIC and DataType = ENUM only: Name or meaning, specified for numerical values of enumerations in EnumType.
        /// </summary>
        public Type EnumType
        {
            get { return enumType; }
            set { enumType = value; }
        }
        /// <summary>
        /// For AttrType = ATOMIC only: The base attribute is a means to postpone the definition of some metadata on the current attribute. 
        /// This definition can be found on the base attribute instead, which is specified by its name.
        /// The base attribute is optional. If it is not provided, it is not possible to postpone the definition of the metadata, 
        /// and the metadata definitions should be found here (see below, e.g DataType).
        /// The metadata element that may be referenced from the base attribute in this way include:
        /// the data type, the enumeration type (if any), length, unit, default value, and minimum/maximum value. 
        /// The number of referenced attributes is not limited, but only one level of referencing is possible. 
        /// </summary>
        public string BaseAttr
        {
            get { return baseAttr; }
            set { baseAttr = value; }
        }
        /// <summary>
        /// For AttrType = ATOMIC only: Mandatory if BaseAttr is not provided (see above).
        /// </summary>
        public _DataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }
        /// <summary>
        /// For AttrType = ATOMIC only: In case AutoGenerate = true and the attribute is not instanced explicitly, 
        /// it is generated automatically by the ODS server, on opening the application element.   
        /// If BaseAttr is provided, AutoGenerate is inherited from the base attribute. AutoGenerate is optional.
        /// </summary>
        public bool AutoGenerate
        {
            get { return autoGenerate; }
            set { autoGenerate = value; }
        }
        /// <summary>
        /// For AttrType = ATOMIC only: In case Obligatory = true, the attribute must be instanced explicitly when the application element is created. 
        /// If BaseAttr is provided, Obligatory is inherited from the base attribute. Obligatory is optional.
        /// </summary>
        public bool Obligatory
        {
            get { return obligatory; }
            set { obligatory = value; }
        }
        /// <summary>
        /// For AttrType = ATOMIC, S_String and S_BString only: In case Unique=true, 
        /// an attribute of this type is a UNIQUE constrained attribute.
        /// </summary>
        public bool Unique
        {
            get { return unique; }
            set { unique = value; }
        }
        /// <summary>
        /// The maximum length in bytes
        /// </summary>
        public Int64 Length
        {
            get { return length; }
            set { length = value; }
        }
        /// <summary>
        /// For AttrType = NAVIGATION only: 
        /// If BaseRelation is specified (mandatory only for bidirectional relations) the attribute is said to be a mandatory navigational attribute. 
        /// It must be instanced, because BaseRelation specifies the attribute, which contains a Relation of RelationRange 1:N 
        /// (Remark: There could exist other unidirectional relations also with a RelationRange 1:N, 
        /// but for these cases no BaseRelation is allowed assigned).
        /// If BaseRelation is not specified the attribute is said to be an optional navigational attribute. 
        /// Instances of navigational attributes are accessible in the ASAM-ODS V5 in the compliant implementation.
        /// Examples:The attribute 'ExternalComponent' on the applicationelementtype AoExternalComponent is defined as an optional navigational attribute with attributetype NAVIGATION. 
        /// Further information:In ASAM-ODS V4 the information about bidirectional relations was incomplete, because of the missing of the attribute BaseRelation. 
        /// Nearly all navigational attributes in ASAM-ODS V4 are directed to classes where the navigational attribute is a child in the containment hierarchy. 
        /// Examples: AoMeasurement.Submatrices, AoSubmatrix.LocalColumns or AoMeasurementQuantity.ProtocolInfo. 
        /// Because in these examples the RelationRange is 1:N, they are also bidirectional.
        /// </summary>
        public string BaseRelation
        {
            get { return baseRelation; }
            set { baseRelation = value; }
        }

        /// <summary>
        /// ApplicationElementType of the related entity
        /// </summary>
        public string RefTo
        {
            get { return refTo; }
            set { refTo = value; }
        }
        /// <summary>
        /// Described that the 'MinOccurs' number of attribute instances must exist for the element. 
        /// The value is a number. (default 0)
        /// </summary>
        public string MinOccurs
        {
            get { return minOccurs; }
            set { minOccurs = value; }
        }
        /// <summary>
        /// Described that the 'MaxOccurs' number of attribute instances can exist for the element. 
        /// Supported values are either a non negative integer number or the string 'unbounded'. (default 1)
        /// </summary>
        public string MaxOccurs
        {
            get { return maxOccurs; }
            set { maxOccurs = value; }
        }
        /// <summary>
        /// 'refTo' is the ApplicationElementType of the related entity
        /// 'InverseName' is a free identifier string, which is used by the inverse AoAttributeMap instance as the 'AttributeName'
        /// </summary>
        public string InverseName
        {
            get { return inverseName; }
            set { inverseName = value; }
        }
        #endregion
        #region Methodes
        /// <summary>
        /// instantiates a new instance of the attribute map
        /// </summary>
        public AoAttributeMap()
        {

        }
        /// <summary>
        /// instantiates a new instance of the attribute map for atomic data
        /// </summary>
        /// <param name="attrType">the type of the attribute</param>
        /// <param name="name">the name of the attribute</param>
        /// <param name="baseAttr">the base attribute for a new?, user? defined attribute</param>
        /// <param name="obligatory">indicates an obligatory attribute</param>
        public AoAttributeMap(AttributeType attrType, string name, string baseAttr, bool obligatory)
        {
            this.attrType = attrType;
            // Both the entity name and the XML mapping name start out as the same string. Only
            // LoadFromXML changes them afterwards, and it keeps them equal.
            this.m_name = name;
            this.attributeName = name;
            this.baseAttr = baseAttr;
            this.obligatory = obligatory;
        }
        /// <summary>
        /// instantiates a new instance of the attribute map for atomic data
        /// </summary>
        /// <param name="attrType">the type of the attribute</param>
        /// <param name="name">the name of the attribute</param>
        /// <param name="dataType">the data type of the attribute</param>
        /// <param name="obligatory">indicates an obligatory attribute</param>
        public AoAttributeMap(AttributeType attrType, string name, _DataType dataType, bool obligatory)
        {
            this.attrType = attrType;
            this.m_name = name;
            this.attributeName = name;
            this.dataType = dataType;
            this.obligatory = obligatory;
        }

        /// <summary>
        /// instantiates a new instance of the attribute map for references
        /// </summary>
        /// <p>
        /// Behavioral specification for XMLArchive service 
        /// If BaseRelation is specified combined with R_COUPLING_TYPE=relate the related element(s) were defined relative to the ContextElement. 
        /// If BaseRelation is specified combined with R_COUPLING_TYPE=link the related element was defined relative to the source of the XML containment link e.g. XLink, XInclude, etc. 
        /// If BaseRelation is not provided, the related elements were defined by absolute references as instance elements within the file scope.
        /// </p>
        /// <param name="attrType">the type of the attribute</param>
        /// <param name="name">the name of the attribute</param>
        /// <param name="refto"> ApplicationElementType of the related entity</param>
        /// <param name="baseRelation">
        /// Behavioral specification for XMLArchive service 
        /// If BaseRelation is specified combined with R_COUPLING_TYPE=relate the related element(s) were defined relative to the ContextElement. 
        /// If BaseRelation is specified combined with R_COUPLING_TYPE=link the related element was defined relative to the source of the XML containment link e.g. XLink, XInclude, etc. 
        /// If BaseRelation is not provided, the related elements were defined by absolute references as instance elements within the file scope.
        /// </param>
        /// <param name="inverseName">the name used by the inverse attribute map instance</param>
        public AoAttributeMap(AttributeType attrType, string name, string refto, string baseRelation, string inverseName)
        {
            this.attrType = attrType;
            this.m_name = name;
            this.attributeName = name;
            this.refTo = refto;
            this.baseRelation = baseRelation;
            this.inverseName = inverseName;
        }

        /// <summary>
        /// This method load the attribute map item from XML.
        /// </summary>
        /// <param name="node">the node of the xml dokument contains the atribute map item </param>
        public override void LoadFromXML(XmlNode node)
        {
            // for ATOMIC, REFERENCE, ALIAS
            Utils.ReadChild(node, CommonConstant.name, NamespacePrefix, NsMgr, ref m_name);
            // The attribute name always follows the element name just read. A map loaded from XML
            // therefore never keeps a different attribute name given earlier by a constructor.
            attributeName = m_name;
            // for ATOMIC
            String value = string.Empty;
            // attrType must be set before loading, because it decides which child elements are
            // read at all. A map of any type other than ATOMIC or NAVIGATION reads only its name.
            if (attrType == AttributeType.ATOMIC)
            {
                Utils.ReadChild(node, CommonConstant.base_attribute, NamespacePrefix, NsMgr, ref baseAttr);
                // The data type is read as text first, so an absent element leaves dataType as it
                // was and skips the parse.
                Utils.ReadChild(node, CommonConstant.datatype, NamespacePrefix, NsMgr, ref value);
                if (!string.IsNullOrEmpty(value))
                {
                    // The parse ignores letter case, so "dt_long" and "DT_LONG" give the same
                    // member. Text that matches no _DataType member throws and ends the load.
                    this.dataType = (_DataType)Enum.Parse(typeof(_DataType), value, true);
                }
                // The same variable is reused for the enumeration type. It is cleared here so that
                // the data type text is not taken as the enumeration name when that element is
                // absent.
                value = string.Empty;
                Utils.ReadChild(node, CommonConstant.enumeration_type, NamespacePrefix, NsMgr, ref value);
                if (!string.IsNullOrEmpty(value))
                {
                    // The type is looked up by prefixing the enumeration namespace constant to the
                    // short name from XML. Type.GetType returns null when no type of that name is
                    // found, so enumType can end up null.
                    this.enumType = System.Type.GetType(CommonConstant.EnumNS + value);
                }

                Utils.ReadChild(node, CommonConstant.autogenerate, NamespacePrefix, NsMgr, ref autoGenerate);
                Utils.ReadChild(node, CommonConstant.obligatory, NamespacePrefix, NsMgr, ref obligatory);
                Utils.ReadChild(node, CommonConstant.unique, NamespacePrefix, NsMgr, ref unique);
                Utils.ReadChild(node, CommonConstant.length, NamespacePrefix, NsMgr, ref length);
            }
            else if (attrType == AttributeType.NAVIGATION)
            {
                // for NAVIGATION
                Utils.ReadChild(node, CommonConstant.base_relation, NamespacePrefix, NsMgr, ref baseRelation);
                // Navigation maps keep the occurrence limits as text, so a value such as
                // "unbounded" survives unchanged.
                Utils.ReadChild(node, CommonConstant.ref_to, NamespacePrefix, NsMgr, ref refTo);
                Utils.ReadChild(node, CommonConstant.min_occurs, NamespacePrefix, NsMgr, ref minOccurs);
                Utils.ReadChild(node, CommonConstant.max_occurs, NamespacePrefix, NsMgr, ref maxOccurs);
                Utils.ReadChild(node, CommonConstant.inverse_name, NamespacePrefix, NsMgr, ref inverseName);
            }
        }
        /// <summary>
        /// This method saves the attribute map item to XML.
        /// </summary>
        /// <param name="node">
        /// node of attribute map instance
        /// </param>
        public override void SaveToXML(XmlNode node)
        {
            // for ATOMIC, REFERENCE, ALIAS
            Utils.AddChild(node, CommonConstant.name, m_name);
            // for ATOMIC
            if (attrType == AttributeType.ATOMIC)
            {
                // A named base attribute takes the place of the data type. In that case neither
                // the data type nor the enumeration type is written, so a map with both set loads
                // back with only the base attribute.
                if (!string.IsNullOrEmpty(baseAttr))
                {
                    Utils.AddChild(node, CommonConstant.base_attribute, baseAttr);
                }
                else
                {
                    Utils.AddChild(node, CommonConstant.datatype, dataType);
                    // Only the short type name is written. This matches the load side, which
                    // prepends the namespace constant again.
                    if (dataType == _DataType.DT_ENUM && enumType != null)
                    {
                        Utils.AddChild(node, CommonConstant.enumeration_type, enumType.Name);
                    }
                }
                // Flags are written only when true and the length only when positive. A false flag
                // or a zero length leaves no element and loads back as the field default.
                if (autoGenerate)
                {
                    Utils.AddChild(node, CommonConstant.autogenerate, this.autoGenerate);
                }
                if (obligatory)
                {
                    Utils.AddChild(node, CommonConstant.obligatory, this.obligatory);
                }
                if (unique)
                {
                    Utils.AddChild(node, CommonConstant.unique, this.unique);
                }
                if (length > 0)
                {
                    Utils.AddChild(node, CommonConstant.length, this.length);
                }
            }
            else if (attrType == AttributeType.NAVIGATION)
            {
                // for NAVIGATION
                if (!string.IsNullOrEmpty(baseRelation))
                {
                    // An empty base relation is omitted rather than written as an empty element.
                    Utils.AddChild(node, CommonConstant.base_relation, baseRelation);
                }
                // The target type and the inverse name are always written, even when empty, unlike
                // the base relation and the occurrence limits.
                Utils.AddChild(node, CommonConstant.ref_to, refTo);
                if (!string.IsNullOrEmpty(minOccurs))
                {
                    Utils.AddChild(node, CommonConstant.min_occurs, minOccurs);
                }
                if (!string.IsNullOrEmpty(maxOccurs))
                {
                    Utils.AddChild(node, CommonConstant.max_occurs, maxOccurs);
                }
                Utils.AddChild(node, CommonConstant.inverse_name, inverseName);
            }
        }
        #endregion
    }
}
