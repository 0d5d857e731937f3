using System;

namespace Common
{
    /// <summary>
    /// The host program mode. This library runs as CoCoReader (RecordingManager.SoftwareMode).
    /// </summary>
    public enum SoftwareMode
    {
        CoCoReader,
    }

    /// <summary>
    /// Mode checks on a SoftwareMode: CoCoReader counts for IsCoCo and IsCoCoDSA; the checks of
    /// the other modes are false.
    /// </summary>
    public static class SoftwareModeExtension
    {
        public static bool IsCoCo(this SoftwareMode mode)
        {
            return mode == SoftwareMode.CoCoReader;
        }

        public static bool IsCoCoDSA(this SoftwareMode mode)
        {
            return mode == SoftwareMode.CoCoReader;
        }

        public static bool IsPA(this SoftwareMode mode)
        {
            return false;
        }

        public static bool IsSpider(this SoftwareMode mode)
        {
            return false;
        }

        public static bool IsVDC(this SoftwareMode mode)
        {
            return false;
        }

        public static bool IsVDCOrVDS(this SoftwareMode mode)
        {
            return false;
        }

        public static bool IsWFE(this SoftwareMode mode)
        {
            return false;
        }
    }
}
