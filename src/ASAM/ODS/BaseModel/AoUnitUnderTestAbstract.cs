/*
 * The base for units under test and their parts, holding child parts and measurements. Both lists
 * start null and grow through AddChildInstance. Only subclass overrides of the virtual
 * AddUnitUnderTestPart add a parent link. Children has no setter, so parts enter only through that
 * method.
 */
using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public abstract class AoUnitUnderTestAbstract: AsamBaseEntity
    {
        protected List<AoUnitUnderTestPart> m_children = null;
        protected List<AoMeasurement> m_measurements = null;
        public List<AoUnitUnderTestPart> Children
        {
            get { return m_children; }
        }

        public virtual bool AddUnitUnderTestPart(AoUnitUnderTestPart UUTPart)
        {
            return AddChildInstance(ref m_children, UUTPart);
        }

        public List<AoMeasurement> Measurements
        {
            get { return m_measurements; }
            set { m_measurements = value; }
        }

        public void AddMeasurements(AoMeasurement measurement)
        {
            // Unlike AoSubTest, this sets no back link on the measurement.
            AddChildInstance(ref m_measurements, measurement);
        }
    }
}
