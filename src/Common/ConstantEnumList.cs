/*
 * Fixed text tables that turn parameter enum numbers into the strings stored in ATFX files and
 * back; there is no logic, only static array initializers that run once when the class is first
 * used. Every field is a public, non-readonly static array shared by writer and reader, so a write
 * to an entry changes that name for every caller, and the order of entries is the contract:
 * inserting or moving one shifts the name of every later value, so a file written before the
 * change reads back as different values after it.
 */
using System;

namespace Common
{
    /// <summary>
    /// Name tables of the NVH parameters that ATFX files store as text. Each names array is
    /// indexed by the enum value (CreateParamSet and NVHParameterSet write names[(int)value]), so
    /// entry i is the name of value i; the *List classes read the same tables back.
    /// spectrumScalingTypeNames instead runs parallel to spectrumScalingTypes.
    /// </summary>
    public static class ConstantEnumList
    {
        /// <summary>
        /// Indexed by _NVHType; every number from 0 to the last value has an entry, also the
        /// DRDConverter.NVHType numbers that have no _NVHType member.
        /// </summary>
        public static string[] nvhName = new string[]
        {
            "Unknown", "NonEquidistant", "COMPLEX", "AutoSpectrum", "CrossSpectrum", "OrderComplex",
            "OrderAutopowerSpectrum", "OrderCrosspowerSpectrum", "Autocorrelation", "CrossCorrelation",
            "FrequencyResponseFunction", "ImpulseResponse", "ORDER_RESPONSE_FUNCTION", "OrderImpulseResponse",
            "ShockResponseSpectrum", "Coherence", "OrderCoherence", "Cepstrum", "OctaveAutopowerSpectrum",
            "OctaveCrosspowerSpectrum", "OctaveFrequencyResponseSpectrum", "OctaveShockResponseSpectrum",
            "OctaveCoherence", "Acoustic", "APS", "ARPMOrder", "ASAM_NVHT_AMPTD", "ASAM_NVHT_AUTO",
            "ASAM_NVHT_BPL", "ASAM_NVHT_COHER", "ASAM_NVHT_DBAO", "ASAM_NVHT_DBO", "ASAM_NVHT_DTF",
            "ASAM_NVHT_OA", "ASAM_NVHT_OO", "ASAM_NVHT_ORDER", "ASAM_NVHT_RAW", "ASAM_NVHT_RESP",
            "ASAM_NVHT_RMSO", "ASAM_NVHT_ROA", "ASAM_NVHT_SDLOG", "ASAM_NVHT_TDA", "ASAM_NVHT_TTF",
            "ASAM_NVHT_UAP", "ASAM_NVHT_UAS", "ASAM_NVHT_XCOR", "ASAM_NVHT_XOO", "AWeightedNVHCurve",
            "BlockSignal", "CoherenceSpectrum", "COMPLEXDOMAIN", "ComplianceFunction", "Correlation",
            "CPASTREAM", "CPB", "CPB2D", "CPB3D", "CPS", "CPSD", "CrossOrderComplex", "CrossPower", "DEBRIEF",
            "ECM", "FDMPRO", "FFT", "FFTWork", "Filter", "FlexIrregOrder", "FlexIrregTacho", "FlexRegOrder",
            "FlexRegTacho", "FormattedMulti", "FreqResponseFunction", "Frequency", "FREQUENCY_RESPONSE",
            "FREQUENCY_RESPONSE_FUNCTION", "FREQUENCY_RESPONSE_FUNCTION_LOCAL", "FREQUENCYDOMAIN",
            "FrequencyFunction", "FrequencyResponse", "FRF", "FRFComposite", "GD", "HARMONIC_CUTS",
            "HARMONIC_TIME", "HFTO", "HFTOA", "Histogram", "HistogramLive", "HistogramTimeGated", "History",
            "HTA", "IDENT", "InstantaneousFrequencies", "IOTF", "LevelStatistics", "LinearSpectrum",
            "LogSweep", "MIL", "MIL_FRACTIONAL_OCTAVE", "MIL_OCTAVE", "MovingSource", "Multi",
            "MultipleCoherence", "NVH_3ROWORDER", "NVH_A3", "NVH_ACCELERATION", "NVH_BINAURAL_PRESSURE",
            "NVH_GENERIC_TIME_TRACE_RPM", "NVH_GENERIC_TIME_TRACE_SIGNAL", "NVH_JOB_MOMENT_RPM",
            "NVH_JOB_MOMENT_THRUST", "NVH_JOB_MOMENT_TORQUE", "NVH_JOB_MOMENT_TORQUE_THRUST",
            "NVH_OCTTRACE_RPM", "NVH_OCTTRACE_THRUST", "NVH_OCTTRACE_TIME", "NVH_OCTTRACE_TORQUE",
            "NVH_OCTTRACEDAT_ACCELERATION", "NVH_OCTTRACEDAT_SOUND", "NVH_SOUND_PRESSURE",
            "NVH_SPECTRUM_ANGLE", "NVH_SPECTRUM_FREQUENCY", "NVH_SPECTRUM_RPM", "NVH_SPECTRUM_THRUST",
            "NVH_SPECTRUM_TORQUE", "NVH_X2", "NVH_X3", "NVH_Y3", "NVHCurve", "Nyquist", "OBF", "Octave",
            "OPERATING_DEFLECTION_SHAPE", "ORBIT", "Order", "ORDER_CUTS", "Order_From_TachSignal",
            "Order_Level_Versus_Angle", "Order_Level_Versus_RPM", "ORDER_OPERATING_DEFLECTION_SHAPE",
            "ORDER_RPM_SPECTRUM", "ORDER_RPM_SPECTRUM_3", "ORDER_RPM_SPECTRUM_5", "ORDER_RPM_SPECTRUM_REF_PSD",
            "ORDER_RPM_SPECTRUM_VIBSTUDIO", "ORDER_TIME", "OrderCut", "OrderDomain", "OrderPhase", "Orders",
            "OscillationPhase", "Other", "Others", "Overall", "OverallLevel", "OverallLevel1", "Ovl_13bk",
            "Ovl_1bk", "Ovl_Linear", "Ovl_Log", "PA8XX", "Part_Level_Versus_Angle", "PartLevelVersusFrequency",
            "PartLevelVersusRPM", "Polar", "PowerSpectralDensity", "PowerSpectrum", "PowerSpectrumReciprocal",
            "PReferenceNVHCurve", "PSD", "RampTacho", "RealTime", "RealTimeSpec", "RefOrderComplex",
            "RelOrderComplex", "RelOrderPhase", "RPMOrder",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_FREQUENCY_OCTAVE_BAND_COMPARSION",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_FREQUENCY_SPECTRUM_OCTAVE_FILTERING",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_LEVEL_VS_ANGLE", "SIGNAL_TYPE_SOUNDANDVIBRATION_OAAPTRACETACHO",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_OCTAVEFILTER",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_MEASSEG",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_REPLAYIN_TIME_HISTORY",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_TRACEBIN",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_POLETECT_COMPARISION",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_SCREEN_CROSSING_RATE",
            "SIGNAL_TYPE_SOUNDANDVIBRATION_SINESWEEPMEASSEG", "SingleOrderOverallLevel", "SlantOverallLevel",
            "SLM_RANDOM", "SLM_SHOCK", "SLM_SINE", "SLM_SWEPT_SINE", "SlmReverbration", "SlmSpectrum",
            "SlmTimeFunction", "SlmTimeTrace", "Sound", "SoundLevelCrossSpectrum", "SoundLevelLinearSpectrum",
            "SoundLevelSpectrum", "Spectrogram", "Spectrum", "Spectrummatrix", "SPICTRACLIVE",
            "SpiderFunction", "SPL", "SPLSpectrum", "SReferenceNVHCurve", "StrainRosette", "Sweep",
            "TACHO_ANALYSIS", "Tachometer", "THA", "THD", "THDF", "THDN", "Time", "TIME_TO_C_AND_H",
            "TimeDomain", "TimeDomainDutyAveraged", "TimeDomainGated", "TimeFunction", "TimeWaveform", "TOA",
            "Trace", "TransferFunction", "TransferPath", "TransientRecordingRaw", "Transmissibility", "TTO",
            "User", "VC", "VCS", "VIBR", "Vibration", "VUEQ", "VUEQ_FRACTIONAL_OCTAVE", "VUEQ_OCTAVE"
        };

