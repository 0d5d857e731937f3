/*
 * Enums for signal and recording metadata: physical unit choices, axis display formats, recording
 * and export file types, result codes, signal categories and setting selectors. Most DisplayFormat
 * members are built from DisplayFormatX and DisplayFormatY values plus a ten-thousands group.
 * ExportableRecordingType reuses RecordingType's numbers for the formats both enums name. Unit
 * enums without explicit values number their members from 0 in declaration order.
 */
using System;

namespace EDM.RecordingInterface
{
	/// <summary>
	/// Members run 0 to 7 in the order written, so inserting or reordering members changes the
	/// integer behind any stored value; the same holds for each unit enum here without explicit
	/// values.
	/// </summary>
	public enum AccelerationUnitType : int { m_s_2, cm_s_2, mm_s_2, g, ft_s_2, in_s_2, mil_s_2, gal };

	public enum AngleUnitType : int { Rad, Degree };

	public enum AngularAccelerationUnitType : int { rad_s_2 };

	public enum AngularVelocityUnitType : int { Rad_s, Degree_s, RPM };

	public enum AnnotationType
	{
		UserDefined = 0,
		Text,
		ExternalText,
		Voice,
		ExternalVoice,
		Video,
		ExternalVideo,
		Image,
		ExternalImage
	}

	public enum ComplexDataCombination : int
	{
		RealImage = 0,
		AmplitudePhase,
		RealAmplitude,
		RealPhase,
		ImageAmplitude,
		ImagePhase
	}

    public enum CurrentUnitType : int { A, mA };

    public enum DisplacementUnitType : int {m, cm, mm, microm, nm, ft, inch, mil  };

