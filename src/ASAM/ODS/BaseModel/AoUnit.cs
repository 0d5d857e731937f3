/*
 * A unit with a linear factor and offset, linked to a physical dimension and to unit groups,
 * quantities, parameters and measurement quantities. Name is overridden to read and write the
 * private label field. The physical dimension is kept three ways: as an object, as an Id and as an
 * index. The PhysDimention setter syncs the object and Id and registers this unit with the
 * dimension. The index is changed only through PhyDimentionIndex and by DSP import. Data comes
 * from an AoUnitDSP struct, with the name trimmed and the displacement factor narrowed to int, or
 * from XML, which gives factor, offset, the dimension Id and ID lists. It leaves through
 * ExportToDSPStruct and SaveToXML.
 */
using System;
using System.Collections.Generic;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoUnit : AsamBaseEntity
    {
        protected List<AoUnitGroup> groups = null;
        protected List<AoQuantity> quantities = null;
        protected List<AoParameter> paramters = null;
        protected List<AoMeasurementQuantity> measurementQuantities = null;

        protected AoPhysicalDimension physDimention = null;
        /// <summary>
        /// A DSP-side index, held apart from phyDimentionId; nothing here keeps the two in step.
        /// </summary>
        private int phyDimentionIndex = 0;
        protected double factor = 0;
        protected double offset = 0;
        /// <summary>
        /// Holds the struct's fDisplaceFactor after an int cast, so only the truncated value
        /// round-trips.
        /// </summary>
        private int reserved0 = 0;
        protected UInt64 phyDimentionId;

        /// <summary>
        /// meaQuntityIDs and parameterIDs are filled by LoadFromXML as raw IDs for later
        /// resolution.
        /// </summary>
        protected List<UInt64> meaQuntityIDs;
        protected List<UInt64> quantityIDs;
        protected List<UInt64> parameterIDs;
        private string label = null;

        public int PhyDimentionIndex
        {
            get
            {
                return phyDimentionIndex;
            }
            set
            {
                phyDimentionIndex = value;
            }
        }
        public UInt64 PhyDimentionId
        {
            get { return phyDimentionId; }
        }
        public AoPhysicalDimension PhysDimention
        {
            get { return physDimention; }
            // A null value throws on .Id after the field is already set. Each call, even with the
            // same dimension, calls AddUnits on it again.
            set
            {
                physDimention = value;
                phyDimentionId = physDimention.Id;
                physDimention.AddUnits(this);
            }
        }
        public double Factor { get { return factor; } set { factor = value; } }
        public double Offset { get { return offset; } set { offset = value; } }
        /// <summary>
        /// The base name storage is bypassed, so Name and label are the same value for a unit.
        /// </summary>
        public override string Name { get { return label; } set { label = value; } }

        public List<AoUnitGroup> Groups { get { return groups; } set { groups = value; } }
        public List<AoQuantity> Quantities { get { return quantities; } set { quantities = value; } }
        public List<AoParameter> Parameters { get { return paramters; } set { paramters = value; } }
        public List<AoMeasurementQuantity> MeasurementQuantities
        {
            get { return measurementQuantities; }
            set { measurementQuantities = value; }
        }

        public static AoUnit CreateForceUnit()
        {
            return null;
        }

        public void AddMeasurementQuantities(AoMeasurementQuantity mq)
        {
            AddChildInstance<AoMeasurementQuantity>(ref measurementQuantities, mq);
        }

        public void AddUnitGroup(AoUnitGroup group)
        {
            AddChildInstance<AoUnitGroup>(ref groups, group);
        }

        public void AddParameter(AoParameter param)
        {
            AddChildInstance<AoParameter>(ref paramters, param);
        }

        public virtual void ImportFormDSPStruct(AoUnitDSP unitdsp)
        {
            // The imported name passes through TrimUnitString before it becomes the label, so
            // export writes the trimmed form.
            label = TrimUnitString(unitdsp.name);
            phyDimentionIndex = unitdsp.phys_Dimension;
            // The cast truncates toward zero: if the factor were 2.7, reserved0 would be 2 and
            // export would write back 2.
            reserved0 = (int)unitdsp.fDisplaceFactor;
            factor = unitdsp.factor;
            offset = unitdsp.offset;
        }

        public virtual void ExportToDSPStruct(ref AoUnitDSP unitdsp)
        {
            unitdsp.name = label;
            unitdsp.phys_Dimension = phyDimentionIndex;
            unitdsp.fDisplaceFactor = reserved0;
            unitdsp.factor = factor;
            unitdsp.offset = offset;
        }

        public override void LoadFromXML(System.Xml.XmlNode node)
        {
            base.LoadFromXML(node);
            Utils.ReadChild<double>(node, CommonConstant.Factor, NamespacePrefix, NsMgr, ref factor);
            Utils.ReadChild<double>(node, CommonConstant.Offset, NamespacePrefix, NsMgr, ref offset);
            // Only the dimension's Id is read; PhysDimention stays null until other code links the
            // object.
            Utils.ReadChild<UInt64>(node, CommonConstant.PhysicalDimension, NamespacePrefix, NsMgr, ref phyDimentionId);
            string temp = string.Empty;
            // A missing or empty element leaves the ID list at its previous value.
            Utils.ReadChild<string>(node, CommonConstant.MeaQuantities, NamespacePrefix, NsMgr, ref temp);
            if (!string.IsNullOrEmpty(temp))
            {
                meaQuntityIDs = ParseIDListString(temp);
            }

            temp = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.Parameters, NamespacePrefix, NsMgr, ref temp);
            if (!string.IsNullOrEmpty(temp))
            {
                parameterIDs = ParseIDListString(temp);
            }
        }

        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);
            Utils.AddChild(node, CommonConstant.Factor, factor);
            Utils.AddChild(node, CommonConstant.Offset, offset);
            // The dimension is written only when the object is linked, so an Id that was loaded
            // but never resolved is not saved.
            if (physDimention != null)
            Utils.AddChild(node, CommonConstant.PhysicalDimension, physDimention.Id);
            // The ID list is built from the linked MeasurementQuantities objects, not from the
            // loaded meaQuntityIDs.
            Utils.AddChild(node, CommonConstant.MeaQuantities, BuildIDListString(MeasurementQuantities));
        }
    }
}