        /// <summary>
        /// Sixteen entries, 0 "Undefined" to 15 "User". Read by enum value, value 7 gives
        /// "Roughness". A number of 16 or more, or a negative one, falls outside the array and
        /// throws IndexOutOfRangeException instead of yielding a name. Any new value must be
        /// appended after "User" to keep the existing numbers.
        /// </summary>
        public static string[] acqCalcNames = new string[]
        {
            "Undefined", "OverallLevel", "VariableBlocked", "Kalman", "SoundIntensity", "StationaryLoudness",
            "InstationaryLoudness", "Roughness", "FluctuationStrength", "Sharpness", "ArticulationIndexOpen",
            "ArticulationIndexClosed", "SpeechInterferenceLevel", "Impulsiveness", "PrincipalComponentAnalysis", "User"
        };

        /// <summary>
        /// Seven entries; "Unknown" sits last at index 6 rather than at 0, so value 0 gives
        /// "Unweighted" and value 5 gives "AB". Seven or more throws IndexOutOfRangeException.
        /// </summary>
        public static string[] weightingNames = new string[]
        {
            "Unweighted", "A", "B", "C", "D", "AB", "Unknown"
        };

        /// <summary>
        /// Four entries, so only values 0 to 3 have a name: value 1 gives "Peak2Peak" and value 3
        /// gives "RMS"; 4 or more throws IndexOutOfRangeException.
        /// </summary>
        public static string[] ampScalingNames = new string[]
        {
            "Zero2Peak", "Peak2Peak", "Magnitude", "RMS"
        };

