/*
 * Names the three access points a request can come through.
 */
namespace SMSCenter.Authorizes
{
	public enum ServicePoint
	{
		Console,
		WebPage,
		API
	}
}
