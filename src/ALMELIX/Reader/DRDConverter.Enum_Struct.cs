/*
 * Declares the enums and marshaled record layouts that DRDConverter uses to read and rewrite the
 * binary headers of .datx, .dat, .ods and .ext files. Records are filled from raw bytes with
 * Marshal.PtrToStructure and written back with Marshal.StructureToPtr. Field order, field types
 * and the 128-element ByValTStr and ByValArray sizes therefore fix each record's byte length. The
 * constants in CalcODSInfoSize and the offsets walked by the combine methods depend on those
 * lengths. Enum fields have an int base type, so each is stored as four bytes.
 */
using System;
using System.Runtime.InteropServices;


namespace ALMELIX.Reader
{
    public partial class DRDConverter
    {
        /// <summary>
        /// Stored in AoParamSet.weighting as a 4-byte int. A stored value outside 0-6 still
        /// marshals; it just matches no named member.
        /// </summary>
        enum AcousticWeighting : int
        {
            AcousLinear = 0,    // 线性的
            AcousA = 1,   // A
            AcousB = 2,   // B
            AcousC = 3,   // C
            ACousD = 4,   //D
            AcousAB = 5,  //Both 40phon+20dB
            AcousUndefined = 6    // 未定义
        };

        /// <summary>
        /// Stored in AoParamSet.method. The numbers are what the files hold, so renumbering or
        /// reordering members would change the meaning of existing files.
        /// </summary>
        enum AcqCalcMethod : int
        {
            Undefined = 0,                //未定义的
            OverallLevel = 1,             //OverallLevel
            VariableBlocked = 2,          //Variable Blocked
            Kalman = 3,                   //Kalman
            SoundIntensity = 4,           //Sound Intensity
            StationaryLoudness = 5,       //Stationary Loudness
            InstationaryLoudness = 6,     //Instationary Loudness
            Roughness = 7,                //Roughness
            FluctuationStrength = 8,      //Fluctuation Strength
            Sharpness = 9,                //Sharpness
            ArticulationIndexOpen = 10,   //Articulation Index Open
            ArticulationIndexClosed = 11, //Articulation Index Closed
            SpeechInterferenceLevel = 12, //Speech Interference Level
            Impulsiveness = 13,           //Impulsiveness
            PrincipalComponentAnalysis = 14, //PrincipalComponentAnalysis
            User = 15,                    //用户定义的
        };

        /// <summary>
        /// Stored in AoParamSet.scaling. Like the other format enums, its explicit numbers are the
        /// values found in the files.
        /// </summary>
        enum AmplitudeScaling : int
        {
            Zero2Peak = 0,      //0-峰值(默认)
            Peak2Peak = 1,      //峰值-峰值
            Magnitude = 2,      //大小
            RMS = 3,            //均方根值
        };

        //AoLocalColumn
        struct AoLocalColumn
        {
            /// <summary>
            /// One column description; LOCALINFO holds one for x and one for y. It has default
            /// sequential layout, so the doubles are 8-byte aligned. The fields add up to 104 bytes
            /// with no padding: 4+4+8+8+4+4+4+4 plus eight doubles of 64. CalcODSInfoSize adds this
            /// same 104 once per submatrix.
            /// </summary>
            public int independent;                  // 是否为指示性 xCh曲线是1，yCh曲线是0
            public uint uCRC;                         // CRC校验
            public double minimum;                // 最小值,5.1版新增
            public double maximum;                // 最大值,5.1版新增
            public SequenceRepresentation sequenceType;
            public DataType raw_datatype;
            public int measurement_quantity;        // 该矩阵的AoMesurementQuantity的测量量  指向其它名为"AoMesurementQuantity"类型的物理量索引
            public int submatrix;                    // 该矩阵的截取矩阵  指向其它名为"AoSubmatrix"类型的物理量索引!
            public double generationParameters0;           // 生成参数0
            public double generationParameters1;           // 生成参数1
            public double generationParameters2;           // 生成参数2
            public double generationParameters3;           // 生成参数3
            public double generationParameters4;           // 生成参数4
            public double generationParameters5;           // 生成参数5
            public double generationParameters6;           // 生成参数6
            public double generationParameters7;           // 生成参数7
        };

