using System;
using System.Collections.Generic;

namespace SMSCenter.DbJobCommander.TcellServices.Location
{
    /// <summary>
    /// One location-based SMS campaign as LocationSmsHelper reads, updates and registers it.
    /// </summary>
    [Serializable]
    public class LocationSmsMap
    {
        public int MessageId { get; set; }
        public int UserId { get; set; }
        public int MsisdnListId { get; set; }
        public string CampaignId { get; set; }
        public string MsisdnCount { get; set; }
        public string MaxMsisdnCount { get; set; }
        public string SenderName { get; set; }
        public string SmsText { get; set; }
        public string DayHourInterval { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public string StatusCode { get; set; }
        public string SessionId { get; set; }
        public string MsisdnId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public ELocationSmsCampaignType CampaignType { get; set; }
        public ELocationSmsAreaType AreaType { get; set; }
        public List<LocationSmsArea> AreaList { get; set; } = new List<LocationSmsArea>();
        public List<string> MsisdnList { get; set; } = new List<string>();
    }

    /// <summary>The next free operator MSISDN list of a user (TcellLocationSms_NextMsisdnListId).</summary>
    [Serializable]
    public class LocationSmsMsisdnList
    {
        public int MsisdnListId { get; set; }
        public int UserId { get; set; }
        public int MsisdnId { get; set; }
        public string MsisdnListName { get; set; }
    }
}
