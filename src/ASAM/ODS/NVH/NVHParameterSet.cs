/*
 * Builds a parameter set of NVHParameter entries from a DSP parameter struct. ImportFormDSPStruct
 * validates the struct, then picks one import path by NVH type. Every path runs ImportBase before
 * adding its own family's parameters through AddParameter. AddParameter turns each value into a
 * string, using invariant culture for float, double and DateTime, wraps it in an NVHParameter and
 * links it to this set when AddChildInstance accepts it. The string constants are the parameter
 * names these calls use; ImportBase sets many of the "_CI_" boolean ones from nUserDefine. The set
 * also links to one measurement quantity, whose Id SaveToXML writes after the base XML.
 */
using ASAM.ODS.BaseModel;
using Common;
using System;
using System.Xml;
using System.Globalization;

namespace ASAM.ODS.NVH
{
    /// <summary>
    /// Marked for binary serialization, so the measurement quantity reference and the four flags
    /// below are part of the serialized state along with the inherited fields.
    /// </summary>
    [Serializable]
    public class NVHParameterSet : AoParameterSet
    {
        /// <summary>
        /// Standard parameter names: the text, with its spaces and slashes, is stored as the
        /// NVHParameter name, so changing a value changes the name of every parameter added under
        /// it.
        /// </summary>
        public const string creationtime = "creation time";
        public const string lastmodificationtime = "last modification time";
        /// <summary>
        /// ImportBase stores the NVH type's display name under this key, looked up in
        /// ConstantEnumList.nvhName after four octave types are remapped, e.g. ROA is stored with
        /// XOO's name.
        /// </summary>
        public const string nvhtype = "nvh_type";
        /// <summary>
        /// Holds the text from ConstantEnumList.acqCalcNames indexed by the struct's method value.
        /// </summary>
        public const string acqcalcmethod = "acquisition/calculation method";
        public const string acousticalweighting = "acoustical weighting";
        public const string amplitudescaling = "amplitude scaling";
        /// <summary>
        /// Only the reference-streamed import (UAP and TDA types) adds this, as a float from
        /// fRefRPM.
        /// </summary>
        public const string refrpm = "reference rpm";
        /// <summary>
        /// ImportStream stores this as false for every streamed import, and no method here sets it
        /// true.
        /// </summary>
        public const string emphasis = "emphasis";
        /// <summary>
        /// The text under this key comes from specAvgTypeNames for spectra but from
        /// streamOctaveAverageModeNames for streams and octaves, so the same averageMode number can
        /// be stored as different words.
        /// </summary>
        public const string avgmode = "averaging mode";
        /// <summary>
        /// Filled from fExpConstant by ImportBase, and streamed imports add it again after
        /// ImportBase.
        /// </summary>
        public const string linexpavgtimeconstant = "lin/exp averaging time constant";
        public const string peakholdtimeconstant = "peak hold time constant";
        /// <summary>
        /// Streamed and spectrum imports add this from nNumberOfAverages as DT_LONG; octave imports
        /// don't.
        /// </summary>
        public const string numberofavg = "number of averages";
        public const string equalized = "equalized";
        public const string equalizationtype = "equalization type";
        public const string sensormanu = "sensor manufacturer";


        //Filter
        public const string filtertype = "filter type";
        public const string filteredgefreq = "filter edge frequency";
        public const string filterloweredgefreq = "filter lower edge frequency";
        public const string filterupperedgefreq = "filter upper edge freq";
        public const string filterrolloff = "filter roll off";
        public const string filterlowerrolloff = "filter lower roll off";
        public const string filterupperrolloff = "filter upper roll off";


        //refremce channel
        public const string refchanname = "reference channel name";
        public const string refchanquantity = "reference channel quantity";
        public const string refrpmchan = "reference channel name";


        //Reference Filter
        public const string reffiltertype = "reference filter type";
        public const string reffilteredgefreq = "reference filter edge frequency";
        public const string reffilterloweredgefreq = "reference filter lower edge frequency";
        public const string reffilterupperedgefreq = "reference filter upper edge freq";
        public const string reffilterrolloff = "reference filter roll off";
        public const string reffilterlowerrolloff = "reference filter lower roll off";
        public const string reffilterupperrolloff = "reference filter upper roll off";

        public const string useracqcalcmethod = "user acquisition/calculation method";
        /// <summary>
        /// Spectrum imports fill this from winTypeNames, and windowcorrectionmode from
        /// winCorrectionModeNames, each indexed by the struct's enum value.
        /// </summary>
        public const string windowtype = "window type";
        public const string windowcorrectionmode = "window correction mode";
        /// <summary>
        /// Both correction factors are copied as floats from fEnergyFactor and fAmplitudeFactor by
        /// the spectrum import.
        /// </summary>
        public const string energycorrectionfactor = "energy correction factor";
        public const string amplitudecorrectionfactor = "amplitude correction factor";
        /// <summary>
        /// Both spectrum and octave imports store the spectFmtODSNames text here, indexed by the
        /// struct's format value.
        /// </summary>
        public const string specformat = "spectrum format";
        public const string specscalingtype = "spectrum scaling type";

