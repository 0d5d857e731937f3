// Stand-in for ODSWrap, the program's native converter library (EDMWrap), which is not part of
// this project. It is written here in C#, with the members as RecordExporter calls them. This
// part reads the device's ODS info block, its local infos and frame headers from the bytes it is
// given; ODSWrap.Convert.cs holds the converter that writes the data files of the ATFX.
//
// The ODS info block (the record layouts of ALMELIX.Reader.DRDConverter.Enum_Struct.cs), in order:
// ODSFileHeader (336 bytes), ChannelTableHeader (32), the channels (480 bytes each below version
// 10, 496 from version 10 on), then nPhys_dimention_TotalNum AoPhysicalDimension (32),
// nAoUnit_TotalNum AoUnit (152), nAoQuantity_TotalNum AoQuantity (136), nAoMesQuantity_TotalNum
// AoMesurementQuantity (256), nSubMatrix_TotalNum AoSubmatrix (164) and one independent
// AoLocalColumn (104) per submatrix. An .ods file goes on with LocalInfo entries (228 bytes).
using System;
using System.Runtime.InteropServices;
using Common;

namespace EDMWrap
{
    public partial class ODSWrap
    {
        private static readonly int HeaderSize = Marshal.SizeOf(typeof(ODSFileHeader));
        private static readonly int ChannelHeaderSize = Marshal.SizeOf(typeof(ChannelTableHeader));

        private byte[] odsBuffer;
        private int odsBufferSize;
        private byte[] circularParamBuffer;
        private int circularParamSize;

        /// <summary>
        /// Keeps the bytes that the ReadInfo calls read from: the ODS info block, or at least its
        /// leading headers.
        /// </summary>
        public void SetODSBuffer(byte[] buffer, int size)
        {
            odsBuffer = buffer;
            odsBufferSize = buffer == null ? 0 : Math.Min(size, buffer.Length);
        }

        public bool ReadInfoHeader(ref ODSFileHeader header)
        {
            return ReadStruct(odsBuffer, odsBufferSize, 0, ref header);
        }

        public bool ReadInfoChannelTableHeader(ref ChannelTableHeader header)
        {
            return ReadStruct(odsBuffer, odsBufferSize, HeaderSize, ref header);
        }

        /// <summary>
        /// The size of the ODS info block that the header counts give (DRDConverter.CalcODSInfoSize).
        /// </summary>
        public int CalcODSInfoSize(ref ODSFileHeader header, ref ChannelTableHeader chnHeader)
        {
            return HeaderSize + ChannelHeaderSize + ChannelElemSize(header) * chnHeader.nTotalChannelNum
                + 32 * header.nPhys_dimention_TotalNum
                + 152 * header.nAoUnit_TotalNum
                + 136 * header.nAoQuantity_TotalNum
                + 256 * header.nAoMesQuantity_TotalNum
                + (164 + 104) * header.nSubMatrix_TotalNum;
        }

        public void ReadInfoChannelTable(ChannelTable table)
        {
            ReadStruct(odsBuffer, odsBufferSize, HeaderSize, ref table.ChannelHeader);
            ReadStructs(odsBuffer, odsBufferSize, HeaderSize + ChannelHeaderSize, table.ChannelTableElems);
        }

        public void ReadInfoSpiderChannelTable(SpiderChannelTable table)
        {
            ReadStruct(odsBuffer, odsBufferSize, HeaderSize, ref table.ChannelHeader);
            ReadStructs(odsBuffer, odsBufferSize, HeaderSize + ChannelHeaderSize, table.ChannelTableElems);
        }

        public bool ReadInfoPhysicalDimensions(ref AoPhysicalDimensionDSP[] physDims)
        {
            return ReadInfoTable(0, physDims);
        }

        public bool ReadInfoUnits(ref AoUnitDSP[] units)
        {
            return ReadInfoTable(1, units);
        }

        public bool ReadInfoQuantities(ref AoQuantityDSP[] quantities)
        {
            return ReadInfoTable(2, quantities);
        }

        public bool ReadInfoMeasurementQuantities(ref AoMesurementQuantityDSP[] meaQuantities)
        {
            return ReadInfoTable(3, meaQuantities);
        }

