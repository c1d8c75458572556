/*
 * Sharing access, ordered so that a higher value grants more: none, read, then read-write.
 */
namespace SMSCenter.SystemClasses.Address
{
	public enum ESharingLevel
	{
		NoSharing=0,
		ReadOnly=1,
		ReadWrite=2
	}
}
