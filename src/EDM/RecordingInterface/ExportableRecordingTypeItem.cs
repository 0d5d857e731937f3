/*
 * Keeps a static list of recording types offered for export, each with a display label. The static
 * constructor fills it with one entry, ODS_ATF_XML labelled "ATFX", and GetItemIndex finds a
 * type's position in that list.
 */
using System;
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
    public class ExportableRecordingTypeItem
    {
        private static List<ExportableRecordingTypeItem> items;
        private string desc;
        private RecordingType type;

        static ExportableRecordingTypeItem()
        {
            items = new List<ExportableRecordingTypeItem>();
            items.Add(new ExportableRecordingTypeItem(RecordingType.ODS_ATF_XML, "ATFX"));
        }

        public ExportableRecordingTypeItem(RecordingType type, string desc)
        {
            this.type = type;
            this.desc = desc;
        }

        public RecordingType Type
        {
            get { return this.type; }
        }

        public string Description
        {
            get { return this.desc; }
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so items added through it are seen by
        /// GetItemIndex.
        /// </summary>
        public static ICollection<ExportableRecordingTypeItem> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Scans in order and returns the index of the first match. With no match it returns the
        /// list count, for example 1 with the current single entry, which is not a valid index.
        /// </summary>
        public static int GetItemIndex(RecordingType type)
        {
            int index = 0;
            foreach (ExportableRecordingTypeItem item in items)
            {
                if (item.type == type)
                    break;

                ++index;
            }

            return index;
        }

        public override string ToString()
        {
            return this.desc;
        }
    }
}