        //AoMesurementQuantity
        struct AoMesurementQuantity
        {
            /// <summary>
            /// ByValTStr with the default ANSI character set reserves 128 bytes inline for the
            /// label, so longer text is cut to fit. The whole record marshals to 256 bytes: 128 +
            /// two ints + four doubles + the 80-byte AoParamSet + two ints. That is the
            /// per-quantity size in CalcODSInfoSize.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Label;                      // 标签，比如信号名等	
            public int interpolation;                // 插值法模式Corba::LINEAR=1,Corba::LOGARITHMIC=2
            public int nReserved;                    // 保留
            public double minimum;                // 最小值,5.1版新增
            public double maximum;                // 最大值,5.1版新增
            public double average;                // 平均值,5.1版新增
            public double standard_deviation;     // 方差,5.1版新增
            public AoParamSet paramset;
            public int quantity;                    // 指向独立测量物理量
            public int unit;                        // 指向独立测量物理量
        };

        //AoParamSet
        struct AoParamSet
        {
            /// <summary>
            /// Twenty 4-byte fields (enums, ints and floats), 80 bytes with no padding. The record
            /// is embedded by value, so these bytes sit inline in every AoMesurementQuantity.
            /// </summary>
            public NVHType nvhType;                       //分析类型；采用枚举类型定义  默认 enumNvhAutopowerSpectrum
            public AcqCalcMethod method;                   // 处理方法；采用枚举类型定义  默认 enumOctaveAutopowerSpectrum
            public WindowType windowtype;                  // 窗函数类型；采用枚举类型定义 默认 enumHanning
            public WindowCorretionMode windowCorrectMode; // 线性的窗效能 默认为Amplitude
            public float fEnergyFactor;            // 窗函数的能量因子,存储
            public float fAmplitudeFactor;         // 窗函数的放大因子,存储
            public AcousticWeighting weighting;                //声加权处理的方法；采用枚举类型定义 默认 enumAcousLinear
            public AmplitudeScaling scaling;                  // 频谱数据的类型；采用枚举类型定义 默认 enumZero2Peak
            public SpectrumFormat format;                   // 频谱数据的表达方式；采用枚举类型定义 默认 enumSpectLinear
            public int averageMode;                   // 平均方式；采用枚举类型定义  默认 enumAverageRMS
            public float fExpConstant;             // 平均时间常数
            public int nNumberOfAverages;             // 平均次数
            public float fRefRPM;                  // 参考转速
            public FilterType filterType;                     //进行滤波处理的类型；采用枚举类型定义   默认 enumFilterNone
            public float fCutValue;                // 滤波处理的截取频率，滤波类型是高通或者低通时，该参数为一个浮点型; 滤波类型是
            public float fCutwidth;                // 滤波宽度，当滤波类型为带通时该参数才有意义 默认 0.0f
            public int nOctaveType;                   // 倍频程的类型  默认 0
            public int nUserDefine;                   // 用户自定义的分析类型  默认 0
            public float fSystemSampleRate;        //系统采样频率
            public float fSignalType;              // signal type
        };

        //AoPhysicalDimension
        struct AoPhysicalDimension
        {
            /// <summary>
            /// Eight floats, 32 bytes. CalcODSInfoSize multiplies nPhys_dimention_TotalNum by this
            /// same 32.
            /// </summary>
            public float len;      // 长度单位
            public float mas;      // 质量单位
            public float tim;      // 时间单位
            public float cur;      // 电流单位
            public float temp;     // 温度单位
            public float mol;      // 物质的量单位
            public float lum;      // 亮度单位
            public float angle;    // 角度单位
        };

        //AoQuantity
        struct AoQuantity
        {
            /// <summary>
            /// Marshals to 136 bytes, the 128-byte inline string plus two ints. CalcODSInfoSize
            /// uses this per-quantity size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string default_mq_name;   //  测量量（比如长度、电压等）
            public int default_datatype;    //  数据类型为"从DataType卷举型"类型的物理量索引
            public int default_rank;         // 指的矩阵秩，比如是标量为0，矢量为1，二维数组为2
        };