	/// <summary>
	/// Apart from the first six members and RPMFrequency through RealImagPhase, each value is
	/// N*10000 plus a DisplayFormatX value plus a DisplayFormatY value: Linear_dBMag_EURMS2 = 12130
	/// = 10000 + 2000 (Linear) + 130 (dBMag), and Log_Mag_vdBUS = 101120 = 100000 + 1000 (Log) +
	/// 120 (Mag). N by suffix is EURMS2 1, EUPeak 2, EURMS 3, EU2HZ 4, EU2SecHZ 5, EUPeakPeak 6,
	/// adBSI 7, adBUS 8, vdBSI 9, vdBUS 10, SqrtEU2SecHZ 11.
	/// </summary>
	public enum DisplayFormat : int
	{
		Unknown				= 0,
		Orignal				= 1,
		Auto				= 2,
		Log					= 3,
		Mag					= 4,
		Waterfall			= 5,
		Linear_dBMag_EURMS2	= 12130,
		Linear_dBMag_EUPeak	= 22130,
		Linear_dBMag_EURMS	= 32130,
		Linear_dBMag_EU2HZ = 42130,
		Linear_dBMag_EU2SecHZ = 52130,
		Linear_dbMag_SqrtEU2SecHZ = 112130,
		Linear_dBMag_EUPeakPeak = 62130,
		Linear_dBMag_adBSI = 72130,
		Linear_dBMag_adBUS = 82130,
		Linear_dBMag_vdBSI = 92130,
		Linear_dBMag_vdBUS = 102130,
		Linear_Mag_EURMS2	= 12120,
		Linear_Mag_EUPeak	= 22120,
		Linear_Mag_EURMS	= 32120,
		Linear_Mag_EU2HZ = 42120,
		Linear_Mag_EU2SecHZ = 52120,
		Linear_Mag_SqrtEU2SecHZ = 112120,
		Linear_Mag_EUPeakPeak = 62120,
		Linear_Mag_adBSI = 72120,
		Linear_Mag_adBUS = 82120,
		Linear_Mag_vdBSI = 92120,
		Linear_Mag_vdBUS = 102120,
		Linear_Real_EURMS2	= 12200,
		Linear_Real_EUPeak	= 22200,
		Linear_Real_EURMS	= 32200,
		Linear_Real_EU2HZ = 42200,
		Linear_Real_EU2SecHZ = 52200,
		Linear_Real_SqrtEU2SecHZ = 112200,
		Linear_Real_EUPeakPeak = 62200,
		Linear_Imaginary_EURMS2		= 12300,
		Linear_Imaginary_EUPeak		= 22300,
		Linear_Imaginary_EURMS		= 32300,
		Linear_Imaginary_EU2HZ = 42300,
		Linear_Imaginary_EU2SecHZ = 52300,
		Linear_Imaginary_SqrtEU2SecHZ = 112300,
		Linear_Imaginary_EUPeakPeak = 62300,
		Linear_Phase_EURMS2	= 12400,
		Linear_Phase_EUPeak	= 22400,
		Linear_Phase_EURMS	= 32400,
		Linear_Phase_EU2HZ = 42400,
		Linear_Phase_EU2SecHZ = 52400,
		Linear_Phase_SqrtEU2SecHZ = 112400,
		Linear_Phase_EUPeakPeak = 62400,
		Linear_LogMag_EURMS2	= 12140,
		Linear_LogMag_EUPeak	= 22140,
		Linear_LogMag_EURMS	= 32140,
		Linear_LogMag_EU2HZ = 42140,
		Linear_LogMag_EU2SecHZ = 52140,
		Linear_LogMag_SqrtEU2SecHZ = 112140,
		Linear_LogMag_EUPeakPeak = 62140,
		Linear_LogMag_adBSI = 72140,
		Linear_LogMag_adBUS = 82140,
		Linear_LogMag_vdBSI = 92140,
		Linear_LogMag_vdBUS = 102140,
		Log_LogMag_EURMS2		= 11140,
		Log_LogMag_EUPeak		= 21140,
		Log_LogMag_EURMS		= 31140,
		Log_LogMag_EU2HZ = 41140,
		Log_LogMag_EU2SecHZ = 51140,
		Log_LogMag_SqrtEU2SecHZ = 111140,
		Log_LogMag_EUPeakPeak = 61140,
		Log_LogMag_adBSI = 71140,
		Log_LogMag_adBUS = 81140,
		Log_LogMag_vdBSI = 91140,
		Log_LogMag_vdBUS = 101140,
		Log_dBMag_EURMS2	= 11130,
		Log_dBMag_EUPeak	= 21130,
		Log_dBMag_EURMS		= 31130,
		Log_dBMag_EU2HZ = 41130,
		Log_dBMag_EU2SecHZ = 51130,
		Log_dBMag_SqrtEU2SecHZ = 111130,
		Log_dBMag_EUPeakPeak = 61130,
		Log_dBMag_adBSI = 71130,
		Log_dBMag_adBUS = 81130,
		Log_dBMag_vdBSI = 91130,
		Log_dBMag_vdBUS = 101130,
		Log_Mag_EURMS2		= 11120,
		Log_Mag_EUPeak		= 21120,
		Log_Mag_EURMS		= 31120,
		Log_Mag_EU2HZ = 41120,
		Log_Mag_EU2SecHZ = 51120,
		Log_Mag_SqrtEU2SecHZ = 111120,
		Log_Mag_EUPeakPeak = 61120,
		Log_Mag_adBSI = 71120,
		Log_Mag_adBUS = 81120,
		Log_Mag_vdBSI = 91120,
		Log_Mag_vdBUS = 101120,
		/// <summary>
		/// These four share the 101xxx range with the vdBUS members but end in 121 to 124, which
		/// are not DisplayFormatY values, so they do not split into X and Y parts.
		/// </summary>
		RPMFrequency        = 101121,
		RealImaginary       = 101122,
		Complex             = 101123,
		RealImagPhase       = 101124,
		// The 1140 that CommonSignal.GetFrame<T>(int, _SpectrumScalingType) adds the scaling type to.
		Common__SpectrumScalingType_Begin = 1140
}

	/// <summary>
	/// Supplies the thousands part of a DisplayFormat value: Log 1000, Linear 2000.
	/// </summary>
	public enum DisplayFormatX : int
	{
		Unknown				= 0,
		Log					= 1000,
		Linear				= 2000
	}

