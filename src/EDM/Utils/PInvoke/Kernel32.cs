/*
 * Declares kernel32 calls for two purposes: keeping the system and display awake, and reading the
 * free space on a path's drive. DisableStandby and EnableStandby call SetThreadExecutionState with
 * persistent flags. GetDiskFreeSpace reduces the path to its root before asking Windows.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace EDM.Utils.PInvoke
{
     public static class Kernel32
    {
         #region Diable Standby
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        /// <summary>
        /// With ES_CONTINUOUS, the requested state persists until the next call that also passes
        /// ES_CONTINUOUS.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        public static extern uint SetThreadExecutionState(uint esFlags);

        #endregion

         [DllImport("kernel32.dll")]
        static extern bool GetDiskFreeSpaceEx(string lpDirectoryName,
            out ulong lpFreeBytesAvailable,
            out ulong lpTotalNumberOfBytes,
            out ulong lpTotalNumberOfFreeBytes);

         public static ulong GetDiskFreeSpace(string strPath)
         {
             ulong FreeBytesAvailable = 0;
             ulong TotalNumberOfBytes = 0;
             ulong TotalNumberOfFreeBytes = 0;

             try
             {
                 // For example, "C:\\data\\run.csv" becomes "C:\\".
                 string strRoot = Path.GetPathRoot(strPath);
                 GetDiskFreeSpaceEx(strRoot,
                     out FreeBytesAvailable,
                     out TotalNumberOfBytes,
                     out TotalNumberOfFreeBytes);
             }
             catch (PathTooLongException ptle)
             {
                 Utility.Log(ptle);
             }
             catch (Exception ex)
             {
                 Utility.Log(ex);
             }
             // Total free bytes on the volume, not the bytes available to the caller. It is 0 if
             // an exception was logged, and the bool returned by GetDiskFreeSpaceEx is not
             // checked.
             return TotalNumberOfFreeBytes;
         }

         public static void DisableStandby()
         {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
         }

         public static void EnableStandby()
         {
            // ES_CONTINUOUS alone clears the system and display flags set by DisableStandby, so
            // standby is allowed again.
            SetThreadExecutionState(ES_CONTINUOUS);
         }

    }
}
