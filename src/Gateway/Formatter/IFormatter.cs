using SMSCenter.Gateway.Messages;
using SMSCenter.Users;

namespace SMSCenter.Gateway.Formatter
{
	/// <summary>
	/// Provides some formatting operations of address, system and subscriber messages in message format for gateway
	/// </summary>
	public interface IFormatter
	{
		/// <summary>
		/// Both overloads need the User as well as the address to produce the fixed string.
		/// </summary>
		string FixAddress(User user, Recipient recipient);
		string FixAddress(User user, string address);
	
	}
}