        //AoSubmatrix
        struct AoSubmatrix
        {
            /// <summary>
            /// Marshals to 164 bytes: a 128-byte label, a 16-byte SYSTEMTIME1 and five ints. The
            /// combine methods add later files' number_of_columns into the first file's value per
            /// channel and write the record back. The column count of a combined file is therefore
            /// the sum over its parts.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Label;                     //	测量信号的名称，也可以根据需要改变	
            /// <summary>
            /// Has no access modifier, so it is private. It still takes part in marshaling and is
            /// carried through unchanged when the record is rewritten.
            /// </summary>
            SYSTEMTIME1 beginTime;                 //CreaTime,记录矩阵的创建日期和时间
            public int number_of_columns;          //矩阵的列数
            public int number_of_rows;             //矩阵的行数
            public int number_of_dimensions;       //矩阵的秩:是标量为0，是矢量为1，以此类推
            public int number_of_reserved0;        //保留
            public int number_of_reserved1;        //保留
        };

        //AoUnit
        struct AoUnit
        {
            /// <summary>
            /// 152 bytes: a 128-byte name, two ints and two doubles, aligned with no padding.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string name;           // 单位的名字
            public int phys_Dimention;    // 物理量的量纲; 默认0; = 0是无量纲，为1代表它在物理量单位空间具有意义
            public int nReserved;         // 保留
            public double factor;      // 单位的系数
            public double offset;      // 单位的实际工程值偏移量
        };

        /// <summary>
        /// Channel entry read when the ODS header's nVersion is 10 or more. It matches
        /// tagChannelTableElem up to fFlagIntDiff, then inserts nChannelType, fWeighting and two
        /// reserved ints before Label. That makes it 496 bytes instead of 480.
        /// </summary>
        struct CHANNELTABLEELEMSPIDER
        {
            public int nChannelID;               //通道的编号
            public int nInputRange;              //通道的输入范围
            public int nChannelStatus;            //通道的状态(使能,禁止)取值enumCalChStatusEnabled等
            public float fHighPassFreq;            //高通滤波器的截止频率
            public float fCalibGain;               //校准增益
            public float fCalibOffset;             //校准偏移
            public AoUnit Unit;             //通道的单位信息
            public AoQuantity Quantity;       //通道的量纲信息
            public AoPhysicalDimension PhysicalDimension;     //通道的物理量
            public float fSensitivity;             //通道的灵敏度
            public float fFlagIntDiff;            //积分/微分标示  "bbbVal.nFlagIntDiff+1" 其中"bbbVal.nFlagIntDiff"的取值范围是-2，-1，0，1，2
            /// <summary>
            /// The combine code reads just this field. Any non-zero value counts the channel as a
            /// signal channel, which sets how many submatrix labels, column sums and local-info
            /// records are handled.
            /// </summary>
            public int nChannelType;             //通道的类型；枚举类型CALCHANNELTYPE有3种:enumCalChannelSignal,enumCalChannelID,enumCalChannelDate
            public float fWeighting;
            public int nReserved0;                // 保留
            public int nReserved1;                // 保留
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Label;                    // 标签，一般情况是通道的名字
        };

        //CHANNELTABLEHEADER
        struct CHANNELTABLEHEADER
        {
            /// <summary>
            /// Eight ints, 32 bytes, placed directly after the ODS header. nTotalChannelNum sets
            /// how many channel entries follow it.
            /// </summary>
            public int nTotalChannelNum;       // 总的通道数
            public int nHardwareSampleRate;   //硬件的采样频率
            public int nOutLength;             //通道实际输出的数据采样点数
            public int nFilterType;           //滤波的类型；默认是4+8即芯片滤波+线性滤波
            public int nFilterLength;         //转换速率实际就是滤波系数的长度，类型enumFilterLength中，3200 512 1600 640 320 256这几种值
            public int nFlagIntDiff;           //积分/微分的标志；积分/微分的标志，当标志位是0时，没有进行积分/微分，
                                               //当标志是1时，分别status字节中的7，6位分别表示对低通

            public int nTotalDecimStages;      //总的抽取级数
            public int nDecimStageInUse;      //正在使用的抽取级数
        };

