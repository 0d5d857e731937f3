/*
 * Gives the NVH model a unit group type, adding no members to AoUnitGroup.
 */
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.NVH
{
	public class NVHUnitGroup: AoUnitGroup
	{
		#region properties
		#endregion properties

		#region constructors

		public NVHUnitGroup()
		{
		}

		#endregion constructors

	}
}
