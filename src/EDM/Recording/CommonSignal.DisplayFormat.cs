/*
 * Converts the y data of a frequency-domain signal in place into the unit its display format asks
 * for, such as dB, magnitude, real or imaginary part, wrapped or unwrapped phase, loudness or
 * histogram percentage. ApplyDisplayformatSetting reads the signal's
 * FrequencyDomainSignalProperties and the SignalDataSetting, and CommonRecording.GetFormat splits
 * the DisplayFormat into an x format, a y format and a spectrum scaling. A branch is then chosen
 * by octave type, NVH type and SLM flag. Each branch sets a scale factor para, a dB multiplier
 * power and a reference offset br, then rewrites values[1]. values[0] is the x axis, and several
 * branches read values[1] as interleaved real/imaginary pairs; some branches swap in new arrays,
 * so callers must read values again afterwards.
 */
namespace EDM.Recording
{
    using ASAM.ODS.NVH;
    using Common;
    using EDM.RecordingInterface;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// this class is the base class for all implemented signals
    /// </summary>
    public abstract partial class CommonSignal : ISignal, IDisplayName, IAnnotatable, IDisposable
    {
        #region Method

        /// <summary>
        /// apply display format
        /// </summary>
        /// <param name="values">values</param>
        /// <param name="sds">data settings</param>
        protected virtual void ApplyDisplayformatSetting(double[][] values, SignalDataSetting sds)
        {
            // A null outer array makes the call a no-op. Otherwise values[1] is dereferenced in
            // every converting branch, and values[0] in some of them, so both must be set.
            if (values == null)
            {
                return;
            }

            // Error spectra are left exactly as they came in, with no scaling, dB conversion or
            // histogram step.
            if (Properties.isVCSErrorSpectra)
            {
                return;
            }

            // sds is dereferenced without a check, so the caller must pass a setting object.
            DisplayFormat df = sds.DisplayFormat;
            _APSOctaveType octave = sds.APSOctaveType;
            // The signal properties must be FrequencyDomainSignalProperties. A different type
            // gives null here, and the next line then throws.
            FrequencyDomainSignalProperties fdsp = this.sigProperties as FrequencyDomainSignalProperties;
            _NVHType nvhType = fdsp.NvhType;
            double dSampleRate = fdsp.samplingRate;
            // n is the sample rate divided by the x step, rounded. For example, 51200 / 12.5 gives
            // n = 4096. It is used only by the PSD and ESD scale factors below.
            int n = (int)System.Math.Round(dSampleRate / this.sigProperties.xStep);
            if (Properties.isCommonScope)
            {
                // For scope signals the frame size sets n instead. A frame size of 1024 gives n =
                // 2048.
                n = (int)this.FrameSize * 2;
            }

            double dAmplitudeFactor = fdsp.amplitudeFactor;

            double dEnergyFactor = fdsp.energyFactor;

            // The octave type from the data setting wins only for FFT signals and only when it is
            // above zero. Otherwise the signal's own octave type is used. A value of 0 routes the
            // call into the narrow-band branch further down.
            int nOctaveType = (fdsp.nvhType == _NVHType.FFT && (int)octave > 0
                                   ? (int)octave : fdsp.octaveType);

            // Sound Pressure?
            bool isSoundPressure = fdsp.isSoundPressure;

            // Accoustic Weighting
            _AcousticWeighting weight = fdsp.weightingType;
            // This override comes after n was computed, so n still reflects the original rate and
            // only the divisions in the PSD and ESD formulas use the low-frequency rate.
            if (Properties.isMultiResolutionSignal && sds.MutiResolutionLowFreqSampleRate.HasValue)
            {
                dSampleRate = sds.MutiResolutionLowFreqSampleRate.Value;
            }

            // A zero amplitude factor is treated as 1, so it cannot zero out the PSD and ESD scale
            // factors.
            if (dAmplitudeFactor == 0)
            {
                dAmplitudeFactor = 1;
            }

            // A zero energy factor is treated as 1, so the PSD and ESD formulas never divide by
            // zero.
            if (dEnergyFactor == 0)
            {
                dEnergyFactor = 1;
            }

            // para multiplies each value before a log or root is taken. power is the dB
            // multiplier: 10 by default, and set to 20 or 5 in some branches. resultCount counts
            // how many compacted results sit at the front of values[1] after pairs are merged.
            double para = 1, power = 10;
            int resultCount = 0;

            // get x format y format spectrum type
            DisplayFormatX x;
            DisplayFormatY y;
            _SpectrumScalingType spectrumType;
            // spectrumType comes from the display format here, but later branches may overwrite
            // it. UFF and imported signals, for example, are forced to RMS.
            CommonRecording.GetFormat(out x, out y, out spectrumType, df);

            // br is a dB offset added after every log conversion. It stays 0 unless a dB-type y
            // format finds a usable reference.
            double br = 0;
            if (y is DisplayFormatY.dBMag or DisplayFormatY.Phons or DisplayFormatY.Sones)
            {
                // The quantity used to look up the dB reference is the integration mode's name.
                // Only when the mode is Default does it fall back to the quantity of the y axis.
                string quantityName = Properties.integrationMode.ToString();
                if (Properties.integrationMode == IntegrationMode.Default)
                {
                    quantityName = GetQuantity(1);
                }

                float selecteddBRef = 1;
                selecteddBRef = SensitivityController.GetSelecteddBRef(quantityName);
                // A reference at or below 1e-15 leaves br at 0 and avoids taking the log of zero.
                // A reference of 0.001 gives br = -20 * log10(0.001) = 60.
                if (Math.Abs(selecteddBRef) > 1e-15)
                {
                    br = -20 * Math.Log10(selecteddBRef);
                }

                // For THDF and THDN signals, a y unit containing "pa/" replaces the
                // reference-based offset with a fixed offset. The check is case-insensitive and
                // ignores parentheses, so "(Pa/V)" becomes "pa/v" and matches.
                if (nvhType is _NVHType.THDF or _NVHType.THDN)
                {
                    string unit = this.GetUnit(1);
                    string unitstr = unit?.ToLower().Replace("(", string.Empty).Replace(")", string.Empty).Trim();
                    if (unitstr?.IndexOf("pa/") > -1)
                    {
                        br = 93.9794;
                    }
                }
            }

            // The main branch takes narrow-band data: octave type 0, not TTO or HFTO, and not an
            // SLM signal. TTO and HFTO always go to the next branch, and octave or SLM data goes
            // to the last one.
            if (nOctaveType == 0 && nvhType is not _NVHType.TTO and not _NVHType.HFTO && !Properties.isSLMSignal)
            {
                // FFT and THD spectra hold one real value per line, so the conversions below work
                // element by element without pair handling.
                if (nvhType == _NVHType.FFT || nvhType == _NVHType.THD)
                {
                    string quantityName = GetQuantity(1);
                    // On swept-THD FFT signals the values are treated as percentages. dB becomes
                    // 20 * log10(|v| / 100), so 1 % gives -40. A zero gives negative infinity,
                    // which is replaced by -400. The early return also skips the histogram step.
                    if (Properties.isVCSSweptTHDSignal && Properties.NvhType == _NVHType.FFT
                        && (y == DisplayFormatY.dB || y == DisplayFormatY.dBMag) && values[1] != null)
                    {
                        for (int i = 0; i < values[1].Length; i++)
                        {
                            double value = 20 * Math.Log10(Math.Abs(values[1][i]) / 100);
                            if (double.IsInfinity(value))
                                value = -400;
                            values[1][i] = value;
                        }

                        return;
                    }

                    // Every other y format on swept-THD FFT data is returned unchanged.
                    if (Properties.isVCSSweptTHDSignal && Properties.NvhType == _NVHType.FFT && values[1] != null)
                    {
                        return;
                    }

                    // UFF recordings that are not multi-resolution are forced to RMS with para 1.
                    // The scaling switch below has no RMS case, so para stays 1.
                    if (this.Recording != null
                        && (this.Recording.RecordingProperty.RecordingType == RecordingType.UFF_ASCII || this.Recording.RecordingProperty.RecordingType == RecordingType.UFF_BINARAY))
                    {
                        if (!Properties.isMultiResolutionSignal)
                        {
                            para = 1;
                            spectrumType = _SpectrumScalingType.RMS;
                        }
                    }

                    // ImportFile
                    if (Properties.isImportedSignal && this.Type == SignalType.Frequency)
                    {
                        para = 1;
                        spectrumType = _SpectrumScalingType.RMS;
                    }

                    // The switch turns the scaling type into a multiplier. Cases it does not list,
                    // such as RMS and AmplitudeSpectrum, keep para = 1.
                    switch (spectrumType)
                    {
                        // 自动功率谱
                        case _SpectrumScalingType.PowerSpectrum:
                            para = 2;
                            break;
                        case _SpectrumScalingType.PeakPeakPower:
                            para = 8;
                            break;
                        case _SpectrumScalingType.PSD:
                        case _SpectrumScalingType.PowerPSD:
                            // With amplitude factor 2, energy factor 1.5, n = 4096 and sample rate
                            // 51200, para = 4 / 1.5 * 4096 / 51200 ≈ 0.2133.
                            para = (dAmplitudeFactor * dAmplitudeFactor) / dEnergyFactor * n / dSampleRate;
                            break;
                        case _SpectrumScalingType.ESD:
                        case _SpectrumScalingType.PowerESD:
                            // This is the PSD factor times n * n / sampleRate. With the numbers
                            // above, 0.2133 * 327.68 ≈ 69.91.
                            para = (dAmplitudeFactor * dAmplitudeFactor) / dEnergyFactor * n / dSampleRate * n * n / dSampleRate;
                            break;
                    }

                    // In the dB path a value v becomes power * log10(v * para) + br. With v = 0.5,
                    // para = 2 and br = 0, the result is 10 * log10(1) = 0.
                    if (y == DisplayFormatY.dBMag)
                    {
                        // These software modes keep the br found from the dB reference. Other
                        // modes may replace it with one of the CSD offsets below.
                        if (SoftwareModeExtension.IsCoCoDSA(RecordingManager.Manager.SoftwareMode) ||
                            SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode) ||
                            SoftwareModeExtension.IsWFE(RecordingManager.Manager.SoftwareMode) ||
                            SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode))
                        {
                            // For swept-sine APS, values at or below double.Epsilon, meaning zero
                            // or the smallest subnormal, become -400. A negative value above that
                            // threshold passes into Log10 and stays NaN.
                            if (Properties.isSweptSineAPS)
                            {
                                for (int i = 0; i < values[1].Length; i++)
                                {
                                    if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                    {
                                        values[1][i] = -400;
                                    }
                                    else
                                    {
                                        values[1][i] = power * ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i] * para)) + br;
                                    }
                                }
                            }
                            else
                            {
                                // Here a zero is first mapped to NaN. A negative input also gives
                                // NaN from Log10, so both end up as -400.
                                for (int i = 0; i < values[1].Length; i++)
                                {
                                    values[1][i] = power * ((values[1][i] == 0) ? double.NaN : Math.Log10(values[1][i] * para)) + br;
                                    if (double.IsNaN(values[1][i]))
                                    {
                                        values[1][i] = -400;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // CSD scaling types replace br with a fixed offset plus 20 * log10 of
                            // the selected unit's factor. A factor of 1 adds nothing, and a factor
                            // of 10 adds 20 dB.
                            if (spectrumType == _SpectrumScalingType.EnergyCSD)
                            {
                                var voltagemUnit = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownAcceleration);
                                br = 120 + 20 * Math.Log10(voltagemUnit.Factor);
                            }
                            else if (spectrumType == _SpectrumScalingType.AccelerationCSD)
                            {
                                var voltagemUnit = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownAcceleration);
                                br = 100.17 + 20 * Math.Log10(voltagemUnit.Factor);
                            }
                            else if (spectrumType == _SpectrumScalingType.VelocityCSD)
                            {
                                var voltagemUnit = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownVelocity);
                                br = 180 + 20 * Math.Log10(voltagemUnit.Factor);
                            }
                            else if (spectrumType == _SpectrumScalingType.DisplacementCSD)
                            {
                                var voltagemUnit = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownVelocity);
                                br = 160 + 20 * Math.Log10(voltagemUnit.Factor);
                            }

