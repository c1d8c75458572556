/*
 * Whether a value is left as it is (0) or updated (1).
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum SESetStatus
    {
        Leave = 0,
        Update = 1,
    }
}