        public const string expavgtimeconstant = "exp averaging time constant";
        public const string dampingFactor = "damping factor";
        public const string windowStartTime = "window start time";
        public const string windowDurationTime = "window duration time";

        public const string nonrefchanname = "non-reference channel name";
        public const string refwindowtype = "reference window type";

        /// <summary>
        /// Stored as DT_LONG from nOctaveType. A value above 0 also makes streamed imports add the
        /// octave parameters.
        /// </summary>
        public const string octavetype = "octave type";
        public const string cutvalue = "cut value";
        public const string cutwidth = "cut width";



        /// <summary>
        /// Names prefixed with "_CI_" lie outside the standard names above. ImportBase adds one or
        /// two of the boolean ones as flags chosen by nUserDefine: 1 gives slm true with
        /// slmHistogram false, and 3 gives the reverse.
        /// </summary>
        public const string slm = "_CI_sound level meter";
        public const string slmHistogram = "_CI_sound level meter histogram";
        /// <summary>
        /// Added as true when nUserDefine is 18.
        /// </summary>
        public const string slmTimeTrace = "_CI_sound level meter time trace";

        /// <summary>
        /// Added as true when nUserDefine is 5.
        /// </summary>
        public const string histogram = "_CI_histogram signal";
        public const string statistics = "_CI_statistics";
        /// <summary>
        /// ImportBase adds this last on every call, from fSystemSampleRate, whatever nUserDefine
        /// holds.
        /// </summary>
        public const string sampleRate = "_CI_sample rate";
        /// <summary>
        /// Added as true when nUserDefine is 4.
        /// </summary>
        public const string octTimeTrace = "_CI_octave time trace";
        public const string deltaRPM = "_CI_delta rpm";
        /// <summary>
        /// The three swept sine flags come from nUserDefine 6 (FRF), 7 (APS) and 8 (CPS), or from
        /// 11 depending on the remapped NVH type.
        /// </summary>
        public const string sweptsineaps = "_CI_Swept Sine APS signal";
        public const string sweptsinecps = "_CI_Swept Sine CPS signal";
        public const string sweptsinefrf = "_CI_Swept Sine FRF signal";
        /// <summary>
        /// Added as true when nUserDefine is 9.
        /// </summary>
        public const string isReadings = "_CI_VDC_Readings";
        public const string isDSA = "_CI_DSA";
        public const string isCommonScope = "_CI_CommonScope";
        public const string ownDeviceSN = "_CI_OwnDeviceSN";
        /// <summary>
        /// VCS flags: Random for nUserDefine 10, Sine for 11, Shock for 12 and SweptTHD for 14; TWR
        /// and ErrorSpectra aren't set by any import here.
        /// </summary>
        public const string isVCSRandom = "_CI_VCS_Random";
        public const string isVCSSine = "_CI_VCS_Sine";
        public const string isVCSShock = "_CI_VCS_Shock";
        public const string isVCSSweptTHD = "_CI_VCS_SweptTHD";
        public const string isVCSTWR = "_CI_VCS_TWR";
        /// <summary>
        /// Added as true for nUserDefine 100, the only handled code above 18.
        /// </summary>
        public const string isShakerShockTest = "_CI_Shaker_Shock_Test";
        /// <summary>
        /// Added as true when nUserDefine is 15.
        /// </summary>
        public const string isSpiderH = "_CI_SpiderH";
        public const string isWeightedTrace = "_CI_OCT_WeightedTrace";
        /// <summary>
        /// Added as true when nUserDefine is 16.
        /// </summary>
        public const string isPASine = "_CI_PA_Sine";
        /// <summary>
        /// Added as true when nUserDefine is 17.
        /// </summary>
        public const string sweptsinefhis = "_CI_Swept Sine FHIS signal";
        public const string isDualPhaseSignal = "_CI_Dual Phase Signal";
        public const string isMultiResolutionSignal = "_CI_Multi-Resolution Signal";
        public const string isMDAMIFSignal = "_CI_MDA_MIF Signal";
        public const string isMixToneSignal = "_CI_Mix_Tone_Signal";
        public const string isMixEnvelope = "_CI_Mix_Envelope";
        public const string isAdvLimitMomentSignal = "_CI_AdvLimit_Moment_Signal";
        public const string isOTStatistic = "_CI_OT_Statistic_Signal";
        public const string isOTStatisticPhase = "_CI_OT_StatisticPhase_Signal";
        /// <summary>
        /// For nUserDefine 13 this flag is added with two floats: the damping ratio taken from
        /// fCutValue and the resonant frequency from fCutWidth.
        /// </summary>
        public const string isMDA_FRS = "_CI_MDA_FRS";
        public const string dampingRatio = "_CI_MDA_FRS Damping Ratio";
        public const string resonantFrequency = "_CI_Resonant Frequency";
        public const string RPMForGH = "_CI_RPMForGH";
        public const string BreakRevolutionForGH = "_CI_BreakRevolutionForGH";
        public const string isXDataExplicit = "_CI_XDataExplicit";
        public const string isThreeDim = "_CI_3D";
        public const string isHasTachoRPM = "_CI_HasTachoRPM";
        public const string isPCTimeTrace = "_CI_PCTimeTrace";
        public const string isDSATimeTrace = "_CI_DSATimeTrace";
        public const string isDivAvgSignal = "_CI_IsDivAvg";
        public const string isCrossPlotSignal = "_CI_IsCrossPlot";
        public const string isVCSErrorSpectra = "_CI_VCS_ErrorSpectra";