                            for (int i = 0; i < values[1].Length; i++)
                            {
                                if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                {
                                    values[1][i] = -400;
                                }
                                else
                                {
                                    values[1][i] = power * ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i] * para)) + br;
                                }
                            }
                        }

                    }
                    else if (y == DisplayFormatY.Mag || y == DisplayFormatY.LogMag)
                    {
                        // Power-type scalings are turned back into amplitudes by a square root.
                        // With v = 0.08 and para = 2, sqrt(0.16) gives 0.4. LogMag gets the same
                        // linear values as Mag.
                        if (spectrumType == _SpectrumScalingType.PowerSpectrum
                            || spectrumType == _SpectrumScalingType.AmplitudeSpectrum
                            || spectrumType == _SpectrumScalingType.PeakPeakPower
                            || spectrumType == _SpectrumScalingType.PowerESD
                            || spectrumType == _SpectrumScalingType.PowerPSD)
                        {
                            for (int i = 0; i < values[1].Length; i++)
                            {
                                values[1][i] = Math.Sqrt(values[1][i] * para);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < values[1].Length; i++)
                            {
                                // Scalings not listed above, such as PSD, ESD and RMS, are only
                                // multiplied by para and stay in their own squared or linear unit.
                                values[1][i] = values[1][i] * para;
                            }
                        }
                    }
                }
                else if (nvhType == _NVHType.CPB || nvhType == _NVHType.CPS)
                {
                    // CPB and CPS use 20 * log10 with no para. Other y formats leave these values
                    // untouched.
                    power = 20;
                    if (y == DisplayFormatY.dBMag)
                    {
                        for (int i = 0; i < values[1].Length; i++)
                        {
                            // A zero becomes br rather than -400, and v = 0.1 gives -20 + br.
                            values[1][i] = power * ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i])) + br;
                        }
                    }
                }
                else if (nvhType == _NVHType.THA || nvhType == _NVHType.HTA)
                {
                    // THA and HTA data come as real/imaginary pairs. power is 5 and para is
                    // squared, because both are applied to a squared magnitude: 5 * log10(|z|² *
                    // para²) = 10 * log10(|z| * para).
                    power = 5;
                    switch (spectrumType)
                    {
                        case _SpectrumScalingType.RMS:
                            para = 1;
                            break;
                        case _SpectrumScalingType.AmplitudeSpectrum:
                            para = 1;
                            break;
                        case _SpectrumScalingType.PowerSpectrum:
                            para = 2;
                            break;
                        case _SpectrumScalingType.PeakPeakPower:
                            para = 8;
                            break;
                        case _SpectrumScalingType.PSD:
                        case _SpectrumScalingType.PowerPSD:
                            para = (dAmplitudeFactor * dAmplitudeFactor) / dEnergyFactor * n / dSampleRate;
                            break;
                        case _SpectrumScalingType.ESD:
                        case _SpectrumScalingType.PowerESD:
                            para = (dAmplitudeFactor * dAmplitudeFactor) / dEnergyFactor * n / dSampleRate * n * n / dSampleRate;
                            break;
                    }

                    // Squaring here is what lets the root-based formulas below work on |z|²
                    // directly.
                    para *= para;
                    if (y == DisplayFormatY.dBMag)
                    {
                        // Each pair is compacted into |z|² at the front of the array. The array
                        // keeps its length, so the back half still holds the input pairs, and an
                        // odd last element is ignored.
                        for (int i = 0; i < values[1].Length - 1; i += 2, resultCount++)
                        {
                            values[1][resultCount] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                        }

                        // For z = 3 + 4i and para = 2 the result is 5 * log10(25 * 4) + br = 10 +
                        // br.
                        for (int i = 0; i < resultCount; i++)
                        {
                            values[1][i] = power * ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i] * para)) + br;
                        }
                    }
                    else if (y == DisplayFormatY.Real)
                    {
                        // The real parts move to the front. The condition is i < Length, so on an
                        // odd length the lone last element is copied as well.
                        for (int i = 0, index = 0; i < values[1].Length; i += 2, index++)
                        {
                            values[1][index] = values[1][i];
                        }
                    }
                    else if (y == DisplayFormatY.Imaginary)
                    {
                        // The imaginary parts, at the odd positions, move to the front. Only
                        // complete pairs are read.
                        for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                        {
                            values[1][index] = values[1][i + 1];
                        }
                    }
                    else if (y == DisplayFormatY.Phase)
                    {
                        // Atan2 gives the phase in radians between -π and π, which is then
                        // converted to degrees. The pair (0, 1) gives 90.
                        for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                        {
                            double d = values[1][i];
                            double e = values[1][i + 1];
                            double v = Math.Atan2(e, d);
                            values[1][index] = v * 180 / Math.PI;
                        }
                    }
                    else if (y == DisplayFormatY.UnwrapPhase)
                    {
                        // The first pair is read directly, so values[1] needs at least two
                        // elements. The first phase is kept as is, and every later phase is
                        // unwrapped against the previous unwrapped one.
                        double radToDeg = 180 / Math.PI;
                        double pi2 = 2 * Math.PI;
                        double real = values[1][0];
                        double imag = values[1][1];
                        double phase = Math.Atan2(imag, real);
                        double prevPhase = phase;
                        values[1][resultCount++] = phase * radToDeg;

                        for (int i = 2; i < values[1].Length - 1; i += 2)
                        {
                            real = values[1][i];
                            imag = values[1][i + 1];
                            phase = Math.Atan2(imag, real);
                            // The raw phase is shifted by the multiple of 2π that brings it within
                            // π of the previous phase. A previous phase of 170° followed by a raw
                            // -170° gives floor(-340/360 + 0.5) = -1, so the unwrapped phase is
                            // 190°.
                            prevPhase = phase - (Math.Floor((phase - prevPhase) / pi2 + 0.5) * pi2);

                            values[1][resultCount] = prevPhase * radToDeg;
                            resultCount++;
                        }
                    }
                    else if (y == DisplayFormatY.Mag || y == DisplayFormatY.LogMag)
                    {
                        // Pairs are compacted into |z|² first, as in the dB case, before para and
                        // a root are applied.
                        for (int i = 0; i < values[1].Length - 1; i += 2, resultCount++)
                        {
                            values[1][resultCount] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                        }

                        if (spectrumType == _SpectrumScalingType.PowerSpectrum
                            || spectrumType == _SpectrumScalingType.AmplitudeSpectrum
                            || spectrumType == _SpectrumScalingType.PeakPeakPower
                            || spectrumType == _SpectrumScalingType.PowerESD
                            || spectrumType == _SpectrumScalingType.PowerPSD)
                        {
                            // The fourth root of |z|² * para² equals the square root of |z| *
                            // para. For z = 3 + 4i and para = 2, 100^0.25 ≈ 3.162.
                            for (int i = 0; i < resultCount; i++)
                            {
                                values[1][i] = Math.Pow(values[1][i] * para, 0.25);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < resultCount; i++)
                            {
                                // The square root of |z|² * para² is |z| * para. For z = 3 + 4i
                                // and para = 2 this gives 10.
                                values[1][i] = Math.Sqrt(values[1][i] * para);
                            }
                        }
                    }
                    else if (y == DisplayFormatY.RealImaginary)
                    {
                    }
                    else if (y == DisplayFormatY.MagPhase)
                    {
                        // The pairs are rewritten in place: the even slot gets |z|² and the odd
                        // slot gets the phase in degrees. Both are read from the pair before it is
                        // overwritten.
                        for (int i = 0; i < values[1].Length - 1; i += 2)
                        {
                            double d = values[1][i];
                            double e = values[1][i + 1];

                            double tempMagSq = d * d + e * e;
                            double tempPhase = Math.Atan2(e, d);

                            values[1][i] = tempMagSq;
                            values[1][i + 1] = tempPhase / Math.PI * 180;
                        }

                        // The same root rules as for Mag are applied to the even slots only, so
                        // the phases in the odd slots are kept.
                        if (spectrumType == _SpectrumScalingType.PowerSpectrum
                            || spectrumType == _SpectrumScalingType.AmplitudeSpectrum
                            || spectrumType == _SpectrumScalingType.PowerESD
                            || spectrumType == _SpectrumScalingType.PowerPSD)
                        {
                            for (int i = 0; i < values[1].Length; i += 2)
                            {
                                values[1][i] = Math.Pow(values[1][i] * para, 0.25);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < values[1].Length; i += 2)
                            {
                                values[1][i] = Math.Sqrt(values[1][i] * para);
                            }
                        }
                    }
                }
                else if (nvhType == _NVHType.THDF || nvhType == _NVHType.THDN)
                {
                    // THDF and THDN ignore the scaling type: para is 1 and power is 10, so dB
                    // means 10 * log10 of a squared magnitude.
                    power = 10;
                    para = 1;
                    if (y == DisplayFormatY.dBMag)
                    {
                        // With nSignalType 3 the data is one real value per line, so each value is
                        // squared on its own instead of being merged with a neighbour.
                        if (this.sigProperties.nSignalType == 3)
                        {
                            for (int i = 0; i < values[1].Length; i++, resultCount++)
                            {
                                // 清除NaN数据
                                if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                {
                                    values[1][resultCount] = -400;
                                }
                                else
                                {
                                    values[1][resultCount] = (values[1][i] * values[1][i]);
                                }
                            }
                        }
                        else
                        {
                            // Pairs are merged into |z|². The i + 1 guard stops a lone last
                            // element from reading past the end of the array.
                            for (int i = 0; i < values[1].Length; i += 2, resultCount++)
                            {
                                // 清除NaN数据
                                if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                {
                                    values[1][resultCount] = -400;
                                }
                                else
                                {
                                    if (i + 1 < values[1].Length)
                                        values[1][resultCount] = (values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1]);
                                }
                            }
                        }

                        // The squared magnitudes become dB. Values near zero or NaN become -400,
                        // and for example a real 0.1 gives 0.01 and then -20 + br.
                        for (int i = 0; i < resultCount; i++)
                        {
                            if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon) || double.IsNaN(values[1][i]))
                            {
                                values[1][i] = -400;
                            }
                            else
                            {
                                values[1][i] = power * ((values[1][i] == 0.0) ? 0 : Math.Log10(values[1][i] * para)) + br;
                            }
                        }
                    }
                    else if (y == DisplayFormatY.Mag || y == DisplayFormatY.LogMag)
                    {
                        // For single real values, sqrt(v * v) is |v|. For pairs, 3 + 4i gives 5.
                        if (this.sigProperties.nSignalType == 3)
                        {
                            for (int i = 0, index = 0; i < values[1].Length - 1; i++, index++)
                            {
                                values[1][index] = Math.Sqrt(values[1][i] * values[1][i]);
                            }
                        }
                        else
                        {
                            for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                            {
                                values[1][index] = Math.Sqrt((values[1][i] * values[1][i]) + (values[1][i + 1] * values[1][i + 1]));
                            }
                        }
                    }
                    else if (y == DisplayFormatY.Real)
                    {
                        if (this.sigProperties.nSignalType == 3)
                        {
                            for (int i = 0, index = 0; i < values[1].Length; i++, index++)
                            {
                                values[1][index] = values[1][i];
                            }
                        }
                        else
                        {
                            for (int i = 0, index = 0; i < values[1].Length; i += 2, index++)
                            {
                                values[1][index] = values[1][i];
                            }
                        }
                    }
                    else if (y == DisplayFormatY.Imaginary)
                    {
                        for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                        {
                            values[1][index] = values[1][i + 1];
                        }
                    }
                    else if (y == DisplayFormatY.Phase)
                    {
                        // Phase is not computed for nSignalType 101, and those values are returned
                        // unchanged.
                        if (this.sigProperties.nSignalType != 101)
                        {
                            double radToDeg = 180 / Math.PI;
                            for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                            {
                                double d = values[1][i];
                                double e = values[1][i + 1];
                                double v = Math.Atan2(e, d);
                                values[1][index] = v * radToDeg;
                            }
                        }
                    }
                    else if (y == DisplayFormatY.UnwrapPhase)
                    {
                        double radToDeg = 180 / Math.PI;
                        double pi2 = 2 * Math.PI;

                        double real = values[1][0];
                        double imag = values[1][1];
                        double phase = Math.Atan2(imag, real);
                        double prevPhase = phase;
                        values[1][resultCount++] = phase * radToDeg;

                        for (int i = 2; i < values[1].Length - 1; i += 2)
                        {
                            real = values[1][i];
                            imag = values[1][i + 1];
                            phase = Math.Atan2(imag, real);
                            prevPhase = phase - (Math.Floor((phase - prevPhase) / pi2 + 0.5) * pi2);

                            values[1][resultCount] = prevPhase * radToDeg;
                            resultCount++;
                        }
                    }
                    else if (y == DisplayFormatY.RealImaginary)
                    {
                    }
                    else if (y == DisplayFormatY.MagPhase || y == DisplayFormatY.LogMagPhase)
                    {
                        // Unlike the THA and TOA MagPhase paths, the even slot gets |z| here, not
                        // |z|², and no para is applied.
                        for (int i = 0; i < values[1].Length - 1; i += 2)
                        {
                            double d = values[1][i];
                            double e = values[1][i + 1];

                            double tempMag = Math.Sqrt((d * d) + (e * e));
                            double tempPhase = Math.Atan2(e, d);

                            values[1][i] = tempMag;
                            values[1][i + 1] = tempPhase / Math.PI * 180;
                        }
                    }
                    else if (y == DisplayFormatY.dBMagPhase)
                    {
                        // The dB magnitudes are built in a separate array sized to the x axis,
                        // because the phase loop below still needs the original real parts in the
                        // even slots. values[0] needs at least as many entries as there are pairs
                        // in values[1].
                        double[] valR = new double[values[0].Length];
                        for (int i = 0, index = 0; i < values[1].Length; i += 2, index++)
                        {
                            // 清除NaN数据
                            if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                            {
                                valR[index] = -400;
                            }
                            else
                            {
                                if (i + 1 < values[1].Length)
                                    valR[index] = (values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1]);
                            }
                        }

                        for (int i = 0; i < valR.Length; i++)
                        {
                            if (Math.Abs(valR[i]) <= Math.Abs(double.Epsilon) || double.IsNaN(valR[i]))
                            {
                                valR[i] = -400;
                            }
                            else
                            {
                                valR[i] = power * ((valR[i] == 0.0) ? 0 : Math.Log10(valR[i] * para)) + br;
                            }
                        }

                        // The phases go into the odd slots first, while the even slots still hold
                        // the real parts that Atan2 needs.
                        for (int i = 0; i < values[1].Length - 1; i += 2)
                        {
                            double d = values[1][i];
                            double e = values[1][i + 1];

                            double tempPhase = Math.Atan2(e, d);

                            values[1][i + 1] = tempPhase / Math.PI * 180;
                        }

                        // Only now are the even slots overwritten with the dB magnitudes, giving
                        // dB/phase pairs.
                        for (int i = 0; i < valR.Length; i++)
                        {
                            values[1][i * 2] = valR[i];
                        }
                    }
                    else if (df == DisplayFormat.RealImaginary)
                    {
                        // The real parts are moved into values[0] and the imaginary parts into the
                        // front of values[1], so both arrays now hold y data.
                        for (int i = 0; i < values[1].Length - 1; i += 2)
                        {
                            values[0][i / 2] = values[1][i];
                            values[1][i / 2] = values[1][i + 1];

                            // Slots past the middle of values[1] are set to NaN once their pair
                            // has been read.
                            if (i > values[1].Length / 2)
                            {
                                values[1][i] = double.NaN;
                                values[1][i + 1] = double.NaN;
                            }
                        }
                    }
                }
                else if (nvhType == _NVHType.TOA || nvhType == _NVHType.HFTOA)
                {
                    // For TOA and HFTOA, power is always 10 and para is not squared. It is applied
                    // once to |z|², so for z = 3 + 4i and para = 1 the dB value is 10 * log10(25)
                    // ≈ 13.98.
                    para = 1;
                    power = 10;
                    switch (spectrumType)
                    {
                        case _SpectrumScalingType.RMS:
                            para = 1;
                            power = 10;
                            break;
                        case _SpectrumScalingType.PowerSpectrum:
                            para = 2;
                            power = 10;
                            break;
                        case _SpectrumScalingType.PeakPeakPower:
                            para = 8;
                            power = 10;
                            break;
                        case _SpectrumScalingType.AmplitudeSpectrum:
                            para = 1;
                            power = 10;
                            break;
                        case _SpectrumScalingType.PSD:
                        case _SpectrumScalingType.PowerPSD:
                            para = (dAmplitudeFactor * dAmplitudeFactor) / dEnergyFactor * n / dSampleRate;
                            power = 10;
                            break;
                        case _SpectrumScalingType.ESD:
                        case _SpectrumScalingType.PowerESD:
                            para = (dAmplitudeFactor * dAmplitudeFactor) / dEnergyFactor * n / dSampleRate * n * n / dSampleRate;
                            power = 10;
                            break;
                        default:
                            para = 1;
                            power = 10;
                            break;
                    }

                    // Pairs are compacted into |z|² at the front before the log is taken. The tail
                    // of the array keeps the input values.
                    if (y == DisplayFormatY.dBMag)
                    {
                        for (int i = 0; i < values[1].Length - 1; i += 2, resultCount++)
                        {
                            values[1][resultCount] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                        }

                        for (int i = 0; i < resultCount; i++)
                        {
                            values[1][i] = power * ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i] * para)) + br;
                        }
                    }
                    else if (y == DisplayFormatY.Mag || y == DisplayFormatY.LogMag)
                    {
                        for (int i = 0; i < values[1].Length - 1; i += 2, resultCount++)
                        {
                            values[1][resultCount] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                        }

                        // The scaling type decides the output: PSD and ESD give |z|² * para, power
                        // types give sqrt(|z|² * para), and AmplitudeSpectrum gives |z|.
                        switch (spectrumType)
                        {
                            case _SpectrumScalingType.RMS:
                                break;
                            case _SpectrumScalingType.PSD:
                            case _SpectrumScalingType.ESD:
                                for (int i = 0; i < resultCount; i++)
                                {
                                    values[1][i] = values[1][i] * para;
                                }
                                break;
                            case _SpectrumScalingType.PowerESD:
                            case _SpectrumScalingType.PowerPSD:
                                for (int i = 0; i < resultCount; i++)
                                {
                                    values[1][i] = Math.Sqrt(values[1][i] * para);
                                }
                                break;
                            case _SpectrumScalingType.PowerSpectrum:
                            case _SpectrumScalingType.PeakPeakPower:
                                for (int i = 0; i < resultCount; i++)
                                {
                                    values[1][i] = Math.Sqrt(values[1][i] * para);
                                }
                                break;
                            case _SpectrumScalingType.AmplitudeSpectrum:
                                for (int i = 0; i < resultCount; i++)
                                {
                                    values[1][i] = Math.Sqrt(values[1][i]);
                                }
                                break;
                        }
                    }
                    else if (y == DisplayFormatY.Real)
                    {
                        for (int i = 0, index = 0; i < values[1].Length; i += 2, index++)
                        {
                            values[1][index] = values[1][i];
                        }
                    }
                    else if (y == DisplayFormatY.Imaginary)
                    {
                        for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                        {
                            values[1][index] = values[1][i + 1];
                        }
                    }
                    else if (y == DisplayFormatY.Phase)
                    {
                        // Same degree conversion as the THA phase path, with the Atan2 result kept
                        // in -180 to 180.
                        for (int i = 0, index = 0; i < values[1].Length - 1; i += 2, index++)
                        {
                            values[1][index] = Math.Atan2(values[1][i + 1], values[1][i]) * 180 / Math.PI;
                        }
                    }
                    else if (y == DisplayFormatY.UnwrapPhase)
                    {
                        // Same unwrapping as above. It reads the first pair directly, so at least
                        // two elements are needed.
                        double radToDeg = 180 / Math.PI;
                        double pi2 = 2 * Math.PI;

                        double real = values[1][0];
                        double imag = values[1][1];
                        double phase = Math.Atan2(imag, real);
                        double prevPhase = phase;
                        values[1][resultCount++] = phase * radToDeg;

                        for (int i = 2; i < values[1].Length - 1; i += 2)
                        {
                            real = values[1][i];
                            imag = values[1][i + 1];
                            phase = Math.Atan2(imag, real);
                            prevPhase = phase - (Math.Floor((phase - prevPhase) / pi2 + 0.5) * pi2);

                            values[1][resultCount] = prevPhase * radToDeg;
                            resultCount++;
                        }
                    }
                    else if (y == DisplayFormatY.RealImaginary)
                    {
                    }
                    else if (y == DisplayFormatY.MagPhase)
                    {
                        // The even slots get |z|² and the odd slots get the phase in degrees. The
                        // scaling switch below then adjusts only the even slots.
                        for (int i = 0; i < values[1].Length - 1; i += 2)
                        {
                            double d = values[1][i];
                            double e = values[1][i + 1];

                            double tempMagSq = (d * d) + (e * e);
                            double tempPhase = Math.Atan2(e, d);

                            values[1][i] = tempMagSq;
                            values[1][i + 1] = tempPhase / Math.PI * 180;
                        }

                        switch (spectrumType)
                        {
                            case _SpectrumScalingType.RMS:
                                break;
                            case _SpectrumScalingType.PowerSpectrum:
                            case _SpectrumScalingType.PeakPeakPower:
                                for (int i = 0; i < values[1].Length; i += 2)
                                {
                                    values[1][i] = Math.Sqrt(values[1][i] * para);
                                }
                                break;
                            case _SpectrumScalingType.PSD:
                            case _SpectrumScalingType.ESD:
                                for (int i = 0; i < values[1].Length; i += 2)
                                {
                                    values[1][i] = values[1][i] * para;
                                }
                                break;
                            case _SpectrumScalingType.PowerESD:
                            case _SpectrumScalingType.PowerPSD:
                                for (int i = 0; i < values[1].Length; i += 2)
                                {
                                    values[1][i] = Math.Sqrt(values[1][i] * para);
                                }
                                break;
                            case _SpectrumScalingType.AmplitudeSpectrum:
                                for (int i = 0; i < values[1].Length; i += 2)
                                {
                                    values[1][i] = Math.Sqrt(values[1][i]);
                                }
                                break;
                        }
                    }

                    // The peak is taken over the whole of values[1], including any uncompacted
                    // tail. An empty array makes Min throw.
                    double minY = values[1].Min();
                    double maxY = values[1].Max();

                    float minValue = (float)Math.Abs(minY);
                    float maxValue = (float)Math.Abs(maxY);
                    // The extreme with the larger absolute value is stored as the overall peak. A
                    // minimum of -30 and a maximum of 12 store -30. The comparison uses float
                    // copies, but the stored value is the double.
                    this.sigProperties.overallPeak = minValue > maxValue ? minY : maxY;
                }

                // 直方图不再计算A计权和SLM计权
                double histSum = 0;
                // This runs after the NVH-specific conversion and applies to any signal in this
                // branch that is flagged as a histogram.
                if (Properties.isHistogram || Properties.isSLMHistogram)
                {
                    switch (y)
                    {
                        // Cumulativ
                        case DisplayFormatY.HistCumulative:
                            // Cumulative percentages: counts [1, 3] give a total of 4 and results
                            // [25, 100]. A total that is zero or negative leaves the counts
                            // unchanged.
                            double sum = 0.0;
                            for (int i = 0; i < values[1].Length; i++)
                            {
                                histSum += values[1][i];
                            }

                            if (histSum > 0)
                            {
                                for (int i = 0; i < values[1].Length; i++)
                                {
                                    sum += values[1][i] / histSum * 100;
                                    values[1][i] = sum;
                                }
                            }

                            break;

                        // 频率统计
                        case DisplayFormatY.HistFreq:
                            break;

                        // Each bin becomes its percentage of the total, so [2, 6] gives [25, 75].
                        // The x values are then shifted by a dB offset taken from the x quantity's
                        // reference.
                        case DisplayFormatY.HistNormalized:
                            for (int i = 0; i < values[1].Length; i++)
                            {
                                histSum += values[1][i];
                            }

                            if (histSum > 0)
                            {
                                for (int i = 0; i < values[1].Length; i++)
                                {
                                    values[1][i] = values[1][i] / histSum * 100;
                                }
                            }

                            float dBRefForHist = 1;
                            // This replaces any br found for the y axis. A reference of 0.001
                            // shifts every x value by +60, and a reference at or below 1e-10
                            // shifts it by the earlier br instead.
                            dBRefForHist = SensitivityController.GetSelecteddBRef(this.GetQuantity(0));
                            if (Math.Abs(dBRefForHist) > 0.0000000001)
                            {
                                br = -20 * Math.Log10(dBRefForHist);
                            }

                            for (int i = 0; i < values[0].Length; i++)
                            {
                                values[0][i] = values[0][i] + br;
                            }

                            break;
                    }
                }
            }
            else if (nvhType == _NVHType.TTO || nvhType == _NVHType.HFTO)
            {
                // TTO and HFTO use 20 * log10. para is always 1 here, because only the narrow-band
                // branch changes it.
                power = 20;
                if (y == DisplayFormatY.dBMag)
                {
                    for (int i = 0; i < values[1].Length; i++)
                    {
                        if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                        {
                            values[1][i] = -400;
                        }
                        else
                        {
                            // Values at or below double.Epsilon become -400 before the log, so
                            // zeros do not produce negative infinity.
                            values[1][i] = power * Math.Log10(values[1][i] * para) + br;
                        }
                    }
                }
                else if (y == DisplayFormatY.Mag || y == DisplayFormatY.LogMag)
                {
                    // With para fixed at 1, Mag and LogMag leave the values as they are.
                    for (int i = 0; i < values[1].Length; i++)
                    {
                        values[1][i] = values[1][i] * para;
                    }
                }
            }
            else
            {
                // Octave data from NONE or TIME signals is left unconverted.
                if (nOctaveType > 0 && (Properties.nvhType == _NVHType.NONE || Properties.nvhType == _NVHType.TIME))
                {
                    return;
                }

                double overall1, overall2;
                // The two overall values from the weighting are appended to the end of values[1].
                // values[0] is not extended, so values[1] ends up two entries longer than the x
                // axis.
                this.CalculateWeightValue(weight, values, out overall1, out overall2, sds);
                // A new array is needed because arrays cannot grow. The original values are
                // copied, and the two overalls fill the last two slots.
                int length = values[1].Length + 2;
                double[] extendedValues = new double[length];
                Array.Copy(values[1], extendedValues, length - 2);
                extendedValues[length - 2] = overall1;
                extendedValues[length - 1] = overall2;
                values[1] = extendedValues;
                resultCount = values[1].Length;

                // SLM signals skip the dB conversion and keep their values.
                if (y == DisplayFormatY.dBMag)
                {
                    if (!Properties.isSLMSignal)
                    {
                        for (int i = 0; i < resultCount; i++)
                        {
                            // Octave values are treated as power quantities: v = 1e-4 gives -40 +
                            // br, and a zero gives br.
                            values[1][i] = ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i])) * 10 + br;
                        }
                    }
                }
                else if (y == DisplayFormatY.Mag || y == DisplayFormatY.LogMag)
                {
                    // Only AmplitudeSpectrum takes a square root. Other scalings keep the band
                    // values and overalls as they are.
                    if (spectrumType == _SpectrumScalingType.AmplitudeSpectrum)
                    {
                        for (int i = 0; i < resultCount; i++)
                        {
                            values[1][i] = Math.Sqrt(values[1][i]);
                        }
                    }
                }
                else if (y == DisplayFormatY.Phons || y == DisplayFormatY.Sones)
                {
                    // Loudness is computed per band from the dB level. Bands that
                    // FindLoudnessParamForFreq cannot match are dropped, so the output may hold
                    // fewer points than the input.
                    double specificLoudness, correction, exponent, threshold, loudnessLevel;
                    double result = double.NaN;
                    List<double> frequencies = new List<double>();
                    List<double> results = new List<double>();

                    for (int i = 0; i < resultCount; i++)
                    {
                        // All entries, including the two appended overalls, are first turned into
                        // dB with 10 * log10 + br.
                        values[1][i] = ((values[1][i] == 0) ? 0.0 : Math.Log10(values[1][i])) * 10 + br;
                    }

                    for (int i = 0; i < values[0].Length; i++)
                    {
                        // Band frequencies are multiplied by the x-axis factor before the
                        // parameter lookup, but the unscaled frequency is the one kept in the
                        // output.
                        double frequency = values[0][i] * Properties.CurFactorX;
                        if (this.FindLoudnessParamForFreq(frequency, out exponent, out correction, out threshold))
                        {
                            // The specific loudness comes from the band's dB level, the looked-up
                            // correction, threshold and exponent, and the constants in the
                            // formula.
                            specificLoudness = Math.Pow(0.4 * Math.Pow(10, (values[1][i] + correction) / 10 - 9), exponent)
                                - Math.Pow(0.4 * Math.Pow(10, (threshold + correction) / 10 - 9), exponent) + 0.005076;
                            // The loudness level is 40 * log10 of the specific loudness plus 94,
                            // so a specific loudness of 1 gives 94.
                            loudnessLevel = 40 * Math.Log10(specificLoudness) + 94;
                            if (y == DisplayFormatY.Sones)
                            {
                                // Between 40 and 100 sones double every 10 phons, so 60 gives 2 ^
                                // 2 = 4. Otherwise (level / 40) ^ 2.86 - 0.005 applies, and a
                                // negative level gives NaN.
                                if (loudnessLevel >= 40 && loudnessLevel <= 100)
                                {
                                    result = Math.Pow(2, (loudnessLevel - 40) / 10);
                                }
                                else if (loudnessLevel >= 0)
                                {
                                    result = Math.Pow(loudnessLevel / 40, 2.86) - 0.005;
                                }
                                else
                                {
                                    result = double.NaN;
                                }
                            }
                            else if (y == DisplayFormatY.Phons)
                            {
                                // Phons outside 0 to 100 are stored as NaN, so the point keeps its
                                // place in the output.
                                if (loudnessLevel < 0 || loudnessLevel > 100)
                                {
                                    result = double.NaN;
                                }
                                else
                                {
                                    result = loudnessLevel;
                                }
                            }

                            // A frequency and its result are added together, so the two lists stay
                            // aligned for every matched band.
                            frequencies.Add(values[0][i]);
                            results.Add(result);
                        }
                    }

                    int valueLength = values[1].Length;
                    // The two overall dB values are appended after the band results when values[1]
                    // has more than two entries. results then holds two more entries than
                    // frequencies.
                    if (valueLength > 2)
                    {
                        results.Add(values[1][valueLength - 2]);
                        results.Add(values[1][valueLength - 1]);
                    }

                    // Both arrays are replaced, so the caller sees only the matched bands and,
                    // after them, the appended overalls.
                    values[0] = frequencies.ToArray();
                    values[1] = results.ToArray();
                }
            }
        }
        #endregion // Method          
    }
}