        /// <summary>
        /// Field for field identical to CHANNELTABLEHEADER, so both map the same 32 bytes.
        /// </summary>
        struct ChannelTableHeaderSpider
        {
            public int nTotalChannelNum;      //总的通道数
            public int nHardwareSampleRate;       //硬件的采样频率
            public int nOutLength;                   //通道实际输出的数据采样点数
            public int nFilterType;               //滤波的类型；默认是4+8即芯片滤波+线性滤波
            public int nFilterLength;            //转换速率实际就是滤波系数的长度，类型enumFilterLength中，3200 512 1600 640 320 256这几种值
            public int nFlagIntDiff;              //积分/微分的标志；积分/微分的标志，当标志位是0时，没有进行积分/微分，
                                                  //当标志是1时，分别status字节中的7，6位分别表示对低通
            public int nTotalDecimStages;         //总的抽取级数
            public int nDecimStageInUse;         //正在使用的抽取级数
        };

        /// <summary>
        /// Used as AoLocalColumn.raw_datatype. The values jump from 14 to 28 and 30, so the enum is
        /// not a dense range.
        /// </summary>
        enum DataType : int
        {
            DT_UNKNOWN = 0,          //未知类型
            DT_STRING = 1,          //字符串类型
            DT_SHORT = 2,          //2字节长的有符号整数
            DT_FLOAT = 3,            //4字节长的浮点数  
            DT_BOOLEAN = 4,      //0或1整数
            DT_BYTE = 5,         // 一个字节长的无符号整数类型
            DT_LONG = 6,            //4字节整数
            DT_DOUBLE = 7,        //8字节浮点数
            DT_LONGLONG = 8,     // 8字节长的无符号整数类型
            DT_ID = 9,                //ID引用类型
            DT_DATE = 10,            //Date文本格式(例如"2010-09-30 08:58:20.682235")
            DT_BYTESTR = 11,            // 无符号的字符类型
            DT_BLOB = 12,           //无解析的二进制Blob类型
            DT_COMPLEX = 13,         //64bit复数 	
            DT_DCOMPLEX = 14,        //128bit复数
            DT_EXTERNALREFERENCE = 28,   // 外部引用类型
            DT_ENUM = 30,         // 枚举类型
        };

        //struct for .ext file
        struct EXTRACT
        {
            /// <summary>
            /// Two doubles, 16 bytes. CombineEXTFiles copies x and y data as raw bytes rather than
            /// through this struct.
            /// </summary>
            public double fV1;
            public double fV2;
        };

        //struct for .ext file
        struct EXTRACTEX
        {
            /// <summary>
            /// Default layout places the doubles at offset 8, so 4 padding bytes follow index_flag
            /// and the record is 24 bytes.
            /// </summary>
            public uint index_flag;
            public double fV1;
            public double fV2;
        };

        //structure for EXT file
        struct EXTRACTHEAD
        {
            /// <summary>
            /// 24 bytes: four 4-byte fields, then the 8-byte fBegin at offset 16. In an .ext file
            /// each channel block is this head, x data, an EXTRACTHEADY, then y data.
            /// CombineEXTFiles sums dwReduDataSize across files and keeps the other fields from the
            /// first file.
            /// </summary>
            public int nCh;				//现在是1
            public uint dwReduCount;			//表示的约简记录,对应一个Extract块
            public uint dwReduIndex;			//表示的是该约简矩阵原始的列索引号!比如第0列的数据是0,第1列的数据是1,第2列的数据是2
            //也就是说，这个是个列索引
            public uint dwReduDataSize;       //块的字节长度
            public double fBegin;				//x轴的起始时刻，读取extract矩阵时需要vtime做x轴数据
            //double类型
        };

        //structure for EXT file
        struct EXTRACTHEADY
        {
            /// <summary>
            /// 8 bytes. Together with the 24-byte EXTRACTHEAD it makes the 32 bytes of per-channel
            /// heads that CombineEXTFiles removes before halving a block and adds back when
            /// rebuilding lengths.
            /// </summary>
            public double fBegin;				//x轴的起始时刻，读取extract矩阵时需要vtime做x轴数据
        };

        //struct for .ext file
        struct FILEEND
        {
            /// <summary>
            /// Trailer read from the last bytes of each .ext file: two ulongs, 128 ulongs of
            /// per-channel lengths and four uints, 1056 bytes. CombineEXTFiles creates the
            /// 128-element array before marshaling its own instance.
            /// </summary>
            public ulong dwFlag;				//4275878552, 0xFEDCBA98
            public ulong ulDataLength;			//数据长度
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public ulong[] ulExtDataLength;       //各个通道extract数据长度
            public uint dwMajor;				//主版本1
            public uint dwMinor;				//副版本0
            public uint dwMajorRevision;		//更正版本1
            public uint dwMinorRevistion;		//未更正版本0
        };

