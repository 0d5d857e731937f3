using System;

namespace Common
{
    #region ASAM ODS model

    /// <summary>
    /// Aggregate function of a query column (ASAM ODS AggrFunc).
    /// </summary>
    public enum AggrFunc
    {
    }

    /// <summary>
    /// Join type of a query relation (ASAM ODS JoinType).
    /// </summary>
    public enum JoinType
    {
    }

    /// <summary>
    /// Kind of an application relation (ASAM ODS RelationType).
    /// </summary>
    public enum RelationType
    {
    }

    /// <summary>
    /// Interpolation between measured points of a quantity; taken as a plain int from the DSP
    /// record (AoMesurementQuantityDSP.interpolation).
    /// </summary>
    public enum InterpolationType
    {
    }

    /// <summary>
    /// Kind of an attribute map. An application attribute is an atomic attribute and a relation
    /// attribute a navigation, so each pair shares one value: AoNameMap sets the one name and
    /// AoAttributeMap.LoadFromXML tests the other.
    /// </summary>
    public enum AttributeType
    {
        ATOMIC = 0,
        ApplicationAttribute = ATOMIC,
        NAVIGATION = 1,
        RelationAttribute = NAVIGATION,
    }

    public enum MapType
    {
        ElementMap = 0,
        EnumMap = 1,
    }

    /// <summary>
    /// Axis of an NVH local column; written to the model as an application enumeration.
    /// </summary>
    public enum NVHAxisType
    {
        X_Axis = 0,
        INDEPENDENT = X_Axis,
        Y_Axis = 1,
        DEPENDENT = Y_Axis,
        AT_Y = Y_Axis,
        NVH_axis_yx = Y_Axis,
        AT_Z = 2,
        AT_None = 3,
        NVH_axis_unknown = AT_None,
    }

    /// <summary>
    /// ASAM ODS seq_rep_enum (DRDConverter.SequenceRepresentation has the same numbers). Columns
    /// write ToString().ToLower(), so the ASAM spelling is declared first for each value (in an
    /// enum this small ToString gives the first declared name). The explicit spellings all mean
    /// explicit (dependent columns are written as explicit_seq and found again as sr_explicit),
    /// and a constant step is an implicit linear sequence. A_NONE is a column not yet set.
    /// </summary>
    public enum seq_rep_enum
    {
        A_NONE = -1,
        @explicit = 0,
        SR_explicit = @explicit,
        sr_explicit = @explicit,
        explicit_seq = @explicit,
        implicit_constant = 1,
        implicit_linear = 2,
        linear = implicit_linear,
        constant = implicit_linear,
        /// <summary>
        /// Varying step (octave axes); not an ASAM value. It must differ from explicit, as
        /// ODSSignal takes the first explicit column as the dependent one.
        /// </summary>
        varied = 12,
    }

    /// <summary>
    /// Value type of an external component (ASAM ODS typespec_enum). Components write
    /// ToString(), so the ASAM spelling comes first for each value.
    /// </summary>
    public enum TypeSpec
    {
        Integer32 = 3,
        ieeefloat4 = 5,
        Float32 = ieeefloat4,
        DT_FLOAT = ieeefloat4,
        T_Float = ieeefloat4,
        ieeefloat8 = 6,
        Double = ieeefloat8,
        DT_DOUBLE = ieeefloat8,
        TS_DOUBLE = ieeefloat8,
        DT_BLOB = 14,
    }