	/// <summary>
	/// Supplies the last three digits of a DisplayFormat value; only 120, 130, 140, 200, 300 and
	/// 400 occur in DisplayFormat members.
	/// </summary>
	public enum DisplayFormatY : int
	{
		Unknown			= 0,
		dB				= 100,
		Linear			= 110,
		Mag				= 120,
		dBMag			= 130,
		LogMag			= 140,
		Phons			= 150,
		Sones			= 160,
		Real			= 200,
		dBReal			= 210,
		Imaginary		= 300,
		dBImaginary		= 310,
		Phase			= 400,
		UnwrapPhase		= 410,
		RealImaginary	= 500,
		MagPhase		= 600,
		dBMagPhase		= 610,
		LogMagPhase		= 620,
		Polar			= 700,
		Vector			= 800,
		HistNormalized	= 900,
		HistCumulative	= 920,
		HistFreq		= 930
	}

	/// <summary>
	/// Its three values equal the RecordingType members of the same names (0, 4, 5), so an int cast
	/// between the two enums keeps the format.
	/// </summary>
	[Serializable]
	public enum ExportableRecordingType : int
	{
		ODS_ATF_XML							= 0,
		UFF_ASCII							= 4,
		UFF_BINARAY							= 5
	}

	/// <summary>
	/// Successfully is 0, so a default or unassigned value of this type, and likewise of
	/// ExportSignalResult, reads as success.
	/// </summary>
	public enum ExportRecordingResult : int
	{
		Successfully,
		UnsupportFormat,
		Failed,
		OrignalRecordingError,
		UserAborted,
	}

	public enum ExportSignalResult : int
	{
		Successfully,
		UnsupportedFormat,
		Failed,
		SourceSignalError,
		UserAborted
	}

	/// <summary>
	/// Values 0, 1 and 2, reported by IMinMaxExtractor.Step.
	/// </summary>
	public enum ExtractStep
	{
		BeforeExtract,
		Extractring,
		CompleteExtract,
	}

	public enum ForceUnitType : int { Newton, Dyne, kN, kgf, kIPF, LBF, OZF  };

	public enum FrequencyUnitType : int { mHz, Hz, kHZ, MHZ, Rad_s, CPM };

    public enum HumidityUnitType : int { percentRH };

    public enum IntegrationMode : int
	{
		Default						= 0,
		Acceleration				= 1,
		Velocity					= 2,
		Displacement				= 3,
		Origin						= 4
	}

	/// <summary>
	/// Members number 0 to 12 in declaration order; appending keeps existing integers, while
	/// inserting shifts them.
	/// </summary>
	public enum LiveSignalType : int
	{
		Normal,
		PA,
		SpiderDSA,
		SpiderRandom,
		SpiderSine,
		SpiderShock,
		SpiderTTH,
		SpiderSRS,
		SpiderTDR,
        SpiderH,
        DSA,
		SpiderEarthquake,
		SteppedSine,
    }

	public enum MASSUnitType : int { kg, g, LBS, Ounce };

    public enum MomentUnitType : int { N_m, dyne_cm, kfg_m, gf_m, lbf_ft, lbf_inch, ozf_inch };

    /// <summary>
    /// Mixed is 0, the value a new SignalDataSetting holds until its
    /// MultiResolutionSpectrumDisplayMode is set.
    /// </summary>
    public enum MultiResolutionSpectrumDisplayMode
    {
        Mixed = 0,
        Low,
        High,
        Both
    }

	public enum OrderUnitType : int { Order };

	public enum PhaseUnit : int { Radiant, Degree };

	public enum PressureUnitType : int { Pa, uPa, Bar, PSI, KSI, MPa };

