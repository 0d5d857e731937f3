using System;

namespace Common
{
    /// <summary>
    /// Vibration control test state stored with a signal (the _CI_ parameters NVHSignal reads).
    /// Times and durations are in seconds; level is a fraction of full level.
    /// </summary>
    [Serializable]
    public class VCSSignalProperty : ICloneable
    {
        public string testName;
        public DateTime testLastSavedTime;
        public DateTime testLastRunTime;
        public double level;
        public double drivePK;
        public double controlRMS;
        public double targetRMS;
        public double controlPeak;
        public double targetPeak;
        public double fullLevelElapsed;
        public double remaining;
        public double totalElapsed;
        public double displacementPkPk;
        public double velocityPk;
        public double pulseWidth;
        public double DOF;
        public double currentFrequency;
        public double totalCycle;
        public double remainingCycle;
        public int sweepType;
        public double sweepNumber;
        public double sweepRate;
        public double dwellFrequency;
        public int curRepeat;
        public int totalRepeat;
        public double nextLevel;
        public double nextDrivePK;

        /// <summary>
        /// The multi-sine tones text (_CI_multiSineTonesInfo), as stored in the file.
        /// </summary>
        public string multiSineTonesInfo;

        public void SetMultiSineTonesInfo(string info)
        {
            multiSineTonesInfo = info;
        }

        /// <summary>
        /// All fields are values or strings, so a member-wise copy is a full copy.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