    /// <summary>
    /// ASAM ODS datatype_enum; the numbers are those of DRDConverter.DataType. The A_ names are
    /// the ATFX value element names of the same types, and the other spellings are used by the
    /// parameter code. Files get ToString(), which for an enum of this size gives the name that
    /// a binary search over the declared members lands on; the names of each value are ordered so
    /// that this is the DT_ name. Values of 100 and up have no ASAM data type.
    /// </summary>
    public enum _DataType
    {
        A_NONE = DT_UNKNOWN,
        _DT_UNKNOWN = DT_UNKNOWN,
        DT_UNKNOWN = 0,
        eUnknowDataType = DT_UNKNOWN,
        A_UTF8STRING = DT_STRING,
        DT_STRING = 1,
        STRING = DT_STRING,
        String = DT_STRING,
        DT_SHORT = 2,
        A_INT16 = DT_SHORT,
        Short = DT_SHORT,
        DT_FLOAT = 3,
        A_FLOAT32 = DT_FLOAT,
        Float = DT_FLOAT,
        DT_BOOLEAN = 4,
        A_BOOLEAN = DT_BOOLEAN,
        BOOLEAN = DT_BOOLEAN,
        A_BYTE = 5,
        A_INT32 = DT_LONG,
        INT32 = DT_LONG,
        DT_LONG = 6,
        Long = DT_LONG,
        A_FLOAT64 = DT_DOUBLE,
        DT_DOUBLE = 7,
        DOUBLE = DT_DOUBLE,
        Double = DT_DOUBLE,
        A_INT64 = 8,
        DT_DATE = 10,
        Date = DT_DATE,
        DT_COMPLEX = 13,
        A_COMPLEX32 = DT_COMPLEX,
        A_COMPLEX64 = DT_DCOMPLEX,
        DT_DCOMPLEX = 14,
        eT_DCOMPLEX = DT_DCOMPLEX,
        A_EXTERNALREFERENCE = DT_EXTERNALREFERENCE,
        DT_EXTERNALREFERENCE = 28,
        Enum = DT_ENUM,
        _DT_ENUM = DT_ENUM,
        DT_ENUM = 30,
        A_INT8 = 101,
        A_UINT8 = 102,
        A_UINT16 = 103,
        A_INT24 = 104,
        A_UINT24 = 105,
        A_UINT32 = 106,
        A_UINT64 = 107,
        A_FILE = 108,
        eChannelBasedSequence = 109,
    }

    #endregion

    #region NVH analysis settings

    /// <summary>
    /// The members of the enums in this region that mirror a DRDConverter enum have its numbers,
    /// because the DSP records (AoParamSetDSP) hold them as int. The name tables of
    /// ConstantEnumList are indexed by these values and hold their names.
    /// </summary>
    public enum _AcousticWeighting
    {
        Unweighted = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        AB = 5,
        Unknown = 6,
        dBV = Unweighted,
        A_Weighting = A,
        dBA = A,
        WEIGHTING_A = A,
        B_Weighting = B,
        C_Weighting = C,
        D_Weighting = D,
        unknown = Unknown,
    }

    public enum _AcqCalcMethod
    {
    }

    public enum _AmplitudeScaling
    {
        SCALING_RMS = 3,
    }

    /// <summary>
    /// A linear (magnitude) spectrum is in real units.
    /// </summary>
    public enum _SpectrumFormat
    {
        RealUnit = 0,
        MagnitudeSpectrum = RealUnit,
        Power = 1,
        FORMAT_POWER = Power,
        PowerSpectralDensity = 2,
        PowerSpectrumDensity = PowerSpectralDensity,
        ESD = 3,
        EnergySpectrumDensity = ESD,
    }

    /// <summary>
    /// Gaussian has no DRDConverter number and comes after its last one.
    /// </summary>
    public enum _WindowType
    {
        Hanning = 0,
        Hamming = 1,
        FlatTop = 2,
        Uniform = 3,
        KAISER = 4,
        Blackman = 5,
        EXPONENTIAL = 7,
        ForceExponential = 8,
        GAUSSIAN = 11,
    }

    public enum WindowCorrectionMode
    {
        Amplitude = 0,
        Energy = 1,
        None = 2,
    }

    /// <summary>
    /// Filter of the DSP record (DRDConverter.FilterType).
    /// </summary>
    public enum NVHFilterType
    {
    }

    /// <summary>
    /// Filter type of a parameter set, as its application model lists it.
    /// </summary>
    public enum _FilterType
    {
        FILTERTYPE_NONE = 0,
    }

    /// <summary>
    /// Averaging mode of spectra, numbered as the int averageMode of the DSP record: linear,
    /// exponential and peak hold, the modes whose time constants NVHParameterSet names.
    /// </summary>
    public enum SpectrumAverageMode
    {
        Linear = 0,
        Exponential = 1,
        PeakHold = 2,
    }

    /// <summary>
    /// Averaging mode of streams and octaves; the same numbers as SpectrumAverageMode.
    /// </summary>
    public enum AverageMode
    {
    }

    /// <summary>
    /// Octave setting of a display (SignalDataSetting.APSOctaveType); values above none are
    /// octave types and are passed on as the int octave type.
    /// </summary>
    public enum _APSOctaveType
    {
        NONE = 0,
        None = NONE,
        aposNoOctave = NONE,
        octave_none = NONE,
    }

