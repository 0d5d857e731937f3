using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Common;

namespace EDM.Recording
{
    /// <summary>
    /// ReadHeader and ReadExternalHeader append to recordLines and add to headerLen without
    /// clearing either. GetHeaderInfo always reads indices 0 to 11, so an instance only reflects
    /// the first header it has parsed.
    /// </summary>
    public class UFFFileHeader
    {
        /// <summary>
        /// 一条记录完整写入完成
        /// </summary>
        private bool bRecordsReady = false;
        /// <summary>
        /// 二进制uff中第二行，数据的字节数
        /// </summary>
        private long b_ByteCount = 0;
        /// <summary>
        /// 二进制uff中第二行，字节序
        /// </summary>
        private Binary_ByteOrder b_ByteOrder;
        /// <summary>
        /// 二进制uff中第二行，每个点占用的字节数
        /// </summary>
        private int b_BytesPerPoint = 0;
        /// <summary>
        /// 二进制uff中第二行，浮点数格式
        /// </summary>
        Binary_FloatPointFormat b_FloatFormat;
        /// <summary>
        /// 6b格式的UFF默认该值为11，即第一行之后的ASCII记录行数
        /// </summary>
        private const int b_NumberOfAsciiLines = 11;
        /// <summary>
        /// 头文件信息是否已经初始化（常被用来指示该文件是否可见信号文件）
        /// </summary>
        private bool bHeaderInfoReady = false;
        /// <summary>
        /// Set by GetHeaderInfo from the ordinate type and the spacing flag. ReadHeader multiplies
        /// it by the point count to size the ASCII data block without reading it.
        /// </summary>
        private int charsPerPoint;

        /// <summary>
        /// Text of records 1 to 5, cached by GetHeaderInfo. _R3 holds the record 3 DateTime
        /// converted with ToString, so its format follows the current culture.
        /// </summary>
        string _R1, _R2, _R3, _R4, _R5;
        /// <summary>
        /// Field names carry their source position: R6F2 is taken from recordLines[6].Fields[1], so
        /// RnFm is field m-1 of record line n.
        /// </summary>
        FunctionType functionType_R6F1;
        int functionIDNo_R6F2, verseqNo_R6F3, loadcaseNo_R6F4;
        string respEntity_R6F5;
        int respNode_R6F6;
        ResponseReferenceDirection respDirection_R6F7;
        string refEntity_R6F8;
        int refNode_R6F9;
        ResponseReferenceDirection refDirection_R6F10;
        R7F1_OrdinateDataType dataType_R7F1;
        /// <summary>
        /// Number of data points from record 7. Both read methods use it to size or count the data
        /// rows.
        /// </summary>
        long pointsCount_R7F2;
        /// <summary>
        /// GetHeaderInfo treats only the value 1 as even spacing. Any other value leaves
        /// abscissaMin and abscissaInc untouched and selects the wider uneven layout.
        /// </summary>
        int even_R7F3;
        float abscissaMin_R7F4, abscissaInc_R7F5;
        float zValue_R7F6;
        /// <summary>
        /// Records 8 to 11 share one layout: data type, three exponents (length, force,
        /// temperature), label and unit.
        /// </summary>
        R8F1_SpecificDataType dataType_R8F1;
        int expoLength_R8F2, expoForce_R8F3, expoTempe_R8F4;
        string label_R8F5, unit_R8F6;
        R8F1_SpecificDataType dataType_R9F1;
        int expoLength_R9F2, expoForce_R9F3, expoTempe_R9F4;
        string label_R9F5, unit_R9F6;
        R8F1_SpecificDataType dataType_R10F1;
        int expoLength_R10F2, expoForce_R10F3, expoTempe_R10F4;
        string label_R10F5, unit_R10F6;
        R8F1_SpecificDataType dataType_R11F1;
        private int expoLength_R11F2;
        private int expoForce_R11F3;
        private int expoTempe_R11F4;
        private string label_R11F5;
        private string unit_R11F6;

        /// <summary>
        /// All of the following properties return defaults until GetHeaderInfo has run.
        /// </summary>
        public string Record1 { get { return _R1; } }
        public string Record2 { get { return _R2; } }
        public string Record3 { get { return _R3; } }
        public string Record4 { get { return _R4; } }
        public string Record5 { get { return _R5; } }
        public FunctionType FunctionType { get { return functionType_R6F1; } }
        public int FunctionIDNumber { get { return functionIDNo_R6F2; } }
        public int VersionORSequenceNumber { get { return verseqNo_R6F3; } }
        public int LoadCaseNumber { get { return loadcaseNo_R6F4; } }
        public string ResponseEntityName { get { return respEntity_R6F5; } }
        public int ResponseNode { get { return respNode_R6F6; } }
        public ResponseReferenceDirection ResponseDirection { get { return respDirection_R6F7; } }
        public string ReferenceEntityName { get { return refEntity_R6F8; } }
        public int ReferenceNode { get { return refNode_R6F9; } }
        public ResponseReferenceDirection ReferenceDirection { get { return refDirection_R6F10; } }
        public R7F1_OrdinateDataType DataType { get { return dataType_R7F1; } }
        public long PointsCount { get { return pointsCount_R7F2; } }
        /// <summary>
        /// True only for exactly 1; 0 or any other value reads as uneven.
        /// </summary>
        public bool IsEvenSpacing { get { return even_R7F3 == 1; } }
        public float AbscissaMin { get { return abscissaMin_R7F4; } }
        public float AbscissaInc { get { return abscissaInc_R7F5; } }
        public float ZValue { get { return zValue_R7F6; } }
        public R8F1_SpecificDataType AbscissaDataType { get { return dataType_R8F1; } }
        public int AbscissaLengthExponent { get { return expoLength_R8F2; } }
        public int AbscissaForceExponent { get { return expoForce_R8F3; } }
        public int AbscissaTempExponent { get { return expoTempe_R8F4; } }
        public string AbscissaLabel { get { return label_R8F5; } }
        public string AbscissaUnit { get { return unit_R8F6; } }
        public R8F1_SpecificDataType OrdiNumDataType { get { return dataType_R9F1; } }
        public int OrdiNumLengthExponent { get { return expoLength_R9F2; } }
        public int OrdiNumForceExponent { get { return expoForce_R9F3; } }
        public int OrdiNumTempExponent { get { return expoTempe_R9F4; } }
        public string OrdiNumLabel { get { return label_R9F5; } }
        public string OrdiNumUnit { get { return unit_R9F6; } }
        public R8F1_SpecificDataType OrdiDenomDataType { get { return dataType_R10F1; } }
        public int OrdiDenomLengthExponent { get { return expoLength_R10F2; } }
        public int OrdiDenomForceExponent { get { return expoForce_R10F3; } }
        public int OrdiDenomTempExponent { get { return expoTempe_R10F4; } }
        public string OrdiDenomLabel { get { return label_R10F5; } }
        public string OrdiDenomUnit { get { return unit_R10F6; } }
        public R8F1_SpecificDataType ZDataType { get { return dataType_R11F1; } }
        public int ZLengthExponent { get { return expoLength_R11F2; } }
        public int ZForceExponent { get { return expoForce_R11F3; } }
        public int ZTempExponent { get { return expoTempe_R11F4; } }
        public string ZLabel { get { return label_R11F5; } }
        public string ZUnit { get { return unit_R11F6; } }
        //----------------------------------------------------------------------
        /// <summary>
        /// 记录UFF文件头各行
        /// </summary>
        private List<UFFRecordLine> recordLines = new List<UFFRecordLine>();


        /// <summary>
        /// 记录UFF文件头与数据部分的边界信息（并非完整Header字节，当通过对象初始化而非文件时，该项并非文件实际）
        /// </summary>
        private long headerLen = 0;
        /// <summary>
        /// 用于读取UFF文件头
        /// </summary>
        private System.IO.StreamReader headerReader = null;
        /// <summary>
        /// 用于写入UFF文件头
        /// </summary>
        private System.IO.StreamWriter headerWriter = null;
        /// <summary>
        /// UFF文件头是否为6b格式的
        /// </summary>
        private bool isBinary = false;
        /// <summary>
        /// 相应UFF文件数据部分一行的有限个数的点数
        /// </summary>
        private int pointsPerRow;
        private int m_numPerRow;

