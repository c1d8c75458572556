/*
 * Holds settings for initializing an SMPP client: initialize type, major and minor version, system
 * id, password, TON, NPI and system type.
 */
namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public class SMPPClientInitializeParameters
    {
        public SMPPClientInitializeType SMPPClientInitializeType { get; set; }

        public int MajorSMPPVersion { get; set; }

        public int MinorSMPPVersion { get; set; }

        public string SystemID { get; set; }

        public string Password { get; set; }

        public int TON { get; set; }

        public int NPI { get; set; }

        public string SystemType { get; set; }
    }
}
