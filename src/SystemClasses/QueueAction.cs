/*
 * Callback type that takes no arguments and returns nothing, so any such void method fits it.
 */
namespace SMSCenter.SystemClasses
{
    public delegate void QueueAction();
}
