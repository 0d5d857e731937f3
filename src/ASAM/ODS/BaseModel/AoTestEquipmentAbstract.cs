/*
 * The shared base for test equipment and equipment parts. It keeps child parts, measurements,
 * measurement quantities and an environment link. Every list starts null and grows through
 * AddChildInstance. These Add methods set no back-references, and only subclass overrides of the
 * virtual AddTestEquipmentPart add a parent link. Children has no setter, so parts enter only
 * through AddTestEquipmentPart.
 */
using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel
{
    public abstract class AoTestEquipmentAbstract : AsamBaseEntity
    {
        protected List<AoTestEquipmentPart> m_children = null;
        protected List<AoMeasurement> m_measurements = null;
        protected List<AoMeasurementQuantity> m_measurementQuantities = null;

        protected AoEnvironment parentEnv;  // Reverse test eq & information

        public List<AoTestEquipmentPart> Children
        {
            get { return m_children; }
        }

        /// <summary>
        /// Virtual so each subclass can set its own parent link after the base add; the helper's
        /// bool reports whether the part was accepted.
        /// </summary>
        public virtual bool AddTestEquipmentPart(AoTestEquipmentPart testEquipmentPart)
        {
            return AddChildInstance(ref m_children, testEquipmentPart);
        }

        public List<AoMeasurement> Measurements
        {
            get { return m_measurements; }
            set { m_measurements = value; }
        }

        public void AddMeasurement(AoMeasurement measurement)
        {
            AddChildInstance(ref m_measurements, measurement);
        }

        public List<AoMeasurementQuantity> MeasurementQuantities
        {
            get { return m_measurementQuantities; }
            set { m_measurementQuantities = value; }
        }

        public void AddMeasurementQuantity(AoMeasurementQuantity measurementQuantity)
        {
            AddChildInstance(ref m_measurementQuantities, measurementQuantity);
        }

        public AoEnvironment Environment
        {
            get
            {
                return parentEnv;
            }
            set
            {
                parentEnv = value;
            }
        }
    }
}
