using System;

namespace Common
{
    /// <summary>
    /// The parameter block of a circular recording on the device: the data area starts at
    /// nSectorSize * nFileStartSector; nCurWriteLoop above 0 means the file has wrapped and the
    /// oldest data starts at nCurFileOffset; a frame is 4 * nElemSize * nChannelNum bytes.
    /// </summary>
    public struct CircularFileParamHeader
    {
        public uint nSectorSize;
        public uint nFileStartSector;
        public ulong nTotalFileSize;
        public ulong nCurFileOffset;
        public uint nCurWriteLoop;
        public uint nChannelNum;
        public uint nElemSize;
    }

    /// <summary>
    /// A DSA review status record of the review file. Its device layout is not defined in this
    /// library and no member is read here.
    /// </summary>
    public struct DSAParam
    {
    }

    /// <summary>
    /// One point of a vibration control test profile with its alarm and abort lines (JSON of the
    /// _CI_ test profile parameter).
    /// </summary>
    public struct ProfileElemDsp
    {
        public float fFreq;
        public float fProfile;
        public float fHighAbort;
        public float fHighAlarm;
        public float fLowAlarm;
        public float fLowAbort;
    }

    /// <summary>
    /// One segment of a channel limit line (JSON of the _CI_ abort, alarm and notch limit
    /// parameters).
    /// </summary>
    public struct SpiderChannelLimitElem
    {
        public float fStartFreq;
        public float fStartVal;
        public float fEndFreq;
        public float fEndVal;
    }
}
