/*
 * Gives the NVH model a user group type, adding no members to AoUserGroup.
 */
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.NVH
{
	public class NVHUserGroup: AoUserGroup
	{
		#region properties
		#endregion properties

		#region constructors

		public NVHUserGroup()
		{
		}

		#endregion constructors
	}
}
