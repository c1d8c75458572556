// The generated types that GARMENIA.CommonLibrary.cs names and that are missing from the first commit: the
// location services' message contracts, data types and clients (their members are those that
// DbJobCommander/TcellServices/Location/LocationSmsHelper.cs uses), and the GetStatus messages (no caller).

namespace SMSCenter.TurkcellLocationServices.Authentication {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs")]
    public partial class TSO_DATA {
        /// <summary>
        /// TSO_DATA is the one envelope that is both sent and answered: the caller fills
        /// TSOattributes, and the reply's TSOresult carries the service's status and error fields.
        /// </summary>
        public TSOattributes TSOattributes;
        public TSOresult TSOresult;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs")]
    public partial class TSOattributes {
        /// <summary>
        /// Flattened array: each name/value pair is a sibling attribute element with no wrapper,
        /// and finding a value by name is up to the caller.
        /// </summary>
        [XmlElement("attribute")] public attribute[] attribute;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs")]
    public partial class attribute {
        /// <summary>
        /// Both values are strings, so numbers and flags travel as text.
        /// </summary>
        public string name;
        public string value;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs")]
    public partial class TSOresult {
        /// <summary>
        /// The status and error fields stay strings; nothing in these types checks them, so a call
        /// can return normally with an error code here.
        /// </summary>
        public string statusCode;
        public string errorCode;
        public string errorDescription;
    }

