namespace ASAM.ODS.BaseModel
{
    /// <summary> 
    /// Well known quantity physical dimension name.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static class WellKnownMeaQuantityName
    {
        /// <summary>
        /// Frequency, Hertz.
        /// </summary>
        public const string Hz = "Hz";

        /// <summary>
        /// Time, seconds.
        /// </summary>
        public const string S = "Time";

        /// <summary>
        /// Electric Potential. Volts
        /// </summary>
        public const string V = "Volts";

        /// <summary>
        /// dB, decibels.
        /// </summary>
        public const string dB = "dB";
    }
}
