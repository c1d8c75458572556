/*
 * Kinds of background job, with codes grouped by channel: SMS variants in the 30s, MMS at 40, bulk
 * email at 150 and 151, and address-list work at 10, 11 and 190 to 200.
 */
namespace SMSCenter.DbJobCommander.DbJobEnums
{
	public enum EDbJobType
	{
		ActivityLog = 3,
		ImportAddressList = 10,
        ImportAddressListCustom = 11,
		CreateMessageReport = 20,
		SendSMS = 30,
        SendVodafoneSMS = 31,
        SendVodafoneTcKimlik = 32,
        SendTcKimlik = 35,
        SendVergiNoSms = 36,
		SendMMS = 40,
		SendVoiceMessage = 50,
		SendPopupMessage = 60,
        SendTargetSMS = 70,
        SendTargetMMS = 80,
        TcknInquiry = 90,
        TcknConfirm = 91,
        LocationSms = 100,
        ResendMessage = 111,
        MobilInfo = 120,
        MailToSms =130,
        SendBulkEmail = 150,
        SendBulkEmailTest = 151,
        ActivateAddressListPermissionStatus = 190,
        SendOptInMessage = 191,

        /// <summary>
        /// The 195 and 196 pair mirrors the 190 and 191 pair for the KVKK variant.
        /// </summary>
        ActivateAddressListKVKKPermissionStatus = 195,
        SendKVKKOptInMessage = 196,
        
        DeleteAddressList = 200,
	}
}