    /// <summary>
    /// Octave type of a frequency signal, which is kept as an int
    /// (FrequencyDomainSignalProperties.octaveType); 0 is a linear spectrum.
    /// </summary>
    public static class OctaveType
    {
        public const int UnKnown = 0;
        public const int NONE = 0;
    }

    /// <summary>
    /// Values of ExportStatus.Save2OneTxtFileType (an int): 0 writes a file per signal, 1 adds
    /// each signal as its own frame to one shared file (see ODSATFXMLRecording.ATFX2ASCII).
    /// </summary>
    public static class BuildAllInOneASCII
    {
        public const int NoneAllInOne = 0;
        public const int EachSignalHasSeperateFrame = 1;
    }

    /// <summary>
    /// Which part of a continuous time stream is shown; Overall is the default of the static
    /// CommonSignal.TimeStreamShowMode.
    /// </summary>
    public enum ContunueTimeStream
    {
        Overall = 0,
        Recent = 1,
        Middle = 2,
    }

    /// <summary>
    /// Spectrum scaling, the ten-thousands part of a DisplayFormat: DisplayFormat = X + Y +
    /// scaling (CommonRecording.GetFormat). 10000 to 110000 are the DisplayFormat suffixes EURMS2,
    /// EUPeak, EURMS, EU2HZ, EU2SecHZ, EUPeakPeak, adBSI, adBUS, vdBSI, vdBUS and SqrtEU2SecHZ;
    /// 120000 is the square root of EU²/Hz. Each group of callers has its own names for these, so
    /// the names of one value are aliases; the labels and factors of CommonSignal (DisplayFormat, MinMaxAndDisplayUnits,
    /// Labels, OdsElements) and CommonRecordingReader fix which is which. The values from 130000 on are no DisplayFormat
    /// suffix. Display names are in ConstantEnumList.spectrumScalingTypeNames.
    /// </summary>
    public enum _SpectrumScalingType
    {
        Unknown = 0,
        Default = Unknown,

        /// <summary>EU² (RMS): power, kept as stored.</summary>
        RMS = 10000,
        AMPLITUDE_RMS = RMS,
        FFTOrder = RMS,
        RmsSpectrum = RMS,
        VibrationRMS = RMS,
        eMS = RMS,
        eSquared = RMS,
        AutoSpectrumAtFrequency = RMS,
        CrossPowerAtFrequency = RMS,

        /// <summary>EU (0-peak): square root of twice the power.</summary>
        Peak = 20000,
        PEAK = Peak,
        AMPLITUDE_ZERO_TO_PEAK = Peak,
        PowerSpectrum = Peak,
        PowerSpectraValue = Peak,
        AmplitudePeak = Peak,
        eAmplitude = Peak,
        TIMS_SPCSCL_DISCRETE_SPECTRUMPEAK = Peak,

        /// <summary>EU (RMS): square root of the power.</summary>
        RMS_RMS = 30000,
        POWER_RMS = RMS_RMS,
        AmplitudeSpectrum = RMS_RMS,
        Autospectrum = RMS_RMS,
        AmplitudeRMS = RMS_RMS,
        ePhysicalAmplitude = RMS_RMS,
        LINEAR_SPECTRUM = RMS_RMS,
        realUnit = RMS_RMS,

        /// <summary>EU²/Hz.</summary>
        UnitSquare_OnHertz = 40000,
        POWER_SPECTRAL_DENSITY = UnitSquare_OnHertz,
        PSD = UnitSquare_OnHertz,
        FFTOrder_Complex = UnitSquare_OnHertz,
        PowerSpectralDensity = UnitSquare_OnHertz,
        PowerSpd = UnitSquare_OnHertz,
        TIMS_SPCSCL_PSD = UnitSquare_OnHertz,

        /// <summary>EU² s/Hz.</summary>
        UnitSquare_S_OnHertz = 50000,
        POWER_SPECTRAL_DENSITY_AUTOSPECTRUM = UnitSquare_S_OnHertz,
        ESD = UnitSquare_S_OnHertz,
        AutoPowerSpectra = UnitSquare_S_OnHertz,
        EnergySpectralDensity = UnitSquare_S_OnHertz,

