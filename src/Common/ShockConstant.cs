using System;

namespace Common
{
    public static class ShockConstant
    {
        private const int MinShockBlockSize = 256;
        private const int MaxShockBlockSize = 65536;

        /// <summary>
        /// True if value is a shock block size, a power of two from 256 to 65536. A vibration
        /// control shock time trace with optimized abort stores its block size in generation
        /// parameter 1, where other time traces store a step below 1.
        /// </summary>
        public static bool IsShockBlockSizeParam(int value)
        {
            return value >= MinShockBlockSize && value <= MaxShockBlockSize && (value & (value - 1)) == 0;
        }
    }
}
