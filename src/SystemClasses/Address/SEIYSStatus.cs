/*
 * IYS transfer state of a record, with Blacklist = 3 outside the three transfer states.
 */
namespace SMSCenter.SystemClasses.Address
{
	public enum SEIYSStatus
	{
        IYSToBeTransferred=0,
        IYSTransferred=1,
        IYSNoTransfer = 2,
        Blacklist=3
	}
}