        public const string defaultFactorY = "_CI_defaultFactorY";
        public const string defaultFactorX = "_CI_defaultFactorX";
        /// <summary>
        /// The test, limit and progress names from here on aren't written by the import methods of
        /// this class; the PARA_CI_ fields below give some of them a second name.
        /// </summary>
        public const string testName = "_CI_testName";
        public const string testStatus = "_CI_testStatus";
        public const string testType = "_CI_testType";
        public const string testDescription = "_CI_testDescription";
        public const string testLastSavedTime = "_CI_testLastSavedTime";
        public const string testLastRunTime = "_CI_testLastRunTime";
        public const string testRunfolder = "_CI_testRunfolder";
        public const string userName = "_CI_userName";
        public const string spiderSystem = "_CI_spiderSystem";
        public const string spiderSN = "_CI_spiderSN";
        public const string samplingRate = "_CI_samplingRate";
        public const string isSineOrShockSpecturm = "_CI_IsSineOrShockSpecturm";
        public const string isShockTimeWithPoints = "_CI_IsShockTimeWithPoints";
        public const string signalFrameSize = "_CI_signalFrameSize";
        public const string isPortionSignal = "_CI_isPortionSignal";
        public const string isTestRunning = "_CI_isTestRunning";
        public const string testStopReason = "_CI_testStopReason";
        public const string testSchedule = "_CI_testSchedule";
        public const string testProfile = "_CI_testProfile";
        public const string testAbortLimit = "_CI_testAbortLimit";
        public const string testAlarmLimit = "_CI_testAlarmLimit";
        public const string testNotchLimit = "_CI_testNotchLimit";
        public const string sortIndex = "_CI_sortIndex";
        public const string vcsLevel = "_CI_vcsLevel";
        public const string fullLevelElapsed = "_CI_fullLevelElapsed";
        public const string remaining = "_CI_remaining";
        public const string overlapRatio = "_CI_overlapRatio";
        public const string isVCSHSignal = "_CI_isVCSHSignal";
        public const string fitMin = "_CI_fitMin";
        public const string fitMax = "_CI_fitMax";
        public const string controlRMS = "_CI_controlRMS";
        public const string controlPeak = "_CI_controlPeak";
        public const string targetRMS = "_CI_targetRMS";
        public const string targetPeak = "_CI_targetPeak";
        public const string controlStrategy = "_CI_controlStrategy";
        public const string lines = "_CI_Lines";
        public const string frameTime = "_CI_frameTime";
        public const string DOF = "_CI_DOF";
        public const string deltaFreq = "_CI_deltaFrequency";
        public const string average = "_CI_average";
        public const string profileRMS = "_CI_profileRMS";
        public const string sigmaClipping = "_CI_sigmaClipping";
        public const string abortSensitivity = "_CI_abortSensitivity";
        public const string isInputHistogramSignal = "_CI_isInputHistogramSignal";

        public const string currentFrequency = "_CI_currentFrequency";
        public const string fullLevelElapsedCycle = "_CI_fullLevelElapsedCycle";
        public const string remainingCycle = "_CI_remainingCycle";
        public const string signalPlotPoints = "_CI_signalPlotPoints";
        public const string sweepType = "_CI_sweepType";
        public const string sweepTypeValue = "_CI_sweepTypeValue";
        public const string sweepCount = "_CI_sweepCount";
        public const string sweepRate = "_CI_sweepRate";
        public const string dwellFrequecy = "_CI_dwellFrequecy";
        public const string linearAverageNumber = "_CI_linearAverageNumber";
        public const string measureStrategy = "_CI_measureStrategy";
        public const string leftFrequency = "_CI_leftFrequency";
        public const string rightFrequency = "_CI_rightFrequency";
        public const string startFrequency = "_CI_startFrequency";
        public const string multiSineTonesInfo = "_CI_multiSineTonesInfo";
        public const string maximumDrive = "_CI_maximumDrive";
        public const string controlDisplacement = "_CI_controlDisplacement";
        public const string controlVelocity = "_CI_controlVelocity";
        public const string lengthOfProfile = "_CI_lengthOfProfile";
        public const string pulseWidth = "_CI_pulseWidth";
        public const string measurePulseWidth = "_CI_measurePulseWidth";
        public const string blockTSize = "_CI_blockTSize";
        public const string pulseType = "_CI_pulseType";
        public const string standard = "_CI_standard";
        public const string nextLevel = "_CI_nextLevel";
        public const string nextDrivePK = "_CI_nextDrivePK";
        public const string intervalBetweenPulses = "_CI_intervalBetweenPulses";
        public const string levelChangingIncrement = "_CI_levelChangingIncrement";
        public const string shockCutoffRate = "_CI_shockCutoffRate";
        public const string adjustLevelStep = "_CI_adjustLevelStep";
        public const string curRepeat = "_CI_curRepeat";
        public const string totalRepeat = "_CI_totalRepeat";
        public const string blockSize = "_CI_blockSize";
        public const string hUpdateRadio = "_CI_hUpdateRadio";

