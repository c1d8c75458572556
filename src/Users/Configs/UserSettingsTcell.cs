using System;
using System.Text;

namespace SMSCenter.Users.Configs
{
    /// <summary>
    /// Serializable so a whole settings object can be stored or passed as one unit; every field
    /// takes part, including the credential strings.
    /// </summary>
    [Serializable]
    public class UserSettingsTcell
    {
        // SESLİ MESAJ VARIABLE START
        public int UserId;
        public bool VoiceMessage_IsActive;
        public string VoiceMessage_Msisdn;
        public string VoiceMessage_UserName;
        public string VoiceMessage_Password;
        // SESLİ MESAJ VARIABLE END

        // HEDEFLİ MESAJ VARIABLE START
        public bool TargetedMessage_IsActive;
        public string TargetedMessage_VariantId;
        public string TargetedMessage_Msisdn;
        public string TargetedMessage_CID;
        public string TargetedMessage_Alphanumeric1;
        public string TargetedMessage_Alphanumeric2;
        public string TargetedMessage_Alphanumeric3;
        public bool TargetedMessageMMS_IsActive;
        public string TargetedMessageMMS_VariantId;
        public string TargetedMessageMMS_Msisdn;
        public string TargetedMessageMMS_CID;
        public string TargetedMessageMMS_Alphanumeric1;
        public string TargetedMessageMMS_Alphanumeric2;
        public string TargetedMessageMMS_Alphanumeric3;
        // HEDEFLİ MESAJ VARIABLE END

        // MMS VARIABLE START
        public bool MMS_IsActive;
        public string MMS_VariantId;
        public string MMS_Msisdn;
        public string MMS_CID;
        public string MMS_Alphanumeric1;
        public string MMS_Alphanumeric2;
        public string MMS_Alphanumeric3;
        // MMS VARIABLE END

        // WEB PUSH VARIABLE START
        public bool WapPush_IsActive;
        public string WapPush_VariantId;
        public string WapPush_Msisdn;
        public string WapPush_CID;
        // WEB PUSH VARIABLE END

        // MOBİL BİLGİ VARIABLE START
        public bool MobileInfo_IsActive;
        public string MobileInfo_VariantId;
        public string MobileInfo_Msisdn;
        public string MobileInfo_CID;
        public string MobileInfo_Alphanumeric1;
        public string MobileInfo_Alphanumeric2;
        public string MobileInfo_Alphanumeric3;
        // MOBİL BİLGİ VARIABLE END

        // SMART CAPABILITES VARIABLE START
        public bool SmartCapabilities_IsActive;
        public string SmartCapabilities_UserId;
        public string SmartCapabilities_Password;
        public string SmartCapabilities_VariantId;
        public string SmartCapabilities_Vdfn_Username;
        public string SmartCapabilities_Vdfn_Password;
        public string SmartCapabilities_Telvirix_Username;
        public string SmartCapabilities_Telvirix_Password;
        // SMART CAPABILITES VARIABLE END


        // SIMINTERAKTIF START
        public bool SimInteraktif_IsActive;
        public string SimInteraktif_UserId;
        public string SimInteraktif_Password;
        public string SimInteraktif_VariantId;
        // SIMINTERAKTIF END

        // TOPLU SMS VARIABLE START
        public bool SMS_IsActive;
        public string SMS_TTMSISDN;
        public string SMS_MSISDN;
        public string SMS_SRCMSISDN;
        public string SMS_VariantId;
        public string SMS_CID;
        public bool SMS_Turkce_IsActive;
        public DateTime TurkcellKrediLastQuery;
        public decimal TurkcellKrediMA;
        public decimal TurkcellKrediSMSDA;
        public decimal TurkcellKrediMMSDA;
        // TOPLU SMS VARIABLE END

        // TCKN VARIABLE START
        public bool TCKN_IsActive;
        public string TCKN_Alphanumeric1;
        public string TCKN_Alphanumeric2;
        public string TCKN_Alphanumeric3;
        public bool VergiNo_IsActive;
        // TCKN VARIABLE END

        public bool TurkcellAbroad_IsActive;

        // VIP
        public string VIP_OTPSIM;
        public string VIP_ONNETSIMCHANGE;
        // VIP

        // TELVIRIX
        public string TELVIRIX_USERNAME
        {
            // TELVIRIX_USERNAME has no field of its own and always mirrors SMS_MSISDN, so changing
            // either one changes the other.
            get { return this.SMS_MSISDN; }
        }
        public string TELVIRIX_PASSWORD
        {
            // TELVIRIX_PASSWORD and VODAFONE_COMPANYID both return SMS_VariantId, so one stored value
            // feeds three names.
            get { return this.SMS_VariantId; }
        }
        public string VODAFONE_COMPANYID
        {
            get { return this.SMS_VariantId; }
        }
        public string TELVIRIX_PASSWORD_MD5
        {
            // Lowercase hex MD5 of the UTF-8 bytes of SMS_VariantId, always 32 characters.
            // GetBytes throws when SMS_VariantId is null.
            get
            {
                // The provider is created on every get and never disposed, so each read pays for a
                // new hash object.
                System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(this.SMS_VariantId);
                bs = x.ComputeHash(bs);
                System.Text.StringBuilder s = new System.Text.StringBuilder();
                foreach (byte b in bs)
                {
                    // "x2" already gives lowercase, zero-padded digits; a byte of 10 becomes "0a",
                    // so each byte adds exactly two characters.
                    s.Append(b.ToString("x2").ToLower());
                }
                return s.ToString();
            }
        }
        public string TELVIRIX_MMS_USERNAME
        {
            // The MMS login pair is taken from the MMS section, not the SMS one: username from
            // MMS_Msisdn, password from MMS_VariantId.
            get { return this.MMS_Msisdn; }
        }
        public string TELVIRIX_MMS_PASSWORD
        {
            get { return this.MMS_VariantId; }
        }
        // TELVIRIX END
    }
}
