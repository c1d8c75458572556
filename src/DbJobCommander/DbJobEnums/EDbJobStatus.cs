/*
 * Job lifecycle statuses; members are listed out of numeric order, so compare them by value, not
 * by declaration order.
 */
namespace SMSCenter.DbJobCommander.DbJobEnums
{
	public enum EDbJobStatus :int
	{
		Draft = 99,
		Wait = 100,
        Expire = 104,
		WaitProcessing = 101,
		Processing = 200,
		Completed = 206,
        Error = 205,
        WaitToApprove = 120,
        Prepared = 103,
        CompletedWithError = 207,

        Cancelled = 102
	}
}
