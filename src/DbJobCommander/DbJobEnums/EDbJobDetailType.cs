/*
 * Message kinds a job detail carries, with codes in bands: 10s for SMS, 20s for MMS, 29 to 35 for
 * the TCKIMLIK and VERGINO variants.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.DbJobEnums
{
    public enum EDbJobDetailType
    {
        NONE,
        MSG_SMS = 10,
        /// <summary>
        /// Members without a value count up from the one before, so MSG_SMS_UNICODE is 11 and
        /// MSG_SMS_VODAFONE is 15.
        /// </summary>
        MSG_SMS_UNICODE,
        MSG_SMS_BINARY,
        MSG_WAPPUSH,
        MSG_SMS_TURKCE,
        MSG_SMS_VODAFONE,
        MSG_SMS_TELEKOM = 25,
        MSG_MMS = 20,
        MSG_MMS_XML,
        MSG_TCKIMLIK_TURKCE = 29,  
        /// <summary>
        /// Counting resumes after 29, so MSG_TCKIMLIK is 30 and MSG_VERGINO_TURKCE ends at 35.
        /// </summary>
        MSG_TCKIMLIK,
        MSG_TCKIMLIK_UNICODE,
        MSG_TCKIMLIK_VODAFONE,
        MSG_VERGINO,
        MSG_VERGINO_UNICODE,
        MSG_VERGINO_TURKCE,
        MSG_MOBILINFO = 40,
        MSG_MOBILINFO_UNICODE,
        MSG_VOICE = 50,
        MSG_POPUP_INTERACTIVE = 60,
        MSG_TARGETSMS = 70,
        MSG_TARGETMMS = 80,
        LOCATION_SMS = 90,
        MSG_EMAIL = 100,        
        MSG_BULKMAIL = 150,
        IMPORT_ADDRESS_LIST = 200,
        MSG_TCKNINQUIRY = 251,
    }
}
