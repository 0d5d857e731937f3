/*
 * Describes one column: its header text and value Type, both fixed at construction, whether
 * editing is allowed, and a free Tag object for caller data.
 */
using System;

namespace EDM.RecordingInterface
{
    public class IndexingColumnInfo
    {
        private string clmText;
        private Type clmType;

        private object tag;

        private bool bAllowModify;

        /// <summary>
        /// Columns made through this constructor report AllowModify as false, since bAllowModify
        /// keeps its default.
        /// </summary>
        public IndexingColumnInfo(string _text, Type _type)
        {
            this.clmText = _text;
            this.clmType = _type;
        }

        public IndexingColumnInfo(string _text, Type _type, bool _bAllowModify)
            : this(_text, _type)
        {
            this.bAllowModify = _bAllowModify;
        }

        public string ColumnText
        {
            get { return clmText; }
        }

        public Type ColumnType
        {
            get { return clmType; }
        }

        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        public bool AllowModify
        {
            get { return this.bAllowModify; }
        }
    }
}