        /// <summary>
        /// Five entries. "Unknown" is at index 1, between "FilterNone" and "HighPass", so value 2
        /// gives "HighPass" and value 4 gives "BandPass". The position of "Unknown" is fixed by
        /// this order and cannot move to the end without renumbering the values after it.
        /// </summary>
        public static string[] nvhFilterTypeNames = new string[]
        {
            "FilterNone", "Unknown", "HighPass", "LowPass", "BandPass"
        };

        /// <summary>
        /// Indexed by SpectrumAverageMode, for spectra.
        /// </summary>
        public static string[] specAvgTypeNames = new string[]
        {
            "Linear", "Exponential", "PeakHold"
        };

        /// <summary>
        /// Indexed by the same averaging numbers (AverageMode), for streams and octaves.
        /// </summary>
        public static string[] streamOctaveAverageModeNames = new string[]
        {
            "Linear", "Exponential", "PeakHold"
        };

        /// <summary>
        /// Four entries, values 0 to 3: value 2 gives "PowerSpectralDensity", which is also an
        /// entry of nvhName. The tables are separate arrays, so the same text maps to different
        /// numbers depending on which table is read: 2 here, but its own position there.
        /// </summary>
        public static string[] spectFmtODSNames = new string[]
        {
            "RealUnit", "Power", "PowerSpectralDensity", "ESD"
        };

        /// <summary>
        /// Twelve entries, values 0 to 11. The text keeps its mixed casing as spelled, for example
        /// "KAISER" at 4 next to "Blackman" at 5, and is written exactly so. "WindUndefined" is not
        /// last: it is at 10, and "GAUSSIAN" follows at 11, so value 11 still has its own name.
        /// </summary>
        public static string[] winTypeNames = new string[]
        {
            "Hanning", "Hamming", "FlatTop", "Uniform", "KAISER", "Blackman", "Force", "EXPONENTIAL",
            "ForceExponential", "UserWindow", "WindUndefined", "GAUSSIAN"
        };

        /// <summary>
        /// Three entries: 0 "Amplitude", 1 "Energy", 2 "None". "None" is a named value at index 2,
        /// not a missing one, and 3 or more throws IndexOutOfRangeException.
        /// </summary>
        public static string[] winCorrectionModeNames = new string[]
        {
            "Amplitude", "Energy", "None"
        };

        /// <summary>
        /// The first eight are the spectrum types that Utility offers by index: 0 dB, 1 RMS,
        /// 2 peak, 3 sorted peak, 4 power spectrum, 5 PSD, 6 linear spectrum, 7 ESD.
        /// </summary>
        public static _SpectrumScalingType[] spectrumScalingTypes = new _SpectrumScalingType[]
        {
            _SpectrumScalingType.DB, _SpectrumScalingType.RMS, _SpectrumScalingType.PEAK,
            _SpectrumScalingType.SORTED_PEAK, _SpectrumScalingType.POWER_SPECTRUM, _SpectrumScalingType.PSD,
            _SpectrumScalingType.LINEAR_SPECTRUM, _SpectrumScalingType.ESD, _SpectrumScalingType.PeakPeak,
            _SpectrumScalingType.ASDSI, _SpectrumScalingType.ASDUS, _SpectrumScalingType.VSDSI,
            _SpectrumScalingType.VSDUS, _SpectrumScalingType.SqrtUnitSquare_OnHertz,
            _SpectrumScalingType.SqrtUnitSquare_S_OnHertz, _SpectrumScalingType.SPECTRUM_LIN,
            _SpectrumScalingType.ONE_BY_ONE_OCTAVE, _SpectrumScalingType.IS2i2, _SpectrumScalingType.IS2i2_Hz,
            _SpectrumScalingType.IEEE2i2, _SpectrumScalingType.SpiderIS2i2,
            _SpectrumScalingType.SpiderIS2i2_Octave_Hz, _SpectrumScalingType.Unknown
        };

        /// <summary>
        /// Display names, parallel to spectrumScalingTypes. EU stands for the engineering unit;
        /// text exports write "²" as "^2".
        /// </summary>
        public static string[] spectrumScalingTypeNames = new string[]
        {
            "dB", "EU² (RMS)", "EU (Peak)", "Sorted Peak", "Power Spectrum", "EU²/Hz", "EU (RMS)", "EU² s/Hz",
            "EU (Peak-Peak)", "adB (SI)", "adB (US)", "vdB (SI)", "vdB (US)", "Sqrt(EU² s/Hz)", "Sqrt(EU²/Hz)",
            "SPECTRUM_LIN", "ONE_BY_ONE_OCTAVE", "IS2i2", "IS2i2_Hz", "IEEE2i2", "SpiderIS2i2",
            "SpiderIS2i2_Octave_Hz", "Unknown"
        };
    }
}