        public const string frequencyRange = "_CI_frequencyRange";
        public const string blockSizeLines = "_CI_blockSizeLines";
        public const string windowTypeIndex = "_CI_windowTypeIndex";
        public const string overlapRatioIndex = "_CI_overlapRatioIndex";
        public const string averageMode = "_CI_averageMode";
        public const string averageNumber = "_CI_averageNumber";
        public const string fftAverageOnOff = "_CI_fftAverageOnOff";
        public const string blackBoxMode = "_CI_blackBoxMode";
        public const string lowRPM = "_CI_lowRPM";
        public const string highRPM = "_CI_highRPM";
        public const string planeNumber = "_CI_planeNumber";
        public const string movement = "_CI_movement";
        public const string averageStrategy = "_CI_averageStrategy";
        public const string streamExtractRate = "_CI_streamExtractRate";

        public const string driveLimit = "_CI_driveLimit";
        public const string bandWidth = "_CI_bandWidth";
        public const string initialDrive = "_CI_initialDrive";
        public const string colaAmplitude = "_CI_colaAmplitude";
        public const string lowFrequency = "_CI_lowFrequency";
        public const string highFrequency = "_CI_highFrequency";
        /// <summary>
        /// Differs in text from filtertype ("filter type"), so the two never name the same
        /// parameter; ImportBase fills only filtertype.
        /// </summary>
        public const string filterType = "_CI_filterType";
        public const string totalElapsed = "_CI_totalElapsed";
        public const string frame = "_CI_frame";
        public const string outputPeak = "_CI_outputPeak";
        public const string frequencyIndex = "_CI_frequencyIndex";

        public const string blockT = "_CI_blockT";
        public const string deltaT = "_CI_deltaT";
        public const string deltaF = "_CI_deltaF";
        public const string rms = "_CI_rms";
        public const string peak = "_CI_peak";
        public const string max = "_CI_max";
        public const string min = "_CI_min";

        public const string tacho1Rpm = "_CI_Tacho1RPM";
        public const string tacho2Rpm = "_CI_Tacho2RPM";
        public const string tacho3Rpm = "_CI_Tacho3RPM";

        public const string isMIMOHMatrix = "_CI_isMIMOHMatrix";
        public const string mimoLowFreq = "_CI_mimoLowFreq";
        public const string mimoHighFreq = "_CI_mimoHighFreq";
        public const string mimoSampleRate = "_CI_mimoSampleRate";
        public const string mimoControlSignalNum = "_CI_mimoControlSignalNum";
        public const string mimoControlStrategy = "_CI_mimoControlStrategy";
        public const string mimoDriveIndex = "_CI_mimoDriveIndex";
        public const string mimoControlIndex = "_CI_mimoControlIndex";
        public const string isLimitSignal = "_CI_isLimitSignal";
        public const string secondDrive = "_CI_secondDrive";
        public const string secondControl = "_CI_secondControl";
        public const string thirdDrive = "_CI_thirdDrive";
        public const string thirdControl = "_CI_thirdControl";
        public const string reviewOffset = "_CI_reviewOffset";
        public const string isEMASine = "_CI_isEMASine";
        public const string dwellingFreqsForEMASine = "_CI_dwellingFreqsForEMASine";
        public const string drivePK = "_CI_drivePK";
        public const string velocityPk = "_CI_velocityPk";
        public const string displacementPkPk = "_CI_displacementPkPk";

        /// <summary>
        /// Each pre name is the matching "_CI_" name with the prefix removed, e.g. preslm is slm
        /// without "_CI_"; no import method here adds them.
        /// </summary>
        public const string preslm = "sound level meter";
        public const string preslmHistogram = "sound level meter histogram";
        public const string prehistogram = "histogram signal";
        public const string presampleRate = "sample rate";
        public const string preoctTimeTrace = "octave time trace";
        public const string predeltaRPM = "delta rpm";

        public const string maResponseEntity = "_CI_ModalAnalysis_ResponseEntity";
        public const string maResponseID = "_CI_ModalAnalysis_ResponseID";
        public const string maResponseDirection = "_CI_ModalAnalysis_ResponseDirection";
        public const string maReferenceEntity = "_CI_ModalAnalysis_ReferenceEntity";
        public const string maReferenceID = "_CI_ModalAnalysis_ReferenceID";
        public const string maReferenceDirection = "_CI_ModalAnalysis_ReferenceDirection";