        public bool ReadInfoSubMatrices(ref AoSubmatrixDSP[] submatrices)
        {
            return ReadInfoTable(4, submatrices);
        }

        public bool ReadInfoIndependentLocalColumns(ref AoLocalColumnDSP[] localColumns)
        {
            return ReadInfoTable(5, localColumns);
        }

        /// <summary>
        /// Reads count LocalInfo entries from the start of buffer (the part of an .ods file that
        /// follows its info block).
        /// </summary>
        public void GetLocalInfoesEx(byte[] buffer, int count, ref LocalInfo[] localInfos)
        {
            if (localInfos == null || localInfos.Length < count) localInfos = new LocalInfo[count];
            int size = Marshal.SizeOf(typeof(LocalInfo));
            for (int i = 0; i < count; i++)
            {
                ReadStruct(buffer, buffer == null ? 0 : buffer.Length, i * size, ref localInfos[i]);
            }
        }

        /// <summary>
        /// Reads the X and Y local column headers that start a frame of the data file.
        /// </summary>
        public void ReadFrame(byte[] buffer, int size, ref AoLocalColumnDSP localX, ref AoLocalColumnDSP localY)
        {
            int columnSize = Marshal.SizeOf(typeof(AoLocalColumnDSP));
            ReadStruct(buffer, size, 0, ref localX);
            ReadStruct(buffer, size, columnSize, ref localY);
        }

        public void SetCircularParamBuffer(byte[] buffer, int size)
        {
            circularParamBuffer = buffer;
            circularParamSize = buffer == null ? 0 : Math.Min(size, buffer.Length);
        }

        public void ReadInfoCicularParam(ref CircularFileParamHeader header)
        {
            ReadStruct(circularParamBuffer, circularParamSize, 0, ref header);
        }

        private static int ChannelElemSize(ODSFileHeader header)
        {
            return header.nVersion < 10 ? Marshal.SizeOf(typeof(ChannelTableElem)) : Marshal.SizeOf(typeof(SpiderChannelTableElem));
        }

        /// <summary>
        /// Fills items from table number table of the info block in the current buffer (0 physical
        /// dimensions, 1 units, 2 quantities, 3 measurement quantities, 4 submatrices, 5 local
        /// columns). False if the buffer holds no header or is shorter than the table.
        /// </summary>
        private bool ReadInfoTable<T>(int table, T[] items) where T : struct
        {
            ODSFileHeader header = new ODSFileHeader();
            ChannelTableHeader chnHeader = new ChannelTableHeader();
            if (items == null || !ReadInfoHeader(ref header) || !ReadInfoChannelTableHeader(ref chnHeader)) return false;
            int[] counts = { header.nPhys_dimention_TotalNum, header.nAoUnit_TotalNum, header.nAoQuantity_TotalNum, header.nAoMesQuantity_TotalNum, header.nSubMatrix_TotalNum, header.nSubMatrix_TotalNum };
            int[] sizes = { 32, 152, 136, 256, 164, 104 };
            int offset = HeaderSize + ChannelHeaderSize + ChannelElemSize(header) * chnHeader.nTotalChannelNum;
            for (int i = 0; i < table; i++)
            {
                offset += counts[i] * sizes[i];
            }
            if (items.Length > counts[table]) return false;
            return ReadStructs(odsBuffer, odsBufferSize, offset, items);
        }

        private static bool ReadStructs<T>(byte[] buffer, int size, int offset, T[] items) where T : struct
        {
            if (items == null) return false;
            int itemSize = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < items.Length; i++)
            {
                if (!ReadStruct(buffer, size, offset + i * itemSize, ref items[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one record laid out as T (little-endian, as Marshal lays it out) at offset; false,
        /// leaving value as it is, if the bytes are not all there.
        /// </summary>
        private static bool ReadStruct<T>(byte[] buffer, int size, int offset, ref T value) where T : struct
        {
            int itemSize = Marshal.SizeOf(typeof(T));
            if (buffer == null || offset < 0 || size > buffer.Length || (long)offset + itemSize > size) return false;
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                value = Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject() + offset);
            }
            finally
            {
                handle.Free();
            }
            return true;
        }
    }
}