        /// <summary>EU (peak-peak): square root of eight times the power.</summary>
        PeakPeak = 60000,
        PEAK_TO_PEAK = PeakPeak,
        PeakPeakPower = PeakPeak,
        Amplitude_Peak_Peak = PeakPeak,

        /// <summary>Acceleration and velocity dB (SI and US references).</summary>
        ASDSI = 70000,
        EnergyCSD = ASDSI,
        ASDUS = 80000,
        AccelerationCSD = ASDUS,
        VSDSI = 90000,
        VelocityCSD = VSDSI,
        VSDUS = 100000,
        DisplacementCSD = VSDUS,

        /// <summary>Sqrt(EU² s/Hz).</summary>
        SqrtUnitSquare_OnHertz = 110000,
        SQRT_POWER_SPECTRAL_DENSITY_AUTOSPECTRUM = SqrtUnitSquare_OnHertz,
        PowerESD = SqrtUnitSquare_OnHertz,
        PowerSpectralDensity_Complex = SqrtUnitSquare_OnHertz,

        /// <summary>Sqrt(EU²/Hz).</summary>
        SqrtUnitSquare_S_OnHertz = 120000,
        SQRT_POWER_SPECTRAL_DENSITY = SqrtUnitSquare_S_OnHertz,
        PowerPSD = SqrtUnitSquare_S_OnHertz,
        CrossPowerSpectra_Complex = SqrtUnitSquare_S_OnHertz,
        RmsSpectralDensity = SqrtUnitSquare_S_OnHertz,
        AutoPower = SqrtUnitSquare_S_OnHertz,

        DB = 130000,
        SORTED_PEAK = 140000,
        POWER_SPECTRUM = 150000,
        SPECTRUM_LIN = 160000,
        ONE_BY_ONE_OCTAVE = 170000,
        IS2i2 = 180000,
        IS2i2_Hz = 190000,
        IEEE2i2 = 200000,
        SpiderIS2i2 = 210000,
        SpiderIS2i2_Octave_Hz = 220000,
    }

    #endregion

    #region UFF

    /// <summary>
    /// UFF dataset 58 function type (record 6, field 1), stored as its number.
    /// </summary>
    public enum FunctionType
    {
        General = 0,
        Time_Response = 1,
        Autospectrum = 2,
        Cross_Spectrum = 3,
        Frequency_Response_Function = 4,
        Coherence_Function = 6,
        AutoCorrelation = 7,
        CrossCorrelation = 8,
        PowerSpectralDensity = 9,
        EnergySpectralDensity = 10,
        Spectrum = 12,
        ShockResponseSpectrum = 24,
    }

    /// <summary>
    /// Response or reference direction. The value is the UFF direction code plus 6 (UFF files
    /// store value - 6), so 0..12 stand for the codes -6..6: 6 is no direction (scalar), 7 to 9
    /// are +X, +Y, +Z, 10 to 12 the rotations +R, +T, +P, and 5 down to 0 the negative ones.
    /// The names are in ResponseReferenceDirectionList.
    /// </summary>
    public enum ResponseReferenceDirection
    {
        NONE = 6,
        NoType = NONE,
    }

    #endregion

    #region Front end

    /// <summary>
    /// Input mode of a front-end channel; Utility maps each to its hardware bit pattern.
    /// Calibration comes before SensorBias, so a reverse lookup of their shared pattern gives
    /// Calibration.
    /// </summary>
    public enum SpiderSensorInputMode
    {
        IepeAcSEnd = 0,
        IepeDcSEnd = 1,
        AcSEnd = 2,
        DcSEnd = 3,
        IepeAcDiff = 4,
        Calibration = 5,
        SensorBias = 6,
        DcAcDiffPower = 7,
        AcAcDiffPower = 8,
        AcDiff = 9,
        IepeDcSEndLocal = 10,
        IepeDcDiffLocal = 11,
        DcDiffShield = 12,
        DcSEndTEDS = 13,
        DcDiffTEDS = 14,
        IepeAcDiffTEDS = 15,
        IepeAcSEndLocal = 16,
    }

    /// <summary>
    /// Input range of a front-end channel. Utility.ToChannelRangeString names a range by its
    /// member; none is defined here, so it gives an empty text.
    /// </summary>
    public enum SpiderInputRange
    {
    }

    #endregion
}