        /// <summary>
        /// Values 0-4 go in AoParamSet.filterType. CHANNELTABLEHEADER.nFilterType is a plain int,
        /// not this enum.
        /// </summary>
        enum FilterType : int
        {
            FilterNone = 0,
            Unknown = 1,
            HighPass = 2,
            LowPass = 3,
            BandPass = 4
        };

        //struct for .dat file
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct GUID
        {
            /// <summary>
            /// Pack = 1 and 4+2+2+8 bytes give 16 bytes with no padding. FindMissingSplits compares
            /// only Data1 to tell recordings apart.
            /// </summary>
            public int Data1;
            public ushort Data2;
            public ushort Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data4;
        }

        //struct for .ods file
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct LOCALINFO
        {
            /// <summary>
            /// Pack = 1 removes padding before the ulong, so the record is 4+8+4+4 bytes plus two
            /// 104-byte columns, 228 bytes. One record per signal channel follows the ODS info.
            /// CombineODSFiles rewrites m_ulDataSize and m_dwFrameNum in each.
            /// </summary>
            public uint nSub;
            public ulong m_ulDataSize;
            public uint m_dwFrameNum;
            public uint m_dwBlockSize;
            public AoLocalColumn m_LocalX;
            public AoLocalColumn m_LocalY;
        };
        /// <summary>
        /// Stored as the first field of AoParamSet.
        /// </summary>
        enum NVHType : int
        {
            Equidistant = 0,         //用于瞬态分析
            NonEquidistant = 1,
            ComplexSpectrum = 2,          //傅立叶变换
            AutopowerSpectrum = 3,      //自功率谱
            CrosspowerSpectrum = 4,     //互功率谱
            ComplexOrderSpectrum = 5,      //阶次分析
            OrderAutopowerSpectrum = 6,     //分析
            OrderCrosspowerSpectrum = 7,    //互功率
            Autocorrelation = 8,      //自相关
            Crosscorrelation = 9,     //互相关
            FrequencyResponseSpectrum = 10,    //频响函数
            ImpulseResponse = 11,           //脉冲响应
            OrderResponseSpectrum = 12,       //阶次响应
            OrderImpulseResponse = 13,        //阶次脉冲响应
            ShockResponseSpectrum = 14,        //冲击响应
            Coherence = 15,      //相位
            OrderCoherence = 16,          //阶次相位
            Cepstrum = 17,      //倒频谱
            OctaveAutopowerSpectrum = 18,     //倍频程自功率谱
            OctaveCrosspowerSpectrum = 19,        //倍频程互功率谱
            OctaveFrequencyResponseSpectrum = 20,      //倍频程频响函数
            OctaveShockResponseSpectrum = 21,          //倍频程冲击响应
            OctaveCoherence = 22      //倍频程相位
        };

        //struct for DAT file
        struct SYSTEMTIME
        {
            /// <summary>
            /// Field order includes wDayOfWeek; eight ushorts, 16 bytes. Within these structs it
            /// appears only in the .datx header.
            /// </summary>
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        };

        //struct for ODS file
        struct SYSTEMTIME1
        {
            /// <summary>
            /// Differs from SYSTEMTIME: it has no wDayOfWeek and ends with wMicroseconds. It is
            /// still eight ushorts, 16 bytes, so swapping the two types would keep every offset but
            /// shift the meaning of the fields.
            /// </summary>
            public ushort wYear;
            public ushort wMonth;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
            public ushort wMicroseconds;
        }

        /// <summary>
        /// Members after Explicit take the consecutive values 1 to 11 by default, so inserting a
        /// member would renumber all that follow.
        /// </summary>
        enum SequenceRepresentation : int
        {
            Explicit = 0,
            ImplicitConstant,
            ImplicitLinear,
            ImplicitSaw,
            RawLinear,
            RawPolynomial,
            Formula,
            ExternalComponent,
            RawLinearExternal,
            RawPolynomialExternal,
            RawLinearCalibrated,
            RawLinearCalibratedExternal,
        };

