/*
 * Where an address list came from; ALL = -1 sits below the real sources, which run from 0 to 4.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum AddressListSourceType
    { 
        ALL = -1,
        MANUAL = 0,
        FTP = 1,
        AGENT = 2,
        CUSTOM = 3,
        PERM_FORM = 4
    }
}
