/*
 * Activation detail states that reuse the RecipientStatus numbers 100, 200, 201 and 206.
 */
namespace SMSCenter.IYSOrg
{
	public enum EAddressListRecipientIYSOrgActivationDetailStatus :int
	{
		Draft = 99,
		Wait = 100,
		Processing = 101,
		OnRemote = 200,
		OnRemoteQuerying = 201,
		Completed = 206,
	}
}
