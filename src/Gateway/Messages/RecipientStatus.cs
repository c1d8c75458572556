namespace SMSCenter.Gateway.Messages
{
	/// <summary>
	/// Provides status type of recipients. Recipient is variable for Subscriber, Group or Address
	/// </summary>
	public enum RecipientStatus
	{
		/// <summary>
		/// Recipient is waiting to manage
		/// </summary>
		Wait=100,

		/// <summary>
		/// This recipient is converting to final message
		/// </summary>
		WaitSending =101,

		/// <summary>
		/// This recipient is canceled... maybe some unexpected event
		/// </summary>
		Cancel=102,

		/// <summary>
		/// Recipient has a error state
		/// </summary>
		Error=103,

		/// <summary>
		/// Recipient is expired maybe by message expire time or not sending on time
		/// </summary>
		Expired=104,

		/// <summary>
		/// Recipient is rejected bu remote direction service
		/// </summary>
		Rejected=105,

		/// <summary>
		/// Recipient direction service is undefined
		/// </summary>
		NoGateway=106,

        /// <summary>
        /// Codes 107 to 130 share numbers with EmailRecipientStatus where both define them, for
        /// example 109 AddressIsInBlacklist.
        /// </summary>
        DuplicateAddressInAMessage=107,

        AddressIsNotPermitted = 108,
        AddressIsInBlacklist=109,

        AddressPermissionIncompatible = 110,

        InBulkAnnoyPeriod=111,

        AddressIsNotPermittedForKVKK = 118,
        AddressPermissionIncompatibleForKVKK = 119,
        WrongDefinition=120,

        /// <summary>
        /// Iys codes 121-128 follow EPermissionStatus AllEveryone 13 to CommercialTrader 20 in
        /// order, 108 higher; the numbers differ, so the two enums do not cast into each other.
        /// </summary>
        IysAllEveryone = 121,
        IysAllPermitted = 122,
        IysNotRegisteredEveryone = 123,
        IysNotRegisteredPermitted = 124,
        IysRegisteredEveryone = 125,
        IysRegisteredPermitted = 126,
        IysCommercialIndividual = 127,
        IysCommercialTrader = 128,

        /// <summary>
        /// These are EPermissionStatus OnlySmsPermitted 22 and SmsNotPermitted 23 by name, but the
        /// offset here is 107, not 108.
        /// </summary>
        OnlySmsPermitted = 129,
        SmsNotPermitted = 130,

		/// <summary>
		/// This recipien is broken bu content. length is more then capacity of recipient direction service
		/// </summary>
		UnsubmittedPart=198,

		/// <summary>
		/// Recipient is posted to remote directed service but response is fail
		/// </summary>
		OnAsychRemote=199,

		/// <summary>
		/// Recipient is posted to remote directed service successfully, id is generated
		/// </summary>
		OnRemote=200,

		/// <summary>
		/// Recipient is querying in remote directed service success
		/// </summary>
		OnRemoteQuerying=201,

		/// <summary>
		/// Recipient is in remote service and waiting to sending operation
		/// </summary>
		WaitOnRemote=202,

        /// <summary>
        /// Reciepient is not delivered to customer phone
        /// </summary>
        NotDelivered=203,

        NoDeliveryData=204,


        /// <summary>
        /// Recipient is in remote service and rejected
        /// </summary>
        RejectByRemote=205,  

        /// <summary>
        /// Reciepient delivred to customer phone
        /// </summary>
        Delivered=206,

        ErrorOnSending=207,

        /// <summary>
        /// No member is 208; the sequence jumps from ErrorOnSending 207 to ThrottlingError 209.
        /// </summary>
        ThrottlingError=209,
        UnknownAsynchOnRemote=210,
        MmsNotQueried=216,

        IysRejectedOnRemote=222,

        /// <summary>
        /// CancelOnRemote and ExpiredOnRemote are Cancel 102 and Expired 104 plus 200.
        /// </summary>
        CancelOnRemote=302,

        ExpiredOnRemote=304,
        /// <summary>
        /// Recipient has been sent succesfuly
        /// </summary>
        Successfull=1000,
        /// <summary>
        /// Some parts of recipient has been sent successfuly
        /// </summary>
        PartialSuccessfull = 1100,

        // The operators' own names for the statuses above, as their gateways report them.
        Processing = WaitSending,
        SubmittedToProvider = OnRemote, Outgoing = OnRemote, Enroute = OnRemote, Otg_OnOperatorWay = OnRemote,
        Queued = WaitOnRemote, WaitingResponse = WaitOnRemote, WaitResponseOnRetry = WaitOnRemote,
        Del_Delivered = Delivered, COMPLETED = Delivered, Success = Delivered,
        RejectedByMobileOperator = RejectByRemote, Red_Rejected = RejectByRemote,
        Red_UnessentialStatus = NotDelivered,
        Invalid_TimeDate_Expired = ExpiredOnRemote, EXPIRED = ExpiredOnRemote, RemoteTimeExpired = ExpiredOnRemote,
        SendError = ErrorOnSending, ErrorOnConnection = ErrorOnSending, NotSend = UnsubmittedPart,
        Blacklisted = AddressIsInBlacklist, UnKnownRemoteError = NoDeliveryData,


        #region DirectionServicesCodes
        // 
        // DirecitonServices Error
        // 
        ClientError = 2000,
        /// <summary>
        /// Above 1100 come only error codes: 2xxx for the direction service, 3000 for the server,
        /// and 4000 and 469x for general errors.
        /// </summary>
        ContextError = 2004,
        MessageTypeBrokenError = 2007,
        TooMuchRecieverError = 2501,
        InvalidReciever = 2502,
        InvalidSender = 2503,
        InvalidMessageClassError = 2504,
        TransmissionReportRequestError = 2505,
        InvalidTransmissionReportAddress = 2506,
        MissingParameter = 2601,
        InvalidService = 2602,
        InvalidMultiplier = 2603,
        InvalidContent = 2604,
        InsufficientRecharge = 2620,
        InvalidMsisdn = 2621,
        
        UsernameorPasswordError = 2650,
        SendLimitOverloadError = 2660,

        // 
        // Service Errors
        // 
        ServerError = 3000,

        // 
        // General Errors
        // 
        GeneralError = 4000,

        MMSCContactError = 4690,
        CompensationSystemCommunicationError = 4691
        #endregion DirectionServicesCodes
	}
}