        /// <summary>
        /// The parameterless constructor creates an empty UFFSignal here, and the (UFFSignal, bool)
        /// constructor stores its argument as is. The Signal setter can replace it later.
        /// </summary>
        private UFFSignal signal;
        /// <summary>
        /// 是否为从外部记录数据头
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsExternalUFFHeader { set; get; }

        /// <summary>
        /// UFF文件文件头对象构造函数
        /// </summary>
        public UFFFileHeader() 
        {
            // This ensures Signal is never null for the ISignal constructor and
            // BindToExternalSignal, which call InitilizeFromExternal on it.
            signal = new UFFSignal();
        }

        /// <summary>
        /// Only sets the format flag. The record lines stay empty until InitializeRecordingLines or
        /// a read fills them.
        /// </summary>
        public UFFFileHeader(bool isBinary) : this()
        {
            this.isBinary = isBinary;
        }

        /// <summary>
        /// 导出的时候使用此函数
        /// </summary>
        /// <param name="sig"></param>
        public UFFFileHeader(EDM.RecordingInterface.ISignal sig) : this()
        {
            // Fills the signal but builds no record lines, unlike BindToExternalSignal.
            Signal.InitilizeFromExternal(sig);
        }
        /// <summary>
        /// 将sig赋予该文件头，并初始化头信息
        /// </summary>
        /// <param name="sig"></param>
        public void BindToExternalSignal(EDM.RecordingInterface.ISignal sig)
        {
            // The signal must be filled first, because InitializeFromSignal reads its name, frame
            // sizes and recording properties. InitializeFromSignal appends twelve lines to
            // whatever recordLines already holds.
            Signal.InitilizeFromExternal(sig);
            InitializeFromSignal();
        }

        /// <summary>
        /// UFF文件文件头对象构造函数
        /// </summary>
        /// <param name="uffSignal">Signal文件</param>
        /// <param name="isBin">是否为二进制文件</param>
        public UFFFileHeader(UFFSignal uffSignal, bool isBin) 
        {
            // This constructor does not chain to this(), so a null uffSignal leaves Signal null
            // and InitializeFromSignal returns without building lines.
            signal = uffSignal;
            isBinary = isBin;
            InitializeFromSignal();
        }

        /// <summary>
        ///  头信息是否已已完整输入该对象
        /// </summary>
        public bool HeaderInfoReady
        {
            get { return bHeaderInfoReady; }
        }
        /// <summary>
        /// 二进制UFF文件头中第二条记录，指定每个数据点的字节数
        /// </summary>
        public int B_BytesPerPoint
        {
            // Set by InitializeFromSignal for binary output, and again by GetHeaderInfo from the
            // ordinate type and spacing.
            get { return b_BytesPerPoint; }
        }
        /// <summary>
        /// 二进制UFF文件中，数据区字节数
        /// </summary>
        public long B_ByteCount
        {
            // After GetHeaderInfo it is field 5 of the binary first line. InitializeFromSignal
            // computes it instead as bytes per point times data length.
            get { return b_ByteCount; }
        }
        /// <summary>
        /// 二进制UFF文件中，字节序格式
        /// </summary>
        public Binary_ByteOrder B_ByteOrder
        {
            // Unknown after InitializeFromSignal; field 2 of the binary first line after
            // GetHeaderInfo.
            get { return b_ByteOrder; }
        }
        /// <summary>
        /// 一个数据点，在ASCII文件中占用的字节数
        /// </summary>
        public int CharsPerPoint
        {
            get { return charsPerPoint; }
        }
        /// <summary>
        /// ASCII文件中，数据区每一行的点数
        /// </summary>
        public int PointsPerRow
        {
            get { return pointsPerRow; }
        }

        public bool IsBinary { get { return isBinary; } }
        /// <summary>
        /// Sum of the encoded byte length plus 2 for every header line counted while reading.
        /// Objects built from a signal leave it at 0.
        /// </summary>
        public long HeaderLength { get { return headerLen; } }
        public bool IsHeaderInfoReady { get { return bHeaderInfoReady; } }
        public bool IsRecordsReady { get { return bRecordsReady; } }
        /// <summary>
        /// UFF各记录行
        /// </summary>
        public virtual IList<UFFRecordLine> Records
        {
            get { return recordLines; }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any index outside 0 to Count-1, including every
        /// index while recordLines is empty.
        /// </summary>
        public virtual UFFRecordLine this[int index]
        {
            get
            {
                if (index < 0 ||
                    index >= recordLines.Count)
                { throw new ArgumentOutOfRangeException(" public virtual UFFRecordLine this[int index]"); }

                return recordLines[index];
            }
        }

        public UFFSignal Signal
        {
            get { return signal; }
            set { signal = value; }
        }
        /// <summary>
        /// 当前读取信号在文件中的开始位置
        /// </summary>
        private long posInFile = 0;
        /// <summary>
        /// The startPos value passed to the last ReadHeader or ReadExternalHeader call, before
        /// either adjusted it.
        /// </summary>
        public long Position { get { return posInFile; } }


        /// <summary>
        /// Builds the twelve lines straight from the UFFSignal and its Recording properties. It
        /// neither sets bRecordsReady nor calls GetHeaderInfo, so HeaderInfoReady stays false and
        /// GetHeaderInfo itself returns false on lines built only here. Signal.Recording must be
        /// non-null, because records 3 to 6 read its RecordingProperty.
        /// </summary>
        private void InitializeFromSignal()
        {
            if (Signal == null) return;

            //为减少信号导出的空间大小，nvh格式时取framesize，time和frequency格式时取framesize*framecount
            UInt64 dataLength = 0;
            // Frequency signals export one frame; all other types export every frame. For example,
            // FrameSize 1024 and FrameCount 10 give 1024 points for a frequency signal and 10240
            // for a time signal.
            if (signal.Type == RecordingInterface.SignalType.Frequency)
            {
                dataLength = Signal.FrameSize;
            }
            else
            {
                dataLength = Signal.FrameSize * Signal.FrameCount;
            }

            if (IsBinary)
            {
                // Fixed at 1 here, so the ternaries below always choose 8 bytes for complex points
                // and 4 for real points.
                int numberOfValuesPerRow = 1;

                if (Signal.IsComplexData)
                {
                    dataType_R7F1 = R7F1_OrdinateDataType.ComplexSingle;
                    //复数只支持浮点格式
                    b_BytesPerPoint = (numberOfValuesPerRow == 1 ? 8 : 12);
                }
                else
                {
                    dataType_R7F1 = R7F1_OrdinateDataType.RealSingle;
                    b_BytesPerPoint = (numberOfValuesPerRow == 1 ? 4 : 8);
                }

                // The cast to long happens before the multiply. For example, 10240 real points at
                // 4 bytes give 40960.
                b_ByteCount = b_BytesPerPoint * (long)dataLength;
                b_ByteOrder = Binary_ByteOrder.Unknown;
                b_FloatFormat = Binary_FloatPointFormat.Unknown;
            }

            UFFRecordLine rec1 = null;
            object[] values = null;
            if (IsBinary)
            {
                rec1 = new UFFRecordLineSub00_Bin();
                // GetHeaderInfo reads these positions back by index: 2 as byte order, 3 as float
                // format, 4 as the ASCII line count (which the readers require to be 11) and 5 as
                // the data byte count.
                values = new object[] {"58", 'b',
                          1, //每个数对应的点数
                          2, //采用二进制浮点数(IntelX86)
                          b_NumberOfAsciiLines, //后续ASCII记录行数
                          b_ByteCount, //数据的字节数
                          0,0, //无附加数据
                          0,0 
                    };
            }
            else
            {
                //用ASCII格式
                rec1 = new UFFRecordLineSub00();
                // The ASCII first line holds only the dataset number.
                values = new object[] { "58" };
            }

            // SetFieldValue's result is ignored here, whereas InitializeRecordingLines stops at
            // the first line that rejects its values.
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);


            rec1 = new UFFRecordLineSub01();
            values = new object[] { signal.Name };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub02();
            // Record 2 text names the chosen format.
            values = new object[] { isBinary ? "UFF Binary Format" : "UFF ASCII Format" };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub03();
            values = new object[] { signal.Recording.RecordingProperty.CreateTime };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub04();
            values = new object[] { signal.Recording.RecordingProperty.TestNote };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub05();
            values = new object[] { signal.Recording.RecordingProperty.User };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub06();
            // Record 6 holds the function type, three zeros, the instruments text as response
            // entity with node 2, and a NONE reference with node 1. Both directions are NoType.
            values = new object[] { signal.FunctionType, 
                                            0, 0, 0, 
                                            signal.Recording.RecordingProperty.Instruments,
                                            2, ResponseReferenceDirection.NoType,
                                            CommonConstant.NONE,
                                            1, ResponseReferenceDirection.NoType
                                           };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub07();
            // Record 7 marks even spacing (1). Start and step are written as float strings in
            // InvariantCulture, so the decimal separator is always '.', and the z value is 0.
            values = new object[] { Signal.IsComplexData ? R7F1_OrdinateDataType.ComplexSingle : R7F1_OrdinateDataType.RealSingle,
                                    dataLength, 1, // evenly spaced: start and step
                                    ((float)Signal.Properties.xStart).ToString(CultureInfo.InvariantCulture),
                                    ((float)Signal.Properties.xStep).ToString(CultureInfo.InvariantCulture), 0f };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub08();
            // The abscissa type is Time for time signals and Frequency for all others; label and
            // unit come from index 0 of the signal.
            values = new object[] { Signal.Type == RecordingInterface.SignalType.Time ? R8F1_SpecificDataType.Time : R8F1_SpecificDataType.Frequency, 0, 0, 0, 
                              signal.GetLabel(0), signal.GetUnit(0) };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub09();
            // The ordinate uses the General type, with label and unit from index 1.
            values = new object[] { R8F1_SpecificDataType.General, 0, 0, 0, 
                              signal.GetLabel(1), signal.GetUnit(1) };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub10();
            // Records 10 and 11 are placeholders with type Unknown, zero exponents and NONE texts.
            values = new object[] { R8F1_SpecificDataType.Unknown, 0, 0, 0, 
                              CommonConstant.NONE, CommonConstant.NONE };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);

