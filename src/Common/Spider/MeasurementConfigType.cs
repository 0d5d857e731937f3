using System;

namespace Common.Spider
{
    /// <summary>
    /// The measurement (test) type a recording was made with; saved by name in the ATFX
    /// documentation. None and MeasurementConfig_None are the same value.
    /// </summary>
    public enum MeasurementConfigType
    {
        MeasurementConfig_None = 0,
        None = MeasurementConfig_None,

        // Vibration control tests; IsVCSSystem takes Random..WindowBasedSine as one range
        Random,
        RandomOnRandom,
        SineOnRandom,
        Shock,
        ShockOnRandom,
        AcousticControl,
        Sine,
        SingleSine,
        StepSine,
        TDESine,
        WideBandSine,
        WindowBasedSine,

        // DSA / MDA measurements
        DSA,
        MDA,
        Spider_Octave,
        Tached,

        STREngineerringUnit,
    }

    /// <summary>
    /// Family checks on a MeasurementConfigType.
    /// </summary>
    public static class MeasurementConfigTypeExtension
    {
        public static bool IsAcousticControl(this MeasurementConfigType type)
        {
            return type == MeasurementConfigType.AcousticControl;
        }

        public static bool IsDSAOrMDASystem(this MeasurementConfigType type)
        {
            return type == MeasurementConfigType.DSA || type == MeasurementConfigType.MDA
                || type == MeasurementConfigType.Spider_Octave || type == MeasurementConfigType.Tached;
        }

        /// <summary>
        /// Random on random or sine on random.
        /// </summary>
        public static bool IsRORSOR(this MeasurementConfigType type)
        {
            return type == MeasurementConfigType.RandomOnRandom || type == MeasurementConfigType.SineOnRandom;
        }

        public static bool IsRandom(this MeasurementConfigType type)
        {
            return type == MeasurementConfigType.Random;
        }

        public static bool IsShockOnRandom(this MeasurementConfigType type)
        {
            return type == MeasurementConfigType.ShockOnRandom;
        }

        public static bool IsShockSystem(this MeasurementConfigType type)
        {
            return type == MeasurementConfigType.Shock || type == MeasurementConfigType.ShockOnRandom;
        }

        /// <summary>
        /// Any vibration control test: random, shock and sine kinds, their "on random" mixes and
        /// acoustic control.
        /// </summary>
        public static bool IsVCSSystem(this MeasurementConfigType type)
        {
            return type >= MeasurementConfigType.Random && type <= MeasurementConfigType.WindowBasedSine;
        }
    }
}
