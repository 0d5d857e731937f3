/*
 * An NVH test that treats its first child as its single measurement and routes added quantities,
 * submatrices, local columns and external components into it. The Measurement getter creates an
 * NVHMeasurement on demand, so the Add* methods and SaveToXML always get a measurement, even on a
 * fresh test. Local columns are placed by submatrix id when it is nonzero, otherwise by index.
 * External components are matched by local column id across all submatrices. Six optional string
 * fields are saved only when non-empty and are read back by element name.
 */
using ASAM.ODS.BaseModel;
using Common;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ASAM.ODS.NVH
{
    /// <summary>
    /// NVH test
    /// </summary>
    public class NVHTest : AoTest
    {
        private string partNum;
        private string serialNum;
        private string userNum;
        private string instrumentUsed;
        private string _operator;
        private string _fileName;

        public AoMeasurement Measurement
        {
            set
            {
                // Adds the measurement to the children only if it is not already there, and links
                // it back to this test. The getter always returns the first child, so a measurement
                // added after another one is not returned by Measurement.
                value.Test = this;
                // Once the list exists, the Contains check stops a repeated assignment of the same
                // instance from adding a duplicate child.
                if (m_children == null)
                {
                    m_children = new List<AsamBaseEntity>();
                    m_children.Add(value);
                }
                else if (!m_children.Contains(value))
                    m_children.Add(value);
            }
            get
            {
                // Reading Measurement on a test with no children adds a new NVHMeasurement linked
                // to this test. A getter call can therefore change m_children, and the list is
                // never empty afterwards.
                if (m_children == null || m_children.Count == 0)
                {
                    NVHMeasurement newMea = new NVHMeasurement();
                    newMea.Test = this;
                    if (m_children == null)
                        m_children = new List<AsamBaseEntity>();
                    m_children.Add(newMea);
                }
                // The as cast gives null when child 0 is not an AoMeasurement. The Add* methods
                // below treat that case as failure and return false.
                return m_children[0] as AoMeasurement;
            }
        }

        /// <summary>
        /// The result is whatever AddMeasurementQuantities returns for the measurement that the
        /// getter provides.
        /// </summary>
        internal override bool AddMeaQuantity(AoMeasurementQuantity meaQuantity)
        {
            AoMeasurement mea = Measurement;
            if (mea != null)
            {
                return mea.AddMeasurementQuantities(meaQuantity);
            }
            return false;
        }

        internal override bool AddSubmatrix(AoSubmatrix submatrix)
        {
            AoMeasurement mea = Measurement;
            if (mea != null)
            {
                return mea.AddSubmatrices(submatrix);
            }
            return false;
        }

        /// <summary>
        /// SubmatrixId takes priority. A nonzero id is matched against each submatrix's Id, and if
        /// none matches the method returns false without trying SubmatrixIndex. The index is used
        /// only when the id is 0.
        /// </summary>
        internal override bool AddLocalColumn(AoLocalColumn localColumn)
        {
            AoMeasurement mea = Measurement;
            if (mea != null)
            {
                if (localColumn.SubmatrixId != 0)
                {
                    if (mea.Submatrices != null)
                    {
                        foreach (AoSubmatrix m in mea.Submatrices)
                        {
                            if (m.Id == localColumn.SubmatrixId)
                                return m.AddLocalColumns(localColumn);
                        }
                    }
                }
                else if(localColumn.SubmatrixIndex >= 0)
                {
                    // Bounds check on the index. For example, with 3 submatrices, index 2 is
                    // accepted and index 3 falls through to return false.
                    if(mea.Submatrices!=null && mea.Submatrices.Count> localColumn.SubmatrixIndex)
                    {
                        AoSubmatrix sm = mea.Submatrices[localColumn.SubmatrixIndex];
                        return sm.AddLocalColumns(localColumn);
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Searches every local column of every submatrix in order. The first column whose Id
        /// equals comp.LocalColumnID receives the component and the search stops there. If nothing
        /// matches, the method returns false.
        /// </summary>
        internal override bool AddExternalComponent(AoExternalComponent comp)
        {
            AoMeasurement mea = Measurement;
            if (mea != null)
            {
                if (mea.Submatrices != null)
                {
                    foreach (AoSubmatrix m in mea.Submatrices)
                    {
                        if (m.LocalColumns != null)
                        {
                            foreach (AoLocalColumn lc in m.LocalColumns)
                            {
                                if (comp.LocalColumnID == lc.Id)
                                {
                                    lc.ExternalComponent = comp;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public string PartNum
        {
            set { this.partNum = value; }
            get { return this.partNum; }
        }
        public string SerialNum
        {
            set { this.serialNum = value; }
            get { return this.serialNum; }
        }
        public string UserNum
        {
            set { this.userNum = value; }
            get { return this.userNum; }
        }
        public string InstrumentUsed
        {
            set { this.instrumentUsed = value; }
            get { return this.instrumentUsed; }
        }
        public string Operator
        {
            set { this._operator = value; }
            get { return this._operator; }
        }
        public string FileName
        {
            set { this._fileName = value; }
            get { return this._fileName; }
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            // Measurement is read through the getter, so saving a test with no children first
            // creates an empty NVHMeasurement and then writes its Id.
            Utils.AddChild(node, CommonConstant.Measurements, Measurement.Id, false);
            // Null or empty strings are left out of the output entirely, not written as empty
            // elements.
            if (!string.IsNullOrEmpty(PartNum))
                Utils.AddChild(node, CommonConstant.PartNum, PartNum, false);
            if (!string.IsNullOrEmpty(UserNum))
                Utils.AddChild(node, CommonConstant.UserNum, UserNum, false);
            if (!string.IsNullOrEmpty(SerialNum))
                Utils.AddChild(node, CommonConstant.SerialNum, SerialNum, false);
            if (!string.IsNullOrEmpty(InstrumentUsed))
                Utils.AddChild(node, CommonConstant.InstrumentUsed, InstrumentUsed, false);
            if (!string.IsNullOrEmpty(Operator))
                Utils.AddChild(node, CommonConstant.Operator, Operator, false);
            if (!string.IsNullOrEmpty(FileName))
                Utils.AddChild(node, CommonConstant.FileName, FileName, false);
        }
        /// <summary>
        /// Beyond the base data, only the six string fields are restored here. The measurement
        /// reference that SaveToXML writes is not read by this method.
        /// </summary>
        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            Utils.ReadChild<string>(node, CommonConstant.PartNum, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref partNum);
            Utils.ReadChild<string>(node, CommonConstant.UserNum, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref userNum);
            Utils.ReadChild<string>(node, CommonConstant.SerialNum, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref serialNum);
            Utils.ReadChild<string>(node, CommonConstant.InstrumentUsed, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref instrumentUsed);
            Utils.ReadChild<string>(node, CommonConstant.Operator, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref _operator);
            Utils.ReadChild<string>(node, CommonConstant.FileName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref _fileName);
        }
    }
}
