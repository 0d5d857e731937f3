/*
 * Fills an NVHParameterSet with named, typed parameters that describe a recorded signal's
 * properties. ImportFormSignal stores the target set in a field and then dispatches on the
 * signal's NVH type to one import routine. Each routine reaches ImportBase, either directly or
 * through ImportStream or ImportSpectrumPS, to write the shared flags, and then adds the keys for
 * its own kind. Frequency-domain keys are added only when the signal's Type is Frequency, and they
 * are read from properties cast to FrequencyDomainSignalProperties. Enum values become strings by
 * indexing ConstantEnumList name tables with the enum's integer value, so each table's order must
 * follow its enum.
 */
using Common;
using System;
using System.Diagnostics;

using ASAM.ODS.NVH;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    internal class CreateParamSet
    {
        /// <summary>
        /// Public entry point and the only caller of the private helpers. NVH types not listed in
        /// the switch add nothing to the set, not even the base parameters.
        /// </summary>
        public void ImportFormSignal(ISignal signal, NVHParameterSet set)
        {
            _set = set;
            // Debug.Assert is compiled out of release builds, so there a null set only shows up as
            // an exception at the first AddParameter, if the signal's type reaches one.
            Debug.Assert(_set != null);
            switch (signal.Properties.NvhType)
            {
                case _NVHType.NVH_ACCELERATION:
                case _NVHType.NVH_SOUND_PRESSURE:
                case _NVHType.NVH_GENERIC_TIME_TRACE_SIGNAL:
                case _NVHType.NVH_BINAURAL_PRESSURE:
                    ImportStreamedPS(signal);
                    break;
                // RPM time traces match a case that only breaks, so the set is left untouched for
                // them.
                case _NVHType.NVH_GENERIC_TIME_TRACE_RPM:
                    break;
                case _NVHType.NVH_JOB_MOMENT_RPM:
                case _NVHType.NVH_JOB_MOMENT_THRUST:
                case _NVHType.NVH_JOB_MOMENT_TORQUE:
                case _NVHType.NVH_JOB_MOMENT_TORQUE_THRUST:

                    {
                        // These moment types are expected to carry frequency-domain properties.
                        // Because the test is octaveType < 1, zero and any negative value take the
                        // spectrum path, while 1, 3 or more take the octave path.
                        var fs = signal.Properties as FrequencyDomainSignalProperties;
                        if (fs.octaveType < 1) // octave type == 0: spectrum
                            ImportSpectrumPS(signal);
                        else
                            ImportOctavePS(signal);
                    }
                    break;
                case _NVHType.NVH_SPECTRUM_FREQUENCY:
                case _NVHType.NVH_SPECTRUM_ANGLE:
                case _NVHType.NVH_SPECTRUM_RPM:
                case _NVHType.NVH_SPECTRUM_TORQUE:
                case _NVHType.NVH_SPECTRUM_THRUST:
                    // Reference spectra get exactly the parameters of an ordinary spectrum,
                    // because ImportRefSpectrumPS only forwards to ImportSpectrumPS.
                    ImportRefSpectrumPS(signal);
                    break;
                case _NVHType.NVH_OCTTRACE_RPM:
                case _NVHType.NVH_OCTTRACE_TORQUE:
                case _NVHType.NVH_OCTTRACE_THRUST:
                case _NVHType.NVH_OCTTRACE_TIME:
                case _NVHType.NVH_OCTTRACEDAT_SOUND:
                case _NVHType.NVH_OCTTRACEDAT_ACCELERATION:
                    ImportOctavePS(signal);
                    break;
            }
        }

        /// <summary>
        /// Writes the parameters shared by every imported kind: the NVH type and acquisition method
        /// names, a run of boolean flags copied from the properties, and extra keys for
        /// frequency-domain signals.
        /// </summary>
        void ImportBase(ISignal signal)
        {
            var type = signal.Properties.NvhType;
            _set.AddParameter("nvh_type", _DataType.STRING, ConstantEnumList.nvhName[(int)type]);

            var accType = signal.Properties.AcquisitionCalculateMethod;
            _set.AddParameter("acquisition/calculation method", _DataType.STRING,
                ConstantEnumList.acqCalcNames[(int)accType]);

            // The portion flag and the frame size are added only for ODSSignal portion exports.
            // Other signals omit both keys rather than writing false.
            if (signal is ODSSignal && (signal as ODSSignal).IsPortionExport)
            {
                _set.AddParameter("_CI_isPortionSignal", _DataType.BOOLEAN, true);
                _set.AddParameter("_CI_signalFrameSize", _DataType.INT32, signal.FrameSize);
            }
            _set.AddParameter("_CI_histogram signal", _DataType.BOOLEAN, signal.Properties.isHistogram);
            _set.AddParameter("_CI_VCS_Random", _DataType.BOOLEAN, signal.Properties.isVCSRandomSignal);
            _set.AddParameter("_CI_VCS_Shock", _DataType.BOOLEAN, signal.Properties.isVCSShockSignal);
            _set.AddParameter("_CI_VCS_Sine", _DataType.BOOLEAN, signal.Properties.isVCSSineSignal);
            _set.AddParameter("_CI_VCS_TWR", _DataType.BOOLEAN, signal.Properties.isVCSTWRSignal);
            _set.AddParameter("_CI_PA_Sine", _DataType.BOOLEAN, signal.Properties.isPASineSignal);
            _set.AddParameter("_CI_MDA_FRS", _DataType.BOOLEAN, signal.Properties.isMDA_FRS);
            _set.AddParameter("_CI_IsSineOrShockSpecturm", _DataType.BOOLEAN,
                signal.Properties.isSineOrShockSpecturm);
            _set.AddParameter("_CI_IsShockTimeWithPoints", _DataType.BOOLEAN,
                signal.Properties.isShockTimeWithPoints);
            _set.AddParameter("_CI_OCT_WeightedTrace", _DataType.BOOLEAN,
                signal.Properties.isOctWeightedTraceSignal);
            _set.AddParameter("_CI_Swept Sine APS signal", _DataType.BOOLEAN, signal.Properties.isSweptSineAPS);
            _set.AddParameter("_CI_Swept Sine CPS signal", _DataType.BOOLEAN, signal.Properties.isSweptSineCPS);
            _set.AddParameter("_CI_Swept Sine FRF signal", _DataType.BOOLEAN, signal.Properties.isSweptSineFRF);
            _set.AddParameter("_CI_Swept Sine FHIS signal", _DataType.BOOLEAN, signal.Properties.isSweptSineFHIS);
            _set.AddParameter("_CI_Multi-Resolution Signal", _DataType.BOOLEAN,
                signal.Properties.isMultiResolutionSignal);
            _set.AddParameter("_CI_sound level meter", _DataType.BOOLEAN, signal.Properties.isSLMSignal);
            // The sound level meter flag is written under two keys, once with the _CI_ prefix and
            // once without, from the same property.
            _set.AddParameter("sound level meter", _DataType.BOOLEAN, signal.Properties.isSLMSignal);
            _set.AddParameter("_CI_XDataExplicit", _DataType.BOOLEAN, signal.Properties.isXDataExplicit);
            _set.AddParameter("_CI_3D", _DataType.BOOLEAN, signal.Properties.is3DSignal);
            _set.AddParameter("_CI_HasTachoRPM", _DataType.BOOLEAN, signal.Properties.isHasTachoRPM);
            _set.AddParameter("_CI_PCTimeTrace", _DataType.BOOLEAN, signal.Properties.isPCTimeTrace);
            _set.AddParameter("_CI_SpiderH", _DataType.BOOLEAN, signal.Properties.isSpiderHSignal);
            _set.AddParameter("_CI_IsDivAvg", _DataType.BOOLEAN, signal.Properties.isDivAvgSignal);
            _set.AddParameter("_CI_VCS_ErrorSpectra", _DataType.BOOLEAN,
                signal.Properties.isVCSErrorSpectra);


            // Unlike the flags above, these two are written only when true, so a missing key
            // stands for false.
            if (signal.Properties.isOTStatisticPhase)
                _set.AddParameter("_CI_OT_StatisticPhase_Signal", _DataType.BOOLEAN, true);
            if (signal.Properties.IsAdvLimitMomentSignal)
                _set.AddParameter("_CI_AdvLimit_Moment_Signal", _DataType.BOOLEAN, true);

            _set.AddParameter("_CI_isEMASine", _DataType.BOOLEAN, signal.Properties.isEMASine);

            // Frequency-only block. It relies on Properties being FrequencyDomainSignalProperties
            // whenever Type is Frequency.
            if (signal.Type == SignalType.Frequency)
            {
                var fp = signal.Properties as FrequencyDomainSignalProperties;
                var weighting = fp.WeightingType;

                _set.AddParameter("acoustical weighting", _DataType.STRING,
                    ConstantEnumList.weightingNames[(int)weighting]);

                var ampScaling = fp.AmplitudeScaling;
                _set.AddParameter("amplitude scaling", _DataType.STRING,
                    ConstantEnumList.ampScalingNames[(int)ampScaling]);

                var filterTypeList = new NVHFilterTypeList();
                var filterType = fp.FilterType;
                // The filter type name comes from an NVHFilterTypeList lookup rather than from a
                // ConstantEnumList table.
                _set.AddParameter("filter type", _DataType.STRING, filterTypeList.Find(filterType));

                // For streamed frequency signals, ImportStream adds this same key again after
                // ImportBase returns.
                _set.AddParameter("lin/exp averaging time constant", _DataType.DOUBLE, fp.expConstant);


                if (fp.isOctaveTrace)
                {
                    _set.AddParameter("_CI_octave time trace", _DataType.BOOLEAN, true);
                }


                if (fp.isMDA_FRS)
                {
                    _set.AddParameter("_CI_MDA_FRS Damping Ratio", _DataType.DOUBLE, fp.dampingRatio);
                    _set.AddParameter("_CI_Resonant Frequency", _DataType.DOUBLE, fp.resonantFrequency);
                }

                // This reads isEMASine from signal.Properties, which is the same flag already
                // written as _CI_isEMASine above, and stores the dwelling frequencies as one
                // string.
                if (signal.Properties.isEMASine)
                {
                    _set.AddParameter("_CI_dwellingFreqsForEMASine", _DataType.STRING,
                        signal.Properties.dwellingFreqsForEMASine);
                }
            }
        }

        /// <summary>
        /// Octave data: the base parameters, then for frequency signals the averaging mode, octave
        /// type and spectrum format.
        /// </summary>
        void ImportOctavePS(ISignal signal)
        {
            ImportBase(signal);

            if (signal.Type == SignalType.Frequency)
            {
                var fp = signal.Properties as FrequencyDomainSignalProperties;

                // Uses the stream/octave averaging table indexed by averageMode, whereas
                // ImportSpectrumPS names its averaging mode from specAvgTypeNames.
                _set.AddParameter("averaging mode", _DataType.STRING,
                    ConstantEnumList.streamOctaveAverageModeNames[(int)fp.averageMode]);

                _set.AddParameter("octave type", _DataType.INT32, fp.octaveType);
                // Given a name from the spectrum format table; ImportSpectrumPS writes the same key
                // as STRING.
                _set.AddParameter("spectrum format", _DataType.STRING,
                    ConstantEnumList.spectFmtODSNames[(int)fp.spectrumFormat]);
            }
        }

        /// <summary>
        /// Kept as its own entry so that reference spectrum types have their own dispatch target.
        /// Its output is identical to ImportSpectrumPS.
        /// </summary>
        void ImportRefSpectrumPS(ISignal signal)
        {
            ImportSpectrumPS(signal);
        }

        /// <summary>
        /// Spectrum data: the base parameters, then averaging, windowing, correction factors,
        /// format and the MIMO and limit flags, all for frequency signals only.
        /// </summary>
        void ImportSpectrumPS(ISignal signal)
        {
            ImportBase(signal);

            if (signal.Type == SignalType.Frequency)
            {
                var fp = signal.Properties as FrequencyDomainSignalProperties;
                _set.AddParameter("number of averages", _DataType.INT32, fp.numberOfAverages);
                _set.AddParameter("window type", _DataType.STRING,
                    ConstantEnumList.winTypeNames[(int)fp.WindowType]);
                _set.AddParameter("window correction mode", _DataType.STRING,
                    ConstantEnumList.winCorrectionModeNames[(int)fp.WindowCorrectionMode]);

                // The energy and amplitude window correction factors are copied from the
                // properties as doubles, without any conversion.
                _set.AddParameter("energy correction factor", _DataType.DOUBLE, fp.energyFactor);
                _set.AddParameter("amplitude correction factor", _DataType.DOUBLE, fp.amplitudeFactor);
                _set.AddParameter("spectrum format", _DataType.STRING,
                    ConstantEnumList.spectFmtODSNames[(int)fp.SpectrumFormat]);

                _set.AddParameter("averaging mode", _DataType.STRING,
                    ConstantEnumList.specAvgTypeNames[(int)fp.SpectrumAverageMode]);

                // The MIMO frequency, sample rate and channel count keys are written for every
                // frequency spectrum, whether or not isMIMOHMatrix is set.
                _set.AddParameter("_CI_VCS_SweptTHD", _DataType.BOOLEAN,
                    signal.Properties.isVCSSweptTHDSignal);
                _set.AddParameter("_CI_Dual Phase Signal", _DataType.BOOLEAN,
                    signal.Properties.isDualPhaseSignal);
                _set.AddParameter("_CI_isMIMOHMatrix", _DataType.BOOLEAN,
                    signal.Properties.isMIMOHMatrix);
                _set.AddParameter("_CI_mimoLowFreq", _DataType.DOUBLE,
                    signal.Properties.mimoLowFreq);
                _set.AddParameter("_CI_mimoHighFreq", _DataType.DOUBLE,
                    signal.Properties.mimoHighFreq);
                _set.AddParameter("_CI_mimoSampleRate", _DataType.DOUBLE,
                    signal.Properties.mimoSampleRate);
                _set.AddParameter("_CI_mimoControlSignalNum", _DataType.INT32,
                    signal.Properties.mimoControlSignalNum);
                _set.AddParameter("_CI_isLimitSignal", _DataType.BOOLEAN, signal.Properties.isLimitSignal);
            }
        }

        /// <summary>
        /// Shared step for streamed signals. It adds the base parameters and an emphasis key fixed
        /// at false.
        /// </summary>
        void ImportStream(ISignal signal)
        {
            ImportBase(signal);
            _set.AddParameter("emphasis", _DataType.BOOLEAN, false);

            if (signal.Type == SignalType.Frequency)
            {
                var fp = signal.Properties as FrequencyDomainSignalProperties;

                // The name is taken from the stream/octave table, indexed by the integer value of
                // SpectrumAverageMode.
                _set.AddParameter("averaging mode", _DataType.STRING,
                    ConstantEnumList.streamOctaveAverageModeNames[(int)fp.SpectrumAverageMode]);

                _set.AddParameter("lin/exp averaging time constant", _DataType.DOUBLE, fp.expConstant);
            }

            // The statistics key is added only when set, for time and frequency signals alike, so
            // its absence means the signal has no statistics.
            if (signal.Properties.isStatistics)
            {
                _set.AddParameter("_CI_statistics", _DataType.BOOLEAN, true);
            }
        }

        /// <summary>
        /// Streamed signals: ImportStream's keys, plus the number of averages when the signal is
        /// frequency-domain.
        /// </summary>
        void ImportStreamedPS(ISignal signal)
        {
            ImportStream(signal);

            if (signal.Type == SignalType.Frequency)
            {
                var fp = signal.Properties as FrequencyDomainSignalProperties;
                _set.AddParameter("number of averages", _DataType.INT32, fp.numberOfAverages);
            }
        }

        /// <summary>
        /// Assigned by ImportFormSignal and read by every helper. It still holds the last set after
        /// the call returns, so concurrent calls on one instance would share it.
        /// </summary>
        private NVHParameterSet _set;
    }
}
