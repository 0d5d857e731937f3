/*
 * Forms the shared base for recording readers. It keeps the recording being read and an optional
 * file stream, and it turns signal-based frame requests into calls on the abstract generic
 * GetFrame. It also exposes the export status held by a CommonRecording. Its static helpers rework
 * a frame in place: values[1] holds the data and is rewritten, and values[0] is read only as
 * frequencies for weighting. They convert raw spectra to dB, magnitude, real, imaginary or phase
 * according to NVH type, scaling quantity and display format, or append weighting totals, and
 * ScaleFrameData applies a gain and offset. Recording must be set before the export-status
 * properties are read, and Close releases the stream.
 */
using System;
using System.IO;
using EDM.RecordingInterface;
using Common;

namespace EDM.Recording
{
    /// <summary>
    /// Derived readers supply the three Read overloads and the four generic GetFrame overloads;
    /// this base gives them the shared fileStream and recording fields, the signal-based forwarding
    /// and the close logic.
    /// </summary>
    public abstract class CommonRecordingReader : IRecordingReader
    {
        #region ERecordingReader成员
        public abstract bool Read(IRecording recording);
        public abstract bool Read(string recordingPath);
        public abstract bool Read(Stream recordingStream);
        public abstract T[][] GetFrame<T>(
            int signalIndex, int frameIndex,
            DisplayFormat format, ZAxisQuantity zQtt);
        public abstract T[][] GetFrame<T>(int signalIndex, int frameIndex);
        /// <summary>
        /// The range overloads take a start and an end frame index; how the end bound is treated is
        /// left to each derived reader.
        /// </summary>
        public abstract T[][] GetFrame<T>(
            int signalIndex, int startFrameIndex, int endFrameIndex,
            DisplayFormat format, ZAxisQuantity zQtt);
        public abstract T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex);
        /// <summary>
        /// Reads the callback from the current recording through an as-cast, so recording must be a
        /// CommonRecording; any other IRecording, or null, makes the member access throw
        /// NullReferenceException.
        /// </summary>
        protected Action<ExportStatus> DelExportStatus
        {
            get
            {
                return (recording as CommonRecording).delExportStatus;
            }
        }
        /// <summary>
        /// Same precondition as DelExportStatus; the status is fetched from the recording on every
        /// read rather than cached in the reader.
        /// </summary>
        protected ExportStatus ExportStatus
        {
            get
            {
                return (recording as CommonRecording).exportStatus;
            }
        }
        /// <summary>
        /// Gets or sets the protected recording field directly with no checks; the export-status
        /// properties read whatever was stored last.
        /// </summary>
        public virtual IRecording Recording
        {
            get
            {
                return recording;
            }
            set
            {
                recording = value;
            }
        }
        /// <summary>
        /// Unpacks the signal for the generic overload with T as double: SignalIndex is converted
        /// to int, and the signal's own display format and z-axis quantity are passed along, so the
        /// derived reader receives the signal's display settings.
        /// </summary>
        public virtual double[][] GetFrame(ISignal signal, int frameIndex)
        {
            return GetFrame<double>(
                (int)signal.SignalIndex,
                frameIndex,
                signal.DisplayFormat,
                signal.ZAxisQuantity);
        }
        /// <summary>
        /// Range form of the above: both frame bounds are passed through unchanged alongside the
        /// same signal settings.
        /// </summary>
        public virtual double[][] GetFrame(ISignal signal, int startFrameIndex, int endFrameIndex)
        {
            return GetFrame<double>(
                (int)signal.SignalIndex,
                startFrameIndex, endFrameIndex,
                signal.DisplayFormat,
                signal.ZAxisQuantity);
        }
        public virtual double[][] GetArbitaryFrame(
            ISignal signal, long startOffset, long blocksize)
        {
            return null;
        }
        /// <summary>
        /// Releases the stream through the overridable CloseReader and reports true whether or not
        /// a stream was open.
        /// </summary>
        public virtual bool Close()
        {
            CloseReader();

            return true;
        }
        #endregion