        /// <summary>
        /// The test keys under their PARA_CI_ names. They are readonly fields rather than consts,
        /// so that the name list built from the literal constants does not show them twice.
        /// </summary>
        public static readonly string PARA_CI_TEST_NAME = testName;
        public static readonly string PARA_CI_TEST_TYPE = testType;
        public static readonly string PARA_CI_TEST_STATUS = testStatus;
        public static readonly string PARA_CI_TEST_STOP_REASON = testStopReason;
        public static readonly string PARA_CI_TEST_RUN_FOLDER = testRunfolder;
        public static readonly string PARA_CI_TEST_SCHEDULE = testSchedule;
        public static readonly string PARA_CI_TEST_PROFILE = testProfile;
        public static readonly string PARA_CI_TEST_ABORT_LIMIT = testAbortLimit;
        public static readonly string PARA_CI_TEST_ALARM_LIMIT = testAlarmLimit;
        public static readonly string PARA_CI_TEST_NOTCH_LIMIT = testNotchLimit;
        /// <summary>
        /// The alias names don't always match the keys: this one points at spiderSN, and
        /// PARA_CI_TEST_SAMPLE_RATE points at samplingRate ("_CI_samplingRate"), not at sampleRate
        /// ("_CI_sample rate").
        /// </summary>
        public static readonly string PARA_CI_TEST_SPIDER_SN = spiderSN;
        public static readonly string PARA_CI_TEST_SAMPLE_RATE = samplingRate;
        public static readonly string PARA_CI_TEST_FULL_LEVEL_ELAPSED = fullLevelElapsed;
        public static readonly string PARA_CI_TEST_REMAINING = remaining;
        public static readonly string PARA_CI_TEST_TOTAL_ELAPSED = totalElapsed;
        public static readonly string PARA_CI_TEST_CONTROL_PEAK = controlPeak;
        public static readonly string PARA_CI_TEST_CONTROL_RMS = controlRMS;
        public static readonly string PARA_CI_TEST_TARGET_PEAK = targetPeak;
        public static readonly string PARA_CI_TEST_TARGET_RMS = targetRMS;
        public static readonly string PARA_CI_TEST_DISPLACEMENT_PK_PK = displacementPkPk;
        public static readonly string PARA_CI_TEST_VELOCITY_PK = velocityPk;
        public static readonly string PARA_CI_TEST_DRIVE_PK = drivePK;
        public static readonly string PARA_CI_TEST_CURRENT_FREQ = currentFrequency;
        public static readonly string PARA_CI_TEST_VCS_LEVEL = vcsLevel;
        public static readonly string PARA_CI_TEST_SWEEP_COUNT = sweepCount;
        public static readonly string PARA_CI_TEST_SIGMA_CLIPPING = sigmaClipping;
        public static readonly string PARA_CI_TEST_AVERAGE = average;
        public static readonly string PARA_CI_TEST_LINEAR_AVERAGE_NUMBER = linearAverageNumber;
        public static readonly string PARA_CI_TEST_DOF = DOF;
        public static readonly string PARA_CI_TEST_LINES = lines;
        public static readonly string PARA_CI_TEST_SIGNAL_PLOT_POINTS = signalPlotPoints;
        public static readonly string PARA_CI_TEST_PROFILE_RMS = profileRMS;
        /// <summary>
        /// Unlike the others, this alias has no TEST_ in its name, though it points at
        /// controlStrategy in the same way.
        /// </summary>
        public static readonly string PARA_CI_CONTROL_STRATEGY = controlStrategy;


        /// <summary>
        /// The measurement quantity this set belongs to. Assign it through MeaQuantity so the
        /// quantity gets its link back to this set.
        /// </summary>
        protected AoMeasurementQuantity meaQuantity;
        /// <summary>
        /// No import method here reads or sets these flags; the imports record signal kinds as
        /// "_CI_" boolean parameters instead.
        /// </summary>
        protected bool isSLM;
        protected bool isSweptSineFRF;
        protected bool isSweptSineAPS;
        protected bool isSweptSineCPS;
        /// <summary>
        /// The setter keeps the link two-way: assigning meaQuantity directly would leave the
        /// quantity without its ParameterSet pointing here.
        /// </summary>
        public AoMeasurementQuantity MeaQuantity
        {
            get { return meaQuantity; }
            set
            {
                meaQuantity = value;
                meaQuantity.ParameterSet = this;
            }
        }
        public bool IsSLM
        {
            get { return isSLM; }
            set { isSLM = value; }
        }
        public bool IsSweptSineFRF
        {
            get { return isSweptSineFRF; }
            set { isSweptSineFRF = value; }
        }
        public bool IsSweptSineAPS
        {
            get { return isSweptSineAPS; }
            set { isSweptSineAPS = value; }
        }
        public bool IsSweptSineCPS
        {
            get { return isSweptSineCPS; }
            set { isSweptSineCPS = value; }
        }


