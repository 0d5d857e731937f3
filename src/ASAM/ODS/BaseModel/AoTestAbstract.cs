/*
 * A base for tests and sub-tests that keeps a mixed child list of sub-tests and measurements typed
 * as AsamBaseEntity. Setting Children relinks each element to this test: ParentTest for a
 * sub-test, Test for a measurement. Any other type makes it throw. AddSubTest appends one sub-test
 * and sets its ParentTest only when the helper accepts it.
 */
using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public abstract class AoTestAbstract : AsamBaseEntity
    {
        protected List<AsamBaseEntity> m_children = null; // Inverse attribute process test & subtest


        /* We can not use type parameter to limit the element type in list, so we use the base class type */
        public virtual List<AsamBaseEntity> Children
        {
            get { return m_children; }
            set
            {
                m_children = value;
                // An exception part way through the loop leaves m_children already replaced and
                // the earlier children already relinked.
                if (m_children != null)
                {
                    foreach (AsamBaseEntity child in m_children)
                    {
                        if (child is AoSubTest)
                        {
                            AoSubTest subTest = (AoSubTest)child;
                            subTest.ParentTest = this;
                        }
                        else if (child is AoMeasurement)
                        {
                            AoMeasurement measurement = (AoMeasurement)child;
                            measurement.Test = this;
                        }
                        else
                            throw new Exception("Child is neither AoSubTest nor AoMeasurement");
                    }
                }
            }
        }

        public void AddSubTest(AoSubTest test)
        {
            if (AddChildInstance(ref m_children, test))
            {
                test.ParentTest = this;
            }
        }

        /// <summary>
        /// Each sub-test goes through the single-item overload; a null list throws.
        /// </summary>
        public void AddSubTest(List<AoSubTest> tests)
        {
            foreach (AoSubTest test in tests)
            {
                AddSubTest(test);
            }
        }
    }
}
