using ASAM.ODS.BaseModel;
using Common;
using System.Xml;

namespace ASAM.ODS.NVH
{
	/// <summary>
	/// Unit that adds decibel flags to the base unit and saves its quantity, parameter and group
	/// links.
	/// </summary>
	public class NVHUnit: AoUnit
	{
		#region properties

		/// <summary>
		/// MemberVariable for dB
		/// </summary>
		protected bool dB;

		/// <summary>
		/// MemberVariable for dB_reference_factor
		/// </summary>
		protected float dB_reference_factor;

		#endregion properties

        #region constructors

        public NVHUnit()
		{
			// Default reference factor is 1.0, kept when the XML has no dB_reference_factor
			// element.
			this.dB_reference_factor = 1.0f;
		}

		#endregion constructors


		#region Accessors

		public bool IsdB
		{
			get{ return dB; }
			set{ dB=value; }
		}

		public float dBReferenceFactor
		{
			get{ return dB_reference_factor; }
			set{ dB_reference_factor=value; }
		}

		#endregion Accessors


		#region Xml configuration

		/// <summary>
		/// Load the unit information from XML
		/// </summary>
		/// <param name="node">The xml node with the data</param>
		public override void LoadFromXML(XmlNode node)
		{
			base.LoadFromXML(node);

			// The home made serialization
            Utils.ReadChild<bool>(node, CommonConstant.dB, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.dB);
            Utils.ReadChild<float>(node, CommonConstant.dB_reference_factor, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.dB_reference_factor);
		}

		/// <summary>
		/// Save to XML
		/// </summary>
		/// <param name="node">The xml node for the unit</param>
		public override void SaveToXML(XmlNode node)
		{
			base.SaveToXML(node);

            // Quantities and Parameters are only written when non-empty, so null or empty lists
            // produce no element.
            if (Quantities != null && Quantities.Count > 0)
            {
                Utils.AddChild(node, CommonConstant.Quantities, BuildIDListString(Quantities));
            }
            if (Parameters != null && Parameters.Count > 0)
            {
                Utils.AddChild(node, CommonConstant.Parameters, BuildIDListString(Parameters));
            }
			Utils.AddChild(node,CommonConstant.dB,dB);
			Utils.AddChild(node,CommonConstant.dB_reference_factor,dB_reference_factor);
            // Groups are always written, unlike Quantities and Parameters.
            Utils.AddChild(node, CommonConstant.UnitGroups, BuildIDListString(Groups));
        }
		#endregion Xml configuration
	}
}
