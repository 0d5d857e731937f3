/*
 * Models a sub-test node with a parent test, a list of measurements, and the raw parent and
 * measurement IDs that XML loading reads. The internal Add methods route loaded objects by ID. A
 * submatrix or measurement quantity goes to the measurement with the matching Id, and a local
 * column goes to the submatrix with its SubmatrixId or, when that is 0, to an index into the first
 * measurement's submatrices. An external component goes to every local column with its Id. All of
 * these walk Measurements and its nested lists with foreach, so a null list on the path throws a
 * NullReferenceException. SaveToXML writes the parent Id and the measurement ID list; LoadFromXML
 * reads them back as IDs only and creates no objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    public class AoSubTest : AoTestAbstract
    {
        new public const long BID = 2;

        protected AoTestAbstract m_parent = null;           // Reverse attribute for Tests and SubTests

        protected List<AoMeasurement> m_measurements = null;// Inverse

        /// <summary>
        /// Only LoadFromXML fills parentId and measurementIds; no member shown here turns them back
        /// into object links.
        /// </summary>
        protected UInt64 parentId;
        protected List<UInt64> measurementIds = null;

        public AoTestAbstract ParentTest
        {
            get { return m_parent; }
            set
            {
                m_parent = value;
            }
        }
        public List<AoMeasurement> Measurements
        {
            get { return m_measurements; }
            // A null value is ignored, so the list cannot be cleared through this property.
            set
            {
                if (value != null)
                {
                    m_measurements = value;
                }
            }
        }

        internal bool AddSubmatrix(AoSubmatrix submatrix)
        {
            // The first measurement whose Id equals MeasurementId decides the result; the method
            // returns false when none matches.
            foreach (AoMeasurement measurement in Measurements)
            {
                if (submatrix.MeasurementId == measurement.Id)
                {
                    return measurement.AddSubmatrices(submatrix);
                }
            }
            return false;
        }

        internal bool AddLocalColumn(AoLocalColumn localColumn)
        {
            // A SubmatrixId of 0 counts as "no id", so the column is placed by SubmatrixIndex
            // instead.
            if (localColumn.SubmatrixId != 0)
            {
                foreach (AoMeasurement measurement in Measurements)
                {
                    foreach (AoSubmatrix submatrix in measurement.Submatrices)
                    {
                        if (submatrix.Id == localColumn.SubmatrixId)
                        {
                            return submatrix.AddLocalColumns(localColumn);
                        }
                    }
                }
            }
            else if (localColumn.SubmatrixIndex >= 0)
            {
                // The index fallback looks only at the first measurement: with two submatrices,
                // index 1 picks the second, while index 2 fails the Count check and returns false.
                AoMeasurement measurement = null;
                if (Measurements != null && Measurements.Count > 0)
                {
                    measurement = Measurements[0];
                }
                if (measurement != null && measurement.Submatrices != null && measurement.Submatrices.Count > localColumn.SubmatrixIndex)
                {
                    AoSubmatrix submatrix = measurement.Submatrices[localColumn.SubmatrixIndex];
                    return submatrix.AddLocalColumns(localColumn);
                }
            }
            return false;
        }

        //Added later after comp is created.
        //Comp should be created when attach comp to localColumn is possible
        internal bool AddExternalComponent(AoExternalComponent comp)
        {
            // The search does not stop at a match, so every local column with that Id gets the
            // component, and the method returns false in every case.
            foreach (AoMeasurement measurement in Measurements)
            {
                foreach (AoSubmatrix submatrix in measurement.Submatrices)
                {
                    foreach (AoLocalColumn localColumn in submatrix.LocalColumns)
                    {
                        if (comp.LocalColumnID == localColumn.Id)
                        {
                            localColumn.ExternalComponent = comp;
                        }
                    }
                }
            }
            return false;
        }

        internal bool AddMeaQuantity(AoMeasurementQuantity meaQuantity)
        {
            // The first measurement with a matching Id takes the quantity, and its result is
            // returned; the method returns false when none matches.
            foreach (AoMeasurement measurement in Measurements)
            {
                if (meaQuantity.MeasurementId == measurement.Id)
                {
                    return measurement.AddMeasurementQuantities(meaQuantity);
                }
            }
            return false;
        }

        public void AddMeasurements(AoMeasurement measurement)
        {
            // Test is set only when the helper accepts the measurement, so a rejected one keeps
            // its earlier test.
            if (AddChildInstance(ref m_measurements, measurement))
                measurement.Test = this;
        }

        public void AddMeasurements(List<AoMeasurement> measurements)
        {
            // Each element goes through the single-item overload, so each one gets the same
            // accept-then-link handling.
            foreach (AoMeasurement measurement in measurements)
                AddMeasurements(measurement);
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            // Reads m_parent.Id directly, so saving throws when no parent test was assigned.
            Utils.AddChild(node, CommonConstant.Test, m_parent.Id, false);
            Utils.AddChild(node, CommonConstant.Measurements, BuildIDListString(m_measurements), false);
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            String idlist = String.Empty;
            // When the Measurements element is missing or empty, idlist stays empty and
            // measurementIds keeps its previous value, null for a new object.
            Utils.ReadChild<String>(node, CommonConstant.Measurements, NamespacePrefix, NsMgr, ref idlist);
            if (!String.IsNullOrEmpty(idlist))
            {
                measurementIds = ParseIDListString(idlist);
            }
            Utils.ReadChild<UInt64>(node, CommonConstant.Test, NamespacePrefix, NsMgr, ref parentId);
        }
    }
}
