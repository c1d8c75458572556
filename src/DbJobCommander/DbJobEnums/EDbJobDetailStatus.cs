/*
 * Stage codes for a job detail, grouped in numeric bands per channel: SMS steps in the teens, MMS
 * at 20, voice at 50, popup at 60 and bulk mail from 151 to 156.
 */
namespace SMSCenter.DbJobCommander.DbJobEnums
{
    public enum EDbJobDetailStatus
    {
        NONE = 0,
        IMPORT_ADDRESS_LIST = 1,
        /// <summary>
        /// Step numbers are consecutive, so each step equals its band start plus the step, for
        /// example SEND_SMS_STEP3 = 10 + 3.
        /// </summary>
        SEND_SMS_STEP1 = 11,
        SEND_SMS_STEP2 = 12,
        SEND_SMS_STEP3 = 13,
        SEND_SMS_STEP4 = 14,
        SEND_SMS_SOAPSERVICE = 15,
        SEND_SMS_XMLSERVICE = 16,
        SEND_MMS_DRAFT = 20,
        SEND_MMS_COMPLETED = 21,
        SEND_VOICE_DRAFT = 50,
        SEND_VOICE_COMPLETED = 51,
        SEND_POPUP_DRAFT = 60,
        SEND_POPUP_COMPLETED = 61,
        TCKN_DRAFT = 71,
        SEND_MOBILEINFO = 80,
        SEND_BULKMAIL_STEP1 = 151,
        SEND_BULKMAIL_STEP2 = 152,
        SEND_BULKMAIL_STEP3 = 153,
        SEND_BULKMAIL_STEP4 = 154,
        SEND_BULKMAIL_STEP5 = 155,
        SEND_BULKMAIL_STEP6 = 156,
        DEBUGMODE_NOT_DELETE = 200,
    }
}
