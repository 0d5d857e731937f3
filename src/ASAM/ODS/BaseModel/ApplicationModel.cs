/*
 * Holds an application model as lists of enumerations and elements, where each element carries
 * attributes and relation attributes, and maps it to and from XML. Saving creates one child node
 * per item and lets the item fill it. Loading reads the same child names back into new objects,
 * and an item read from XML replaces any existing item with the same name, so a file can overlay a
 * model a subclass built in IntializeModel. Enumeration items are not copied from the file; they
 * are checked against a .NET enum found by name, and loading fails on a mismatch.
 */
using ASAM.ODS.BaseModel;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ASAM.ODS.BaseModel
{
    using CommonConstant = Common.CommonConstant;
    using Utils = Common.Utils;

    /// <summary>
    /// Subclasses fill the model, usually through CreateElement and CreateEnum, which register each
    /// new item as they create it.
    /// </summary>
    public abstract class ApplicationModel : Common.IXmlSerializer
    {
        protected System.Collections.Generic.List<ApplicationEnumeration> enumerations;
        protected System.Collections.Generic.List<ApplicationElement> elements;

        public abstract bool IntializeModel();

        public System.Collections.Generic.List<ApplicationEnumeration> ApplicationEnumberations
        {
            get
            {
                return this.enumerations;
            }
            set
            {
                this.enumerations = value;
            }
        }

        public System.Collections.Generic.List<ApplicationElement> ApplicationElements
        {
            get
            {
                return this.elements;
            }
            set
            {
                this.elements = value;
            }
        }

        /// <summary>
        /// Both lists start empty rather than null, so SaveToXML can iterate them right away. The
        /// Add methods still handle null, because the public setters accept null.
        /// </summary>
        public ApplicationModel()
        {
            this.elements = new System.Collections.Generic.List<ApplicationElement>();
            this.enumerations = new System.Collections.Generic.List<ApplicationEnumeration>();
        }

        /// <summary>
        /// Enumerations are written before elements. Each one goes into its own child node, which
        /// the item fills itself.
        /// </summary>
        public void SaveToXML(XmlNode node)
        {
            foreach (ApplicationEnumeration enumeration in ApplicationEnumberations)
            {
                System.Xml.XmlNode vNode = Utils.AddAndReturnChild(node, CommonConstant.application_enumeration,"");
                enumeration.SaveToXML(vNode);
            }
            foreach (ApplicationElement element in this.elements)
            {
                System.Xml.XmlNode appElementNode = Utils.AddAndReturnChild(node, CommonConstant.application_element,"");
                element.SaveToXML(appElementNode); 
            }
        }

        /// <summary>
        /// SelectNodes with a bare name picks direct child elements of that name. Both loops remove
        /// existing items with the same Name before adding, so with an element named "Test" already
        /// built in code, a file entry named "Test" replaces it instead of sitting next to it.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            System.Xml.XmlNodeList diffenums = node.SelectNodes(CommonConstant.application_enumeration);
            if (diffenums != null)
            {
                foreach(System.Xml.XmlNode item in diffenums)
                {
                    ApplicationEnumeration enumeration = new ApplicationEnumeration();
                    // This throws when the enumeration does not match its .NET enum, which aborts
                    // the rest of the load.
                    enumeration.LoadFromXML(item);
                    if (this.enumerations != null)
                        this.enumerations.RemoveAll(e => e.Name == enumeration.Name);
                    this.AddEnumeration(enumeration);
                }
            }
                
                
            System.Xml.XmlNodeList diffElements = node.SelectNodes(CommonConstant.application_element);
            if (diffElements != null)
            {
                foreach (System.Xml.XmlNode item in diffElements)
                {
                    ApplicationElement aEle = new ApplicationElement();
                    aEle.LoadFromXML(item);
                    if (this.elements != null)
                        this.elements.RemoveAll(e => e.Name == aEle.Name);
                    this.AddElement(aEle);
                }
            }
        }

        /// <summary>
        /// Creates the list on demand if a caller set it to null. Contains uses reference equality
        /// here, since ApplicationElement does not override Equals, so two distinct elements with
        /// the same name are both kept; only LoadFromXML removes duplicates by name.
        /// </summary>
        public void AddElement(ApplicationElement element)
        {
            if (this.elements == null)
            {
                this.elements = new List<ApplicationElement>();
            }
            if (!this.elements.Contains(element))
                this.elements.Add(element);
        }

        /// <summary>
        /// Same rules as AddElement: the list is created if null, and only the very same instance
        /// is skipped.
        /// </summary>
        public void AddEnumeration(ApplicationEnumeration enumeration)
        {
            if (this.enumerations == null)
            {
                this.enumerations = new List<ApplicationEnumeration>();
            }

            if (!this.enumerations.Contains(enumeration))
                this.enumerations.Add(enumeration);
        }
        
        /// <summary>
        /// Builds an element, registers it in the model and returns it so the caller can add
        /// attributes.
        /// </summary>
        protected ApplicationElement CreateElement(string name, string baseType)
        {
            ApplicationElement element = new ApplicationElement();
            element.Name = name;
            // Type.GetType resolves only names it can find, typically namespace-qualified ones.
            // When it returns null the raw text is kept in BaseTypeString, and SaveToXML writes
            // that text instead.
            Type type = System.Type.GetType(baseType);
            if (type!=null)
            {
                element.BaseType = type;
            }
            else
            {
                element.BaseTypeString = baseType;
            }
            this.AddElement(element);
            return element;
        }
        /// <summary>
        /// Copies every member of the given .NET enum into the new enumeration and registers it. If
        /// the type is not an enum, Items ends up null.
        /// </summary>
        protected ApplicationEnumeration CreateEnum(string name, System.Type enumType)
        {
            ApplicationEnumeration enumeration = new ApplicationEnumeration();
            enumeration.Name = name;
            enumeration.Items = this.GetEnumItems(enumType);
            this.AddEnumeration(enumeration);

            return enumeration;
        }

        /// <summary>
        /// Returns null for a non-enum type. Otherwise it pairs names and values by index, for
        /// example enum { A = 0, B = 5 } gives items ("A","0") and ("B","5").
        /// </summary>
        private System.Collections.Generic.List<EnumerationItem> GetEnumItems(System.Type enumType)
        {
            System.Collections.Generic.List<EnumerationItem> enumItems;
            if (enumType.IsEnum)
            {
                enumItems = new System.Collections.Generic.List<EnumerationItem>();
                System.Array values = System.Enum.GetValues(enumType);
                string[] names = System.Enum.GetNames(enumType);
                if (values.Length == names.Length)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        EnumerationItem item = new EnumerationItem();
                        item.Name = names[i];
                        // The boxed value is unboxed straight to int, so the enum's underlying
                        // type must be int.
                        item.Value = ((int)values.GetValue(i)).ToString();
                        enumItems.Add(item);

                    }
                    return enumItems;
                }
                return null;

            }
            else
            {
                return null;
            }
            
            
        }
    }

    /// <summary>
    /// One name/value pair of an enumeration, written as two child nodes.
    /// </summary>
    public class EnumerationItem : Common.IXmlSerializer
    {
        /// <summary>
        /// Name and Value are fields rather than properties because LoadFromXML passes them by ref
        /// to ReadChild.
        /// </summary>
        public string Name;
        public string Value;
        public EnumerationItem()
        {
            this.Name = string.Empty;
            this.Value = string.Empty;
        }

        public void SaveToXML(XmlNode node)
        {
            Common.Utils.AddChild(node, CommonConstant.name, this.Name,false);
            Common.Utils.AddChild(node, CommonConstant.value, this.Value, false);
        }

        public void LoadFromXML(XmlNode node)
        {
            Common.Utils.ReadChild(node, CommonConstant.name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.Name);
            Common.Utils.ReadChild(node, CommonConstant.value, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.Value);
        }
    }
   
    /// <summary>
    /// A named enumeration whose items mirror the members of a .NET enum.
    /// </summary>
    public class ApplicationEnumeration : Common.IXmlSerializer
    {
        private string name;
        private System.Collections.Generic.List<EnumerationItem> items;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public System.Collections.Generic.List<EnumerationItem> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                this.items = value;
            }
        }
        
        public ApplicationEnumeration()
        {
            this.name = string.Empty;
            this.items = new System.Collections.Generic.List<EnumerationItem>();
        }
        
        public void SaveToXML(XmlNode node)
        {
            Utils.AddChild(node, CommonConstant.name, this.name, false);
            
            foreach(EnumerationItem item in this.items)
            {
                System.Xml.XmlNode enumItemNode = Utils.AddAndReturnChild(node, CommonConstant.item, "");
                item.SaveToXML(enumItemNode);
            }
        }

        /// <summary>
        /// Only the name is read directly. The items are filled in as a side effect of
        /// ValidateEnumType, and any mismatch ends the load with an exception.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            Utils.ReadChild(node, CommonConstant.name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref name);
            // The .NET enum is looked up by prefixing CommonConstant.EnumNS to the name read from
            // XML.
            System.Type type = System.Type.GetType(CommonConstant.EnumNS + name);
            if (!ValidateEnumType(type, node))
            {
                throw new System.Exception("Invalidate Enum type");
            }
        }

        /// <summary>
        /// Creates the list if it is null and skips only the same instance, because EnumerationItem
        /// does not override Equals.
        /// </summary>
        public void AddItem(EnumerationItem item)
        {
            if (items == null)
            {
                this.items = new List<EnumerationItem>();
            }
            if(!items.Contains(item))
                this.items.Add(item);
        }

        /// <summary>
        /// Walks the item nodes in document order and compares the i-th item with the i-th enum
        /// name and value. For enum { Red = 0, Green = 1 }, the items (Red,0),(Green,1) pass and
        /// both are added; an item (Green,1) in first place returns false. Items that matched
        /// before a mismatch stay added.
        /// </summary>
        private bool ValidateEnumType(System.Type t, XmlNode node)
        {
            System.Xml.XmlNodeList itemNodes = node.SelectNodes(CommonConstant.item);
            string[] names =  System.Enum.GetNames(t);
            System.Array values = System.Enum.GetValues(t);
            int i = 0;
            foreach(System.Xml.XmlNode itemNode in itemNodes)
            {
                EnumerationItem item = new EnumerationItem();
                string expectedName, expectedValue;
                expectedName = expectedValue = string.Empty;
                // This index assumes the XML has no more items than the enum has members.
                string actualName = names[i];
                int actualValue = (int)values.GetValue(i);
                Common.Utils.ReadChild(itemNode, CommonConstant.name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref expectedName);
                Common.Utils.ReadChild(itemNode, CommonConstant.value, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref expectedValue);
                // Values are compared as decimal text, so "01" does not match 1.
                if (expectedName != actualName || actualValue.ToString() != expectedValue)
                {
                    return false;
                }
                item.Name = expectedName;
                item.Value = expectedValue;
                this.AddItem(item);
                i++;
            }
            return true;
        }
    }

    /// <summary>
    /// A model element with a name, a base type, attributes and relation attributes.
    /// </summary>
    public class ApplicationElement : Common.IXmlSerializer
    {
        private string name ;
        private System.Type baseType ;
        /// <summary>
        /// This holds the base type name when no System.Type could be resolved, and a copy of the
        /// resolved type's short name otherwise.
        /// </summary>
        private string baseTypeString;
        private System.Collections.Generic.List<ApplicationAttribute> attributes ;
        private System.Collections.Generic.List<ApplicationRelationAttribute> relationAttributes;

        public string Name
        {
            get
            {
                return this.name ;
            }
            set
            {
                this.name = value;
            }
        }
        public System.Type BaseType 
        {
            get
            {
                return this.baseType;
            }
            set
            {
                this.baseType = value;
                // Assigning a type keeps BaseTypeString in step with its short Name. Assigning
                // null leaves the old string, which SaveToXML then falls back to.
                if (this.baseType != null)
                {
                    this.baseTypeString = this.baseType.Name;
                }
            }
        }

        public string BaseTypeString
        {
            get
            {
                return this.baseTypeString;
            }
            set
            {
                this.baseTypeString = value;
            }
        }
        
        public System.Collections.Generic.List<ApplicationAttribute> Attributes
        {
            get
            {
                return this.attributes ;
            }
            set
            {
                this.attributes = value;
            }
        }

        public System.Collections.Generic.List<ApplicationRelationAttribute> RelationAttributes
        {
            get
            {
                return this.relationAttributes;
            }
            set
            {
                this.relationAttributes = value;
            }
        }

        /// <summary>
        /// Every new element starts with three default attributes: Id, which is obligatory, plus
        /// Name and MimeType. Loaded attributes with the same names replace these in LoadFromXML.
        /// </summary>
        public ApplicationElement()
        {
            this.name = string.Empty;
            this.relationAttributes = new System.Collections.Generic.List<ApplicationRelationAttribute>();
            this.attributes = new System.Collections.Generic.List<ApplicationAttribute>();
            ApplicationAttribute attr = new ApplicationAttribute();
            ///// default attribute;
            attr.Name = CommonConstant.Id;
            attr.BaseAttribute = CommonConstant.id;
            attr.Obligatory = true;
            this.AddAttribute(attr);
            attr = new ApplicationAttribute();
            attr.Name = CommonConstant.Name;
            attr.BaseAttribute = CommonConstant.name;
            this.AddAttribute(attr);
            attr = new ApplicationAttribute();
            attr.Name = CommonConstant.MimeType;
            attr.BaseAttribute = CommonConstant.mime_type;
            this.AddAttribute(attr);
        }

        /// <summary>
        /// The base type is required: the resolved type's Name comes first, then the raw string,
        /// and with neither the method throws after the name node has already been written.
        /// </summary>
        public void SaveToXML(XmlNode node)
        {
            Utils.AddChild(node, CommonConstant.name, this.name,false);
            if (this.baseType != null)
            {
                Utils.AddChild(node, CommonConstant.basetype, this.baseType.Name, false);
            }
            else
                if (!string.IsNullOrEmpty(this.baseTypeString))
                {
                    Utils.AddChild(node, CommonConstant.basetype, this.baseTypeString, false);
                }
                else
                {
                    throw new System.Exception("Invalidate base type");
                }
          
            foreach (ApplicationAttribute attr in attributes)
            {
                System.Xml.XmlNode appAttrNode = Utils.AddAndReturnChild(node, CommonConstant.application_attribute,"");
                attr.SaveToXML(appAttrNode); 
            }
            foreach (ApplicationRelationAttribute rel in relationAttributes)
            {
                System.Xml.XmlNode appRelAttrNode = Utils.AddAndReturnChild(node, CommonConstant.relation_attribute,"");
                rel.SaveToXML(appRelAttrNode);
            }
        }

        /// <summary>
        /// An empty or missing basetype leaves the current base type untouched.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            Utils.ReadChild(node, CommonConstant.name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref name);

            string basetypeName = string.Empty;
            Utils.ReadChild(node, CommonConstant.basetype, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref basetypeName);
            if (!string.IsNullOrEmpty(basetypeName))
            {
                System.Type t = System.Type.GetType(basetypeName);
                if (t != null)
                {
                    // This sets the field directly, bypassing the property, so BaseTypeString
                    // keeps whatever it held before.
                    this.baseType = t;
                }
                else
                {
                    this.baseTypeString = basetypeName;
                }
            }
            // Attributes replace existing ones by name, including the three defaults from the
            // constructor.
            System.Xml.XmlNodeList attrsNodes = node.SelectNodes(CommonConstant.application_attribute);
            if (attrsNodes != null)
            {
                foreach (System.Xml.XmlNode item in attrsNodes)
                {
                    ApplicationAttribute attribute = new ApplicationAttribute();
                    attribute.LoadFromXML(item);
                    if (this.attributes != null)
                        this.attributes.RemoveAll(a => a.Name == attribute.Name);
                    this.AddAttribute(attribute);
                }
            }

            // Relations are appended without any match by name, so loading into an element that
            // already has relations keeps the old ones as well.
            System.Xml.XmlNodeList relNodes = node.SelectNodes(CommonConstant.relation_attribute);
            if (relNodes != null)
            {
                foreach (System.Xml.XmlNode item in relNodes)
                {
                    ApplicationRelationAttribute relation = new ApplicationRelationAttribute();
                    relation.LoadFromXML(item);
                    this.AddRelation(relation);
                }
            }
        }

        /// <summary>
        /// Creates the list if null and skips only the same instance, since duplicates by name are
        /// handled by the caller.
        /// </summary>
        public void AddAttribute(ApplicationAttribute attr)
        {
            if (attributes == null)
            {
                attributes = new List<ApplicationAttribute>();
            }
            if (!this.attributes.Contains(attr))
                this.attributes.Add(attr);
        }

        public void AddRelation(ApplicationRelationAttribute relation)
        {
            if (relationAttributes == null)
            {
                relationAttributes = new List<ApplicationRelationAttribute>();
            }
            if (!this.relationAttributes.Contains(relation))
                this.relationAttributes.Add(relation);
        }
    }

    /// <summary>
    /// A single element attribute. It either points to a base attribute or carries its own data
    /// type, and SaveToXML writes only one of the two.
    /// </summary>
    public class ApplicationAttribute : Common.IXmlSerializer
    {
        private string name ;
        private string baseAttribute;

        
        private Common._DataType dataType;
        private System.Type enumType;
        private string enumTypeString;
  
        private bool bAutoGenerate ;
        private bool bObligatory ;
        private bool bUnique ;
        private ulong length ;

        public string Name
        {
            get
            {
                return this.name ;
            }
            set
            {
                this.name = value;
            }
        }

        public string BaseAttribute
        {
            get
            {
                return this.baseAttribute;
            }
            set
            {
                this.baseAttribute = value;
            }
        }

        public Common._DataType DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                this.dataType = value;
            }
        }
        public System.Type EnumType
        {
            get
            {
                return this.enumType;
            }
            set
            {
                this.enumType = value;
                if (this.enumType != null)
                {
                    this.enumTypeString = this.enumType.Name;
                }
            }
        }
        public string EnumTypeString
        {
             get
             {
                 return this.enumTypeString;
             }
             set
             {
                 this.enumTypeString = value;
             }
        }
        public bool AutoGenerate
        {
            get
            {
                return this.bAutoGenerate;
            }
            set
            {
                this.bAutoGenerate = value;
            }
        }
        public bool Obligatory
        {
            get
            {
                return this.bObligatory;
            }
            set
            {
                this.bObligatory = value;
            }
        }
        public bool Unique
        {
            get
            {
                return this.bUnique;
            }
            set
            {
                this.bUnique = value;
            }
        }
        public ulong Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }
        
        public ApplicationAttribute()
        {

        }

        /// <summary>
        /// This constructor is for attributes derived from a base attribute, where the data type
        /// stays at its default.
        /// </summary>
        public ApplicationAttribute(string name, string baseAttr, bool obligatory)
        {
            this.name = name;
            this.baseAttribute = baseAttr;
            this.bObligatory = obligatory;
        }

        public ApplicationAttribute(string name, Common._DataType dataType, bool obligatory)
        {
            this.name = name;
            this.dataType = dataType;
            this.bObligatory = obligatory;
        }

        /// <summary>
        /// This constructor is for enum-typed attributes. enumType must not be null, since its Name
        /// is read here.
        /// </summary>
        public ApplicationAttribute(string name, System.Type enumType, bool obligatory)
        {
            this.name = name;
            this.dataType = Common._DataType._DT_ENUM;
            this.enumType = enumType;
            this.enumTypeString = enumType.Name;
            this.bObligatory = obligatory;
        }

        /// <summary>
        /// The data type starts from _DT_UNKNOWN before the datatype child is read.
        /// </summary>
        public virtual void LoadFromXML(XmlNode node)
        {
            Utils.ReadChild(node, CommonConstant.name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.name);
            string enumName = string.Empty;
            Utils.ReadChild(node, CommonConstant.base_attribute, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.baseAttribute);
            this.dataType = Common._DataType._DT_UNKNOWN;
            Utils.ReadChild(node, CommonConstant.datatype, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.dataType);
            Utils.ReadChild(node, CommonConstant.enumeration_type, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref enumName);
            if (!string.IsNullOrEmpty(enumName))
            {
                // As in ApplicationEnumeration, the enum name is resolved under
                // CommonConstant.EnumNS. If the lookup fails, the raw name is kept so SaveToXML
                // can still write it.
                System.Type t = System.Type.GetType(CommonConstant.EnumNS + enumName);
               
                if (t != null)
                {
                    this.enumType = t;
                }
                else
                {
                    this.enumTypeString = enumName;
                }
            }
            Utils.ReadChild(node, CommonConstant.autogenerate, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.bAutoGenerate);
            Utils.ReadChild(node, CommonConstant.obligatory, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.bObligatory);
            Utils.ReadChild(node, CommonConstant.unique, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.bUnique);
            Utils.ReadChild(node, CommonConstant.length, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.length);
        }
        /// <summary>
        /// A non-empty base attribute suppresses datatype and enumeration_type entirely. The flags
        /// are written only when true, and length only when non-zero, so an attribute with all
        /// defaults yields just name and datatype.
        /// </summary>
        public virtual void SaveToXML(XmlNode node)
        {
            Utils.AddChild(node, CommonConstant.name, this.name, false);
            if (!string.IsNullOrEmpty(this.baseAttribute))
            {
                Utils.AddChild(node, CommonConstant.base_attribute, this.baseAttribute, false);
            }
            else
            {
                Utils.AddChild(node, CommonConstant.datatype, this.dataType, false);
                if (this.dataType == Common._DataType._DT_ENUM)
                {
                    // The resolved enum type's Name is preferred over the stored string.
                    Utils.AddChild(node, CommonConstant.enumeration_type, this.enumType != null ? this.enumType.Name : this.enumTypeString, false);
                }
            }
            if (this.bAutoGenerate)
            {
                Utils.AddChild(node, CommonConstant.autogenerate, this.bAutoGenerate, false);
            }
            if (this.bObligatory)
            {
                Utils.AddChild(node, CommonConstant.obligatory, this.bObligatory, false);
            }
            if (this.bUnique)
            {
                Utils.AddChild(node, CommonConstant.unique, this.bUnique, false);
            }
            if (this.length != 0)
            {
                Utils.AddChild(node, CommonConstant.length, this.length, false);
            }
        }
    }

    /// <summary>
    /// A relation from one element to the element named in RefTo. The occurrence bounds are objects
    /// so they can hold either an int or text.
    /// </summary>
    public class ApplicationRelationAttribute : Common.IXmlSerializer
    {
        private string name;
        private string refTo;
        private string baseRelation;

        /// <summary>
        /// Both bounds stay null until they are set or loaded, and a null bound is left out of the
        /// XML.
        /// </summary>
        private object minOccurs;
        private object maxOccurs;
        private string inverseName;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string RefTo
        {
            get
            {
                return this.refTo;
            }
            set
            {
                this.refTo = value;
            }
        }

        public string BaseRelation
        {
            get
            {
                return this.baseRelation;
            }
            set
            {
                this.baseRelation = value;
            }
        }
        public object MinOccurs
        {
            get
            {
                return this.minOccurs;
            }
            set
            {
                this.minOccurs = value;
            }
        }
        
        public object MaxOccurs
        {
            get
            {
                return this.maxOccurs;
            }
            set
            {
                this.maxOccurs = value;
            }
        }

        public string InverseName
        {
            get
            {
                return this.inverseName;
            }
            set
            {
                this.inverseName = value;
            }
        }

        public ApplicationRelationAttribute()
        {

        }

        public ApplicationRelationAttribute(string name, string refto, string baseRelation, string inverseName)
        {
            this.name = name;
            this.refTo = refto;
            this.baseRelation = baseRelation;
            this.inverseName = inverseName;
        }
        public ApplicationRelationAttribute(string name, string refto, string baseRelation, string inverseName, object minOccurs, object maxOccurs)
            : this(name, refto, baseRelation, inverseName)
        {   
            this.minOccurs = minOccurs;
            this.maxOccurs = maxOccurs;
        }

        /// <summary>
        /// The local value is reused as a buffer for both occurrence bounds.
        /// </summary>
        public virtual void LoadFromXML(XmlNode node)
        {
            Utils.ReadChild(node, CommonConstant.name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.name);
            string value = string.Empty;
            Utils.ReadChild(node, CommonConstant.ref_to, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.refTo);
            Utils.ReadChild(node, CommonConstant.base_relation, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.baseRelation);
            Utils.ReadChild(node, CommonConstant.min_occurs, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref value);
            int val;
            // Only a numeric min_occurs is stored, as an int, and the buffer is cleared then.
            // Non-numeric text leaves minOccurs unchanged and stays in the buffer when max_occurs
            // is read.
            if (int.TryParse(value, out val))
            {
                this.minOccurs = val;
                value = string.Empty;
            }
            Utils.ReadChild(node, CommonConstant.max_occurs, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref value);
            // A numeric max_occurs is stored as an int, for example "1" gives 1. Any other
            // non-empty text is kept as a string.
            if (!string.IsNullOrEmpty(value))
            {
                if (int.TryParse(value, out val))
                    this.maxOccurs = val;
                else
                    this.maxOccurs = value;
            }
            Utils.ReadChild(node, CommonConstant.inverse_name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.inverseName);
        }
        /// <summary>
        /// name, ref_to and inverse_name are always written. base_relation and both bounds are
        /// written only when set.
        /// </summary>
        public virtual void SaveToXML(XmlNode node)
        {
            Utils.AddChild(node, CommonConstant.name, this.name, false);
            Utils.AddChild(node, CommonConstant.ref_to, this.refTo, false);
            
            if (!string.IsNullOrEmpty(this.baseRelation))
            {
                Utils.AddChild(node, CommonConstant.base_relation, this.baseRelation, false);
            }

            if (this.minOccurs != null)
            {
                Utils.AddChild(node, CommonConstant.min_occurs, this.minOccurs, false);
            }
            if (this.maxOccurs != null)
            {
                Utils.AddChild(node, CommonConstant.max_occurs, this.maxOccurs, false);
            }
            Utils.AddChild(node, CommonConstant.inverse_name, this.inverseName, false);
        }
    }
}
