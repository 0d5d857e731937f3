using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// The root entity of the model, holding the tests, units under test, equipments and sequences.
    /// </summary>
    [Serializable]
    public class AoEnvironment : AsamBaseEntity
    {
        #region Constants
        /// <summary>
        /// The base entity type of this instance
        /// </summary>
        public const long BID = 1;
        #endregion

        #region Fields
        protected List<AoTest> m_tests = null;
        protected List<UInt64> testIds = null;
        protected List<AoUnitUnderTest> m_uuts = null;
        protected List<AoTestEquipmentAbstract> m_equipments = null;
        protected List<AoTestSequence> m_sequences = null;
        protected TimeZoneInfo timeZoneInfo;
        #endregion

        #region Properties
        /// <summary>
        /// Base model version information
        /// </summary>
        public virtual string BaseModelVersion
        {
            // A fixed value that derived models may override. Application type and version are
            // null here for the same purpose.
            get { return "5.1"; }
        }
        /// <summary>
        /// Application model type information
        /// </summary>
        public virtual string ApplicationModelType
        {
            get { return null; }
        }

        /// <summary>
        /// Application model version information
        /// </summary>
        public virtual string ApplicationModelVersion
        {
            get { return null; }
        }

        /// <summary>
        /// Maximum test level
        /// </summary>
        public long MaxTestLevel
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Meaning of aliases, usually store XY, XX and so on
        /// </summary>
        public string[] MeaningOfAliases
        {
            get { return null; }
            set { }
        }

        private string m_timezone = null;
        /// <summary>
        /// Get or Set the current TimeZone
        /// </summary>
        public string TimeZone
        {
            get { return m_timezone; }
            set
            {
                m_timezone = value;
            }
        }

        /// <summary>
        /// Serialized time zone information of the environment.
        /// </summary>
        public string TimeZoneString { get; set; }

        /// <summary>
        /// All AoTest instances in current Environment
        /// </summary>
        public List<AoTest> Tests
        {
            get { return m_tests; }
            set
            {
                // Assigning a whole list also sets each test's back-reference to this environment.
                // Items added later straight to the returned list are not linked this way; AddTest
                // links them.
                m_tests = value;
                if (m_tests != null)
                {
                    foreach (AoTest test in m_tests)
                    {
                        test.Environment = this;
                    }
                }
            }
        }
        /// <summary>
        /// All AoUnitUnderTest instances in current Environment
        /// </summary>
        public List<AoUnitUnderTest> UUTs
        {
            get { return m_uuts; }
            set
            {
                m_uuts = value;
                if (m_uuts != null)
                {
                    foreach (AoUnitUnderTest uut in m_uuts)
                    {
                        uut.Environment = this;
                    }
                }
            }
        }

        /// <summary>
        /// All AoTestEquipmentAbstract instances in current Environment
        /// Contains both the object and the channel (AoTestEquipmentPart)
        /// </summary>
        public List<AoTestEquipmentAbstract> Equipments
        {
            get { return m_equipments; }
            set
            {
                m_equipments = value;
                if (m_equipments != null)
                {
                    foreach (AoTestEquipmentAbstract te in m_equipments)
                    {
                        te.Environment = this;
                    }
                }
            }
        }

        /// <summary>
        /// All AoTestSequence instances in current Environment
        /// </summary>
        public List<AoTestSequence> Sequences
        {
            get { return m_sequences; }
            set
            {
                m_sequences = value;
                if (m_sequences != null)
                {
                    foreach (AoTestSequence ts in m_sequences)
                    {
                        ts.Environment = this;
                    }
                }
            }
        }

        /// <summary>
        ///The first available measurement belonging to the first available test and first available sub test
        /// </summary>
        public virtual AoMeasurement DefaultMeasurement
        {
            get
            {
                // Only the first test and its first child are examined. Measurements in any other
                // test or sub-test are never returned here.
                if (Tests == null || Tests.Count == 0 || Tests[0].Children.Count == 0)
                {
                    return null;
                }

                // The first child of the first test is taken to be an AoSubTest.
                AoSubTest tmpSubTest = Tests[0].Children[0] as AoSubTest;
                if (tmpSubTest.Measurements != null && tmpSubTest.Measurements.Count > 0)
                {
                    return tmpSubTest.Measurements[0];
                }

                return null;
            }
        }

        /// <summary>
        /// The first available test in the model so far
        /// </summary>
        public virtual AoTest DefaultTest
        {
            get
            {
                if (Tests == null || Tests.Count == 0)
                {
                    return null;
                }

                // The first test in the list, i.e. the one added first by AddTest or Initialize.
                return Tests[0];
            }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Ctor
        /// Note that the TimeZone is usually only stored on the measurement level and 
        /// the timezone on the environment is used for backward compatibility only
        /// </summary>
        public AoEnvironment()
        {
            // setting default TimeZone
            try
            {
                // Takes the first parenthesised text of the local display name. For example,
                // "(UTC+01:00) Amsterdam, Berlin" gives "UTC+01:00" as TimeZone.
                Regex r = new Regex(@"\((.+?)\)");
                Match m = r.Match(TimeZoneInfo.Local.DisplayName);
                // If the display name has no parenthesised part, none of the three time-zone
                // fields is set and timeZoneInfo stays null. Any exception here is swallowed, so
                // construction never fails on time-zone lookup.
                if (m.Success && m.Groups.Count > 1)
                {
                    timeZoneInfo = TimeZoneInfo.Local;
                    TimeZoneString = TimeZoneInfo.Local.ToSerializedString();
                    TimeZone = m.Groups[1].Value;
                }
            }
            catch { }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Initialize current environment
        /// </summary>
        public virtual void Initialize()
        {
            if (m_equipments != null)
            {
                m_equipments.Clear();
            }
            if (m_sequences != null)
            {
                m_sequences.Clear();
            }
            if (m_tests != null)
            {
                m_tests.Clear();
            }
            if (m_uuts != null)
            {
                m_uuts.Clear();
            }

            // After clearing, the environment always holds exactly one test with one empty
            // sub-test. The Add methods that target the first test or its first sub-test rely on
            // this shape.
            AoTest test = new AoTest();
            AoSubTest subTest = new AoSubTest();
            test.AddSubTest(subTest);
            AddTest(test);
        }

        /// <summary>
        /// add a new measurement Quantity to the current environment
        /// otherwise instance the submatrix to an new of an existing measurement
        /// </summary>
        /// <param name="meaQuantity">the new measurement Quantity</param>
        /// <returns>true, if an measurement Quantity is successful added or an existing is updated</returns>
        public virtual bool AddMeaQuantity(AoMeasurementQuantity meaQuantity)
        {
            if (Tests == null || Tests.Count == 0)
            {
                return false;
            }

            // Every quantity, submatrix, local column and external component added through the
            // environment goes to the first test only.
            AoTest test = Tests[0];
            return test.AddMeaQuantity(meaQuantity);
        }

        /// <summary>
        /// add a new submatrix to the current environment
        /// otherwise instance the submatrix to an new of an existing measurement
        /// </summary>
        /// <param name="submatrix">the new submatrix</param>
        /// <returns>true, if an submatrix is successful added or an existing is updated</returns>
        public virtual bool AddSubmatrix(AoSubmatrix submatrix)
        {
            if (Tests == null || Tests.Count == 0)
            {
                return false;
            }

            AoTest test = Tests[0];
            return test.AddSubmatrix(submatrix);
        }

        /// <summary>
        /// add a new localColumn to the current environment
        /// otherwise instance the submatrix to an new of an existing measurement
        /// </summary>
        /// <param name="localColumn">the new localColumn</param>
        /// <returns>true, if an localColumn is successful added or an existing is updated</returns>
        public virtual bool AddLocalColumn(AoLocalColumn localColumn)
        {
            if (Tests == null || Tests.Count == 0)
            {
                return false;
            }

            AoTest test = Tests[0];
            return test.AddLocalColumn(localColumn);
        }

        /// <summary>
        /// add a new AoExternalComponent to the the first test of the environment
        /// </summary>
        /// <param name="comp">AoExternalComponent</param>
        /// <returns>true, if the AoExternalComponent was successful added</returns>
        public virtual bool AddExternalComponent(AoExternalComponent comp)
        {
            if (Tests == null || Tests.Count == 0)
            {
                return false;
            }

            AoTest test = Tests[0];
            return test.AddExternalComponent(comp);
        }
        /// <summary>
        /// The method adds an measurement to the the first subtest
        /// </summary>
        /// <param name="measurement">add an measurement to the the first subtest</param>
        /// <returns>true if the measurement is added successfully</returns>
        public bool AddMeasurement(AoMeasurement measurement)
        {
            if (Tests == null || Tests.Count == 0 || Tests[0].Children.Count == 0)
            {
                return false;
            }

            // The measurement is added only when the first child of the first test is an
            // AoSubTest. Otherwise the method returns false.
            AoSubTest subTest = Tests[0].Children[0] as AoSubTest;
            if (subTest != null)
            {
                subTest.AddMeasurements(measurement);
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method adds the measurement to the subtest with the given id of the first test.
        /// </summary>
        /// <param name="measurement">add an measurement to the subtest</param>
        /// <param name="subTestId">subtest, to which the measurement should be added</param>
        /// <returns>false if there is no test, otherwise true</returns>
        public bool AddMeasurement(AoMeasurement measurement, UInt64 subTestId)
        {
            if (Tests == null || Tests.Count == 0)
                return false;

            // Every sub-test of the first test whose Id matches receives the measurement. The
            // result is true as soon as a test exists, whether or not any sub-test matched.
            foreach (AsamBaseEntity child in Tests[0].Children)
            {
                if ((child is AoSubTest) && ((child as AoSubTest).Id == subTestId))
                {
                    (child as AoSubTest).AddMeasurements(measurement);
                }
            }
            return true;
        }

        /// <summary>
        /// This method adds an test to model
        /// </summary>
        /// <param name="test">test to add</param>
        public void AddTest(AoTest test)
        {
            // The back-reference is set only when the helper reports that the test was actually
            // added.
            if (AddChildInstance<AoTest>(ref m_tests, test))
            {
                test.Environment = this;
            }
        }

        /// <summary>
        /// This method adds new UUT to the current environment.
        /// </summary>
        /// <param name="uut">New UUT.</param>
        public void AddUnitUnderTest(AoUnitUnderTest uut)
        {
            if (AddChildInstance<AoUnitUnderTest>(ref m_uuts, uut))
            {
                uut.Environment = this;
            }
        }

        /// <summary>
        /// This method adds new Test Equipement to the current environment.
        /// The method could add AoTestEquipment or AoTestEquipmentPart
        /// </summary>
        /// <param name="equipment">New equipment to add.</param>
        public void AddTestEquipment(AoTestEquipmentAbstract equipment)
        {
            if (AddChildInstance<AoTestEquipmentAbstract>(ref m_equipments, equipment))
            {
                equipment.Environment = this;
            }
        }

        /// <summary>
        /// This method adds new sequence to the current environment.
        /// </summary>
        /// <param name="sequence">New sequence.</param>
        public void AddTestSequence(AoTestSequence sequence)
        {
            if (AddChildInstance<AoTestSequence>(ref m_sequences, sequence))
            {
                sequence.Environment = this;
            }
        }

        /// <summary>
        /// This method write the information about Environment to XML
        /// </summary>
        /// <param name="node">Node</param>
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);
            // Tests are written as a list of ids. On load these ids are only kept in testIds and
            // are not turned back into test objects here.
            Utils.AddChild(node, CommonConstant.Tests, BuildIDListString(m_tests));
            if (!string.IsNullOrEmpty(TimeZone))
            {
                Utils.AddChild(node, CommonConstant.TimeZone, TimeZone);
            }
            if (!string.IsNullOrEmpty(TimeZoneString))
            {
                Utils.AddChild(node, CommonConstant.TimeZoneString, TimeZoneString);
            }
        }

        /// <summary>
        /// This method read the information about Environment from XML
        /// </summary>
        /// <param name="node">Node</param>
        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            String value = string.Empty;
            Utils.ReadChild(node, CommonConstant.Tests, NamespacePrefix, NsMgr, ref value);
            if (!string.IsNullOrEmpty(value))
            {
                testIds = ParseIDListString(value);
            }
            value = string.Empty;
            Utils.ReadChild(node, CommonConstant.TimeZone, NamespacePrefix, NsMgr, ref value);
            // The serialized string and the resolved time zone are read only when a TimeZone
            // element is present. A file holding only TimeZoneString keeps the defaults set by the
            // constructor.
            if (!string.IsNullOrEmpty(value))
            {
                TimeZone = value;
                value = string.Empty;
                Utils.ReadChild(node, CommonConstant.TimeZoneString, NamespacePrefix, NsMgr, ref value);
                if (!string.IsNullOrEmpty(value))
                {
                    TimeZoneString = value;
                }
                UpdateTimeZoneInfo();
            }
        }

        /// <summary>
        /// Converts time to the UTC time using TimeZoneInfo
        /// </summary>
        /// <param name="time">Time to convert</param>
        /// <returns>UTC time</returns>
        public DateTime GetUTCTime(DateTime time) => Utils.GetUTCTime(time, timeZoneInfo);

        /// <summary>
        /// Converts time to the local time using TimeZoneInfo.
        /// </summary>
        /// <param name="time">Time to convert</param>
        /// <returns>Local time</returns>
        public DateTime GetLocalTime(DateTime time) => Utils.GetLocalTime(time, timeZoneInfo);

        private void UpdateTimeZoneInfo()
        {
            // An exact "UTC" name wins over any serialized string.
            if (TimeZone == "UTC")
            {
                timeZoneInfo = TimeZoneInfo.Utc;
                return;
            }

            if (!string.IsNullOrEmpty(TimeZoneString))
            {
                try
                {
                    // The serialized form is preferred because it restores the exact rules. If it
                    // is malformed, the exception is swallowed and the lookup falls back to the
                    // name.
                    timeZoneInfo = TimeZoneInfo.FromSerializedString(TimeZoneString);
                    return;
                }
                catch { }
            }
            // The current info is kept when its display name already contains the stored name,
            // e.g. the local zone found by the constructor.
            if (timeZoneInfo != null && timeZoneInfo.DisplayName.Contains(TimeZone)) return;

            timeZoneInfo = null;
            if (timeZoneInfo == null)
            {
                // The first system zone whose display name contains the name is taken. For
                // "UTC+01:00" that is whichever zone with that offset comes first in the system
                // list.
                foreach (TimeZoneInfo timeZone in TimeZoneInfo.GetSystemTimeZones())
                {
                    if (timeZone.DisplayName.Contains(TimeZone))
                    {
                        timeZoneInfo = timeZone;
                        break;
                    }
                }
            }
            if (timeZoneInfo == null)
            {
                // The final fallback is the machine's local zone, so after a load with a TimeZone
                // element timeZoneInfo is never null.
                timeZoneInfo = TimeZoneInfo.Local;
            }
        }
        #endregion
    }
}
