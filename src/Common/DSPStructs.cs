using System;
using System.Runtime.InteropServices;

namespace Common
{
    // The ODS records of the device (.ods/.dat/.datx files). They are read by Marshal and by
    // offset, so field order, types and MarshalAs set the on-disk layout; they match the
    // records in ALMELIX.Reader.DRDConverter. Strings are ByValTStr of 128 one-byte characters.

    /// <summary>
    /// A local column (104 bytes). The eight generation parameters are gp1 to gp8.
    /// </summary>
    public struct AoLocalColumnDSP
    {
        private const int GenerationParameterCount = 8;

        public int independent;
        public int nReserved;
        public double minimum;
        public double maximum;
        public seq_rep_enum sequenceType;
        public _DataType raw_datatype;
        public int measurement_quantity;
        public int submatrix;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = GenerationParameterCount)]
        public double[] GenerationParameters;

        public AoLocalColumnDSP()
        {
            GenerationParameters = new double[GenerationParameterCount];
        }

        public int Size
        {
            get { return Marshal.SizeOf(typeof(AoLocalColumnDSP)); }
        }

        public double gp1 { get { return GenerationParameters[0]; } }
        public double gp2 { get { return GenerationParameters[1]; } }
        public double gp3 { get { return GenerationParameters[2]; } }
        public double gp4 { get { return GenerationParameters[3]; } }
        public double gp5 { get { return GenerationParameters[4]; } }
        public double gp6 { get { return GenerationParameters[5]; } }
        public double gp7 { get { return GenerationParameters[6]; } }
        public double gp8 { get { return GenerationParameters[7]; } }

        /// <summary>
        /// Reads the record, little-endian in field order, from buffer at offset and moves offset
        /// past it.
        /// </summary>
        public void ImportFormDSPFormat(ref int offset, byte[] buffer)
        {
            independent = BitConverter.ToInt32(buffer, offset);
            offset += 4;
            nReserved = BitConverter.ToInt32(buffer, offset);
            offset += 4;
            minimum = BitConverter.ToDouble(buffer, offset);
            offset += 8;
            maximum = BitConverter.ToDouble(buffer, offset);
            offset += 8;
            sequenceType = (seq_rep_enum)BitConverter.ToInt32(buffer, offset);
            offset += 4;
            raw_datatype = (_DataType)BitConverter.ToInt32(buffer, offset);
            offset += 4;
            measurement_quantity = BitConverter.ToInt32(buffer, offset);
            offset += 4;
            submatrix = BitConverter.ToInt32(buffer, offset);
            offset += 4;
            GenerationParameters = new double[GenerationParameterCount];
            for (int i = 0; i < GenerationParameterCount; i++)
            {
                GenerationParameters[i] = BitConverter.ToDouble(buffer, offset);
                offset += 8;
            }
        }
    }

    /// <summary>
    /// The analysis parameters of a measurement quantity (80 bytes).
    /// </summary>
    public struct AoParamSetDSP
    {
        public _NVHType nvhType;
        public _AcqCalcMethod method;
        public _WindowType windowtype;
        public WindowCorrectionMode windowCorrectMode;
        public float fEnergyFactor;
        public float fAmplitudeFactor;
        public _AcousticWeighting weighting;
        public _AmplitudeScaling scaling;
        public _SpectrumFormat format;
        public int averageMode;
        public float fExpConstant;
        public int nNumberOfAverages;
        public float fRefRPM;
        public NVHFilterType filterType;
        public float fCutValue;
        public float fCutWidth;
        public int nOctaveType;
        public int nUserDefine;
        public float fSystemSampleRate;
        public float fSignalType;
    }

    /// <summary>
    /// A measurement quantity (256 bytes).
    /// </summary>
    public struct AoMesurementQuantityDSP
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Label;
        public int interpolation;
        public int nReserved;
        public double minimum;
        public double maximum;
        public double average;
        public double standard_deviation;
        public AoParamSetDSP paramset;
        public int quantity;
        public int unit;
    }

    /// <summary>
    /// The exponents of a physical dimension (32 bytes).
    /// </summary>
    public struct AoPhysicalDimensionDSP
    {
        public float len;
        public float mas;
        public float tim;
        public float cur;
        public float temp;
        public float mol;
        public float lum;
        public float angle;
    }

    /// <summary>
    /// A quantity (136 bytes).
    /// </summary>
    public struct AoQuantityDSP
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
        public int default_datatype;
        public int default_rank;
    }

    /// <summary>
    /// A submatrix (164 bytes); number_of_columns holds the frame count.
    /// </summary>
    public struct AoSubmatrixDSP
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Label;
        public SystemTime beginTime;
        public int number_of_columns;
        public int number_of_rows;
        public int number_of_dimensions;
        public int number_of_reserved0;
        public int number_of_reserved1;
    }

    /// <summary>
    /// A unit (152 bytes).
    /// </summary>
    public struct AoUnitDSP
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
        public int phys_Dimension;
        public float fDisplaceFactor;
        public double factor;
        public double offset;
    }

    /// <summary>
    /// The channel table header (32 bytes).
    /// </summary>
    public struct ChannelTableHeader
    {
        public int nTotalChannelNum;
        public int nHardwareSampleRate;
        public int nOutLength;
        public int nFilterType;
        public int nFilterLength;
        public int nFlagIntDiff;
        public int nTotalDecimStages;
        public int nDecimStageInUse;

        public int Size
        {
            get { return Marshal.SizeOf(typeof(ChannelTableHeader)); }
        }
    }

    /// <summary>
    /// A channel of a file with nVersion below 10 (480 bytes).
    /// </summary>
    public struct ChannelTableElem
    {
        public int nChannelID;
        public int nInputRange;
        public int nChannelStatus;
        public float HighPassFreq;
        public float fCalibGain;
        public float fCalibOffset;
        public AoUnitDSP Unit;
        public AoQuantityDSP Quantity;
        public AoPhysicalDimensionDSP PhysicalDimension;
        public float fSensitivity;
        public float fFlagIntDiff;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Label;
    }

    /// <summary>
    /// A channel of a file with nVersion 10 or above (496 bytes). nChannelType other than 0
    /// marks a signal channel; nReserved0 carries the sensor range.
    /// </summary>
    public struct SpiderChannelTableElem
    {
        public int nChannelID;
        public int nInputRange;
        public int nChannelStatus;
        public float fHighPassFreq;
        public float fCalibGain;
        public float fCalibOffset;
        public AoUnitDSP Unit;
        public AoQuantityDSP Quantity;
        public AoPhysicalDimensionDSP PhysicalDimension;
        public float fSensitivity;
        public float fFlagIntDiff;
        public int nChannelType;
        public float fWeighting;
        public float nReserved0;
        public int nReserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Label;
    }

    /// <summary>
    /// A GUID as the device stores it (16 bytes): Data1 to Data3 little-endian, then 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DSPGuid
    {
        public int Data1;
        public ushort Data2;
        public ushort Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;

        public Guid Guid
        {
            get { return new Guid(Data1, (short)Data2, (short)Data3, Data4); }
        }

        /// <summary>
        /// Reads the 16 bytes at position and moves position past them.
        /// </summary>
        public void DSPGuidReadBuffer(byte[] buffer, ref int position)
        {
            Data1 = BitConverter.ToInt32(buffer, position);
            Data2 = BitConverter.ToUInt16(buffer, position + 4);
            Data3 = BitConverter.ToUInt16(buffer, position + 6);
            Data4 = new byte[8];
            Array.Copy(buffer, position + 8, Data4, 0, 8);
            position += 16;
        }
    }

    /// <summary>
    /// The header of an .ods file (336 bytes). nVersion 0 marks an empty file; below 10 the
    /// channels are ChannelTableElem, from 10 on SpiderChannelTableElem. nReserved1 carries the
    /// bar-code/3D/modal marker, nReserved2 above 0 marks a statistics record and nReserved3 then
    /// holds its data size.
    /// </summary>
    public struct ODSFileHeader
    {
        public int nVersion;
        public int nReserved0;
        public int nReserved1;
        public int ID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Description;
        public SystemTime tmCreateTime;
        public int nPhys_dimention_TotalNum;
        public int nAoUnit_TotalNum;
        public int nAoQuantity_TotalNum;
        public int nAoMesQuantity_TotalNum;
        public int nSubMatrix_TotalNum;
        public DSPGuid guid;
        public int nReserved2;
        public int nReserved3;
        public int nReserved4;

        /// <summary>
        /// A new header is created now: tmCreateTime is the current local time.
        /// </summary>
        public ODSFileHeader()
        {
            tmCreateTime = new SystemTime(DateTime.Now);
        }

        public int Size
        {
            get { return Marshal.SizeOf(typeof(ODSFileHeader)); }
        }

        /// <summary>
        /// The test name the device writes into Name.
        /// </summary>
        public string TestNote
        {
            get { return Name; }
        }

        /// <summary>
        /// The user the device writes into Description.
        /// </summary>
        public string Owner
        {
            get { return Description; }
        }
    }

    /// <summary>
    /// One channel entry of the local info table that follows the ODS info block (228 bytes,
    /// packed): its submatrix, data size, frame count and size, and its X and Y local columns.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LocalInfo
    {
        public int SubmatrixIndex;
        public long DataComponentFileSize;
        public int FrameCount;
        public int FrameSize;
        public AoLocalColumnDSP LocalX;
        public AoLocalColumnDSP LocalY;

        /// <summary>
        /// Gives both local columns their generation parameter arrays.
        /// </summary>
        public void Initialize()
        {
            LocalX = new AoLocalColumnDSP();
            LocalY = new AoLocalColumnDSP();
        }
    }
}
