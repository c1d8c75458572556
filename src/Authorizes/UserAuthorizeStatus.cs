/*
 * Enumerates thirteen results of authorizing a user: Ok plus twelve other states.
 */
using System.Web;

namespace SMSCenter.Authorizes
{
	public enum UserAuthorizeStatus
	{
		Ok,
		UserNotFound,
		InvalidPassWord,
		InvalidClientIp,
		NeedServicePointAuth,
		ServicePending,
		SessionTimeOut,
		UserExpired,
		UserSuspended,
		UserLocked,
		UserDisabled,
		NeedActivation,
		ApiUsageDisabled
	}
}
