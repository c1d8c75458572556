/*
 * Calls external SOAP/WCF services that look up the phone numbers registered to a TCKN, or confirm
 * that a TCKN and an MSISDN belong together. Results are written onto the TcellSmartTcknQueryItem
 * passed in rather than returned. The token-based methods need a session id from GetNewSessionId,
 * passed on each call. The _Telekom methods instead build an HTTPS binding, resolve their endpoint
 * through GetEndPointAddress from config plus clientId, and tag each request with a new Guid
 * transaction id. Exceptions are caught and logged, and failures reach callers only through the
 * item's ErrorCode and ErrorDescription.
 */
using CMFNET.CommonLibrary;
using SMSCenter.SystemClasses.Address;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using SMSCenter.TcellSmartAuthenticationService;
using SMSCenter.TelekomServices.GetCustomerInfoQueryService;
using SMSCenter.TelekomServices.GetMSISDNListWithTCIDService;
using SMSCenter.TcellSmartConfirmTcknService;
using SMSCenter.TcellSmartGetMsisdnListForTCKNService;
namespace SMSCenter.DbJobCommander.TcellServices.SmartCapabilities
{
    public class SmartCapabilitiesHelper
    {

        /// <summary>
        /// Inputs are trimmed before createSession, and variant is passed before password there. A
        /// null argument makes Trim throw, which lands in the catch below like any service failure.
        /// </summary>
        public string GetNewSessionId(string userId, string password, string variant)
        {
            try
            {
                AuthenticationClient authClient = new AuthenticationClient();
                string sessionId = authClient.createSession(userId.Trim(), variant.Trim(), password.Trim());
                MainSystem.Context.LogTcellServiceInfoFormat("TCELLSMART NewSessionId requested, userId:{0} variant:{1} sessionId:{2} ", userId, variant, sessionId);

                return sessionId;

            }
            catch (Exception ex)
            {
                MainSystem.Context.LogTcellServiceError(ex.Message);
            }
            // The empty string is the only failure signal, because the exception is logged and not
            // rethrown. Callers must check for it before passing the id to the query methods.
            return "";
        }

        public void GetMsisdnListForTCKN(TcellSmartTcknQueryItem item, string sessionId)
        {
            try
            {
                // Each generated service namespace has its own token type of the same shape, so
                // the full name picks this service's type. A token built for the confirm service
                // cannot be assigned here.
                SMSCenter.TcellSmartGetMsisdnListForTCKNService.token smsToken = new SMSCenter.TcellSmartGetMsisdnListForTCKNService.token();
                smsToken.sessionId = sessionId;
                  
                toskaServiceTCKNSearchWs msisdnServices =  new toskaServiceTCKNSearchWs();
                msisdnServices.tokenValue = smsToken;

                // Requests at most 100 numbers per TCKN.
                int numRequestedCount = 100;
                // long.Parse throws on a null or non-numeric TCKN; the catch then records the
                // message in ErrorDescription and no request is sent.
                SMSCenter.TcellSmartGetMsisdnListForTCKNService.TCKNResult tCKNResult = msisdnServices.getMsisdnListForTCKN(long.Parse(item.TCKN), numRequestedCount);

               // The resultCode array is joined with commas, e.g. [5, 7] gives "5,7"; a null or
               // empty array gives "".
               item.MSISDN = (tCKNResult.resultCode != null && tCKNResult.resultCode.Length > 0) ? String.Join(",",tCKNResult.resultCode) : "";
               item.ErrorCode = tCKNResult.errorCode;
               item.ErrorDescription = tCKNResult.errorDescription;
               // Only the first element is kept as ResultCode, e.g. 5 for [5, 7]; it is 0 when the
               // array is null or empty.
               item.ResultCode = (tCKNResult.resultCode != null && tCKNResult.resultCode.Length > 0) ? (long)tCKNResult.resultCode[0] : 0L;

               MainSystem.Context.LogTcellServiceInfoFormat("TCELLSMART getMsisdnListForTCKN, sessionId:{0} tckno:{1}", sessionId, item.TCKN);
            }
            catch (Exception ex)
            {
                // Only ErrorDescription is touched on failure, so ErrorCode, MSISDN and ResultCode
                // keep whatever values the item already had.
                item.ErrorDescription = ex.Message;

                MainSystem.Context.LogTcellServiceError(ex.Message + " Stack Trace: " + ex.StackTrace);
            }
        }


