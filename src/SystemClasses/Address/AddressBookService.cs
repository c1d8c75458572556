/*
 * Client proxy that calls an address book SOAP web service. Each public method packs its arguments
 * into an object array and hands it to the inherited Invoke. Invoke serializes the array as a
 * document/literal wrapped request, posts it to the Url set by the constructor and waits for the
 * reply. None of the three operations returns a value, so a caller learns of a failed call only
 * through an exception thrown by Invoke. The shown methods need no particular call order and keep
 * no state of their own beyond the inherited Url and connection settings.
 */
namespace SMSCenter.SystemClasses.Address
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The binding attribute names the SOAP binding that the methods below belong to. The debugger
    /// attribute makes the debugger step over these proxy methods instead of into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AddressBookService", Namespace="http://tempuri.org/")]
    public class AddressBookService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The endpoint comes only from this argument, and no default address is set here, so the
        /// url must point at the service before any method is called.
        /// </summary>
        public AddressBookService(string url) {
            this.Url = url;
        }
        
        /// <summary>
        /// The action string and the request and response namespaces set here are sent with each
        /// call, so they have to match the service's contract.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/NewRecipient", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void NewRecipient(int listRecipientId, System.DateTime createDate, string description, string name, string surname, string fixedMobilePhone, string email, string tcKimlik, string vergiNo, string gender, System.Nullable<System.DateTime> birthdate, byte permissionStatus, byte kvkkPermissionStatus, int listId, string listName = null, System.Nullable<bool> isActiveSms = default(System.Nullable<bool>), System.Nullable<bool> isActiveMail = default(System.Nullable<bool>), System.Nullable<bool> isActiveMms = default(System.Nullable<bool>), System.Nullable<bool> isActiveIvr = default(System.Nullable<bool>), System.Nullable<bool> isActivePush = default(System.Nullable<bool>), System.Nullable<bool> isActiveWhatsapp = default(System.Nullable<bool>), System.Nullable<bool> isActiveCallCenter = default(System.Nullable<bool>), System.Nullable<int> cityId = default(System.Nullable<int>), System.Nullable<int> districtId = default(System.Nullable<int>), string fullAddress = null) {
            // Invoke looks up this method's SOAP metadata by the name given and maps the array to
            // message parts by position. The array order must therefore follow the parameter list
            // exactly, and adding or moving a parameter means changing both. Trailing optional
            // arguments that a caller leaves out go out as their defaults. For example, a call
            // passing only the first fourteen arguments sends listName and fullAddress as null,
            // and sends the seven channel flags, cityId and districtId without a value.
            this.Invoke("NewRecipient", new object[] {
                        listRecipientId,
                        createDate,
                        description,
                        name,
                        surname,
                        fixedMobilePhone,
                        email,
                        tcKimlik,
                        vergiNo,
                        gender,
                        birthdate,
                        permissionStatus,
                        kvkkPermissionStatus,
                        listId,
                        listName,
                        isActiveSms,
                        isActiveMail,
                        isActiveMms,
                        isActiveIvr,
                        isActivePush,
                        isActiveWhatsapp,
                        isActiveCallCenter,
                        cityId,
                        districtId,
                        fullAddress});
        }
        
        /// <summary>
        /// Reports a permission change for one mobile number. Status and source travel as single
        /// bytes, and processDate may be null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ETKPermStateChanged", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ETKPermStateChanged(string mobileNumber, byte etkPermissionStatus, byte etkPermissionSource, string description, System.Nullable<System.DateTime> processDate) {
            // The same positional rule applies here: the five values must stay in parameter order.
            this.Invoke("ETKPermStateChanged", new object[] {
                        mobileNumber,
                        etkPermissionStatus,
                        etkPermissionSource,
                        description,
                        processDate});
        }
        
        /// <summary>
        /// Mirrors the call above for the KVKK permission. The two calls differ only in operation
        /// name, action, and the names of the status and source parts.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/KVKKPermStateChanged", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void KVKKPermStateChanged(string mobileNumber, byte kvkkPermissionStatus, byte kvkkPermissionSource, string description, System.Nullable<System.DateTime> processDate) {
            this.Invoke("KVKKPermStateChanged", new object[] {
                        mobileNumber,
                        kvkkPermissionStatus,
                        kvkkPermissionSource,
                        description,
                        processDate});
        }
    }
}
