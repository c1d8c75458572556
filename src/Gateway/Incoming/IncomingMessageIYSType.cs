/*
 * Classification of an incoming message: opt-out, opt-in, interactive or unknown, numbered 1 to 4.
 */
namespace SMSCenter.Gateway.Incoming
{
	public enum IncomingMessageIYSType
	{
		OptOut = 1,
		OptIn = 2,
		Interactive = 3,
		Unknown = 4
	}

}