        /// <summary>
        /// Stored in AoParamSet.format with the explicit values 0-3.
        /// </summary>
        enum SpectrumFormat : int
        {
            SpectLinear = 0,      //线性
            SpectPower = 1,       //功率
            SpectPSD = 2,       //功率谱
            SpectESD = 3,       //能量谱
        };
        /// <summary>
        /// Stored in AoParamSet.windowCorrectMode. The energy and amplitude factors beside it in
        /// AoParamSet are floats stored with the record.
        /// </summary>
        enum WindowCorretionMode : int
        {
            Amplitude = 0,       //增益版效能
            Energy = 1,          //能量版效能
            WindownCorNone = 2   //不应用效能算法
        };

        enum WindowType : int
        {
            Hanning = 0,      //汉宁窗
            Hamming = 1,      //海明窗
            Flattop = 2,      //平顶窗
            Uniform = 3,      //矩形窗
            KaiserBessel = 4,     //凯塞尔窗
            Blackman = 5,      //布莱克曼窗
            Force = 6,      //ForceWindow,
            Exponential = 7,       //ExponentialWindow
            ForceExponential = 8,    //ForceExponentialWindow
            UserWindow = 9,       //用户自定义窗
            WindUndefined = 10     //未定义窗
        };

        //struct for .dat file
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct _tDATNHeader
        {
            /// <summary>
            /// Pack = 1 header at the start of every .datx file: two 16-byte GUIDs, a 16-byte
            /// SYSTEMTIME and eight ints, 80 bytes. CombineDATXFiles leaves it out of the output.
            /// FindMissingSplits groups files by guid.Data1 and uses splitNum to find gaps.
            /// </summary>
            public GUID guid;
            public GUID testGuid;
            public SYSTEMTIME tmCreateTime;
            public int serialNum;
            public int splitNum;
            public int nReserved0;
            public int nReserved1;
            public int nReserved2;
            public int nReserved3;
            public int nReserved4;
            public int nReserved5;
        };

        // header for .ods file
        struct tagOdsFileHeader
        {
            /// <summary>
            /// Starts an .ods file, and starts a .datx file right after the 80-byte _tDATNHeader.
            /// Default layout gives 336 bytes, the constant added in CalcODSInfoSize. An nVersion
            /// below 10 selects tagChannelTableElem entries, otherwise CHANNELTABLEELEMSPIDER. The
            /// *_TotalNum counts size the sections that follow.
            /// </summary>
            public int nVersion;     //版本号！
            public int nReserved0;   //保留
            public int nReserved1;   //保留
            public int ID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Name;	          //填写测试名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Description;	  //填写测试内容的描述
            public SYSTEMTIME1 tmCreateTime; //记录测试的日期和时间
            public int nPhys_dimention_TotalNum;
            public int nAoUnit_TotalNum;
            public int nAoQuantity_TotalNum;
            public int nAoMesQuantity_TotalNum;
            public int nSubMatrix_TotalNum;
            public Guid guid;
            public int nVoiceAnnotationFlag;
            public uint nVoiceAnnotationOffset;
            public uint nReserved4;
        };

        //struct for .ods file
        struct tagChannelTableElem
        {
            /// <summary>
            /// Channel entry before version 10, 480 bytes. It has no nChannelType, so the combine
            /// code counts no signal channels in files of this version.
            /// </summary>
            public int nChannelID;               //通道的编号
            public int nInputRange;              //通道的输入范围
            public int nChannelStatus;            //通道的状态(使能,禁止)取值enumCalChStatusEnabled等
            public float fHighPassFreq;            //高通滤波器的截止频率
            public float fCalibGain;               //校准增益
            public float fCalibOffset;             //校准偏移
            public AoUnit Unit;             //通道的单位信息
            public AoQuantity Quantity;       //通道的量纲信息
            public AoPhysicalDimension PhysicalDimension;     //通道的物理量
            public float fSensitivity;             //通道的灵敏度
            public float fFlagIntDiff;            //积分/微分标示  "bbbVal.nFlagIntDiff+1" 其中"bbbVal.nFlagIntDiff"的取值范围是-2，-1，0，1，2
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Label;                    // 标签，一般情况是通道的名字
        };
    }
}
