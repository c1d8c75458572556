/*
 * Permission states used to filter recipients, numbered 0 to 23 without gaps, plus Ignore = 255.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum EPermissionStatus
    {
        Unknown             = 0,
        Permitted           = 1,
        NotPermitted        = 2,
        BlackList           = 3,
        WhiteList           = 4,
        OnlyNotBlackList    = 5,
        UnknownAndNotPermitted=6,
        PermittedAndNotPermitted=7,
        Free = 8,
        RequestCreated =9,
        ChannelPermitted=10,
        ChannelNotPermitted=11,
        ApiDefine = 12,
        /// <summary>
        /// Values 13 to 20 line up in order with the Iys recipient statuses 121 to 128 and differ
        /// from them by exactly 108, for example CommercialTrader 20 and IysCommercialTrader 128.
        /// </summary>
        AllEveryone = 13,
        AllPermitted = 14,
        NotRegisteredEveryone = 15,
        NotRegisteredPermitted = 16,
        IysRegisteredEveryone = 17,
        IysRegisteredPermitted = 18,
        CommercialIndividual = 19,
        CommercialTrader = 20,

        NotCkeckSmsPermit = 21,
        OnlySmsPermitted = 22,
        SmsNotPermitted = 23,
        /// <summary>
        /// No consent filter: a job row whose column is NULL.
        /// </summary>
        Ignore = 255
        
    }
}