    /// <summary>
    /// ATFX is declared as a second name for value 0, so a switch cannot hold separate cases for
    /// ATFX and ODS_ATF_XML, and Enum.ToString on 0 may give either name. UNKNOWN is 16, not 0, so
    /// a zero-initialized field reads as ODS_ATF_XML.
    /// </summary>
    [Serializable]
	public enum RecordingType : int
	{
		ODS_ATF_XML							= 0,
		ODS_ATF_CLA							= 1,
		ODS_ATF_BIN							= 2,
		ODS_ATF_REMOTE_BIN					= 3,
		UFF_ASCII							= 4,
		UFF_BINARAY							= 5,
		ASCII								= 6,
		CSV									= 7,
		MATLAB								= 8,
		TDM									= 9,
        TDMS                                = 10,
        WAV                                 = 11,
        PACIFIC_RAW                         = 12,
        SAVEPOINT                           = 13,
        Image                               = 14,
        ODS_ATF_XML_BLOCK                   = 15,
        UNKNOWN                             = 16, 
        SAN_ESU                             = 17,
        RPC_SHORT_BIN_TIME                  = 18,
        NAS                                  = 19,
        ASCII_Expand                        = 20,
        RT_PRO                              = 21,
        GPS                                 = 22,
        CANBUS                              = 23,
        AUDIO                               = 24,
        CANBUSEx                            = 25,
		STANDARD_DATA						= 26,
		HVM2								= 27,
		IPad_BlackBox						= 28,
		TimeStamp							= 29,
		TimeStampData						= 30,
		MEASURE								= 31,
		TTL3								= 32,
		// The export code's name for the .atfx type, which CanExport and the .atfx extension call ODS_ATF_XML.
		ATFX								= ODS_ATF_XML
    }

	 public enum ResistanceUnitType : int { Ohm };

	public enum ShakerShockSignalType : int { Profile, HighAbort, LowAbort};

	/// <summary>
	/// Starts at HalfSine = 1, with TerminalPeakSaw 2 and Traperoid 3, so the default value 0 names
	/// no member.
	/// </summary>
	public enum ShakerWaveformType : int
	{ 
		HalfSine			= 1,
		TerminalPeakSaw,
		Traperoid
	}

	/// <summary>
	/// Passed as whoChanged to ISignal.FirePropertyChangedEvent; members count from None = 0 in
	/// declaration order.
	/// </summary>
	public enum SignalPropertyMembers
	{
		None,
		AcquisitionCalculateMethod,
		BlockSize,
		GenerateTime,
		NVHType,
		SampleRate,
		SignalName,
		SignalType,
		UnitX,
		UnitY,
		UnitZ,
		AmplitudeFactor,
		AmplitudeScaling,
		AverageMode,
		EnergyFactor,
		NumberOfLines,
		SpectrumAverageMode,
		SpectrumFormat,
		ModalAnalysis_ResponseEntity,
		ModalAnalysis_ResponseID,
		ModalAnalysis_ResponseDirection,
		ModalAnalysis_ReferenceEntity,
		ModalAnalysis_ReferenceID,
		ModalAnalysis_ReferenceDirection,
		ModalAnalysis_DOF
	}

	public enum SignalType : int
	{
		Unknown				= 0,
		Time				= 1,
		Frequency			= 2,
		Trend				= 3
	}

	public enum SoundPressureUnitType : int { Pa };

	public enum StrainConversionMode : int
	{
		Default						= 0,
		Strain						= 1,
		Stress						= 2,
		Origin						= 3
	}

	public enum StrainUnitType : int { Strain, MicroStrain };

    public enum SweptTHDUnitType : int { percentage };

	public enum TachoUnitType : int { RPM };

	public enum TemperatureUnitType : int { C, F, K, R};

	public enum TimeUnitType : int { Seconds, ms };

	public enum VelocityUnitType : int
	{ m_s, cm_s, mm_s, microm_s, nm_s, ft_s, in_s, mil_s };

	public enum VoltageUnitType : int { V, mV };

    public enum VCCurveType
    {
        WorkShop = 0,
        Office,
        ResidentialDay,
        OpTheatre,
        VC_A,
        VC_B,
        VC_C,
        VC_D,
        VC_E,
        VC_F,
        VC_G
    };

	/// <summary>
	/// Unknown is fixed at 0, and Normal through Control follow as 1 to 7.
	/// </summary>
	public enum VCSSignalType : int
	{
		Unknown = 0,
		Normal,
		Profile,
		HighAbort,
		HighAlarm,
		LowAbort,
		LowAlarm,
		Control
	};

        public enum ChartAnnoViewType
    {
        Default = 0,
        Waterfall,
        ColorMap
    }

    /// <summary>
    /// NotUsed (0) is the default for SignalDataSetting.ZAxisQuantity; None is a separate value, 5.
    /// </summary>
    public enum ZAxisQuantity : int
    {
        NotUsed = 0,
        Time = 1,
        Rpm = 2,
        Frequency = 3,
        Order = 4,
        None = 5
    }
}
