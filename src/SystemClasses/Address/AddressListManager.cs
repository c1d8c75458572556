/*
 * Exposes address lists, their recipients, custom fields, per-list configuration, sharing records,
 * permission histories, IYS retailer records and push queues through one service object that keeps
 * no state of its own. Nearly every method either builds a blank domain object to reach an
 * instance method or calls a static method on the domain class, then returns that call's result
 * unchanged. Because nothing is stored between calls, the methods can be called in any order and
 * each call stands alone. A few methods add steps of their own. Recipient creation follows up with
 * a fixed-address update, bulk import stamps reserved ids onto the caller's table before queuing a
 * database job, and permission-history creation starts a background notification to a per-user
 * address book service over SOAP or REST.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using SMSCenter.Gateway.Routes;
using SMSCenter.IYSOrg;
using SMSCenter.SystemClasses.PermissionPDF;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Users;

namespace SMSCenter.SystemClasses.Address
{
    /// <summary>
    /// Declares no fields, so every method works only with its arguments and the domain classes it
    /// calls. One instance can serve any number of calls, and calls do not affect each other
    /// through the manager.
    /// </summary>
    public class AddressListManager : ServiceBase
    {

        #region AddressList Operations

        /// <summary>
        /// The constructor body is empty, and whatever ServiceBase's constructor does still runs
        /// first. Creating a manager does no address-list work by itself.
        /// </summary>
        public AddressListManager()
        {

        }

        ///<summary>
		///<para>Operation: Creates a AddressList object and returns it.</para>
		///</summary>
		public AddressList AddressList_Create(AddressList addressList)
        {
            // Create is called on the caller's own instance, and that same reference is returned,
            // not a copy. Whatever Create writes into the object is therefore visible both through
            // the argument and through the return value.
            addressList.Create();
            return addressList;
        }

        ///<summary>
		///<para>Operation: Reads a AddressList object by the given specifications and returns it.</para>
		///</summary>
		public AddressList AddressList_Read(int listId)
        {
            // A blank AddressList is filled by Read and returned without any check. A caller that
            // needs to know whether listId matched must inspect the returned object's state or
            // rely on Read to throw.
            AddressList rt = new AddressList();
            rt.Read(listId);
            return rt;
        }

        ///<summary>
		///<para>Operation: Reads a AddressList object by the given specifications and returns it.</para>
		///</summary>
		public AddressList AddressList_ReadByUserId(int listId, int userId)
        {
            // Same pattern as AddressList_Read, but both the list id and the user id go to
            // ReadByUserId, which decides how the user id narrows the lookup. The filled instance
            // is returned as is.
            AddressList rt = new AddressList();
            rt.ReadByUserId(listId, userId);
            return rt;
        }

        ///<summary>
		///<para>Operation: Reads a AddressList object by the given specifications and returns it.</para>
		///</summary>
		public AddressList AddressList_ReadByName(string name, int userId)
        {
            // Looks a list up by name together with a user id. As with the other reads, the
            // instance ReadByName filled is returned with no found check here, and the name is
            // passed through without trimming or case change.
            AddressList rt = new AddressList();
            rt.ReadByName(name, userId);
            return rt;
        }

        ///<summary>
		///<para>Operation: Delete a AddressList object by the given specifications.</para>
		///</summary>
		public int AddressList_Delete(int listId)
        {
            // Delete is an instance method, so a throwaway AddressList is created only to reach
            // it. The id comes from the argument, not from the instance, and the integer Delete
            // returns is handed back untouched.
            AddressList list = new AddressList();
            return list.Delete(listId);
        }

        ///<summary>
		///<para>Operation: Deletes all recipients of a AddressList object by the given specifications.</para>
		///</summary>
		public int AddressList_DeleteAllRecipients(int listId)
        {
            // Calls DeleteAllRecipients on a throwaway instance, passing only the list id. The
            // returned integer is that method's own result, passed through unchanged.
            AddressList list = new AddressList();
            return list.DeleteAllRecipients(listId);
        }

        ///<summary>
		///<para>Operation: Update a AddressList object listName, listComment, addressListSourceType properties and returns the executed result value.</para>
		///</summary>
		public int AddressList_UpdateNameComment(int listId, string listName, string listComment, AddressListSourceType addressListSourceType)
        {
            // The fresh instance only gives access to UpdateNameComment. All four values travel as
            // arguments, so properties set on some other AddressList object have no effect on this
            // update.
            AddressList rt = new AddressList();
            return rt.UpdateNameComment(listId, listName, listComment, addressListSourceType);
        }

        ///<summary>
		///<para>Operation: Update a AddressList object listName, listComment, parentId, addressListSourceType properties and returns the executed result value.</para>
		///</summary>
		public int AddressList_UpdateNameCommentParentId(int listId, string listName, string listComment, int parentId, AddressListSourceType addressListSourceType)
        {
            // Adds a parent id to the same update. The parent is taken as given: nothing here
            // checks that it names an existing list or that it differs from listId.
            AddressList rt = new AddressList();
            return rt.UpdateNameCommentParentId(listId, listName, listComment, parentId, addressListSourceType);
        }


        ///<summary>
		///<para>Operation: Update a AddressList object listName, listComment, parentId, dataSourceTimeToLive, addressListSourceType properties and returns the executed result value.</para>
		///</summary>
		public int Addresslist_UpdateNameCommentParentIdDataSourceTimeToLive(int listId, string listName, string listComment, int parentId, AddressListSourceType addressListSourceType, int timeToLive)
        {
            // Takes the same values as the parent-id update plus timeToLive, which is forwarded
            // last, after the source type. parentId and timeToLive are both plain ints, so
            // swapping them at a call site would compile without warning.
            AddressList rt = new AddressList();
            return rt.UpdateNameCommentParentIdDataSourceTimeToLive(listId, listName, listComment, parentId, addressListSourceType,timeToLive);
        }

        ///<summary>
		///<para>Operation: Update a AddressList object parentId property and returns the executed result value.</para>
		///</summary>
		public int AddressList_UpdateParentId(int listId, int parentId)
        {
            // Only the list id and the new parent id reach UpdateParentId. Name, comment and
            // source type are not passed, so they are not part of this call.
            AddressList rt = new AddressList();
            return rt.UpdateParentId(listId, parentId);
        }

        /// <summary>
        /// Asks the static AddressList.UpdateActiveRecipientCount to refresh the count for a single
        /// list id and returns its integer result.
        /// </summary>
        public int AddressList_UpdateActiveRecipientCount(int listId)
        {
            return AddressList.UpdateActiveRecipientCount(listId);
        }

        /// <summary>
        /// String overload for several lists at once. listIds goes through as one string, so its
        /// format is whatever the static overload expects; nothing here splits, trims or validates
        /// it.
        /// </summary>
        public int AddressList_UpdateActiveRecipientCount(String listIds)
        {
            return AddressList.UpdateActiveRecipientCount(listIds);

        }

        /// <summary>
        /// Returns the static total of active recipients across one user's lists, with no per-list
        /// breakdown.
        /// </summary>
        public int AddressList_GetTotalActiveCount_ByUser(int UserId)
        {
            return AddressList.GetTotalActiveRecipientCount_ByUserId(UserId);
        }

        ///<summary>
		///<para>Operation: Updates the datetime values of a AddressList object by the given specifications.</para>
		///</summary>
		public int AddressList_UpdateDates(int listId)
        {
            // UpdateDates receives only the id, so which date columns change, and to what time, is
            // decided inside AddressList.
            AddressList list = new AddressList();
            return list.UpdateDates(listId);
        }

        ///<summary>
		///<para>Operation: Returns AddressList count.</para>
		///</summary>
		public int AddressList_GetNameCount_ByUserId(int userId, string name)
        {
            // Forwards userId and name, in that order, to the static counter and returns the
            // number unchanged. No trimming or case folding of name happens here.
            return AddressList.GetNameCount_ByUserId(userId,name);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId.</para>
		///</summary>
		public List<AddressList> AddressList_GetAllListByUser(int userId)
        {
            // The list comes straight from the static AddressList query. Whether an empty list or
            // null means the user has no lists is decided there.
            return AddressList.GetAllListByUser(userId);
        }
        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId and addressListSourceType.</para>
		///</summary>
		public List<AddressList> AddressList_GetAllListByUser(int userId, AddressListSourceType source)
        {
            // This overload adds a source-type filter. The one-argument form above calls a
            // different static overload, one with no source at all, rather than passing a default
            // value.
            return AddressList.GetAllListByUser(userId, source);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId.</para>
		///</summary>
		public List<AddressList> AddressList_GetRootListByUser(int userId)
        {
            // Delegates to the root-level static query. The group and leaf methods below are
            // separate static queries over the same user.
            return AddressList.GetRootListByUser(userId);
        }
        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId.</para>
		///</summary>
		public List<AddressList> AddressList_GetGroupListByUser(int userId)
        {
            // No source filter is used here. AddressList_GetGroupListByUserAndSource below reaches
            // the source-filtered overload of the same static method.
            return AddressList.GetGroupListByUser(userId);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId and data source type.</para>
		///</summary>
		public List<AddressList> AddressList_GetGroupListByUserAndSource(int userId, AddressListSourceType source)
        {
            // Despite the wrapper's longer name, this calls the two-argument GetGroupListByUser
            // overload. The group query and its source-filtered form share one static method name.
            return AddressList.GetGroupListByUser(userId, source);
        }

        public List<AddressList> AddressList_GetLeafListByUser(int userId)
        {
            // Returns the user's leaf lists through the static query, with no source filter and no
            // paging.
            return AddressList.GetLeafListByUser(userId);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId.</para>
		///</summary>
		public List<AddressList> AddressList_GetWritableLeafListByUser(int userId,AddressListSourceType source = AddressListSourceType.MANUAL)
        {
            // When source is omitted it defaults to AddressListSourceType.MANUAL, so a call with
            // only userId is a MANUAL query. Any other source has to be passed explicitly.
            return AddressList.GetWritableLeafListByUser(userId,source);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given parentId and userId.</para>
		///</summary>
		public List<AddressList> AddressList_GetSubLists(int listId, int userId, string orderColumnName = null, bool orderAscending = true)
        {
            // listId is the parent whose children are wanted. orderColumnName defaults to null and
            // orderAscending to true, and both are passed on unchanged, so what ordering a null
            // column gives is up to GetSubLists.
            return AddressList.GetSubLists(listId, userId, orderColumnName, orderAscending);
        }
        ///<summary>
		///<para>Operation: Returns DataTable of AddressList objects by the given parentId and userId.</para>
		///</summary>
		public DataTable AddressList_GetSubListsDataTable(int listId, int userId, string orderColumnName = null, bool orderAscending = true)
        {
            // Takes the same arguments as AddressList_GetSubLists, but the static call returns a
            // DataTable. Callers get raw columns instead of AddressList objects.
            return AddressList.GetSubListsDataTable(listId, userId, orderColumnName, orderAscending);
        }
        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects.</para>
		///</summary>
		public List<AddressList> AddressList_GetRecipientAddressLists(int listRecipientId)
        {
            // GetRecipientLists is an instance method, so an empty AddressList serves only as the
            // receiver. The lists tied to listRecipientId come back exactly as that method returns
            // them.
            AddressList list = new AddressList();
            return list.GetRecipientLists(listRecipientId);
        }
        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects.</para>
		///</summary>
		public List<AddressList> AddressList_GetRecipientExcludedAddressLists(int listRecipientId, int userId)
        {
            // Calls GetRecipientExcludedLeafLists, so the result comes from a leaf-list query
            // scoped by both the recipient id and the user id.
            AddressList rt = new AddressList();
            return rt.GetRecipientExcludedLeafLists(listRecipientId, userId);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given overloaded parameters.</para>
		///</summary>
		public List<AddressList> AddressList_GetRootListPageableWithOrderAndFilter(int userId, int pageIndex, int pageSize, string orderColumnName, bool orderAscending, string searchStr, out int totalCount)
        {
            // totalCount is an out parameter set by the static call alongside the page. A pager
            // can show the full count next to one page of AddressList objects.
            return AddressList.GetRootListPageableWithOrderAndFilter(userId, pageIndex, pageSize, orderColumnName, orderAscending, searchStr, out totalCount);
        }

        ///<summary>
		///<para>Operation: Returns DataTable of AddressList objects by the given overloaded parameters.</para>
		///</summary>
		public DataTable AddressList_GetRootListPageableWithOrderAndFilterDt(int userId,
                                                                        int pageIndex,
                                                                        int pageSize,
                                                                        string orderColumnName,
                                                                        string searchStr,
                                                                        out int totalCount,
                                                                        bool orderAscending=true)
        {
            // orderAscending sits last here with a default of true, but the static method expects
            // it right after orderColumnName, so this wrapper moves it. Keep that mapping intact
            // if parameters are added. A call with only the required arguments sorts ascending.
            return AddressList.GetRootListPageableWithOrderAndFilterDt(userId, pageIndex, pageSize, orderColumnName, orderAscending, searchStr, out totalCount);
        }

        public DataTable AddressList_GetRootGroupSubListsPageableWithOrderAndFilter(int userId,
                                                                        int groupId,
                                                                        int pageIndex,
                                                                        int pageSize,
                                                                        string orderColumnName,
                                                                        string searchStr,
                                                                        out int totalCount,
                                                                        bool orderAscending=true, 
                                                                     AddressListSourceType source = AddressListSourceType.ALL)
        {
            // Adds groupId and a source filter. source defaults to AddressListSourceType.ALL and
            // orderAscending to true. Both are placed where the static method wants them:
            // orderAscending after orderColumnName, and source after the out totalCount.
            return AddressList.GetRootGroupSubListsPageableWithOrderAndFilter(userId, groupId, pageIndex, pageSize, orderColumnName, orderAscending, searchStr, out totalCount,source);
        }

        ///<summary>
		///<para>Operation: Returns generic list of AddressList objects by the given userId, pageIndex and pageSize.</para>
		///</summary>
		public List<AddressList> AddressList_GetRootListPageable(int userId, int pageIndex, int pageSize, out int totalCount)
        {
            // Unsorted, unfiltered form of the root-list pager. Only the user, the page
            // coordinates and the out total travel to the static call.
            return AddressList.GetRootListPageable(userId, pageIndex, pageSize, out totalCount);
        }

        public List<AddressListRecipient> AddressListRecipient_GetListByListId(int listId, int userId)
        {
            // Both ids go unchanged to the static AddressListRecipient query, which returns that
            // list's recipients as objects rather than a DataTable.
            return AddressListRecipient.GetListByListId(listId, userId);
        }


        public List<PermPDFActivationDetails> GetPermPDFActivationDetails(string phone, int userId)
        {
            // Reads PDF activation records for a phone number and user through a static method on
            // AddressListRecipient. The items come back typed as PermPDFActivationDetails.
            return AddressListRecipient.PermPDFActivationDetails(phone, userId);
        }
        public void PermPDFActivationDetailsCreate(int userId, string mobilePhone, DateTime processDate, 
       
            int agentId, 
                    string description, 
                    string pdfPath, 
                    string pdfUrlPath, 
                    string pdfName)
        {
             // Forwards all seven values in the order they were received. Nothing is returned, so
             // the caller cannot tell from here whether a row was written. Any exception from the
             // static call propagates, because there is no try block.
             AddressListRecipient.PermPDFActivationDetailsCreate(
                        userId,
                        mobilePhone,
                       processDate,
                        agentId,
                        description,
                        pdfPath,
                        pdfUrlPath,
                        pdfName) ;
        }
        public List<IYSOrgActivationDetails> GetRecipientIYSOrgActivationDetails(int userId, int recipiId)
        {
            // Returns IYS activation details for one user and recipient. The recipient id, named
            // recipiId, is passed as the second argument.
            return AddressListRecipient.GetIYSOrgActivationDetail(userId, recipiId);
        }
        public List<IYSOrgActivationDetails> GetRecipientIYSOrgHistoryDetails(int userId, string contact)
        { 
            // Looks IYS history up by a contact string instead of a recipient id. How that string
            // is matched is left to GetIYSLogHistory.
            return AddressListRecipient.GetIYSLogHistory(userId,contact);
        }
        public List<IYSOrgActivationDetails> GetIYSOrgHistoryDetailsBetweenDate(int userId, DateTime startDate, DateTime endDate)
        {
            // Date-range form of the IYS log query. The two DateTime values pass through
            // untouched, so their kind (local or UTC) and whether endDate is inclusive are decided
            // by the static method.
            return AddressListRecipient.GetIYSLogHistoryBetweenDate(userId, startDate, endDate);
        }
        public List<AddressListRecipient> AddressListRecipient_GetIYSOrgActivationHistoryDetail(int id)
        { 
            // Takes one history id and returns a list of recipients from the static detail query
            // for that id.
            return AddressListRecipient.GetIYSOrgActivationHistoryDetail(id);
        }

        public IYSOrgBrands IYSOrgBrandsByUserIdWithMultipleDb(int userId, string serverName)
        {
            // serverName is passed through untouched alongside the user id to the static brands
            // lookup. Nothing here checks the name.
            return AddressListRecipient.GetIYSOrgBrandsByUserIdWithMultipleDb(userId, serverName);
        }

        public int AddressListRecipient_UpdateFixedAddress(int userId, int recipientId, int listId)
        {
            // Public entry to the same static call that AddressListRecipient_Create makes after
            // Create, with the same argument order: user id, recipient id, list id. Its integer
            // result is returned here, whereas the create path discards it.
            return AddressListRecipient.UpdateFixedAddress(userId, recipientId, listId);
        }
        public int UpdateMobilePhoneCountryCode(AddressListRecipient rcp, string newCountryCode)
        {
            // Passes the whole recipient object and the new country code to the static method. The
            // same reference is used there, so any change made to rcp is visible to the caller.
            return AddressListRecipient.UpdateMobilePhoneCountryCode(rcp, newCountryCode);
        }
        public string GetFixedMobilePhoneCountryCode(int userId, string mobilePhone, string newCountryCode)
        {
            // Returns the phone number string computed by the static helper from the user, the
            // current number and the new country code. No formatting happens in this wrapper.
            return AddressListRecipient.GetFixedMobilePhoneCountryCode(userId, mobilePhone, newCountryCode);
        }
        public void GetPrimaryKeyRange(int range, out int startId, out int endId)
        {
            // Reserves a block of range recipient ids through the static method and returns its
            // first and last id through out parameters. BulkImportOleDbData uses this with its row
            // count so each imported row gets its own id.
            AddressListRecipient.GetPrimaryKeyRange(range, out startId, out endId);
        }
        ///<summary>
        ///<para>Operation: Creates a AddressListRecipient object and returns it.</para>
        ///</summary>
        public AddressListRecipient AddressListRecipient_Create(AddressListRecipient addressListRecipient, int listId)
        {
            // Create must run before the fixed-address update, because that update reads
            // ListRecipientId from this same object. If Create throws, the exception propagates
            // and no update is attempted.
            addressListRecipient.Create(listId);

            // Uses the recipient's own UserId together with the explicit listId argument. The
            // update's integer result is discarded, so the caller only gets back the recipient
            // object.
            AddressListRecipient.UpdateFixedAddress(addressListRecipient.UserId, addressListRecipient.ListRecipientId, listId);

            return addressListRecipient;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListRecipient object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListRecipient AddressListRecipient_Read(int listRecipientId)
        {
            // Same read pattern as the list reads: a blank recipient is filled by Read and
            // returned with no found check.
            AddressListRecipient rt = new AddressListRecipient();
            rt.Read(listRecipientId);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListRecipient object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListRecipient AddressListRecipient_ReadByEmailAddress(int userId, string email)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Email lookup for one user. ReadByEmail fills the instance in place, and the address
            // is passed exactly as given.
            rt.ReadByEmail(userId, email);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListRecipient object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListRecipient AddressListRecipient_ReadByMobileNumber(int userId, string mobilePhone)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Fills a single instance through ReadByMobileNuber.
            // AddressListRecipients_ReadByMobileNumber below returns a list from a static query
            // instead.
            rt.ReadByMobileNuber(userId, mobilePhone);
            return rt;
        }

        public List<AddressListRecipient> AddressListRecipients_ReadByMobileNumber(int userId, string mobilePhone)
        {
            // Returns a List from the static phone-number query rather than filling one instance,
            // so callers get however many recipients that query yields.
            return AddressListRecipient.GetRecipientsByPhoneNumber(userId, mobilePhone);
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListRecipient object by the given specifications.</para>
        ///</summary>
        public int AddressListRecipient_Delete(int listRecipientId, int userId)
        {
            AddressListRecipient recp = new AddressListRecipient();
            // Both the recipient id and the user id go to the instance Delete, and its integer
            // result is returned unchanged.
            return recp.Delete(listRecipientId, userId);
        }

        public int AddressListRecipient_UpdateIsActiveAddress(int listRecipientId, bool isActiveSms, bool isActiveMail, bool IsActiveMms, bool IsActiveIvr, bool IsActivePush, bool IsActiveWhatsapp, bool IsActiveCallCenter)
        {
            // Unlike most wrappers, this one sets ListRecipientId on the fresh instance.
            // UpdateIsActiveAddress takes only the seven flags, so it has to find the target
            // recipient on the object itself.
            AddressListRecipient recp = new AddressListRecipient();
            recp.ListRecipientId = listRecipientId;
            // The flags are passed in a fixed order: SMS, mail, MMS, IVR, push, WhatsApp, call
            // center. They are all bool, so swapping two at a call site would compile silently.
            return recp.UpdateIsActiveAddress(isActiveSms, isActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter);
        }

        ///<summary>
        ///<para>Operation: Returns the mobile phone route.</para>
        ///</summary>
        public RouteItem AddressListRecipient_GetMobilePhoneRoute(string mobilePhone)
        {
            AddressListRecipient rcp = new AddressListRecipient();
            // Routing lookup for a bare phone number. No recipient is loaded; the new instance
            // only gives access to GetMobilePhoneRoute, which returns a RouteItem from the Gateway
            // routes namespace.
            return rcp.GetMobilePhoneRoute(mobilePhone);
        }

        ///<summary>
        ///<para>Operation: Get a fixed mobile phone number of user.</para>
        ///</summary>
        public string AddressListRecipient_GetUserFixedMobilePhone(int userId, string fixedAddress)
        {
            AddressListRecipient rcp = new AddressListRecipient();
            // Resolves a fixed address to the user's mobile phone string through the instance
            // method. This wrapper adds nothing to that method's result.
            return rcp.GetUserFixedMobilePhone(userId, fixedAddress);
        }

        ///<summary>
        ///<para>Operation: Updates properties of AddressListRecipient and returns the executed result value.</para>
        ///</summary>
        public int AddressListRecipient_UpdateProperties(AddressListRecipient addressListRecipient)
        {
            // Saves the caller's recipient object in place, and returns the int that
            // UpdateProperties gives back.
            return addressListRecipient.UpdateProperties();
        }

        public void AddressListRecipient_AddRecipientToList(int listRecipientId, int addListId)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Adds a recipient to another list. The call returns nothing, so failures can only
            // surface as exceptions.
            rt.AddRecipientToList(listRecipientId, addListId);
        }

        ///<summary>
		///<para>Operation: Moves AddressListRecipient object to the given address list</para>
		///</summary>
		public void AddressListRecipient_MoveRecipientToList(int listRecipientId, int addListId)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Moves rather than adds. This wrapper passes the same two ids either way; the
            // difference between moving and adding lies inside AddressListRecipient.
            rt.MoveRecipientToList(listRecipientId, addListId);
        }

        public int AddressListRecipient_RemoveRecipientFromList(int identicalId, int removeListId)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Takes an identicalId rather than a listRecipientId, and returns the int result of
            // RemoveRecipientFromList.
            return rt.RemoveRecipientFromList(identicalId, removeListId);
        }

        public void AddressListRecipient_UpdateRecipientCustomFields(int identicalId, List<AddressListRecipientCustomField> customFieldList)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Hands the whole custom-field list for one identicalId to the instance method. The
            // list object itself is passed, so any change made to it there is seen by the caller.
            rt.UpdateRecipientCustomFields(identicalId, customFieldList);
        }

        ///<summary>
        ///<para>Operation: Returns generic list of AddressListRecipient objects.</para>
        ///</summary>
        public List<AddressListRecipient> AddressListRecipient_GetListPageable(int listId,
                                                                                int userId,
                                                                                int pageIndex,
                                                                                int pageSize,
                                                                                string orderColumnName,
                                                                                out int totalCount,
                                                                                bool orderAscending = true)
        {
            // Sorted recipient pager. orderAscending defaults to true and is moved ahead of the
            // out totalCount to match the static method's parameter order.
            return AddressListRecipient.GetListPageable(listId, userId, pageIndex, pageSize, orderColumnName, orderAscending, out totalCount);
        }
        ///<summary>
        ///<para>Operation: Returns generic list of AddressListRecipient objects.</para>
        ///</summary>
        public List<AddressListRecipient> AddressListRecipient_GetListPageable(int listId,
                                                                                int userId,
                                                                                int pageIndex,
                                                                                int pageSize,
                                                                                out int totalCount)
        {
            // Unsorted recipient pager. The five-argument static overload is used, so no order
            // column is passed.
            return AddressListRecipient.GetListPageable(listId, userId, pageIndex, pageSize, out totalCount);
        }

        public int AddressListRecipient_GetPhoneNumberCount(int userId, string phoneNumber)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Counts the user's recipients with this phone number through the instance method. The
            // number goes through as given, with no normalising here.
            return rt.GetPhoneNumberCount(userId, phoneNumber);
        }

        public int AddressListRecipient_GetPhoneNumberRecipientId(int userId, string phoneNumber)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Returns one recipient id for the phone number from the instance lookup. Which
            // recipient is chosen when several match is decided there.
            return rt.GetPhoneNumberRecipientId(userId, phoneNumber);
        }

        public int AddressListRecipient_GetPhoneNumberRecipientId(int userId, string phoneNumber,AddressListSourceType source)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Same lookup as the overload above, with the list source type as a third argument.
            return rt.GetPhoneNumberRecipientId(userId, phoneNumber,source);
        }
        /// <summary>
        /// Returns the count of recipients with the given Email
        /// </summary>
        public int AddressListRecipient_GetEmailCount(int userId, string email)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Email counterpart of AddressListRecipient_GetPhoneNumberCount. The address is passed
            // exactly as given, with no trimming or case change.
            return rt.GetEmailCount(userId, email);
        }

        public int AddressListRecipient_GetEmailRecipientId(int userId, string email)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // Returns a recipient id for the user and email, as the instance method computes it.
            return rt.GetEmailRecipientId(userId, email);
        }
        ///<summary>
        ///<para>Operation: Returns  list of AddressListRecipient objects by the given overloaded parameters.</para>
        ///</summary>
        public DataTable AddressListRecipient_GetSearchPageableList_AllList(int UserId,
                                                                       int pageIndex,
                                                                       int pageSize,
                                                                       bool inAll,
                                                                       bool inName,
                                                                       bool inSurname,
                                                                       bool inBirthdate,
                                                                       bool inPhone,
                                                                       bool inEmail,
                                                                       bool inTcKimlik,
                                                                       bool inVergiNo,
                                                                       bool inPermissionStatus,
                                                                       EPermissionStatus permissionStatus,
                                                                       bool inKVKKPermissionStatus,
                                                                       EKVKKPermissionStatus kVKKPermissionStatus,
                                                                       string filterText,
                                                                       out int totalCount)
        {
            // Searches across all of the user's lists. The bool in* arguments and the two status
            // values are forwarded in declaration order, and totalCount is filled by the static
            // call. Adjacent bools make positional mistakes easy to miss at a call site.
            return AddressListRecipient.AddressListRecipientGetSearchPageableListAllList(UserId, pageIndex, pageSize, inAll, inName, inSurname, inBirthdate,
                                                                       inPhone,
                                                                       inEmail,
                                                                       inTcKimlik,
                                                                       inVergiNo, inPermissionStatus,
                                                                       permissionStatus,
                                                                       inKVKKPermissionStatus,
                                                                      kVKKPermissionStatus,
                                                                       filterText,
                                                                       out totalCount);
        }

        ///<summary>
        ///<para>Operation: Returns list of AddressListRecipient objects in the given list by the given overloaded parameters.</para>
        ///</summary>
        public DataTable AddressListRecipient_GetSearchPageableInList(int ListId, int UserId,
                                                                       int pageIndex,
                                                                       int pageSize,
                                                                       bool inAll,
                                                                       bool inName,
                                                                       bool inSurname,
                                                                       bool inBirthdate,
                                                                       bool inPhone,
                                                                       bool inEmail,
                                                                       bool inTcKimlik,
                                                                       bool inVergiNo,
                                                                       bool inPermissionStatus,
                                                                       EPermissionStatus permissionStatus,
                                                                       bool inKVKKPermissionStatus,
                                                                       EKVKKPermissionStatus kVKKPermissionStatus,
                                                                       string filterText,
                                                                       out int totalCount)
        {
            // The same search confined to one list. ListId is simply prepended as the first
            // argument, and every other value keeps its position.
            return AddressListRecipient.AddressListRecipientGetSearchPageableInList(ListId, UserId, pageIndex, pageSize, inAll, inName, inSurname, inBirthdate, inPhone, inEmail, inTcKimlik, inVergiNo, inPermissionStatus, permissionStatus, inKVKKPermissionStatus, kVKKPermissionStatus, filterText, out totalCount);
        }

        ///<summary>
        ///<para>Operation: Returns DataTable of AddressListRecipient objects by the given parameters.</para>
        ///</summary>
        public DataTable AddressListRecipient_GetListPageableWithOrderAndFilterDt(int userId, int listId, DateTime birthdate, DateTime createDate, EPermissionStatus? permissionStatus, EKVKKPermissionStatus? kvkkPermissionStatus, int pageIndex, int pageSize, string searchColumnName, string orderColumnName, string searchStr, bool orderAscending)
        {
            // birthdate and createDate are non-nullable DateTime values while the two statuses are
            // nullable, so how a value signals "no filter" is up to the static method. No total
            // comes back from this call.
            return AddressListRecipient.GetListPageableWithOrderAndFilterDt(userId, listId, birthdate, createDate, permissionStatus, kvkkPermissionStatus, pageIndex, pageSize, searchColumnName, orderColumnName, searchStr, orderAscending);
        }
        /// <summary>
        /// <para>Operation: Returns Total Count of  AddressListRecipient objects by the given overloaded parameters.</para>
        /// </summary>
        public int AddressListRecipient_GetListPageableWithOrderAndFilterDt_TotalCount(int userId, int listId,
                                                                                        DateTime birthdate,
                                                                                        DateTime createDate,
                                                                                        EPermissionStatus? permissionStatus,
                                                                                         EKVKKPermissionStatus? kvkkPermissionStatus,
                                                                                        string searchColumnName,
                                                                                        string searchStr)
        {
            // Takes the same filter values as the page query above, minus paging and ordering.
            // Call both with identical filters, or the total will not describe the page shown.
            return AddressListRecipient.GetListPageableWithOrderAndFilterDt_TotalCount(userId, listId, birthdate, createDate, permissionStatus, kvkkPermissionStatus, searchColumnName, searchStr);
        }

        ///<summary>
        ///<para>Operation: Returns generic list of AddressListRecipient objects.</para>
        ///</summary>
        public List<AddressListRecipient> AddressListRecipient_GetListIsActiveSMSNull(int listId, int userId)
        {
            // Returns the recipients of one list that match the static IsActiveSMSNull query,
            // scoped by list and user id.
            return AddressListRecipient.GetListIsActiveSMSNull(listId, userId);
        }

        ///<summary>
        ///<para>Operation: Returns DataTable of AddressListRecipient objects.</para>
        ///</summary>
        public DataTable AddressListRecipient_GetListPageableDt(int listId,
                                                                int userId,
                                                                int pageIndex,
                                                                int pageSize,
                                                                string orderColumnName,
                                                                out int totalCount,
                                                                bool orderAscending = true)
        {
            // Sorted DataTable pager. As with the object pager, orderAscending defaults to true
            // and is moved ahead of the out totalCount.
            return AddressListRecipient.GetListPageableDt(listId, userId, pageIndex, pageSize, orderColumnName, orderAscending, out totalCount);
        }
        ///<summary>
        ///<para>Operation: Returns DataTable of AddressListRecipient objects.</para>
        ///</summary>
        public DataTable AddressListRecipient_GetListPageableDt(int listId,
                                                                int userId,
                                                                int pageIndex,
                                                                int pageSize,
                                                                out int totalCount)
        {
            // Unsorted DataTable pager, using the five-argument static overload with no order
            // column.
            return AddressListRecipient.GetListPageableDt(listId, userId, pageIndex, pageSize, out totalCount);
        }

        ///<summary>
        ///<para>Operation: Returns DataTable of AddressListRecipient objects.</para>
        ///</summary>
        public DataTable AddressListRecipient_GetIYSListPageableDt(int userId,
                                                                byte permissionStatus,
                                                                int pageIndex,
                                                                int pageSize,
                                                                out int totalCount)
        {
            // permissionStatus arrives as a byte, not as EPermissionStatus, so callers holding the
            // enum must cast it. This overload is the unsorted one.
            return AddressListRecipient.GetIYSListPageableDt(userId, permissionStatus, pageIndex, pageSize, out totalCount);
        }
        public DataTable AddressListRecipient_GetIYSListPageableDt(int userId,
                                                                   byte permissionStatus,
                                                                   int pageIndex,
                                                                   int pageSize,
                                                                   string orderColumnName,
                                                                   out int totalCount,
                                                                   bool orderAscending = true)
        {
            // Sorted IYS pager. In this static call the out totalCount comes before
            // orderAscending, the reverse of the recipient pagers above.
            return AddressListRecipient.GetIYSListPageableDt(userId, permissionStatus, pageIndex, pageSize, orderColumnName, out totalCount,orderAscending);
        }
        public DataTable AddressListRecipient_GetKVKKListPageableDt(int userId,
                                                                byte kvkkPermissionStatus,
                                                                int pageIndex,
                                                                int pageSize,
                                                                out int totalCount)
        {
            // KVKK counterpart of the unsorted IYS pager. The status is likewise a byte rather
            // than EKVKKPermissionStatus.
            return AddressListRecipient.GetKVKKListPageableDt(userId, kvkkPermissionStatus, pageIndex, pageSize, out totalCount);
        }
        public DataTable AddressListRecipient_GetKVKKListPageableDt(int userId,
                                                                    byte kvkkPermissionStatus,
                                                                    int pageIndex,
                                                                    int pageSize,
                                                                    string orderColumnName,
                                                                    out int totalCount,
                                                                    bool orderAscending = true)
        {
            // Sorted KVKK pager. Like the IYS one, it places the out totalCount before
            // orderAscending in the static call.
            return AddressListRecipient.GetKVKKListPageableDt(userId, kvkkPermissionStatus, pageIndex, pageSize, orderColumnName, out totalCount, orderAscending);
        }
        public int BulkImportOleDbData(int addressListId, int userId, DataTable dtRecipients, AddressListRecipientImportMap importMap)
        {
            // Imports the rows into the list as a list-import job does, under a reserved range of recipient ids.
            int recipientStartId, recipientEndId;
            // Asks for exactly as many ids as there are rows. With 3 rows and a startId of 1000,
            // the loop stamps 1000, 1001 and 1002, and endId marks the end of the reserved block
            // passed to the job. An empty table still reserves a zero-length range and still
            // queues the import.
            AddressListRecipient.GetPrimaryKeyRange(dtRecipients.Rows.Count, out recipientStartId, out recipientEndId);
            // Adds the column to the caller's own table, so the DataTable stays changed after
            // return. DataColumnCollection.Add throws DuplicateNameException if a ListRecipientId
            // column already exists, so the same table cannot go through this method twice.
            DataColumn recipientIdColumn = dtRecipients.Columns.Add("ListRecipientId", typeof(int));
            for (int i = 0; i < dtRecipients.Rows.Count; i++)
            {
                // Row i gets startId + i, so ids follow the table's current row order.
                dtRecipients.Rows[i][recipientIdColumn] = recipientStartId + i;
            }
            // Wraps the single list id in a one-element list, fixes the import type to
            // CreateNewAndUpdateIfExist, and passes the reserved range together with the rows; the
            // trailing 0 goes through as given. The call's result is not read.
            MainSystem.Context.DbJobCommander.DBJobProvider.ImportOleDbData(new List<int> { addressListId }, DbJobCommander.DbJobEnums.EDbJobDetailImportType.CreateNewAndUpdateIfExist,
                userId, dtRecipients, importMap, recipientStartId, recipientEndId, 0);
            // Returns the number of rows handed to the job, not a count of rows the job created or
            // updated.
            return dtRecipients.Rows.Count;
        }

        public int AddressListRecipient_OptOutByMobileNumber_LinkedServer(int userId, string mobileNumber,
                                                                EPermissionStatus permissionStatus,
                                                                EPermissionSource permissionSource,
                                                                string responseText,
                                                                int referanceTableId,
                                                                string referenceTableName)
        {
            // Linked-server opt-out by phone without a process date. The overload below takes an
            // explicit processDate as its last argument.
            return AddressListRecipient.OptOutByMobileNumber_LinkedServer(userId, mobileNumber, permissionStatus, permissionSource, responseText, referanceTableId, referenceTableName);
        }

        public int AddressListRecipient_OptOutByMobileNumber_LinkedServer(int userId,
                                                                string mobileNumber,
                                                                EPermissionStatus permissionStatus,
                                                                EPermissionSource permissionSource,
                                                                string responseText,
                                                                int referanceTableId,
                                                                string referenceTableName,
                                                                DateTime processDate)
        {
            // Same as the overload above, with processDate appended as the final argument of the
            // static call.
            return AddressListRecipient.OptOutByMobileNumber_LinkedServer(userId, mobileNumber, permissionStatus, permissionSource, responseText, referanceTableId, referenceTableName, processDate);
        }

        public int AddressListRecipient_KVKKOptOutByMobileNumber_LinkedServer(int userId,
                                                              string mobileNumber,
                                                              EKVKKPermissionStatus permissionStatus,
                                                              EKVKKPermissionSource permissionSource,
                                                              string responseText,
                                                              int referanceTableId,
                                                              string referenceTableName)
        {
            // KVKK form of the linked-server opt-out, using the KVKK status and source enums.
            // Otherwise the argument order matches the non-KVKK overload.
            return AddressListRecipient.KVKKOptOutByMobileNumber_LinkedServer(userId, mobileNumber, permissionStatus, permissionSource, responseText, referanceTableId, referenceTableName);
        }

        public int AddressListRecipient_KVKKOptOutByMobileNumber_LinkedServer(int userId,
                                                                string mobileNumber,
                                                                EKVKKPermissionStatus permissionStatus,
                                                                EKVKKPermissionSource permissionSource,
                                                                string responseText,
                                                                int referanceTableId,
                                                                string referenceTableName,
                                                                DateTime processDate)
        {
            // KVKK opt-out with an explicit processDate, forwarded last just as in the non-KVKK
            // version.
            return AddressListRecipient.KVKKOptOutByMobileNumber_LinkedServer(userId, mobileNumber, permissionStatus, permissionSource, responseText, referanceTableId, referenceTableName, processDate);
        }

        public int AddressListRecipient_OptInByCode_LinkedServer(string code, 
                                                        string name, 
                                                        string surname, 
                                                        string email,
                                                        EPermissionStatus permissionStatus,
                                                        EPermissionSource permissionSource,
                                                        string IP)
        {
            // Opt-in driven by a code plus name, surname, email and the caller's IP string. All
            // seven values go to the static method unchanged.
            return AddressListRecipient.OptInByCode_LinkedServer(code, name, surname, email, permissionStatus, permissionSource, IP);
        }

        public List<string> AddressListRecipient_GetIdenticalIdListByPhoneNumber(string phoneNumber, int userId)
        {
            // Returns the ids as strings, not ints. Note that phoneNumber comes before userId
            // here, the reverse of most methods in this class.
            return AddressListRecipient.GetIdenticalIdListByPhoneNumber(phoneNumber, userId);
        }

        public int AddressListRecipient_UpdatePermissionStatus(int listRecipientId, EPermissionStatus permissionStatus)
        {
            // Sets one recipient's permission status by id. This wrapper starts no notification;
            // only the permission-history create methods below do that.
            return AddressListRecipient.UpdatePermissionStatus(listRecipientId, permissionStatus);
        }

        public int AddressListRecipient_GetRecipientCountByUserId(int userId, EPermissionStatus permissionStatus)
        {
            // Overload chosen by the enum type of the second argument; this one counts by
            // EPermissionStatus.
            return AddressListRecipient.GetRecipientCountByUserId(userId, permissionStatus);
        }
              
        public int AddressListRecipient_GetRecipientCountByUserId(int userId, EKVKKPermissionStatus kvkkPermissionStatus)
        {
            // The EKVKKPermissionStatus overload. The compiler picks between the two by argument
            // type, so passing a byte or int requires a cast to the intended enum.
            return AddressListRecipient.GetRecipientCountByUserId(userId, kvkkPermissionStatus);
        }

        public int AddressListRecipient_GetSmsApprovalRecipientCountByUserId(int userId)
        {
            // Returns the user's SMS-approval recipient count from the static query, with no
            // status argument.
            return AddressListRecipient.GetSmsApprovalRecipientCountByUserId(userId);
        }
        /// <summary>
        /// <para>Description : Returns Iys Status by User Id and MobilePhone.</para>
        /// </summary>
        public EPermissionStatus AddressListRecipient_GetIysStatusByMobileNumber(int userId, string mobileNumber)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // The IYS status is read through an instance method on a throwaway recipient, and the
            // enum value it returns is passed back as is.
            return rt.GetIysStatus_ByMobileNumber(userId, mobileNumber);
        }
        /// <summary>
        /// <para>Description : Returns KVKK Status by User Id and MobilePhone.</para>
        /// </summary>
        public EKVKKPermissionStatus AddressListRecipient_GetKVKKStatusByMobileNumber(int userId, string mobileNumber)
        {
            AddressListRecipient rt = new AddressListRecipient();
            // KVKK twin of the IYS status lookup, returning EKVKKPermissionStatus from the
            // instance method.
            return rt.GetKVKKStatus_ByMobileNumber(userId, mobileNumber);
        }
        #endregion

        #region AddressListRecipientCustomField Operations

        ///<summary>
        ///<para>Operation: Creates a AddressListRecipientCustomField object and returns it.</para>
        ///</summary>
        public AddressListRecipientCustomField AddressListRecipientCustomField_Create(AddressListRecipientCustomField addressListRecipientCustomField)
        {
            // Create runs on the caller's object, and that same reference is returned.
            addressListRecipientCustomField.Create();
            return addressListRecipientCustomField;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListRecipientCustomField object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListRecipientCustomField AddressListRecipientCustomField_Read(int identicalId, int customFieldId)
        {
            AddressListRecipientCustomField rt = new AddressListRecipientCustomField();
            // Read is keyed by both identicalId and customFieldId and fills the blank instance,
            // which is returned with no found check.
            rt.Read(identicalId, customFieldId);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListRecipientCustomField object by the given specifications.</para>
        ///</summary>
        public int AddressListRecipientCustomField_Delete(int IdenticalId, int customFieldId)
        {
            AddressListRecipientCustomField recp = new AddressListRecipientCustomField();
            // Deletes one field value for one identicalId and returns Delete's integer result.
            return recp.Delete(IdenticalId, customFieldId);
        }

        public int AddressListRecipientCustomField_DeleteByListId(int listId, int customFieldId)
        {
            AddressListRecipientCustomField recp = new AddressListRecipientCustomField();
            // Uses a list id in place of identicalId, so this delete targets the field across that
            // list rather than one recipient entry.
            return recp.DeleteByListId(listId, customFieldId);
        }

        ///<summary>
        ///<para>Operation: Update a AddressListRecipientCustomField object FieldValue properties and returns the executed result value.</para>
        ///</summary>
        public int AddressListRecipientCustomField_UpdateValue(int IdenticalId, int customFieldId, string customFieldValue)
        {
            AddressListRecipientCustomField rt = new AddressListRecipientCustomField();
            // Writes the string value as given. No conversion to the field's type happens here.
            return rt.UpdateValue(IdenticalId, customFieldId, customFieldValue);
        }

        ///<summary>
        ///<para>Operation: Returns generic list of AddressListRecipientCustomField objects.</para>
        ///</summary>
        public List<AddressListRecipientCustomField> AddressListRecipientCustomField_GetListByIdenticalId(int identicalId)
        {
            // Static fetch of every custom field row for one identicalId.
            return AddressListRecipientCustomField.GetListByIdenticalId(identicalId);
        }

        ///<summary>
        ///<para>Operation: Returns count of AddressListRecipientCustomField objects.</para>
        ///</summary>
        public int AddressListRecipientCustomField_GetCountByCustomFieldId(int customFieldId)
        {
            // Returns the static count of recipient rows that use this custom field id.
            return AddressListRecipientCustomField.GetCountByCustomFieldId(customFieldId);
        }
        ///<summary>
        ///<para>Operation: Returns DataTable of AddressListRecipientCustomField objects.</para>
        ///</summary>
        public DataTable AddressListRecipientCustomField_GetListByListId(int identicalId,int listId)
        {
            // Takes identicalId and listId, in that order, and returns the static query's
            // DataTable.
            return AddressListRecipientCustomField.GetListByListId(identicalId, listId);
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListRecipientCustomField object by the given specifications.</para>
        ///</summary>
        public int AddressListRecipientCustomField_RemoveAllCustomFieldsByIdenticalId(int identicalId)
        {
            // Removes every custom field value for the identicalId and returns the static method's
            // integer result.
            return AddressListRecipientCustomField.RemoveAllCustomFieldsByIdenticalId(identicalId);
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListRecipientCustomField object by the given specifications.</para>
        ///</summary>
        public int AddressListRecipientCustomField_RemoveAllCustomFieldsByIdenticalIdAndListId(int identicalId, int listId)
        {
            // Same removal, narrowed by list id.
            return AddressListRecipientCustomField.RemoveAllCustomFieldsByIdenticalIdAndListId(identicalId, listId);
        }

        public List<AddressListRecipientCustomField> AddressListRecipientCustomField_RecipientCustomList(int identicialId)
        {
            // The parameter is named identicialId and passes straight to RecipientCustomList.
            return AddressListRecipientCustomField.RecipientCustomList(identicialId);
        }
        #endregion

        #region AddressListCustomField Operations

        ///<summary>
        ///<para>Operation: Creates a AddressListCustomField object and returns it.</para>
        ///</summary>
        public AddressListCustomField AddressListCustomField_Create(AddressListCustomField addressListCustomField)
        {
            // Creates the field definition on the caller's object and returns that same instance.
            addressListCustomField.Create();
            return addressListCustomField;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListCustomField object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListCustomField AddressListCustomField_Read(int customFieldId)
        {
            AddressListCustomField rt = new AddressListCustomField();
            // Fills a blank field definition by id. No found check is done here.
            rt.Read(customFieldId);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListCustomField object by the given specifications.</para>
        ///</summary>
        public int AddressListCustomField_Delete(int customFieldId)
        {
            AddressListCustomField recp = new AddressListCustomField();
            // Deletes a field definition by id and returns Delete's result. Recipient values for
            // the field are not touched by this wrapper.
            return recp.Delete(customFieldId);
        }

        ///<summary>
        ///<para>Operation: Update a AddressListCustomField object customFieldName, fieldType, isMandatory properties and returns the executed result value.</para>
        ///</summary>
        public int AddressListCustomField_UpdateNameIsMandatory(int customFieldId, string fieldName, byte fieldType, bool isMandatory)
        {
            AddressListCustomField rt = new AddressListCustomField();
            // fieldType is a byte, not an enum, and is forwarded between fieldName and
            // isMandatory.
            return rt.UpdateNameIsMandatory(customFieldId, fieldName,fieldType, isMandatory);
        }

        ///<summary>
        ///<para>Operation: Update a AddressListCustomField object customFieldName properties and returns the executed result value.</para>
        ///</summary>
        public int AddressListCustomField_UpdateName(int customFieldId, string fieldName)
        {
            AddressListCustomField rt = new AddressListCustomField();
            // Renames only; type and mandatory flag are not passed to UpdateName.
            return rt.UpdateName(customFieldId, fieldName);
        }

        ///<summary>
        ///<para>Operation: Returns generic list of AddressListCustomField objects.</para>
        ///</summary>
        public List<AddressListCustomField> AddressListCustomField_GetListByListId(int listId, out int totalCount)
        {
            // Returns field definitions for one list as objects, with the total through the out
            // parameter.
            return AddressListCustomField.GetListByListId(listId, out totalCount);
        }
        ///<summary>
        ///<para>Operation: Returns DataTable of AddressListCustomField objects.</para>
        ///</summary>
        public DataTable AddressListCustomField_GetDtByListId(int listId, out int totalCount)
        {
            // DataTable form of the same list-id query, also returning the total through out.
            return AddressListCustomField.GetDtByListId(listId, out totalCount);
        }

        public DataTable AddressListCustomField_GetDtByListRecipientId(int listRecipientId)
        {
            // Field definitions looked up by a recipient id rather than a list id.
            return AddressListCustomField.GetDtByListRecipientId(listRecipientId);
        }

        public int AddressListCustomField_GetFieldUsedCount(int customFieldId)
        {
            // Returns how often the field is used, according to the static count.
            return AddressListCustomField.GetFieldUsedCount(customFieldId);
        }

        public int AddressListCustomField_Contains(int listId, string fieldName)
        {
            // Returns an int, not a bool, from ContainsByListIdAndFieldName, so callers must
            // interpret the number themselves.
            return AddressListCustomField.ContainsByListIdAndFieldName(listId, fieldName);
        }
        #endregion AddressListCustomField Operations

        #region AddressListRecipientConfig Operations

        ///<summary>
        ///<para>Operation: Creates a AddressListRecipientConfig object and returns it.</para>
        ///</summary>
        public AddressListRecipientConfig AddressListRecipientConfig_Create(AddressListRecipientConfig addressListRecipientConfig)
        {
            // Creates the config on the caller's object and returns that same instance.
            addressListRecipientConfig.Create();
            return addressListRecipientConfig;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListRecipientConfig object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListRecipientConfig AddressListRecipientConfig_Read(int addressListRecipientConfigID)
        {
            AddressListRecipientConfig rt = new AddressListRecipientConfig();
            // Fills a blank config by its id with no found check.
            rt.Read(addressListRecipientConfigID);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListRecipientConfig object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListRecipientConfig AddressListRecipientConfig_ReadByUserId(int userid, int listid)
        {
            AddressListRecipientConfig rt = new AddressListRecipientConfig();
            // Reads by user and list id, passed in that order.
            rt.ReadByUserId(userid, listid);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListRecipientConfig object by the given specifications.</para>
        ///</summary>
        public int AddressListRecipientConfig_Delete(int addressListRecipientConfigID)
        {
            AddressListRecipientConfig recp = new AddressListRecipientConfig();
            // Deletes by config id and returns the integer result.
            return recp.Delete(addressListRecipientConfigID);
        }

        ///<summary>
        ///<para>Operation: Update a AddressListRecipientConfig object key properties and returns it.</para>
        ///</summary>
        public AddressListRecipientConfig AddressListRecipientConfig_Update(AddressListRecipientConfig addressListRecipientConfig)
        {
            // Update runs on the caller's object, and that same instance is returned rather than
            // its integer result.
            addressListRecipientConfig.Update();
            return addressListRecipientConfig;
        }

        ///<summary>
        ///<para>Operation: Delete a AddressListRecipientConfig object by the given specifications.</para>
        ///</summary>
        public int AddressListRecipientConfig_DeleteByUserId(int userId, int listId)
        {
            AddressListRecipientConfig recp = new AddressListRecipientConfig();
            // Deletes by user and list id instead of config id.
            return recp.DeleteByUserId(userId, listId);
        }

        public DataTable AddressListRecipientConfig_GetList(int userId, int listId)
        {
            // Returns the config rows for the user and list as a DataTable.
            return AddressListRecipientConfig.GetList(userId, listId);
        }
        #endregion AddressListRecipientConfig Operations

        #region RecipientPermissionHistory Operations

        ///<summary>
        ///<para>Operation: Creates a RecipientPermissionHistory object and returns it.</para>
        ///</summary>
        public RecipientPermissionHistory RecipientPermissionHistory_Create(RecipientPermissionHistory recipientPermissionHistory)
        {
            // Create runs synchronously first, so the history row is written before any
            // notification starts. If Create throws, the exception propagates and no notification
            // is queued.
            recipientPermissionHistory.Create();

            // SendPermissionStateChangedNotify  
            Task.Factory.StartNew(() => _notifyAddressListRecipientETKPermStateChanged(recipientPermissionHistory));

            // The notification task is neither awaited nor stored, so this returns as soon as the
            // task is queued. The same history object is captured by that task and read after
            // return, so changes a caller makes to it afterwards can reach the notification.
            return recipientPermissionHistory;
        }

        public RecipientPermissionHistory RecipientPermissionHistory_Create_v2(RecipientPermissionHistory recipientPermissionHistory)
        {
            // Uses Create_v2 for the write but starts the same ETK notification as
            // RecipientPermissionHistory_Create.
            recipientPermissionHistory.Create_v2();

            // SendPermissionStateChangedNotify  
            Task.Factory.StartNew(() => _notifyAddressListRecipientETKPermStateChanged(recipientPermissionHistory));

            return recipientPermissionHistory;
        }

        ///<summary>
        ///<para>Operation: Reads a RecipientPermissionHistory object by the given specifications and returns it.</para>
        ///</summary>
        public RecipientPermissionHistory RecipientPermissionHistory_Read(int permissionId)
        {
            RecipientPermissionHistory rt = new RecipientPermissionHistory();
            // Fills a blank history entry by permission id with no found check.
            rt.Read(permissionId);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Returns generic list of RecipientPermissionHistory objects by the given identicalId and userId.</para>
        ///</summary>
        public List<RecipientPermissionHistory> RecipientPermissionHistory_GetListByIdenticalId(int identicalId, int userId)
        {
            // Static list of history entries for one identicalId and user.
            return RecipientPermissionHistory.GetListByIdenticalId(identicalId, userId);
        }

        public RecipientPermissionHistory RecipientPermissionHistory_GetLastPermissionActivity(int listRecipientId)
        {
            // Returns the single entry the static query treats as the recipient's last permission
            // activity.
            return RecipientPermissionHistory.GetLastPermissionActivity(listRecipientId);
        }

        ///<summary>
        ///<para>Operation: Returns DataTable of RecipientPermissionHistory objects by the given userId.</para>
        ///</summary>
        public DataTable RecipientPermissionHistory_GetListByUserId(int userId, int pageIndex, int pageSize, out int totalCount)
        {
            // Paged DataTable of the user's history, with the total through out.
            return RecipientPermissionHistory.GetListByUserId(userId, pageIndex, pageSize, out totalCount);
        }

        public DataTable RecipientPermissionHistory_GetLastOptOutActivityListByUserId(int userId)
        {
            // Returns the user's last opt-out activities as a DataTable from the static query.
            return RecipientPermissionHistory.GetLastOptOutActivityListByUserId(userId);
        }

        public DataTable RecipientPermissionHistory_GetStatisticsReport_ByUserId(int userId, DateTime from, DateTime to)
        {
            // The from and to values are passed through untouched, so their kind and whether to is
            // inclusive are decided by the static report.
            return RecipientPermissionHistory.GetStatisticsReport_ByUserId(userId, from, to);
        }
        #endregion RecipientPermissionHistory Operations

        #region AddressListPermissionActivationHistory Operations
        ///<summary>
        ///<para>Operation: Creates a AddressListPermissionActivationHistory object and returns it.</para>
        ///</summary>
        public AddressListPermissionActivationHistory AddressListPermissionActivationHistory_Create(AddressListPermissionActivationHistory addressListPermissionActivationHistory)
        {
            // Creates the activation history row on the caller's object and returns it. Unlike the
            // recipient history create, no notification is started.
            addressListPermissionActivationHistory.Create();
            return addressListPermissionActivationHistory;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListPermissionActivationHistory object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListPermissionActivationHistory AddressListPermissionActivationHistory_Read(int activationId)
        {
            AddressListPermissionActivationHistory rt = new AddressListPermissionActivationHistory();
            // Fills a blank activation entry by id with no found check.
            rt.Read(activationId);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Returns generic list of AddressListPermissionActivationHistory objects by the given listId.</para>
        ///</summary>
        public List<AddressListPermissionActivationHistory> AddressListPermissionActivationHistory_GetListByListId(int listId)
        {
            // Activation entries for one list, as returned by the static query.
            return AddressListPermissionActivationHistory.GetListByListId(listId);
        }

        public int AddressListPermissionActivationHistory_GetCountMontly(int userId)
        {
            // Returns the monthly count from the static GetCountMontly for the user.
            return AddressListPermissionActivationHistory.GetCountMontly(userId);
        }

        public int AddressListPermissionActivationHistory_ActivateAddressList(
                                        int jobId,
                                        string listIdStr,
                                        int userId,
                                        EPermissionStatus permissionStatus,
                                        EPermissionSource permissionSource,
                                        string description)
        {
            // listIdStr carries the target lists as one string, in whatever format the static
            // ActivateAddressList expects. The job id and description go along with the status and
            // source.
            return AddressListPermissionActivationHistory.ActivateAddressList(jobId, listIdStr, userId, permissionStatus, permissionSource, description);
        }

        #endregion AddressListPermissionActivationHistory Operations

        #region RecipientKVKKPermissionHistory

        ///<summary>
        ///<para>Operation: Creates a RecipientKVKKPermissionHistory object and returns it.</para>
        ///</summary>
        public RecipientKVKKPermissionHistory RecipientKVKKPermissionHistory_Create(RecipientKVKKPermissionHistory recipientKVKKPermissionHistory)
        {
            // Same order as the ETK create: the KVKK history row is written first, then the KVKK
            // notifier is queued on a background task that is not awaited.
            recipientKVKKPermissionHistory.Create();

            // SendPermissionStateChangedNotify  
            Task.Factory.StartNew(() => _notifyAddressListRecipientKVKKPermStateChanged(recipientKVKKPermissionHistory));
            // Returns the caller's instance, which the queued notification may still be reading.
            return recipientKVKKPermissionHistory;
        }

        ///<summary>
        ///<para>Operation: Reads a RecipientKVKKPermissionHistory object by the given specifications and returns it.</para>
        ///</summary>
        public RecipientKVKKPermissionHistory RecipientKVKKPermissionHistory_Read(int permissionId)
        {
            RecipientKVKKPermissionHistory rt = new RecipientKVKKPermissionHistory();
            // Fills a blank KVKK history entry by id with no found check.
            rt.Read(permissionId);
            return rt;
        }

        public RecipientKVKKPermissionHistory RecipientKVKKPermissionHistory_GetLastKVKKPermissionActivity(int listRecipientId)
        {
            // Returns the KVKK entry the static query treats as the recipient's last KVKK
            // activity.
            return RecipientKVKKPermissionHistory.GetLastKVKKPermissionActivity(listRecipientId);
        }

        ///<summary>
        ///<para>Operation: Returns generic list of RecipientKVKKPermissionHistory objects by the given identicalId and userId.</para>
        ///</summary>
        public List<RecipientKVKKPermissionHistory> RecipientKVKKPermissionHistory_GetListByIdenticalId(int identicalId, int userId)
        {
            // KVKK history for one identicalId and user.
            return RecipientKVKKPermissionHistory.GetListByIdenticalId(identicalId, userId);
        }

        ///<summary>
        ///<para>Operation: Returns DataTable of RecipientKVKKPermissionHistory objects by the given userId.</para>
        ///</summary>
        public DataTable RecipientKVKKPermissionHistory_GetListByUserId(int userId, int pageIndex, int pageSize, out int totalCount)
        {
            // Paged KVKK history for the user, with the total through out.
            return RecipientKVKKPermissionHistory.GetListByUserId(userId, pageIndex, pageSize, out totalCount);
        }

        public DataTable RecipientKVKKPermissionHistory_GetLastOptOutActivityListByUserId(int userId)
        {
            // The user's last KVKK opt-out activities as a DataTable.
            return RecipientKVKKPermissionHistory.GetLastOptOutActivityListByUserId(userId);
        }

        public DataTable RecipientKVKKPermissionHistory_GetStatisticsReport_ByUserId(int userId, DateTime from, DateTime to)
        {
            // KVKK statistics report for the date range, with the dates passed through untouched.
            return RecipientKVKKPermissionHistory.GetStatisticsReport_ByUserId(userId, from, to);
        }

        #endregion RecipientKVKKPermissionHistory


        #region AddressListKVKKPermissionActivationHistory Operations

        ///<summary>
        ///<para>Operation: Creates a AddressListKVKKPermissionActivationHistory object and returns it.</para>
        ///</summary>
        public AddressListKVKKPermissionActivationHistory AddressListKVKKPermissionActivationHistory_Create(AddressListKVKKPermissionActivationHistory addressListKVKKPermissionActivationHistory)
        {
            // Creates the KVKK activation row on the caller's object. No notification is started
            // here.
            addressListKVKKPermissionActivationHistory.Create();
            return addressListKVKKPermissionActivationHistory;
        }

        ///<summary>
        ///<para>Operation: Reads a AddressListKVKKPermissionActivationHistory object by the given specifications and returns it.</para>
        ///</summary>
        public AddressListKVKKPermissionActivationHistory AddressListKVKKPermissionActivationHistory_Read(int activationId)
        {
            AddressListKVKKPermissionActivationHistory rt = new AddressListKVKKPermissionActivationHistory();
            // Fills a blank KVKK activation entry by id.
            rt.Read(activationId);
            return rt;
        }

        ///<summary>
        ///<para>Operation: Returns generic list of AddressListKVKKPermissionActivationHistory objects by the given listId.</para>
        ///</summary>
        public List<AddressListKVKKPermissionActivationHistory> AddressListKVKKPermissionActivationHistory_GetListByListId(int listId)
        {
            // KVKK activation entries for one list.
            return AddressListKVKKPermissionActivationHistory.GetListByListId(listId);
        }

        public int AddressListKVKKPermissionActivationHistory_GetCountMontly(int userId)
        {
            // Monthly KVKK activation count for the user.
            return AddressListKVKKPermissionActivationHistory.GetCountMontly(userId);
        }

        public int AddressListKVKKPermissionActivationHistory_ActivateAddressList(
                                        int jobId,
                                        string listIdStr,
                                        int userId,
                                        EKVKKPermissionStatus kVKKPermissionStatus,
                                        EKVKKPermissionSource kVKKPermissionSource,
                                        string description)
        {
            // KVKK form of ActivateAddressList, taking the KVKK status and source enums. Otherwise
            // the argument order is the same as the non-KVKK version.
            return AddressListKVKKPermissionActivationHistory.ActivateAddressList(jobId, listIdStr, userId, kVKKPermissionStatus, kVKKPermissionSource, description);
        }

        #endregion AddressListKVKKPermissionActivationHistory Operations

        public int UserShareList_Create(int ownerUserId, int sharedUserId, ESharingLevel sharingLevel)
        {
            // A user-level share row is built from the arguments; Create's int result is returned.
            UserShareList list = new UserShareList();
            list.OwnerUserId = ownerUserId;
            list.SharedUserId = sharedUserId;
            list.SharingLevel = sharingLevel;
            // ShareDate comes from DateTime.Now, the server's local clock, not UTC.
            list.ShareDate = DateTime.Now;

            return list.Create();
        }

        public int UserShareList_Delete(int ownerUserId, int sharedUserId)
        {
            // Only owner and shared user are set before Delete. ShareDate and SharingLevel are
            // left as the new object has them, so Delete must locate the row from these two ids.
            UserShareList list = new UserShareList();
            list.OwnerUserId = ownerUserId;
            list.SharedUserId = sharedUserId;

            return list.Delete();
        }

        public int UserShareList_DeleteUserAllSharing(int ownerUserId)
        {
            // Removes all of the owner's user-level sharing through the static method.
            return UserShareList.DeleteUserAllSharing(ownerUserId);
        }

        public int AddressShareList_Create(int listId, int ownerUserId, int sharedUserId, ESharingLevel sharingLevel)
        {
            // A list-level share row: the same fields as the user-level share plus ListId, with
            // ShareDate again taken from DateTime.Now.
            AddressShareList list = new AddressShareList();
            list.ListId = listId;
            list.OwnerUserId = ownerUserId;
            list.SharedUserId = sharedUserId;
            list.SharingLevel = sharingLevel;
            list.ShareDate = DateTime.Now;

            return list.Create();
        }

        public int AddressShareList_Delete(int listId, int ownerUserId, int sharedUserId)
        {
            // Sets list, owner and shared user before calling Delete; the sharing level is not
            // set.
            AddressShareList list = new AddressShareList();
            list.ListId = listId;
            list.OwnerUserId = ownerUserId;
            list.SharedUserId = sharedUserId;

            return list.Delete();
        }

        public AddressShareList AddressShareList_ReadBySharedUserId(int listId,int sharedUserId)
        {
            // Fills a blank share record for the list and shared user, with no found check.
            AddressShareList rt = new AddressShareList();
            rt.ReadBySharedUserId(listId, sharedUserId);
            return rt;
        }

        public List<AddressShareList> AddressShareList_ReadByOwnerUserId(int listId, int ownerUserId)
        {
            // Returns every share of the list made by the given owner as a list.
            return AddressShareList.ReadByOwnerUserId(listId, ownerUserId);
        }

        public int AddressShareList_Delete(int ownerUserId)
        {
            // This single-argument overload of AddressShareList_Delete removes every list share of
            // the owner through DeleteUserAllSharing, not one share like the three-argument form.
            return AddressShareList.DeleteUserAllSharing(ownerUserId);
        }

        private void _notifyAddressListRecipientETKPermStateChanged(RecipientPermissionHistory recipientPermissionHistory)
        {
            // Runs on the background task started by the ETK create methods, so nothing here can
            // report back to the original caller; outcomes inside the try blocks are only logged.
            // The user is loaded by the history row's UserId to read that user's address book URL.
            User user = MainSystem.Context.Users.GetUser(recipientPermissionHistory.UserId);
                                    
            string addressBookServiceUrl = user.Settings.AddressBookServiceUrl;

            // With a null or empty URL the method returns without any call.
            if (!string.IsNullOrEmpty(addressBookServiceUrl))
            {
                // A URL ending in .asmx selects the SOAP-style AddressBookService client; any
                // other URL is treated as a REST base. string.EndsWith(string) compares
                // case-sensitively, so an uppercase .ASMX suffix would take the REST branch.
                if (addressBookServiceUrl.EndsWith(".asmx"))
                {
                    try
                    {
                        AddressBookService addressBookService = new AddressBookService(addressBookServiceUrl);
                        // Only the last 10 characters of MobileNumber are sent. For 901234567890,
                        // Substring(12 - 10) gives 1234567890. A shorter number makes Substring
                        // throw ArgumentOutOfRangeException, and a null one throws
                        // NullReferenceException; both are caught and logged below. Status and
                        // source are sent as byte values.
                        addressBookService.ETKPermStateChanged
                                                    (
                                                        recipientPermissionHistory.MobileNumber.Substring(recipientPermissionHistory.MobileNumber.Length - 10),
                                                        (byte)recipientPermissionHistory.PermissionStatus,
                                                        (byte)recipientPermissionHistory.PermissionSource,
                                                        recipientPermissionHistory.Description,
                                                        recipientPermissionHistory.ProcessDate
                                                    );
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, not the stack trace. The user id shows which
                        // account's service call failed.
                        MainSystem.Context.LogSystemError("Exception when addressbook recipientPermissionHistory service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        // The REST body carries the full MobileNumber, unlike the SOAP branch,
                        // which trims it to 10 characters. Status and source go as byte values
                        // under ETK-style field names.
                        var data = new Newtonsoft.Json.Linq.JObject
                        {
                            {"MobileNumber" , recipientPermissionHistory.MobileNumber},
                            {"PermissionStatus" , (byte)recipientPermissionHistory.PermissionStatus},
                            {"PermissionSource" , (byte)recipientPermissionHistory.PermissionSource},
                            {"Description" , recipientPermissionHistory.Description},
                            {"ProcessDate" , recipientPermissionHistory.ProcessDate}
                        };

                        // addressBookServiceUrl is the client's base; the /etkpermissions resource
                        // below is resolved against it.
                        var client = new RestSharp.RestClient(addressBookServiceUrl);
                        // Assigns ServicePointManager.SecurityProtocol on every call. This is a
                        // process-wide setting, so it also applies to other outgoing connections
                        // opened afterwards.
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                        var request = new RestSharp.RestRequest("/etkpermissions", RestSharp.Method.POST);
                        // The JObject is attached as the request body with the application/json
                        // content type.
                        request.AddParameter("application/json", data, RestSharp.ParameterType.RequestBody);

                        RestSharp.IRestResponse response = client.Execute(request);
                        // Any status other than 200 is logged at info level, including other 2xx
                        // codes. RestSharp's Execute reports transport failures through the
                        // response's ErrorException rather than by throwing.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            string statusCode = response.StatusCode.ToString();
                            // ErrorException may be null, and concatenating a null string adds
                            // nothing, so the log line then ends right after the message label.
                            string error = response.ErrorException == null ? null : response.ErrorException.ToString();

                            MainSystem.Context.LogSystemInfo("ETK Perm state changed but push service response not ok, The User : " + user.UserId + ". Status : " + statusCode + "Message \r\n" + error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches exceptions from building or sending the REST request and logs
                        // only their message with the user id.
                        MainSystem.Context.LogSystemError("Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of the ETK notifier for KVKK history: same user lookup, URL test and branch
        /// choice. Over SOAP it calls KVKKPermStateChanged, and over REST it posts KVKK-named
        /// fields to /kvkkpermissions.
        /// </summary>
        private void _notifyAddressListRecipientKVKKPermStateChanged(RecipientKVKKPermissionHistory recipientPermissionHistory)
        {
            User user = MainSystem.Context.Users.GetUser(recipientPermissionHistory.UserId);

            string addressBookServiceUrl = user.Settings.AddressBookServiceUrl;

            if (!string.IsNullOrEmpty(addressBookServiceUrl))
            {
                if (addressBookServiceUrl.EndsWith(".asmx"))
                {
                    try
                    {
                        AddressBookService addressBookService = new AddressBookService(addressBookServiceUrl);
                        // As in the ETK branch, the last 10 characters of the number are sent, and
                        // a shorter or null number throws inside the try and is logged.
                        addressBookService.KVKKPermStateChanged
                                                    (
                                                        recipientPermissionHistory.MobileNumber.Substring(recipientPermissionHistory.MobileNumber.Length - 10),
                                                        (byte)recipientPermissionHistory.KVKKPermissionStatus,
                                                        (byte)recipientPermissionHistory.KVKKPermissionSource,
                                                        recipientPermissionHistory.Description,
                                                        recipientPermissionHistory.ProcessDate
                                                    );
                    }
                    catch (Exception ex)
                    {
                        MainSystem.Context.LogSystemError("Exception when addressbook recipientPermissionHistory service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        // The full number is sent here, with the KVKK status and source as bytes
                        // under KVKK field names.
                        var data = new Newtonsoft.Json.Linq.JObject
                        {
                            {"MobileNumber" , recipientPermissionHistory.MobileNumber},
                            {"KVKKPermissionStatus" , (byte)recipientPermissionHistory.KVKKPermissionStatus},
                            {"KVKKPermissionSource" , (byte)recipientPermissionHistory.KVKKPermissionSource},
                            {"Description" , recipientPermissionHistory.Description},
                            {"ProcessDate" , recipientPermissionHistory.ProcessDate}
                        };

                        var client = new RestSharp.RestClient(addressBookServiceUrl);
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                        // A separate resource path from the ETK notifier, resolved against the
                        // same per-user base URL.
                        var request = new RestSharp.RestRequest("/kvkkpermissions", RestSharp.Method.POST);
                        request.AddParameter("application/json", data, RestSharp.ParameterType.RequestBody);

                        RestSharp.IRestResponse response = client.Execute(request);
                        // Non-200 responses are logged at info level with a KVKK-specific message;
                        // success produces no log.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            string statusCode = response.StatusCode.ToString();
                            string error = response.ErrorException == null ? null : response.ErrorException.ToString();

                            MainSystem.Context.LogSystemInfo("KVKK Perm state changed but push service response not ok, The User : " + user.UserId + ". Status : " + statusCode + "Message \r\n" + error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MainSystem.Context.LogSystemError("Exception when addressbook service calling, The User : " + user.UserId + ". Message \r\n" + ex.Message);
                    }
                }
            }
        }

        public AddressListRecipientContact AddressListRecipientContact_Create(AddressListRecipientContact addressListRecipientContact)
        {
            // Creates the contact on the caller's object and returns that same instance.
            addressListRecipientContact.Create();
            return addressListRecipientContact;
        }

        public AddressListRecipientContact AddressListRecipientContact_Read(int id)
        {
            AddressListRecipientContact rt = new AddressListRecipientContact();
            // Fills a blank contact by id with no found check.
            rt.Read(id);
            return rt;
        }

        public int AddressListRecipientContact_Delete(int id)
        {
            AddressListRecipientContact recp = new AddressListRecipientContact();
            // Deletes one contact by its own id.
            return recp.Delete(id);
        }

        public int AddressListRecipientContact_DeleteByListRecipientId(int listRecipientId)
        {
            AddressListRecipientContact recp = new AddressListRecipientContact();
            // Deletes by recipient id instead, covering whatever contact rows that recipient has.
            return recp.DeleteByListRecipientId(listRecipientId);
        }

        public int AddressListRecipientContact_UpdateValues(int listRecipientId, int cityId, int districtId, string fullAddress)
        {
            AddressListRecipientContact rt = new AddressListRecipientContact();
            // City and district go as ints and the address as a string, all keyed by the recipient
            // id.
            return rt.UpdateValues(listRecipientId, cityId, districtId, fullAddress);
        }

        public AddressListRecipientContact AddressListRecipientContact_GetByListRecipientId(int listRecipientId)
        {
            // Static lookup returning one contact object for the recipient.
            return AddressListRecipientContact.GetByListRecipientId(listRecipientId);
        }


        #region Push
        public List<AddressListRecipient> AddressListRecipient_GetPushQueue()
        {
            // Returns the recipient push queue from the static query. SetPushed below marks
            // entries from this queue.
            return AddressListRecipient.GetPushQueue();
        }

        public List<RecipientSmsChannelChanges> SmsChannelChage_GetPushQueue()
        {
            // Queue of SMS channel changes. SetPushedChangeSmsChannel marks an entry by recipient
            // id.
            return RecipientSmsChannelChanges.GetPushQueue();
        }

        public void SetPushedChangeSmsChannel(int listRecipientId)
        {
            RecipientSmsChannelChanges addressListRecipient = new RecipientSmsChannelChanges();
            // Marks the SMS channel change for this recipient through a throwaway instance.
            addressListRecipient.SetPushed(listRecipientId);
        }

        public List<RecipientEmailChannelChanges> EmailChannelChage_GetPushQueue()
        {
            // Queue of email channel changes, paired with SetPushedChangeEmailChannel.
            return RecipientEmailChannelChanges.GetPushQueue();
        }

        public void SetPushedChangeEmailChannel(int listRecipientId)
        {
            RecipientEmailChannelChanges addressListRecipient = new RecipientEmailChannelChanges();
            // Marks the email channel change for this recipient.
            addressListRecipient.SetPushed(listRecipientId);
        }

        public List<RecipientCallcenterChannelChanges> CallcenterChannelChage_GetPushQueue()
        {
            // Queue of call-center channel changes, paired with SetPushedChangeCallcenterChannel.
            return RecipientCallcenterChannelChanges.GetPushQueue();
        }

        public void SetPushedChangeCallcenterChannel(int listRecipientId)
        {
            RecipientCallcenterChannelChanges addressListRecipient = new RecipientCallcenterChannelChanges();
            // Marks the call-center channel change for this recipient.
            addressListRecipient.SetPushed(listRecipientId);
        }
        public void AddPushQueue(int userId, int listRecipientId, int listId)
        {
            AddressListRecipient addressListRecipient = new AddressListRecipient();
            // Queues a recipient for push, passing the user, recipient and list ids in that order.
            addressListRecipient.AddPushQueue(userId, listRecipientId, listId);
        }

        public void SetPushed(int listRecipientId)
        {
            AddressListRecipient addressListRecipient = new AddressListRecipient();
            // Marks a recipient-queue entry by recipient id. The channel-change queues use their
            // own SetPushed methods above.
            addressListRecipient.SetPushed(listRecipientId);
        }

        #endregion

        public IYSOrgRetailer AddressListRecipientIYSOrgRetailer_Get(int id)
        {
            // Fills a blank retailer by id with no found check.
            IYSOrgRetailer rt = new IYSOrgRetailer();
            rt.Read(id);
            return rt;
        }

        public List<IYSOrgRetailer> AddressListRecipientIYSOrgRetailer_GetByUserId(int userId)
        {
            // All retailers for one user.
            return IYSOrgRetailer.GetByUserId(userId);
        }

        public IYSOrgRetailer AddressListRecipientIYSOrgRetailer_Create(IYSOrgRetailer addressListRecipientIYSOrgRetailer)
        {
            // Creates the retailer on the caller's object and returns that same instance.
            addressListRecipientIYSOrgRetailer.Create();
            return addressListRecipientIYSOrgRetailer;
        }
        public IYSOrgRetailer AddressListRecipientIYSOrgRetailer_Update(IYSOrgRetailer addressListRecipientIYSOrgRetailer)
        {
            // Updates the caller's retailer object and returns it; the update's own result, if
            // any, is not passed back.
            addressListRecipientIYSOrgRetailer.Update();
            return addressListRecipientIYSOrgRetailer;
        }
        public void AddressListRecipientIYSOrgRetailer_Delete(int id)
        {
            IYSOrgRetailer res = new IYSOrgRetailer();
            // Deletes by id. Nothing is returned, so failures can only surface as exceptions.
            res.Delete(id);
        }

        public IYSOrgRetailer_Rel AddressListRecipientIYSOrgRetailer_Rel_Get(int id)
        {
            IYSOrgRetailer_Rel rt = new IYSOrgRetailer_Rel();
            // Fills a blank retailer-relation by id.
            rt.Read(id);
            return rt;
        }

        public List<IYSOrgRetailer_Rel> AddressListRecipientIYSOrgRetailer_Rel_GetByListId(int listId)
        {
            // Retailer relations for one list.
            return IYSOrgRetailer_Rel.GetByListId(listId);
        }

        public IYSOrgRetailer_Rel AddressListRecipientIYSOrgRetailer_Rel_Create(IYSOrgRetailer_Rel res)
        {
            // Creates the relation on the caller's object and returns it.
            res.Create();
            return res;
        }
        public IYSOrgRetailer_Rel AddressListRecipientIYSOrgRetailer_Rel_Update(IYSOrgRetailer_Rel res)
        {
            // Updates the caller's relation object and returns it.
            res.Update();
            return res;
        }
        public void AddressListRecipientIYSOrgRetailer_Rel_Delete(int id)
        {
            IYSOrgRetailer_Rel res = new IYSOrgRetailer_Rel();
            // Deletes a relation by id with no return value.
            res.Delete(id);
        }
        public List<AddressListRecipientCustom> AddressListRecipient_GetHistoryBetweenDate(int userId, DateTime startDate, DateTime endDate)
        {
                // History rows for the user between the two dates, returned as
                // AddressListRecipientCustom items.
                return AddressListRecipient.GetHistoryBetweenDate(userId, startDate, endDate);
        }
        public List<AddressListRecipientCustomForKVKKList> AddressListRecipient_GetKVKKListBetweenDate(int userId, DateTime startDate, DateTime endDate,string kvkkStatus, int pageIndex, int pageSize, out int totalCount, bool orderAscending = true)
        {
                // The static method takes pageIndex before kvkkStatus, so the arguments are passed
                // in that order rather than the wrapper's; keep this mapping if either signature
                // changes. kvkkStatus is a string, not an enum.
                return AddressListRecipient.GetKVKKListBetweenDate(userId, startDate, endDate,pageIndex, kvkkStatus, pageSize, out totalCount);
        }
  
        public List<AddressListRecipientCustom_V2> AddressListRecipient_GetHistoryBetweenDate_V2(int userId, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, out int totalCount, bool orderAscending = true)
        {
            // Paged history between two dates, returning V2 items, with the total through out.
            return AddressListRecipient.GetHistoryBetweenDate_V2(userId, startDate, endDate,pageIndex,pageSize, out totalCount);
        }
        public List<AddressListRecipientCustom_V2> AddressListRecipient_GetHistoryByMobileNumber_V2(int userId, string[] mobileNumbers)
        {
            // Looks up V2 history for several numbers at once, passing the array itself to the
            // static method.
            return AddressListRecipient.GetHistoryByMobileNumber_V2(userId, mobileNumbers);
        }

        public int AddressListRecipient_MobileOptOut(
                                                            int userId,
                                                            string mobileNumber,

                                                            SESetStatus permSMS,
                                                            SESetStatus permIvr,
                                                            SESetStatus permPush,
                                                            SESetStatus permWhatsapp,
                                                            SESetStatus permCallCenter,
                                                            SESetStatus permEmail,

                                                            EPermissionSource permissionSource,
                                                            DateTime? permissionDate,
                                                            string responseText,
                                                            int referanceTableId,
                                                            string referenceTableName)
        {
            // Each channel gets its own SESetStatus, all of the same type, so their order matters:
            // SMS, IVR, push, WhatsApp, call center, email. permissionDate is nullable and passes
            // through as is.
            return AddressListRecipient.OptOutByMobileNumber(userId,
                mobileNumber,
                permSMS,
                permIvr,
                permPush,
                permWhatsapp,
                permCallCenter,
                permEmail,
                permissionSource,
                permissionDate,
                responseText,
                referanceTableId,
                referenceTableName);
        }

        public int AddressListRecipient_MobileOptIn(
                                                            int userId,
                                                            string mobileNumber,

                                                            SESetStatus permSMS,
                                                            SESetStatus permIvr,
                                                            SESetStatus permPush,
                                                            SESetStatus permWhatsapp,
                                                            SESetStatus permCallCenter,
                                                            SESetStatus permEmail,

                                                            EPermissionSource permissionSource,
                                                            DateTime? permissionDate,
                                                            string responseText,
                                                            int referanceTableId,
                                                            string referenceTableName)
        {
            // Opt-in counterpart with the same channel order and the same pass-through of every
            // value.
            return AddressListRecipient.OptInByMobileNumber(userId,
                mobileNumber,
                permSMS,
                permIvr,
                permPush,
                permWhatsapp,
                permCallCenter,
                permEmail,
                permissionSource,
                permissionDate,
                responseText,
                referanceTableId,
                referenceTableName);
        }

        public int AddressListRecipient_EmailOptOut(
                                                            int userId,
                                                            string eMail,

                                                            SESetStatus permEmail,

                                                            EPermissionSource permissionSource,
                                                            DateTime? permissionDate,
                                                            string responseText,
                                                            int referanceTableId,
                                                            string referenceTableName)
        {
            // Email opt-out carries a single SESetStatus for email, plus the source, optional date
            // and reference details.
            return AddressListRecipient.OptOutByEmail(userId,
                eMail,
                permEmail,
                permissionSource,
                permissionDate,
                responseText,
                referanceTableId,
                referenceTableName);
        }

        public int AddressListRecipient_EmailOptIn(
                                                            int userId,
                                                            string eMail,

                                                            SESetStatus permEmail,

                                                            EPermissionSource permissionSource,
                                                            DateTime? permissionDate,
                                                            string responseText,
                                                            int referanceTableId,
                                                            string referenceTableName)
        {
            // Email opt-in with the same arguments as the opt-out, sent to OptInByEmail.
            return AddressListRecipient.OptInByEmail(userId,
                eMail,
                permEmail,
                permissionSource,
                permissionDate,
                responseText,
                referanceTableId,
                referenceTableName);
        }

        public bool UnsubscribeInsert(int messageId, string email, int userId)
        {
            // Records an unsubscribe for a message and address through a static AddressList
            // method, returning its bool.
            return AddressList.Unsubscribe_Insert(messageId, email, userId);
        }

        public bool HasBeforeUnsubscribe(int messageId, string email)
        {
            // Asks the static check whether this message and address already have an unsubscribe
            // entry. No user id is involved.
            return AddressList.HasBefore_Unsubscribe(messageId, email);
        }

        public List<int> RecipientList(int recipientListId)
        {
            // Returns int ids for the given recipient list id from the static query.
            return AddressListRecipient.RecipientList(recipientListId);
        }

        public string RecipientPhoneNumber(int userId, int listRecipientId)
        {
            // Returns the stored phone number string for the user's recipient.
            return AddressListRecipient.RecipientPhoneNumber(userId, listRecipientId);
        }
        public List<AddressListRecipient> AddressListRecipient_GetAddressListRecipientsByUserAndCities(int userId, string cityList)
        {
            // cityList is one string passed through untouched, so its format is whatever the
            // static query expects.
            return AddressListRecipient.GetAddressListRecipientsByUserAndCities(userId, cityList);
        }
    }
}
