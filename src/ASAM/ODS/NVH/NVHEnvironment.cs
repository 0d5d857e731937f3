/*
 * Extends the base environment with four optional version strings and a name accessor for the
 * first test, and saves and loads the version strings as XML. Initialize adds an NVHTest, and both
 * TestNote and DefaultMeasurement look only at Tests[0], so they rely on Initialize or a load
 * having filled that list first. SaveToXML writes a version element only when its string is
 * non-empty. LoadFromXML overwrites a field only when its element yields text, so absent elements
 * leave earlier values in place.
 */
using System.Xml;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.NVH
{
	public class NVHEnvironment : AoEnvironment
	{
		protected string softwareVersion;
		protected string hardwareVersion;
		protected string firmwareVersion;
		protected string bitVersion;

		/// <summary>
		/// Builds an NVHTest and passes it to AddTest; the accessors below work only on Tests[0]
		/// and get nothing useful until a test is there.
		/// </summary>
		public override void Initialize()
		{
			AoTest test = new NVHTest();
			AddTest(test);
		}

		public override void SaveToXML(XmlNode node)
		{
			// The base class writes its elements before any of the version elements are added.
			base.SaveToXML(node);
			if (!string.IsNullOrEmpty(softwareVersion))
				Utils.AddChild(node, CommonConstant.SoftwareVersion, softwareVersion);
			if (!string.IsNullOrEmpty(hardwareVersion))
				Utils.AddChild(node, CommonConstant.HardwareVersion, hardwareVersion);
			if (!string.IsNullOrEmpty(firmwareVersion))
				Utils.AddChild(node, CommonConstant.FirmwareVersion, firmwareVersion);
			if (!string.IsNullOrEmpty(bitVersion))
				Utils.AddChild(node, CommonConstant.BitVersion, bitVersion);
		}

		public override void LoadFromXML(XmlNode node)
		{
			base.LoadFromXML(node);
			string readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.SoftwareVersion, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				softwareVersion = readStr;
			}

			// readStr goes back to empty before each read, so when an element is missing, the
			// previous element's text does not spill into the next field.
			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.HardwareVersion, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				hardwareVersion = readStr;
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.FirmwareVersion, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				firmwareVersion = readStr;
			}

			readStr = string.Empty;
			Utils.ReadChild(node, CommonConstant.BitVersion, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr,
				ref readStr);
			if (!string.IsNullOrEmpty(readStr))
			{
				bitVersion = readStr;
			}
		}

		public override string ApplicationModelType => "NVH";

		public override string ApplicationModelVersion => "0.0.0.1";

		public string InstruSoftwareVersion
		{
			set => softwareVersion = value;
			get => softwareVersion;
		}

		public string HardwareVersion
		{
			set => hardwareVersion = value;
			get => hardwareVersion;
		}

		public string FirmwareVersion
		{
			set => firmwareVersion = value;
			get => firmwareVersion;
		}

		public string BitVersion
		{
			set => bitVersion = value;
			get => bitVersion;
		}

		/// <summary>
		/// Setting the note renames the first test; when Tests is null or empty the value is
		/// dropped without error.
		/// </summary>
		private void SetTestNote(string testNote)
		{
			if (Tests != null && Tests.Count > 0)
			{
				AoTest test = Tests[0];
				test.Name = testNote;
			}
		}

		/// <summary>
		/// Returns empty when Tests is null or empty, or when its first entry is null.
		/// </summary>
		private string GetTestNote()
		{
			if (Tests != null && Tests.Count > 0)
			{
				AoTest test = Tests[0];
				return test != null ? test.Name : string.Empty;
			}

			return string.Empty;
		}

		public string TestNote
		{
			set => SetTestNote(value);
			get => GetTestNote();
		}

		/// <summary>
		/// Returns null when there is no test, the first test has an empty child list, or the first
		/// test is not an NVHTest. A new test without a child list gets its measurement made here.
		/// </summary>
		public override AoMeasurement DefaultMeasurement
		{
			get
			{
				// When Children is null, Children?.Count is null, and null == 0 is false, so a
				// test with no child list passes this check and goes on to the cast.
				if (Tests == null || Tests.Count == 0 || Tests[0].Children?.Count == 0)
				{
					return null;
				}

				NVHTest nvhTest = Tests[0] as NVHTest;
				if (nvhTest != null)
				{
					return nvhTest.Measurement;
				}

				return null;
			}
		}
	}
}
