/*
 * Gives the NVH model a user type, adding no members to AoUser.
 */
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.NVH
{
	public class NVHUser: AoUser
	{
		#region properties
		#endregion properties

		#region constructors

		public NVHUser()
		{
		}

		#endregion constructors
	}
}