            rec1 = new UFFRecordLineSub11();
            values = new object[] { R8F1_SpecificDataType.Unknown, 0, 0, 0, 
                              CommonConstant.NONE, CommonConstant.NONE };
            rec1.SetFieldValue(values);
            recordLines.Add(rec1);
        }
        /// <summary>
        /// 根据信号参数，初始化各行记录
        /// </summary>
        /// <param name="isBinary">是否为二进制UFF格式</param>
        /// <param name="signal">被拷贝的头信息来源</param>
        /// <returns></returns>
        internal bool InitializeRecordingLines(bool isBinary, EDM.RecordingInterface.ISignal signal)
        {
            // Clearing first makes this method safe to call again on the same object; headerLen is
            // not touched. Inside this method, Signal (capital S) is the header's own signal
            // field, while lowercase signal is the parameter, and both are used below.
            this.recordLines.Clear();
            this.isBinary = isBinary;

            // This local array shadows the field; this.recordLines is the list that is kept.
            UFFRecordLine[] recordLines = null;
            if (this.isBinary)
            {
                // Only the first line differs between formats. The other eleven record types are
                // the same in both arrays, in record order.
                recordLines = new UFFRecordLine[]{new UFFRecordLineSub00_Bin(), new UFFRecordLineSub01(), new UFFRecordLineSub02(), 
                                            new UFFRecordLineSub03(), new UFFRecordLineSub04(), 
                                            new UFFRecordLineSub05(), new UFFRecordLineSub06(),
                                            new UFFRecordLineSub07(),new UFFRecordLineSub08(), 
                                            new UFFRecordLineSub09(), new UFFRecordLineSub10(), 
                                            new UFFRecordLineSub11()};
            }
            else
            {
                recordLines=new UFFRecordLine[]{new UFFRecordLineSub00(), new UFFRecordLineSub01(), new UFFRecordLineSub02(), 
                                            new UFFRecordLineSub03(), new UFFRecordLineSub04(), 
                                            new UFFRecordLineSub05(), new UFFRecordLineSub06(),
                                            new UFFRecordLineSub07(),new UFFRecordLineSub08(), 
                                            new UFFRecordLineSub09(), new UFFRecordLineSub10(), 
                                            new UFFRecordLineSub11()};
            }
            this.recordLines.AddRange(recordLines);

            // cnt is 12, so values[i] is fed to recordLines[i] in the loop at the end.
            int cnt = this.recordLines.Count;
            object[][] values = new object[cnt][];

            //为减少信号导出的空间大小，nvh格式时取framesize，time和frequency格式时取framesize*framecount
            UInt64 dataLength = 0;
            // One frame is exported when the header's Signal is a frequency signal or the
            // parameter is an ODSSignal with IsMoreFrame. The ?. comparison is false for any
            // non-ODS parameter.
            if (Signal.Type == RecordingInterface.SignalType.Frequency || (signal as ODSSignal)?.IsMoreFrame == true)
            {
                dataLength = Signal.FrameSize;
            }
            else  //时间信号导出完整信号
            {
                // An ODS portion export takes all frames of the header's Signal. A UFFSignal
                // parameter uses its BlockSize; any other parameter uses its own frame size times
                // frame count.
                if ((signal as ODSSignal) != null && (signal as ODSSignal).IsPortionExport)
                    dataLength = Signal.FrameSize * Signal.FrameCount;
                else // a UFF time signal's last frame holds only the rest of its points
                    dataLength = signal is UFFSignal ? signal.Properties.BlockSize : signal.FrameSize * signal.FrameCount;

                // A parameter without a Recording overrides the choice above with one frame of the
                // header's Signal.
                if (signal.Recording == null)
                {
                    //头文件中没有meta数据的导入，会造成长度变化，后面会因字节不够出现异常
                    dataLength = Signal.FrameSize;
                }
            }

            #region  确定是用先求长度
            // This value becomes the record 7 spacing flag: 1 for even spacing, 0 for values
            // stored with their own x. The checks below may set it to 0, and the interpolation
            // check last of all resets it to 1, overriding every earlier case.
            int numberOfValuesPerRow = 1;
            if ((signal as NVHSignal) != null && (signal as NVHSignal).relatedSubmatrix != null)
            {
                var submatrix = (signal as NVHSignal).relatedSubmatrix;
                var column = submatrix.GetIndependentColumn();
                // Starting at double.Epsilon keeps spacing even when no third generation parameter
                // exists, since Abs(Epsilon) is not greater than Epsilon. For example, a third
                // parameter of 0.5 passes the test and sets the flag to 0.
                double initialValue = double.Epsilon;
                if (column != null && column.GenerationParameters.Length > 2)
                {
                    initialValue = column.GenerationParameters[2];
                }
                // 如果x轴的起始值不为0，则不按等间隔存放
                if (Math.Abs(initialValue) > double.Epsilon)
                {
                    numberOfValuesPerRow = 0;
                }
            }
            var fp = signal.Properties as EDM.RecordingInterface.FrequencyDomainSignalProperties;
            // The as-cast leaves fp null for non-frequency properties, which skips this check and
            // the octave note further down.
            if (fp != null && fp.octaveType > 0) numberOfValuesPerRow = 0;             //倍频程的可以存储low位
            //阶次数据的xAxisInSerise是无量纲的，在这里作补充处理
            if (signal.Properties.NvhType == _NVHType.RampTacho)
            {
                // The RampTacho NVH type is always written as unevenly spaced.
                numberOfValuesPerRow = 0;
            }

            //对于SweptSine类型，且x轴是对数格式的，不存在x轴的初值和步长值
            if (signal.Properties.isSweptSineAPS || signal.Properties.isSweptSineCPS || signal.Properties.isSweptSineFRF ||
                   signal.Properties.isVCSSineSignal && signal.Properties.NvhType == _NVHType.VCS)
            {
                // In the condition above, && binds tighter than ||, so the VCS type check applies
                // only to isVCSSineSignal; any of the three swept-sine flags qualifies on its own.
                if (signal.Properties.xAxisLogFormat)
                {
                    numberOfValuesPerRow = 0;
                }
            }

            var currentSignal = signal as CommonSignal;
            // The parameter must be a CommonSignal; otherwise currentSignal is null and this call
            // throws.
            if (currentSignal.NeedLinearInterpolation())
            {
                numberOfValuesPerRow = 1;
            }

            // number is the byte size per point: 4 (even) or 8 (uneven) for real, and 8 or 12 for
            // complex. These match the binary sizes GetHeaderInfo assigns for single precision.
            int number = 0;
            if (Signal.IsComplexData)
            {
                // This type may still be replaced by the NvhType switch before record 7 is built.
                dataType_R7F1 = R7F1_OrdinateDataType.ComplexSingle;
                //复数只支持浮点格式
                number = (numberOfValuesPerRow == 1 ? 8 : 12);
            }
            else
            {
                dataType_R7F1 = R7F1_OrdinateDataType.RealSingle;
                number = (numberOfValuesPerRow == 1 ? 4 : 8);
            }
            #endregion

            //先求出第一行记录，第二行，然后第三，四，....顺序新建行
            if (isBinary)
            {
                // The byte count is computed in ulong. For example, 2048 complex points with even
                // spacing give 8 × 2048 = 16384.
                values[0] = new object[] {CommonConstant.uff58, 'b',  
                          1, //每个数对应的点数
                          2, //采用二进制浮点数(IntelX86)
                          b_NumberOfAsciiLines, //后续ASCII记录行数
                          (ulong)number * (ulong)dataLength, //数据的字节数
                          0,0, //无附加数据
                          0,0 };
            }
            else
            {
                //用ASCII格式
                values[0] = new object[] {CommonConstant.uff58};
            }
            //头文件第二行
            values[1] = new object[] {signal.Name};
            //第三行
            values[2] = new object[] { isBinary ? "UFF Binary Format" : "UFF ASCII Format" };
            //第四行 信号创建时间
            //Signal.Recording 为空说明是计算信号
            values[3] = new object[] { (Signal.Recording != null && signal.Properties.generatedTime._DateTime == DateTime.MinValue) ? Signal.Recording.RecordingProperty.CreateTime : signal.Properties.GeneratedTime._DateTime };     //创建时间
            //第五行 测试记录
            string testNote = "";
            // Computed signals with no Recording get an empty test note.
            if (signal.Recording != null)
            {
                testNote = signal.Recording.RecordingProperty.TestNote;
            }

            //倍频程的需要加一个
            if (fp != null && fp.octaveType > 0)
            {
                //第一位是倍频性类型，第二位是权重类型
                testNote += string.Format(" #{0}", fp.octaveType) + string.Format(",{0}$octave", fp.weightingType);
            }

            // For octave data the note gains a suffix. With octaveType 3 and a weighting type
            // whose ToString is "A", a note "run1" becomes "run1 #3,A$octave".
            values[4] = new object[] { testNote }; //测试记录
            //第六行 操作人
            if (signal.Recording != null)
            {
                // The operator comes from the recording when there is one.
                values[5] = new object[] { signal.Recording.RecordingProperty.User };
            }
            else if (signal is RecordingInterface.ILiveSignal)
            {
                // This branch runs only when the parameter has no Recording. The name then comes
                // from the header's own Signal.Recording, cast to CommonRecording, if that is set,
                // and the fixed text is used otherwise.
                values[5] = new object[] { Signal.Recording != null ? (Signal.Recording as CommonRecording).exportStatus.ExportOperatorName : "Compute Analysis is no user." };
            }
            else
                values[5] = new object[] { "Compute Analysis is no user." };

            //仪器信息
            string instr = "No Instruments.";
            //为null的特殊情况出现在，计算signal
            if (signal.Recording != null)
            {
                instr = signal.Recording.RecordingProperty.Instruments;
            }

            // Fills the response entity from the channel name and writes it back into the signal's
            // properties. For example, "Acc (Ch3)" gives "Ch3", "Map (a,b)" stays "NONE", and
            // "Ch1" gives "Ch1". A '(' with no ')' after it makes the Substring length negative,
            // which throws.
            if (string.IsNullOrEmpty(signal.Properties.maResponseEntity) || signal.Properties.maResponseEntity == "NONE")
            {
                signal.Properties.maResponseEntity = "NONE";
                string channelName = signal.Name;
                int leftp = channelName.IndexOf('(');
                if (leftp > -1)
                {
                    int rightp = channelName.LastIndexOf(")");
                    string channelCore = channelName.Substring(leftp + 1, rightp - leftp - 1);
                    //如果是用逗号隔开的,这个时候说明是2D信号没有通道信息
                    if (!channelCore.Contains(","))
                        signal.Properties.maResponseEntity = channelCore;
                }
                else
                    signal.Properties.maResponseEntity = channelName;
            }
            // Like the response entity, an empty reference entity is stored back into the signal
            // as "NONE".
            if (string.IsNullOrEmpty(signal.Properties.maReferenceEntity))
            {
                signal.Properties.maReferenceEntity = "NONE";
            }

            //第七行：Function Type
            values[6] = new object[] { Signal.FunctionType, 
                                         0, 0, 0, 
                                         signal.Properties.maResponseEntity,
                                         signal.Properties.maResponseID,
                                         signal.Properties.maResponseDirection,
                                         signal.Properties.maReferenceEntity, 
                                         signal.Properties.maReferenceID,
                                         signal.Properties.maReferenceDirection
                                           };

            //第八行 信号数据类型与计数等
            float xStart = (numberOfValuesPerRow == 0 ? 0 : (float)Signal.Properties.xStart);
            // For uneven spacing both the start value above and this step are written as 0; the
            // actual x values then travel with the data.
            float xStep = (numberOfValuesPerRow == 0 ? 0 : (float)Signal.Properties.xStep);
            // This switch runs after number and values[0] were set, so it changes only the type
            // written to record 7 and later cached by GetHeaderInfo.
            switch (Signal.Properties.NvhType)
            {
                case _NVHType.LogSweep:
                case _NVHType.InstantaneousFrequencies:
                case _NVHType.VCS:
                    dataType_R7F1 = R7F1_OrdinateDataType.ComplexSingle;
                    break;
                default:
                    break;

            }
            // Field order of record 7: type, point count, spacing flag, start, step and z value.
            // GetHeaderInfo reads them back at indices 0 to 5.
            values[7] = new object[] { dataType_R7F1, //数据类型
                            dataLength, //信号数据量
                            numberOfValuesPerRow, //是否等间隔
                            xStart.ToString(CultureInfo.InvariantCulture), //x坐标的起始值
                            xStep.ToString(CultureInfo.InvariantCulture), //x坐标的步长
                            0f
                            }; //波形的z坐标

            //第九行 X轴数据
            values[8] = new object[] { Signal.Type == RecordingInterface.SignalType.Time ? R8F1_SpecificDataType.Time : R8F1_SpecificDataType.Frequency, 
                              0, 0, 0, 
                              string.IsNullOrEmpty(signal.Properties.xName) ? signal.Properties.SignalType.ToString() : signal.Properties.xName,
                              signal.Properties.defaultUnitX};

            //第10行 Y轴数值类型（信号名最大不超过20个字符）
            string amp = "";
            // IsExportingUFF is raised only around GetLabel(1), and the finally block clears it
            // even if GetLabel throws. A parameter that is not a CommonSignal gets its label
            // without the flag.
            var sig = signal as CommonSignal;
            try
            {
                if (sig != null)
                {
                    sig.IsExportingUFF = true;
                }
                amp = signal.GetLabel(1);
            }
            finally
            {
                if (sig != null)
                {
                    sig.IsExportingUFF = false;
                }
            }
            string signalName = signal.Properties.signalName;
            // Names of 21 or more characters are cut to their first 20; a 20-character name is
            // kept whole. signalName must not be null.
            if (signalName.Length >= 21)
            {
                signalName = signalName.Substring(0, 20);
            }
            // The ordinate label is the signal name. The unit has "²" replaced by "2" and all
            // spaces removed, so "g² / Hz" becomes "g2/Hz".
            values[9] = new object[] { R8F1_SpecificDataType.Unknown, 
                              0, 0, 0, 
                              signalName, //name as abs
                              amp.Replace("²", "2").Replace(" ", "") //去掉平方符号与空格，兼容常用uff读取软件
                                       };
            //第11行 Ordinate Denominator数值类型
            values[10] = new object[] { R8F1_SpecificDataType.Unknown, 
                              0, 0, 0, 
                              CommonConstant.NONE, 
                              CommonConstant.NONE 
                                      };
            //第12行 Z轴数值类型
            values[b_NumberOfAsciiLines] = new object[] { R8F1_SpecificDataType.Unknown, 
                              0, 0, 0, 
                              CommonConstant.NONE, 
                              CommonConstant.NONE
                                     };
            //设置到记录行
            UFFRecordLine setLine = null;

            // Lines are filled in order and the loop stops at the first line whose SetFieldValue
            // returns false. In that case i stays below 12 and the method returns false before
            // bRecordsReady is set.
            int valueLength = values.Length;
            int i = 0;
            for (i = 0; i < valueLength; i++)
            {
                setLine = recordLines[i];
                if (!setLine.SetFieldValue(values[i]))
                    break;
            }

            if (i < valueLength) return false;

            //记录记录完成
            bRecordsReady = true;
            // The result is GetHeaderInfo's, which caches the fields and sets HeaderInfoReady.
            return GetHeaderInfo();
        }

