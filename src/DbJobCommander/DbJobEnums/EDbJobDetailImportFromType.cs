/*
 * Origin of imported data; members take implicit values from None = 0 up to CallCenter = 7.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.DbJobEnums
{
    public enum EDbJobDetailImportFromType
    {
        None,
        FromWebSite,
        FromCRM,
        FromCd,
        FromPartner,
        FromInternet,
        Other,
        CallCenter
    }
}
