/*
 * Serializable bag of per-user settings, keyed by UserId. It holds routing, gateway, sub-user
 * permission, send-limit, counter, incoming-message and account-security values, and has no
 * loading or saving logic of its own. The only logic is in two properties: Operator turns the
 * stored OperatorName text into an EGatewayOperator value, and OperatorString returns that text
 * unchanged. Because the class is [Serializable], all the public fields and the IsApiUsageEnabled
 * backing field are serialized together.
 */
using System;
using System.Data.SqlClient;


namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettings
    {
        public int UserId;

        public string ConfigRouteRate;
        public string ConfigRouteGatewayGroup;
        public string ConfigRestrictClientIps;
        public bool ConfigOriginatorIsFree;
        public bool ConfigIsCanNegative;
        /// <summary>
        /// This is the only member with an initializer, so a new instance starts with API usage
        /// enabled while every other bool starts false.
        /// </summary>
        public bool IsApiUsageEnabled { get; set; } = true;
        public string ConfigDefaultMessagePriority;
        public string ConfigAvailableMessageTypes;
        public bool InheritIYSPackageFromAdminAccount;
        public bool InheritSendToOnlyPermittedSettingFromAdminAccount;


        public bool SubUserPermissionLimitingIsActive;
        public bool SubUserCanDisplayListDetails;
        public bool SubUserCanDisplayMessageReportDetails;
        public bool SubUserCanUseSearch;
        public bool SubUserCanUseDownload;


        /// <summary>
        /// The Email-suffixed blocks below mirror these SMS limit fields and the counter fields one
        /// for one.
        /// </summary>
        public bool IsSendLimitActive;
        public bool IsUseAdminLimit;
        public decimal DailySendLimit;
        public decimal MonthlySendLimit;
        public decimal YearlySendLimit;
        public decimal TotalSendLimit;

        public bool IsSendLimitActiveEmail;
        public bool IsUseAdminLimitEmail;
        public decimal DailySendLimitEmail;
        public decimal MonthlySendLimitEmail;
        public decimal YearlySendLimitEmail;
        public decimal TotalSendLimitEmail;

        public decimal DailySendCount;
        public decimal MonthlySendCount;
        public decimal YearlySendCount;
        public decimal TotalSendCount;
        public DateTime LastSendDate;

        public decimal DailySendCountEmail;
        public decimal MonthlySendCountEmail;
        public decimal YearlySendCountEmail;
        public decimal TotalSendCountEmail;
        public DateTime LastSendDateEmail;

        public string PrimTurkcellResellerType;
        public DateTime PrimTurkcellResellerDate;

        public string IncomingAutoReplyMesageText;
        public string IncomingReceiverServiceUrl;
        public string IncomingInfoMail;
        public string IncomingReceiverServiceVersion;
        public int BadpasswordCount;
        public DateTime BadPasswordDate;
        public string LastLoginIp;
        public bool UserHasEditInfos;
        public string WhoChangePassword;
        public string SuspendSubject;
        public string AccountEmailActivationCode;
        public string AccountSmsActivationCode;
        public int AccountSmsActivationCount;
        public string AccountPasswordResetCode;
        public bool CanUseDifferentGateway;
        public string RedirectServerUrl;
        public bool SendToOnlyPermitted;
        public bool IsBulkAnnoyPeriodActive;
        public int BulkAnnoyPeriodDays;        

        public string OperatorName;
        public EGatewayOperator Operator
        {
            get
            {
                // Enum.Parse is case-sensitive here and throws on a null, empty or unmatched name;
                // the catch turns each such failure into UNKNOWN, so the getter never throws. A
                // numeric string parses to that value even when no member is defined for it.
                try
                {

                    return
                        (EGatewayOperator) Enum.Parse(typeof (EGatewayOperator), this.OperatorName);
                }
                catch
                {
                    return EGatewayOperator.UNKNOWN;
                }
                
            }
        }
        public string OperatorString
        {
            get
            {
                // This returns the raw stored text, so it can hold a name that Operator reports as
                // UNKNOWN.
                return OperatorName;                
            }
        }
        public string AddressBookServiceUrl;
        public bool IsFa2Change;

        public string IncomingReceiverServiceUrlShell2313;
    }
}
