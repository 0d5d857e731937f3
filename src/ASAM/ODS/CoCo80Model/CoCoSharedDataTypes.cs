/*
 * CoCo80 subclasses of the ODS base entities. The parameter set keeps each signal processing
 * setting twice: as a typed field and as a named string parameter. Importing from a DSP struct
 * sets the field and adds the matching parameter, while the AddParameter override parses a
 * parameter's text back into the typed property with the same name. The quantity, test, test
 * equipment, equipment part and unit classes extend XML saving and loading. They write extra child
 * elements after the base content and read them back into their backing fields through
 * Utils.ReadChild, using AsamBaseEntity's namespace prefix and manager. The remaining classes add
 * nothing to their bases.
 */
using System;
using Common;
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.CoCo80Model
{
    public class CoCo80ParameterSet : AoParameterSet
    {
        protected AoMeasurementQuantity meaQuantity;
        /// <summary>
        /// These are typed copies of the parameter values. Each is set from the DSP struct on
        /// import, or parsed from a parameter's string value when that parameter arrives through
        /// the AddParameter override.
        /// </summary>
        protected _NVHType nvhType;
        protected _AcqCalcMethod method;
        protected _WindowType windowtype;
        protected WindowCorrectionMode windowCorrectMode;
        protected float fEnergyFactor;
        protected float fAmplitudeFactor;
        protected _AcousticWeighting weighting;
        protected _AmplitudeScaling scaling;
        protected _SpectrumFormat format; 
        protected SpectrumAverageMode averageMode;
        protected float fExpConstant;
        protected int nNumberOfAverages;
        protected float fRefRPM;
        protected NVHFilterType filterType;
        protected float fFilterEdgeFrequency;
        protected float fFilterLowerEdgeFrequency;
        protected float fFilterUpperEdgeFrequency;
        protected float fFilterRollOff;
        protected float fFilterLowerRollOff;
        protected float fFilterUpperRollOff;

        public AoMeasurementQuantity MeaQuantity
        {
            get { return meaQuantity; }
            set
            {
                meaQuantity = value;
                // The setter links the quantity back to this set, then copies its Unit to each
                // parameter already in Parameters. Parameters added later are not touched here.
                // The value must not be null, because it is dereferenced at once.
                this.meaQuantity.ParameterSet = this;

                foreach (AoParameter param in this.Parameters)
                {
                    param.Unit = this.meaQuantity.Unit;
                }
            }
        }

        /// <summary>
        /// 获取或设置NVH类型
        /// </summary>
        public _NVHType NVHType
        {
            get { return nvhType; }
            set { nvhType = value; }
        }

        /// <summary>
        /// 获取或设置一个值表明采集计算方法
        /// </summary>
        public _AcqCalcMethod AcqCalcMethod
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// 窗类型
        /// </summary>
        public _WindowType WindowType
        {
            get { return windowtype; }
            set { windowtype = value; }
        }

        /// <summary>
        /// 窗校正方法
        /// </summary>
        public WindowCorrectionMode WindowCorrectMode
        {
            get { return windowCorrectMode; }
            set { windowCorrectMode = value; }
        }

        public float EnergyFactor
        {
            get { return fEnergyFactor; }
            set { fEnergyFactor = value; }
        }

        public float AmplitudeFactor
        {
            get { return fAmplitudeFactor; }
            set { fAmplitudeFactor = value; }
        }

        public _AcousticWeighting AcousticWeighting
        {
            get { return weighting; }
            set { weighting = value; }
        }

        public _AmplitudeScaling AmplitudeScaling
        {
            get { return scaling; }
            set { scaling = value; }
        }

        public _SpectrumFormat SpectrumFormat
        {
            get { return format; }
            set { format = value; }
        }

        public SpectrumAverageMode AverageMode
        {
            get { return averageMode; }
            set { averageMode = value; }
        }

        public float ExpConstant
        {
            get { return fExpConstant; }
            set { fExpConstant = value; }
        }

        public int NumberOfAverages
        {
            get { return nNumberOfAverages; }
            set { nNumberOfAverages = value; }
        }

        public float RefRPM
        {
            get { return fRefRPM; }
            set { fRefRPM = value; }
        }

        public NVHFilterType FilterType
        {
            get { return filterType; }
            set { filterType = value; }
        }

        public float FilterEdgeFrequency
        {
            get { return fFilterEdgeFrequency; }
            set { fFilterEdgeFrequency = value; }
        }

        public float FilterLowerEdgeFrequency
        {
            get { return fFilterLowerEdgeFrequency; }
            set { fFilterLowerEdgeFrequency = value; }
        }

        public float FilterUpperEdgeFrequency
        {
            get { return fFilterUpperEdgeFrequency; }
            set { fFilterUpperEdgeFrequency = value; }
        }

        public float FilterRollOff
        {
            get { return fFilterRollOff; }
            set { fFilterRollOff = value; }
        }

        public float FilterLowerRollOff
        {
            get { return fFilterLowerRollOff; }
            set { fFilterLowerRollOff = value; }
        }

        public float FilterUpperRollOff
        {
            get { return fFilterUpperRollOff; }
            set { fFilterUpperRollOff = value; }
        }

        #region AoParameterSet  成员

        #region 参数
        /// <summary>
        /// Each constant has the same spelling as the property it feeds, for example _AverageMode
        /// feeds AverageMode. The value is both the name given to the stored parameter and the
        /// label matched by the switch in the AddParameter override.
        /// </summary>
        public const string _AcqCalcMethod = "AcqCalcMethod";

        public const string _AcousticWeighting = "AcousticWeighting";

        public const string _AmplitudeScaling = "AmplitudeScaling";

        public const string _AverageMode = "AverageMode";

        public const string _EnergyFactor = "EnergyFactor";

        public const string _ExpConstant = "ExpConstant";

        public const string _FilterEdgeFrequency = "FilterEdgeFrequency";

        public const string _FilterLowerEdgeFrequency = "FilterLowerEdgeFrequency";

        public const string _FilterLowerRollOff = "FilterLowerRollOff";

        public const string _FilterRollOff = "FilterRollOff";

        public const string _FilterType = "FilterType";

        public const string _FilterUpperEdgeFrequency = "FilterUpperEdgeFrequency";

        public const string _FilterUpperRollOff = "FilterUpperRollOff";

        public const string _NumberOfAverages = "NumberOfAverages";

        public const string _NVHType = "NVHType";

        public const string _RefRPM = "RefRPM";

        public const string _SpectrumFormat = "SpectrumFormat";

        public const string _WindowCorrectMode = "WindowCorrectMode";

        public const string _WindowType = "WindowType";

        public const string _AmplitudeFactor = "AmplitudeFactor";
        #endregion

        /// <summary>
        /// Builds a CoCo80Parameter whose text is val.ToString() and keeps val's runtime type in
        /// Tag. For example, an enum gives its member name, and a float such as 2.5f is formatted
        /// with the current culture. The set is linked to the parameter only when AddChildInstance
        /// reports that it added it to m_parameters. This overload does not call the override
        /// below, so nothing is parsed on this path. val must not be null.
        /// </summary>
        private void AddParameter(string name, _DataType dtType, object val)
        {
            AoParameter para = new CoCo80Parameter(name, dtType, val.ToString());
            para.Tag = val.GetType();
            if (AddChildInstance(ref m_parameters, para))
            {
                para.ParameterSet = this;
            }
        }

        /// <summary>
        /// The base class stores the parameter first. Then the parameter's name selects which typed
        /// property its string Value is parsed into, and unknown names are stored but not copied
        /// anywhere. Enum values are parsed with Enum.Parse, which takes a member name or numeric
        /// text. Floats and ints are parsed with the current culture, matching how the private
        /// overload formats them. Any exception, whether from the base call or from bad or null
        /// text, is caught and only its message is traced. The property then keeps its earlier
        /// value and the caller is not told.
        /// </summary>
        public override void AddParameter(AoParameter param)
        {
            try
            {
                base.AddParameter(param);

                switch (param.Name)
                {
                    case _AcqCalcMethod:
                        AcqCalcMethod =
                            (Common._AcqCalcMethod)Enum.Parse(typeof(Common._AcqCalcMethod), param.Value);
                        break;
                    case _AcousticWeighting:
                        AcousticWeighting =
                            (Common._AcousticWeighting)Enum.Parse(typeof(Common._AcousticWeighting), param.Value);
                        break;
                    case _AmplitudeScaling: 
                        AmplitudeScaling =
                            (Common._AmplitudeScaling)Enum.Parse(typeof(Common._AmplitudeScaling), param.Value);
                        break;
                    case _AverageMode:
                        AverageMode =
                            (SpectrumAverageMode)Enum.Parse(typeof(SpectrumAverageMode), param.Value);
                        break;
                    case _EnergyFactor:
                        EnergyFactor = float.Parse(param.Value);
                        break;
                    case _ExpConstant:
                        ExpConstant = float.Parse(param.Value);
                        break;
                    case _FilterEdgeFrequency:
                        FilterEdgeFrequency = float.Parse(param.Value);
                        break;
                    case _FilterLowerEdgeFrequency:
                        FilterLowerEdgeFrequency = float.Parse(param.Value);
                        break;
                    case _FilterLowerRollOff:
                        FilterLowerRollOff = float.Parse(param.Value);
                        break;
                    case _FilterRollOff:
                        FilterRollOff = float.Parse(param.Value);
                        break;
                    case _FilterType:
                        // FilterType is resolved by looking the name up in a new NVHFilterTypeList
                        // rather than with Enum.Parse.
                        NVHFilterTypeList nft = new NVHFilterTypeList();
                        FilterType = nft.Find(param.Value);
                        break;
                    case _FilterUpperEdgeFrequency:
                        FilterUpperEdgeFrequency = float.Parse(param.Value);
                        break;
                    case _FilterUpperRollOff:
                        FilterUpperRollOff = float.Parse(param.Value);
                        break;
                    case _NumberOfAverages:
                        NumberOfAverages = int.Parse(param.Value);
                        break;
                    case _NVHType:
                        NVHType =
                            (Common._NVHType)System.Enum.Parse(typeof(Common._NVHType), param.Value);
                        break;
                    case _RefRPM:
                        RefRPM = float.Parse(param.Value);
                        break;
                    case _SpectrumFormat:
                        SpectrumFormat = (Common._SpectrumFormat)System.Enum.Parse(typeof(Common._SpectrumFormat), param.Value);
                        break;
                    case _WindowCorrectMode:
                        WindowCorrectMode =
                            (WindowCorrectionMode)System.Enum.Parse(typeof(WindowCorrectionMode), param.Value);
                        break;
                    case _WindowType:
                        WindowType =
                            (Common._WindowType)System.Enum.Parse(typeof(Common._WindowType), param.Value);
                        break;
                    case _AmplitudeFactor:
                        AmplitudeFactor = float.Parse(param.Value);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.Message);
            }
        }
        #endregion

        #region ASAM.ODS.AoParamerSet 成员


        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="quandsp"></param>
        public override void ImportFormDSPStruct(AoParamSetDSP quandsp)
        {
            /*****声学加权*****/
            AcousticWeighting = quandsp.weighting;
            // Each step copies one field from the DSP struct into its typed property, then records
            // that value as a parameter through the private three-argument AddParameter, so the
            // property and the parameter text start out equal. The filter edge frequencies and
            // roll-offs are not copied in this method and keep their current values.
            AddParameter(_AcousticWeighting, _DataType.DT_ENUM, AcousticWeighting);

            /*********计算方法********/
            AcqCalcMethod = quandsp.method;
            AddParameter(_AcqCalcMethod, _DataType.DT_ENUM, AcqCalcMethod);

            /*****信号处理振幅因子*****/
            AmplitudeFactor = quandsp.fAmplitudeFactor;
            AddParameter(_AmplitudeFactor, _DataType.DT_FLOAT, AmplitudeFactor);

            /*****振幅处理** */
            AmplitudeScaling = quandsp.scaling;
            AddParameter(_AmplitudeScaling, _DataType.DT_FLOAT, AmplitudeScaling);

            /*********平均方法****** */
            AverageMode = (SpectrumAverageMode)quandsp.averageMode;
            // The struct's averageMode is cast, so its numeric value is used as is even if no
            // SpectrumAverageMode member has that value.
            AddParameter(_AverageMode, _DataType.DT_ENUM, AverageMode);

            /*****能量因子*****/
            EnergyFactor = quandsp.fEnergyFactor;
            AddParameter(_EnergyFactor, _DataType.DT_FLOAT, EnergyFactor);

            /*****指数常数*****/
            ExpConstant = quandsp.fExpConstant;
            AddParameter(_ExpConstant, _DataType.DT_FLOAT, ExpConstant);

            /*****NVH滤波类型*****/
            FilterType = quandsp.filterType;
            AddParameter(_FilterType, _DataType.DT_ENUM, FilterType);

            /*****平均数*****/
            NumberOfAverages = quandsp.nNumberOfAverages;
            // The value is recorded as DT_LONG, but its text is an int and the override reads it
            // back with int.Parse.
            AddParameter(_NumberOfAverages, _DataType.DT_LONG, NumberOfAverages);

            /*****NVH类型*****/
            NVHType = quandsp.nvhType;
            AddParameter(_NVHType, _DataType.DT_ENUM, NVHType);

            /*****参考转速*****/
            RefRPM = quandsp.fRefRPM;
            AddParameter(_RefRPM, _DataType.DT_FLOAT, RefRPM);

            /*****频谱格式*****/
            SpectrumFormat = quandsp.format;
            AddParameter(_SpectrumFormat, _DataType.DT_ENUM, SpectrumFormat);

            /*****窗校正方法*****/
            WindowCorrectMode = quandsp.windowCorrectMode;
            AddParameter(_WindowCorrectMode, _DataType.DT_ENUM, WindowCorrectMode);

            /*****窗口类型*****/
            WindowType = quandsp.windowtype;
            AddParameter(_WindowType, _DataType.DT_ENUM, WindowType);

        }
        #endregion
    }

    public class CoCo80PhysDimension : AoPhysicalDimension
    {
    }
    public class CoCo80Quantity : AoQuantity
    {
        #region IXmlSerializer Members

        /// <summary>
        /// The base content is read first. Each default then goes by reference straight into its
        /// backing field, so a value that is not read leaves the field as it was.
        /// </summary>
        public override void LoadFromXML(System.Xml.XmlNode node)
        {
            base.LoadFromXML(node);

            Utils.ReadChild<Int64>(node, CommonConstant.DefaultRank,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref defaultRank);
            // When the array is null it is created with one slot so that its first element can be
            // passed by ref. Only element 0 is read; an existing longer array keeps its other
            // entries.
            if (this.defaultDimension == null)
            {
                this.defaultDimension = new Int64[1];
            }
            Utils.ReadChild<Int64>(node, CommonConstant.DefaultDimension,
            AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.defaultDimension[0]);
            Utils.ReadChild<_DataType>(node, CommonConstant.DefaultDatatype,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref defaultDatatype);
            Utils.ReadChild<Int64>(node, CommonConstant.DefaultTypeSize,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref defaultTypeSize);
            Utils.ReadChild<UInt64>(node, CommonConstant.DefaultUnit,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref defaultUnitId);

            string defaultMqName = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.DefaultMqName,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref defaultMqName);
            // The name is applied only when the text read is non-empty, so an empty or missing
            // value keeps the current DefaultMqName.
            if (!string.IsNullOrEmpty(defaultMqName))
            {
                this.DefaultMqName = defaultMqName;
            }

            string mqsString = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.MeaQuantities,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref mqsString);
            if (!string.IsNullOrEmpty(mqsString))
            {
                // This stores the IDs parsed from the list string, not quantity objects, and only
                // when the text is non-empty.
                meaQuantityIDs = ParseIDListString(mqsString);
            }
        }

        /// <summary>
        /// Writes the same children that LoadFromXML reads, after the base content. Only the first
        /// dimension entry is written, and only when the array has one. The unit is written as its
        /// Id and left out when there is none. The measurement quantities become one ID list
        /// string, which LoadFromXML reads back through ParseIDListString.
        /// </summary>
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);

            Utils.AddChild(node, CommonConstant.DefaultRank, this.DefaultRank, false);
            if (this.DefaultDimension != null && this.DefaultDimension.Length > 0)
                Utils.AddChild(node, CommonConstant.DefaultDimension, this.DefaultDimension[0], false);
            Utils.AddChild(node, CommonConstant.DefaultDatatype, this.DefaultDatatype, false);
            Utils.AddChild(node, CommonConstant.DefaultTypeSize, this.DefaultTypeSize, false);
            Utils.AddChild(node, CommonConstant.DefaultMqName, this.DefaultMqName, false);
            if (this.DefaultUnit != null)
                Utils.AddChild(node, CommonConstant.DefaultUnit, this.DefaultUnit.Id, false);
            Utils.AddChild(node, CommonConstant.MeaQuantities, BuildIDListString(this.MeasurementQuantities), false);
        }

        #endregion
    }

    public class CoCo80Submatrix : AoSubmatrix
    {
    }
    public class CoCo80SubTest : AoSubTest
    {
    }
    public class CoCo80Test : AoTest
    {
        #region IXmlSerializer Members

        /// <summary>
        /// After the base content, writes the IDs of all entries in m_children as one SubTests list
        /// string.
        /// </summary>
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);

            Utils.AddChild(node, CommonConstant.SubTests, BuildIDListString(this.m_children), false);
        }

        #endregion
    }
    public class CoCo80TestDevice : AoTestDevice
    {
    }
    public class CoCo80TestEquipment : AoTestEquipment
    {
        private UInt64 totalChannelNum;
        public UInt64 TotalChannelNum
        {
            get { return this.totalChannelNum; }
            set { this.totalChannelNum = value; }
        }

        private UInt64 hardwareSampleRate;
        public UInt64 HardwareSampleRate
        {
            get { return this.hardwareSampleRate; }
            set { this.hardwareSampleRate = value; }
        }

        private UInt64 outLength;
        public UInt64 OutLength
        {
            get { return this.outLength; }
            set { this.outLength = value; }
        }

        /// <summary>
        /// Unlike the parameter set's FilterType, this is a plain unsigned number stored with the
        /// other hardware values.
        /// </summary>
        private UInt64 filterType;
        public UInt64 FilterType
        {
            get { return this.filterType; }
            set { this.filterType = value; }
        }

        private UInt64 filterLength;
        public UInt64 FilterLength
        {
            get { return this.filterLength; }
            set { this.filterLength = value; }
        }

        private UInt64 decimFilterLength;
        public UInt64 DecimFilterLength
        {
            get { return this.decimFilterLength; }
            set { this.decimFilterLength = value; }
        }

        private UInt64 flagIntDiff;
        public UInt64 FlagIntDiff
        {
            get { return this.flagIntDiff; }
            set { this.flagIntDiff = value; }
        }

        private UInt64 totalDecimStages;
        public UInt64 TotalDecimStages
        {
            get { return this.totalDecimStages; }
            set { this.totalDecimStages = value; }
        }

        private UInt64 decimStageInUse;
        public UInt64 DecimStageInUse
        {
            get { return this.decimStageInUse; }
            set { this.decimStageInUse = value; }
        }

        #region IXmlSerializer Members

        /// <summary>
        /// Reads the nine hardware values after the base content, each by reference into its
        /// backing field, from the CommonConstant element of the same name. SaveToXML writes the
        /// same nine elements in the same order, so a new field has to be added to both methods.
        /// </summary>
        public override void LoadFromXML(System.Xml.XmlNode node)
        {
            base.LoadFromXML(node);

            Utils.ReadChild<UInt64>(node, CommonConstant.TotalChannelNum,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.totalChannelNum);
            Utils.ReadChild<UInt64>(node, CommonConstant.HardwareSampleRate,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.hardwareSampleRate);
            Utils.ReadChild<UInt64>(node, CommonConstant.OutLength,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.outLength);
            Utils.ReadChild<UInt64>(node, CommonConstant.FilterType,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.filterType);
            Utils.ReadChild<UInt64>(node, CommonConstant.FilterLength,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.filterLength);
            Utils.ReadChild<UInt64>(node, CommonConstant.DecimFilterLength,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.decimFilterLength);
            Utils.ReadChild<UInt64>(node, CommonConstant.FlagIntDiff,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.flagIntDiff);
            Utils.ReadChild<UInt64>(node, CommonConstant.TotalDecimStages,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.totalDecimStages);
            Utils.ReadChild<UInt64>(node, CommonConstant.DecimStageInUse,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.decimStageInUse);
        }

        /// <summary>
        /// Writes the nine hardware values after the base content, through the public properties,
        /// under the element names LoadFromXML reads.
        /// </summary>
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);

            Utils.AddChild(node, CommonConstant.TotalChannelNum, this.TotalChannelNum, false);
            Utils.AddChild(node, CommonConstant.HardwareSampleRate, this.HardwareSampleRate, false);
            Utils.AddChild(node, CommonConstant.OutLength, this.OutLength, false);
            Utils.AddChild(node, CommonConstant.FilterType, this.FilterType, false);
            Utils.AddChild(node, CommonConstant.FilterLength, this.FilterLength, false);
            Utils.AddChild(node, CommonConstant.DecimFilterLength, this.DecimFilterLength, false);
            Utils.AddChild(node, CommonConstant.FlagIntDiff, this.FlagIntDiff, false);
            Utils.AddChild(node, CommonConstant.TotalDecimStages, this.TotalDecimStages, false);
            Utils.AddChild(node, CommonConstant.DecimStageInUse, this.DecimStageInUse, false);
        }

        #endregion
    }
    public class CoCo80TestEquipmentPart : AoTestEquipmentPart
    {
        private float sensitivity;
        public float Sensitivity
        {
            get { return this.sensitivity; }
            set { this.sensitivity = value; }
        }

        private float calibOffset;
        public float CalibOffset
        {
            get { return this.calibOffset; }
            set { this.calibOffset = value; }
        }

        private float calibGain;
        public float CalibGain
        {
            get { return this.calibGain; }
            set { this.calibGain = value; }
        }

        private float sampleRate;
        public float SampleRate
        {
            get { return this.sampleRate; }
            set { this.sampleRate = value; }
        }

        private UInt64 channelStatus;
        public UInt64 ChannelStatus
        {
            get { return this.channelStatus; }
            set { this.channelStatus = value; }
        }

        private UInt64 inputRange;
        public UInt64 InputRange
        {
            get { return this.inputRange; }
            set { this.inputRange = value; }
        }

        private UInt64 chanID;
        public UInt64 ChannelID
        {
            get { return this.chanID; }
            set { this.chanID = value; }
        }
        #region IXmlSerializer Members

        /// <summary>
        /// The owning equipment is read as an ID into equipmentId rather than as an object. The
        /// channel settings then go by reference into their backing fields, unsigned values first
        /// and floats after.
        /// </summary>
        public override void LoadFromXML(System.Xml.XmlNode node)
        {
            base.LoadFromXML(node);

            Utils.ReadChild<UInt64>(node, CommonConstant.Equipment,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.equipmentId);
            Utils.ReadChild<UInt64>(node, CommonConstant.Equipment,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.equipmentId);
            Utils.ReadChild<UInt64>(node, CommonConstant.ChannelID,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.chanID);
            Utils.ReadChild<UInt64>(node, CommonConstant.InputRange,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.inputRange);
            Utils.ReadChild<UInt64>(node, CommonConstant.ChannelStatus,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.channelStatus);
            Utils.ReadChild<float>(node, CommonConstant.SampleRate,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.sampleRate);
            Utils.ReadChild<float>(node, CommonConstant.CalibGain,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.calibGain);
            Utils.ReadChild<float>(node, CommonConstant.CalibOffset,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.calibOffset);
            Utils.ReadChild<float>(node, CommonConstant.Sensitivity,
                AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.sensitivity);
        }

        /// <summary>
        /// The owning equipment is written as its Id under Equipment, which is the element
        /// LoadFromXML reads into equipmentId. parentEquipment must be set before saving, because
        /// its Id is read directly.
        /// </summary>
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);

            Utils.AddChild(node, CommonConstant.Equipment, this.parentEquipment.Id, false);
            Utils.AddChild(node, CommonConstant.ChannelID, this.chanID, false);
            Utils.AddChild(node, CommonConstant.InputRange, this.inputRange, false);
            Utils.AddChild(node, CommonConstant.ChannelStatus, this.channelStatus, false);
            Utils.AddChild(node, CommonConstant.SampleRate, this.sampleRate, false);
            Utils.AddChild(node, CommonConstant.CalibGain, this.calibGain, false);
            Utils.AddChild(node, CommonConstant.CalibOffset, this.calibOffset, false);
            Utils.AddChild(node, CommonConstant.Sensitivity, this.sensitivity, false);
        }

        #endregion
    }
    public class CoCo80Unit : AoUnit
    {
        #region IXmlSerializer Members

        /// <summary>
        /// After the base content, writes the IDs of this unit's Parameters as one list string
        /// under Parameters.
        /// </summary>
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);

            Utils.AddChild(node, CommonConstant.Parameters, BuildIDListString(this.Parameters), false);
        }

        #endregion
    }
    public class CoCo80User : AoUser
    {
    }
    public class CoCo80UserGroup : AoUserGroup
    {
    }
}