        /// <summary>
        /// Parses one dataset 58 header from startPos using the given encoding. On success startPos
        /// is moved past the header and the data; most failures reset it to 0. Unlike ReadHeader,
        /// this method reads the record id from the whole trimmed line, marks the lines as
        /// external, and measures ASCII data by reading its rows.
        /// </summary>
        public bool ReadExternalHeader(System.IO.FileStream fs,System.Text.Encoding uffEncoding, ref long startPos)
        {
            // Position keeps the start offset the caller passed in.
            posInFile = startPos;

            //fs为初次打开，定位到首部
            fs.Seek(startPos, System.IO.SeekOrigin.Begin);
            // A start of 0 is raised to 1 after the seek. The seek itself used 0, but every offset
            // later added to startPos carries one extra byte.
            startPos = startPos == 0 ? 1 : startPos;

            // StreamReader reads ahead in buffers, so fs.Position moves in buffer-sized steps. For
            // that reason offsets here are built by summing line byte lengths, and the fs.Position
            // test in the skip loop reflects buffered reads, not the current line.
            headerReader = new System.IO.StreamReader(fs, uffEncoding);
            try
            {
                //头文件第一行
                string firstLine = headerReader.ReadLine();
                int iValue = 0;
                // The first line should be "-1". If it is not, its byte length plus 2 is added to
                // startPos and the next line must be "-1"; for example, a 4-byte stray line moves
                // startPos by 6.
                if (!int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) || -1 != iValue)
                {
                    startPos += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                    firstLine = headerReader.ReadLine();
                    // This second check parses with the current culture rather than InvariantInfo.
                    if (!int.TryParse(firstLine, out iValue) || -1 != iValue)
                    {
                        // At end of stream, where ReadLine returns null, or on a blank line,
                        // startPos keeps the advanced value. Otherwise four more lines are
                        // consumed and startPos is reset to 0. The result is false either way.
                        if (!string.IsNullOrEmpty(firstLine))
                        {
                            //记录必须满足-1 58的头文件格式，否则返回失败
                            firstLine = headerReader.ReadLine();
                            firstLine = headerReader.ReadLine();
                            firstLine = headerReader.ReadLine();
                            firstLine = headerReader.ReadLine();
                            startPos = 0;
                        }
                        return false;
                    }
                }
                //这里使用分割符－1，将外部规范规定UFF数据，前后进行分离
                UFFRecordLine rec = null;
                
                // Every +2 in these sums assumes CR LF line endings.
                headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                //第二行
                firstLine = headerReader.ReadLine();
                //第二行为记录类型号，其它类型的记录需要跳过直到58类型
                int id = 0;
                // If the trimmed line does not parse, id stays 0 and the later id check fails.
                int.TryParse(firstLine.Trim(), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out id);
                // These dataset types are skipped until a dataset 58 follows a "-1". isHit starts
                // true, the "-1" closing the skipped dataset clears it, and the next "-1" sets it
                // again, so the loop stops only on a 58 line that follows an opening "-1". For
                // example, "15 … -1 / -1 / 58" stops on the 58 line.
                if (id == 15 ||
                          id == 18 ||
                          id == 55 ||
                          id == 82 ||
                          id == 151 ||
                          id == 164
                    )
                {
                    bool isHit = true;                       //从第二个-1开始查找

                    while (fs.Position < fs.Length && !(id == CommonConstant.uff58 && isHit))
                    {
                        if (isHit && int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                        {
                            isHit = false;
                        }
                        else if (int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                        {
                            isHit = true;
                        }

                        //-1之后无记录路过
                        firstLine = headerReader.ReadLine();
                        // In this loop each newly read line is added to headerLen right after it
                        // is read, so the skipped datasets count toward HeaderLength.
                        headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                        int.TryParse(firstLine.Trim(), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out id);
                    }
                }

                // Anything other than dataset 58 at this point ends the read with startPos reset
                // to 0.
                if (id != CommonConstant.uff58)
                {
                    startPos = 0;
                    return false;
                }
                
                // The binary form is detected by a trailing 'b' on the trimmed-free line;
                // ReadHeader checks column 6 instead.
                if (firstLine.EndsWith("b"))
                {
                    isBinary = true;
                    rec = new UFFRecordLineSub00_Bin() { };
                    //解析读入的记录行
                    rec = rec.FromString(firstLine);

                    //解析为空，不是二进制格式数据
                    if (null == rec)
                    {
                        //二进制头文件解析失败，不是标准的UFF格式，读取失败
                        startPos = 0;
                        return false;
                    }
                    else if (rec.Fields[4].GetValue<int>() != b_NumberOfAsciiLines)//第4项记录的行数不符表明错误
                    {
                        startPos = 0;
                        return false;
                    }
                }
                else
                {
                    isBinary = false;
                    // The external flag is set on the template before parsing, and on every record
                    // line below.
                    rec = new UFFRecordLineSub00() { IsExternalUFFLine = true };
                    //解析读入的记录行
                    rec = rec.FromString(firstLine);

                    //解析为空，不是对应格式数据
                    if (null == rec)
                    {
                        //头文件解析失败，不是标准的UFF格式，读取失败
                        startPos = 0;
                        return false;
                    }
                }

                // What is stored is the object FromString returns, not necessarily the template.
                recordLines.Add(rec);
                headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;

                //继续读取11行记录
                UFFRecordLine[] recs = new UFFRecordLine[] { 
                    new UFFRecordLineSub01(), 
                    new UFFRecordLineSub02(), 
                    new UFFRecordLineSub03(),
                    new UFFRecordLineSub04(), 
                    new UFFRecordLineSub05(), 
                    new UFFRecordLineSub06(),
                    new UFFRecordLineSub07(),
                    new UFFRecordLineSub08(), 
                    new UFFRecordLineSub09(), 
                    new UFFRecordLineSub10(), 
                    new UFFRecordLineSub11() };

                // Exactly eleven lines are read, in the fixed order of records 1 to 11. Running
                // out of lines gives a null line, and GetBytes throws on null, which leads to the
                // catch block.
                for (int i = 0; i < b_NumberOfAsciiLines; i++)
                {
                    firstLine = headerReader.ReadLine();
                    recs[i].IsExternalUFFLine = true;

                    headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;

                    if ((rec = recs[i].FromString(firstLine)) == null)
                    {
                        //解析为空，不是对应格式数据
                        startPos = 0;
                        return false;
                    }

                    recordLines.Add(rec);
                }

                //记录记录完成
                bRecordsReady = true;
                //获取头文件记录的头信息数据
                if (GetHeaderInfo())
                {
                    long dataContentLen = 0;
                    if (IsBinary)
                    {
                        // The binary data length is the declared byte count plus a fixed 9 bytes;
                        // for example, 40960 becomes 40969.
                        dataContentLen = b_ByteCount;//数据的总个数
                        dataContentLen += 9;//结尾的-1换行
                    }
                    else
                    {
                        // 用pointsPerRow计算，保证所有点都能数到
                        int remainedPoints = (int)(pointsCount_R7F2 % pointsPerRow);
                        // The row count is a ceiling division. For example, 1000 even RealSingle
                        // points at 6 per row give 166 full rows plus a remainder of 4, so 167
                        // rows. If GetHeaderInfo matched no ordinate type, pointsPerRow stays 0
                        // and the division throws.
                        long rowsCount = (pointsCount_R7F2 / pointsPerRow);
                        //结果行有可能不满pointsPerRow个点，所以结果行数是rowsCount<-是整除的结果 + 1
                        long rows = remainedPoints == 0 ? rowsCount : (rowsCount + 1);
                        
                        // Rows are read rather than computed, so each row's real byte length is
                        // counted whatever its width.
                        while (rows != 0)
                        {
                            firstLine = headerReader.ReadLine();
                            dataContentLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                            rows--;
                        }
                        //处理结尾
                        firstLine = headerReader.ReadLine();

                        // If the line after the rows is not "-1", it is counted as extra content,
                        // and a following "-1" is counted too. If it is "-1", only that line is
                        // counted.
                        if (!int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) || -1 != iValue)
                        {
                            dataContentLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                            if (!headerReader.EndOfStream)
                            {
                                firstLine = headerReader.ReadLine();
                                if (int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                                {
                                    dataContentLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                                }
                            }
                        }
                        else if (int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                            dataContentLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                    }
                    // startPos now points past this dataset. HeaderLength includes any skipped
                    // datasets, because it was summed while skipping them.
                    startPos += HeaderLength + dataContentLen;
                    //文件中存在内容，继续读取       
                    if (startPos < fs.Length - 2 && !IsBinary)
                    {
                    }
                    else if (startPos < fs.Length - 2 && IsBinary)
                    {
                        // For binary data the method steps back 9 bytes and re-reads the closing
                        // line. startPos is then corrected by that line's byte length minus 7; a
                        // 6-byte "    -1" moves it back by 1. This reader uses StreamReader's
                        // default encoding, not uffEncoding.
                        long seekTo = startPos - 9;

                        //先取近似的情况 
                        fs.Seek(seekTo, System.IO.SeekOrigin.Begin);
                        headerReader = new System.IO.StreamReader(fs);//取得当前编码
                        firstLine = headerReader.ReadLine();
                        if (int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                        {
                            startPos = startPos + (headerReader.CurrentEncoding.GetBytes(firstLine).Length - 7);
                        }
                    }

                    // headerReader stays open over fs after success. CloseHeader disposes it, and
                    // the stream with it.
                    return true;
                }
                else
                {
                    startPos = 0;
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and startPos is reset to 0. Both the reader and the
                // caller's FileStream are then closed, so fs cannot be used after a false result
                // from this path.
                EDM.Utils.Utility.Log(ex);
                startPos = 0;
                headerReader.Close();
                headerReader.Dispose();
                fs.Close();
                fs.Dispose();
                return false;
            }
            finally
            { }
        }

        /// <summary>
        /// Same flow as ReadExternalHeader, but for the fixed-column layout. The record id comes
        /// from the first 6 characters, the binary marker is at column 6, and the ASCII data length
        /// is computed from charsPerPoint rather than read. The byte length of the "-1" line
        /// (indicator) also sizes the closing "-1" line. startPos 0 is not raised to 1 here.
        /// </summary>
        public bool ReadHeader(System.IO.FileStream fs, ref long startPos)
        {
            posInFile = startPos;

            //fs为初次打开，定位到首部
            fs.Seek(startPos, System.IO.SeekOrigin.Begin);
            // With no encoding given, StreamReader uses UTF-8 and detects a byte order mark.
            headerReader = new System.IO.StreamReader(fs);  //文件流
            try
            {
                //头文件第一行
                string firstLine = headerReader.ReadLine();
                int iValue = 0;
                if (!int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) || -1 != iValue)
                {
                    startPos += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                    firstLine = headerReader.ReadLine();
                    if (!int.TryParse(firstLine, out iValue) || -1 != iValue)
                    {
                        if (!string.IsNullOrEmpty(firstLine))
                        {
                            //记录必须满足-1 58的头文件格式，否则返回失败
                            firstLine = headerReader.ReadLine();
                            firstLine = headerReader.ReadLine();
                            firstLine = headerReader.ReadLine();
                            firstLine = headerReader.ReadLine();
                            startPos = 0;
                        }
                        return false;
                    }
                }
                //大部分的UFF头文件第9-10字节都是-1换行符入口
                int indicator = headerReader.CurrentEncoding.GetBytes(firstLine).Length;
                // indicator is the byte length of the "-1" line, for example 6 for "    -1". The
                // code assumes the closing "-1" of the data has the same length.
                headerLen += indicator + 2;

                //第二行
                firstLine = headerReader.ReadLine();
                int id = 0;
                // A line shorter than 6 characters makes Substring throw, which ends in the catch
                // block.
                int.TryParse(firstLine.Substring(0, 6).Trim(), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out id);

                if (id == 15 ||
                         id == 18 ||
                         id == 55 ||
                         id == 82 ||
                         id == 151 ||
                         id == 164
                    )
                {
                    // Same skip logic as ReadExternalHeader, except the current line is added to
                    // headerLen before the next one is read. indicator is refreshed from the "-1"
                    // that opens the next dataset.
                    bool isHit = true;                       //从第二个-1开始查找

                    while (fs.Position < fs.Length && !(id == CommonConstant.uff58 && isHit))
                    {
                        if (isHit && int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                        {
                            isHit = false;
                        }
                        else if (int.TryParse(firstLine, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                        {
                            isHit = true;
                            indicator = headerReader.CurrentEncoding.GetBytes(firstLine).Length;
                        }

                        headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;

                        //-1之后无记录路过
                        firstLine = headerReader.ReadLine();
                        // Lines of 5 characters or fewer keep the previous id.
                        if (firstLine.Length > 5)
                            int.TryParse(firstLine.Substring(0, 6).Trim(), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out id);
                    }
                }
                // int.Parse, unlike TryParse above, throws on a non-numeric id field, which leads
                // to the catch block and closes fs.
                if (CommonConstant.uff58 != int.Parse(firstLine.Substring(0, 6).Trim(), NumberStyles.Number, NumberFormatInfo.InvariantInfo))
                {
                    startPos = 0;
                    return false;
                }

                //这里使用分割符－1，将外部规范规定UFF数据，前后进行分离
                UFFRecordLine rec = null;
                // The binary marker sits right after the six-column id field, as in "    58b"
                // written by WriteHeader.
                if (firstLine.Length > 6 && firstLine[6] == 'b')
                {
                    isBinary = true;
                    rec = new UFFRecordLineSub00_Bin();
                    //解析读入的记录行
                    rec = rec.FromString(firstLine);

                    //解析为空，不是二进制格式数据
                    if (null == rec)
                    {
                        //二进制头文件解析失败，不是标准的UFF格式，读取失败
                        startPos = 0;
                        return false;

                    }
                    else if (rec.Fields[4].GetValue<int>() != b_NumberOfAsciiLines)//第4项记录的行数不符表明错误
                    {
                        startPos = 0;
                        return false;
                    }
                }
                else
                {
                    isBinary = false;
                    rec = new UFFRecordLineSub00();
                    //解析读入的记录行
                    rec = rec.FromString(firstLine);

                    //解析为空，不是对应格式数据
                    if (null == rec)
                    {
                        startPos = 0;
                        return false;
                    }
                }

                recordLines.Add(rec);
                headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;

                //继续读取11行记录
                UFFRecordLine[] recs = new UFFRecordLine[] { 
                    new UFFRecordLineSub01(), 
                    new UFFRecordLineSub02(), 
                    new UFFRecordLineSub03(),
                    new UFFRecordLineSub04(), 
                    new UFFRecordLineSub05(), 
                    new UFFRecordLineSub06(),
                    new UFFRecordLineSub07(),
                    new UFFRecordLineSub08(), 
                    new UFFRecordLineSub09(), 
                    new UFFRecordLineSub10(), 
                    new UFFRecordLineSub11() };

                for (int i = 0; i < b_NumberOfAsciiLines; i++)
                {
                    firstLine = headerReader.ReadLine();

                    // Each line is added to headerLen only after it parses. A null line at end of
                    // stream makes FromString's input null, and its handling decides the result.
                    if ((rec = recs[i].FromString(firstLine)) == null)
                    {
                        startPos = 0;
                        return false;
                    }

                    recordLines.Add(rec);

                    headerLen += headerReader.CurrentEncoding.GetBytes(firstLine).Length + 2;
                }

                //记录记录完成
                bRecordsReady = true;
                if (GetHeaderInfo())
                {
                    long dataContentLen = 0;

                    if (IsBinary)
                    {
                        dataContentLen = b_ByteCount; //数据的总个数
                        // The binary closing line is indicator + 2 + 1 bytes; with indicator 6
                        // that is 9, matching ReadExternalHeader's fixed value.
                        dataContentLen += (indicator + 2 + 1); //结尾的-1换行
                    }
                    else
                    {
                        // The ASCII data is assumed to be packed at fixed width. For example, 1000
                        // even RealSingle points give 13 × 1000 = 13000 bytes, plus 167 rows × 2
                        // for line ends, plus 6 + 2 for the closing line, totalling 13342.
                        dataContentLen = charsPerPoint * pointsCount_R7F2; //数据的总个数
                        int remainder = (int)(pointsCount_R7F2 % pointsPerRow);
                        long row = (pointsCount_R7F2 / pointsPerRow);
                        long rowCount = remainder == 0 ? row : (row + 1);

                        //每行的换行符与结尾的-1换行
                        dataContentLen += (rowCount * 2/*\r\n*/) + (indicator + 2);
                    }
                    // startPos is moved past the header and the computed data block.
                    startPos += HeaderLength + dataContentLen;  //startPos跳过了多少数据

                    //文件中存在内容，继续读取
                    if (startPos < fs.Length - 2 && !IsBinary)
                    {
                        // For ASCII data the method re-seeks and reads the line at startPos. If it
                        // is not "-1", its length is added without the +2, and a following "-1"
                        // adds its length minus indicator.
                        fs.Seek(startPos, System.IO.SeekOrigin.Begin);
                        headerReader = new System.IO.StreamReader(fs);//取得当前编码
                        string fileContent = headerReader.ReadLine();
                        if (!int.TryParse(fileContent, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) || -1 != iValue)
                        {
                            startPos += headerReader.CurrentEncoding.GetBytes(fileContent).Length;
                            if (!headerReader.EndOfStream)
                            {
                                fileContent = headerReader.ReadLine();
                                if (int.TryParse(fileContent, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                                {
                                    startPos += headerReader.CurrentEncoding.GetBytes(fileContent).Length - indicator;
                                }
                            }
                        }
                    }
                    else if (startPos < fs.Length - 2 && IsBinary)
                    {
                        // For binary data the method steps back indicator + 3 bytes and re-reads
                        // the closing line. If that line is "-1", startPos changes by its length
                        // minus indicator minus 1, which is -1 when the lengths match.
                        long seekTo =startPos - (indicator + 2 + 1);
                        fs.Seek(seekTo, System.IO.SeekOrigin.Begin);
                        headerReader = new System.IO.StreamReader(fs);//取得当前编码
                        string fileContent = headerReader.ReadLine();
                        if (int.TryParse(fileContent, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out iValue) && -1 == iValue)
                        {
                            startPos = startPos + (headerReader.CurrentEncoding.GetBytes(fileContent).Length - indicator -1);
                        }
                    }

                    return true;
                }
                else
                {
                    startPos = 0;
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Same failure handling as ReadExternalHeader: the caller's FileStream is closed
                // as well.
                EDM.Utils.Utility.Log(ex);
                startPos = 0;
                headerReader.Close();
                headerReader.Dispose();
                fs.Close();
                fs.Dispose();
                return false;
            }
            finally
            { }
        }

        /// <summary>
        /// 根据头文件各记录行的信息，生成一些用于方便查询的信息
        /// </summary>
        /// <returns>是否成功</returns>
        public bool GetHeaderInfo()
        {
            // Lines are cast by position, so recordLines must hold the twelve record types in
            // canonical order. A wrong type throws InvalidCastException, which is not caught here.
            if (!bRecordsReady) return false;

            if (isBinary)
            {
                // These indices match the binary first line built in InitializeFromSignal and
                // InitializeRecordingLines.
                b_ByteOrder = ((UFFRecordLineSub00_Bin)recordLines[0]).Fields[2].GetValue<Binary_ByteOrder>();
                b_FloatFormat = ((UFFRecordLineSub00_Bin)recordLines[0]).Fields[3].GetValue<Binary_FloatPointFormat>();
                b_ByteCount = ((UFFRecordLineSub00_Bin)recordLines[0]).Fields[5].GetValue<long>();
            }

            //缓存常用信息到对象中
            _R1 = ((UFFRecordLineSub01)recordLines[1]).Fields[0].GetValue<string>();
            _R2 = ((UFFRecordLineSub02)recordLines[2]).Fields[0].GetValue<string>();
            // The DateTime is converted with the current culture's format.
            _R3 = ((UFFRecordLineSub03)recordLines[3]).Fields[0].GetValue<DateTime>().ToString();
            _R4 = ((UFFRecordLineSub04)recordLines[4]).Fields[0].GetValue<string>();
            _R5 = ((UFFRecordLineSub05)recordLines[5]).Fields[0].GetValue<string>();

            functionType_R6F1 = ((UFFRecordLineSub06)recordLines[6]).Fields[0].GetValue<FunctionType>();
            functionIDNo_R6F2 = ((UFFRecordLineSub06)recordLines[6]).Fields[1].GetValue<int>();
            verseqNo_R6F3 = ((UFFRecordLineSub06)recordLines[6]).Fields[2].GetValue<int>();
            loadcaseNo_R6F4 = ((UFFRecordLineSub06)recordLines[6]).Fields[3].GetValue<int>();
            respEntity_R6F5 = ((UFFRecordLineSub06)recordLines[6]).Fields[4].GetValue<string>();
            respNode_R6F6 = ((UFFRecordLineSub06)recordLines[6]).Fields[5].GetValue<int>();
            respDirection_R6F7 = ((UFFRecordLineSub06)recordLines[6]).Fields[6].GetValue<ResponseReferenceDirection>();
            refEntity_R6F8 = ((UFFRecordLineSub06)recordLines[6]).Fields[7].GetValue<string>();
            refNode_R6F9 = ((UFFRecordLineSub06)recordLines[6]).Fields[8].GetValue<int>();
            refDirection_R6F10 = ((UFFRecordLineSub06)recordLines[6]).Fields[9].GetValue<ResponseReferenceDirection>();

            dataType_R7F1 = ((UFFRecordLineSub07)recordLines[7]).Fields[0].GetValue<R7F1_OrdinateDataType>();
            pointsCount_R7F2 = ((UFFRecordLineSub07)recordLines[7]).Fields[1].GetValue<long>();
            even_R7F3 = ((UFFRecordLineSub07)recordLines[7]).Fields[2].GetValue<int>();
            // With even spacing, start and step are read and each type gets a compact layout:
            // 13×6=78, 20×4=80, 26×3=78 or 40×2=80 characters per full row. Any type outside the
            // four cases keeps the previous layout values.
            if (even_R7F3 == 1)
            {
                abscissaMin_R7F4 = ((UFFRecordLineSub07)recordLines[7]).Fields[3].GetValue<float>();
                abscissaInc_R7F5 = ((UFFRecordLineSub07)recordLines[7]).Fields[4].GetValue<float>();

                switch (dataType_R7F1)
                {
                    case R7F1_OrdinateDataType.RealSingle:
                        charsPerPoint = 13;
                        pointsPerRow = 6;       //每13个字符为一个点；一行最多包含6个点
                        m_numPerRow = 6;
                        b_BytesPerPoint = 4;
                        break;
                    case R7F1_OrdinateDataType.RealDouble:
                        charsPerPoint = 20;     //每20个字符为一个点；一行最多包含4个点
                        pointsPerRow = 4;
                        m_numPerRow = 4;
                        b_BytesPerPoint = 8;
                        break;
                    case R7F1_OrdinateDataType.ComplexSingle:
                        charsPerPoint = 26;     //每26个字符为一个点；一行最多包含3个点
                        pointsPerRow = 3;
                        m_numPerRow = 6;
                        b_BytesPerPoint = 8;
                        break;
                    case R7F1_OrdinateDataType.ComplexDouble:
                        charsPerPoint = 40;     //每40个字符为一个点；一行最多包含2个点
                        pointsPerRow = 2;
                        m_numPerRow = 4;
                        b_BytesPerPoint = 16;
                        break;
                }
            }
            else
            {
                // With uneven spacing, start and step are not read, so they stay at earlier values
                // (0 on a fresh object). Each point is wider because its x value is stored too:
                // for example, RealSingle goes from 13 to 26 characters and from 4 to 8 bytes.
                switch (dataType_R7F1)
                {
                    case R7F1_OrdinateDataType.RealSingle:
                        charsPerPoint = 26;
                        pointsPerRow = 3;
                        m_numPerRow = 6;
                        b_BytesPerPoint = 8;
                        break;
                    case R7F1_OrdinateDataType.RealDouble:
                        charsPerPoint = 33;
                        pointsPerRow = 2;
                        m_numPerRow = 4;
                        b_BytesPerPoint = 12;
                        break;
                    case R7F1_OrdinateDataType.ComplexSingle:
                        charsPerPoint = 39;
                        pointsPerRow = 2;
                        m_numPerRow = 6;
                        b_BytesPerPoint = 12;
                        break;
                    case R7F1_OrdinateDataType.ComplexDouble:
                        charsPerPoint = 53;
                        pointsPerRow = 1;
                        m_numPerRow = 3;
                        b_BytesPerPoint = 20;
                        break;
                } 
            }
            // The z value is read for both spacing modes.
            zValue_R7F6 = ((UFFRecordLineSub07)recordLines[7]).Fields[5].GetValue<float>();

            dataType_R8F1 = ((UFFRecordLineSub08)recordLines[8]).Fields[0].GetValue<R8F1_SpecificDataType>();
            expoLength_R8F2 = ((UFFRecordLineSub08)recordLines[8]).Fields[1].GetValue<int>();
            expoForce_R8F3 = ((UFFRecordLineSub08)recordLines[8]).Fields[2].GetValue<int>();
            expoTempe_R8F4 = ((UFFRecordLineSub08)recordLines[8]).Fields[3].GetValue<int>();
            label_R8F5 = ((UFFRecordLineSub08)recordLines[8]).Fields[4].GetValue<string>();
            unit_R8F6 = ((UFFRecordLineSub08)recordLines[8]).Fields[5].GetValue<string>();

            dataType_R9F1 = ((UFFRecordLineSub09)recordLines[9]).Fields[0].GetValue<R8F1_SpecificDataType>();
            expoLength_R9F2 = ((UFFRecordLineSub09)recordLines[9]).Fields[1].GetValue<int>();
            expoForce_R9F3 = ((UFFRecordLineSub09)recordLines[9]).Fields[2].GetValue<int>();
            expoTempe_R9F4 = ((UFFRecordLineSub09)recordLines[9]).Fields[3].GetValue<int>();
            label_R9F5 = ((UFFRecordLineSub09)recordLines[9]).Fields[4].GetValue<string>();
            unit_R9F6 = ((UFFRecordLineSub09)recordLines[9]).Fields[5].GetValue<string>();

            //分母
            dataType_R10F1 = ((UFFRecordLineSub10)recordLines[10]).Fields[0].GetValue<R8F1_SpecificDataType>();
            expoLength_R10F2 = ((UFFRecordLineSub10)recordLines[10]).Fields[1].GetValue<int>();
            expoForce_R10F3 = ((UFFRecordLineSub10)recordLines[10]).Fields[2].GetValue<int>();
            expoTempe_R10F4 = ((UFFRecordLineSub10)recordLines[10]).Fields[3].GetValue<int>();
            label_R10F5 = ((UFFRecordLineSub10)recordLines[10]).Fields[4].GetValue<string>();
            unit_R10F6 = ((UFFRecordLineSub10)recordLines[10]).Fields[5].GetValue<string>();
            //第四维
            dataType_R11F1 = ((UFFRecordLineSub11)recordLines[b_NumberOfAsciiLines]).Fields[0].GetValue<R8F1_SpecificDataType>();
            expoLength_R11F2 = ((UFFRecordLineSub11)recordLines[b_NumberOfAsciiLines]).Fields[1].GetValue<int>();
            expoForce_R11F3 = ((UFFRecordLineSub11)recordLines[b_NumberOfAsciiLines]).Fields[2].GetValue<int>();
            expoTempe_R11F4 = ((UFFRecordLineSub11)recordLines[b_NumberOfAsciiLines]).Fields[3].GetValue<int>();
            label_R11F5 = ((UFFRecordLineSub11)recordLines[b_NumberOfAsciiLines]).Fields[4].GetValue<string>();
            unit_R11F6 = ((UFFRecordLineSub11)recordLines[b_NumberOfAsciiLines]).Fields[5].GetValue<string>();

            // The assignment evaluates to true, so reaching this line always reports success.
            return bHeaderInfoReady = true;
        }

        /// <summary>
        /// Appends one header to the file, creating the file if missing. It writes the "-1" line
        /// and the twelve records but no data and no closing "-1", and refuses to write until
        /// GetHeaderInfo has succeeded.
        /// </summary>
        public bool WriteHeader(string toFilePath, bool toBinary)
        {
            if (!bHeaderInfoReady) return false;

            System.IO.FileStream fs =
                new System.IO.FileStream(toFilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
            headerWriter = new System.IO.StreamWriter(fs);
            // CR LF line endings match the +2 per line the readers assume.
            headerWriter.NewLine = "\r\n";
            try
            {
                //第一行
                headerWriter.WriteLine("    -1");

                int recIndex = 0;
                //如果需要改变格式,则进行处理
                if (isBinary == false && toBinary == true)
                {
                    //二进制头文件第一行需要记录数据的字节数
                    long dataByteCount = B_BytesPerPoint * PointsCount;
                    // The byte count is bytes per point times point count, right-aligned in 12
                    // columns; for example, 4 × 1000 gives "        4000". B_BytesPerPoint comes
                    // from GetHeaderInfo.
                    string dataByteCountField = dataByteCount.ToString().PadLeft(12, ' ');

                    // Fixed-width fields put 'b' at column 6, where ReadHeader looks for it. The
                    // "11" field is the ASCII line count the readers require.
                    string datasetNumberLine = "    58b" + "     1" + "     2" + "          11" + dataByteCountField + "     0" + "     0" + "           0" + "           0";
                    headerWriter.WriteLine(datasetNumberLine);
                    recIndex = 1;
                }
                else if (isBinary == true && toBinary == false)
                {
                    // Converting to ASCII writes the plain dataset line in place of the binary
                    // first line.
                    string datasetNumberLine = "    58";
                    headerWriter.WriteLine(datasetNumberLine);
                    recIndex = 1;
                }

                for (int i = recIndex; i < 12; i++)
                {
                    headerWriter.WriteLine(cleanString(recordLines[i].ToString()));
                }

                return true;
            }//try
            catch (System.Exception ex)
            {
                EDM.Utils.Utility.Log(ex);
                return false;
            }
            finally
            {
                // Closing the writer also closes the FileStream opened above. headerWriter keeps
                // referring to the closed writer until CloseHeader clears it.
                headerWriter.Close();
                headerWriter.Dispose();
            }
        }

        /// <summary>
        /// 清除多余的标志符
        /// </summary>
        /// <param name="newStr"></param>
        /// <returns></returns>
        private string cleanString(string newStr)
        {
            //unicode信号名是两字节,打印时会产生多余的标志符
            string str = newStr.Replace('\r', '\0');
            // CR and LF are replaced with NUL characters rather than removed. The record keeps its
            // length, and an embedded line break cannot split one record across two lines; for
            // example, "ab\r\ncd" becomes "ab\0\0cd".
            return str.Replace('\n', '\0');
        }

        /// <summary>
        /// 关闭头文件处理（对象禁用流）
        /// </summary>
        public void CloseHeader()
        {
            // Closing the reader also closes the FileStream it wraps. Because both fields are set
            // to null, calling this again does nothing.
            if (headerReader != null)
            {
                headerReader.Close();
                headerReader.Dispose();
                headerReader = null;
            }

            if (headerWriter != null)
            {
                headerWriter.Close();
                headerWriter.Dispose();
                headerWriter = null;
            }
        }
    }
}
