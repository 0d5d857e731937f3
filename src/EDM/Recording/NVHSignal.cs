/*
 * Reads one measured signal out of an ASAM ODS NVH recording and exposes its settings, units and
 * data layout. InitSignalProperties first finds the dependent local column and its submatrix for
 * the signal's measurement quantity, then InitializeNVHProperty fills the sigProperties object
 * from that column's parameter set, units and generation parameters. Most other members read
 * through relatedColumn and relatedSubmatrix, so they depend on that lookup having succeeded.
 * Multi-resolution spectra pass through GetMRData, which splits combined high/low arrays and
 * selects or merges them for display and for RMS. Renames and annotations are written back into
 * the recording's XML document, and the #define keeps this file's Debug.Assert checks active in
 * every build configuration.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using ASAM.ODS;
using ASAM.ODS.ATFXML;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;

using Common;
using Common.Spider;
using EDM.RecordingInterface;
using EDM.Utils;

namespace EDM.Recording
{
    /// <summary>
    /// NVH信号类
    /// </summary>
    public class NVHSignal : ODSSignal
    {
        public NVHSignal()
        {
        }

        /// <summary>
        /// Copies from an existing signal; bShallow is only handed on to the base constructor.
        /// </summary>
        public NVHSignal(ISignal signal, bool bShallow) : base(signal, bShallow)
        {
        }

        /// <summary>
        /// 新信号的构造函数
        /// </summary>
        /// <param name="recording">新信号绑定的<see cref="EDM.RecordingManagement.Recording">Recording</see></param>
        public NVHSignal(IRecording recording) : base(recording)
        {
        }

        public NVHSignal(IRecording recording, uint signalIndex) : base(recording, signalIndex)
        {
        }

        /// <summary>
        /// Looks up a named parameter and writes it into val, returning whether the parameter
        /// exists. A missing parameter leaves val untouched, so a caller can read two names into
        /// the same field one after another: the later name wins when both exist, and either one
        /// alone is enough. Enumerated values go through the list's Find; everything else is
        /// converted with Convert.ChangeType using the invariant culture. Example: "12.5" into a
        /// double gives 12.5.
        /// </summary>
        protected bool AssignParameterValue<T>(NVHParameterSet paramset, ref T val, EnumString<T> es, string name)
        {
            var param = paramset[name];
            if (param != null)
            {
                if (es != null)
                {
                    // Enumerated parameters are resolved by the list's Find on the raw text, so no
                    // culture conversion applies to them.
                    val = es.Find(param.Value);
                }
                else
                {
                    try
                    {
                        // If the parameter text holds that minimum date, val is reset to default(T)
                        // and the text is not converted.
                        if (param.Value != null && param.Value.Contains("0001/1/1 0:00:00"))
                            val = default(T);
                        else
                            val =
                                (T)
                                Convert.ChangeType(param.Value, typeof (T), CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        // A conversion failure still counts as found: the method returns true with
                        // val at default(T). For example "abc" into an int gives 0, and "300" into
                        // a byte overflows and gives 0.
                        val = default(T);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取信号加载的时候判断信号XData是否存在外部文件
        /// </summary>
        public bool HasXDataExternalFile
        {
            get
            {
                // True only when the submatrix's independent (x) column has an external component
                // and the recording is an ODSNVHATFXMLRecording. A missing submatrix, a missing x
                // column, a missing component or another recording type each yield false.
                var status = false;
                if (relatedSubmatrix != null)
                {
                    var xcl = relatedSubmatrix.GetIndependentColumn();
                    AoExternalComponent com = null;
                    var recording = Recording as ODSNVHATFXMLRecording;
                    if (xcl != null)
                    {
                        if (xcl.ExternalComponent != null && recording != null)
                        {
                            var exLists = recording.ExternalFiles;
                            com = xcl.ExternalComponent;
                            // With more than one file component listed, the x column's FilenameURL
                            // must equal one of their identifiers. With zero or one component,
                            // having an external component is enough, so the loop is skipped.
                            if (exLists.FileComponents.Count > 1)
                            {
                                foreach (ExternalFileComponent file in exLists.FileComponents)
                                {
                                    if (file.Identifier == com.FilenameURL)
                                    {
                                        status = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                status = true;
                            }
                        }
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// 加载信号的特性，包括量值，amplitude factor，显示类型等等
        /// </summary>
        /// <seealso cref="EDM.RecordingInterface.SpecialSignalType" />
        /// <seealso cref="EDM.RecordingInterface.DisplayFormat" />
        /// <seealso cref="EDM.RecordingInterface.SignalType" />
        /// <seealso cref="EDM.Recording.CommonSignal.InitSignalProperties" />
        protected override bool InitSignalProperties()
        {
            // Remote binary recordings, and signals without a recording, report success without
            // reading anything. Any exception makes the method return false and leaves
            // isValidSignal as it was.
            try
            {
                if (Recording == null ||
                    Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_REMOTE_BIN)
                {
                    return true;
                }

                // The lookup runs only while either the column or the submatrix is still null.
                // Once both are set, the method returns true at once without calling
                // InitializeNVHProperty again, so the properties are filled only on the first
                // successful call.
                if (relatedColumn == null || relatedSubmatrix == null)
                    GetRelatedSubmatrixAndLocalColumn(out relatedColumn, out relatedSubmatrix);
                else
                    return true;

                // Both the column and the submatrix must be found before properties are read.
                // Otherwise the signal is marked invalid and the caller gets false.
                if (relatedColumn != null && relatedSubmatrix != null)
                {
                    InitializeNVHProperty();
                    return true;
                }
                else
                {
                    isValidSignal = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the parameter set of the dependent column's measurement quantity. It returns
        /// null while the column is unresolved or has no measurement quantity.
        /// InternalGetParameterSet reads the same set without these checks.
        /// </summary>
        public AoParameterSet GetAllParams()
        {
            if (relatedColumn == null || relatedColumn.MeasurementQuantity == null)
                return null;
            return relatedColumn.MeasurementQuantity.ParameterSet;
        }

        #region Properties

        /// <summary>
        /// 初始化信号的具体属性。
        /// </summary>
        /// <remarks>
        /// <para>NVH数据集里面的参数的含义</para>
        /// <list type="table">
        /// <listheader><term>参数名称</term><term>参数类型</term><term>参数含义</term></listheader>
        /// <item><term>nvh_type</term><term>string</term><term>信号类型，信号的枚举类型是<see cref="_NVHType">SpecialSignalType</see>，在该类型的定义注释中有NVHType对应的NVHType类型</term></item>
        /// </list>
        /// </remarks>
        protected void InitializeNVHProperty()
        {
            // Fills sigProperties in a fixed order. It reads the basic identity (type, generated
            // time, name, x quantity), then flags from the NVH parameter set, then VCS or DSA test
            // details, modal ids, frequency-only spectrum settings and block size. After that come
            // units, sampling rate, x start and step, and finally engineering-unit factors. Later
            // steps read values set by earlier ones (isSLMSignal, isVCSShockSignal,
            // isMultiResolutionSignal, samplingRate, blockSize), so moving steps around changes
            // the results.
            var curType = Type;
            sigProperties.RecordingProperties = Recording.RecordingProperty;
            sigProperties.signalType = curType;
            sigProperties.generatedTime = InternalGetGeneratedTime();
            sigProperties.signalName = InternalGetSignalName();
            sigProperties.xName = GetQuantityName(0);
            // All flags below come from this single parameter set, which belongs to the dependent
            // column's measurement quantity and is looked up by parameter name.
            var nvhParamSet = InternalGetParameterSet() as NVHParameterSet;

            AssignParameterValue(nvhParamSet, ref sigProperties.nvhType, new NVHTypeList(), "nvh_type");

            AssignParameterValue(nvhParamSet, ref sigProperties.acqCalcMethod, new AcqCalcMethodList(),
                "acquisition/calculation method");
            // Each flag is read first under its "_CI_" name and then under the plain name. Because
            // a missing name leaves the field untouched, the plain value wins when both exist.
            AssignParameterValue(nvhParamSet, ref sigProperties.isSLMSignal, null, "_CI_sound level meter");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSLMSignal, null, "sound level meter");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSLMHistogram, null,
                "_CI_sound level meter histogram");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSLMHistogram, null, "sound level meter histogram");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSLMTimeTrace, null,
                "_CI_sound level meter time trace");
            AssignParameterValue(nvhParamSet, ref sigProperties.isOctaveTrace, null, "_CI_octave time trace");
            AssignParameterValue(nvhParamSet, ref sigProperties.isOctaveTrace, null, "octave time trace");
            AssignParameterValue(nvhParamSet, ref sigProperties.isHistogram, null, "_CI_histogram signal");
            // Unlike the pairs above, the plain "histogram signal" name is read only when the
            // "_CI_" value did not already set isHistogram. A true "_CI_" value therefore cannot
            // be replaced by a false plain one.
            if (!sigProperties.isHistogram)
            {
                AssignParameterValue(nvhParamSet, ref sigProperties.isHistogram, null, "histogram signal");
            }
            AssignParameterValue(nvhParamSet, ref sigProperties.isReadings, null, "_CI_VDC_Readings");
            AssignParameterValue(nvhParamSet, ref sigProperties.isStatistics, null, "_CI_statistics");
            AssignParameterValue(nvhParamSet, ref sigProperties.isVCSRandomSignal, null, "_CI_VCS_Random");
            AssignParameterValue(nvhParamSet, ref sigProperties.isVCSSineSignal, null, "_CI_VCS_Sine");
            AssignParameterValue(nvhParamSet, ref sigProperties.isVCSShockSignal, null, "_CI_VCS_Shock");
            AssignParameterValue(nvhParamSet, ref sigProperties.isVCSTWRSignal, null, "_CI_VCS_TWR");
            AssignParameterValue(nvhParamSet, ref sigProperties.isDSASignal, null, "_CI_DSA");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSineOrShockSpecturm, null,
                "_CI_IsSineOrShockSpecturm");
            AssignParameterValue(nvhParamSet, ref sigProperties.isShockTimeWithPoints, null,
                "_CI_IsShockTimeWithPoints");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSpiderHSignal, null, "_CI_SpiderH");
            AssignParameterValue(nvhParamSet, ref sigProperties.RPMForGH, null, "_CI_RPMForGH");
            AssignParameterValue(nvhParamSet, ref sigProperties.BreakRevolutionForGH, null, "_CI_BreakRevolutionForGH");
            AssignParameterValue(nvhParamSet, ref sigProperties.isOctWeightedTraceSignal, null,
                "_CI_OCT_WeightedTrace");
            AssignParameterValue(nvhParamSet, ref sigProperties.isPASineSignal, null, "_CI_PA_Sine");
            AssignParameterValue(nvhParamSet, ref sigProperties.isSweptSineFHIS, null, "_CI_Swept Sine FHIS signal");
            AssignParameterValue(nvhParamSet, ref sigProperties.isXDataExplicit, null, "_CI_XDataExplicit");
            AssignParameterValue(nvhParamSet, ref sigProperties.is3DSignal, null, "_CI_3D");
            AssignParameterValue(nvhParamSet, ref sigProperties.isHasTachoRPM, null, "_CI_HasTachoRPM");
            AssignParameterValue(nvhParamSet, ref sigProperties.isPCTimeTrace, null, "_CI_PCTimeTrace");
            AssignParameterValue(nvhParamSet, ref sigProperties.isEMASine, null, "_CI_isEMASine");
            AssignParameterValue(nvhParamSet, ref sigProperties.isDSATimeTrace, null, "_CI_DSATimeTrace");
            AssignParameterValue(nvhParamSet, ref sigProperties.IsAdvLimitMomentSignal, null,
                "_CI_AdvLimit_Moment_Signal");
            AssignParameterValue(nvhParamSet, ref sigProperties.isDivAvgSignal, null, "_CI_IsDivAvg");
            AssignParameterValue(nvhParamSet, ref sigProperties.isOTStatisticPhase, null, "_CI_OT_StatisticPhase_Signal");
            AssignParameterValue(nvhParamSet, ref sigProperties.isVCSErrorSpectra, null, "_CI_VCS_ErrorSpectra");


            // The flag counts as set only for the exact texts "1" or "2". Any other text, or a
            // missing parameter, clears it.
            if (nvhParamSet["_CI_CommonScope"] != null &&
                (nvhParamSet["_CI_CommonScope"].Value == "1" || nvhParamSet["_CI_CommonScope"].Value == "2"))
            {
                sigProperties.isCommonScope = true;
            }
            else
            {
                sigProperties.isCommonScope = false;
            }

            // Test details are read only for VCS signals that carry a "_CI_testName" parameter.
            // The DSA branch below is tried only when this one is not taken.
            if (
                sigProperties.IsVCSSignal && nvhParamSet["_CI_testName"] != null)
            {
                // A fresh VCSSignalProperty is attached before it is filled, so any field whose
                // parameter is missing keeps that object's initial value.
                var tmpSigProp = new VCSSignalProperty();
                sigProperties.vcsProperties = tmpSigProp;
                AssignParameterValue(nvhParamSet, ref tmpSigProp.testName, null, "_CI_testName");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.testLastSavedTime, null, "_CI_testLastSavedTime");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.testLastRunTime, null, "_CI_testLastRunTime");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.level, null, "_CI_vcsLevel");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.drivePK, null, "_CI_drivePK");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.controlRMS, null, "_CI_controlRMS");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.targetRMS, null, "_CI_targetRMS");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.controlPeak, null, "_CI_controlPeak");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.targetPeak, null, "_CI_targetPeak");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.fullLevelElapsed, null, "_CI_fullLevelElapsed");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.remaining, null, "_CI_remaining");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.totalElapsed, null, "_CI_totalElapsed");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.displacementPkPk, null, "_CI_displacementPkPk");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.velocityPk, null, "_CI_velocityPk");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.pulseWidth, null, "_CI_pulseWidth");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.DOF, null, "_CI_DOF");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.currentFrequency, null, "_CI_currentFrequency");
                // Field names and parameter names differ here: totalCycle comes from
                // "_CI_fullLevelElapsedCycle", sweepType from "_CI_sweepTypeValue" and sweepNumber
                // from "_CI_sweepCount". Keep these pairs together when renaming either side.
                AssignParameterValue(nvhParamSet, ref tmpSigProp.totalCycle, null, "_CI_fullLevelElapsedCycle");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.remainingCycle, null, "_CI_remainingCycle");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.sweepType, null, "_CI_sweepTypeValue");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.sweepNumber, null, "_CI_sweepCount");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.sweepRate, null, "_CI_sweepRate");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.dwellFrequency, null, "_CI_dwellFrequecy");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.curRepeat, null, "_CI_curRepeat");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.totalRepeat, null, "_CI_totalRepeat");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.nextLevel, null, "_CI_nextLevel");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.nextDrivePK, null, "_CI_nextDrivePK");
                // The tone text is read into a local that starts as an empty string.
                // SetMultiSineTonesInfo receives that initial value when the parameter is absent.
                string multiString = "";
                AssignParameterValue(nvhParamSet, ref multiString, null, "_CI_multiSineTonesInfo");
                tmpSigProp.SetMultiSineTonesInfo(multiString);
                if (sigProperties.isVCSSineSignal)
                {
                    // For sine tests the same "_CI_currentFrequency" parameter is also copied to
                    // sigProperties.sweepFrequency, in addition to tmpSigProp.currentFrequency
                    // above.
                    AssignParameterValue(nvhParamSet, ref sigProperties.sweepFrequency, null, "_CI_currentFrequency");
                }
                // This method writes ReviewOffset only on this VCS path; on every other path the
                // field keeps its current value.
                AssignParameterValue(nvhParamSet, ref ReviewOffset, null, "_CI_reviewOffset");
            }
            else if (
                sigProperties.isDSASignal && nvhParamSet["_CI_testName"] != null)
            {
                // The DSA branch follows the same pattern with DSASignalProperty. elapsedTime
                // reuses the "_CI_totalElapsed" parameter, and totalFrameNumber comes from
                // "_CI_frame".
                var tmpSigProp = new DSASignalProperty();
                sigProperties.dsaProperties = tmpSigProp;
                AssignParameterValue(nvhParamSet, ref tmpSigProp.testName, null, "_CI_testName");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.testLastSavedTime, null, "_CI_testLastSavedTime");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.elapsedTime, null, "_CI_totalElapsed");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.totalFrameNumber, null, "_CI_frame");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.outputPeak, null, "_CI_outputPeak");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.frequencyIndex, null, "_CI_frequencyIndex");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.blocksizeLine, null, "_CI_blockSizeLines");
                // The stored line count may carry a fractional part, so everything from the last
                // dot onward is cut. For example "2048.0" becomes "2048".
                if (tmpSigProp.blocksizeLine.Contains("."))
                    tmpSigProp.blocksizeLine = tmpSigProp.blocksizeLine.Substring(0,
                        tmpSigProp.blocksizeLine.LastIndexOf("."));
                AssignParameterValue(nvhParamSet, ref tmpSigProp.windowTypeIndex, null, "_CI_windowTypeIndex");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.overlapRatioIndex, null, "_CI_overlapRatioIndex");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.averageMode, null, "_CI_averageMode");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.averageNumber, null, "_CI_averageNumber");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.rpmTacho1, null, "_CI_Tacho1RPM");
                AssignParameterValue(nvhParamSet, ref tmpSigProp.rpmTacho2, null, "_CI_Tacho2RPM");
            }

            // This is read after the VCS and DSA branches but before the check below, which needs
            // it.
            AssignParameterValue(nvhParamSet, ref sigProperties.isShakerShockTestSignal, null, "_CI_Shaker_Shock_Test");

            // Sine or shaker shock signals without any nvh_type are treated as sine/shock spectra.
            // The value read from "_CI_IsSineOrShockSpecturm" above is only ever raised here,
            // never cleared.
            if ((sigProperties.isVCSSineSignal || sigProperties.isShakerShockTestSignal) &&
                sigProperties.NvhType == _NVHType.NO_NVH_TYPE)
            {
                sigProperties.isSineOrShockSpecturm = true;
            }


            //添加的模态相关信息
            sigProperties.maResponseEntity = "NONE";
            // Modal fields are reset before reading, so any field whose parameter is missing ends
            // up as "NONE", 0 or NONE direction.
            sigProperties.maResponseID = 0;
            sigProperties.maResponseDirection = ResponseReferenceDirection.NONE;

            sigProperties.maReferenceEntity = "NONE";
            sigProperties.maReferenceID = 0;
            sigProperties.maReferenceDirection = ResponseReferenceDirection.NONE;

            // Each read reports whether its parameter exists.
            bool a00 = AssignParameterValue(nvhParamSet, ref sigProperties.maResponseEntity, null,
                "_CI_ModalAnalysis_ResponseEntity");
            bool a01 = AssignParameterValue(nvhParamSet, ref sigProperties.maResponseID, null,
                "_CI_ModalAnalysis_ResponseID");
            bool a02 =
                AssignParameterValue(nvhParamSet, ref sigProperties.maResponseDirection,
                    new ResponseReferenceDirectionList(), "_CI_ModalAnalysis_ResponseDirection");

            bool a10 = AssignParameterValue(nvhParamSet, ref sigProperties.maReferenceEntity,
                null, "_CI_ModalAnalysis_ReferenceEntity");
            bool a11 = AssignParameterValue(nvhParamSet, ref sigProperties.maReferenceID, null,
                "_CI_ModalAnalysis_ReferenceID");
            bool a12 = AssignParameterValue(nvhParamSet, ref sigProperties.maReferenceDirection,
                new ResponseReferenceDirectionList(), "_CI_ModalAnalysis_ReferenceDirection");

            // bContainsModalInfo is true when any one of the six parameters is present, even if
            // its text failed to convert.
            sigProperties.bContainsModalInfo = a00 || a01 || a02 || a10 || a11 || a12;

            // The weighting type is read for every signal type, before the frequency-only block.
            AssignParameterValue(nvhParamSet, ref sigProperties.weightingType, new AcousticWeightingList(),
                "acoustical weighting");
            // InternalGetSignalType creates sigProperties as FrequencyDomainSignalProperties when
            // it first classifies a signal as frequency. That is the subclass this block casts to.
            if (sigProperties.signalType == SignalType.Frequency)
            {
                sigProperties.blockSize = InternalGetFrameSize();

                // Spectrum scaling follows the recording documentation's measurement type: octave
                // configurations get 1/1 octave scaling and all others get linear scaling. The
                // direct cast needs the recording to be an ODSNVHATFXMLRecording.
                if (((ODSNVHATFXMLRecording)Recording).Documentation.MeasurementType ==
                    Common.Spider.MeasurementConfigType.Spider_Octave)
                    sigProperties.specType = _SpectrumScalingType.ONE_BY_ONE_OCTAVE;
                else
                    sigProperties.specType = _SpectrumScalingType.SPECTRUM_LIN;

                var curProperty = sigProperties as FrequencyDomainSignalProperties;
                AssignParameterValue(nvhParamSet, ref curProperty.amplitudeScaling,
                    new AmplitudeScalingList(), "amplitude scaling");
                AssignParameterValue(nvhParamSet, ref curProperty.averageMode,
                    new SpectrumAverageModeList(), "averaging mode");
                AssignParameterValue(nvhParamSet, ref curProperty.expConstant,
                    null, "lin/exp averaging time constant");
                AssignParameterValue(nvhParamSet, ref curProperty.filterType,
                    new NVHFilterTypeList(), "filter type");
                AssignParameterValue(nvhParamSet, ref curProperty.cutValue, null, "cut value");
                AssignParameterValue(nvhParamSet, ref curProperty.cutWidth, null, "cut width");
                AssignParameterValue(nvhParamSet, ref curProperty.octaveType, null, "octave type");
                // An octaveType of 0 marks a narrow-band spectrum, so window, averaging count and
                // correction factors are read. Otherwise the average mode is taken from
                // "_CI_averageMode", but only when octaveType is positive, or when it is negative
                // and the signal is an SLM signal.
                if (curProperty.octaveType == 0)
                {
                    AssignParameterValue(nvhParamSet, ref curProperty.windowType, new WindowsTypeList(),
                        "window type");
                    AssignParameterValue(nvhParamSet, ref curProperty.windowCorrectionMode,
                        new WindowCorrectionModeList(), "window correction mode");
                    AssignParameterValue(nvhParamSet, ref curProperty.numberOfAverages, null,
                        "number of averages");
                    AssignParameterValue(nvhParamSet, ref curProperty.energyFactor, null,
                        "energy correction factor");
                    AssignParameterValue(nvhParamSet, ref curProperty.amplitudeFactor, null,
                        "amplitude correction factor");
                }
                else if (curProperty.octaveType > 0 || curProperty.isSLMSignal)
                {
                    // tmpValue starts at 0, so a missing "_CI_averageMode" sets averageMode to
                    // (SpectrumAverageMode)0. That replaces the value read from "averaging mode"
                    // above. A stored 2 becomes the member whose value is 2.
                    int tmpValue = 0;
                    AssignParameterValue(nvhParamSet, ref tmpValue, null, "_CI_averageMode");
                    curProperty.averageMode = (SpectrumAverageMode)tmpValue;
                }
                // A damping factor exists only for Kaiser and Gaussian windows, and start time and
                // duration only for exponential and Gaussian windows. For octave spectra
                // windowType is not read by this method, so these checks see its earlier value.
                if (curProperty.windowType == _WindowType.KAISER || curProperty.windowType == _WindowType.GAUSSIAN)
                {
                    AssignParameterValue(nvhParamSet, ref curProperty.dampingFactor, null,
                        "damping factor");
                }

                if (curProperty.windowType == _WindowType.EXPONENTIAL ||
                    curProperty.windowType == _WindowType.GAUSSIAN)
                {
                    AssignParameterValue(nvhParamSet, ref curProperty.windowStartTime, null,
                        "window start time");
                    AssignParameterValue(nvhParamSet, ref curProperty.windowDurationTime, null,
                        "window duration time");
                }

                AssignParameterValue(nvhParamSet, ref curProperty.spectrumFormat, new ODSSpectrumFormatList(),
                    "spectrum format");
                AssignParameterValue(nvhParamSet, ref curProperty.isSweptSineAPS, null, "_CI_Swept Sine APS signal");
                AssignParameterValue(nvhParamSet, ref curProperty.isSweptSineCPS, null, "_CI_Swept Sine CPS signal");
                AssignParameterValue(nvhParamSet, ref curProperty.isSweptSineFRF, null, "_CI_Swept Sine FRF signal");
                AssignParameterValue(nvhParamSet, ref curProperty.isMultiResolutionSignal, null,
                    "_CI_Multi-Resolution Signal");
                // MIMO, limit, dual-phase and swept-THD values live on the base sigProperties but
                // are read only for frequency-domain signals.
                AssignParameterValue(nvhParamSet, ref sigProperties.isVCSSweptTHDSignal, null,
                    "_CI_VCS_SweptTHD");
                AssignParameterValue(nvhParamSet, ref sigProperties.isDualPhaseSignal, null,
                    "_CI_Dual Phase Signal");
                AssignParameterValue(nvhParamSet, ref curProperty.isMDA_FRS, null, "_CI_MDA_FRS");
                AssignParameterValue(nvhParamSet, ref sigProperties.isMIMOHMatrix, null, "_CI_isMIMOHMatrix");
                AssignParameterValue(nvhParamSet, ref sigProperties.mimoLowFreq, null, "_CI_mimoLowFreq");
                AssignParameterValue(nvhParamSet, ref sigProperties.mimoHighFreq, null, "_CI_mimoHighFreq");
                AssignParameterValue(nvhParamSet, ref sigProperties.mimoSampleRate, null, "_CI_mimoSampleRate");
                AssignParameterValue(nvhParamSet, ref sigProperties.mimoControlSignalNum, null, "_CI_mimoControlSignalNum");
                AssignParameterValue(nvhParamSet, ref sigProperties.isLimitSignal, null, "_CI_isLimitSignal");
                // Damping ratio and resonant frequency are read only when the MDA FRS flag is set.
                if (curProperty.isMDA_FRS)
                {
                    AssignParameterValue(nvhParamSet, ref curProperty.dampingRatio, null,
                        "_CI_MDA_FRS Damping Ratio");
                    AssignParameterValue(nvhParamSet, ref curProperty.resonantFrequency,
                        null, "_CI_Resonant Frequency");
                }

                // The magnitude/phase switch applies only to time-to-C-and-H results.
                // InternalIsComplexData looks for DT_COMPLEX or DT_DCOMPLEX on the dependent
                // quantity.
                if (sigProperties.NvhType == _NVHType.TIME_TO_C_AND_H)
                    if (!InternalIsComplexData())
                        //time file is not complex file need use mag_phase format
                        curProperty.nSignalType = (int)RecordingManager.SignalType.MagnitudePhase;

                AssignParameterValue(nvhParamSet, ref sigProperties.isVCSHSignal, null, "_CI_isVCSHSignal");
                AssignParameterValue(nvhParamSet, ref sigProperties.isInputHistogramSignal, null, "_CI_isInputHistogramSignal");
                // Dwelling frequencies are read only for EMA sine signals.
                if (sigProperties.isEMASine)
                {
                    AssignParameterValue(nvhParamSet, ref sigProperties.dwellingFreqsForEMASine, null, "_CI_dwellingFreqsForEMASine");
                }
            }
            else if ((sigProperties.signalType == SignalType.Time) && (sigProperties.nvhType == _NVHType.TIME)) //纯波形
            {
                // A pure time waveform's block is one frame. Every other non-frequency signal
                // takes frame size × frame count; for example, 1024 rows per frame × 8 frames
                // gives 8192.
                sigProperties.blockSize = InternalGetFrameSize();
            }
            else
            {
                sigProperties.blockSize = InternalGetFrameSize()*InternalGetFrameCount();
            }
            sigProperties.FrameCount = FrameCount;

            // GetUnit and GetQuantity resolve dimension 0 through the submatrix's independent
            // column and dimension 1 through the dependent column.
            sigProperties.xUnit = TrimUnitString(GetUnit(0));
            sigProperties.yUnit = TrimUnitString(GetUnit(1));
            sigProperties.xQuantity = GetQuantity(0);
            sigProperties.yQuantity = GetQuantity(1);
            SensitivityController.SetSelectedEU(sigProperties.yQuantity, sigProperties.yUnit);

            if (curType == SignalType.Time)
            {
                // A time signal whose y quantity name contains the well-known rotation speed text
                // is flagged as a tacho RPM stream.
                if (sigProperties.yQuantity.Contains(CommonConstant.WellKnownRotationSpeed))
                {
                    sigProperties.isTachoRPMStream = true;
                }

                // For VCS shock time waveforms, the dependent column's second generation
                // parameter, truncated to int, is tested as a shock block size. When ShockConstant
                // accepts it, that value becomes blockSize, and later it scales the derived sample
                // rate up and xStep down.
                if (sigProperties.isVCSShockSignal && sigProperties.nvhType == _NVHType.TIME && relatedColumn != null)
                {
                    sigProperties.isVCSTTHOptimizedAbort =
                        ShockConstant.IsShockBlockSizeParam((int)relatedColumn.GenerationParameters[1]);
                    if (sigProperties.isVCSTTHOptimizedAbort)
                    {
                        sigProperties.blockSize = (ulong)(int)relatedColumn.GenerationParameters[1];
                    }
                }
            }

            // The plain name wins when both exist. If neither is present, samplingRate keeps its
            // current value, and the defaults below apply only when that value is not positive.
            AssignParameterValue(nvhParamSet, ref sigProperties.samplingRate, null, "_CI_sample rate");
            AssignParameterValue(nvhParamSet, ref sigProperties.samplingRate, null, "sample rate");

            {
                // GetSpecialLocalColumn(0) is the x column. Its GenerationParameters carry the x
                // start at [0] and the x step at [1], as used below.
                var curLocalColumn =
                    GetSpecialLocalColumn(0) as NVHLocalColumn;
                Debug.Assert(curLocalColumn != null);
                var freqSignalProperty = sigProperties as FrequencyDomainSignalProperties;
                // Octave spectra and SLM signals without a positive stored rate fall back to a
                // fixed 51200.
                if (((freqSignalProperty != null && freqSignalProperty.octaveType>0)
                    ||(sigProperties.isSLMHistogram || sigProperties.isSLMHistogram || sigProperties.isSLMSignal)) && 
                    !(sigProperties.samplingRate > 0))
                {
                    sigProperties.samplingRate = 51200;
                }
                else
                {
                    // Otherwise a rate is derived, and it is kept only if it is finite and no
                    // positive rate was read. It stays NaN, so nothing is assigned, for octave
                    // spectra, shock response spectra, swept-sine, SLM, histogram and
                    // tacho-analysis frequency signals.
                    var tmpSampleRate = Single.NaN;
                    if (curType == SignalType.Frequency)
                    {
                        if ((freqSignalProperty == null || freqSignalProperty.octaveType <= 0)
                            && !(
                            sigProperties.nvhType == _NVHType.ShockResponseSpectrum
                            || sigProperties.isSweptSineAPS || sigProperties.isSweptSineCPS || sigProperties.isSweptSineFRF
                            || sigProperties.isSLMSignal || sigProperties.isSLMHistogram
                            || sigProperties.isHistogram 
                            ) && sigProperties.nvhType != _NVHType.TACHO_ANALYSIS
                            )
                        {
                            // For a narrow-band spectrum, rate = x step × FrameSize × 2. For
                            // example, 1.5625 Hz × 16384 × 2 = 51200.
                            tmpSampleRate = (float)(curLocalColumn.GenerationParameters[1] * FrameSize * 2);
                        }
                    }
                    else
                    {
                        // For a time signal, rate = 1 / x step; a step of 0.0001 s gives 10000. A
                        // zero step gives infinity, which the check below rejects.
                        tmpSampleRate = (float)(1 / curLocalColumn.GenerationParameters[1]);
                        if (sigProperties.isVCSTTHOptimizedAbort)
                        {
                            // For optimized-abort shock traces the rate is multiplied by
                            // blockSize. For example, a step of 0.5 with blockSize 1000 gives 2 ×
                            // 1000 = 2000.
                            tmpSampleRate *= sigProperties.blockSize;
                        }
                    }
                    if (!Single.IsInfinity(tmpSampleRate) && !Single.IsNaN(tmpSampleRate) && !(sigProperties.samplingRate > 0))
                    {
                        sigProperties.samplingRate = tmpSampleRate;
                    }
                }
            }
            {
                // Portion exports keep their stored x start, like frequency signals do.
                bool isPortionSignal = false;
                AssignParameterValue(nvhParamSet, ref isPortionSignal, null, "_CI_isPortionSignal");

                // Frequency signals, signals with explicit x data and portion exports start x at
                // the x column's generation parameter [0]. IsPortionExport is assigned only on
                // this path.
                if (sigProperties.signalType == SignalType.Frequency || sigProperties.isXDataExplicit || isPortionSignal)
                {
                    sigProperties.xStart =
                        ((NVHLocalColumn) GetSpecialLocalColumn(0)).GenerationParameters[0];
                    IsPortionExport = isPortionSignal;
                }
                else
                {
                    // Octave or SLM time traces also take the stored start when the recording is
                    // not an ODSNVHATFXMLRecording, or its documentation major version is below 2.
                    // Every other time signal starts at 0.
                    if (sigProperties.signalType == SignalType.Time && 
                        ((sigProperties.isOctaveTrace || sigProperties.isSLMTimeTrace) && (!(Recording is ODSNVHATFXMLRecording) || (Recording as ODSNVHATFXMLRecording).Documentation.DocVersion.Major < 2)))
                    {
                        sigProperties.xStart =
                            ((NVHLocalColumn) GetSpecialLocalColumn(0)).GenerationParameters[0];
                    }
                    else
                    {
                        sigProperties.xStart = 0;
                    }

                }

                sigProperties.xStep = ((NVHLocalColumn) GetSpecialLocalColumn(0)).GenerationParameters[1];

                // For multi-resolution signals, the low step = high step / GP[4] and the stop
                // frequency = GP[6]. For example, a 1 Hz step with GP[4] = 8 gives 0.125 Hz.
                // GetMRAttribute reads the same layout.
                if (sigProperties.isMultiResolutionSignal)
                {
                    sigProperties.xStepLow = ((NVHLocalColumn)GetSpecialLocalColumn(0)).GenerationParameters[1] / ((NVHLocalColumn)GetSpecialLocalColumn(0)).GenerationParameters[4];
                    sigProperties.multiResStopFreq = ((NVHLocalColumn)GetSpecialLocalColumn(0)).GenerationParameters[6];
                }

                // A step with magnitude up to 1e-6, including 0, is treated as missing and derived
                // from samplingRate. A narrow-band spectrum uses samplingRate / frameSize (51200 /
                // 4096 = 12.5), and a time signal uses 1 / samplingRate. Octave spectra keep the
                // tiny step.
                if (!(Math.Abs(sigProperties.xStep) > 1e-06))
                {
                    if (sigProperties.signalType == SignalType.Frequency)
                    {
                        if ((sigProperties as FrequencyDomainSignalProperties).octaveType > 0)
                        {
                            //1/1 or 1/3 Octave with unknown xstep
                        }
                        else
                        {
                            sigProperties.xStep = sigProperties.samplingRate / frameSize;
                        }
                    }
                    else if (sigProperties.signalType == SignalType.Time)
                    {
                        sigProperties.xStep = 1 / sigProperties.samplingRate;
                    }
                }

                // For optimized-abort shock traces the step is divided by blockSize. For example,
                // 0.5 with blockSize 1000 becomes 0.0005.
                if (sigProperties.isVCSTTHOptimizedAbort)
                {
                    sigProperties.xStep /= sigProperties.blockSize;
                }

                // Duration = blockSize × xStep. For example, 8192 points at 0.0001 s gives 0.8192
                // s. A zero step makes 1/xStep infinite and the duration 0.
                sigProperties.duration = sigProperties.blockSize/(1/sigProperties.xStep);

                sigProperties.xData = null;

                sigProperties.zStart = 0;
                sigProperties.zStep = 0;
                sigProperties.isZDataExplicit = true;
                sigProperties.zData = null;
            }
            // The name comes through GetQuantity, so under the CoCoDSA software mode a "Weighted
            // Acc" name has already been reported as "Acceleration" here.
            sigProperties.isSoundPressure = GetQuantity(1).Contains(CommonConstant.WellKnownSoundPressure);


            //获得STOREunit,MEUnit,SCALEFACTOR
            AssignEUFactor(ref sigProperties.defaultUnitX, ref sigProperties.defaultFactorX,
                ref sigProperties.defaultOffsetX, 0);
            // Default unit, factor and offset come from AssignEUFactor: x from dimension 0, y from
            // 1, and z from 2 only for three-dimensional signals.
            AssignEUFactor(ref sigProperties.defaultUnitY, ref sigProperties.defaultFactorY,
                ref sigProperties.defaultOffsetY, 1);

            if (Dimension == 3)
            {
                AssignEUFactor(ref sigProperties.defaultUnitZ, ref sigProperties.defaultFactorZ,
                    ref sigProperties.defaultOffsetZ, 2);
            }

            //相关信号类型（Random、Shock、Sine、Swept等信号类型）
            if (sigProperties.isVCSRandomSignal || sigProperties.isVCSSineSignal)
            {
                // Both branches map the signal name to a VCS signal type in the same way. Every
                // other signal leaves vcsSignalType unchanged.
                VCSSignalType tempType = VCSSignalNameMap.GetVCSSignalType(sigProperties.signalName);
                sigProperties.vcsSignalType = tempType;
            }
            else if (sigProperties.isVCSShockSignal || sigProperties.isVCSTWRSignal)
            {
                VCSSignalType tempType = VCSSignalNameMap.GetVCSSignalType(sigProperties.signalName);
                sigProperties.vcsSignalType = tempType;
            }
        }

        #endregion

        #region SignalProperties

        public virtual void GetMRAttribute(ref MRAttribute attr, AoLocalColumn col=null)
        {
            // Uses the signal's own x column and falls back to col only when that is null. Both
            // sample rates start at samplingRate. A GP[4] of about zero marks a signal that is not
            // multi-resolution, so start, steps and stop frequency are zeroed. Otherwise the low
            // step and low rate are the high ones divided by GP[4] (51200 / 8 = 6400), and GP[6]
            // is the stop frequency.
            var local = GetSpecialLocalColumn(0) ?? col;
            attr.sampleRateHigh = Properties.samplingRate;
            attr.sampleRateLow = attr.sampleRateHigh;
            if (local != null)
            {
                if (Math.Abs(local.GenerationParameters[4]) < 1e-06)
                {
                    attr.stopFreq = attr.xdTF_High = attr.xdTF_Low = attr.xstart = 0;
                }
                else
                {
                    attr.xstart = local.GenerationParameters[0];
                    attr.xdTF_High = local.GenerationParameters[1];
                    attr.xdTF_Low = attr.xdTF_High / local.GenerationParameters[4];
                    attr.stopFreq = local.GenerationParameters[6];
                    attr.sampleRateLow = attr.sampleRateHigh / local.GenerationParameters[4];
                }
            }
        }

        protected double[][] GetMRData(double[][] values,SignalDataSetting signalDataSetting, bool isRMSCalculating)
        {
            // values[0] holds x and values[1] holds y, and each is split in half: the first half
            // is dataHigh and the second half is dataLow. The input is returned unchanged when it
            // is null, has fewer than two arrays, has an x or y array of two points or fewer, or
            // when the setting asks to skip.
            if (values == null || values.Length < 2 || (values[0]?.Length <= 2) || (values[1]?.Length <= 2) || signalDataSetting.IsSkipMRDataChanges)
            {
                return values;
            }
            var retVal = new double[2][];
            var highLen     = values[0].Length/2;
            var highYLen    = values[1].Length/2;
            // Integer division gives the number of y values per x point. For example, x 2000 and y
            // 4000 give halves of 1000 and 2000, so zoomFactor is 2.
            var zoomFactor  = highYLen/highLen;

            var dataHigh = new[] { new double[highLen], new double[highYLen] }; 
            Array.Copy(values[0], 0, dataHigh[0], 0, highLen);
            Array.Copy(values[1], 0, dataHigh[1], 0, highYLen);

            // The low part is the second half of each array. With an odd length the last element
            // drops out of both halves; for example, length 7 gives elements 0..2 and 3..5.
            var lowLen  = values[0].Length/2;
            var lowYLen = values[1].Length/2;
            var dataLow = new[] { new double[lowLen], new double[lowYLen] };
            Array.Copy(values[0], lowLen, dataLow[0], 0, lowLen);
            Array.Copy(values[1], lowYLen, dataLow[1], 0, lowYLen);
            // For CSV export the split follows the x values instead. The first index whose x
            // reaches multiResStopFreq divides the data: points before it become dataLow and the
            // rest become dataHigh, with both y arrays using the x lengths. If no x reaches the
            // stop frequency, stopIndex stays 0, dataLow is empty and dataHigh is the whole array.
            if (IsMRSignalExportToCSV)
            {
                int stopIndex = 0;
                for (int i = 0; i < values[0].Length; i++)
                {
                    if (values[0][i] >= Properties.multiResStopFreq)
                    {
                        stopIndex = i;
                        break;
                    }
                }               
                dataLow = new[] { new double[stopIndex], new double[stopIndex] };
                Array.Copy(values[0], 0, dataLow[0], 0, stopIndex);
                Array.Copy(values[1], 0, dataLow[1], 0, stopIndex);
                dataHigh = new[] { new double[values[0].Length-stopIndex], new double[values[0].Length - stopIndex] };
                Array.Copy(values[0], stopIndex, dataHigh[0], 0, dataHigh[0].Length);
                Array.Copy(values[1], stopIndex, dataHigh[1], 0, dataHigh[0].Length);
            }
            // The spacing is measured from the first two points of each part; a CSV export low
            // part with fewer than two points has no spacing.
            var xRatioHigh = dataHigh[0][1] - dataHigh[0][0];
            var xRatioLow = dataLow[0].Length > 1 ? dataLow[0][1] - dataLow[0][0] : double.NaN;
            // Equal spacings (within 1e-6) mean both parts have the same resolution, so the mode
            // is forced to High. A NaN low spacing compares false and leaves the mode as it was.
            if(Math.Abs(xRatioHigh-xRatioLow) < 1e-06)
            {
                signalDataSetting.MultiResolutionSpectrumDisplayMode = MultiResolutionSpectrumDisplayMode.High;
            }
            // Conversion applies only when the setting names a specific, non-original format and
            // this is not an RMS pass. The RMS caller passes true, so its data is never converted
            // here.
            var changeDispFormat = !(signalDataSetting.IsOrigion 
                || signalDataSetting.DisplayFormat == DisplayFormat.Auto 
                || signalDataSetting.DisplayFormat == DisplayFormat.Orignal 
                || isRMSCalculating);

            #region Display format

            if (changeDispFormat)
            {
                // The multi-resolution format comes from DisplayFormatController. The signal's own
                // DisplayFormat is changed too when it differs, so fetching data can update the
                // signal.
                var controller = new DisplayFormatController(signalDataSetting.DisplayFormat);
                signalDataSetting.DisplayFormat = controller.AdjustMRDisplayFormat();
                if (DisplayFormat != signalDataSetting.DisplayFormat)
                {
                    DisplayFormat = signalDataSetting.DisplayFormat;
                }
            }

            #endregion

            var curAttr = new MRAttribute();
            GetMRAttribute(ref curAttr);
            // A zero stop frequency, as GetMRAttribute returns for signals that are not
            // multi-resolution, forces High mode.
            if (Math.Abs(curAttr.stopFreq) < 1e-06)
            {
                signalDataSetting.MultiResolutionSpectrumDisplayMode = MultiResolutionSpectrumDisplayMode.High;
            }

            if (changeDispFormat)
            {
                // Each half is converted separately. The low sample rate is stored on the setting
                // before the low half is converted and stays there afterwards.
                ApplyDisplayformatSetting(dataHigh, signalDataSetting);
                signalDataSetting.MutiResolutionLowFreqSampleRate = curAttr.sampleRateLow;
                ApplyDisplayformatSetting(dataLow, signalDataSetting);
            }

            // exportFlag controls the final cutoff. CSV export clears it, and so does a mixed
            // merge with a usable stop frequency, whether or not the merge succeeds.
            var exportFlag = true;
            if (IsMRSignalExportToCSV)
                exportFlag = false;

            // When no format conversion happened and y holds zoomFactor values per x point, y
            // positions are the x positions × zoomFactor.
            var resampleFlag = !changeDispFormat && zoomFactor > 1;
            switch (signalDataSetting.MultiResolutionSpectrumDisplayMode)
            {
                case MultiResolutionSpectrumDisplayMode.High:
                    retVal[0] = dataHigh[0];
                    retVal[1] = dataHigh[1];
                    break;
                case MultiResolutionSpectrumDisplayMode.Low:
                    retVal[0] = dataLow[0];
                    retVal[1] = dataLow[1];
                    break;
                case MultiResolutionSpectrumDisplayMode.Mixed:
#region Export
                    // Low points come first, then high points. For a split made at the stop
                    // frequency, this rebuilds the x array and rebuilds y up to the x length.
                    if (IsMRSignalExportToCSV)
                    {
                        retVal[0] = new double[dataHigh[0].Length + dataLow[0].Length];
                        retVal[1] = new double[dataHigh[0].Length + dataLow[0].Length];
                        Array.Copy(dataLow[0], 0, retVal[0], 0, dataLow[0].Length);
                        Array.Copy(dataHigh[0], 0, retVal[0], dataLow[0].Length, dataHigh[0].Length);
                        Array.Copy(dataLow[1], 0, retVal[1], 0, dataLow[0].Length);
                        Array.Copy(dataHigh[1], 0, retVal[1], dataLow[0].Length, dataHigh[0].Length);
                        break;
                    }
#endregion
                    // Mixed mode takes low-resolution points below stopFreq, then high-resolution
                    // points from stopFreq up to the cutoff. lowIndex = stopFreq / low spacing and
                    // highIndex = stopFreq / high spacing; for example, stop 1000 Hz with a 0.5 Hz
                    // low step gives 2000, and with a 4 Hz high step gives 250.
                    if (!double.IsNaN(curAttr.stopFreq) && !double.IsInfinity(curAttr.stopFreq) && Math.Abs(curAttr.stopFreq) > 1e-10)
                    {
                        exportFlag = false;
                        var mergedData = new double[2][];
                        var lowIndex = (int)(curAttr.stopFreq / xRatioLow);
                        var lowYIndex = changeDispFormat ? lowIndex : lowIndex * zoomFactor;

                        var highIndex = (int)(curAttr.stopFreq / xRatioHigh);
                        var spiderHSignal = this as ISpiderLiveSignal;
                        // For acoustic-control signals tied to a VCS profile, the high index uses
                        // the stored high step (xdTF_High) instead of the spacing measured from
                        // the data.
                        if (spiderHSignal != null && spiderHSignal.MeasureType.IsAcousticControl() && spiderHSignal.IsVCSProfileRelatedSignal)
                            highIndex = (int)(curAttr.stopFreq / curAttr.xdTF_High);
                        //Cutoff High Res signal
                        var highLength = (int)(highLen * CommonConstant.CutOffFactor + 1) - highIndex;
                        // The high part runs from highIndex to the truncated value of highLen ×
                        // CutOffFactor + 1.
                        var highYLength = changeDispFormat ? highLength : highLength * zoomFactor;

                        // If any length is not positive, for example when the stop frequency lies
                        // beyond the cutoff, no merge happens and retVal stays null. The callers
                        // below then keep or use the original values.
                        if (lowIndex > 0 && lowYIndex > 0 && highLength > 0 &&  highYLength > 0)
                        {
                            mergedData[0] = new double[lowIndex + highLength];
                            mergedData[1] = new double[lowYIndex + highYLength];

                            // Each copy is guarded by length, so a low index past the low data
                            // leaves that slot of the merged array as zeros.
                            if (lowIndex <= dataLow[0].Length)
                            {
                                Array.Copy(dataLow[0], 0, mergedData[0], 0, lowIndex);
                            }
                            if (lowYIndex <= dataLow[1].Length)
                            {
                                Array.Copy(dataLow[1], 0, mergedData[1], 0, lowYIndex);
                            }

                            // When the first kept high x lies below the low boundary x, that high
                            // point takes the low point's x and y, so x never steps backwards at
                            // the seam. In resample mode both y values of the pair are copied.
                            if (lowIndex > 0 
                                && lowIndex < dataLow[0].Length 
                                && highIndex < dataHigh[0].Length 
                                && ((dataHigh[0][highIndex] - dataLow[0][lowIndex]) < 0))
                            {
                                dataHigh[0][highIndex] = dataLow[0][lowIndex];
                                if (resampleFlag)
                                {
                                    dataHigh[1][highIndex * zoomFactor] = dataLow[1][lowIndex * zoomFactor];
                                    dataHigh[1][highIndex * zoomFactor + 1] = dataLow[1][lowIndex * zoomFactor + 1];
                                }
                                else
                                {
                                    dataHigh[1][highIndex] = dataLow[1][lowIndex];
                                }
                            }

                            Array.Copy(dataHigh[0], highIndex, mergedData[0], lowIndex, highLength);
                            if (resampleFlag)
                            {
                                Array.Copy(dataHigh[1], highIndex * zoomFactor, mergedData[1], lowYIndex, highYLength);
                            }
                            else
                            {
                                Array.Copy(dataHigh[1], highIndex, mergedData[1], lowYIndex, highYLength);
                            }
                            retVal[0] = mergedData[0];
                            retVal[1] = mergedData[1];
                        }
                    }
                    break;
            }
            // High and Low results, and a mixed result without a usable stop frequency, are
            // truncated to (int)(x length × CutOffFactor + 1) points. Both arrays use that same
            // length.
            if (exportFlag && retVal[0] != null && retVal[1] != null)
            {
                //Cutoff the result
                var length = (int) (retVal[0].Length*CommonConstant.CutOffFactor + 1);
                Array.Resize(ref retVal[0], length);
                Array.Resize(ref retVal[1], length);
            }

            return retVal;
        }

        protected override void CalculateMultiResolutionCurveRMS(double[][] values, SignalDataSetting signalDataSetting)
        {
            // Forces High mode for this call and restores the caller's mode afterwards, which also
            // overwrites any mode GetMRData set in between. Outside CSV export the RMS uses the
            // processed data when GetMRData returns both arrays; otherwise it uses the raw values.
            var mode = signalDataSetting.MultiResolutionSpectrumDisplayMode;
            signalDataSetting.MultiResolutionSpectrumDisplayMode = MultiResolutionSpectrumDisplayMode.High;

            var mrData = GetMRData(values, signalDataSetting, true);
            if (mrData != null && mrData.Length >= 2 && mrData[0] != null && mrData[1] != null && !IsMRSignalExportToCSV)
            {
                CalculateCurveRMS(mrData, signalDataSetting);
            }
            else
            {
                CalculateCurveRMS(values, signalDataSetting);
            }
            signalDataSetting.MultiResolutionSpectrumDisplayMode = mode;
        }

        protected override void ApplyMultiResolutionSignalDisplayFormatSettings(double[][] values, SignalDataSetting signalDataSetting)
        {
            // values keeps its original arrays when GetMRData returns null parts, for example
            // after a merge that could not be built.
            double[][] retVal = GetMRData(values, signalDataSetting, false);            
            if (retVal != null && retVal.Length >= 2 && retVal[0] != null && retVal[1] != null)
            {
                values[0] = retVal[0];
                values[1] = retVal[1];
            }
        }


        protected virtual void AssignEUFactor(ref string name, ref double factor, ref double offset, int dimension)
        {
            // Name and offset come from the ODS unit, and a non-zero factor is used as is.
            var phyUnit = GetODSUnit(dimension);
            name = TrimUnitString(phyUnit.Name);
            offset = phyUnit.Offset;
            if (Math.Abs(phyUnit.Factor) > 1e-12)
            {
                factor = phyUnit.Factor;
            }
            else
            {
                // A zero factor is looked up in SensitivityController by quantity and by the text
                // between the first '(' and the last ')'; for example "xyz (m/s^2)" gives "m/s^2".
                // Without parentheses the whole name is used. With no match, or a zero factor on
                // the match, the factor is 1.
                var startIndex = phyUnit.Name.IndexOf('(');
                var endIndex = phyUnit.Name.LastIndexOf(')');
                var formula = phyUnit.Name;
                if (endIndex > startIndex && startIndex > -1)
                {
                    formula = formula.Substring(startIndex + 1, endIndex - startIndex - 1);
                }
                var unit = SensitivityController.GetUnit(GetQuantity(dimension), formula);
                if (unit != null && Math.Abs(unit.Factor) > 1e-12)
                {
                    factor = unit.Factor;
                }
                else
                {
                    factor = 1;
                }
            }
        }

        /// <summary>
        /// 获取公共Localcolumn和Submatrix
        /// </summary>
        protected virtual void GetRelatedSubmatrixAndLocalColumn(out AoLocalColumn retcol, out AoSubmatrix retsub)
        {
            // Both outputs start null and stay null when the recording has no quantity list or
            // signalIndex is past its end. Otherwise every submatrix is scanned for the first
            // non-independent local column whose MeasQuantityId equals the id of the quantity at
            // signalIndex, and the first match ends both loops.
            var recording = Recording as ODSRecording;
            Debug.Assert(recording != null);
            retcol = null;
            retsub = null;

            if (recording.odsInstance.MeasQuantities == null ||
                (int) signalIndex > recording.odsInstance.MeasQuantities.Count - 1)
            {
                return;
            }
            var curMeasQuantity = recording.odsInstance.MeasQuantities[(int) signalIndex];

            foreach (AoSubmatrix submatrix in recording.Submatrices)
            {
                var found = false;
                foreach (AoLocalColumn col in submatrix.LocalColumns)
                {
                    // Independent columns are skipped, so a submatrix's x column is never taken as
                    // the signal's column.
                    if (col.Independent == 1)
                    {
                        continue;
                    }

                    if (col.MeasQuantityId == curMeasQuantity.Id)
                    {
                        retsub = submatrix;
                        retcol = col;
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
        }

        protected override AoLocalColumn GetDependentLocalColumn()
        {
            return relatedColumn;
        }

        /// <summary>
        /// Dimension 0 maps to the submatrix's independent column and 1 to the dependent column;
        /// any other dimension gives null. Unit, quantity and label lookups all go through this
        /// mapping.
        /// </summary>
        protected override AoLocalColumn GetSpecialLocalColumn(int dimension)
        {
            if (dimension == 0)
            {
                return relatedSubmatrix.GetIndependentColumn();
            }
            if (dimension == 1)
            {
                return relatedColumn;
            }
            return null;
        }

        public virtual AoUnit GetODSUnit(int dimension)
        {
            // The unit name is trimmed before returning. GetUnit, AssignEUFactor, SetUnit and the
            // unit factor and offset getters all read units through this method.
            var col = GetSpecialLocalColumn(dimension);
            Debug.Assert(col != null);
            var meaQuan = col.MeasurementQuantity;
            Debug.Assert(meaQuan != null);
            var phyunit = meaQuan.Unit;
            phyunit.Name = TrimUnitString(phyunit.Name);
            return phyunit;
        }

        public virtual AoQuantity GetODSQuantity(int dimension)
        {
            var col = GetSpecialLocalColumn(dimension);
            Debug.Assert(col != null);
            // The quantity is read from the measurement quantity of the column that
            // GetSpecialLocalColumn maps to the dimension.
            return col.MeasurementQuantity.Quantity;
        }

        public virtual AoExternalComponent GetExternalComponent()
        {
            // Returns the dependent column's external component, or null while the column is
            // unresolved.
            return relatedColumn != null ? relatedColumn.ExternalComponent : null;
        }

        /// <summary>
        /// 获得信号的坐标抽在Unit,返回值带方括号
        /// </summary>
        /// <param name="dimension">x为0，y为1，z为2</param>
        /// <returns></returns>
        public override string GetUnit(int dimension)
        {
            var unit = GetODSUnit(dimension);
            // The trimmed ODS unit name is passed to GetDisplayUnit together with the dimension.
            return GetDisplayUnit(unit.Name, dimension);
        }


        /// <summary>
        /// 根据信号的维度返回当前信号的物理量纲。
        /// </summary>
        /// <param name="dimension">0,1,2表示的信号的维度</param>
        /// <returns>信号的物理量纲</returns>
        public override AoPhysicalDimension GetPhysicDimension(int dimension)
        {
            var unit = GetODSUnit(dimension);
            // The physical dimension is taken from the same unit GetODSUnit returns for that axis.
            return unit.PhysDimention;
        }

        /// <summary>
        /// 设定信号的单位。
        /// </summary>
        /// <param name="dimension">信号的维度</param>
        /// <param name="unitName">信号单位的名称，opr:1. ManualCalibration的输入单位，2. WAV信号的输出电压值单位</param>
        /// <param name="factor">比例因子</param>
        /// <param name="offset">偏移值</param>
        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
            // Unit changes are ignored for SLM sine, random, swept-sine and shock types, SLM
            // histogram or SLM signals, and OT statistic phase signals.
            if (Properties.nvhType == _NVHType.SLM_SINE || Properties.nvhType == _NVHType.SLM_RANDOM || Properties.nvhType == _NVHType.SLM_SWEPT_SINE || Properties.nvhType == _NVHType.SLM_SHOCK || Properties.isSLMHistogram || Properties.isSLMSignal)
            { return; }
            if (Properties.isOTStatisticPhase) return;
            // Name, factor and offset are written onto the unit that GetODSUnit returns, and then
            // that axis's label is refreshed.
            var unit = GetODSUnit(dimension);
            unit.Name = unitName;
            unit.Factor = factor;
            unit.Offset = offset;

            if (dimension == 0)
            {
                sigProperties.xUnit = GetLabel(0);

                // The previous default x unit is kept so that SetStartX can rescale xStart from
                // it.
                var old = sigProperties.defaultUnitX;
                sigProperties.defaultUnitX = unitName;
                SetStartX(old, unitName);
            }
            else if (dimension == 1)
            {
                sigProperties.yUnit = GetLabel(1);
            }
            else if (dimension == 2)
            {
                sigProperties.zUnit = GetLabel(2);
            }
        }

        private void SetStartX(string oldName, string newName)
        {
            // Rescales xStart between millisecond, second, minute and hour units so the axis still
            // starts at the same moment. For example, 2.5 s to ms gives 2500, and 90 s to minutes
            // gives 1.5. Pairs not covered, such as the same unit twice or a non-time unit, leave
            // xStart unchanged.
            if (CommonSignal.IsMilliSecondUnit(newName))
            {
                if (Utils.Utility.IsSecondUnit(oldName)) sigProperties.xStart = sigProperties.xStart * 1000;
                else if (CommonSignal.IsMinuteUnit(oldName)) sigProperties.xStart = sigProperties.xStart * 60 * 1000;
                else if (CommonSignal.IsHourUnit(oldName)) sigProperties.xStart = sigProperties.xStart * 60 * 60 * 1000;
            }
            else if (Utils.Utility.IsSecondUnit(newName))
            {
                if (CommonSignal.IsMilliSecondUnit(oldName)) sigProperties.xStart = sigProperties.xStart / 1000;
                else if (CommonSignal.IsMinuteUnit(oldName)) sigProperties.xStart = sigProperties.xStart * 60;
                else if (CommonSignal.IsHourUnit(oldName)) sigProperties.xStart = sigProperties.xStart * 60 * 60;
            }
            else if (CommonSignal.IsMinuteUnit(newName))
            {
                if (CommonSignal.IsMilliSecondUnit(oldName)) sigProperties.xStart = sigProperties.xStart / (60 * 1000);
                else if(Utils.Utility.IsSecondUnit(oldName))  sigProperties.xStart = sigProperties.xStart / (60);
                else if (CommonSignal.IsHourUnit(oldName)) sigProperties.xStart = sigProperties.xStart * 60;
            }
            else if (CommonSignal.IsHourUnit(newName))
            {
                if (CommonSignal.IsMilliSecondUnit(oldName)) sigProperties.xStart = sigProperties.xStart / (60 * 60 *1000);
                else if (Utils.Utility.IsSecondUnit(oldName)) sigProperties.xStart = sigProperties.xStart / (60 * 60);
                else if (CommonSignal.IsMinuteUnit(oldName)) sigProperties.xStart = sigProperties.xStart / (60);
            }
        }

        /// <summary>
        /// Returns the label according to the dimension of the signal.
        /// </summary>
        /// <param name="dimension">dimension of the coordinate</param>
        /// <returns>the label of the coordinate</returns>
        public override String GetLabel(int dimension)
        {
            return GetExportLabel(dimension);
        }

        public override List<string> GetYLabel()
        {
            // Normally there is one y label. Frequency signals of time-to-C-and-H, frequency
            // response or complex type get a second identical label, and the signal's
            // DisplayFormat is switched to Complex along the way.
            var labels = new List<string>();
            labels.Add(GetExportLabel(1));
            if (Type == SignalType.Frequency && (Properties.NvhType == _NVHType.TIME_TO_C_AND_H || Properties.NvhType == _NVHType.FREQUENCY_RESPONSE || (Properties.NvhType == _NVHType.COMPLEX)))
            {
                DisplayFormat = DisplayFormat.Complex;
                labels.Add(GetExportLabel(1));
            }
            return labels;
        }
        public override String GetQuantity(int dimension)
        {
            // Under the CoCoDSA software mode, a quantity named exactly "Weighted Acc" is reported
            // as "Acceleration" and marks the signal as an octave weighted trace.
            var name = GetQuantityName(dimension);
            if (SoftwareModeExtension.IsCoCoDSA(RecordingManager.Manager.SoftwareMode)) {
                if (name == "Weighted Acc") {
                    Properties.isOctWeightedTraceSignal = true;
                    name = "Acceleration";
                }
            }
            // The returned name is trimmed; GetQuantityName returns it untrimmed.
            return TrimQuantityString(name);
        }

        /// <summary>
        /// 获得信号的坐标轴名，X应该是第0维，Y轴是第1维
        /// </summary>
        /// <param name="dimension">x为0，y为1，z为2</param>
        /// <returns></returns>
        public override string GetQuantityName(int dimension)
        {
            // With DEBUG defined at the top of the file, these asserts fire on a missing column,
            // quantity or measurement quantity.
            var col = GetSpecialLocalColumn(dimension);
            Debug.Assert(col != null);
            var meaQuan = col.MeasurementQuantity;
            Debug.Assert(meaQuan != null);
            var qua = meaQuan.Quantity;
            Debug.Assert(qua != null);
            return qua.Name;
        }

        protected override bool InternalIsComplexData()
        {
            // Only frequency signals count as complex; a time signal reports false whatever its
            // stored data type.
            bool isComplex = false;
            if (Type == SignalType.Frequency)
            {
                isComplex = relatedColumn.MeasurementQuantity.DataType == _DataType.DT_COMPLEX ||
                            relatedColumn.MeasurementQuantity.DataType == _DataType.DT_DCOMPLEX;
            }

            return isComplex;
        }

        #endregion

        #region Internal methods
        protected override SignalType InternalGetSignalType()
        {
            // The signal is classified by the physical dimension of the x column's unit. Time
            // exponent 1, with the angle, current, length, luminous intensity, mass and molar
            // amount exponents all 0 (as for seconds), means Time; anything else, such as Hz with
            // exponent −1, means Frequency. Without a submatrix the type is Unknown.
            if (relatedSubmatrix != null)
            {
                var xcl = relatedSubmatrix.GetIndependentColumn();
                Debug.Assert(xcl != null);
                var meaQuan = xcl.MeasurementQuantity;
                Debug.Assert(meaQuan != null);

                var unit = meaQuan.Unit;
                var phyDim = unit.PhysDimention;
                if (phyDim.TimeExp == 1 && phyDim.AngleExp == 0 &&
                    phyDim.CurrentExp == 0 && phyDim.LengthExp == 0 &&
                    phyDim.LuminousIntensityExp == 0 && phyDim.MassExp == 0 &&
                    phyDim.MolarAmountExp == 0 && phyDim.AngleExp == 0)
                {
                    // sigProperties is created on first use with the class that matches the type,
                    // and an existing object is kept. This is where frequency signals get
                    // FrequencyDomainSignalProperties.
                    if (sigProperties == null)
                    {
                        sigProperties = new SignalProperties();
                    }
                    return SignalType.Time;
                }
                if (sigProperties == null)
                {
                    sigProperties = new FrequencyDomainSignalProperties();
                }
                return SignalType.Frequency;
            }
            return SignalType.Unknown;
        }

        protected override ulong InternalGetFrameCount()
        {
            if (relatedSubmatrix != null)
            {
                // The frame count is narrowed to uint and then widened to the ulong return type.
                return (uint) relatedSubmatrix.FrameCount;
            }
            return 0;
        }

        protected override ulong InternalGetFrameSize()
        {
            switch (Type)
            {
                case SignalType.Time:
                case SignalType.Frequency:
                    if (relatedSubmatrix != null)
                    {
                        // The frame size is rows per frame when the rows divide evenly among the
                        // frames, or for any Spider-H signal. A remainder falls back to 1024 when
                        // the quotient exceeds 512, and to 512 otherwise. For example, 8192 rows
                        // over 4 frames gives 2048; 1000 rows over 3 frames gives 333 remainder 1,
                        // so 512.
                        var remain = (uint)(relatedSubmatrix.NumberOfRows % relatedSubmatrix.FrameCount);
                        var count = (uint)(relatedSubmatrix.NumberOfRows / relatedSubmatrix.FrameCount);

                        if (remain == 0 || Properties.isSpiderHSignal)
                            return count;
                        else if (count > 512)
                            return 1024;
                        return 512;
                    }
                    return 512;
                default:
                    return 512;
            }
        }

        protected override string InternalGetSignalName()
        {
            return relatedColumn.MeasurementQuantity.Name;
        }

        protected override ulong InternalGetDimension()
        {
            // This type always reports two dimensions.
            return 2;
        }

        protected override DateTimeNano InternalGetGeneratedTime()
        {
            // With a non-zero sample rate, every .ts file beside the recording is tried. The first
            // file that TimeStampReader matches to this signal and whose header reads successfully
            // supplies the time.
            if (Properties.samplingRate != 0)
            {
                var dir = Path.GetDirectoryName(Recording.RecordingProperty.RecordingPath);
                var tsFileList = Directory.GetFiles(dir, "*.ts").ToList();
                foreach (var tsfile in tsFileList)
                {
                    if (TimeStampReader.Match(tsfile, this))
                    {
                        DateTimeNano time;
                        if (TimeStampReader.ReadHeader(tsfile, Properties.samplingRate, out time))
                        {
                            return time;
                        }
                    }
                }
            }
            // Otherwise the time is the submatrix measurement's begin time plus the NVH
            // measurement's NanoSecondElapsed. For a recording that is not ATF XML, the
            // null-conditional makes that part zero.
            var tmpMeas = relatedSubmatrix.Measurement;
            var baseTime = tmpMeas.MeasurementBegin;
            var nanoSec = 0U;
            var tmpODSRec = Recording as ODSNVHATFXMLRecording;
            var tmpNVHMeas = tmpODSRec?.ODSInstance.Measurement as NVHMeasurement;
            if (tmpNVHMeas != null)
            {
                nanoSec = tmpNVHMeas.NanoSecondElapsed;
            }
            return new DateTimeNano(baseTime, nanoSec);
        }


        protected override AoParameterSet InternalGetParameterSet()
        {
            // This returns the same set as GetAllParams but without its null checks.
            var mq = relatedColumn.MeasurementQuantity;
            return mq.ParameterSet;
        }
        #endregion

        #region Exporters & Saver

        /// <summary>
        /// 输出该<see cref="EDM.RecordingInterface.Signal">Signal</see>信号测量数据为相应的文件类型。 加载XData
        /// </summary>
        public override bool Export(RecordingType type, string savePath)
        {
            switch (type)
            {
                case RecordingType.ODS_ATF_XML:
                    break;
                case RecordingType.ODS_ATF_CLA:
                    break;
                case RecordingType.ODS_ATF_BIN:
                    break;
                case RecordingType.ODS_ATF_REMOTE_BIN:
                    break;
                case RecordingType.UFF_ASCII:
                    break;
                case RecordingType.UFF_BINARAY:
                    break;
                case RecordingType.ASCII:
                    break;
                case RecordingType.CSV:
                    break;
                case RecordingType.MATLAB:
                    break;
                case RecordingType.TDM:
                    break;
                case RecordingType.TDMS:
                    break;
                case RecordingType.WAV:
                    break;
                case RecordingType.PACIFIC_RAW:
                    break;
                case RecordingType.SAVEPOINT:
                    break;
                case RecordingType.Image:
                    break;
                case RecordingType.ODS_ATF_XML_BLOCK:
                    break;
                case RecordingType.UNKNOWN:
                    break;
            }
            return false;
        }

        /// <summary>
        /// 当信号属性改变时处理属性。
        /// </summary>
        /// <param name="sender">调用发送者</param>
        /// <param name="e">信号属性的改变</param>
        /// <seealso cref="EDM.RecordingInterface.SignalPropertyChangeArgs" />
        protected override void OnSignalPropertyChanged(object sender, SignalPropertyChangeArgs e)
        {
            // Only a name change does work here: the old and new values are cast to string and the
            // XML is rewritten. Every change then reaches the base handler.
            switch (e.PropertyEntity)
            {
                case SignalPropertyMembers.None:
                    break;
                case SignalPropertyMembers.AcquisitionCalculateMethod:
                    break;
                case SignalPropertyMembers.BlockSize:
                    break;
                case SignalPropertyMembers.GenerateTime:
                    break;
                case SignalPropertyMembers.NVHType:
                    break;
                case SignalPropertyMembers.SampleRate:
                    break;
                case SignalPropertyMembers.SignalName:
                    var args = new SignalRenameArgs((string) e.OldValue, (string) e.NewValue);
                    ODSSignal_SignalNameChanged(args);
                    break;
                case SignalPropertyMembers.SignalType:
                    break;
                case SignalPropertyMembers.UnitX:
                    break;
                case SignalPropertyMembers.UnitY:
                    break;
                case SignalPropertyMembers.UnitZ:
                    break;
                case SignalPropertyMembers.AmplitudeFactor:
                    break;
                case SignalPropertyMembers.AmplitudeScaling:
                    break;
                case SignalPropertyMembers.AverageMode:
                    break;
                case SignalPropertyMembers.EnergyFactor:
                    break;
                case SignalPropertyMembers.NumberOfLines:
                    break;
                case SignalPropertyMembers.SpectrumAverageMode:
                    break;
                case SignalPropertyMembers.SpectrumFormat:
                    break;
            }
            base.OnSignalPropertyChanged(sender, e);
        }

        protected override void ODSSignal_SignalNameChanged(SignalRenameArgs e)
        {
            // Renames the signal inside the recording's XML document and saves the file back to
            // RecordingPath. A null old name or a missing XML document stops it early.
            var oldName = e.OldName;
            var newName = e.NewName;

            if (oldName == null)
                return;

            var xdoc = (Recording as ODSATFXMLRecording).XMLDoc;

            if (xdoc == null)
                return;

            if (xdoc.DocumentElement.NamespaceURI == CommonConstant.odsxmlns)
            {
                var nsmgr = new XmlNamespaceManager(xdoc.NameTable);
                nsmgr.AddNamespace(CommonConstant.prefixOdsWithoutColon, CommonConstant.odsxmlns);

                var exporterVersionNode =
                    xdoc.DocumentElement.SelectSingleNode(
                        $"{CommonConstant.prefixOds}{CommonConstant.documentation}/{CommonConstant.prefixOds}{CommonConstant.exporter_version}", nsmgr);
                if (exporterVersionNode != null)
                {
                    var appVersion = new Version("1.0.0.0");
                    var outputVersion = new Version(exporterVersionNode.InnerText);

                    if (outputVersion > appVersion)
                    {
                        //NVHML_1.0.0
                        AsamBaseEntity.NsMgr = nsmgr;
                        AsamBaseEntity.NamespacePrefix = CommonConstant.prefixOds;
                    }
                    else
                    {
                        AsamBaseEntity.NsMgr = null;
                        AsamBaseEntity.NamespacePrefix = string.Empty;
                    }
                }
                else
                {
                    AsamBaseEntity.NsMgr = null;
                    AsamBaseEntity.NamespacePrefix = string.Empty;
                }
            }
            else
            {
                AsamBaseEntity.NsMgr = null;
                AsamBaseEntity.NamespacePrefix = string.Empty;
            }

            // Only the first NVHMeasurementQuantity and the first NVHSubmatrix whose second child
            // node holds the old name are renamed.
            var instanceNode =
                xdoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.instance_data,
                    AsamBaseEntity.NsMgr);
            var measureQuantitySet =
                instanceNode.SelectNodes(AsamBaseEntity.NamespacePrefix + "NVHMeasurementQuantity", AsamBaseEntity.NsMgr);

            if (measureQuantitySet != null)
            {
                foreach (XmlNode node in measureQuantitySet)
                {
                    var nameNode = node.FirstChild.NextSibling;
                    if (nameNode.InnerText == e.OldName)
                    {
                        nameNode.InnerText = e.NewName;
                        break;
                    }
                }
            }

            var submatrixSet =
                instanceNode.SelectNodes(AsamBaseEntity.NamespacePrefix + "NVHSubmatrix", AsamBaseEntity.NsMgr);
            if (submatrixSet != null)
            {
                foreach (XmlNode node in submatrixSet)
                {
                    var nameNode = node.FirstChild.NextSibling;
                    if (nameNode.InnerText == e.OldName)
                    {
                        nameNode.InnerText = e.NewName;
                        break;
                    }
                }
            }
            // The whole document is written back to the recording file, even when no node matched.
            xdoc.Save(Recording.RecordingProperty.RecordingPath);
        }

        /// <summary>
        /// 加载注释。
        /// </summary>
        /// <returns>是否加载成功</returns>
        /// <seealso cref="LoadAnnotationFromODSObject" />
        public override bool LoadAnnotations()
        {
            try
            {
                // Only ATF XML recordings are read. The measurement quantity supplies "Signal"
                // annotations, and each local column of the submatrix supplies "PointList" ones.
                // Other recording types, and a null recording, still return true, while any
                // exception returns false.
                if (Recording != null && Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML)
                {
                    var measQuan = relatedColumn.MeasurementQuantity;
                    LoadAnnotationFromODSObject(measQuan, this, "Signal");
                    foreach (AoLocalColumn column in relatedSubmatrix.LocalColumns)
                    {
                        ODSSignal.LoadAnnotationFromODSObject(column, this, "PointList");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存注释。
        /// </summary>
        /// <returns>是否保存成功</returns>
        public override bool SaveAnnotations()
        {
            try
            {
                // Rebuilds the quantity's external references from the current annotations.
                // hasExist records whether any existed before the clear and is passed to
                // InternalSaveAnotations with the quantity as the only relation.
                if (Recording.RecordingProperty.RecordingType ==
                    Recording.RecordingProperty.RecordingType &&
                    Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML
                    && relatedColumn != null)
                {
                    var measQuan = relatedColumn.MeasurementQuantity;
                    var hasExist = measQuan.ExternalReference.Count > 0;
                    measQuan.ExternalReference.Clear();
                    var relations = new List<AsamBaseEntity> { measQuan };

                    foreach (var item in Annotations)
                    {
                        if (item.AnnotationedItem == null)
                        {
                            continue;
                        }
                        // The kind comes from the item's ToString text. Only "Signal" items are
                        // written, and "Point" and any other text are skipped.
                        switch (item.ToString())
                        {
                            case "Signal":
                                // Chart annotations carry view type, index range, marker and frame
                                // data, plus font and colour settings when present. Plain
                                // annotations are written only when they have settings.
                                var chartItem = item as ChartAnnotationItem;
                                if (chartItem != null)
                                {
                                    if (chartItem.AnnotationSetting != null)
                                    {
                                        var chartSettings = chartItem.AnnotationSetting;
                                        measQuan.AddExternalReference(chartItem.Description, chartItem.Location,
                                            chartItem.ViewType.ToString(), chartItem.FirstIndex, chartItem.LastIndex,
                                            chartItem.IsMarkerValid,chartItem.FrameIndex, chartSettings.FontColorArgb,
                                            chartSettings.Family, chartSettings.IsBold, chartSettings.IsItalic, chartSettings.IsUnderline,
                                            chartSettings.FontSize, chartSettings.BackColorArgb, chartItem.RawText);
                                    }
                                    else
                                    {
                                        measQuan.AddExternalReference(chartItem.Description, chartItem.Location,
                                            chartItem.ViewType.ToString(), chartItem.FirstIndex, chartItem.LastIndex,
                                            chartItem.IsMarkerValid, chartItem.FrameIndex);
                                    }
                                }
                                else if (item.AnnotationSetting != null)
                                {
                                    var settings = item.AnnotationSetting;
                                    measQuan.AddExternalReference(item.Description, item.Location,
                                        settings.FontColorArgb, settings.Family, settings.IsBold, settings.IsItalic,
                                        settings.IsUnderline, settings.FontSize, settings.BackColorArgb, item.RawText);
                                }

                                break;
                            case "Point":
                                continue;
                            default:
                                continue;
                        }
                    }
                    InternalSaveAnotations(relations, Recording, hasExist);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 用于保存NVH的信息
        /// </summary>
        /// <param name="traceNode"></param>
        public override void SaveSignalInfoToXML(XmlNode traceNode)
        {
            // First a RelatedSubmatrix child is written, holding the submatrix and every one of
            // its local columns. Then the dependent column is written directly under the trace
            // node, before the base class adds its own data.
            if (relatedSubmatrix != null)
            {
                var curSubmatrix = relatedSubmatrix;
                var curVNode = Utils.Utility.AddAndReturnChild(traceNode, "RelatedSubmatrix", string.Empty);
                curSubmatrix.SaveToXML(curVNode);
                foreach (AoLocalColumn item in curSubmatrix.LocalColumns)
                {
                    SaveLocalColumn(curVNode, item);
                }
            }
            if (relatedColumn != null)
            {
                var relaLocCol = relatedColumn;
                SaveLocalColumn(traceNode, relaLocCol);
            }

            base.SaveSignalInfoToXML(traceNode);
        }

        protected void SaveLocalColumn(XmlNode prNode, AoLocalColumn cl)
        {
            // The nesting is LocalColumn, then MeasurementQuantity inside it, then XQuantity and
            // XUnit inside that, with the unit's physical dimension as a Deimention child of
            // XUnit. Quantity, unit and dimension are written only when the measurement quantity
            // has a quantity.
            if (cl == null)
                return;

            var xVnode = Utils.Utility.AddAndReturnChild(prNode, "LocalColumn", string.Empty);
            cl.SaveToXML(xVnode);

            if (cl.MeasurementQuantity != null)
            {
                var meaQuanAo = Utils.Utility.AddAndReturnChild(xVnode, "MeasurementQuantity", string.Empty);
                cl.MeasurementQuantity.SaveToXML(meaQuanAo);

                if (cl.MeasurementQuantity.Quantity != null)
                {
                    var xquantity = Utils.Utility.AddAndReturnChild(meaQuanAo, "XQuantity", String.Empty);
                    cl.MeasurementQuantity.Quantity.SaveToXML(xquantity);

                    var xunit = Utils.Utility.AddAndReturnChild(meaQuanAo, "XUnit", String.Empty);
                    cl.MeasurementQuantity.Unit.SaveToXML(xunit);

                    var xdimension = Utils.Utility.AddAndReturnChild(xunit, "Deimention", string.Empty);
                    cl.MeasurementQuantity.Unit.PhysDimention.SaveToXML(xdimension);
                }
            }
        }
        #endregion

        protected internal override double GetUnitFactor(int dimension)
        {
            // For SLM signals whose x quantity is the well-known frequency name, the x factor
            // comes from the engineering unit selected for time instead of from the ODS unit.
            var phyUnit = GetODSUnit(dimension);
            if (dimension == 0 && phyUnit != null && Properties.isSLMSignal && GetQuantityName(0) == CommonConstant.WellKnownFrequency)
            {
                phyUnit = SensitivityController.GetSelectedEU(CommonConstant.WellKnownTime);
            }
            if (phyUnit != null)
            {
                // A factor of zero or below is reported as 1; for example, a stored 0 becomes 1.
                return phyUnit.Factor > 0 ? phyUnit.Factor : 1;
            }
            return 1.0;
        }

        protected internal override double GetUnitOffset(int dimension)
        {
            // The offset comes straight from the ODS unit with no fallback; a missing unit gives
            // 0.
            var phyUnit = GetODSUnit(dimension);
            if (phyUnit != null)
            {
                return phyUnit.Offset;
            }
            return 0;
        }

        public override String ToString()
        {
            // The signal's Name is used when it is set, otherwise the base text.
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return base.ToString();
        }

        /// <summary>
        /// 来自ODSNVHATFXMLRecording类
        /// 用来获取NVHSignal，用于检查是否加载XData时候需要外部文件(异常情况： Header文件中有多个文件，但是XData是内部数据)
        /// </summary>
        internal AoSubmatrix relatedSubmatrix;
        /// <summary>
        /// 来自ODSNVHATFXMLRecording类
        /// 用来获取NVHSignal，用于检查是否加载XData时候需要外部文件(异常情况： Header文件中有多个文件，但是XData是内部数据)
        /// </summary>
        internal AoLocalColumn relatedColumn;

        /// <summary>
        /// InitializeNVHProperty fills this from "_CI_reviewOffset" only for VCS signals with a
        /// test name.
        /// </summary>
        public Int64 ReviewOffset = 0;
    }
}
