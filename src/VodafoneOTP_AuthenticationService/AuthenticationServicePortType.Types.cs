// The generated types that AuthenticationServicePortType.cs names and that are missing from the first commit
// (the contract has no client and no caller, so they carry no members).
namespace SMSCenter.VodafoneOTP_AuthenticationService {
    [System.ServiceModel.MessageContract]
    public partial class authenticateRequest {
    }

    [System.ServiceModel.MessageContract]
    public partial class authenticateResponse {
    }

    public partial class Exception1 {
    }

    public partial class usernamePassword {
    }
}
