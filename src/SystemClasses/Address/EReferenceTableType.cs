/*
 * Which table a reference points into, with NONE = 0 when there is no reference.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum EReferenceTableType
    { 
        NONE=0,
        MESSAGES=1,
        TCELLINTERACTIVE=2,
        TCELLMOBILINFO=3,
        TCELLVOICEMESSAGE=4

    }
}
