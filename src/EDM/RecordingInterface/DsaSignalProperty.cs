/*
 * DSASignalProperty holds a set of public test and analysis values; Clone makes a new instance and
 * has CopyTo fill it field by field.
 */
using System;
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
    [Serializable]
    public class DSASignalProperty : PropertyGlobalizedObject, ICloneable
    {
        public string testName;
        public DateTime testLastSavedTime;
        public double elapsedTime;
        public int totalFrameNumber;
        public double outputPeak;
        public int frequencyIndex;
        public string blocksizeLine;
        public int windowTypeIndex;
        public int overlapRatioIndex;
        public int averageMode;
        public int averageNumber;
        public double rpmTacho2;
        public double rpmTacho1;

        /// <summary>
        /// Copies all thirteen fields declared here into bro, and does nothing when bro is null.
        /// Because it is virtual and protected, a subclass can override it to copy its own fields
        /// too and call this base version.
        /// </summary>
        protected virtual void CopyTo(DSASignalProperty bro)
        {
            if (bro != null)
            {
                bro.testName = this.testName;
                bro.testLastSavedTime = this.testLastSavedTime;
                bro.elapsedTime = this.elapsedTime;
                bro.totalFrameNumber = this.totalFrameNumber;
                bro.outputPeak = this.outputPeak;
                bro.frequencyIndex = this.frequencyIndex;
                bro.blocksizeLine = this.blocksizeLine;
                bro.windowTypeIndex = this.windowTypeIndex;
                bro.overlapRatioIndex = this.overlapRatioIndex;
                bro.averageMode = this.averageMode;
                bro.averageNumber = this.averageNumber;
                bro.rpmTacho2 = this.rpmTacho2;
                bro.rpmTacho1 = this.rpmTacho1;
            }
        }

        /// <summary>
        /// Constructs a plain DSASignalProperty, so a subclass that needs a copy of its own type
        /// must override Clone as well as CopyTo.
        /// </summary>
        public virtual object Clone()
        {
            DSASignalProperty obj = new DSASignalProperty();
            this.CopyTo(obj);
            return obj;
        }
    }
}
