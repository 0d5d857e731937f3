/*
 * Holds the spectrum, window, averaging and filter settings of a frequency signal and copies them
 * when the object is cloned. Clone creates an empty instance and passes it to CopyTo. CopyTo lets
 * the base class copy the shared fields first and then adds this class's own fields, so an
 * override further down must call base.CopyTo in the same way. The properties only read the public
 * fields, and those fields stay writable.
 */
using System;
using Common;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// Signal properties of a frequency signal: spectrum, window, averaging and filter settings.
    /// An octaveType above 0 marks an octave spectrum, 0 a linear FFT spectrum.
    /// </summary>
    [Serializable]
    public class FrequencyDomainSignalProperties : SignalProperties
    {
        public _AmplitudeScaling amplitudeScaling;
        public double amplitudeFactor;
        public double energyFactor;
        public SpectrumAverageMode averageMode;
        public int numberOfAverages;
        public float expConstant;
        public NVHFilterType filterType;
        public float cutValue;
        public float cutWidth;
        public float filterRollOff;
        public float filterLowerRollOff;
        public float filterUpperRollOff;
        public int octaveType;
        public _SpectrumFormat spectrumFormat;
        public _WindowType windowType;
        public WindowCorrectionMode windowCorrectionMode;
        public double dampingFactor;
        public double windowStartTime;
        public double windowDurationTime;
        public double dampingRatio;
        public double resonantFrequency;

        public _AmplitudeScaling AmplitudeScaling
        {
            get { return amplitudeScaling; }
        }

        public SpectrumAverageMode SpectrumAverageMode
        {
            get { return averageMode; }
        }

        public NVHFilterType FilterType
        {
            get { return filterType; }
        }

        public _SpectrumFormat SpectrumFormat
        {
            get { return spectrumFormat; }
        }

        public _WindowType WindowType
        {
            get { return windowType; }
        }

        public WindowCorrectionMode WindowCorrectionMode
        {
            get { return windowCorrectionMode; }
        }

        /// <summary>
        /// weightingType is not one of the fields declared here, so this class's CopyTo does not
        /// copy it.
        /// </summary>
        public _AcousticWeighting WeightingType
        {
            get { return weightingType; }
        }

        /// <summary>
        /// A spectrum frame holds one point per line.
        /// </summary>
        public ulong NumberOfLines
        {
            get { return blockSize; }
        }

        /// <summary>
        /// Calls the base copy first, then adds the frequency-domain fields.
        /// </summary>
        protected override void CopyTo(SignalProperties bro)
        {
            base.CopyTo(bro);
            // bro must be a FrequencyDomainSignalProperties or a subclass. Otherwise the as cast
            // yields null and the first assignment below throws a NullReferenceException.
            FrequencyDomainSignalProperties fp = bro as FrequencyDomainSignalProperties;
            // All 21 fields declared in this class are copied here. A field added above must also
            // be added to this list, or clones will keep its default value.
            fp.amplitudeScaling = this.amplitudeScaling;
            fp.amplitudeFactor = this.amplitudeFactor;
            fp.energyFactor = this.energyFactor;
            fp.averageMode = this.averageMode;
            fp.numberOfAverages = this.numberOfAverages;
            fp.expConstant = this.expConstant;
            fp.filterType = this.filterType;
            fp.cutValue = this.cutValue;
            fp.cutWidth = this.cutWidth;
            fp.filterRollOff = this.filterRollOff;
            fp.filterLowerRollOff = this.filterLowerRollOff;
            fp.filterUpperRollOff = this.filterUpperRollOff;
            fp.octaveType = this.octaveType;
            fp.spectrumFormat = this.spectrumFormat;
            fp.windowType = this.windowType;
            fp.windowCorrectionMode = this.windowCorrectionMode;
            fp.dampingFactor = this.dampingFactor;
            fp.windowStartTime = this.windowStartTime;
            fp.windowDurationTime = this.windowDurationTime;
            fp.dampingRatio = this.dampingRatio;
            fp.resonantFrequency = this.resonantFrequency;
        }

        public override object Clone()
        {
            // Because this creates a FrequencyDomainSignalProperties, a subclass that does not
            // override Clone gets back an object of this type, without its own fields.
            FrequencyDomainSignalProperties bro = new FrequencyDomainSignalProperties();
            this.CopyTo(bro);
            return bro;
        }
    }
}
