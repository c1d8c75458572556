// The client and message types of the Turkcell smart-services session contract (Authentication.cs),
// written from their callers; the endpoint comes from the config by the contract's ConfigurationName.
namespace SMSCenter.TcellSmartAuthenticationService {
    using System.ServiceModel;

    [MessageContract(WrapperName="createSession", WrapperNamespace="urn:SPGW", IsWrapped=true)]
    public partial class createSessionRequest1 {
        [MessageBodyMember(Namespace="", Order=0)] public string spId;
        [MessageBodyMember(Namespace="", Order=1)] public string serviceVariantId;
        [MessageBodyMember(Namespace="", Order=2)] public string password;
        public createSessionRequest1() { }
        public createSessionRequest1(string spId, string serviceVariantId, string password) {
            this.spId = spId; this.serviceVariantId = serviceVariantId; this.password = password;
        }
    }

    [MessageContract(WrapperName="createSessionResponse", WrapperNamespace="urn:SPGW", IsWrapped=true)]
    public partial class createSessionResponse1 {
        [MessageBodyMember(Namespace="", Order=0)] public string sessionId;
    }

    public partial class AuthenticationClient : ClientBase<Authentication>, Authentication {
        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static AuthenticationClient() { lock (typeof(ClientBase<>)) new AuthenticationClient(); }
        public AuthenticationClient() { }
        public AuthenticationClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public string createSession(string spId, string serviceVariantId, string password) {
            return Channel.createSession(spId, serviceVariantId, password);
        }
        public createSessionResponse1 createSession1(createSessionRequest1 request) {
            return Channel.createSession1(request);
        }
    }
}
