/*
 * Models one column of values that ties a submatrix to a measurement quantity, and moves its state
 * between three forms: a DSP transfer structure (ImportFormDSPStruct/ExportToDSPStruct), raw
 * binary float data (ReadDatas) and XML nodes (LoadFromXML/SaveToXML). The submatrix and quantity
 * are tracked three ways: integer indices from the DSP structure, ulong ids read from XML, and
 * object references set through properties. Apart from the Submatrix setter, which also copies the
 * object's Id into submatrixId, each path fills only its own form. Values live in an untyped
 * object holding whichever array was last read or parsed, and SaveToXML picks the output element
 * by testing that object's runtime type.
 */
using System;
using System.IO;
using Common;
using System.Xml;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// LocalColumn 通用子类
    /// </summary>
    public class AoLocalColumn : AsamBaseEntity
    {
        /// <summary>
        /// Type id for local columns; the other entity classes here declare their own, such as 3
        /// for measurements and 4 for measurement quantities.
        /// </summary>
        public const long BID = 39;
        public AoLocalColumn()
        {
            // Starts with MAX_GEN_PARAM_COUNT (8) generation parameters, all zero, so IsZeroGP
            // sees a fresh column as having none and SaveToXML omits the GenerationParameters
            // element.
            generationParameters = new double[MAX_GEN_PARAM_COUNT];
            for (int i = 0; i < MAX_GEN_PARAM_COUNT; ++i)
            {
                generationParameters[i] = 0;
            }
        }
        #region Attributes
        /// <summary>
        /// flags for series
        /// </summary>
        private Int16[] flags = null;
        /// <summary>
        /// flags for other case
        /// </summary>
        private Int16 globalFlag = 0;
        /// <summary>
        /// 可用性标识，是否依赖于其他数据
        /// </summary>
        protected Int32 independent = 0;
        /// <summary>
        /// Value range exchanged with the DSP structure and XML as plain numbers; nothing in this
        /// class computes it from the values.
        /// </summary>
        private double minimum = 0;
        private double maximum = 0;
        /// <summary>
        /// Reserved value carried through the DSP structure as nReserved; SaveToXML does not write
        /// it.
        /// </summary>
        protected int reserved;
        /// <summary>
        /// 数据类型
        /// </summary>
        protected Common.seq_rep_enum sequenceType = Common.seq_rep_enum.A_NONE;
        /// <summary>
        /// Position of the owning submatrix as given by the DSP structure; submatrixId and the
        /// submatrix reference are not derived from it.
        /// </summary>
        protected int submatrixIndex;
        /// <summary>
        /// Position of the measurement quantity as given by the DSP structure; measQuantityId and
        /// the measurementQuantity reference are not derived from it.
        /// </summary>
        protected int measurementQuantityIndex;
        /// <summary>
        /// Generation coefficients; their length is not enforced, since ImportFormDSPStruct and
        /// LoadFromXML replace the whole array.
        /// </summary>
        private double[] generationParameters = null;
        /// <summary>
        /// Storage type of the values; it selects the branch in ReadDatas and in the inline-value
        /// parsing of LoadFromXML, yet LoadFromXML never reads it from XML.
        /// </summary>
        private Common._DataType rawDatatype = Common._DataType.A_NONE;

        /// <summary>
        /// 采用相关联的具体对象
        /// </summary>
        protected AoSubmatrix submatrix = null;
        /// <summary>
        /// 采用相关联的具体对象
        /// </summary>
        protected AoMeasurementQuantity measurementQuantity = null;
        /// <summary>
        /// 数据值
        /// </summary>
        private Object values = null;
        /// <summary>
        /// Set through ExternalComponent or LoadFromXML; when present, SaveToXML writes a component
        /// element instead of inline values.
        /// </summary>
        private AoExternalComponent externalComponent = null;

        /// <summary>
        /// Id of the submatrix, read from XML or copied from a Submatrix assignment; after
        /// LoadFromXML it is the only link, as that method does not set the submatrix reference.
        /// </summary>
        protected ulong submatrixId;
        /// <summary>
        /// Measurement quantity id, set only by LoadFromXML; assigning MeasurementQuantity does not
        /// change it, and SaveToXML writes the referenced object's Id instead.
        /// </summary>
        protected ulong measQuantityId;

        /// <summary>
        /// Per-value flags, read by LoadFromXML but not written by SaveToXML.
        /// </summary>
        public short[] Flags { get { return flags; } set { flags = value; } }
        /// <summary>
        /// Column-wide flag; SaveToXML overwrites it with 15 before writing, so a value set here or
        /// read from XML does not reach the output.
        /// </summary>
        public Int16 GlobalFlag { get { return globalFlag; } set { globalFlag = value; } }
        public Int32 Independent
        {
            get { return independent; }
            set { independent = value; }
        }
        public double Minimum { get { return minimum; } set { minimum = value; } }
        public double Maximum { get { return maximum; } set { maximum = value; } }
        public Common.seq_rep_enum SequenceType { get { return sequenceType; } set { sequenceType = value; } }
        public double[] GenerationParameters
        {
            get
            {
                // Replaces a null array with eight zeros on read, so callers get an array even
                // after the setter was given null.
                if (generationParameters == null)
                {
                    generationParameters = new double[MAX_GEN_PARAM_COUNT];
                }
                return generationParameters;
            }
            set { generationParameters = value; }
        }

        /// <summary>
        /// Holds whatever ReadDatas or the XML parsing produced; SaveToXML recognises float[],
        /// double[], Int32[], string[] and TimeString[], and a value of any other type leaves the
        /// Values element empty.
        /// </summary>
        public Object Values { get { return values; } set { values = value; } }

        public AoExternalComponent ExternalComponent
        {
            get { return externalComponent; }
            set
            {
                externalComponent = value;
                // Gives the component a back reference to this column; assigning null clears only
                // this column's side.
                if (value != null)
                {
                    externalComponent.LocalColumn = this;
                }
            }
        }
      
        public Common._DataType RawDataType { get { return rawDatatype; } set { rawDatatype = value; } }

        public int SubmatrixIndex { get { return submatrixIndex; } set { submatrixIndex = value; } }
        public int MeasurementQuantityIndex { get { return measurementQuantityIndex; } set { measurementQuantityIndex = value; } }
       
      

        /// <summary>
        /// Read-only; changed only by the Submatrix setter and LoadFromXML.
        /// </summary>
        public ulong SubmatrixId { get { return submatrixId; } }
        public ulong MeasQuantityId { get { return measQuantityId; } }

        public int Reserved
        {
            get { return reserved; }
            set { reserved = value; }
        }

        public AoSubmatrix Submatrix 
        { 
            get { return submatrix; } 
            set 
            {
                // A null assignment is ignored, so the previous submatrix and submatrixId stay in
                // place; a non-null one also copies its Id into submatrixId.
                if (value != null)
                {
                    submatrix = value;
                    submatrixId = submatrix.Id;
                }
                
            } 
        }
       
      
        public AoMeasurementQuantity MeasurementQuantity
        {
            get
            {
                return measurementQuantity;
            }
            set
            {
                // Stores the reference only, without updating measQuantityId or adding this column
                // to the quantity; AoMeasurementQuantity.AddLocalColumns sets it after accepting
                // the column.
                measurementQuantity = value;
            }
        }

        #endregion

        #region Function members
        /// <summary>
        /// ImportFormDSPStruct
        /// 从DSP转换结构中导入本对象
        /// </summary>
        /// <param name="column"></param>
        public virtual void ImportFormDSPStruct(Common.AoLocalColumnDSP column)
        {
            // Copies nine DSP fields into this column; globalFlag, flags, values, the ids and the
            // object references are left unchanged.
            Independent = column.independent;
            reserved = column.nReserved;
            Minimum = column.minimum;
            Maximum = column.maximum;
            SequenceType = column.sequenceType;
            rawDatatype = column.raw_datatype;
            MeasurementQuantityIndex = column.measurement_quantity;
            SubmatrixIndex = column.submatrix;
            // The array is taken as the structure delivers it, replacing the eight-element default
            // whatever its length.
            generationParameters = column.GenerationParameters;
        }
       
        /// <summary>
        /// 
        /// 将本对象转换为DSP的底层化结构
        /// </summary>
        /// <param name="columnDsp"></param>
        public virtual void ExportToDSPStruct(ref Common.AoLocalColumnDSP columnDsp)
        {
            // Writes back the same nine fields ImportFormDSPStruct reads, so an import followed by
            // an export carries them over unchanged.
            columnDsp.independent = Independent;
            columnDsp.nReserved = reserved;
            columnDsp.minimum = minimum;
            columnDsp.maximum = maximum;
            columnDsp.sequenceType = SequenceType;
            columnDsp.raw_datatype = rawDatatype;
            columnDsp.measurement_quantity = MeasurementQuantityIndex;
            columnDsp.submatrix = SubmatrixIndex;
            columnDsp.GenerationParameters = generationParameters;
        }
       


        /// <summary>
        /// ReadDatas
        /// 读取对应数据
        /// </summary>
        /// <param name="binaryReader"></param>
        /// <param name="readCount"></param>
        /// <returns></returns>
        public virtual float[] ReadDatas(System.IO.BinaryReader binaryReader, int readCount)
        {
            // The result always has readCount entries. Only A_FLOAT32 consumes input, 4 bytes per
            // value (readCount 3 reads 12 bytes), and only that case stores the array in Values;
            // for any other rawDatatype nothing is read and an array of zeros comes back. A
            // negative readCount throws when the array is allocated.
            float[] readData = new float[readCount];
            switch (rawDatatype)
            {
                case Common._DataType.A_FLOAT32:
                    for (int index = 0; index < readCount; index++)
                    {
                        readData[index] = binaryReader.ReadSingle();
                    }
                    values = readData;
                    break;
            }
            return readData;
        }
        /// <summary>
        /// 获取 GenerateParameters的hash码
        /// </summary>
        /// <returns></returns>
        public int GetGenerateParametersHashCode()
        {
            // Null or empty arrays hash to 0. Otherwise each entry becomes text in the current
            // culture and the texts are joined with no separator, so {1.5, 0} gives "1.50" under a
            // culture using a dot, and that string's hash is returned.
            if ((generationParameters != null) && (generationParameters.Length > 0))
            {
                String[] paramStrings = new String[generationParameters.Length];
                for (int i = 0; i < generationParameters.Length; ++i)
                {
                    paramStrings[i] = generationParameters[i].ToString();
                }
                return String.Join("", paramStrings).GetHashCode();
            }
            
            return (0);
        }

        /// <summary>
        /// 从xml节点中装载数据
        /// </summary>
        /// <param name="node"></param>
        public override void LoadFromXML(XmlNode node)
        {
            // Loads the fields shared by all entities before the column-specific children.
            base.LoadFromXML(node);


            //globalFlag;
            Utils.ReadChild(node, CommonConstant.GlobalFlag, NamespacePrefix, NsMgr, ref globalFlag);
            //flags
            Utils.ReadChild(node, CommonConstant.Flags, NamespacePrefix, NsMgr, ref flags);
            //independent;
            Utils.ReadChild(node, CommonConstant.Independent, NamespacePrefix, NsMgr, ref independent);
            //maximum;
            Utils.ReadChild(node, CommonConstant.Maximum, NamespacePrefix, NsMgr, ref maximum);
            //minimum;
            Utils.ReadChild(node, CommonConstant.Minimum, NamespacePrefix, NsMgr, ref minimum);
            //sequenceType;
            Utils.ReadChild(node, CommonConstant.SequenceRepresentation, NamespacePrefix, NsMgr, ref sequenceType);

           
           
            //Import Values
            if (sequenceType == Common.seq_rep_enum.implicit_constant || 
                sequenceType == Common.seq_rep_enum.@explicit ||
                    sequenceType == Common.seq_rep_enum.linear || 
                                         sequenceType == Common.seq_rep_enum.A_NONE)
                
            {
                // Reached only for implicit_constant, explicit, linear or A_NONE columns; a Values
                // element under any other representation is ignored.
                XmlNode valueNode = node.SelectSingleNode(NamespacePrefix + CommonConstant.Values, NsMgr);
                XmlNode childValueNd = null;
                if (valueNode !=null)
                {
                    childValueNd = valueNode.SelectSingleNode(NamespacePrefix + 
                        CommonConstant.component, NsMgr);
                }
                //有子元素 代表有外部文件(按照ASAM标准的文件访问方式)
                if (childValueNd != null)
                {
                    //Recreate External Component
                    AoExternalComponent externalComponent = new AoExternalComponent();
                    childValueNd = valueNode.SelectSingleNode(NamespacePrefix + CommonConstant.component, NsMgr);
                    externalComponent.LoadFromXML(childValueNd);
                    // Going through the property rather than the field, which the local above
                    // hides, sets the component's back reference to this column.
                    ExternalComponent = externalComponent;
                }
                else
                {
                    //无子元素 代表值就存在xml文件中
                    if (valueNode != null)
                    {
                      
                        XmlNode valueTypeNode = null;
                        // The switch uses the rawDatatype already on the object, because this
                        // method reads no data type from XML; with the default A_NONE no inline
                        // values are parsed.
                        switch (rawDatatype)
                        {
                         
                            // Types with no parsing branch, such as booleans, strings and complex
                            // numbers, leave Values unchanged.
                            case Common._DataType.A_BOOLEAN:
                                break;
                            case Common._DataType.A_BYTE:
                                break;
                            case Common._DataType.A_COMPLEX32:
                                break;
                            case Common._DataType.A_COMPLEX64:
                                break;
                            case Common._DataType.A_EXTERNALREFERENCE:
                                break;
                            case Common._DataType.A_FILE:
                                break;
                            case Common._DataType.A_FLOAT32:
                                // Inline floats sit in an A_FLOAT32 child whose text is parsed; a
                                // missing child leaves Values as it was.
                                valueTypeNode = valueNode.SelectSingleNode(NamespacePrefix + CommonConstant.A_FLOAT32, NsMgr);
                                if (valueTypeNode != null)
                                    values = Common.Utils.ParseDataString<float>(valueTypeNode.InnerText);
                                break;
                            case Common._DataType.A_FLOAT64:
                                valueTypeNode = valueNode.SelectSingleNode(NamespacePrefix + CommonConstant.A_FLOAT64, NsMgr);
                                if (valueTypeNode != null)
                                    values = Common.Utils.ParseDataString<double>(valueTypeNode.InnerText);
                                break;
                            case Common._DataType.A_INT16:
                                break;
                            case Common._DataType.A_INT24:
                                break;
                            case Common._DataType.A_INT32:
                                // Integer columns of type A_INT32 parse their A_INT32 child as
                                // Int32 values.
                                valueTypeNode = valueNode.SelectSingleNode(NamespacePrefix + CommonConstant.A_INT32, NsMgr);
                                if (valueTypeNode != null)
                                    values = Common.Utils.ParseDataString<Int32>(valueTypeNode.InnerText);
                                break;
                            case Common._DataType.A_INT64:
                                valueTypeNode = valueNode.SelectSingleNode(NamespacePrefix + CommonConstant.A_INT64, NsMgr);
                                if (valueTypeNode != null)
                                    values = Common.Utils.ParseDataString<Int64>(valueTypeNode.InnerText);
                                break;
                            case Common._DataType.A_INT8:
                                valueTypeNode = valueNode.SelectSingleNode(NamespacePrefix + CommonConstant.A_INT64, NsMgr);
                                if (valueTypeNode != null)
                                    values = Common.Utils.ParseDataString<Int64>(valueTypeNode.InnerText);
                                break;
                            case Common._DataType.A_UINT16:
                                break;
                            case Common._DataType.A_UINT24:
                                break;
                            case Common._DataType.A_UINT32:
                                break;
                            case Common._DataType.A_UINT64:
                                break;
                            case Common._DataType.A_UINT8:
                                break;
                            case Common._DataType.A_UTF8STRING:
                                break;
                            case Common._DataType.A_NONE:
                                break;
                            default:
                                break;
                        }
                        

                    }
                }


            }

            // Only the ids are read here; the submatrix and measurement quantity references stay
            // as they were.
            Utils.ReadChild(node, CommonConstant.MeaQuantity, NamespacePrefix, NsMgr, ref measQuantityId);
            Utils.ReadChild(node, CommonConstant.Submatrix, NamespacePrefix, NsMgr, ref submatrixId);
            string param = string.Empty;
            Utils.ReadChild(node, CommonConstant.GenerationParameters, NamespacePrefix, NsMgr, ref param);
            if (!string.IsNullOrEmpty(param))
            {
                // A decimal comma is turned into a dot before parsing, so "0,5" becomes "0.5";
                // every comma in the text is replaced.
                if (param.Contains(","))
                {
                    param = param.Replace(",", ".");
                }
                // The parsed array replaces the current parameters whatever its length; a missing
                // or empty element keeps the existing array.
                generationParameters = Common.Utils.ParseDataString<double>(param);
            }
        }
        /// <summary>
        /// 将本对象存储到xml节点
        /// </summary>
        /// <param name="node"></param>
        public override void SaveToXML(XmlNode node)
        {
            // Writes the shared entity fields before the column-specific children.
            base.SaveToXML(node);
            //globalFlag;
            globalFlag = 15;
            // Because of the assignment just above, the flag written is always 15, and the field
            // keeps 15 afterwards.
            Utils.AddChild(node, CommonConstant.GlobalFlag, globalFlag, false);

            //independent;
            Utils.AddChild(node, CommonConstant.Independent, independent, false);
            //maximum;
            Utils.AddChild(node, CommonConstant.Maximum, Maximum, false);
            //minimum;
            Utils.AddChild(node, CommonConstant.Minimum, Minimum, false);
            //sequenceType;
            Utils.AddChild(node, CommonConstant.SequenceRepresentation, sequenceType.ToString().ToLower(), false);

            // Generation parameters are omitted when null, empty or all within 0.000001 of zero; a
            // reload then keeps the eight zeros a new column starts with.
            if (!IsZeroGP(generationParameters))
            {
                Utils.AddChild(node, CommonConstant.GenerationParameters, Utils.BuildDataList(generationParameters), false);
            }

            if (sequenceType == Common.seq_rep_enum.implicit_constant ||
                sequenceType == Common.seq_rep_enum.@explicit ||
                sequenceType == Common.seq_rep_enum.linear ||
                                         sequenceType == Common.seq_rep_enum.A_NONE)
                
            {
                // A Values element is added for these four representations even when nothing goes
                // into it, as for implicit_constant or A_NONE without an external component.
                XmlNode valNode = Utils.AddAndReturnChild(node, CommonConstant.Values, "");
                // Inline values are written only for explicit and linear columns that have no
                // external component.
                if (sequenceType != Common.seq_rep_enum.implicit_constant && sequenceType != Common.seq_rep_enum.A_NONE &&  externalComponent == null)
                {
                    // Inline data needs both Values and MeasurementQuantity; when either is null
                    // an A_FLOAT32 child with null content is written instead.
                    if (values != null && MeasurementQuantity!=null)
                    {
                        // For non-complex types the element name follows the runtime array type,
                        // not RawDataType.
                        if (RawDataType != _DataType.A_COMPLEX32 && RawDataType != _DataType.A_COMPLEX64)
                        {
                            if (values is float[])
                            {
                                Utils.AddChild(valNode, CommonConstant.A_FLOAT32, Utils.BuildDataList(values as float[]), false);
                            }
                            else if (values is double[])
                            {
                                Utils.AddChild(valNode, CommonConstant.A_FLOAT64, Utils.BuildDataList(values as double[]), false);
                            }
                            else if (values is Int32[])
                            {
                                Utils.AddChild(valNode, CommonConstant.A_INT32, Utils.BuildDataList(values as Int32[]), false);
                            }
                            else if (values is string[])
                            {
                                var utf8StringNode = Utils.AddAndReturnChild(valNode, CommonConstant.A_UTF8STRING, "");
                                Utils.BuildDataListString(utf8StringNode, values as string[]);
                            }
                            else if (values is TimeString[])
                            {
                                Utils.AddChild(valNode, CommonConstant.A_TIMESTRING, Utils.BuildDataList(values as TimeString[]), false);
                            }
                        }
                        else
                        {
                            // Complex columns write a float[] as A_COMPLEX32 and a double[] as
                            // A_COMPLEX64, passed as flat lists; other array types write nothing.
                            if (values is float[])
                            {
                                Utils.AddChild(valNode, CommonConstant.A_COMPLEX32, Utils.BuildDataList(values as float[]), false);
                            }
                            else if (values is double[])
                            {
                                Utils.AddChild(valNode, CommonConstant.A_COMPLEX64, Utils.BuildDataList(values as double[]), false);
                            }
                        }
                    }
                    else
                    {
                        Utils.AddChild(valNode, CommonConstant.A_FLOAT32, null, false);
                    }
                }
                else if (externalComponent != null)
                {
                    //External
                    XmlNode valCompNode = Utils.AddAndReturnChild(valNode, CommonConstant.component, "");
                    // The component writes its own content into the component element, which
                    // LoadFromXML reads back into a new AoExternalComponent.
                    externalComponent.SaveToXML(valCompNode);
                }
            }
            
            //foreignID：
            
                //MeaQuantity
            if (measurementQuantity != null)
            {
                // The quantity is written by its object's Id only when set; the Submatrix child
                // after it has no such check, so Submatrix must be set before saving.
                Utils.AddChild(node, CommonConstant.MeaQuantity, measurementQuantity.Id, false);
            }
            
            //Submatrix
            Utils.AddChild(node, CommonConstant.Submatrix, submatrix.Id, false);
        }
        #endregion
        /// <summary>
        /// Counts down from the length for each entry within 0.000001 of zero and returns true when
        /// nothing is left: null, an empty array and {0, 0.0000005} give true, while {0, 2} ends at
        /// 1 and gives false.
        /// </summary>
        private bool IsZeroGP(double[] p)
        {
            if (p == null)
                return true;
            int all = p.Length;
            foreach (var item in p)
            {
                if (Math.Abs(item - 0) < 0.000001)
                    all--;
            }
            return all == 0 ? true : false;
        }

        /// <summary>
        /// Length of the array made by the constructor and the GenerationParameters getter; arrays
        /// assigned from the DSP structure or XML may differ.
        /// </summary>
        private static readonly int MAX_GEN_PARAM_COUNT = 8;
    }
}