        #region 附属方法
        /// <summary>
        /// Closes and disposes the stream, then clears the field so a second Close finds null and
        /// does nothing; derived readers can override this to release further resources.
        /// </summary>
        protected virtual void CloseReader()
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
        }
        /// <summary>
        /// Unpacks the frequency-domain properties for the private overload: NVH type, sampling
        /// rate, amplitude and energy factors, octave type, sound-pressure flag and weighting type,
        /// together with the caller's FFT length.
        /// </summary>
        internal static bool CalculateFrameData
            (double[][] values, DisplayFormat dataType,
            FrequencyDomainSignalProperties freqProperty, int fftLength)
        {
            return
                CalculateFrameData
                (values, dataType,
                freqProperty.nvhType, fftLength, freqProperty.samplingRate,
                freqProperty.amplitudeFactor, freqProperty.energyFactor,
                freqProperty.octaveType,
                freqProperty.isSoundPressure,
                freqProperty.weightingType);
        }
        /// <summary>
        /// Rewrites values[1] in place and returns false only when values is null, true otherwise.
        /// Branches that read values[1] as interleaved real/imaginary pairs write one result per
        /// pair into the front of the array and count them in resultIndex. The array keeps its
        /// length, so entries from resultIndex onward keep their earlier contents. The weighting
        /// branch instead replaces values[1] with a longer array.
        /// </summary>
        private static bool CalculateFrameData
            (
            double[][] values,
            DisplayFormat dataType,
            _NVHType nvhType,
            int fftLength,
            double sampleRate,
            double amplitudeFactor,
            double energyFactor,
            int octaveType,
            bool isSoundPressure,
            _AcousticWeighting weightingType)

        {
            //normal
            if (values == null)
            {
                //no calculation
                return false;
            }
            // prepare
            if (amplitudeFactor == 0) amplitudeFactor = 1;
            // The energy factor is a divisor, and the amplitude factor is squared into the scale.
            // A zero in either is therefore replaced by 1, which leaves the scale unaffected
            // instead of dividing by zero or zeroing every bin.
            if (energyFactor == 0) energyFactor = 1;

            // Defaults for any case that leaves them untouched: a linear scale of 1 and a 10·log10
            // dB conversion.
            double scaleLinearFactor = 1.0;
            double scaleLogFactor = 10.0;
            int i;
            // Counts the outputs written when complex pairs are compacted to one value each; for 8
            // entries (4 pairs) it ends at 4.
            int resultIndex = 0;

            DisplayFormatX dataTypeX;
            DisplayFormatY dataTypeY;
            _SpectrumScalingType qtt;
            // Splits the combined display format; the Y format and the scaling quantity qtt select
            // every conversion below.
            CommonRecording.GetFormat(out dataTypeX, out dataTypeY, out qtt, dataType);

            // Calculate value
            if (octaveType == 0)
            {
                //octave
                switch (nvhType)
                {
                    // Reached only when octaveType is 0. SOUND and VIBR treat values[1] as one
                    // real value per bin, not as complex pairs.
                    case _NVHType.SOUND:
                    case _NVHType.VIBR:
                        {
                            #region linear scale factor
                            // PowerSpectraValue only doubles the value. The complex quantities
                            // scale by amplitudeFactor² / energyFactor × fftLength / sampleRate,
                            // and all other quantities keep the factor of 1.
                            switch (qtt)
                            {
                                case _SpectrumScalingType.PowerSpectraValue:
                                    scaleLinearFactor = 2;
                                    break;
                                // Example: amplitudeFactor 2, energyFactor 1, fftLength 1024 and
                                // sampleRate 2048 give 4 / 1 × 1024 / 2048 = 2.
                                case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                case _SpectrumScalingType.FFTOrder_Complex:
                                    scaleLinearFactor = amplitudeFactor;
                                    scaleLinearFactor *= scaleLinearFactor;
                                    scaleLinearFactor /= energyFactor;
                                    scaleLinearFactor *= fftLength;
                                    scaleLinearFactor /= sampleRate;
                                    break;
                                // Same base as the cross-power case, then multiplied again by
                                // fftLength² × 2 / sampleRate; with the numbers above, 2 × (1024 ×
                                // 1024 × 2 / 2048) = 2 × 1024 = 2048.
                                case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                case _SpectrumScalingType.AutoPowerSpectra:
                                    scaleLinearFactor = amplitudeFactor;
                                    scaleLinearFactor *= scaleLinearFactor;
                                    scaleLinearFactor /= energyFactor;
                                    scaleLinearFactor *= fftLength;
                                    scaleLinearFactor /= sampleRate;
                                    // fftLength * fftLength * 2 is computed in double before the
                                    // division, so large lengths do not overflow.
                                    scaleLinearFactor *= (double)fftLength * fftLength * 2 / sampleRate;
                                    break;
                                default:
                                    break;
                            }
                            #endregion
                            #region pretreat data (dBMag)
                            // dB output is 10·log10 of the scaled value, with the sound-pressure
                            // offset added.
                            if (dataTypeY == DisplayFormatY.dBMag)
                            {
                                // 如果是声压信号，则需要加上94
                                double soundbase = 0.0;
                                if (isSoundPressure) soundbase = 94.0;
                                //dB Mag
                                for (i = 0; i < values[1].Length; i++)
                                {
                                    // Log10 of zero is negative infinity, so values no larger in
                                    // size than double.Epsilon, the smallest positive double, are
                                    // written as 0 instead of being converted.
                                    if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                    {
                                        values[1][i] = 0;
                                    }
                                    else
                                    {
                                        // Example: value 0.001 with scale 2 on a sound-pressure
                                        // signal gives 10 × log10(0.002) + 94 ≈ −26.99 + 94 =
                                        // 67.01.
                                        values[1][i] =
                                            scaleLogFactor * Math.Log10(values[1][i] * scaleLinearFactor) + soundbase;
                                    }
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Mag ||
                                    dataTypeY == DisplayFormatY.LogMag)// same as MAG
                            {
                                // Magnitude output: the four power-type quantities are
                                // square-rooted after scaling, and all others are only multiplied
                                // by the scale.
                                switch (qtt)
                                {
                                    case _SpectrumScalingType.PowerSpectraValue:
                                    case _SpectrumScalingType.Autospectrum:
                                    case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                    case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                        // Example: value 8 with scale 2 becomes sqrt(16) = 4.
                                        for (i = 0; i < values[1].Length; i++)
                                        {
                                            values[1][i] =
                                                Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                    default:
                                        for (i = 0; i < values[1].Length; i++)
                                        {
                                            // With the default factor of 1 the value is left
                                            // unchanged.
                                            values[1][i] = values[1][i] * scaleLinearFactor;
                                        }
                                        break;
                                }
                            }
                            #endregion
                        }
                        break;
                    // MIL and VUEQ apply no linear scale and change values only for dB output,
                    // using 20·log10 of the raw value.
                    case _NVHType.MIL:
                    case _NVHType.VUEQ:
                        {
                            #region calculate
                            scaleLogFactor = 20.0;
                            //
                            // dB Mag
                            if (dataTypeY == DisplayFormatY.dBMag)
                            {
                                for (i = 0; i < values[1].Length; i++)
                                {
                                    // Example: 0.1 becomes 20 × log10(0.1) = −20.
                                    values[1][i] = scaleLogFactor * Math.Log10(values[1][i]);
                                }
                            }
                            #endregion
                        }
                        break;
                    // Order and harmonic cuts hold values[1] as interleaved real/imaginary pairs.
                    // Every output format except RealImaginary and MagPhase compacts each pair to
                    // one value at resultIndex.
                    case _NVHType.ORDER_CUTS:
                    case _NVHType.HARMONIC_CUTS:
                        {
                            #region 'Order/Harmonic Cuts
                            // The scale is squared after this switch and the magnitude below is
                            // squared too, so 5·log10(|z|²·f²) works out to 10·log10(|z|·f).
                            scaleLogFactor = 5.0;
                            switch (qtt)
                            {
                                case _SpectrumScalingType.FFTOrder:
                                    scaleLinearFactor = 1.0;
                                    break;
                                case _SpectrumScalingType.Autospectrum:
                                    scaleLinearFactor = 1.0;
                                    break;
                                case _SpectrumScalingType.PowerSpectraValue:
                                    scaleLinearFactor = 2.0;
                                    break;
                                case _SpectrumScalingType.FFTOrder_Complex:
                                case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                    // Same complex base as SOUND/VIBR: amplitudeFactor² /
                                    // energyFactor × fftLength / sampleRate.
                                    scaleLinearFactor = amplitudeFactor;
                                    scaleLinearFactor *= scaleLinearFactor;
                                    scaleLinearFactor /= energyFactor;
                                    scaleLinearFactor *= fftLength;
                                    scaleLinearFactor /= sampleRate;
                                    break;
                                case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                case _SpectrumScalingType.AutoPowerSpectra:
                                    scaleLinearFactor = amplitudeFactor;
                                    scaleLinearFactor *= scaleLinearFactor;
                                    scaleLinearFactor /= energyFactor;
                                    scaleLinearFactor *= fftLength;
                                    scaleLinearFactor /= sampleRate;
                                    // Unlike the SOUND/VIBR case there is no extra factor of 2.
                                    // With amplitudeFactor 2, energyFactor 1, fftLength 1024 and
                                    // sampleRate 2048 the factor is 2 × 512 = 1024, which the
                                    // squaring that follows turns into 1048576.
                                    scaleLinearFactor *= (double)fftLength * fftLength / sampleRate;
                                    break;
                                default:
                                    break;
                            }
                            //factor
                            scaleLinearFactor *= scaleLinearFactor;
                            // dB Mag 
                            if (dataTypeY == DisplayFormatY.dBMag)
                            {
                                //ToMag
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // Each pair (re, im) becomes re² + im² at resultIndex. This
                                    // works in place because resultIndex is i / 2, never beyond
                                    // the slot being read. The scale used afterwards has already
                                    // been squared.
                                    values[1][resultIndex] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                                }
                                //TodB
                                for (i = 0; i < resultIndex; i++)
                                {
                                    // Example: re 3 and im 4 give 25; with scale 1 the result is 5
                                    // × log10(25) ≈ 6.99.
                                    values[1][i] =
                                        scaleLogFactor * Math.Log10(values[1][i] * scaleLinearFactor);
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Real)
                            {
                                //Real
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // Keeps the real part of each pair, so [1, 2, 3, 4] starts [1,
                                    // 3] with resultIndex 2.
                                    values[1][resultIndex] = values[1][i];
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Imaginary)
                            {
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // Keeps the imaginary part of each pair, so [1, 2, 3, 4]
                                    // starts [2, 4].
                                    values[1][resultIndex] = values[1][i + 1];
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Phase)
                            {
                                double re;
                                double im;
                                double angle;
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    re = values[1][i];
                                    im = values[1][i + 1];
                                    // Atan2 returns radians from −π to π, which are converted to
                                    // degrees; re 0 and im 1 give 90.
                                    angle = Math.Atan2(im, re);
                                    values[1][resultIndex] = angle * 180.0 / Math.PI;
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Mag ||
                                    dataTypeY == DisplayFormatY.LogMag)// same as MAG
                            {
                                //Mag
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // Squared magnitude first; which root is taken depends on the
                                    // quantity below.
                                    values[1][resultIndex] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                                }
                                switch (qtt)
                                {
                                    case _SpectrumScalingType.PowerSpectraValue:
                                    case _SpectrumScalingType.Autospectrum:
                                    case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                    case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                        for (i = 0; i < resultIndex; i++)
                                        {
                                            // Because the scale was squared, the fourth root gives
                                            // sqrt(|z| × f); re 3, im 4 and scale 1 give 25^0.25 ≈
                                            // 2.236.
                                            values[1][i] = Math.Pow((values[1][i] * scaleLinearFactor), 0.25);
                                        }
                                        break;
                                    default:
                                        for (i = 0; i < resultIndex; i++)
                                        {
                                            // Other quantities take the square root, which gives
                                            // |z| × scale; re 3, im 4 and scale 1 give 5.
                                            values[1][i] = Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.RealImaginary)
                            {
                                // Do nothing
                            }
                            else if (dataTypeY == DisplayFormatY.MagPhase)
                            {
                                double re;
                                double im;
                                double resultMag;
                                double resultPhase;
                                //Mag Phase
                                for (i = 0; i < values[1].Length; i += 2)
                                {
                                    // MagPhase keeps both slots of each pair: the even index gets
                                    // re² + im² and the odd index the phase in degrees. No
                                    // compaction happens, so resultIndex stays 0.
                                    re = values[1][i];
                                    im = values[1][i + 1];
                                    resultMag = re * re + im * im;
                                    resultPhase = Math.Atan2(im, re);
                                    values[1][i] = resultMag;
                                    values[1][i + 1] = resultPhase / Math.PI * 180.0;
                                }
                                switch (qtt)
                                {
                                    case _SpectrumScalingType.PowerSpectraValue:
                                    case _SpectrumScalingType.Autospectrum:
                                    case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                    case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                        for (i = 0; i < values[1].Length; i += 2)
                                        {
                                            // The magnitude slots at even indices get the same
                                            // fourth root or square root as the Mag format; phase
                                            // slots are left as written.
                                            values[1][i] = Math.Pow(values[1][i] * scaleLinearFactor, 0.25);
                                        }
                                        break;
                                    default:
                                        for (i = 0; i < values[1].Length; i += 2)
                                        {
                                            values[1][i] = Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                }
                            }
                            #endregion
                        }
                        break;
                    // Order and harmonic tracking: values[1] again holds complex pairs, with
                    // 10·log10 dB and the sound-pressure offset as in SOUND/VIBR, and the scale is
                    // not squared.
                    case _NVHType.ORDER_TIME:
                    case _NVHType.HARMONIC_TIME:
                        {
                            #region Order/Harmonic Tracking
                            scaleLinearFactor = 1.0;
                            scaleLogFactor = 10.0;
                            //'Order/Harmonic Tracking
                            // Order Qtt
                            fftLength *= 2;
                            // Both fftLength and sampleRate are doubled, so their ratio is
                            // unchanged but fftLength² / sampleRate doubles; 1024 and 2048 become
                            // 2048 and 4096.
                            sampleRate *= 2;
                            switch (qtt)
                            {
                                case _SpectrumScalingType.FFTOrder:
                                    scaleLinearFactor = 1;
                                    scaleLogFactor = 10.0;
                                    break;
                                case _SpectrumScalingType.PowerSpectraValue:
                                    scaleLinearFactor = 2;
                                    scaleLogFactor = 10.0;
                                    break;
                                case _SpectrumScalingType.Autospectrum:
                                    scaleLinearFactor = 1;
                                    scaleLogFactor = 10.0;
                                    break;
                                case _SpectrumScalingType.FFTOrder_Complex:
                                case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                    scaleLinearFactor = amplitudeFactor;
                                    scaleLinearFactor *= scaleLinearFactor;
                                    scaleLinearFactor /= energyFactor;
                                    scaleLinearFactor *= fftLength;
                                    scaleLinearFactor /= sampleRate;
                                    scaleLogFactor = 10.0;
                                    break;
                                case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                case _SpectrumScalingType.AutoPowerSpectra:
                                    scaleLinearFactor = amplitudeFactor;
                                    scaleLinearFactor *= scaleLinearFactor;
                                    scaleLinearFactor /= energyFactor;
                                    scaleLinearFactor *= fftLength;
                                    scaleLinearFactor /= sampleRate;
                                    // Example with the doubled 2048 and 4096, amplitudeFactor 2
                                    // and energyFactor 1: base 4 × 2048 / 4096 = 2, then × 2048 ×
                                    // 2048 / 4096 = 1024, giving 2048.
                                    scaleLinearFactor *= (double)fftLength * fftLength / sampleRate;
                                    scaleLogFactor = 10.0;
                                    break;
                                default:
                                    scaleLinearFactor = 1;
                                    scaleLogFactor = 10.0;
                                    break;
                            }
                            //Order Data Type
                            if (dataTypeY == DisplayFormatY.dBMag)
                            {
                                double soundbase = 0.0;
                                if (isSoundPressure) soundbase = 94.0;
                                //ToMag
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    values[1][resultIndex] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                                }
                                //TodB
                                for (i = 0; i < resultIndex; i++)
                                {
                                    // Example: re 3 and im 4 give 25; with scale 2 and no
                                    // sound-pressure offset the result is 10 × log10(50) ≈ 16.99.
                                    values[1][i] =
                                        scaleLogFactor * Math.Log10(values[1][i] * scaleLinearFactor) + soundbase;
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Mag ||
                                     dataTypeY == DisplayFormatY.LogMag)// same as MAG
                            {
                                //ToMag
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    values[1][resultIndex] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                                }
                                // The squared magnitude is finished per quantity; FFTOrder and
                                // quantities not listed keep re² + im² unchanged.
                                switch (qtt)
                                {
                                    case _SpectrumScalingType.FFTOrder:
                                        break;
                                    case _SpectrumScalingType.FFTOrder_Complex:
                                    case _SpectrumScalingType.AutoPowerSpectra:
                                        for (i = 0; i < resultIndex; i++)
                                        {
                                            // These quantities are multiplied by the scale with no
                                            // root taken.
                                            values[1][i] = values[1][i] * scaleLinearFactor;
                                        }
                                        break;
                                    case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                    case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                        for (i = 0; i < resultIndex; i++)
                                        {
                                            values[1][i] = Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                    case _SpectrumScalingType.PowerSpectraValue://PowerSpectraValue
                                        for (i = 0; i < resultIndex; i++)
                                        {
                                            // Example: 25 with scale 2 becomes sqrt(50) ≈ 7.07.
                                            values[1][i] = Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                    case _SpectrumScalingType.Autospectrum:
                                        for (i = 0; i < resultIndex; i++)
                                        {
                                            // Autospectrum takes the plain square root without the
                                            // scale, so re 3 and im 4 give 5.
                                            values[1][i] = Math.Sqrt(values[1][i]);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Real)
                            {
                                //Real
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    values[1][resultIndex] = values[1][i];
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Imaginary)
                            {
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    values[1][resultIndex] = values[1][i + 1];
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Phase)
                            {
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // Degrees from Atan2(im, re); re −1 and im 0 give 180.
                                    values[1][resultIndex] = Math.Atan2(values[1][i + 1], values[1][i]) * 180.0 / Math.PI;
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.RealImaginary)
                            {
                                // Do nothing
                            }
                            else if (dataTypeY == DisplayFormatY.MagPhase)
                            {
                                double re;
                                double im;
                                double resultMag;
                                double resultPhase;
                                //Mag Phase
                                for (i = 0; i < values[1].Length; i += 2)
                                {
                                    // In-place magnitude and phase as in the cuts branch; the
                                    // magnitude slots are then finished by the same per-quantity
                                    // rules as the Mag format of this branch.
                                    re = values[1][i];
                                    im = values[1][i + 1];
                                    resultMag = re * re + im * im;
                                    resultPhase = Math.Atan2(im, re);
                                    values[1][i] = resultMag;
                                    values[1][i + 1] = resultPhase / Math.PI * 180.0;
                                }
                                switch (qtt)
                                {
                                    case _SpectrumScalingType.FFTOrder:
                                        break;
                                    case _SpectrumScalingType.PowerSpectraValue://PowerSpectraValue
                                        for (i = 0; i < values[1].Length; i += 2)
                                        {
                                            values[1][i] = Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                    case _SpectrumScalingType.Autospectrum:
                                        for (i = 0; i < values[1].Length; i += 2)
                                        {
                                            values[1][i] = Math.Sqrt(values[1][i]);
                                        }
                                        break;
                                    case _SpectrumScalingType.FFTOrder_Complex:
                                    case _SpectrumScalingType.AutoPowerSpectra:
                                        for (i = 0; i < values[1].Length; i += 2)
                                        {
                                            values[1][i] = values[1][i] * scaleLinearFactor;
                                        }
                                        break;
                                    case _SpectrumScalingType.PowerSpectralDensity_Complex:
                                    case _SpectrumScalingType.CrossPowerSpectra_Complex:
                                        for (i = 0; i < values[1].Length; i += 2)
                                        {
                                            values[1][i] = Math.Sqrt(values[1][i] * scaleLinearFactor);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }

                            #endregion
                        }
                        break;
                    // Octave pairs use a scale of 1 and 10·log10 dB with no sound-pressure offset.
                    // Unlike the other complex branches, Mag and MagPhase take sqrt(re² + im²)
                    // directly.
                    case _NVHType.MIL_OCTAVE:
                    case _NVHType.VUEQ_OCTAVE:
                        {
                            #region Octave
                            //OCT BwMag
                            scaleLinearFactor = 1.0;
                            scaleLogFactor = 10.0;
                            //
                            if (dataTypeY == DisplayFormatY.dBMag)
                            {
                                //ToMag
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // This zero test looks only at the real part, so a pair whose
                                    // real part is within double.Epsilon of 0 yields 0 even when
                                    // its imaginary part is not 0.
                                    if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                    {
                                        values[1][resultIndex] = 0;
                                    }
                                    else
                                    {
                                        values[1][resultIndex] = values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1];
                                    }
                                }
                                //TodB
                                for (i = 0; i < resultIndex; i++)
                                {
                                    // A squared magnitude of 0 is written as 0 rather than passed
                                    // to Log10, which would return negative infinity.
                                    if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                                    {
                                        values[1][i] = 0;
                                    }
                                    else
                                    {
                                        values[1][i] = scaleLogFactor * Math.Log10(values[1][i] * scaleLinearFactor);
                                    }
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Mag ||
                                     dataTypeY == DisplayFormatY.LogMag)// same as MAG
                            {
                                //ToMag
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    // Example: re 3 and im 4 give 5.
                                    values[1][resultIndex] = Math.Sqrt(values[1][i] * values[1][i] + values[1][i + 1] * values[1][i + 1]);
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Real)
                            {
                                //Real
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    values[1][resultIndex] = values[1][i];
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Imaginary)
                            {
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    values[1][resultIndex] = values[1][i + 1];
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.Phase)
                            {
                                for (i = 0; i < values[1].Length; i += 2, resultIndex++)
                                {
                                    double re = values[1][i];
                                    double im = values[1][i + 1];
                                    double angle = Math.Atan2(im, re);
                                    values[1][resultIndex] = angle * 180.0 / Math.PI;
                                }
                            }
                            else if (dataTypeY == DisplayFormatY.RealImaginary)
                            {
                                // Do nothing
                            }
                            else if (dataTypeY == DisplayFormatY.MagPhase)
                            {
                                double re;
                                double im;
                                double resultMag;
                                double resultPhase;
                                //Mag Phase
                                for (i = 0; i < values[1].Length; i += 2)
                                {
                                    re = values[1][i];
                                    im = values[1][i + 1];
                                    resultMag = Math.Sqrt(re * re + im * im);
                                    resultPhase = Math.Atan2(im, re);
                                    values[1][i] = resultMag;
                                    values[1][i + 1] = resultPhase / Math.PI * 180.0;
                                }
                            }
                            #endregion
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (nvhType == _NVHType.MIL_FRACTIONAL_OCTAVE || nvhType == _NVHType.VUEQ_FRACTIONAL_OCTAVE)
            {
                // Fractional octave types are reached only when octaveType is not 0. values[1] is
                // one real value per band, and only dB output changes it, to 20·log10 with a scale
                // still at 1.
                scaleLogFactor = 20.0;
                // dB Mag
                if (dataTypeY == DisplayFormatY.dBMag)
                {
                    for (i = 0; i < values[1].Length; i++)
                    {
                        // Values within double.Epsilon of zero become 0; otherwise, for example,
                        // 0.01 becomes 20 × log10(0.01) = −40.
                        if (Math.Abs(values[1][i]) <= Math.Abs(double.Epsilon))
                        {
                            values[1][i] = 0;
                        }
                        else
                        {
                            values[1][i] = scaleLogFactor * Math.Log10(values[1][i] * scaleLinearFactor);
                        }
                    }
                }
            }
            else
            {
                //'声功率类型
                // Calculate Weight Value
                CalculateWeightValue(weightingType, values, out double linearValue, out double weightingValue);
                // Extend Buffer
                int bufferSize = values[1].Length + 2;
                // Two slots are added after the bins: linearValue, then weightingValue, as
                // CommonSignal appends its octave totals.
                double[] newBuffer = new double[bufferSize];
                // All other NVH types with a non-zero octaveType come here. The totals are
                // computed from the original bins first, then those bins are copied unchanged to
                // the front of a buffer two entries longer.
                Array.Copy(values[1], newBuffer, bufferSize - 2);
                newBuffer[bufferSize - 2] = linearValue;
                newBuffer[bufferSize - 1] = weightingValue;
                values[1] = newBuffer;
                // resultIndex now covers the bins and both totals, so the conversions below apply
                // to the totals as well.
                resultIndex = values[1].Length;
                //dB Mag 
                if (dataTypeY == DisplayFormatY.dBMag)
                {
                    //ToMag
                    //TodB
                    for (i = 0; i < resultIndex; i++)
                    {
                        // Example: 0.0001 becomes 10 × log10(0.0001) + 94 = 54. For unweighted
                        // data the weighting slot holds NaN, and Log10 of NaN stays NaN.
                        values[1][i] = Math.Log10(values[1][i]) * 10 + 94;
                    }
                }
                else if ((dataTypeY == DisplayFormatY.Mag || dataTypeY == DisplayFormatY.LogMag) && qtt == _SpectrumScalingType.Autospectrum)
                {
                    // Only Autospectrum magnitudes are square-rooted, so 4 becomes 2; every other
                    // quantity or format leaves the values as stored.
                    for (i = 0; i < resultIndex; i++)
                    {
                        values[1][i] = Math.Sqrt(values[1][i]);
                    }
                }
            }
            // Every path, including NVH types that no case matches, ends here and reports success.
            return true;
        }
        /// <summary>
        /// 标准的频域数据处理方法
        /// </summary>
        /// <param name="values"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static bool CalculateFrameData(double[][] values, DisplayFormatY dataType)
        {
            // Only dBMag changes the data: each value becomes 10·log10(v) + 94 with no further
            // scale. The method returns false only when values is null.
            if (values == null)
            {
                return false;
            }

            switch (dataType)
            {
                //从库中获取的数据总是Mag
                case DisplayFormatY.dBMag:
                    {
                        for (int i = 0; i < values[1].Length; i++)
                        {
                            // Example: 1 becomes 94, and 0.01 becomes −20 + 94 = 74.
                            values[1][i] = 10.0 * Math.Log10(values[1][i]) + 94;
                        }
                    }
                    break;
                case DisplayFormatY.Mag:
                case DisplayFormatY.LogMag:
                default:
                    break;
            }

            return true;
        }
        /// <summary>
        /// 计算声压频谱加权数据
        /// </summary>
        /// <param name="weightingType"></param>
        /// <param name="values"></param>
        /// <param name="linearValue"></param>
        /// <param name="weightingValue"></param>
        private static void CalculateWeightValue(
            _AcousticWeighting weightingType, double[][] values,
            out double linearValue, out double weightingValue)
        {
            // Both totals start as NaN; the unweighted path overwrites only linearValue, so
            // weightingValue stays NaN there.
            linearValue = Double.NaN;
            weightingValue = Double.NaN;

            if (weightingType == _AcousticWeighting.Unweighted)
            {
                linearValue = 0;
                // The loop runs over values[0].Length while reading values[1], so values[1] must
                // be at least that long. NaN and infinite bins are skipped, so [1, NaN, 2] sums to
                // 3.
                for (int i = 0; i < values[0].Length; i++)
                {
                    if (Double.IsNaN(values[1][i]) || Double.IsInfinity(values[1][i]))
                    {
                        continue;
                    }

                    //doesn't calculate SLM
                    linearValue = linearValue + values[1][i];
                }
            }
            else
            {
                linearValue = 0;
                weightingValue = 0;
                // With a weighting, weightingValue sums the stored bins as they are, while
                // linearValue sums each bin divided by the weight factor at its frequency,
                // values[0][i].
                for (int i = 0; i < values[0].Length; i++)
                {
                    if (Double.IsNaN(values[1][i]) || Double.IsInfinity(values[1][i]))
                    {
                        continue;
                    }
                    weightingValue = weightingValue + values[1][i];
                    // Example: a bin of 0.5 whose factor is 0.25 adds 2 to linearValue and 0.5 to
                    // weightingValue.
                    linearValue = linearValue + values[1][i] / CalculateWeightFactor(values[0][i], weightingType);
                }
            }
        }
        /// <summary>
        /// 根据不同的频率计算加权值
        /// </summary>
        /// <param name="midFrequency"></param>
        /// <param name="weightingType"></param>
        /// <returns></returns>
        private static double CalculateWeightFactor(double midFrequency, _AcousticWeighting weightingType)
        {
            // Unweighted and unlisted types return 1. Each weighted case scales ir by its own
            // constant, except D, which replaces it.
            double scale = 1;
            double ir = 1e+9;
            // w is the angular frequency 2π·f, so 1000 Hz gives about 6283.19.
            double w = 2 * Math.PI * midFrequency;
            switch (weightingType)
            {
                case _AcousticWeighting.Unweighted:
                    scale = 1;
                    break;
                case _AcousticWeighting.A_Weighting:
                    // A weighting uses a w⁴ numerator over four pole terms, two of them
                    // square-rooted; because w multiplies the numerator, the factor is 0 at 0 Hz.
                    ir *= 7.39705;
                    scale = ir * w * w * w * w;
                    scale /= ((w * w) + 16744.36);
                    scale /= ((w * w) + 5.875989025e+09);
                    scale /= Math.Sqrt((w * w) + 457922.8900000001);
                    scale /= Math.Sqrt((w * w) + 2.1492496e+07);
                    // Squaring turns the amplitude response into a power ratio; each weighted case
                    // ends the same way.
                    scale *= scale;
                    break;
                case _AcousticWeighting.B_Weighting:
                    ir *= 5.99185;
                    // B uses a w³ numerator and C a w² numerator over the shared pair of pole
                    // terms that A also uses.
                    scale = ir * w * w * w;
                    scale /= (w * w + 16744.36);
                    scale /= (w * w + 5.875989025e+09);
                    scale /= Math.Sqrt(w * w + 991816.8099999999);
                    scale *= scale;
                    break;
                case _AcousticWeighting.C_Weighting:
                    ir *= 5.91797;
                    scale = ir * w * w;
                    scale /= (w * w + 16744.36);
                    scale /= (w * w + 5.875989025e+09);
                    scale *= scale;
                    break;
                case _AcousticWeighting.D_Weighting:
                    // D assigns ir outright and builds its response from w and two second-order
                    // terms under square roots.
                    ir = 91104.32;
                    scale = ir * w;
                    scale *= Math.Sqrt((4.0975e+7 - w * w) * (4.0975e+7 - w * w) + 6532 * w * (6532 * w));
                    scale /= Math.Sqrt(w * w + 3.15524169e+06);
                    scale /= Math.Sqrt(w * w + 5.312223225e+07);
                    scale /= Math.Sqrt((3.8836e+8 - w * w) * (3.8836e+8 - w * w) + 21514 * w * (21514 * w));
                    scale *= scale;
                    break;
                default:
                    break;
            }

            return scale;
        }
        /// <summary>
        /// Applies value × factor + offset in place and returns true. When value is null or there
        /// is nothing to change, it returns false and leaves the array untouched.
        /// </summary>
        public static bool ScaleFrameData(float[] value, double scaleFactor, double offset = 0, bool isSLM = false)
        {
            // Nothing to change means the scale is not usable as a gain (negative, NaN, or within
            // 1e-9 of 1) and the offset is 0; a usable scale or any non-zero offset lets the loop
            // run.
            if (!(scaleFactor >= 0 && Math.Abs(scaleFactor - 1) >= 1e-9 && !double.IsNaN(scaleFactor) || offset != 0) || value == null)
            {
                return false;
            }
            // An unusable scale falls back to 1: scaleFactor −2 with offset 3 just adds 3, while
            // scaleFactor 2 with offset 0 doubles each value.
            var factor = scaleFactor >= 0 && Math.Abs(scaleFactor - 1) >= 1e-9 && !double.IsNaN(scaleFactor) ? (float)scaleFactor : 1;
            var offsetf = (float)offset;
            for (int i = 0; i < value.Length; i++)
            {
                if (isSLM)
                {
                    // With isSLM set, indices 9, 10, 15, 16, 17, 20, 21 and 22 get the factor
                    // only, and every other index also gets the offset. Example with factor 2 and
                    // offset 3: a 5 at index 9 becomes 10, a 5 at index 0 becomes 13.
                    switch (i)
                    {
                        case 9:
                        case 10:
                        case 15:
                        case 16:
                        case 17:
                        case 20:
                        case 21:
                        case 22:
                            value[i] = value[i] * factor;
                            break;
                        default:
                            value[i] = value[i] * factor + offsetf;
                            break;
                    }
                }
                else
                {
                    value[i] = value[i] * factor + offsetf;
                }
            }

            return true;
        }
        /// <summary>
        /// Double-array form of the same operation, with the same SLM index rule and the offset
        /// added at double precision.
        /// </summary>
        public static bool ScaleFrameData(double[] value, double scaleFactor, double offset = 0, bool isSLM = false)
        {
            // Returns false for a null array, or when the scale is negative, NaN or 1 and the
            // offset is 0.
            if (!(scaleFactor >= 0 && scaleFactor != 1 && !double.IsNaN(scaleFactor) || offset != 0) || value == null)
            {
                return false;
            }
            var factor = scaleFactor >= 0 && Math.Abs(scaleFactor - 1) >= 1e-9 && !double.IsNaN(scaleFactor) ? (float)scaleFactor : 1;
            for (int i = 0; i < value.Length; i++)
            {
                if (isSLM)
                {
                    switch (i)
                    {
                        case 9:
                        case 10:
                        case 15:
                        case 16:
                        case 17:
                        case 20:
                        case 21:
                        case 22:
                            value[i] = value[i] * factor;
                            break;
                        default:
                            value[i] = value[i] * factor + offset;
                            break;
                    }
                }
                else
                {
                    value[i] = value[i] * factor + offset;
                }
            }

            return true;
        }
        #endregion

        #region 成员变量
        /// <summary>
        /// 操作的文件；可能为临时文件
        /// </summary>
        protected FileStream fileStream;
        /// <summary>
        /// 引擎变量
        /// </summary>
        protected IRecording recording;
        #endregion
    }
}
