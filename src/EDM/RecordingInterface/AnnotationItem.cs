/*
 * Models one annotation: AnnotationItem carries its type, name, description, file location,
 * identity, raw text, the annotated object and an AnnotationItemSettings holding font and colour
 * choices. Every constructor that takes a type also creates default settings, while the
 * parameterless one leaves them null. GetAnnotationTypeByLocation derives a type from a file
 * extension. FillSettings writes formatting into the settings, and GetHtmlScriptFromRawText reads
 * it back to wrap RawText in HTML tags. Equals and GetHashCode draw on the same descriptive
 * fields, so equal items hash alike.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Drawing;
using System.ComponentModel;
using Common;
using ALMELIX.Reader;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// Base class for specific annotation item.
    /// </summary>
    [XmlInclude(typeof(ChartAnnotationItem))]
    [Serializable()]
    public class AnnotationItem
    {
        public const string AnnotatedFlagRecording = "Recording";
        public const string AnnotatedFlagSignal = "Signal";
        public const string AnnotatedFlagPoint = "Point";
        public const string AnnotatedFlagSignalList = "SignalList";
        public const string AnnotatedFlagPointList = "PointList";
        public const string AnnotatedFlagCSA = "CSA";

        /// <summary>
        /// Backing fields are protected so derived classes can read and set them without going
        /// through the properties.
        /// </summary>
        protected AnnotationType annotationType;
        protected string name;
        protected string description;
        protected string location;
        protected AnnotationItemSettings annotationSetting;
        private String _strRawText;
        protected string identity;
        protected object annotationedItem;

        /// <summary>
        /// These component-model attributes only steer how a property grid lists and edits the
        /// property; ReadOnly(true) there does not stop code or the XML serializer from calling the
        /// setter.
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Property")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Type of this annotation item")]
        public AnnotationType AnnotationType
        {
            get { return annotationType; }
            set { annotationType = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Property")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Name of this annotation item")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Property")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Description("Name of this annotation item")]
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Property")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Description("External property of this annotation item")]
        public Boolean IsExternal
        {
            get
            {
                // True for any of the four External* types, and also for any other type once
                // location is non-empty. For example, a Text item with location "a.txt" counts as
                // external, and an ExternalImage item with no location still does.
                return ((this.annotationType == AnnotationType.ExternalImage)
                    || (this.annotationType == AnnotationType.ExternalText)
                    || (this.annotationType == AnnotationType.ExternalVideo)
                    || (this.annotationType == AnnotationType.ExternalVoice))
                    || !String.IsNullOrEmpty(location);
            }
        }


        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Property")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Local of this annotation item")]
        public String Location
        {
            get { return location; }
            set { location = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Setting")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Setting of this annotation item")]
        public AnnotationItemSettings AnnotationSetting
        {
            get { return annotationSetting; }
            set { annotationSetting = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item RawText")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("RawText of this annotation item")]
        public string RawText
        {
            get
            {
                return _strRawText;
            }
            set
            {
                _strRawText = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides Identity from the property grid, but it still takes part in
        /// Equals and GetHashCode.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public String Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Annotation Item Property")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Object this annotation item annotated for.")]
        public Object AnnotationedItem
        {
            get { return annotationedItem; }
            set { annotationedItem = value; }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. This one sets nothing, so
        /// annotationSetting stays null until AnnotationSetting is assigned, and FillSettings or
        /// GetHtmlScriptFromRawText throw a NullReferenceException before then.
        /// </summary>
        public AnnotationItem()
        {
        }

        /// <summary>
        /// Leaves name, description, location and identity null; GetHashCode reads those nulls as
        /// empty strings.
        /// </summary>
        public AnnotationItem(AnnotationType type, Object annotationedItem)
        {
            annotationType = type;
            this.annotationedItem = annotationedItem;
            annotationSetting = new AnnotationItemSettings();
        }
        public AnnotationItem(AnnotationType type, Object annotationedItem, String name, String description, String location, String identity)
        {
            annotationType = type;
            this.annotationedItem = annotationedItem;
            this.name = name;
            this.description = description;
            this.location = location;
            this.identity = identity;
            annotationSetting = new AnnotationItemSettings();
        }

        /// <summary>
        /// Chains with a null target, so AnnotationedItem is null and only the type and default
        /// settings are set.
        /// </summary>
        public AnnotationItem(AnnotationType type)
            : this(type, null)
        {
        }

        /// <summary>
        /// Same as the full constructor with a null annotated object.
        /// </summary>
        public AnnotationItem(AnnotationType type, String name, String description, String location, String identity)
            : this(type, null, name, description, location, identity)
        {

        }
        #region Over ride Function

        /// <summary>
        /// Two items are equal when the type and the four string fields match by value and both
        /// refer to the very same annotated object. AnnotationedItem is compared with == on object,
        /// which tests reference identity, so two separately built but identical targets make the
        /// items unequal. RawText and the settings are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            AnnotationItem annotationItem = obj as AnnotationItem;
            if (annotationItem == null)
            {
                return false;
            }
            return (annotationItem.AnnotationedItem == this.AnnotationedItem
                && annotationItem.AnnotationType == this.AnnotationType
                && annotationItem.Name == this.Name
                && annotationItem.Description == this.Description
                && annotationItem.Location == this.Location
                && annotationItem.Identity == this.Identity);


        }
        /// <summary>
        /// XORs the hashes of the fields Equals compares, with null strings read as "", and leaves
        /// out AnnotationedItem. Equal items therefore get equal codes, and items that differ only
        /// in their target share one.
        /// </summary>
        public override int GetHashCode()
        {
            return annotationType.GetHashCode() ^ (name ?? "").GetHashCode() ^ (description ?? "").GetHashCode()
                ^ (location ?? "").GetHashCode() ^ (identity ?? "").GetHashCode();
        }

        /// <summary>
        /// Returns Name, which is null for items built without a name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        #endregion

        /// <summary>
        /// Maps a file path to a type by its extension, compared in lower case. Null or empty gives
        /// Text, a listed extension gives one of the External* types, and anything else, including
        /// a path with no extension, gives UserDefined. For example, "C:\clips\run.MP4" yields
        /// ".mp4" and so ExternalVideo, while "notes" yields "" and so UserDefined.
        /// </summary>
        public static AnnotationType GetAnnotationTypeByLocation(string location)
        {
            if (string.IsNullOrEmpty(location))
                return AnnotationType.Text;

            AnnotationType annotationType = AnnotationType.UserDefined;

            string extension = System.IO.Path.GetExtension(location).ToLower();
            switch (extension)
            {
                case ".txt":
                    annotationType = AnnotationType.ExternalText;
                    break;

                case ".avi":
                case ".wmv":
                case ".mp4":
                    annotationType = AnnotationType.ExternalVideo;
                    break;

                case ".wav":
                case ".audio":
                case ".mdi":
                    annotationType = AnnotationType.ExternalVoice;
                    break;

                case ".jpg":
                case ".bmp":
                case ".png":
                case ".gif":
                case ".jpeg":
                    annotationType = AnnotationType.ExternalImage;
                    break;
            }

            return annotationType;
        }

        /// <summary>
        /// Overwrites the fields of the existing settings object in place rather than replacing it,
        /// so anyone already holding AnnotationSetting sees the change. Colours arrive as ARGB ints
        /// such as Color.Red.ToArgb().
        /// </summary>
        public void FillSettings(int frontColor, string family, bool isBold, bool isItalic, bool isUnderline, float fontSize, int backColor)
        {
            AnnotationItemSettings setting = this.annotationSetting;
            setting.BackColorArgb = backColor;
            setting.FontColorArgb = frontColor;
            setting.FontSize = fontSize;
            setting.Family = family;

            setting.IsUnderline = isUnderline;
            setting.IsItalic = isItalic;
            setting.IsBold = isBold;
        }

        /// <summary>
        /// Builds a font tag from the settings, then opens the italic, bold and underline tags in
        /// that order and closes them in reverse, so the tags nest properly. With default settings
        /// plus bold, RawText "Hi" becomes &lt;font color="#000000" face="Segoe UI"
        /// size="7"&gt;&lt;b&gt;Hi&lt;/b&gt;&lt;/font&gt;, because ColorTranslator.ToHtml writes an
        /// unnamed colour made by Color.FromArgb as #RRGGBB.
        /// </summary>
        public string GetHtmlScriptFromRawText()
        {
            StringBuilder webText = new System.Text.StringBuilder();

            AnnotationItemSettings settings = this.annotationSetting;
            webText.AppendFormat("<font color=\"{0}\" face=\"{1}\" size=\"{2}\">",
                ColorTranslator.ToHtml(Color.FromArgb(settings.FontColorArgb)), settings.Family, settings.FontSize);

            if (settings.IsItalic)
                webText.Append("<i>");

            if (settings.IsBold)
                webText.Append("<b>");

            if (settings.IsUnderline)
                webText.Append("<u>");

            // RawText is inserted as given between the opening and closing tags; a null RawText
            // appends nothing.
            webText.Append(this.RawText);

            if (settings.IsUnderline)
                webText.Append("</u>");

            if (settings.IsBold)
                webText.Append("</b>");

            if (settings.IsItalic)
                webText.Append("</i>");

            webText.Append("</font>");

            return webText.ToString();
        }
    }

    /// <summary>
    /// Annotation item setting.
    /// </summary>
    [Serializable()]
    public class AnnotationItemSettings
    {
        /// <summary>
        /// Colours are held as ARGB ints and turned back into Color values with Color.FromArgb when
        /// the HTML is built.
        /// </summary>
        private int _frontColorArgb;
        private int _backColorArgb;

        private bool _bBold;
        private bool _bUnderLine;
        private bool _bItalic;

        private float _fontSize;
        private string _family;

        /// <summary>
        /// Defaults are black text on white, unstyled, at size 7 in "Segoe UI"; every item built
        /// with a type starts from these.
        /// </summary>
        public AnnotationItemSettings()
        {
            _frontColorArgb = Color.Black.ToArgb();
            _backColorArgb = Color.White.ToArgb();
            _bBold = false;
            _bItalic = false;
            _bUnderLine = false;
            _fontSize = 7f;
            _family = "Segoe UI";
        }

        public string Family
        {
            get { return _family; }
            set { _family = value; }
        }

        public float FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public bool IsItalic
        {
            get { return _bItalic; }
            set { _bItalic = value; }
        }
        public bool IsUnderline
        {
            get { return _bUnderLine; }
            set { _bUnderLine = value; }
        }
        public bool IsBold
        {
            get { return _bBold; }
            set { _bBold = value; }
        }
        public int BackColorArgb
        {
            get { return _backColorArgb; }
            set { _backColorArgb = value; }
        }
        public int FontColorArgb
        {
            get { return _frontColorArgb; }
            set { _frontColorArgb = value; }
        }
    }
}
