/*
 * Abstract base for the model's entities: it gives each one a numeric id that is unique within the
 * process, a default name, descriptive metadata and external references, and saves and loads those
 * common fields as XML. The constructor takes the id from a shared static seed under a lock and
 * then raises a static creation event, so subscribers see each new entity. Subclasses override
 * SaveToXML and LoadFromXML, call the base version first, and use the protected helpers to keep
 * child lists and to convert them to and from space-separated id strings. The namespace prefix and
 * namespace manager used for reading are static, so they apply to all entities and must be set
 * before any load.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml;
using Common;
using System.Diagnostics;
using System.Text;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public abstract class AsamBaseEntity : IAsamEntity, IXmlSerializer
    {

        #region Events
        /// <summary>
        /// Static, so a handler attached through NewODSObjecteCreated fires for every entity of
        /// every subclass until it is removed.
        /// </summary>
        protected static event NewODSObjectCreatedEventHandler newODSObjectCreated = null;

        public static event NewODSObjectCreatedEventHandler NewODSObjecteCreated
        {
            add
            {
                newODSObjectCreated += value;
            }
            remove
            {
                newODSObjectCreated -= value;
            }
        }

        /// <summary>
        /// Called from the base constructor, so handlers receive the object before the derived
        /// constructor's body has run.
        /// </summary>
        protected static void OnNewODSObjecteCreated(AsamBaseEntity obj)
        {
            if (null != newODSObjectCreated)
            {
                newODSObjectCreated.Invoke(obj);
            }
        }
        #endregion

        protected string m_version = null;
        /// <summary>
        /// Defaults to midnight of the local date on which the entity is created.
        /// </summary>
        protected DateTime m_versionDate = DateTime.Today;
        protected string m_description = null;
        protected string m_mimeType = null;

        protected List<T_EXTERNALREFERENCE> m_extRefs = null;
        protected IInstanceAttributeAbstract[] m_instAttributes = null;

        protected string m_name = null;

        protected UInt64 m_nID = 0;
        protected UInt64 m_nObjectType = 0;
        /// <summary>
        /// Next id to hand out; it starts at 1, so a newly constructed entity gets id 1 or higher,
        /// and LoadFromXML raises it past any loaded id.
        /// </summary>
        protected static UInt64 m_nIDSeed = 1;
        protected static string namespacePrefix = string.Empty;
        protected static XmlNamespaceManager nsMgr = null;
        /// <summary>
        /// Filled by GetMimeType with the lower-cased base type name and then the lower-cased type
        /// name.
        /// </summary>
        protected static readonly string mimeTypeFormatString = "application/x-asam.{0}.{1}";

        /// <summary>
        /// Guards the seed increment so that constructors running at the same time get distinct
        /// ids.
        /// </summary>
        protected static object idLocker = new object();

        protected AsamBaseEntity()
        {
            lock (idLocker)
            {
                // Post-increment: the entity takes the current seed and the seed moves on, so a
                // seed of 5 gives id 5 and leaves the seed at 6.
                m_nID = m_nIDSeed++;
            }
            // Default name is the type name plus the id, for example AoUser_5; LoadFromXML
            // replaces it.
            m_name = string.Format("{0}_{1}", this.GetType().Name, m_nID);
            OnNewODSObjecteCreated(this);
        }


        #region properties
        /// <summary>
        /// Shared by all entities and by T_EXTERNALREFERENCE when reading XML, and passed to
        /// SelectSingleNode in LoadFromXML, so it must be set before any load.
        /// </summary>
        public static XmlNamespaceManager NsMgr
        {
            get
            {
                return nsMgr;
            }

            set
            {
                nsMgr = value;
            }
        }
        public static string NamespacePrefix
        {
            get
            {
                return namespacePrefix;
            }

            set
            {
                namespacePrefix = value;
            }
        }

        public UInt64 Id
        {
            get
            {
                return this.m_nID;
            }
        }

        public virtual string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public string Version
        {
            get
            {
                return m_version;
            }

            set
            {
                m_version = value;
            }
        }

        public DateTime VersionDate
        {
            get
            {
                return m_versionDate;
            }

            set
            {
                m_versionDate = value;
            }
        }

        public string Description
        {
            get
            {
                return m_description;
            }

            set
            {
                m_description = value;
            }
        }

        public string MimeType
        {
            get
            {
                // Computed lazily in long form on first read when no value is set; an empty result
                // is not kept, so GetMimeType runs again on every read.
                if (string.IsNullOrEmpty(m_mimeType))
                {
                    m_mimeType = GetMimeType(true);
                }
                return m_mimeType;
            }
            set
            {
                m_mimeType = value;
            }
        }
        public List<T_EXTERNALREFERENCE> ExternalReference
        {
            get
            {
                // Never returns null: the list is created on first read, so merely reading this
                // property allocates a list.
                if (null == m_extRefs)
                {
                    m_extRefs = new List<T_EXTERNALREFERENCE>();
                }
                return m_extRefs;
            }

            set
            {
                m_extRefs = value;
            }
        }

        public IInstanceAttributeAbstract[] InstanceAttributes
        {
            get
            {
                return this.m_instAttributes;
            }

            set
            {
                this.m_instAttributes = value;
            }
        }

        public UInt64 ObjectType
        {
            get
            {
                return this.m_nObjectType;
            }

            set
            {
                this.m_nObjectType = value;
            }
        }
        #endregion
        #region methods
        public virtual void SaveToXML(XmlNode node)
        {
            // Id and Name are always written; a null name is written as empty text.
            Utils.AddChild(node, CommonConstant.Id, Id, false);
            Utils.AddChild(node, CommonConstant.Name, (null == Name) ? string.Empty : Name, false);
            // Reading through the getter creates the list if it is missing; the wrapper element is
            // written only when at least one reference exists.
            if(null != ExternalReference && ExternalReference.Count > 0)
            {
                XmlNode ndRef = Utils.AddAndReturnChild(node, CommonConstant.ExternalReferences, string.Empty);
                foreach (T_EXTERNALREFERENCE extRef in ExternalReference)
                {
                    XmlNode ndRef1 = Utils.AddAndReturnChild(ndRef, CommonConstant.external_reference, string.Empty);
                    extRef.SaveToXML(ndRef1);
                }
            }
        }

        public virtual void LoadFromXML(XmlNode node)
        {
            string retStr = string.Empty;
            // Reads the stored id into m_nID, the field the constructor filled from the seed.
            Utils.ReadChild<UInt64>(node, CommonConstant.Id, NamespacePrefix, NsMgr, ref m_nID);
            // Moves the seed past the loaded id so that entities created later cannot reuse it:
            // loading id 40 while the seed is 12 sets the seed to 41, while loading id 7 leaves it
            // at 12.
            if (m_nIDSeed <= m_nID)
            {
                m_nIDSeed = m_nID + 1;
            }
            Utils.ReadChild<string>(node, CommonConstant.Name, NamespacePrefix, NsMgr, ref retStr);
            // fix up name for till special XML info that contains '\n' at the beginning.
            if (retStr.Contains("\n"))
            {
                retStr = retStr.Trim('\n');
            }
            // Goes through the virtual Name setter, so a subclass that overrides Name sees the
            // loaded value.
            Name = retStr;

            retStr = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.MimeType, NamespacePrefix, NsMgr, ref retStr);

            //extra external reference info
            try
            {
                // Looked up with the CommonConstant.prefixOds prefix rather than NamespacePrefix;
                // that prefix is resolved through the static NsMgr.
                XmlNode ndRef = node.SelectSingleNode(CommonConstant.prefixOds + CommonConstant.ExternalReferences, NsMgr);
                // Existing references are replaced only when the wrapper element has children;
                // otherwise the current list is kept unchanged.
                if (null != ndRef && ndRef.ChildNodes.Count > 0)
                {
                    if (null == m_extRefs)
                    {
                        m_extRefs = new List<T_EXTERNALREFERENCE>();
                    }
                    else
                    {
                        m_extRefs.Clear();
                    }
                    foreach (XmlNode ndRefSub in ndRef.ChildNodes)
                    {
                        // Skips whitespace, comment and any other non-element children.
                        if (ndRefSub.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        T_EXTERNALREFERENCE extRef = new T_EXTERNALREFERENCE();
                        extRef.LoadFromXML(ndRefSub);
                        m_extRefs.Add(extRef);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure while reading references is written to debug output and swallowed;
                // references added before the failure stay in the list.
                Debug.WriteLine(string.Format("Load From XML exception:"+e.Message));
            }                
        }
        /// <summary>
        /// Every overload treats description plus location as the key: if a reference with that
        /// pair already exists, nothing is added or updated, even when the other arguments differ.
        /// </summary>
        public virtual void AddExternalReference(string desp, string location)
        {
            if (null == m_extRefs)
            {
                m_extRefs = new List<T_EXTERNALREFERENCE>();
            }
            bool bFound = false;
            foreach (T_EXTERNALREFERENCE exRef in m_extRefs)
            {
                if (exRef.Description == desp && exRef.Location == location)
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                T_EXTERNALREFERENCE extRef = new T_EXTERNALREFERENCE();
                extRef.Description = desp;
                extRef.Location = location;
                m_extRefs.Add(extRef);
            }
        }
        /// <summary>
        /// On a new reference this form also sets the view type, the index range and the marker
        /// flag.
        /// </summary>
        public virtual void AddExternalReference(string desp, string location, string viewtype, long firstIndex, long lastIndex, bool isMarkerValid)
        {
            if (null == m_extRefs)
            {
                m_extRefs = new List<T_EXTERNALREFERENCE>();
            }
            bool bFound = false;
            foreach (T_EXTERNALREFERENCE exRef in m_extRefs)
            {
                if (exRef.Description == desp && exRef.Location == location)
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                T_EXTERNALREFERENCE extRef = new T_EXTERNALREFERENCE();
                extRef.Description = desp;
                extRef.Location = location;
                extRef.IsMarkerValid = isMarkerValid;
                extRef.ViewType = viewtype;
                extRef.FirstIndex = firstIndex;
                extRef.LastIndex = lastIndex;
                m_extRefs.Add(extRef);
            }
        }
        /// <summary>
        /// Same as the previous form, and also sets the frame index on a new reference.
        /// </summary>
        public virtual void AddExternalReference(string desp, string location, string viewtype, long firstIndex, long lastIndex, bool isMarkerValid, int frameIndex)
        {
            if (null == m_extRefs)
            {
                m_extRefs = new List<T_EXTERNALREFERENCE>();
            }
            bool bFound = false;
            foreach (T_EXTERNALREFERENCE exRef in m_extRefs)
            {
                if (exRef.Description == desp && exRef.Location == location)
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                T_EXTERNALREFERENCE extRef = new T_EXTERNALREFERENCE();
                extRef.Description = desp;
                extRef.Location = location;
                extRef.IsMarkerValid = isMarkerValid;
                extRef.ViewType = viewtype;
                extRef.FirstIndex = firstIndex;
                extRef.LastIndex = lastIndex;
                extRef.FrameIndex = frameIndex;
                m_extRefs.Add(extRef);
            }
        }
        /// <summary>
        /// Fullest form: marker, range and frame fields plus font and colour settings, with colours
        /// given as ARGB integers.
        /// </summary>
        public virtual void AddExternalReference(string desp, string location, string viewtype, long firstIndex, long lastIndex, bool isMarkerValid, int frameIndex,
        int nFontColor, string family, bool isBold, bool isItalic, bool isUnderline, float fontSize, int nBackColor, string rawText)
        {
            if (null == m_extRefs)
            {
                m_extRefs = new List<T_EXTERNALREFERENCE>();
            }
            bool bFound = false;
            foreach (T_EXTERNALREFERENCE exRef in m_extRefs)
            {
                if (exRef.Description == desp && exRef.Location == location)
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                T_EXTERNALREFERENCE extRef = new T_EXTERNALREFERENCE();
                extRef.Description = desp;
                extRef.Location = location;
                extRef.IsMarkerValid = isMarkerValid;
                extRef.ViewType = viewtype;
                extRef.FirstIndex = firstIndex;
                extRef.LastIndex = lastIndex;
                extRef.FrameIndex = frameIndex;
                extRef.FontColorArgb = nFontColor;
                extRef.Family = family;
                extRef.IsBold = isBold;
                extRef.IsItalic = isItalic;
                extRef.IsUnderline = isUnderline;
                extRef.FontSize = fontSize;
                extRef.RawText = rawText;
                extRef.BackColorArgb = nBackColor;

                m_extRefs.Add(extRef);
            }
        }
        /// <summary>
        /// Text-styling form without view or index arguments; a new reference keeps the constructor
        /// defaults for those, that is -1 indexes, an empty view type and no marker.
        /// </summary>
        public virtual void AddExternalReference(string desp, string location, int nFontColor, string family, bool isBold, bool isItalic, bool isUnderline, float fontSize, int nBackColor, string rawText)
        {
            if (null == m_extRefs)
            {
                m_extRefs = new List<T_EXTERNALREFERENCE>();
            }
            bool bFound = false;
            foreach (T_EXTERNALREFERENCE exRef in m_extRefs)
            {
                if (exRef.Description == desp && exRef.Location == location)
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                T_EXTERNALREFERENCE extRef = new T_EXTERNALREFERENCE();
                extRef.Description = desp;
                extRef.Location = location;
                extRef.FontColorArgb = nFontColor;
                extRef.Family = family;
                extRef.IsBold = isBold;
                extRef.IsItalic = isItalic;
                extRef.IsUnderline = isUnderline;
                extRef.FontSize = fontSize;
                extRef.RawText = rawText;
                extRef.BackColorArgb = nBackColor;

                m_extRefs.Add(extRef);
            }
        }

        protected string TrimUnitString(string origUnit)
        {
            if (string.IsNullOrEmpty(origUnit))
            {
                return origUnit;
            }
            return origUnit;
        }

        /// <summary>
        /// Joins each item's Id with single spaces, so items with ids 3, 7 and 12 give "3 7 12",
        /// and a null collection gives empty text. Every item must be an AsamBaseEntity because the
        /// result of the cast is dereferenced.
        /// </summary>
        protected string BuildIDListString(ICollection items)
        {
            if (null == items)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (Object obj in items)
            {
                sb.Append((obj as AsamBaseEntity).Id);
                sb.Append(" ");
            }
            // TrimEnd drops the space left after the last id.
            return sb.ToString().TrimEnd();
        }
        /// <summary>
        /// Inverse of BuildIDListString: it splits on spaces, drops empty pieces and skips any
        /// token that is not a valid unsigned 64-bit number, so "3 x 7" yields 3 and 7. The
        /// argument must not be null.
        /// </summary>
        protected List<UInt64> ParseIDListString(string str)
        {
            string[] idStr = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<UInt64> Idlist = new List<UInt64>();
            foreach (string ids in idStr)
            {

                UInt64 id;
                if (UInt64.TryParse(ids, out id))
                {
                    Idlist.Add(id);
                }
            }
            return Idlist;
        }
        /// <summary>
        /// Appends each item's string form followed by the separator; the final TrimEnd removes
        /// only trailing whitespace, so with ", " as the separator the text "1, 2, " ends as "1,
        /// 2,".
        /// </summary>
        protected string BuildListString(ICollection items, string str_split)
        {
            if (null == items)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (Object obj in items)
            {
                sb.Append(obj);
                sb.Append(str_split);
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Splits on any single character of str_split, not on the whole string, and converts each
        /// piece with Convert.ChangeType, which throws if a piece cannot be converted to T.
        /// </summary>
        protected List<T> ParseListString<T>(string str, string str_split)
        {
            string[] objStr = str.Split(str_split.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            List<T> objlist = new List<T>();
            foreach (string s in objStr)
            {

                var obj = (T)Convert.ChangeType(s, typeof(T));
                objlist.Add(obj);
            }
            return objlist;
        }
        /// <summary>
        /// Returns true only when val was added. It rejects null and values already present by
        /// Equals, so an entity of the same type and id counts as present. The list is passed by
        /// ref because it is created on the first add.
        /// </summary>
        protected bool AddChildInstance<T>(ref List<T> collection, T val)
        {
            if(null == val)
            {
                return false;
            }
            if(null!= collection && !collection.Contains(val))
            {
                collection.Add(val);
                return true;
            }
            else if (null == collection)
            {
                collection = new List<T>();
                collection.Add(val);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false for null, a missing list or a value not in the list; List.Remove removes
        /// only the first match.
        /// </summary>
        protected bool RemoveChildInstance<T>(ref List<T> collection, T val)
        {
            if (null == val)
            {
                return false;
            }
            if (null != collection && collection.Contains(val))
            {
                collection.Remove(val);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The index must be within 0 to Count-1; any other index, or a null list, returns false
        /// instead of throwing.
        /// </summary>
        protected bool RemoveChildInstanceAt<T>(ref List<T> collection, int index)
        {
            if (null != collection && collection.Count > index && index >= 0)
            {
                collection.RemoveAt(index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks only the immediate base type: if its lower-cased name contains "ao", it builds
        /// the MIME type, otherwise it returns empty text. For AoUnitUnderTestPart the long form is
        /// "application/x-asam.aounitundertestabstract.aounitundertestpart" and the short form is
        /// "aounitundertestpart".
        /// </summary>
        protected virtual string GetMimeType(bool isLongFormat)
        {
            string mimeType = this.GetType().Name.ToLower();
            string baseType = this.GetType().BaseType.Name.ToLower();
            string retType = string.Empty;
            if (baseType.IndexOf("ao") > -1)
            {
                if (isLongFormat)
                {
                    retType = string.Format(mimeTypeFormatString, baseType, mimeType);
                }
                else
                {
                    retType = mimeType;
                }
            }
            return retType;
        }
        #endregion
        #region override method
        /// <summary>
        /// Two entities are equal when they are the same object, or when they have the same runtime
        /// type and the same Id; List.Contains in the child-list helpers relies on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;

            if (obj == this)
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return ((obj as AsamBaseEntity).Id == this.Id);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Returns Name, which is null if it was set to null.
        /// </summary>
        public override string  ToString()
 	    {
		    return Name;
	    }
        #endregion
    }
}
