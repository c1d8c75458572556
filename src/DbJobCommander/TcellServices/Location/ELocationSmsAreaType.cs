/*
 * Area kinds for location SMS; All = -1 sits outside the real kinds, which start at 0.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.TcellServices.Location
{
    public enum ELocationSmsAreaType
    {
       CustomArea = 0,
       IndoorArea = 1,
       PoiArea = 2,
       All = -1,

    }
}
