/*
 * Wraps another ISignal for ASCII export. It reports a fixed shape (two dimensions, real data, one
 * frame of 1024 points) and turns the X and Y units into labels. GetExportLabel maps dimension 0
 * to UnitX and dimension 1 to UnitY, passing each through GetDisplayLabel and FormatLabel.
 * GetLabel uses that result and also writes it back into the signal's unit properties. GetYLabel
 * wraps the Y label in a list, GetUnit resolves display units per dimension, and SetUnit does
 * nothing.
 */
using System;
using System.Collections.Generic;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    /// <summary>
    /// ASCII  
    /// </summary>
    public class ASCIISignal : CommonSignal
    {
        public ASCIISignal(ISignal signal, bool bShallow)
            : base(signal, bShallow)
        {

        }      

        /// <summary>
        /// GetLabel
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public override string GetLabel(int dimension)
        {
            // Assigns the formatted label to sigProperties.xUnit or yUnit before returning it.
            // Later reads of those fields therefore see the label, not the raw unit. Dimensions
            // other than 0 and 1 return null and change nothing.
            string result = GetExportLabel(dimension);

            if (0 == dimension)
            {
                return (sigProperties.xUnit = result);
            }
            else if (1 == dimension)
            {
                return (sigProperties.yUnit = result);
            }
            return null;
        }

        /// <summary>
        /// GetExportLabel
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public override string GetExportLabel(int dimension)
        {
            string label = null;
            if (0 == dimension)
            {
                label = GetDisplayLabel(Properties.UnitX);                
            }
            else if (1 == dimension)
            {
                label = GetDisplayLabel(Properties.UnitY);
            }
            // For a dimension other than 0 or 1, label stays null and is still passed to
            // FormatLabel together with that dimension.
            return FormatLabel(label, dimension);
        }

        public override List<string> GetYLabel()
        {
            // Only one Y axis exists, so the list always has exactly one entry.
            return new List<string> { GetExportLabel(1) };
        }

        /// <summary>
        /// GetUnit
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public override string GetUnit(int dimension)
        {
            if (0 == dimension)
            {
                // The dimension index is passed along so the base method can pick the unit for
                // that axis.
                return GetDisplayUnit(Properties.UnitX, 0);
            }
            else if (1 == dimension)
            {
                return GetDisplayUnit(Properties.UnitY, 1);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Unit
        /// </summary>
        /// <param name="dimension"></param>
        /// <param name="unitName"></param>
        /// <param name="factor"></param>
        /// <param name="offset"></param>
        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
        }


        protected override string GetDisplayUnit(string unit, int dimension)
        {
            // Only delegates to the base implementation.
            return base.GetDisplayUnit(unit, dimension);
        }


        #region Implemented property

        protected override string InternalGetSignalName()
        {
            return "signal";
        }

        protected override ulong InternalGetDimension()
        {
            return 2;
        }

        protected override bool InternalIsComplexData()
        {
            return false;
        }

        protected override ulong InternalGetFrameCount()
        {
            return 1;
        }

        /// <summary>
        /// Constant 1024, like the constant frame count of 1 and dimension of 2 above.
        /// </summary>
        protected override ulong InternalGetFrameSize()
        {
            return 1024;
        }

        protected override EDM.RecordingInterface.SignalType InternalGetSignalType()
        {
            // Returns the inherited signalType field.
            return this.signalType;
        }

        #endregion

        public override bool Export(RecordingType type, string savePath)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
