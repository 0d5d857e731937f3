using System;

namespace Common
{
    /// <summary>
    /// The host program mode. This library runs as CoCoReader (RecordingManager.SoftwareMode);
    /// the other values are the families the SoftwareModeExtension checks test for.
    /// </summary>
    public enum SoftwareMode
    {
        CoCoReader,
        PA,
        Spider,
        VDC,
        VDS,
        WFE,
    }

    /// <summary>
    /// Family checks on a SoftwareMode; each is true only for the modes of its own family.
    /// </summary>
    public static class SoftwareModeExtension
    {
        public static bool IsCoCo(this SoftwareMode mode)
        {
            return mode == SoftwareMode.CoCoReader;
        }

        /// <summary>
        /// The CoCo reader opens CoCo DSA recordings, so it counts as CoCo DSA.
        /// </summary>
        public static bool IsCoCoDSA(this SoftwareMode mode)
        {
            return mode == SoftwareMode.CoCoReader;
        }

        public static bool IsPA(this SoftwareMode mode)
        {
            return mode == SoftwareMode.PA;
        }

        public static bool IsSpider(this SoftwareMode mode)
        {
            return mode == SoftwareMode.Spider;
        }

        public static bool IsVDC(this SoftwareMode mode)
        {
            return mode == SoftwareMode.VDC;
        }

        public static bool IsVDCOrVDS(this SoftwareMode mode)
        {
            return mode == SoftwareMode.VDC || mode == SoftwareMode.VDS;
        }

        public static bool IsWFE(this SoftwareMode mode)
        {
            return mode == SoftwareMode.WFE;
        }
    }
}