        public void ConfirmMsisdnTckn( TcellSmartTcknQueryItem item, string sessionId )
        {
            try
            {
                SMSCenter.TcellSmartConfirmTcknService.token smsToken = new SMSCenter.TcellSmartConfirmTcknService.token();
                smsToken.sessionId = sessionId;

                toskaSecureMernisOperationsWs tcknServices = new toskaSecureMernisOperationsWs();
                tcknServices.tokenValue = smsToken;
                
                // Both values are parsed as single longs, so MSISDN must hold exactly one number;
                // a comma-joined list such as "5,7" throws FormatException and is caught below.
                SMSCenter.TcellSmartConfirmTcknService.Result serviceResult = tcknServices.confirmTcknMsisdn(long.Parse(item.TCKN), long.Parse( item.MSISDN));

                item.ErrorCode = serviceResult.errorCode;
                item.ErrorDescription = serviceResult.errorDescription;
                item.ResultCode = serviceResult.resultCode;

                MainSystem.Context.LogTcellServiceInfoFormat("TCELLSMART ConfirmMsisdnTckn, sessionId:{0} tckno:{1}, msisdn:{2}", sessionId, item.TCKN, item.MSISDN);
            }
            catch (Exception ex)
            {
                item.ErrorDescription = ex.Message;
                MainSystem.Context.LogTcellServiceError(ex.Message + " Stack Trace: " + ex.StackTrace);
            }
        }

        public void GetMsisdnListForTCKN_Telekom(TcellSmartTcknQueryItem item, string clientId)
        {
            // A fresh id per call is sent as the request Tid and repeated in logs and
            // ErrorDescription, so one call can be matched on both sides.
            string transactionId = System.Guid.NewGuid().ToString();
            System.ServiceModel.EndpointAddress qasEndpoint = null;
            try
            {
                //HTTP TRANSPORT SECURITY
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Security = new BasicHttpSecurity();
                // Transport mode means HTTPS, so the configured endpoint address must use the
                // https scheme or WCF rejects it.
                binding.Security.Mode = BasicHttpSecurityMode.Transport;

                qasEndpoint = GetEndPointAddress("GetMSISDNlistwithTCIDPortType", clientId);

                GetMSISDNlistwithTCIDPortTypeClient qasService = new GetMSISDNlistwithTCIDPortTypeClient(binding, qasEndpoint);

                getMSISDNlistwithTCIDRequest request = new getMSISDNlistwithTCIDRequest();
                request.RequestHeader = new SMSCenter.TelekomServices.GetMSISDNListWithTCIDService.RequestHeaderType();
                request.RequestHeader.BusinessProcessId = "getMSISDNlistwithTCID";
                request.RequestHeader.System = "DP-DMZ";
                request.RequestHeader.Tid = transactionId;
                request.RequestBody = new getMSISDNlistwithTCIDRequestType();
                request.RequestBody.TCID = item.TCKN;

                getMSISDNlistwithTCIDReply response = qasService.getMSISDNlistwithTCID(request);
                // Every number in MSISDN_LIST is joined with commas; no reply body or no list
                // gives "".
                item.MSISDN = (response.ReplyBody != null && response.ReplyBody.MSISDN_LIST != null) ? String.Join(",", response.ReplyBody.MSISDN_LIST) : "";

                // On success ErrorDescription carries the Tid echoed in the response header, and
                // ErrorCode 0 marks the call as completed.
                item.ErrorDescription = response.ResponseHeader.Tid;
                item.ErrorCode = 0;

                MainSystem.Context.LogTTelekomInfoFormat("TTELEKOM getMsisdnListForTCKN, endpoint:{0} clientId:{1} tckno:{2} msisdn:{3} tid:{4}", qasEndpoint.Uri, clientId, item.TCKN, item.MSISDN, transactionId);
            }
            catch (Exception ex)
            {
                
                // A fault whose message is exactly "No Msisdn found" (case-sensitive) counts as a
                // normal empty result: ErrorCode 0 and MSISDN "", not an error.
                if (ex.Message.Equals("No Msisdn found"))
                {
                    item.MSISDN = "";
                    item.ErrorDescription = "No Msisdn found " + transactionId;
                    item.ErrorCode = 0;
                    
                    MainSystem.Context.LogTTelekomInfoFormat("TTELEKOM getMsisdnListForTCKN, endpoint:{0} clientId:{1} tckno:{2} msisdn:{3} tid:{4}", qasEndpoint.Uri, clientId, item.TCKN, item.MSISDN, transactionId);
                }
                else
                {
                    // Every other exception sets ErrorCode 1, with the transaction id placed
                    // before the message.
                    item.ErrorCode = 1;
                    item.ErrorDescription =transactionId + " "+ ex.Message;
                    MainSystem.Context.LogTTelekomError("TTELEKOM getMsisdnListForTCKN ERROR tid : " + transactionId + " " + ex.Message + " Stack Trace: " + ex.StackTrace);
                }
            };
        }

