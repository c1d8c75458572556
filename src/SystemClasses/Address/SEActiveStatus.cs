/*
 * Two-state active flag, where 0 is NotPermitted and 1 is Permitted.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum SEActiveStatus
    {
        NotPermitted = 0,
        Permitted = 1
    }
}