        /// <summary>
        /// Invalid structs are dropped with nothing added. Otherwise the NVH type selects one of
        /// five import families, and a type matching no case adds nothing. Parameters are appended
        /// through AddParameter, and nothing is cleared first.
        /// </summary>
        public override void ImportFormDSPStruct(AoParamSetDSP quandsp)
        {
            // Validation must come first because the import methods index the ConstantEnumList
            // name tables directly with the struct's enum values.
            if (!IsValidQuanDSP(quandsp)) return;

            switch (quandsp.nvhType)
            {
                // Streamed types: stream parameters plus the number of averages.
                case _NVHType.ASAM_NVHT_RAW:
                case _NVHType.ASAM_NVHT_AMPTD:
                case _NVHType.ASAM_NVHT_ORDER:
                case _NVHType.ASAM_NVHT_OA:
                    ImportStreamedParamSet(quandsp);
                    break;
                // Reference-streamed types: stream parameters plus the reference rpm.
                case _NVHType.ASAM_NVHT_UAP:
                case _NVHType.ASAM_NVHT_TDA:
                    ImportRefStreamedParamSet(quandsp);
                    break;
                case _NVHType.ASAM_NVHT_AUTO:
                case _NVHType.ASAM_NVHT_DTF:
                case _NVHType.ASAM_NVHT_RESP:
                case _NVHType.ASAM_NVHT_COHER:
                case _NVHType.ASAM_NVHT_XCOR:
                    ImportSpectrumParamSet(quandsp);
                    break;
                // These reference-spectrum types produce exactly the same parameters as plain
                // spectra, because the reference import only delegates.
                case _NVHType.ASAM_NVHT_UAS:
                case _NVHType.ASAM_NVHT_SDLOG:
                case _NVHType.ASAM_NVHT_OO:
                case _NVHType.ASAM_NVHT_XOO:
                case _NVHType.ASAM_NVHT_RMSO:
                    ImportRefSpectrumParamSet(quandsp);
                    break;
                // Octave types. ImportBase stores ROA, BPL, DBO and DBAO under the names of other
                // types, while TTF keeps its own.
                case _NVHType.ASAM_NVHT_ROA:
                case _NVHType.ASAM_NVHT_BPL:
                case _NVHType.ASAM_NVHT_DBO:
                case _NVHType.ASAM_NVHT_DBAO:
                case _NVHType.ASAM_NVHT_TTF:
                    ImportOctaveParamSet(quandsp);
                    break;
            }
        }

        /// <summary>
        /// Converts val to its string form, creates an NVHParameter with the given name and
        /// declared type, records val's runtime type in Tag, and adds it to m_parameters. dtType is
        /// passed as given and isn't checked against val.
        /// </summary>
        public void AddParameter(string name, _DataType dtType, object val)
        {
            string v = string.Empty;
            if (val != null)
            {
                // Invariant culture fixes the decimal separator, so 0.5f becomes "0.5" even under
                // a culture that writes "0,5". Other types, such as bool and int, use their own
                // ToString, which gives "True" for a flag.
                if (val is float)
                    v = ((float)val).ToString(System.Globalization.CultureInfo.InvariantCulture);
                else if (val is double)
                    v = ((double)val).ToString(System.Globalization.CultureInfo.InvariantCulture);
				else if(val is DateTime)
                    v = ((DateTime)val).ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                    v = val.ToString();
            }
            AoParameter p = new NVHParameter(name, dtType, v);
            // Tag keeps the CLR type of the original value next to its string form, e.g.
            // System.Single for the sample rate and System.Boolean for the flags.
            p.Tag = val.GetType();
            // The parameter is linked back to this set only when AddChildInstance reports it was
            // added.
            if (this.AddChildInstance(ref m_parameters, p))
                p.ParameterSet = this;
        }

        /// <summary>
        /// Returns false at the first field outside its range. nUserDefine may be anything from 0
        /// to 1000, though ImportBase reacts only to 1, 3 to 18 and 100; other values pass and add
        /// no flag. averageMode is bounded twice, by 0..7 and by the length of
        /// streamOctaveAverageModeNames, so 8 fails whatever that table holds. Each enum's integer
        /// value is compared with the length of the name table the imports later index.
        /// </summary>
        public bool IsValidQuanDSP(AoParamSetDSP quandsp)
        {
            if (quandsp.nUserDefine < 0 || quandsp.nUserDefine > 1000) return false;
            else if (quandsp.averageMode < 0 || quandsp.averageMode > 7) return false;
            else if ((int)quandsp.nvhType < 0 || (int)quandsp.nvhType > ConstantEnumList.nvhName.Length) return false;
            else if ((int)quandsp.method < 0 || (int)quandsp.method > ConstantEnumList.acqCalcNames.Length) return false;
            else if ((int)quandsp.weighting < 0 || (int)quandsp.weighting > ConstantEnumList.weightingNames.Length) return false;
            else if ((int)quandsp.scaling < 0 || (int)quandsp.scaling > ConstantEnumList.ampScalingNames.Length) return false;
            else if (quandsp.averageMode < 0 || quandsp.averageMode > ConstantEnumList.streamOctaveAverageModeNames.Length) return false;
            else if ((int)quandsp.format < 0 || (int)quandsp.format > ConstantEnumList.spectFmtODSNames.Length) return false;
            else if ((int)quandsp.windowtype < 0 || (int)quandsp.windowtype > ConstantEnumList.winTypeNames.Length) return false;
            else if ((int)quandsp.windowCorrectMode < 0 || (int)quandsp.windowCorrectMode > ConstantEnumList.winCorrectionModeNames.Length) return false;
            else if ((int)quandsp.filterType < 0 || (int)quandsp.filterType > ConstantEnumList.nvhFilterTypeNames.Length) return false;
            // All checks passed, so ImportFormDSPStruct goes on to the import.
            return true;

        }

