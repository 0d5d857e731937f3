/*
 * Value structs passed between signal code: SignalAdapterStructure carries a signal's name, type,
 * units and x-axis sampling (start, step, point count, sample rate), MRAttribute holds frequency
 * and sample-rate bounds, and SignalDataSetting bundles the options that the GetFrame overloads
 * take.
 */
using ASAM.ODS.Interfaces;
using System;
using Common;

namespace EDM.RecordingInterface
{
	/// <summary>
	/// Passed together with a signal index to ODSPropertiesRequiredHandler.
	/// </summary>
	[Serializable]
	public struct SignalAdapterStructure
	{
		public string sigName;
		public int sigType;
		public string unit;
		public string unitX;
		public double xStart;
		public double xStep;
		public ulong points;
		public double sampleRate;
	}

    public struct MRAttribute
    {
        public double xstart;
        public double stopFreq;
        public double xdTF_High;
        public double xdTF_Low;
        public double sampleRateLow;
        public double sampleRateHigh;
    }

    /// <summary>
    /// Extends the DisplayFormat, ZAxisQuantity e.g, IntegrationMode, StrainConversionMode
    /// </summary>
    public struct SignalDataSetting
    {
        /// <summary>
        /// A default instance has DisplayFormat.Unknown, IntegrationMode.Default,
        /// StrainConversionMode.Default, MultiResolutionSpectrumDisplayMode.Mixed,
        /// ZAxisQuantity.NotUsed, false for every bool, zero for the floats, and null for
        /// MutiResolutionLowFreqSampleRate and NumericFreqRange.
        /// </summary>
        public DisplayFormat DisplayFormat;
        public IntegrationMode IntegrationMode;
        public StrainConversionMode StrainConversionMode;
        public _AcousticWeighting WeightingType;
        public _APSOctaveType APSOctaveType;
        public bool NeedAllData;
        public ZAxisQuantity ZAxisQuantity;
        public bool IsOrigion;
        public bool NeedCalculateGeneralPeak;
        public MultiResolutionSpectrumDisplayMode MultiResolutionSpectrumDisplayMode;
        public double? MutiResolutionLowFreqSampleRate;
        public bool IsSkipMRDataChanges;
        public float GeneralPeakLowFreq;
        public float GeneralPeakHighFreq;
        public Tuple<double, double> NumericFreqRange;
    }
}
