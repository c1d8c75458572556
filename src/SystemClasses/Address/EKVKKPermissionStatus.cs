namespace SMSCenter.SystemClasses.Address
{
    public enum EKVKKPermissionStatus
    {
        /// <summary>
        /// Matches EPermissionStatus 0 to 9, except 3, which has no member here.
        /// </summary>
        Unknown = 0
        , Permitted = 1
        , NotPermitted = 2
        , WhiteList = 4
        , OnlyNotBlackList = 5
        , UnknownAndNotPermitted = 6
        , PermittedAndNotPermitted = 7
        , Free = 8
        ,RequestCreated =9
        /// <summary>
        /// No consent filter: a job row whose column is NULL.
        /// </summary>
        ,Ignore = 255
    }
}
