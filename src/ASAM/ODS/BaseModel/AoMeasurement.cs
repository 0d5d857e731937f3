/*
 * Represents one measurement that groups its submatrices and measurement quantities, links to its
 * test, units under test, sequences and equipment, and records begin and end times. Children are
 * added through AddChildInstance, and only when that accepts the item does the code set the
 * child's back reference or ask the other object to register this measurement. The list setters
 * for submatrices and quantities also set each item's Measurement, while the other list setters
 * store the list as given. XML loading restores only the two times; saving also writes the test id
 * and id lists for quantities and submatrices.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;
using System.ComponentModel;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// An AoMeasurement element collects all AoMeasurementQuantity objects for the complete measurement
    /// </summary>
    [Serializable]
    public class AoMeasurement : AsamBaseEntity
    {
        /// <summary>
        /// Type id of measurement entities.
        /// </summary>
        public const long BID = 3;

       

        /// <summary>
        /// Child collections start as null; the Add methods pass them by reference to
        /// AddChildInstance.
        /// </summary>
        protected List<AoSubmatrix> submatrices = null;
        protected List<AoUnitUnderTestAbstract> unitsUnderTests = null;
        protected List<AoTestSequenceAbstract> sequences = null;
        protected List<AoTestEquipmentAbstract> equipments = null;

        /// <summary>
        /// Both times default to the moment of construction and keep it when the XML has no start
        /// or end entry.
        /// </summary>
        protected DateTime measurementBegin = DateTime.Now;
        protected DateTime measurementEnd = DateTime.Now;

        /// <summary>
        /// An AoTest Element represents one instance of a class of all similar tests.Each test is performed on one or more UnitUnderTest using one or more TestSequence and TestEquipment objects. 
        /// 采用相关联的具体对象
        /// </summary>
        protected AoTestAbstract test = null;

        //Channels: Collection of measurement quantities

        protected List<AoMeasurementQuantity> measurementQuantities = null;

        /// <summary>
        /// These attributes only affect how a property grid shows the member, not its behavior.
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Parent Test")]
        [Description("Data's in this signal")]
        public AoTestAbstract Test { get { return test; } set { test = value; } }
        public List<AoMeasurementQuantity> MeasurementQuantities
        {
            get
            {
                return measurementQuantities;
            }
            set
            {
                measurementQuantities = value;
                // Each quantity in the new list gets this measurement as its parent; quantities in
                // the replaced list keep their old reference.
                if (measurementQuantities != null)
                {
                    foreach (var item in measurementQuantities)
                    {
                        item.Measurement = this;
                    }
                }
              
            }
        }

        public List<AoSubmatrix> Submatrices
        {
            get { return submatrices; }
            set
            {
                submatrices = value;
                // Each submatrix in the new list gets this measurement as its parent.
                if (submatrices != null)
                {
                    foreach (var item in submatrices)
                    {
                        item.Measurement = this;
                    }
                }
            }
        }

        /// <summary>
        /// These three setters store the list without linking the items back to this measurement.
        /// </summary>
        public List<AoUnitUnderTestAbstract> UUTs { get { return unitsUnderTests; } set { unitsUnderTests = value; } }
        public List<AoTestSequenceAbstract> Sequences { get { return sequences; } set { sequences = value; } }
        public List<AoTestEquipmentAbstract> Equipments { get { return equipments; } set { equipments = value; } }

        public DateTime MeasurementBegin { get { return measurementBegin; } set { measurementBegin = value; } }
        public DateTime MeasurementEnd { get { return measurementEnd; } set { measurementEnd = value; } }

        public bool AddSubmatrices(AoSubmatrix sub)
        {
            // The back reference is set only when AddChildInstance accepts the submatrix, and the
            // result tells the caller whether it was added.
            if (AddChildInstance<AoSubmatrix>(ref submatrices, sub))
            {
                sub.Measurement = this;
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public bool AddMeasurementQuantities(AoMeasurementQuantity mq)
        {
            if (AddChildInstance<AoMeasurementQuantity>(ref measurementQuantities, mq))
            {
                mq.Measurement = this;
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool AddMeasurementQuantities(List<AoMeasurementQuantity> mqs)
        {
            // Null input returns false. Every item is tried even after one fails, and the result
            // is true only if all were added: three items with one rejected leave all at 1 and
            // return false, while an empty list returns true.
            if (mqs == null)
            {
                return false;
            }
            else
            {
                int all = mqs.Count;
                bool isOk = false;
                foreach (var item in mqs)
                {
                    isOk = AddMeasurementQuantities(item);
                    if (isOk)
                    {
                        all--;
                    }
                }
                return all == 0;
            }
        }
        public void AddUnitUnderTests(AoUnitUnderTestAbstract unitsUnderTest)
        {
            // On success the unit under test also records this measurement through its
            // AddMeasurements, giving a two-way link.
            if (AddChildInstance<AoUnitUnderTestAbstract>(ref unitsUnderTests, unitsUnderTest))
                unitsUnderTest.AddMeasurements(this);
        }
        public void AddTestSequences(AoTestSequenceAbstract sequence)
        {
            if (AddChildInstance<AoTestSequenceAbstract>(ref sequences, sequence))
                sequence.AddMeasurements(this);
        }
        /// <summary>
        /// Same two-way link, through the equipment's AddMeasurement.
        /// </summary>
        public void AddTestEquipment(AoTestEquipmentAbstract equipment)
        {
            if (AddChildInstance<AoTestEquipmentAbstract>(ref equipments, equipment))
                equipment.AddMeasurement(this);
        }
        public override void LoadFromXML(XmlNode node)
        {
            // Loads the shared entity fields first; the test, quantities and submatrices are not
            // restored by this method.
            base.LoadFromXML(node);
            
            string tmpStr = string.Empty;
            Utils.ReadChild(node, CommonConstant.StartTime, NamespacePrefix, NsMgr, ref tmpStr);
           
            // The start time is parsed from the ODS date string only when one was read.
            if (!string.IsNullOrEmpty(tmpStr))
            {
                measurementBegin = TimeString.ParseODSDataString(tmpStr);
                // Clearing the buffer keeps the start string from being parsed as the end time if
                // the EndTime read leaves it untouched.
                tmpStr = string.Empty;
            }
            Utils.ReadChild(node, CommonConstant.EndTime, NamespacePrefix, NsMgr, ref tmpStr);
            if (!string.IsNullOrEmpty(tmpStr))
            {
                measurementEnd = TimeString.ParseODSDataString(tmpStr);
                tmpStr = string.Empty;
            }
        }
        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            Utils.AddChild(node, CommonConstant.StartTime,
                     TimeString.BuildODSDateString(measurementBegin), false);
            Utils.AddChild(node, CommonConstant.EndTime,
                    TimeString.BuildODSDateString(measurementEnd), false);

            // Test must be set, since its Id is read without a null check; quantities and
            // submatrices are written as id list strings.
            Utils.AddChild(node, CommonConstant.SubTest, Test.Id, false);
            Utils.AddChild(node, CommonConstant.MeaQuantities, BuildIDListString(measurementQuantities), false);
            Utils.AddChild(node, CommonConstant.Submatrices, BuildIDListString(submatrices), false);


        }
    }
}
