/*
 * Models one block of rows in a measurement: its local columns, a label, row, frame and dimension
 * counts, a begin time and two reserved counts. The attributes control how each property shows in
 * a property grid. Setting Measurement stores the reference and copies its Id into measurementId.
 * AddLocalColumns and the LocalColumns setter give each column this submatrix as its Submatrix.
 * Data comes in from an AoSubmatrixDSP struct or from XML and goes out the same two ways. XML
 * loading records the measurement and column IDs only, and code outside this class must resolve
 * them into objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Common;
using System.Xml;

namespace ASAM.ODS.BaseModel
{
    public class AoSubmatrix : AsamBaseEntity
    {
        public new const long BID = 38;

        protected AoMeasurement m_measurement = null;

        protected long numberOfRows = 0;
        protected List<AoLocalColumn> localColumns = null;     // inverse attribute

        protected string label = null;
        protected long frameCount = 0;
        protected long dimensions = 0;
        protected SystemTime beginTime;

        /// <summary>
        /// Stored only so they round-trip through the DSP struct; the grid hides them.
        /// </summary>
        protected long numberOfReserved0 = 0;
        protected long numberOfReserved1 = 0;

        /// <summary>
        /// Set by the Measurement setter or by LoadFromXML; no property setter writes it directly.
        /// </summary>
        protected UInt64 measurementId = 0;
        //Not valid till all submatrices has been created.
        protected List<UInt64> localColumnIds = null;

        /// <summary>
        /// ReadOnly(true) only stops editing in the property grid; code can still call the setter.
        /// </summary>
        [Bindable(false), Browsable(true), Category("Signal Attributes"), ReadOnly(true),
        DefaultValue(0), Description("Frame number of this signal.")]
        public long NumberOfRows
        {
            get { return numberOfRows; }
            set { numberOfRows = value; }
        }
        /// <summary>
        /// FrameCount maps to the struct's number_of_columns on both import and export.
        /// </summary>
        [Bindable(false), Browsable(true), Category("Signal Attributes"), ReadOnly(true),
        DefaultValue(0), Description("Points each frame contains.")]
        public long FrameCount
        {
            get { return frameCount; }
            set { frameCount = value; }
        }
        /// <summary>
        /// LoadFromXML forces this to 2 instead of reading it from the document.
        /// </summary>
        [Bindable(false), Browsable(true), Category("Signal Attributes"), ReadOnly(true),
        DefaultValue(0), Description("Signal dimension(2D,3D,etc")]
        public long Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; }
        }
        [Browsable(false)]
        public long NumberOfReserved0
        {
            get { return numberOfReserved0; }
            set { numberOfReserved0 = value; }
        }
        [Browsable(false)]
        public long NumberOfReserved1
        {
            get { return numberOfReserved1; }
            set { numberOfReserved1 = value; }
        }

        [Browsable(false)]
        public UInt64 MeasurementId
        {
            get { return measurementId; }
        }
        /// <summary>
        /// Exposes the loaded list as an ICollection; it is null until LoadFromXML finds a
        /// non-empty ID list.
        /// </summary>
        [Browsable(false)]
        public ICollection<UInt64> LocalColumnIds
        {
            get { return localColumnIds; }
        }

        [Bindable(false), Browsable(true), Category("Signal datas"),
        Description("Data's in this signal")]
        public List<AoLocalColumn> LocalColumns
        {
            get { return localColumns; }
            // Each column in the new list is pointed at this submatrix; columns in the replaced
            // list keep their old Submatrix reference.
            set
            {
                localColumns = value;
                if (localColumns != null)
                {
                    foreach (AoLocalColumn column in localColumns)
                        column.Submatrix = this;
                }
            }
        }

        /// <summary>
        /// There is no setter; only ImportFormDSPStruct fills the time fields.
        /// </summary>
        [Browsable(false)]
        public SystemTime BeginTime
        {
            get { return beginTime; }
        }

        [Bindable(false), Browsable(true), Category("Signal Attributes"),
        DefaultValue("Untitled Signal"), Description("Signal Name")]
        public string Label
        {
            get { return label; }
            set
            {
                // Null, empty and unchanged values are ignored, so setting "" keeps both the old
                // label and the old Name; an accepted value updates Name as well.
                if ((value != null) && (value.Length != 0) && (label != value))
                {
                    this.Name = value;
                    label = value;
                }
            }
        }

        [Bindable(false), Browsable(true), Category("Inverse Attributes"),
        Description("Measurement Object")]
        public AoMeasurement Measurement { get { return m_measurement; } set { if(value != null) { m_measurement = value; measurementId = m_measurement.Id; } } }

        /// <summary>
        /// Returns the first column whose Independent flag is anything but 1, for example 0; it
        /// returns null when there are no columns or all are independent.
        /// </summary>
        public AoLocalColumn GetAnyDependentColumn()
        {
            if (localColumns == null)
                return null;
            foreach (AoLocalColumn column in localColumns)
            {
                if (column.Independent != 1)
                    return column;
            }

            return null;
        }

        /// <summary>
        /// Returns the first column with Independent equal to 1, or null when the list is null or
        /// has no such column.
        /// </summary>
        public AoLocalColumn GetIndependentColumn()
        {
            if (localColumns == null)
                return null;
            foreach (AoLocalColumn column in localColumns)
            {
                if (column.Independent == 1)
                    return column;
            }

            return null;
        }

        public bool AddLocalColumns(AoLocalColumn localColumn)
        {
            // The Submatrix back link is set only when the helper accepts the column, and the
            // helper's result is passed on.
            if (AddChildInstance<AoLocalColumn>(ref localColumns, localColumn))
            {
                localColumn.Submatrix = this;
                return true;
            }
            else
                return false;
        }

        public void ImportFormDSPStruct(AoSubmatrixDSP subDsp)
        {
            // The label goes through the Label setter, so a null or empty struct label leaves the
            // previous label and Name in place.
            Label = subDsp.Label;
            // The time is copied field by field into the existing beginTime value.
            beginTime.wYear = subDsp.beginTime.wYear;
            beginTime.wSecond = subDsp.beginTime.wSecond;
            beginTime.wMonth = subDsp.beginTime.wMonth;
            beginTime.wMinute = subDsp.beginTime.wMinute;
            beginTime.wMilliseconds = subDsp.beginTime.wMilliseconds;
            beginTime.wMicroseconds = subDsp.beginTime.wMicroseconds;
            beginTime.wHour = subDsp.beginTime.wHour;
            beginTime.wDay = subDsp.beginTime.wDay;
            FrameCount = subDsp.number_of_columns;
            NumberOfRows = subDsp.number_of_rows;
            Dimensions = subDsp.number_of_dimensions;
            NumberOfReserved0 = subDsp.number_of_reserved0;
            NumberOfReserved1 = subDsp.number_of_reserved1;
        }
        public void ExportToDSPStruct(ref AoSubmatrixDSP subDsp)
        {
            subDsp.Label = Label;
            subDsp.beginTime = beginTime;
            // Each long count is narrowed to int, so a value above int.MaxValue does not export
            // unchanged.
            subDsp.number_of_columns = (int)FrameCount;
            subDsp.number_of_rows = (int)NumberOfRows;
            subDsp.number_of_dimensions = (int)Dimensions;
            subDsp.number_of_reserved0 = (int)NumberOfReserved0;
            subDsp.number_of_reserved1 = (int)NumberOfReserved1;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            // The name read by the base load becomes the label through the setter; an empty name
            // leaves label as it was.
            Label = m_name;
            Utils.ReadChild<Int64>(node, CommonConstant.NumberOfRows, NamespacePrefix, NsMgr, ref numberOfRows);
            Utils.ReadChild<Int64>(node, CommonConstant.FrameCount, NamespacePrefix, NsMgr, ref frameCount);
            // XML does not carry dimensions, so every submatrix loaded from XML is treated as
            // two-dimensional.
            dimensions = 2;
            Utils.ReadChild<UInt64>(node, CommonConstant.Measurement, NamespacePrefix, NsMgr, ref measurementId);
            String temp = String.Empty;
            Utils.ReadChild<String>(node, CommonConstant.LocalColumns, NamespacePrefix, NsMgr, ref temp);
            if (!String.IsNullOrEmpty(temp))
            {
                // Column IDs are only recorded here; the columns themselves must be linked later,
                // for example through AddLocalColumns.
                localColumnIds = ParseIDListString(temp);
            }
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            Utils.AddChild(node, CommonConstant.NumberOfRows, numberOfRows);
            Utils.AddChild(node, CommonConstant.FrameCount, frameCount);
            // Uses the linked measurement object, not the loaded measurementId, so saving throws
            // when Measurement was never set.
            Utils.AddChild(node, CommonConstant.Measurement, m_measurement.Id);
            Utils.AddChild(node, CommonConstant.LocalColumns, BuildIDListString(localColumns));
        }
    }
}