        /// <summary>
        /// Adds the parameters common to every family in a fixed order: NVH type, method,
        /// weighting, scaling, filter type and time constant, then any nUserDefine flags, and
        /// sample rate last. Example: an octave struct of type DBO with nUserDefine 11 stores
        /// nvh_type with SDLOG's name, isVCSSine and sweptsinefrf as true, then the sample rate.
        /// </summary>
        private void ImportBase(AoParamSetDSP quandsp)
        {
            // The remapped local type, not quandsp.nvhType, both chooses the stored name and
            // steers the nUserDefine 11 case. Types other than the four octave ones keep their own
            // value.
            _NVHType type = quandsp.nvhType;
            switch (quandsp.nvhType)
            {
                case _NVHType.ASAM_NVHT_ROA:
                    type = _NVHType.ASAM_NVHT_XOO;
                    break;
                case _NVHType.ASAM_NVHT_BPL:
                    type = _NVHType.ASAM_NVHT_UAS;
                    break;
                case _NVHType.ASAM_NVHT_DBO:
                    type = _NVHType.ASAM_NVHT_SDLOG;
                    break;
                case _NVHType.ASAM_NVHT_DBAO:
                    type = _NVHType.ASAM_NVHT_XCOR;
                    break;
            }
            AddParameter(nvhtype, _DataType.DT_STRING, ConstantEnumList.nvhName[(int)type]);

            _AcqCalcMethod method = quandsp.method;
            AddParameter(acqcalcmethod, _DataType.DT_STRING, ConstantEnumList.acqCalcNames[(int)method]);

            _AcousticWeighting weighting = quandsp.weighting;
            AddParameter(acousticalweighting, _DataType.DT_STRING, ConstantEnumList.weightingNames[(int)weighting]);

            _AmplitudeScaling scaling = quandsp.scaling;
            AddParameter(amplitudescaling, _DataType.DT_STRING, ConstantEnumList.ampScalingNames[(int)scaling]);
            AddParameter(filtertype, _DataType.DT_STRING, ConstantEnumList.nvhFilterTypeNames[(int)quandsp.filterType]);
            AddParameter(linexpavgtimeconstant, _DataType.DT_FLOAT, quandsp.fExpConstant);


            // Values without a case, including 0 and 2, add no flag at all.
            switch (quandsp.nUserDefine)
            {
                // Both flags are added in either case, with opposite values: 1 stores slm true and
                // slmHistogram false, and 3 stores slm false and slmHistogram true.
                case 1:
                case 3:
                    AddParameter(slm, _DataType.DT_BOOLEAN, quandsp.nUserDefine == 1);
                    AddParameter(slmHistogram, _DataType.DT_BOOLEAN, quandsp.nUserDefine == 3);
                    break;
                case 4:
                    AddParameter(octTimeTrace, _DataType.DT_BOOLEAN, true);
                    break;
                case 5:
                    AddParameter(histogram, _DataType.DT_BOOLEAN, true);
                    break;
                case 6:
                    AddParameter(sweptsinefrf, _DataType.DT_BOOLEAN, true);
                    break;
                case 7:
                    AddParameter(sweptsineaps, _DataType.DT_BOOLEAN, true);
                    break;
                case 8:
                    AddParameter(sweptsinecps, _DataType.DT_BOOLEAN, true);
                    break;
                case 9:
                    AddParameter(isReadings, _DataType.DT_BOOLEAN, true);
                    break;
                case 10:
                    AddParameter(isVCSRandom, _DataType.DT_BOOLEAN, true);
                    break;
                case 11:
                    AddParameter(isVCSSine, _DataType.DT_BOOLEAN, true);
                    // Chooses the swept sine flag from the remapped type: SDLOG adds FRF, AUTO
                    // adds APS and UAS adds CPS. BPL therefore gets CPS, because it was remapped
                    // to UAS. Any other type gets only isVCSSine.
                    if (type == _NVHType.ASAM_NVHT_SDLOG)
                        AddParameter(sweptsinefrf, _DataType.DT_BOOLEAN, true);
                    else if (type == _NVHType.ASAM_NVHT_AUTO)
                        AddParameter(sweptsineaps, _DataType.DT_BOOLEAN, true);
                    else if (type == _NVHType.ASAM_NVHT_UAS)
                        AddParameter(sweptsinecps, _DataType.DT_BOOLEAN, true);
                    break;
                case 12:
                    AddParameter(isVCSShock, _DataType.DT_BOOLEAN, true);
                    break;
                case 13:
                    // The struct's cut value and cut width fields carry the damping ratio and
                    // resonant frequency for this case.
                    AddParameter(isMDA_FRS, _DataType.DT_BOOLEAN, true);
                    AddParameter(dampingRatio, _DataType.DT_FLOAT, quandsp.fCutValue);
                    AddParameter(resonantFrequency, _DataType.DT_FLOAT, quandsp.fCutWidth);
                    break;
                case 14:
                    AddParameter(isVCSSweptTHD, _DataType.DT_BOOLEAN, true);
                    break;
                case 15:
                    AddParameter(isSpiderH, _DataType.DT_BOOLEAN, true);
                    break;
                case 16:
                    AddParameter(isPASine, _DataType.DT_BOOLEAN, true);
                    break;
            
                case 17:
                    AddParameter(sweptsinefhis, _DataType.DT_BOOLEAN, true);
                    break;
                case 18:
                    AddParameter(slmTimeTrace, _DataType.DT_BOOLEAN, true);
                    break;
                case 100:
                    AddParameter(isShakerShockTest, _DataType.DT_BOOLEAN, true);
                    break;
            }

            AddParameter(sampleRate, _DataType.DT_FLOAT, quandsp.fSystemSampleRate);
        }

