/*
 * Holds a quantity's default settings (unit, unit index, rank, dimension array, data type, type
 * size and measurement-quantity name) and its links to successors, a predecessor, quantity groups
 * and measurement quantities. Every link is a plain reference behind a get/set property. The two
 * Add methods append to their lists through the base AddChildInstance helper and set no reverse
 * link on the added object. ImportFormDSPStruct and ExportToDSPStruct carry only the name, the
 * data type and the rank to or from an AoQuantityDSP struct. Every other default stays untouched
 * by that round trip.
 */
using System;
using System.Collections.Generic;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoQuantity : AsamBaseEntity
    {
        /// <summary>
        /// The `new` modifier hides the base constant, so code that reads AoQuantity.BID gets 11.
        /// </summary>
        public new const long BID = 11;

        protected List<AoQuantity> successors = null;
        protected AoUnit defaultUnit = null;
        protected long defaultRank = 0;
        protected long[] defaultDimension = null;
        protected _DataType defaultDatatype = _DataType.DT_UNKNOWN;
        protected long defaultTypeSize = 0;
        protected string defaultMqName = null;
        protected AoQuantity predecessor = null;
        protected List<AoQuantityGroup> groups = null;
        protected List<AoMeasurementQuantity> measurementQuantities = null;

        protected List<UInt64> meaQuantityIDs = null;
        /// <summary>
        /// DefaultUnitIndex exposes this field apart from the DefaultUnit reference, so the two
        /// agree only when a caller sets both.
        /// </summary>
        protected UInt64 defaultUnitId;

        public List<AoQuantity> Successors
        {
            get { return successors; }
            set { successors = value; }
        }

        public AoUnit DefaultUnit
        {
            get { return defaultUnit; }
            set { defaultUnit = value; }
        }
        public long DefaultRank
        {
            get { return defaultRank; }
            set { defaultRank = value; }
        }
        public long[] DefaultDimension
        {
            get { return defaultDimension; }
            set { defaultDimension = value; }
        }
        public _DataType DefaultDatatype
        {
            get { return defaultDatatype; }
            set { defaultDatatype = value; }
        }
        public long DefaultTypeSize
        {
            get { return defaultTypeSize; }
            set { defaultTypeSize = value; }
        }
        public string DefaultMqName
        {
            get { return defaultMqName; }
            set { defaultMqName = value; }
        }
        public UInt64 DefaultUnitIndex
        {
            get { return defaultUnitId; }
            set { defaultUnitId = value; }
        }
        public AoQuantity Predecessor
        {
            get { return predecessor; }
            set { predecessor = value; }
        }
        public List<AoQuantityGroup> Groups
        {
            get { return groups; }
            set { groups = value; }
        }
        public List<AoMeasurementQuantity> MeasurementQuantities
        {
            get { return measurementQuantities; }
            set { measurementQuantities = value; }
        }
        public void AddQuantityGroup(AoQuantityGroup quantitygroup)
        {
            // The list is passed by ref so the base helper can assign the field, which starts out
            // null.
            AddChildInstance(ref groups, quantitygroup);
        }
        public void AddMeasurementQuantities(AoMeasurementQuantity mq)
        {
            // Only the forward list changes here; the measurement quantity is not given a link
            // back to this quantity.
            AddChildInstance<AoMeasurementQuantity>(ref measurementQuantities, mq);
        }
        public virtual void ImportFormDSPStruct(AoQuantityDSP quandsp)
        {
            Name = quandsp.name;
            // A C# cast from int to an enum does not check the range, so an unknown code is kept
            // as its raw number.
            DefaultDatatype = (_DataType)quandsp.default_datatype;
            DefaultRank = quandsp.default_rank;
        }
        public virtual void ExportToDSPStruct(ref AoQuantityDSP quandsp)
        {
            quandsp.name = Name;
            quandsp.default_datatype = (int)DefaultDatatype;
            // Rank is narrowed from long to int, so a rank above int.MaxValue does not survive
            // export unchanged.
            quandsp.default_rank = (int)DefaultRank;
        }
        public override string ToString()
        {
            // Returns DefaultMqName rather than Name, so the text is null when no
            // measurement-quantity name was set.
            return DefaultMqName;
        }
    }
}