    [MessageContract(IsWrapped=false)]
    public partial class authenticateRequest {
        /// <summary>
        /// IsWrapped false makes TSO_DATA itself the SOAP body; request and response both carry
        /// that same element, which lets the ref wrappers below swap one for the other.
        /// </summary>
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class authenticateResponse {
        /// <summary>
        /// The response contract mirrors the request, so the reply's TSO_DATA deserializes into the
        /// same type the caller sent.
        /// </summary>
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    public partial class AuthenticationWsClient : ClientBase<AuthenticationWs>, AuthenticationWs {

        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static AuthenticationWsClient() { lock (typeof(ClientBase<>)) new AuthenticationWsClient(); }

        /// <summary>
        /// Explicit interface member that goes straight to the channel, kept off the public surface
        /// so callers use the ref overload.
        /// </summary>
        authenticateResponse AuthenticationWs.authenticate(authenticateRequest request) {
            return base.Channel.authenticate(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void authenticate(ref TSO_DATA TSO_DATA) {
            // The caller's variable is reassigned only after the call returns, to the reply's
            // TSO_DATA; the object passed in is not changed, and if the call throws, the variable
            // still holds the original.
            TSO_DATA = ((AuthenticationWs)this).authenticate(new authenticateRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }
    }
}

namespace SMSCenter.TurkcellLocationServices.Campaign {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs")]
    public partial class TSO_DATA {
        /// <summary>
        /// Same shape as the authentication TSO_DATA but a distinct type in another XML namespace,
        /// so an object made for one service cannot be passed to the other's client.
        /// </summary>
        public TSOattributes TSOattributes;
        public TSOresult TSOresult;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs")]
    public partial class TSOattributes {
        [XmlElement("attribute")] public attribute[] attribute;
        /// <summary>
        /// Besides flat attributes, campaign data can carry named list elements for grouped values.
        /// </summary>
        [XmlElement("list")] public list[] list;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs")]
    public partial class attribute {
        public string name;
        public string value;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs")]
    public partial class list {
        /// <summary>
        /// A list nests its own attributes plus child lists; the field is list1 because a C# member
        /// cannot share its class's name, and XmlElement keeps the element name list, so a child
        /// list is written as a list element inside its parent.
        /// </summary>
        public string name;
        [XmlElement("attribute")] public attribute[] attribute;
        [XmlElement("list")] public list[] list1;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs")]
    public partial class TSOresult {
        public string statusCode;
        public string errorCode;
        public string errorDescription;
    }

    [MessageContract(IsWrapped=false)]
    public partial class registerCampaignRequest {
        /// <summary>
        /// Each campaign operation has its own request and response contract, but all of them carry
        /// the same single TSO_DATA body, so the messages of the four operations differ only in
        /// their contract type.
        /// </summary>
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class registerCampaignResponse {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class readCampaignRequest {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class readCampaignResponse {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class editCampaignRequest {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class editCampaignResponse {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class deleteCampaignRequest {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class deleteCampaignResponse {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    public partial class CampaignWsClient : ClientBase<CampaignWs>, CampaignWs {

        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static CampaignWsClient() { lock (typeof(ClientBase<>)) new CampaignWsClient(); }

        /// <summary>
        /// Same pattern as the authentication client: the explicit member forwards to the channel,
        /// and the public ref overload below wraps and unwraps.
        /// </summary>
        registerCampaignResponse CampaignWs.registerCampaign(registerCampaignRequest request) {
            return base.Channel.registerCampaign(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void registerCampaign(ref TSO_DATA TSO_DATA) {
            // registerCampaign replaces the caller's TSO_DATA with the reply's, so attributes set
            // before the call are no longer reachable through that variable unless the reply
            // carries them too.
            TSO_DATA = ((CampaignWs)this).registerCampaign(new registerCampaignRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }

        readCampaignResponse CampaignWs.readCampaign(readCampaignRequest request) {
            return base.Channel.readCampaign(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void readCampaign(ref TSO_DATA TSO_DATA) {
            // readCampaign follows the same swap; the values read come back in the reply's
            // attributes and lists, not in the object that was sent.
            TSO_DATA = ((CampaignWs)this).readCampaign(new readCampaignRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }

        editCampaignResponse CampaignWs.editCampaign(editCampaignRequest request) {
            return base.Channel.editCampaign(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void editCampaign(ref TSO_DATA TSO_DATA) {
            // As above, an exception leaves the caller's TSO_DATA as it was, so a retry can resend
            // it unchanged.
            TSO_DATA = ((CampaignWs)this).editCampaign(new editCampaignRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }

        deleteCampaignResponse CampaignWs.deleteCampaign(deleteCampaignRequest request) {
            return base.Channel.deleteCampaign(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void deleteCampaign(ref TSO_DATA TSO_DATA) {
            // deleteCampaign likewise swaps in the reply, whose TSOresult is where the outcome is
            // reported.
            TSO_DATA = ((CampaignWs)this).deleteCampaign(new deleteCampaignRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }
    }
}

namespace SMSCenter.TurkcellLocationServices.KristalQuery {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://webservices.harita.turkcellteknoloji.com/")]
    public partial class TSO_DATA {
        /// <summary>
        /// The KristalQuery types sit under a different XML namespace from the LBM services, so
        /// each set serializes only against its own service.
        /// </summary>
        public TSOattributes TSOattributes;
        public TSOresult TSOresult;
    }

    [XmlType(Namespace="http://webservices.harita.turkcellteknoloji.com/")]
    public partial class TSOattributes {
        [XmlElement("attribute")] public attribute[] attribute;
        [XmlElement("list")] public list[] list;
    }

    [XmlType(Namespace="http://webservices.harita.turkcellteknoloji.com/")]
    public partial class attribute {
        public string name;
        public string value;
    }

    [XmlType(Namespace="http://webservices.harita.turkcellteknoloji.com/")]
    public partial class list {
        public string name;
        [XmlElement("attribute")] public attribute[] attribute;
        /// <summary>
        /// As in the campaign types, list1 is written under the element name list, so lists can
        /// nest to any depth.
        /// </summary>
        [XmlElement("list")] public list[] list1;
    }

    [XmlType(Namespace="http://webservices.harita.turkcellteknoloji.com/")]
    public partial class TSOresult {
        public string statusCode;
        public string errorCode;
        public string errorDescription;
    }

    [MessageContract(IsWrapped=false)]
    public partial class processRequest {
        /// <summary>
        /// process is the only operation of this client; its request and response each carry one
        /// TSO_DATA as the whole body.
        /// </summary>
        [MessageBodyMember(Namespace="http://webservices.harita.turkcellteknoloji.com/", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class processResponse {
        [MessageBodyMember(Namespace="http://webservices.harita.turkcellteknoloji.com/", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    public partial class KristalQueryAreaClient : ClientBase<KristalQueryArea>, KristalQueryArea {

        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static KristalQueryAreaClient() { lock (typeof(ClientBase<>)) new KristalQueryAreaClient(); }

        /// <summary>
        /// Explicit member that forwards to the channel.
        /// </summary>
        processResponse KristalQueryArea.process(processRequest request) {
            return base.Channel.process(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void process(ref TSO_DATA TSO_DATA) {
            // On return the caller's variable holds the reply's TSO_DATA; on a fault or transport
            // error the call throws and the variable is left untouched.
            TSO_DATA = ((KristalQueryArea)this).process(new processRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }
    }
}

namespace SMSCenter.TurkcellLocationServices.Msisdn {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs")]
    public partial class TSO_DATA {
        /// <summary>
        /// The msisdn service's TSO_DATA uses the same envelope in its own namespace.
        /// </summary>
        public TSOattributes TSOattributes;
        public TSOresult TSOresult;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs")]
    public partial class TSOattributes {
        [XmlElement("attribute")] public attribute[] attribute;
        [XmlElement("list")] public list[] list;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs")]
    public partial class attribute {
        public string name;
        public string value;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs")]
    public partial class list {
        /// <summary>
        /// Unlike the campaign and query lists, this list has no child lists: it holds a name and
        /// flat attributes only, so nesting is one level deep.
        /// </summary>
        public string name;
        [XmlElement("attribute")] public attribute[] attribute;
    }

    [XmlType(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs")]
    public partial class TSOresult {
        public string statusCode;
        public string errorCode;
        public string errorDescription;
    }

    [MessageContract(IsWrapped=false)]
    public partial class uploadMsisdnRequest {
        /// <summary>
        /// uploadMsisdn and getMsisdnCount share the body shape, each sending and receiving a
        /// single TSO_DATA.
        /// </summary>
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class uploadMsisdnResponse {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class getMsisdnCountRequest {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    [MessageContract(IsWrapped=false)]
    public partial class getMsisdnCountResponse {
        [MessageBodyMember(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs", Order=0)]
        public TSO_DATA TSO_DATA;
    }

    public partial class MsisdnWsClient : ClientBase<MsisdnWs>, MsisdnWs {

        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static MsisdnWsClient() { lock (typeof(ClientBase<>)) new MsisdnWsClient(); }

        /// <summary>
        /// Explicit member that forwards to the channel; the ref overload below is the public entry
        /// point.
        /// </summary>
        uploadMsisdnResponse MsisdnWs.uploadMsisdn(uploadMsisdnRequest request) {
            return base.Channel.uploadMsisdn(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void uploadMsisdn(ref TSO_DATA TSO_DATA) {
            // Swaps the caller's TSO_DATA for the reply's once the upload returns.
            TSO_DATA = ((MsisdnWs)this).uploadMsisdn(new uploadMsisdnRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }

        getMsisdnCountResponse MsisdnWs.getMsisdnCount(getMsisdnCountRequest request) {
            return base.Channel.getMsisdnCount(request);
        }

        /// <summary>Sends TSO_DATA and replaces it with the one the service answers.</summary>
        public void getMsisdnCount(ref TSO_DATA TSO_DATA) {
            // Whatever getMsisdnCount answers comes back inside the reply's TSO_DATA, which then
            // replaces the caller's variable.
            TSO_DATA = ((MsisdnWs)this).getMsisdnCount(new getMsisdnCountRequest { TSO_DATA = TSO_DATA }).TSO_DATA;
        }
    }
}

namespace SMSCenter.TurkcellServices.GetStatus {
    [System.ServiceModel.MessageContract]
    public partial class getStatusRequest {
    }

    [System.ServiceModel.MessageContract]
    public partial class getStatusResponse {
    }
}

namespace SMSCenter.TurkcellSgsServices.GetStatus {
    [System.ServiceModel.MessageContract]
    public partial class getStatusRequest {
    }

    [System.ServiceModel.MessageContract]
    public partial class getStatusResponse {
    }
}
