/*
 * Models a unit-under-test part that can sit under either a top-level unit under test or another
 * part, and keeps a back-link to each kind of parent. Adding a child part through this class also
 * points that child's part back-link at this instance.
 */
using Common;

namespace ASAM.ODS.BaseModel
{
    [System.Serializable]
    public class AoUnitUnderTestPart : AoUnitUnderTestAbstract
    {
        public const long BID = 22;

        protected AoUnitUnderTest m_parentUUT = null;
        protected AoUnitUnderTestPart m_parentUUTPart = null;

        #region constructors
        public AoUnitUnderTestPart()
            : base()
        {
        }
        #endregion

        #region properties
        public AoUnitUnderTest ParentUUT
        {
            set
            {
                m_parentUUT = value;
            }
            get
            {
                return m_parentUUT;
            }
        }
        public AoUnitUnderTestPart ParentUUTPart
        {
            set
            {
                m_parentUUTPart = value;
            }
            get
            {
                return m_parentUUTPart;
            }
        }
        #endregion

        /// <summary>
        /// The child gets this instance as its ParentUUTPart only when the base add returns true,
        /// so a rejected add leaves the child's back-link unchanged.
        /// </summary>
        public override bool AddUnitUnderTestPart(AoUnitUnderTestPart UUTPart)
        {
            if (base.AddUnitUnderTestPart(UUTPart))
            {
                UUTPart.ParentUUTPart = this;
                return true;
            }
            return false;
        }
    }
}
