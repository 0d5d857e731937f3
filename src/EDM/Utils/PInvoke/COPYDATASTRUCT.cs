using System;

namespace EDM.Utils.PInvoke
{
    // Structure, which contains the info. which is to be sent
    // in the WM_COPYDATA message
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// IntPtr keeps the field pointer-sized in both 32-bit and 64-bit processes.
        /// </summary>
        public IntPtr dwData;
        /// <summary>
        /// This is the byte count of the block at lpData.
        /// </summary>
        public int cbData;
        public IntPtr lpData;
    } 
}
