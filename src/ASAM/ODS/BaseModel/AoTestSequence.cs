/*
 * A top-level test sequence linked to an environment. Adding a part through it sets the part's
 * ParentTestSequence, but only when the base add accepts the part. The environment link is a plain
 * settable reference.
 */
using System;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// A top-level sequence. BID is 25.
    /// </summary>
    public class AoTestSequence : AoTestSequenceAbstract
    {
        new public const long BID = 25;

        protected AoEnvironment m_aoEnvironment = null; // Inverse attribute  of assocition Environment->Test

        public AoEnvironment Environment
        {
            get { return m_aoEnvironment; }
            set
            {
                m_aoEnvironment = value;
            }
        }
        public override bool AddTestSequencePart(AoTestSequencePart testSequencePart)
        {
            if (base.AddTestSequencePart(testSequencePart))
            {
                testSequencePart.ParentTestSequence = this;
                return true;
            }
            else
                return false;
        }
    }
}
