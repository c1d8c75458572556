/*
 * Campaign kinds with implicit values GALATA = 0, TLC = 1 and GALATATLC = 2.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.TcellServices.Location
{
    public enum ELocationSmsCampaignType
    {
        GALATA,
        TLC,
        GALATATLC
        
    }
}
