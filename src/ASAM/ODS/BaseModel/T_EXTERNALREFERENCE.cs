/*
 * Holds one external reference attached to an entity: a described location, plus an optional view,
 * index range, frame, name and value, and text styling such as font and colours. The constructor
 * sets sentinel defaults, and SaveToXML uses them to decide what to write. Empty strings and
 * negative indexes are left out, while the styling fields are always written. LoadFromXML reads
 * each field back using the namespace settings held statically on AsamBaseEntity, so those must be
 * set before loading.
 */
using System;

using System.Xml;
using Common;
using System.Drawing;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class T_EXTERNALREFERENCE : IXmlSerializer
    {
        /// <summary>
        /// Together with Location, forms the key that AsamBaseEntity.AddExternalReference uses to
        /// detect duplicates.
        /// </summary>
        public string Description;
        public string MimeType;
        public string Location;
        public string ViewType;
        /// <summary>
        /// -1 marks an index as unset; only non-negative values are saved.
        /// </summary>
        public Int64 FirstIndex;
        public Int64 LastIndex;
        public bool IsMarkerValid;

        public int FrameIndex;
        public string Name;
        public string Value;
        public string RawText;
        /// <summary>
        /// Colours are stored as ARGB integers, as returned by Color.ToArgb.
        /// </summary>
        public int FontColorArgb;
        public int BackColorArgb;
        public float FontSize;
        public string Family;
        public bool IsBold;
        public bool IsItalic;
        public bool IsUnderline;
        public T_EXTERNALREFERENCE()
        {
            Location = MimeType = Description = ViewType = string.Empty;
            // -1 means unset, both for these indexes and for FrameIndex below.
            FirstIndex = LastIndex = -1;
            IsMarkerValid = false;
            FrameIndex = -1;
            RawText = string.Empty;
            IsBold = false;
            IsItalic = false;
            IsUnderline = false;
            FontColorArgb = Color.Black.ToArgb();
            // Default colours are black text on a green background.
            BackColorArgb = Color.Green.ToArgb();
            // Windows' default GUI font (SystemFonts.DefaultFont there), fixed on every system.
            Family = "Microsoft Sans Serif";
            FontSize = 10;
            Name = string.Empty;
            Value = string.Empty;
        }
        public void SaveToXML(XmlNode node)
        {
            if (!string.IsNullOrEmpty(Description))
            {
                Utils.AddChild(node, CommonConstant.description, Description, false);
            }
            if (!string.IsNullOrEmpty(MimeType))
            {
                Utils.AddChild(node, CommonConstant.mimetype, MimeType, false);
            }
            if (!string.IsNullOrEmpty(Location))
            {
                Utils.AddChild(node, CommonConstant.location, Location, false);
            }
            if (!string.IsNullOrEmpty(ViewType))
            {
                Utils.AddChild(node, CommonConstant.ViewType, ViewType, false);
            }
            if (!string.IsNullOrEmpty(Name))
            {
                Utils.AddChild(node, CommonConstant.Name, Name, false);
            }
            if (!string.IsNullOrEmpty(Value))
            {
                Utils.AddChild(node, CommonConstant.Value, Value, false);
            }
            // Zero is a valid index and is written; only the -1 default and other negative values
            // are skipped.
            if (FirstIndex >= 0)
            {
                Utils.AddChild(node, CommonConstant.FirstIndex, FirstIndex, false);
            }
            if (LastIndex >= 0)
            {
                Utils.AddChild(node, CommonConstant.LastIndex, LastIndex, false);
            }
            if (FrameIndex >= 0)
            {
                Utils.AddChild(node, CommonConstant.FrameIndex, FrameIndex, false);
            }
            if (IsMarkerValid)
            {
                Utils.AddChild(node, CommonConstant.IsMarkerValid, IsMarkerValid, false);
            }
            // Written unconditionally, so every saved reference carries font and colour settings,
            // even when only the defaults are in use.
            Utils.AddChild(node, CommonConstant.BackColor, BackColorArgb, false);
            Utils.AddChild(node, CommonConstant.FontColor, FontColorArgb, false);
            Utils.AddChild(node, CommonConstant.FamilyName, Family, false);
            Utils.AddChild(node, CommonConstant.IsBold, IsBold, false);
            Utils.AddChild(node, CommonConstant.IsItalic, IsItalic, false);
            Utils.AddChild(node, CommonConstant.IsUnderLine, IsUnderline, false);
            Utils.AddChild(node, CommonConstant.FontSize, FontSize, false);
            Utils.AddChild(node, CommonConstant.RawText, RawText, false);

        }
        public void LoadFromXML(XmlNode node)
        {
            // Each public field is passed by ref to Utils.ReadChild, which a property could not
            // be, and the element names match those that SaveToXML writes.
            Utils.ReadChild<string>(node, CommonConstant.description, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref Description);
            Utils.ReadChild<string>(node, CommonConstant.mimetype, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref MimeType);
            Utils.ReadChild<string>(node, CommonConstant.location, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref Location);
            Utils.ReadChild<string>(node, CommonConstant.ViewType, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref ViewType);
            Utils.ReadChild<Int64>(node, CommonConstant.FirstIndex, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref FirstIndex);
            Utils.ReadChild<Int64>(node, CommonConstant.LastIndex, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref LastIndex);
            Utils.ReadChild<int>(node, CommonConstant.FrameIndex, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref FrameIndex);
            Utils.ReadChild<bool>(node, CommonConstant.IsMarkerValid, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref IsMarkerValid);
            Utils.ReadChild<string>(node, CommonConstant.Name, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref Name);
            Utils.ReadChild<string>(node, CommonConstant.Value, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref Value);
            Utils.ReadChild<int>(node, CommonConstant.BackColor, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref BackColorArgb);
            Utils.ReadChild<int>(node, CommonConstant.FontColor, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref FontColorArgb);
            Utils.ReadChild<string>(node, CommonConstant.FamilyName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref Family);
            Utils.ReadChild<bool>(node, CommonConstant.IsBold, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref IsBold);
            Utils.ReadChild<bool>(node, CommonConstant.IsItalic, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref IsItalic);
            Utils.ReadChild<bool>(node, CommonConstant.IsUnderLine, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref IsUnderline);
            Utils.ReadChild<float>(node, CommonConstant.FontSize, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref FontSize);
            Utils.ReadChild<string>(node, CommonConstant.RawText, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref RawText);
        }
    }
}
