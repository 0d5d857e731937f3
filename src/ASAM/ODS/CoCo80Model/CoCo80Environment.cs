/*
 * Environment that starts out with one test holding one subtest, plus a test device, and exposes
 * that subtest's name as a test note. Initialize builds this structure. TestNote then reads and
 * writes the name of the first test's first child, which is the subtest Initialize added.
 */
using System;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.CoCo80Model
{
    public class CoCo80Environment : AoEnvironment
    {
        protected AoTestDevice device = null;

        public override void Initialize()
        {
            AoTest test = new CoCo80Test();
            AoSubTest subTest = new CoCo80SubTest();
            test.AddSubTest(subTest);
            this.AddTest(test);

            // The field is typed AoTestDevice, so it is cast to reach Environment. A device
            // assigned through the Device setter does not get this back-reference.
            device =  new CoCo80TestDevice();
            (device as CoCo80TestDevice).Environment = this;
        }

        public override string ApplicationModelType
        {
            get { return "CoCo"; }
        }

        public override string ApplicationModelVersion
        {
            get { return "0.0.0.1"; }
        }

        public virtual AoTestDevice Device
        {
            get { return device; }
            set { device = value; }
        }

        private void SetTestNote(string testNote)
        {
            if (Tests != null && Tests.Count > 0)
            {
                AoTest test = Tests[0];
                AoSubTest subtest = test.Children[0] as AoSubTest;
                if (subtest != null)
                {
                    subtest.Name = testNote;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there are no tests or the first child is not an AoSubTest;
        /// SetTestNote does nothing in the same cases.
        /// </summary>
        private string GetTestNote()
        {
            if (Tests != null && Tests.Count > 0)
            {
                AoTest test = Tests[0];
                AoSubTest subtest = test.Children[0] as AoSubTest;
                if (subtest != null)
                {
                    return subtest.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public string TestNote
        {
            get
            {
                return GetTestNote();
            }
            set
            {
               SetTestNote( value);
            }
        }
    }
}
