// Stand-in for ODSWrap, the program's native converter library (EDMWrap), which is not part of
// this project. It has the members exactly as RecordExporter calls them; every body throws
// NotImplementedException for now.
using System;
using Common;

namespace EDMWrap
{
    public class ODSWrap
    {
        public void SetODSBuffer(byte[] buffer, int size)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoHeader(ref ODSFileHeader header)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoChannelTableHeader(ref ChannelTableHeader header)
        {
            throw new NotImplementedException();
        }

        public int CalcODSInfoSize(ref ODSFileHeader header, ref ChannelTableHeader chnHeader)
        {
            throw new NotImplementedException();
        }

        public void ReadInfoChannelTable(ChannelTable table)
        {
            throw new NotImplementedException();
        }

        public void ReadInfoSpiderChannelTable(SpiderChannelTable table)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoPhysicalDimensions(ref AoPhysicalDimensionDSP[] physDims)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoUnits(ref AoUnitDSP[] units)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoQuantities(ref AoQuantityDSP[] quantities)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoMeasurementQuantities(ref AoMesurementQuantityDSP[] meaQuantities)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoSubMatrices(ref AoSubmatrixDSP[] submatrices)
        {
            throw new NotImplementedException();
        }

        public bool ReadInfoIndependentLocalColumns(ref AoLocalColumnDSP[] localColumns)
        {
            throw new NotImplementedException();
        }

        public int GetDataFileCount()
        {
            throw new NotImplementedException();
        }

        public void GetLocalInfoes(ref LocalInfo[] localInfos)
        {
            throw new NotImplementedException();
        }

        public void GetLocalInfoesEx(byte[] buffer, int count, ref LocalInfo[] localInfos)
        {
            throw new NotImplementedException();
        }

        public void ReadFrame(byte[] buffer, int size, ref AoLocalColumnDSP localX, ref AoLocalColumnDSP localY)
        {
            throw new NotImplementedException();
        }

        public bool BeginCombine(bool is4g)
        {
            throw new NotImplementedException();
        }

        public bool CombineSnip(int submatrixIndex)
        {
            throw new NotImplementedException();
        }

        public void EndCombine()
        {
            throw new NotImplementedException();
        }

        public void CombineAll(bool is4g)
        {
            throw new NotImplementedException();
        }

        public bool InitConverter(string filePath, byte[] info, int infoSize, int bufferSize, bool isVersion2)
        {
            throw new NotImplementedException();
        }

        public bool InitConverter(string filePath, byte[] info, int infoSize, byte[] circularParam, int circularParamSize, int bufferSize, bool isVersion2)
        {
            throw new NotImplementedException();
        }

        public void SetCircularParamBuffer(byte[] buffer, int size)
        {
            throw new NotImplementedException();
        }

        public void ReadInfoCicularParam(ref CircularFileParamHeader header)
        {
            throw new NotImplementedException();
        }

        public void StartConvert()
        {
            throw new NotImplementedException();
        }

        public int ConvertWriteEx(byte[] buffer, int size, int halfEmpty, int saveEfficiency)
        {
            throw new NotImplementedException();
        }

        public void StopConvertThread()
        {
            throw new NotImplementedException();
        }

        public void FreeConvert()
        {
            throw new NotImplementedException();
        }

        public void Uninitialize()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
