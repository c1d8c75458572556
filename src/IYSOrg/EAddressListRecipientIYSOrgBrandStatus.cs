/*
 * Brand state of a recipient, numbered from ACTIVE = 0.
 */
namespace SMSCenter.IYSOrg
{
    public enum EAddressListRecipientIYSOrgBrandStatus
    {
        ACTIVE=0,
        PASSIVE=1,
        SUSPENDED=2,
	}
}