        /// <summary>
        /// Reached directly for the octave types, and from ImportStream when nOctaveType is above
        /// 0. After the base parameters it adds the averaging mode from the stream/octave table,
        /// the octave type as a long, and the spectrum format.
        /// </summary>
        private void ImportOctaveParamSet(AoParamSetDSP quandsp)
        {
            ImportBase(quandsp);
            AddParameter(avgmode, _DataType.DT_STRING, ConstantEnumList.streamOctaveAverageModeNames[quandsp.averageMode]);
            AddParameter(octavetype, _DataType.DT_LONG, quandsp.nOctaveType);
            AddParameter(specformat, _DataType.DT_STRING, ConstantEnumList.spectFmtODSNames[(int)quandsp.format]);
        }

        /// <summary>
        /// Adds nothing of its own, so reference spectra get exactly the parameter list of plain
        /// spectra.
        /// </summary>
        private void ImportRefSpectrumParamSet(AoParamSetDSP quandsp)
        {
            ImportSpectrumParamSet(quandsp);
        }

        /// <summary>
        /// Spectrum parameters after the base: number of averages, window type and correction mode,
        /// both correction factors, format and averaging mode.
        /// </summary>
        private void ImportSpectrumParamSet(AoParamSetDSP quandsp)
        {
            ImportBase(quandsp);
            AddParameter(numberofavg, _DataType.DT_LONG, quandsp.nNumberOfAverages);
            AddParameter(windowtype, _DataType.DT_STRING, ConstantEnumList.winTypeNames[(int)quandsp.windowtype]);
            AddParameter(windowcorrectionmode, _DataType.DT_STRING, ConstantEnumList.winCorrectionModeNames[(int)quandsp.windowCorrectMode]);
            AddParameter(energycorrectionfactor, _DataType.DT_FLOAT, quandsp.fEnergyFactor);
            AddParameter(amplitudecorrectionfactor, _DataType.DT_FLOAT, quandsp.fAmplitudeFactor);
            AddParameter(specformat, _DataType.DT_STRING, ConstantEnumList.spectFmtODSNames[(int)quandsp.format]);
            // The averaging mode text is looked up in specAvgTypeNames here, not in the
            // stream/octave table used by the other families.
            AddParameter(avgmode, _DataType.DT_STRING, ConstantEnumList.specAvgTypeNames[quandsp.averageMode]);
        }

        /// <summary>
        /// When nOctaveType is above 0 ImportOctaveParamSet runs ImportBase again, so the base
        /// parameters and avgmode are added a second time, subject to AddChildInstance.
        /// </summary>
        private void ImportStream(AoParamSetDSP quandsp)
        {
            // Stream parameters after the base: emphasis as false, the averaging mode from the
            // stream/octave table and the time constant. The octave set follows when nOctaveType
            // is positive.
            ImportBase(quandsp);
            AddParameter(emphasis, _DataType.DT_BOOLEAN, false);
            AddParameter(avgmode, _DataType.DT_STRING, ConstantEnumList.streamOctaveAverageModeNames[quandsp.averageMode]);
            AddParameter(linexpavgtimeconstant, _DataType.DT_FLOAT, quandsp.fExpConstant);
            if (quandsp.nOctaveType > 0)
            {
                ImportOctaveParamSet(quandsp);
            }
        }
        /// <summary>
        /// The reference rpm is added after all stream parameters, including any octave ones.
        /// </summary>
        private void ImportRefStreamedParamSet(AoParamSetDSP quandsp)
        {
            ImportStream(quandsp);
            AddParameter(refrpm, _DataType.DT_FLOAT, quandsp.fRefRPM);
        }
        /// <summary>
        /// The number of averages is added after all stream parameters, including any octave ones.
        /// </summary>
        private void ImportStreamedParamSet(AoParamSetDSP quandsp)
        {
            ImportStream(quandsp);
            AddParameter(numberofavg, _DataType.DT_LONG, quandsp.nNumberOfAverages);
        }
        /// <summary>
        /// Writes the inherited XML first, then the measurement quantity's Id as a child only when
        /// a quantity is linked.
        /// </summary>
        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            if (MeaQuantity != null)
                Utils.AddChild(node, CommonConstant.MeaQuantity, MeaQuantity.Id, false);
        }
    }
}
