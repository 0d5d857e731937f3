/*
 * A top-level test linked to an environment. Its internal Add methods take objects read during
 * import and forward each one to the first child only, cast with `as` to AoSubTest, which then
 * routes it by ID into measurements, submatrices and columns. When there are no children they
 * return false. When the first child is not a sub-test, the cast gives null and the call throws.
 * SaveToXML adds the environment's Id to the base output.
 */
using System;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    public class AoTest : AoTestAbstract
    {
        new public const long BID = 36;

        protected AoEnvironment m_aoEnvironment = null; // Inverse attribute  of assocition Environment->Test

        protected UInt64 environmentId;                // Only for save & load information.
        public AoEnvironment Environment
        {
            get { return m_aoEnvironment; }
            set
            {
                m_aoEnvironment = value;
            }
        }

        // Used for import from DSP model.
        internal virtual bool AddMeaQuantity(AoMeasurementQuantity meaQuantity)
        {
            if (m_children != null && m_children.Count > 0)
            {
                // Only m_children[0] is tried, so objects meant for a second sub-test are never
                // placed through this path.
                AoSubTest subTest = m_children[0] as AoSubTest;
                return subTest.AddMeaQuantity(meaQuantity);
            }
            else
                return false;
        }

        internal virtual bool AddSubmatrix(AoSubmatrix submatrix)
        {
            if (m_children != null && m_children.Count > 0)
            {
                AoSubTest subTest = m_children[0] as AoSubTest;
                return subTest.AddSubmatrix(submatrix);
            }
            else
                return false;
        }

        internal virtual bool AddLocalColumn(AoLocalColumn localColumn)
        {
            if (m_children != null && m_children.Count > 0)
            {
                AoSubTest subTest = m_children[0] as AoSubTest;
                return subTest.AddLocalColumn(localColumn);
            }
            else
                return false;
        }

        internal virtual bool AddExternalComponent(AoExternalComponent comp)
        {
            if (m_children != null && m_children.Count > 0)
            {
                AoSubTest subTest = m_children[0] as AoSubTest;
                return subTest.AddExternalComponent(comp);
            }
            else
                return false;
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            // Reads Environment.Id directly, so saving throws when no environment was assigned.
            Utils.AddChild(node, CommonConstant.Environment, Environment.Id);
        }

    }
}
