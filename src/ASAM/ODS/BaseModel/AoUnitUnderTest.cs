/*
 * A top-level unit under test linked to an environment. Adding a part through it sets the part's
 * ParentUUT, but only when the base add accepts it.
 */
using System;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoUnitUnderTest : AoUnitUnderTestAbstract
    {
        new public const long BID = 21;

        protected AoEnvironment m_aoEnvironment = null; // Inverse attribute  of assocition Environment->Test

        public AoEnvironment Environment
        {
            get { return m_aoEnvironment; }
            set
            {
                m_aoEnvironment = value;
            }
        }

        public override bool AddUnitUnderTestPart(AoUnitUnderTestPart UUTPart)
        {
            if (base.AddUnitUnderTestPart(UUTPart))
            {
                UUTPart.ParentUUT = this;
                return true;
            }
            else
                return false;
        }
    }
}