        /// <summary>
        /// Finds the client endpoint with the given name in the system.serviceModel/client config
        /// section and appends clientId directly to its address, with no separator. SingleOrDefault
        /// throws if two entries share the name.
        /// </summary>
        private System.ServiceModel.EndpointAddress GetEndPointAddress(string configName, string clientId)
        {

            System.ServiceModel.Configuration.ClientSection clientSection = System.Configuration.ConfigurationManager.GetSection("system.serviceModel/client") as System.ServiceModel.Configuration.ClientSection;
            System.ServiceModel.Configuration.ChannelEndpointElement qasEndpoint = clientSection.Endpoints.Cast<System.ServiceModel.Configuration.ChannelEndpointElement>().SingleOrDefault(endpoint => endpoint.Name.Equals(configName));

            // Logs "null" when no endpoint entry matches configName.
            MainSystem.Context.LogTTelekomInfo("TTELEKOM qasEndpoint :" + (qasEndpoint?.ToString() == null ? "null" : qasEndpoint.Name + " address : " + qasEndpoint.Address.ToString() + " clientID : " + clientId));

            return new System.ServiceModel.EndpointAddress(qasEndpoint.Address?.ToString() + clientId);
        }

         public void ConfirmMsisdnTckn_Telekom(TcellSmartTcknQueryItem item, string clientId)
        {
            string transactionId = System.Guid.NewGuid().ToString();
            System.ServiceModel.EndpointAddress qasEndpoint = null;
            try
            {
                //HTTP TRANSPORT SECURITY
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Security = new BasicHttpSecurity();
                binding.Security.Mode = BasicHttpSecurityMode.Transport;

                qasEndpoint = GetEndPointAddress("GetCustomerInfoQueryPort", clientId);

                GetCustomerInfoQueryPortClient qasService = new GetCustomerInfoQueryPortClient(binding, qasEndpoint);

                // This service takes the header and body as separate arguments and returns the
                // response body through an out parameter.
                SMSCenter.TelekomServices.GetCustomerInfoQueryService.RequestHeaderType requestHeaderType = new SMSCenter.TelekomServices.GetCustomerInfoQueryService.RequestHeaderType();
                requestHeaderType.BusinessProcessId = "getCustomerInfoQuery";
                requestHeaderType.System = "DP-DMZ";
                requestHeaderType.Tid = transactionId;

                getCustomerInfoQueryRequestBodyType getCustomerInfoQueryRequestBodyType = new getCustomerInfoQueryRequestBodyType();
                getCustomerInfoQueryRequestBodyType.Msisdn = item.MSISDN;
                getCustomerInfoQueryRequestBodyType.TCID = item.TCKN;

                getCustomerInfoQueryResponseBodyType getCustomerInfoQueryResponseBodyType = null;


                qasService.getCustomerInfoQuery(requestHeaderType, getCustomerInfoQueryRequestBodyType, out getCustomerInfoQueryResponseBodyType);
                // ErrorDescription joins the transaction id, the service's result code and its
                // result message, separated by spaces.
                item.ErrorDescription = transactionId + " " + getCustomerInfoQueryResponseBodyType.ResultCode + " " + getCustomerInfoQueryResponseBodyType.ResultMessage;
                item.ErrorCode = 0;
                try
                {
                    // The result code arrives as a string; null or non-numeric text falls back to
                    // 0 while ErrorCode stays 0.
                    item.ResultCode = long.Parse(getCustomerInfoQueryResponseBodyType.ResultCode);
                }catch
                {
                    item.ResultCode = 0;
                }
            
                MainSystem.Context.LogTTelekomInfoFormat("TTELEKOM ConfirmMsisdnTckn, endpoint:{0} clientId:{1} tckno:{2} msisdn:{3} tid:{4}", qasEndpoint.Uri, clientId, item.TCKN ,item.MSISDN,transactionId);
            }
            catch (Exception ex)
            {
                item.ErrorCode = 1;
                // Here the transaction id follows the message directly, with no space between
                // them.
                item.ErrorDescription = ex.Message + transactionId;
                MainSystem.Context.LogTTelekomError("TTELEKOM ConfirmMsisdnTckn ERROR tid " + transactionId + " " + ex.Message + " Stack Trace: " + ex.StackTrace);
            }
        }

         public List<TcellSmartTcknQueryItem> TcknQueryItem_GetListByQueryId(int queryId)
         {
             // Delegates to the static loader so callers can fetch a query's items through the
             // helper.
             return TcellSmartTcknQueryItem.GetListByQueryId(queryId);
         }
    }
}
