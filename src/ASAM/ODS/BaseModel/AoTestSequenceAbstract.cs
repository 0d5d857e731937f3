/*
 * The base for test sequences and sequence parts. Unlike the other abstract bases, its lists start
 * as empty lists, so Children is never null and Measurements is null only when set to null.
 * AddMeasurements does not use AddChildInstance: it ignores null, creates the list again if it was
 * cleared, and appends with List.Add, so adding the same measurement twice stores it twice.
 */
using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public abstract class AoTestSequenceAbstract : AsamBaseEntity
    {
        protected List<AoTestSequencePart> m_children = new List<AoTestSequencePart>();
        protected List<AoMeasurement> m_measurements = new List<AoMeasurement>();
        public List<AoTestSequencePart> Children
        {
            get { return m_children; }
        }
        public virtual bool AddTestSequencePart(AoTestSequencePart testSequencePart)
        {
            return AddChildInstance(ref m_children, testSequencePart);
        }

        public List<AoMeasurement> Measurements
        {
            get { return m_measurements; }
            set { m_measurements = value; }
        }

        public void AddMeasurements(AoMeasurement measurement)
        {
            // A null measurement is dropped without an error.
            if (measurement == null) return;
            if (m_measurements != null)
            {
                m_measurements.Add(measurement);
            }
            else
            {
                m_measurements = new List<AoMeasurement>();
                m_measurements.Add(measurement);
            }
        }

    }
}
