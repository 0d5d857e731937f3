/*
 * Delegate signatures for reporting a newly created object and logging a message.
 */
namespace ASAM.ODS.BaseModel
{
	public delegate void NewODSObjectCreatedEventHandler(AsamBaseEntity obj);

	public delegate void delLogException(string msg);
}
