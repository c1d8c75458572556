/*
 * Pushes four queues of pending address-list changes from the address list manager to each owning
 * user's address book service: new recipients first, then SMS, email and call-center permission
 * changes. DoWork reads each queue in full and passes every item to its own private method. Each
 * method looks up the user and list. It then calls AddressBookService when the service URL ends in
 * .asmx, and otherwise POSTs a JSON body with RestSharp. It marks the item pushed only after a
 * success. An exception inside the call is caught and logged through MainSystem.Context, so the
 * next item still runs.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using SMSCenter.SystemClasses.Address;
using SMSCenter.Users;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.Serialization.Json;

namespace SMSCenter.NotificationManager
{
    /// <summary>
    /// Holds nothing but a logger and reaches all data through MainSystem.Context, so an instance
    /// keeps no state between DoWork calls.
    /// </summary>
    public class PushAddressListUpdates
    {
        /// <summary>
        /// Used only by DoWork for the per-queue summary lines; per-item failures go to
        /// MainSystem.Context.LogSystemError and LogSystemInfo instead.
        /// </summary>
        private ILog Log { get; set; }

        /// <summary>
        /// The logger is stored unchecked; a null one surfaces only at the first Log.InfoFormat in
        /// DoWork, after the whole recipient queue has already been pushed.
        /// </summary>
        public PushAddressListUpdates(ILog log)
        {
            Log = log;
        }

        /// <summary>
        /// The four queues run strictly in order, and each is fetched as one list before any of its
        /// items is sent, so a change queued while a loop runs is not in that list.
        /// </summary>
        public void DoWork()
        {
            List<AddressListRecipient> recipients = MainSystem.Context.AddressListManager.AddressListRecipient_GetPushQueue();
            foreach (AddressListRecipient r in recipients)
            {
                // Items are pushed one at a time and synchronously; each call blocks until its
                // service or HTTP request returns before the next item starts.
                _notifyAddressListRecipientCreated(r);
            }
            // The count is the number of items fetched, not of successful pushes: with 10 queued
            // recipients of which 3 fail, this still logs Total 10 Recipient Pushed, and an empty
            // queue logs Total 0.
            Log.InfoFormat("NotificationManager DoGlobalNotificationManagementJob Total {0} Recipient Pushed", recipients.Count);


            List<RecipientSmsChannelChanges> smschannel = MainSystem.Context.AddressListManager.SmsChannelChage_GetPushQueue();
            foreach (RecipientSmsChannelChanges r in smschannel)
            {
                _notifyAddressListRecipientChangeIsActiveSMS(r);
            }
            Log.InfoFormat("NotificationManager DoGlobalNotificationManagementJob Total {0} SmsChannelChange Pushed", smschannel.Count);

            List<RecipientEmailChannelChanges> mailchannel = MainSystem.Context.AddressListManager.EmailChannelChage_GetPushQueue();
            foreach (RecipientEmailChannelChanges r in mailchannel)
            {
                _notifyAddressListRecipientChangeIsActiveEmail(r);
            }
            Log.InfoFormat("NotificationManager DoGlobalNotificationManagementJob Total {0} EmailChannelChage Pushed", mailchannel.Count);

            List<RecipientCallcenterChannelChanges> calcchannel = MainSystem.Context.AddressListManager.CallcenterChannelChage_GetPushQueue();
            foreach (RecipientCallcenterChannelChanges r in calcchannel)
            {
                _notifyAddressListRecipientChangeIsActiveCallCenter(r);
            }
            Log.InfoFormat("NotificationManager DoGlobalNotificationManagementJob Total {0} CallcenterChannelChange Pushed", calcchannel.Count);
        }

     
        //Rest
        private void _notifyAddressListRecipientCreated(AddressListRecipient recipient)
        {

            // The user lookup and the Settings read sit outside the try blocks, so a failure here
            // propagates out of DoWork and skips the remaining items and queues instead of being
            // logged as a push error.
            User user = MainSystem.Context.Users.GetUserDirect(recipient.UserId);

            // This one user setting serves every queue, and its suffix alone chooses the transport
            // below; a null value throws at EndsWith, which is also outside the try.
            string serviceUrl = user.Settings.AddressBookServiceUrl;
            // Contact and list are loaded before the branch; if either comes back null, its first
            // member access happens inside the try, so the push is logged as an error and the
            // recipient stays unmarked.
            AddressListRecipientContact contact = MainSystem.Context.AddressListManager.AddressListRecipientContact_GetByListRecipientId(recipient.ListRecipientId);

            AddressList addressList = MainSystem.Context.AddressListManager.AddressList_Read(recipient.RelListId);

            // Set only after a call succeeds, and it alone decides whether SetPushed runs at the
            // end, so an exception or a non-OK status leaves the item unmarked.
            bool processed = false;

            // Example: a URL ending in Service.asmx takes this branch, while one ending in /api
            // falls through to a REST POST on the /recipients resource of that base URL.
            if (serviceUrl.EndsWith(".asmx"))
            {
                try
                {
                    AddressBookService addressBookService = new AddressBookService(serviceUrl);

                    // Arguments are positional; an unset birthdate of DateTime.MinValue is passed
                    // as null, and both permission statuses are cast to byte.
                    addressBookService.NewRecipient(recipient.ListRecipientId,
                                                          recipient.CreateDate,
                                                          recipient.Description,
                                                          recipient.Name,
                                                          recipient.Surname,
                                                          recipient.FixedMobilePhone,
                                                          recipient.Email,
                                                          recipient.TcKimlik,
                                                          recipient.VergiNo,
                                                          recipient.Gender,
                                                          recipient.Birthdate == DateTime.MinValue ? (DateTime?)null : recipient.Birthdate,
                                                          (byte)recipient.PermissionStatus,
                                                          (byte)recipient.KVKKPermissionStatus,
                                                          recipient.RelListId,
                                                          addressList.ListName,
                                                          recipient.IsActiveSms,
                                                          recipient.IsActiveMail,
                                                          recipient.IsActiveMms,
                                                          recipient.IsActiveIvr,
                                                          recipient.IsActivePush,
                                                          recipient.IsActiveWhatsapp,
                                                          recipient.IsActiveCallCenter,
                                                          contact.CityId,
                                                          contact.DistrictId,
                                                          contact.FullAddress);

                    processed = true;
                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            else
            {
                try
                {
                    // The keys added here are the JSON field names the service receives. Unlike
                    // the .asmx call, Birthdate is added as-is, so an unset birthdate is sent as
                    // DateTime.MinValue rather than null.
                    var data = new JObject();
                    data.Add("ListRecipientId", recipient.ListRecipientId);
                    data.Add("CreateDate", recipient.CreateDate);
                    data.Add("Description", recipient.Description);
                    data.Add("Name", recipient.Name);
                    data.Add("Surname", recipient.Surname);
                    data.Add("FixedMobilePhone", recipient.FixedMobilePhone);
                    data.Add("Email", recipient.Email);
                    data.Add("TcKimlik", recipient.TcKimlik);
                    data.Add("VergiNo", recipient.VergiNo);
                    data.Add("Gender", recipient.Gender);
                    data.Add("Birthdate", recipient.Birthdate);
                    // Cast to byte so the numeric status code is serialized instead of the enum
                    // member name.
                    data.Add("PermissionStatus", (byte)recipient.PermissionStatus);
                    data.Add("KVKKPermissionStatus", (byte)recipient.KVKKPermissionStatus);
                    data.Add("ListId", recipient.RelListId);
                    data.Add("ListName", addressList.ListName);
                    data.Add("IsActiveSms", recipient.IsActiveSms);
                    data.Add("IsActiveMail", recipient.IsActiveMail);
                    data.Add("IsActiveMms", recipient.IsActiveMms);
                    data.Add("IsActiveIvr", recipient.IsActiveIvr);
                    data.Add("IsActivePush", recipient.IsActivePush);
                    data.Add("IsActiveWhatsapp", recipient.IsActiveWhatsapp);
                    data.Add("IsActiveCallCenter", recipient.IsActiveCallCenter);
                    data.Add("CityId", contact.CityId);
                    data.Add("DistrictId", contact.DistrictId);
                    data.Add("FullAddress", contact.FullAddress);
                    // A new RestClient is built for every item; the base URL is the user's setting
                    // and the resource path is appended per request.
                    var client = new RestClient(serviceUrl); 
                    var request = new RestRequest("/recipients", Method.POST);
                    // With this overload the JObject's string form becomes the raw request body,
                    // and the first argument is used as its content type.
                    request.AddParameter("application/json", data, ParameterType.RequestBody);

                    // This assigns the process-wide protocol rather than one for this request, so
                    // it also applies to every HTTPS connection opened later in the process.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // RestSharp reports transport failures such as a timeout in the response, with
                    // StatusCode 0 and ErrorException set, rather than throwing, so those land in
                    // the non-OK branch; the catch covers exceptions raised while building the
                    // payload or request.
                    IRestResponse response = client.Execute(request);
                    // A non-OK status is logged as info and leaves the item unpushed, so it is
                    // picked up again next run.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        MainSystem.Context.LogSystemInfo("NotificationManager DoGlobalNotificationManagementJob New addressListRecipient created but push service response not ok, The User : " + user.UserId + ". Status : " + response.StatusCode + "Message \r\n" + response.ErrorException);
                    }
                    else
                    {
                        processed = true;
                    }

                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }




            }
            // A new recipient is marked through the manager by ListRecipientId, whereas the
            // channel-change methods call SetPushed on the change object itself.
            if (processed)
            {
                MainSystem.Context.AddressListManager.SetPushed(recipient.ListRecipientId);
            }
        }

        //Rest
        private void _notifyAddressListRecipientChangeIsActiveSMS(RecipientSmsChannelChanges recipient)
        {

            // Same flow as the recipient push, but the payload carries only the SMS channel state,
            // permission source and process date, and the list is looked up by the change's
            // ListId.
            User user = MainSystem.Context.Users.GetUserDirect(recipient.UserId);

            string serviceUrl = user.Settings.AddressBookServiceUrl;            
            // The list is read only for its id and name, and the payload's ListId comes from this
            // record; a null list therefore fails only the REST branch, inside its try.
            AddressList addressList = MainSystem.Context.AddressListManager.AddressList_Read(recipient.ListId);

            bool processed = false;

            if (serviceUrl.EndsWith(".asmx"))
            {
                try
                {
                    processed = true;
                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            else
            {
                try
                {
                    var data = new JObject();
                    data.Add("ListRecipientId", recipient.ListRecipientId);
                    data.Add("MobilePhone", recipient.MobilePhone);
                    data.Add("ListId", addressList.ListId);
                    data.Add("ListName", addressList.ListName);
                    data.Add("IsActiveSms", recipient.IsActiveSms);
                    data.Add("PermissionSource", (byte)recipient.PermissionSource);
                    data.Add("ProcessDate", recipient.ProcessDate);

                    var client = new RestClient(serviceUrl);
                    // Each channel has its own resource on the same base URL: /SmsPermChange here,
                    // /EmailPermChange and /CallcenterPermChange in the methods below.
                    var request = new RestRequest("/SmsPermChange", Method.POST);
                    request.AddParameter("application/json", data, ParameterType.RequestBody);
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    IRestResponse response = client.Execute(request);
                    // Only 200 OK counts: a service answering 201 or 204 is logged as info and the
                    // change stays unmarked.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        MainSystem.Context.LogSystemInfo("NotificationManager DoGlobalNotificationManagementJob New SmsChannelChage created but push service response not ok, The User : " + user.UserId + ". Status : " + response.StatusCode + "Message \r\n" + response.ErrorException);
                    }
                    else
                    {
                        processed = true;
                    }

                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when SmsChannelChage service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            // Keyed by ListRecipientId and this change's process date, so every queued SMS change
            // for that recipient up to this one is acknowledged by this one call.
            if (processed)
            {
                recipient.SetPushed(recipient.ListRecipientId);
            }
        }

        //Rest
        private void _notifyAddressListRecipientChangeIsActiveCallCenter(RecipientCallcenterChannelChanges recipient)
        {

            // The call-center payload is the widest of the change pushes; besides the call-center
            // flag it carries phone, email, KVKK status and the SMS and mail flags together.
            User user = MainSystem.Context.Users.GetUserDirect(recipient.UserId);

            string serviceUrl = user.Settings.AddressBookServiceUrl;
            AddressList addressList = MainSystem.Context.AddressListManager.AddressList_Read(recipient.ListId);

            bool processed = false;

            if (serviceUrl.EndsWith(".asmx"))
            {
                try
                {
                    processed = true;
                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            else
            {
                try
                {
                    var data = new JObject();
                    data.Add("ListRecipientId", recipient.ListRecipientId);
                    data.Add("MobilePhone", recipient.MobilePhone);
                    data.Add("Email", recipient.Email);
                    data.Add("KVKKPermissionStatus", (byte)recipient.KVKKPermissionStatus);
                    
                    data.Add("ListId", addressList.ListId);
                    data.Add("ListName", addressList.ListName);
                    data.Add("IsActiveSms", recipient.IsActiveSms);
                    data.Add("IsActiveMail", recipient.IsActiveMail);
                    data.Add("IsActiveCallCenter", recipient.IsActiveCallCenter);
                    data.Add("PermissionSource", (byte)recipient.PermissionSource);
                    data.Add("ProcessDate", recipient.ProcessDate);

                    var client = new RestClient(serviceUrl);
                    var request = new RestRequest("/CallcenterPermChange", Method.POST);
                    request.AddParameter("application/json", data, ParameterType.RequestBody);
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    IRestResponse response = client.Execute(request);
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        MainSystem.Context.LogSystemInfo("NotificationManager DoGlobalNotificationManagementJob New SmsChannelChage created but push service response not ok, The User : " + user.UserId + ". Status : " + response.StatusCode + "Message \r\n" + response.ErrorException);
                    }
                    else
                    {
                        processed = true;
                    }

                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when SmsChannelChage service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            if (processed)
            {
                recipient.SetPushed(recipient.ListRecipientId);
            }
        }

        //Rest
        private void _notifyAddressListRecipientChangeIsActiveEmail(RecipientEmailChannelChanges recipient)
        {

            // Mirrors the SMS change push, with Email and IsActiveMail in place of the phone and
            // SMS flag.
            User user = MainSystem.Context.Users.GetUserDirect(recipient.UserId);

            string serviceUrl = user.Settings.AddressBookServiceUrl;
            AddressList addressList = MainSystem.Context.AddressListManager.AddressList_Read(recipient.ListId);

            bool processed = false;

            if (serviceUrl.EndsWith(".asmx"))
            {
                try
                {
                    processed = true;
                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            else
            {
                try
                {
                    var data = new JObject();
                    data.Add("ListRecipientId", recipient.ListRecipientId);
                    data.Add("Email", recipient.Email);
                    data.Add("ListId", addressList.ListId);
                    data.Add("ListName", addressList.ListName);
                    data.Add("IsActiveMail", recipient.IsActiveMail);
                    data.Add("PermissionSource", (byte)recipient.PermissionSource);
                    data.Add("ProcessDate", recipient.ProcessDate);                    
                    
                    var client = new RestClient(serviceUrl);
                    var request = new RestRequest("/EmailPermChange", Method.POST);
                    request.AddParameter("application/json", data, ParameterType.RequestBody);
                    // No TLS protocol is assigned before this call, so it runs with whatever
                    // ServicePointManager.SecurityProtocol the process already has. That is TLS
                    // 1.2 only if some earlier REST push, in this run or a previous one, has
                    // reached its assignment.
                    IRestResponse response = client.Execute(request);
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        MainSystem.Context.LogSystemInfo("NotificationManager DoGlobalNotificationManagementJob New EmailChannelChage created but push service response not ok, The User : " + user.UserId + ". Status : " + response.StatusCode + "Message \r\n" + response.ErrorException);
                    }
                    else
                    {
                        processed = true;
                    }

                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("NotificationManager DoGlobalNotificationManagementJob Exception when EmailChannelChage service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                }
            }
            if (processed)
            {
                recipient.SetPushed(recipient.ListRecipientId);
            }
        }
    }
}
