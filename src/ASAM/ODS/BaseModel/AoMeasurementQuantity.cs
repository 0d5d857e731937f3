/*
 * Represents one channel: its data type, interpolation, statistics and links to a quantity, a
 * unit, a parent measurement, a parameter set and the local columns holding its values. Assigning
 * Quantity or Unit also registers this channel with that object, and AddLocalColumns sets the
 * column's MeasurementQuantity once the column is accepted. The DSP import and export copy label,
 * interpolation, statistics and quantity and unit indices, and call virtual parameter-set hooks
 * that do nothing in this class. LoadFromXML fills only id fields for the measurement, quantity,
 * unit, parameter set and local columns, not the object references.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// The AoMeasurementQuantity class corresponds with a channel.
    /// </summary>
    [Serializable]
    public class AoMeasurementQuantity : AsamBaseEntity
    {
        /// <summary>
        /// Type id for measurement quantities.
        /// </summary>
        public const long BID = 4;
        #region Attributes


        //Defines, if the Interpolation of Data (between measured Points) is 'discret', 'linear' or 'spline' interpolation type 
        private Common.InterpolationType interpolation;
        private AoMeasurementQuantity[] isScaledBy = null;
        /// <summary>
        /// Shape and element size of the channel data; stored and exposed only, not used elsewhere
        /// in this class.
        /// </summary>
        private long rank = 0;
        private long[] dimension = null;
        private long typeSize = 0;
        /// <summary>
        /// Reserved value carried through the DSP structure as nReserved.
        /// </summary>
        private int reserved = 0;

        //每列的最小值
        private double minimum = 0.0;
        //每列的最大值
        private double maximum = 0.0;
        //每列的平均值
        private double average = 0.0;
        //标准偏差
        private double standardDeviation = 0.0f;

        private AoTestEquipmentAbstract channel = null;

        private AoMeasurementQuantity scales = null;
        /// <summary>
        /// The Datatype of Attribute
        /// </summary>
        protected Common._DataType dataType = Common._DataType.A_NONE;

        /// <summary>
        /// 采用相关联的具体对象
        /// </summary>
        protected AoQuantity quantity = null;
        /// <summary>
        /// 采用相关联的具体对象
        /// </summary>
        protected AoUnit unit = null;
        /// <summary>
        /// 采用相关联的具体对象
        /// </summary>
        protected AoMeasurement m_measurement = null;
       


        //Values
        protected List<AoLocalColumn> localColumns = null;

        //上下文集合ID
        protected AoParameterSet paramset = null;

        /// <summary>
        /// Ids read by LoadFromXML; they sit beside the object references and are not updated when
        /// those are assigned.
        /// </summary>
        protected ulong measurementId = 0;
        protected ulong quantityId = 0;
        protected ulong unitId = 0;
        protected ulong paramSetId = 0; 
        /// <summary>
        /// Parsed from the LocalColumns text by ParseIDListString; stays null when that element is
        /// missing or empty.
        /// </summary>
        protected List<ulong> localColumnIds = null;
        #endregion

        #region public properies
        /// <summary>
        /// Set together with Name by the Label setter and ImportFormDSPStruct.
        /// </summary>
        protected string label = null;
        /// <summary>
        /// Index of quantity matrix
        /// </summary>
        protected int quantityIndex = 0;
        /// <summary>
        /// Index of unit matrix
        /// </summary>
        protected int unitIndex = 0;

       
        /// <summary>
        /// Indices from the DSP structure; independent of quantityId and unitId.
        /// </summary>
        public int QuantityIndex { get { return quantityIndex; } set { quantityIndex = value; } }
        public int UnitIndex { get { return unitIndex; } set { unitIndex = value; } }
        public List<AoLocalColumn> LocalColumns
        {
            get
            {
                // Created on first read, so callers never get null; the setter may still store
                // null, which the next read replaces with an empty list.
                if (localColumns == null)
                {
                    localColumns = new List<AoLocalColumn>();
                }
                return localColumns;
            }

            set
            {
              
                localColumns = value;
            }
        }
        public virtual string Label
        {
            get
            {
                return label;
            }

            set
            {
                // Setting the label also renames the entity, keeping Name and label equal.
                this.Name = value;
                this.label = value;
            }
        }

        public AoQuantity Quantity
        {
            get
            {
                return quantity;
            }

            set
            {
                quantity = value;
                // Registers this channel with the new quantity through its
                // AddMeasurementQuantities; assigning null only clears the reference.
                if (quantity != null)
                    quantity.AddMeasurementQuantities(this);
            }
        }

        public AoUnit Unit
        {
            get
            {
                return unit;
            }

            set
            {
                unit = value;
                // Registers this channel with the new unit in the same way.
                if (unit != null)
                    unit.AddMeasurementQuantities(this);
            }
        }

        public AoTestEquipmentAbstract Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        public AoMeasurementQuantity[] IsScaledBy
        {
            get { return isScaledBy; }
            set { isScaledBy = value; }
        }

       

        public AoParameterSet ParameterSet
        {
            get { return this.paramset; }
            set { this.paramset = value; }
        }

        public Common._DataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        public long Rank { get { return rank; } set { rank = value; } }
        public long[] Dimension { get { return dimension; } set { dimension = value; } }
        public long TypeSize { get { return typeSize; } set { typeSize = value; } }

        public Common.InterpolationType Interpolation
        {
            get { return interpolation; }
            set { interpolation = value; }
        }

        /// <summary>
        /// Statistics are read-only and are filled only by ImportFormDSPStruct.
        /// </summary>
        public double Minimum { get { return minimum; } }
        public double Maximum { get { return maximum; } }
        public double Average { get { return average; } }
        public double StandardDeviation { get { return standardDeviation; } }

        public ulong MeasurementId { get { return measurementId; } }
        public ulong QuantityId { get { return quantityId; } }
        public ulong UnitId { get { return unitId; } }
        public ulong ParamSetId { get { return paramSetId; } }
        /// <summary>
        /// Exposes the parsed id list itself, which is null until LoadFromXML finds local column
        /// ids.
        /// </summary>
        public System.Collections.Generic.ICollection<ulong> LocalColumnIds { get { return localColumnIds; } }
        /// <summary>
        /// 采用相关联的具体对象
        /// </summary>
        /// 
        [XmlIgnore]
        public AoMeasurement Measurement
        {
            // XmlIgnore keeps XmlSerializer from following this back reference to the parent
            // measurement, whose quantity list points back here.
            get { return m_measurement; }
            set { m_measurement = value; }
        }
        public AoMeasurementQuantity Scales
        {
            get { return scales; }
            set { scales = value; }
        }
        #endregion
        #region Methods

        public void AddLocalColumns(AoLocalColumn localColumn)
        {
            // The column is linked back only when AddChildInstance accepts it.
            if (AddChildInstance<AoLocalColumn>(ref localColumns, localColumn))
            {
                localColumn.MeasurementQuantity = this;
            }
        }

       


        /// <summary>
        /// ImportFormDSPStruct
        /// 从DSP转换结构中导入本对象
        /// </summary>
        /// <param name="meaQuanDsp"></param>
        public virtual void ImportFormDSPStruct(Common.AoMesurementQuantityDSP meaQuanDsp)
        {
            // Label and Name are both taken from the DSP label.
            label = meaQuanDsp.Label;
            Name = meaQuanDsp.Label;
            Interpolation = (InterpolationType)meaQuanDsp.interpolation;
            reserved = meaQuanDsp.nReserved;
            minimum = meaQuanDsp.minimum;
            maximum = meaQuanDsp.maximum;
            average = meaQuanDsp.average;
            standardDeviation = meaQuanDsp.standard_deviation;

            // The parameter-set hook runs before the quantity and unit indices are copied; in this
            // class it does nothing.
            ReadParameterSet(meaQuanDsp.paramset);

            QuantityIndex = meaQuanDsp.quantity;
            UnitIndex = meaQuanDsp.unit;
        }
       
        /// <summary>
        /// 
        /// 将本对象转换为DSP的底层化结构
        /// </summary>
        /// <param name="meaQuanDsp"></param>
        public virtual void ExportToDSPStruct(ref Common.AoMesurementQuantityDSP meaQuanDsp)
        {
            // Exports label, not Name, so a Name changed directly after import does not reach the
            // structure.
            meaQuanDsp.Label = label;
          
            meaQuanDsp.interpolation = (int)Interpolation;
            meaQuanDsp.nReserved = reserved;
            meaQuanDsp.minimum = minimum;
            meaQuanDsp.maximum = maximum;
            meaQuanDsp.average = average;
            meaQuanDsp.standard_deviation = standardDeviation;
            meaQuanDsp.quantity = QuantityIndex;
            meaQuanDsp.unit = UnitIndex;
            // Called last, after all other fields are filled; a no-op in this class.
            WriteParameterSet(ref meaQuanDsp.paramset);
        }
       

        /// <summary>
        /// The five parameter-set hooks are empty here, so DSP and binary parameter-set data are
        /// neither read nor written unless an override supplies them.
        /// </summary>
        protected virtual void ReadParameterSet(Common.AoParamSetDSP paramSetDsp)
        {
            //do nothing
        }
        protected virtual void WriteParameterSet(ref Common.AoParamSetDSP paramSetDsp)
        {
            //do nothing
        }
        protected virtual void ReadParameterSet(System.IO.BinaryReader binaryReader)
        {
            //do nothing
        }
        protected virtual void WriteParameterSet(System.IO.BinaryWriter binaryWriter)
        {
            //do nothing
        }
        protected virtual void ParameterSetExport2DSPFormat(ref int offset, Byte[] dspModule)
        {
            //do nothing
        }
      
        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            Utils.ReadChild(node, CommonConstant.DataType, NamespacePrefix, NsMgr, ref dataType);

            // A data type that is still A_NONE after the read becomes A_FLOAT32.
            if (dataType == Common._DataType.A_NONE)
            {
                dataType = Common._DataType.A_FLOAT32;
            }

            // Only the parent measurement's id is read; the Measurement reference is not set.
            Utils.ReadChild(node, CommonConstant.Measurement, NamespacePrefix, NsMgr, ref measurementId);

            string tmp = string.Empty;
            Utils.ReadChild(node, CommonConstant.LocalColumns, NamespacePrefix, NsMgr, ref tmp);

            // Local column ids are parsed only when the element has text; otherwise localColumnIds
            // keeps its previous value.
            if (!string.IsNullOrEmpty(tmp))
            {
                localColumnIds = ParseIDListString(tmp);
            }

            
            // Quantity, unit and parameter set are restored as ids only, leaving their object
            // references unset.
            Utils.ReadChild(node, CommonConstant.Quantity, NamespacePrefix, NsMgr, ref quantityId);
            Utils.ReadChild(node, CommonConstant.Unit, NamespacePrefix, NsMgr, ref unitId);
            Utils.ReadChild(node, CommonConstant.ParameterSet, NamespacePrefix, NsMgr, ref paramSetId);

        }
        #endregion
    }
}
