/*
 * Runs the address-list features end to end against the running program, which is shared through
 * the "system" xUnit collection. Each test builds fresh users, lists and recipients through the
 * small helpers, drives MainSystem.Context.AddressListManager, and checks results through the
 * manager's own read methods and through raw SQL on the address-book database. User names, phone
 * numbers and message ids get random suffixes, so tests do not collide in the shared database. The
 * push test depends on the program's background push loop and on a stub service that it polls over
 * HTTP and through a log file. The legacy AddressbookManager test reads its zip export back
 * through Unzip.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using SMSCenter.SystemClasses.Address;
using SMSCenter.SystemClasses.AddressBook;
using SMSCenter.Users;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>Address lists, recipients, sharing, consent, the push to the user's address-book service and the
    /// legacy address book, through MainSystem.Context.AddressListManager as the program joins them. Every test makes
    /// its own users.</summary>
    [Collection("system")]
    public class AddressListTests
    {
        /// <summary>
        /// One static instance serves every helper, so all generated names, numbers and ids come
        /// from a single sequence rather than from separately seeded generators.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Asking for the collection fixture ties this class to the shared setup. The instance is
        /// not kept, because the tests reach the program through the static MainSystem.Context.
        /// </summary>
        public AddressListTests(SystemFixture system) { }

        private static AddressListManager Lists => MainSystem.Context.AddressListManager;

        /// <summary>
        /// Creates, stores and rereads a user, so callers see the stored state rather than the
        /// object they built.
        /// </summary>
        private static User NewUser()
        {
            // The name is "al", the UTC time as HHmmss, then six random digits: 14:05:09 with
            // 123456 gives "al140509123456". This keeps names distinct across runs on the same
            // database.
            User user = MainSystem.Context.Users.CreateUser("al" + DateTime.UtcNow.ToString("HHmmss") + random.Next(100000, 999999), "secret1", 3501);
            // CountryCode "tr" matters later, because recipient numbers are normalised by the
            // owner's country and the tests expect a "90" prefix.
            user.Name = "Ada"; user.Surname = "Lovelace"; user.CountryCode = "tr"; user.Email = user.UserName + "@example.com"; user.UserGroup = "F";
            // AddUser returns the stored id, which GetUser needs on the next line.
            user.UserId = MainSystem.Context.Users.AddUser(user);
            return MainSystem.Context.Users.GetUser(user.UserId);
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so the suffix always has seven digits, giving an
        /// 11-digit local number such as "05321234567".
        /// </summary>
        private static string Msisdn() => "0532" + random.Next(1000000, 9999999);

        /// <summary>
        /// The default parentId of 0 creates a list without a parent, which the tree queries in the
        /// first test report as a root.
        /// </summary>
        private static AddressList NewList(User user, string name, int parentId = 0)
            => Lists.AddressList_Create(new AddressList { UserId = user.UserId, ListName = name, ParentId = parentId });

        /// <summary>
        /// Fills every field a test does not care about: a random phone, surname "Doe", an e-mail
        /// built from the lower-cased name, SMS switched on, and DateTime.MinValue when no
        /// birthdate is given. The list id is passed to Create separately from the recipient.
        /// </summary>
        private static AddressListRecipient NewRecipient(User user, int listId, string name, string phone = null, DateTime? birthdate = null)
            => Lists.AddressListRecipient_Create(new AddressListRecipient
            {
                UserId = user.UserId, Name = name, Surname = "Doe", MobilePhone = phone ?? Msisdn(), Email = name.ToLower() + "@example.com",
                IsActiveSms = true, Birthdate = birthdate ?? DateTime.MinValue
            }, listId);

        private static DataTable Sql(string sql, params object[] namesAndValues)
        {
            SqlParameter[] parameters = new SqlParameter[namesAndValues.Length / 2];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = new SqlParameter((string)namesAndValues[2 * i], namesAndValues[2 * i + 1] ?? DBNull.Value);
            // Runs as plain text on the address-book database. For UPDATE statements the returned
            // table is simply ignored by callers.
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable(sql, CommandType.Text, parameters);
        }

        /// <summary>
        /// Builds two roots, gives one of them a child list with two recipients, then walks rename,
        /// tree queries, paging, the import lock and deletion.
        /// </summary>
        [Fact]
        public void ListsFormATreeThatIsRenamedPagedCountedLockedAndDeleted()
        {
            User user = NewUser();
            AddressList group = NewList(user, "Customers");
            AddressList sub = NewList(user, "Istanbul", group.ListId);
            AddressList other = NewList(user, "Suppliers");
            // Ids grow in creation order, so the child created after its parent has the larger id.
            Assert.True(group.ListId > 0 && sub.ListId > group.ListId);
            NewRecipient(user, sub.ListId, "Ali");
            NewRecipient(user, sub.ListId, "Veli");

            // The return value is the affected-row count, so 1 means exactly the renamed list
            // changed.
            Assert.Equal(1, Lists.AddressList_UpdateNameComment(other.ListId, "Vendors", "renamed", AddressListSourceType.MANUAL));
            AddressList read = Lists.AddressList_ReadByUserId(other.ListId, user.UserId);
            Assert.Equal(("Vendors", "renamed"), (read.ListName, read.ListComment));
            Assert.Equal(other.ListId, Lists.AddressList_ReadByName("Vendors", user.UserId).ListId);

            // Tree: roots, the group with its sub list (whose counters the recipients set), leaves.
            Assert.Equal(new[] { "Customers", "Vendors" }, Lists.AddressList_GetRootListByUser(user.UserId).Select(l => l.ListName));
            // Only a list that has children counts as a group; "Vendors" is a root without
            // children and is left out.
            Assert.Equal(new[] { group.ListId }, Lists.AddressList_GetGroupListByUser(user.UserId).Select(l => l.ListId));
            AddressList counted = Lists.AddressList_GetSubLists(group.ListId, user.UserId).Single();
            // Both counters read 2 after two SMS-active recipients that have no permission history
            // were added to the child list.
            Assert.Equal((sub.ListId, 2, 2), (counted.ListId, counted.ActiveRecipientCount, counted.UnknownCount));
            Assert.Equal(2, Lists.AddressList_GetTotalActiveCount_ByUser(user.UserId));

            // Page 2 with one row per page: the roots sort as Customers, Vendors, so the page
            // holds only "Vendors" while total still reports both roots.
            List<AddressList> page = Lists.AddressList_GetRootListPageable(user.UserId, 2, 1, out int total);
            Assert.Equal((2, "Vendors"), (total, page.Single().ListName));
            // The filter "Vend" matches only the renamed list, so the filtered total is 1. The
            // returned page itself is not checked.
            Lists.AddressList_GetRootListPageableWithOrderAndFilter(user.UserId, 1, 10, "ListName", false, "Vend", out int filtered);
            Assert.Equal(1, filtered);

            // A list under the import lock must drop out of the writable leaves, which the next
            // two asserts confirm.
            AddressList.UpdateImportLock(new[] { sub.ListId }, true, "50%");
            Assert.True(Lists.AddressList_Read(sub.ListId).ImportLock);
            Assert.DoesNotContain(Lists.AddressList_GetWritableLeafListByUser(user.UserId), l => l.ListId == sub.ListId);

            // Deleting the group's list drops its recipients that are in no other list.
            Lists.AddressList_Delete(sub.ListId);
            // Reading a deleted id returns an object whose name is empty or null rather than a
            // null object; the coalesce accepts either.
            Assert.Equal("", Lists.AddressList_Read(sub.ListId).ListName ?? "");
            Assert.Equal(0, Lists.AddressList_GetTotalActiveCount_ByUser(user.UserId));
            // Raw SQL confirms that the recipients themselves are gone, not just their membership
            // rows.
            Assert.Empty(Sql("SELECT * FROM AddressListRecipient WHERE UserId=@u", "@u", user.UserId).Rows);
        }

        /// <summary>
        /// Covers one recipient's whole life: fixed number, edits, every search form, list
        /// membership, and deletion restricted to its owner.
        /// </summary>
        [Fact]
        public void RecipientsAreCreatedReadUpdatedSearchedPagedMovedAndDeleted()
        {
            User user = NewUser();
            AddressList list = NewList(user, "Main");
            AddressList second = NewList(user, "Second");
            string phone = Msisdn();
            AddressListRecipient ali = NewRecipient(user, list.ListId, "Ali", phone, new DateTime(1990, 12, 31));
            NewRecipient(user, list.ListId, "Veli");
            NewRecipient(user, list.ListId, "Ayse");

            // Created with the next key and a fixed number for the user's country (TR).
            AddressListRecipient read = Lists.AddressListRecipient_Read(ali.ListRecipientId);
            // The owner's country turns the local number into the fixed form by dropping the
            // leading 0 and prefixing "90": "05321234567" becomes "905321234567".
            Assert.Equal(("Ali", "90" + phone.Substring(1)), (read.Name, read.FixedMobilePhone));
            // The lookup by number expects the fixed form read back above, not the local form
            // given at creation.
            Assert.Equal(ali.ListRecipientId, Lists.AddressListRecipient_ReadByMobileNumber(user.UserId, read.FixedMobilePhone).ListRecipientId);

            read.Surname = "Yilmaz";
            Lists.AddressListRecipient_UpdateProperties(read);
            Assert.Equal("Yilmaz", Lists.AddressListRecipient_Read(ali.ListRecipientId).Surname);

            // Paging with totals, the text search (name, and the "bd" birthday form) and the filtered search.
            List<AddressListRecipient> page = Lists.AddressListRecipient_GetListPageable(list.ListId, user.UserId, 2, 2, "Name", out int total);
            Assert.Equal((3, "Veli"), (total, page.Single().Name));
            // Of Ali, Veli and Ayse only Ayse contains "ay", so one row comes back. The boolean
            // flags choose which fields the text is matched against.
            DataTable found = Lists.AddressListRecipient_GetSearchPageableInList(list.ListId, user.UserId, 1, 10, false, true, false, false, false,
                false, false, false, false, EPermissionStatus.Free, false, EKVKKPermissionStatus.Free, "ay", out int foundCount);
            Assert.Equal((1, "Ayse"), (foundCount, (string)found.Rows[0]["Name"]));
            Lists.AddressListRecipient_GetSearchPageableList_AllList(user.UserId, 1, 10, true, false, false, false, false, false, false, false,
                false, EPermissionStatus.Free, false, EKVKKPermissionStatus.Free, "veli", out int allLists);
            Assert.Equal(1, allLists);
            // The fifth flag, given the local phone as entered, finds only Ali, whose number is
            // unique to this run.
            Lists.AddressListRecipient_GetSearchPageableList_AllList(user.UserId, 1, 10, false, false, false, false, true, false, false, false,
                false, EPermissionStatus.Free, false, EKVKKPermissionStatus.Free, phone, out int byPhone);
            Assert.Equal(1, byPhone);
            // Matching the exact e-mail built by NewRecipient finds only Veli.
            DataTable byEmail = Lists.AddressListRecipient_GetSearchPageableInList(list.ListId, user.UserId, 1, 10, false, false, false, false, false,
                true, false, false, false, EPermissionStatus.Free, false, EKVKKPermissionStatus.Free, "veli@example.com", out int byEmailCount);
            Assert.Equal((1, "Veli"), (byEmailCount, (string)byEmail.Rows[0]["Name"]));
            // After the surname update, "yil" matches only Ali's "Yilmaz"; the other two are still
            // "Doe".
            Assert.Equal(new[] { "Ali" }, AddressListRecipient.GetSearchPageableList(list.ListId, 1, 10, false, false, true, false, false, false, false,
                null, EPermissionStatus.Free, "yil", out int bySurname).Select(r => r.Name));

            // Membership: add, then move (leaves every other list), then remove.
            Lists.AddressListRecipient_AddRecipientToList(ali.ListRecipientId, second.ListId);
            // RecipientList returns the ids of every list holding the recipient, in the order it
            // joined them.
            Assert.Equal(new[] { list.ListId, second.ListId }, Lists.RecipientList(ali.ListRecipientId));
            // A move differs from an add: the recipient leaves all its other lists, so only
            // "Second" remains.
            Lists.AddressListRecipient_MoveRecipientToList(ali.ListRecipientId, second.ListId);
            Assert.Equal(new[] { "Second" }, Lists.AddressList_GetRecipientAddressLists(ali.ListRecipientId).Select(l => l.ListName));
            // Leaving "Main" lowers its active count from 3 to 2.
            Assert.Equal(2, Lists.AddressList_Read(list.ListId).ActiveRecipientCount);
            Lists.AddressListRecipient_RemoveRecipientFromList(ali.ListRecipientId, second.ListId);
            // Removing the recipient from its last list leaves it in no list, yet it still exists,
            // as the delete below returns 1.
            Assert.Empty(Lists.RecipientList(ali.ListRecipientId));

            Assert.Equal(1, Lists.AddressListRecipient_Delete(ali.ListRecipientId, user.UserId));
            // Like lists, a deleted recipient reads back as an object with no data.
            Assert.Null(Lists.AddressListRecipient_Read(ali.ListRecipientId).Name);
            // Another user's recipient is not deleted.
            Assert.Equal(0, Lists.AddressListRecipient_Delete(page.Single().ListRecipientId, NewUser().UserId));
        }

        /// <summary>
        /// The same number added twice to one list yields two separate recipients.
        /// </summary>
        [Fact]
        public void ADuplicateNumberInOneListIsASecondRecipient()
        {
            User user = NewUser();
            AddressList list = NewList(user, "Dups");
            string phone = Msisdn();
            AddressListRecipient first = NewRecipient(user, list.ListId, "First", phone);
            AddressListRecipient second = NewRecipient(user, list.ListId, "Second", phone);

            Assert.NotEqual(first.ListRecipientId, second.ListRecipientId);
            // The count is taken with the local form of the number and sees both rows.
            Assert.Equal(2, Lists.AddressListRecipient_GetPhoneNumberCount(user.UserId, phone));
            // With two matches, the lookup returns the first recipient created.
            Assert.Equal(first.ListRecipientId, Lists.AddressListRecipient_GetPhoneNumberRecipientId(user.UserId, phone));
            // Both duplicates count as active in the list.
            Assert.Equal(2, Lists.AddressList_Read(list.ListId).ActiveRecipientCount);
        }

        /// <summary>
        /// Checks number normalisation and routing, then the birthday and custom-date queries for
        /// today.
        /// </summary>
        [Fact]
        public void PhonesRouteByTheUsersCountryAndBirthdaysAndCustomDatesAreFound()
        {
            User user = NewUser();
            AddressList list = NewList(user, "Dates");
            // All dates are relative to today, so the queries below always have a match whatever
            // day the test runs.
            DateTime today = DateTime.Now.Date;
            AddressListRecipient ali = NewRecipient(user, list.ListId, "Ali", "0532 111 22 33", today.AddYears(-30));
            NewRecipient(user, list.ListId, "Veli", null, today.AddDays(1).AddYears(-20));

            // Spaces are removed and the leading 0 is replaced by the country code: "0532 111 22
            // 33" becomes "905321112233".
            string fixedPhone = Lists.AddressListRecipient_GetUserFixedMobilePhone(user.UserId, "0532 111 22 33");
            Assert.Equal("905321112233", fixedPhone);
            Assert.Equal(("90", "/tr/gsm/5"), (Lists.AddressListRecipient_GetMobilePhoneRoute(fixedPhone).CountryTelCode,
                Lists.AddressListRecipient_GetMobilePhoneRoute(fixedPhone).RoutePath));
            // A number beginning with 49 gets no route, so the call returns null.
            Assert.Null(Lists.AddressListRecipient_GetMobilePhoneRoute("4915112345678"));
            // An explicit country code takes precedence over the user's own "tr": the same number
            // gets a 49 prefix.
            Assert.Equal("495321112233", Lists.GetFixedMobilePhoneCountryCode(user.UserId, "05321112233", "DE"));

            // Ali was born on today's day and month and matches. Veli's birthday is tomorrow, so
            // he does not.
            Assert.Equal(new[] { "Ali" }, AddressListRecipient.GetBirthDateList(list.ListId, DateTime.Now).Select(r => r.Name));
            AddressListCustomField anniversary = Lists.AddressListCustomField_Create(new AddressListCustomField { ListId = list.ListId, FieldName = "Anniversary", FieldType = 3 });
            Lists.AddressListRecipient_UpdateRecipientCustomFields(ali.ListRecipientId, new List<AddressListRecipientCustomField>
            {
                new AddressListRecipientCustomField { CustomFieldId = anniversary.CustomFieldId, ListId = list.ListId, CustomFieldValue = today.AddYears(-5).ToString("dd/MM/yyyy") }
            });
            Assert.Equal(new[] { "Ali" }, AddressListRecipient.GetCustomDateList(list.ListId, anniversary.CustomFieldId, DateTime.Now).Select(r => r.Name));
        }

        /// <summary>
        /// Shares a list read-only, removes the share, then shares all of the owner's lists
        /// read-write.
        /// </summary>
        [Fact]
        public void AListSharedWithAnotherUserIsSeenByItAndUnsharedAgain()
        {
            User owner = NewUser(), friend = NewUser();
            AddressList list = NewList(owner, "Shared");
            NewRecipient(owner, list.ListId, "Ali");

            // Before any share, the friend sees no recipients of the owner's list.
            Assert.Empty(Lists.AddressListRecipient_GetListByListId(list.ListId, friend.UserId));
            Lists.AddressShareList_Create(list.ListId, owner.UserId, friend.UserId, ESharingLevel.ReadOnly);
            Assert.Equal(ESharingLevel.ReadOnly, Lists.AddressShareList_ReadBySharedUserId(list.ListId, friend.UserId).SharingLevel);
            // Sharing also sets InShare on the owner's own list record.
            Assert.True(Lists.AddressList_Read(list.ListId).InShare);
            Assert.Equal(new[] { "Shared" }, Lists.AddressList_GetAllListByUser(friend.UserId).Select(l => l.ListName));
            Assert.Equal(new[] { "Ali" }, Lists.AddressListRecipient_GetListByListId(list.ListId, friend.UserId).Select(r => r.Name));
            // Read-only: not a list the friend may write to.
            Assert.Empty(Lists.AddressList_GetWritableLeafListByUser(friend.UserId));

            // Removing the share hides the list from the friend again.
            Lists.AddressShareList_Delete(list.ListId, owner.UserId, friend.UserId);
            Assert.Empty(Lists.AddressList_GetAllListByUser(friend.UserId));
            // Sharing all of the owner's lists at once.
            Lists.UserShareList_Create(owner.UserId, friend.UserId, ESharingLevel.ReadWrite);
            Assert.Equal(new[] { list.ListId }, Lists.AddressList_GetWritableLeafListByUser(friend.UserId).Select(l => l.ListId));
        }

        /// <summary>
        /// Custom fields, per-user column settings and the postal contact are all keyed by
        /// recipient id.
        /// </summary>
        [Fact]
        public void CustomFieldsColumnConfigAndPostalContactAreKeptPerRecipient()
        {
            User user = NewUser();
            AddressList list = NewList(user, "Fields");
            AddressListRecipient ali = NewRecipient(user, list.ListId, "Ali");
            AddressListCustomField team = Lists.AddressListCustomField_Create(new AddressListCustomField { ListId = list.ListId, FieldName = "Team", FieldType = 1 });

            // Contains returns a count, 1 here, rather than a bool.
            Assert.Equal(1, Lists.AddressListCustomField_Contains(list.ListId, "Team"));
            // IdenticalId carries the recipient's id.
            Lists.AddressListRecipientCustomField_Create(new AddressListRecipientCustomField { IdenticalId = ali.ListRecipientId, CustomFieldId = team.CustomFieldId, ListId = list.ListId, CustomFieldValue = "Red" });
            Assert.Equal("Red", Lists.AddressListRecipientCustomField_Read(ali.ListRecipientId, team.CustomFieldId).CustomFieldValue);
            // The used count counts recipients with a value for the field, one here.
            Assert.Equal(1, Lists.AddressListCustomField_GetFieldUsedCount(team.CustomFieldId));
            Assert.Equal(new[] { "Team" }, Lists.AddressListCustomField_GetListByListId(list.ListId, out int fields).Select(f => f.FieldName));
            // The match on "{Team}" captures "Team" in group 1, and RegexReplace replaces it with
            // the recipient's value, "Red".
            Assert.Equal("Red", Lists.AddressListRecipient_Read(ali.ListRecipientId).RegexReplace(System.Text.RegularExpressions.Regex.Match("{Team}", "{(\\w+)}")));

            // The shown custom fields are stored as an id string, read back unchanged on the next
            // line.
            Lists.AddressListRecipientConfig_Create(new AddressListRecipientConfig { UserId = user.UserId, ListId = list.ListId, Name = true, CustomFieldIds = team.CustomFieldId.ToString() });
            Assert.Equal(team.CustomFieldId.ToString(), Lists.AddressListRecipientConfig_ReadByUserId(user.UserId, list.ListId).CustomFieldIds);

            Lists.AddressListRecipientContact_UpdateValues(ali.ListRecipientId, 34, 7, "Main St 1");
            // A second update overwrites the first, so the contact keeps one row per recipient
            // with the latest district and address.
            Lists.AddressListRecipientContact_UpdateValues(ali.ListRecipientId, 34, 8, "Main St 2");
            AddressListRecipientContact contact = Lists.AddressListRecipientContact_GetByListRecipientId(ali.ListRecipientId);
            Assert.Equal((34, 8, "Main St 2"), (contact.CityId, contact.DistrictId, contact.FullAddress));
            // Cities are passed as a comma-separated id string; Ali's city 34 is among "6,34".
            Assert.Equal(new[] { "Ali" }, Lists.AddressListRecipient_GetAddressListRecipientsByUserAndCities(user.UserId, "6,34").Select(r => r.Name));
        }

        /// <summary>
        /// Follows consent changes for one recipient through history, counters, the SMS-channel
        /// queue and a whole-list activation.
        /// </summary>
        [Fact]
        public void EtkConsentChangesKeepTheirHistoryAndQueueThePush()
        {
            User user = NewUser();
            AddressList list = NewList(user, "Consent");
            AddressListRecipient ali = NewRecipient(user, list.ListId, "Ali");
            // Marks the new recipient pushed first, so the later IsPushed check can show the
            // consent change put it back in the push queue.
            Lists.SetPushed(ali.ListRecipientId);
            string number = Lists.AddressListRecipient_Read(ali.ListRecipientId).FixedMobilePhone;

            // History rows are keyed by recipient id, owner and fixed number. The created row
            // comes back with its new id.
            RecipientPermissionHistory change = Lists.RecipientPermissionHistory_Create(new RecipientPermissionHistory
            {
                IdenticalId = ali.ListRecipientId, UserId = user.UserId, MobileNumber = number, PermissionStatus = EPermissionStatus.Permitted,
                PermissionSource = EPermissionSource.EMAIL, Description = "web form", ProcessDate = DateTime.Now
            });
            Assert.True(change.PermissionId > 0);
            Assert.Equal(EPermissionStatus.Permitted, Lists.AddressListRecipient_GetIysStatusByMobileNumber(user.UserId, number));
            // The list's permitted counter follows the history at once.
            Assert.Equal(1, Lists.AddressList_Read(list.ListId).PermittedRecipientCount);
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT IsPushed FROM AddressListRecipient WHERE ListRecipientId=@id", "@id", ali.ListRecipientId).Rows[0][0]));

            // An SMS opt-out of the number: channel off, NotPermitted, a second history row and an SMS change to push.
            Assert.Equal(1, Lists.AddressListRecipient_MobileOptOut(user.UserId, number, SESetStatus.Update, SESetStatus.Leave, SESetStatus.Leave,
                SESetStatus.Leave, SESetStatus.Leave, SESetStatus.Leave, EPermissionSource.EMAIL, DateTime.Now, "STOP", 0, "Incoming"));
            List<RecipientPermissionHistory> history = Lists.RecipientPermissionHistory_GetListByIdenticalId(ali.ListRecipientId, user.UserId);
            // History is listed newest first: the opt-out, then the original permission.
            Assert.Equal("NotPermitted,Permitted", string.Join(",", history.Select(h => h.PermissionStatus)));
            // The response text "STOP" passed to the opt-out is kept on the latest history row.
            Assert.Equal("STOP", Lists.RecipientPermissionHistory_GetLastPermissionActivity(ali.ListRecipientId).ResponseText);
            Assert.False(Lists.AddressListRecipient_Read(ali.ListRecipientId).IsActiveSms);
            DataTable queued = Sql("SELECT IsActiveSms, ChangeIsPushed FROM AddressListRecipient_SMSChannelChangesForPush WHERE ListRecipientId=@id", "@id", ali.ListRecipientId);
            // The opt-out queues an SMS-channel change with SMS off and not yet pushed.
            Assert.Equal((0, 0), (Convert.ToInt32(queued.Rows[0][0]), Convert.ToInt32(queued.Rows[0][1])));
            // Marking the change pushed takes it out of the queue that the push loop reads.
            Lists.SetPushedChangeSmsChannel(ali.ListRecipientId);
            Assert.DoesNotContain(Lists.SmsChannelChage_GetPushQueue(), c => c.ListRecipientId == ali.ListRecipientId);

            // KVKK and a whole-list activation.
            Lists.RecipientKVKKPermissionHistory_Create(new RecipientKVKKPermissionHistory
            {
                IdenticalId = ali.ListRecipientId, UserId = user.UserId, MobileNumber = number, KVKKPermissionStatus = EKVKKPermissionStatus.Permitted, ProcessDate = DateTime.Now
            });
            // KVKK consent is recorded and read separately from the permission status above.
            Assert.Equal(EKVKKPermissionStatus.Permitted, Lists.AddressListRecipient_GetKVKKStatusByMobileNumber(user.UserId, number));
            NewRecipient(user, list.ListId, "Veli");
            // Activating the whole list grants permission to both recipients, Ali and the new
            // Veli, and returns 2. List ids are passed as a string.
            Assert.Equal(2, Lists.AddressListPermissionActivationHistory_ActivateAddressList(0, list.ListId.ToString(), user.UserId, EPermissionStatus.Permitted, EPermissionSource.EMAIL, "all"));
            Assert.Equal(2, Lists.AddressList_Read(list.ListId).PermittedRecipientCount);
            // One activation writes one history row for the list, not one per recipient.
            Assert.Single(Lists.AddressListPermissionActivationHistory_GetListByListId(list.ListId));
        }

        /// <summary>
        /// Needs the stub address-book service and the program's push loop. The two users get
        /// different service URLs, so both forms of the push are exercised.
        /// </summary>
        [Fact]
        public void RecipientsAndConsentChangesArePushedToTheUsersAddressBookService()
        {
            User soapUser = NewUser(), restUser = NewUser();
            Sql("UPDATE smscenter.UserSettings SET AddressBookServiceUrl=@url WHERE UserId=@u", "@url", "http://127.0.0.1:8088/addressbook/service.asmx", "@u", soapUser.UserId);
            Sql("UPDATE smscenter.UserSettings SET AddressBookServiceUrl=@url WHERE UserId=@u", "@url", "http://127.0.0.1:8088/addressbook/rest", "@u", restUser.UserId);
            AddressList list = NewList(soapUser, "Pushed");
            AddressListRecipient ali = NewRecipient(soapUser, list.ListId, "Ali");
            AddressListRecipient veli = NewRecipient(restUser, NewList(restUser, "Rest").ListId, "Veli");

            // The program's push loop sends each new recipient (SOAP NewRecipient, REST POST /recipients) and marks it pushed.
            string soapRead = Await("http://127.0.0.1:8088/addressbook/recipients/" + ali.ListRecipientId);
            Assert.Contains("\"name\":\"Ali\"", soapRead);
            Assert.Contains("\"listName\":\"Pushed\"", soapRead);
            Assert.Contains("\"Name\":\"Veli\"", Await("http://127.0.0.1:8088/addressbook/recipients/" + veli.ListRecipientId));
            // The loop marks them pushed after the service has answered.
            Assert.NotNull(Wait.For(() => Lists.AddressListRecipient_GetPushQueue().Any(r => r.ListRecipientId == ali.ListRecipientId || r.ListRecipientId == veli.ListRecipientId) ? null : "pushed"));

            // A consent change is told to the service at once (ETKPermStateChanged with the last 10 digits).
            string log = Path.Combine(Path.GetTempPath(), "smscenter-stubs", "addressbook", "received.log");
            string number = Lists.AddressListRecipient_Read(ali.ListRecipientId).FixedMobilePhone;
            Lists.RecipientPermissionHistory_Create(new RecipientPermissionHistory { IdenticalId = ali.ListRecipientId, UserId = soapUser.UserId, MobileNumber = number, PermissionStatus = EPermissionStatus.NotPermitted, ProcessDate = DateTime.Now });
            // The pushed number drops its first two characters, the "90" country code:
            // "905321112233" is sent as "5321112233". The test expects status "2" for the
            // NotPermitted change and waits up to 15 seconds.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("ETKPermStateChanged {\"mobileNumber\":\"" + number.Substring(2) + "\",\"etkPermissionStatus\":\"2\""), 15000));
        }

        /// <summary>
        /// Retries the GET for up to 20 seconds, pausing 200 ms after each WebException. Other
        /// exceptions propagate. If time runs out, body stays null and the assert fails.
        /// </summary>
        private static string Await(string url)
        {
            string body = null;
            SpinWait.SpinUntil(() =>
            {
                // A new WebClient is created for every attempt.
                try { body = new WebClient().DownloadString(url); return true; }
                catch (WebException) { Thread.Sleep(200); return false; }
            }, 20000);
            Assert.NotNull(body);
            return body;
        }

        /// <summary>
        /// Imports one in-memory row through a column map, as a spreadsheet import would.
        /// </summary>
        [Fact]
        public void RowsImportedThroughTheManagerJoinTheList()
        {
            User user = NewUser();
            AddressList list = NewList(user, "Imported");
            DataTable rows = new DataTable();
            rows.Columns.Add("Ad");
            rows.Columns.Add("Telefon");
            rows.Rows.Add("Ada", "05321112233");
            // The map names the source columns for name and mobile phone.
            AddressListRecipientImportMap map = new AddressListRecipientImportMap { NameMapValue = "Ad", MobilePhoneMapValue = "Telefon" };

            // Returns the number of rows imported.
            Assert.Equal(1, Lists.BulkImportOleDbData(list.ListId, user.UserId, rows, map));
            // The stored MobilePhone keeps the number as imported, in its local form.
            Assert.Equal("Ada 05321112233", AddressListRecipient.GetListByListId(list.ListId, user.UserId).Select(r => r.Name + " " + r.MobilePhone).Single());
        }

        [Fact]
        public void UnsubscribeIsKeptOncePerMessageAndAddress()
        {
            // A random message id keeps earlier runs from leaving a matching row.
            int messageId = random.Next(1, int.MaxValue);
            Assert.False(Lists.HasBeforeUnsubscribe(messageId, "a@example.com"));
            // The first insert for the pair returns true, and the pair is then found on the next
            // line.
            Assert.True(Lists.UnsubscribeInsert(messageId, "a@example.com", 100000001));
            Assert.True(Lists.HasBeforeUnsubscribe(messageId, "a@example.com"));
        }

        /// <summary>
        /// Stores consent details pointing at a file, then reads the file's content back.
        /// </summary>
        [Fact]
        public void PermissionPdfIsStoredAndReadBackWithItsContent()
        {
            User user = NewUser();
            string pdf = Path.Combine(Path.GetTempPath(), "perm" + user.UserId + ".pdf");
            File.WriteAllText(pdf, "%PDF-1.4 consent");
            // Passes both the file path and its file URI, with agent 7 and a display name.
            Lists.PermPDFActivationDetailsCreate(user.UserId, "905321112233", DateTime.Now, 7, "signed", pdf, new Uri(pdf).AbsoluteUri, "perm.pdf");

            var details = Lists.GetPermPDFActivationDetails("905321112233", user.UserId).Single();
            Assert.Equal((7, "perm.pdf"), (details.AgentId, details.PDFName));
            // PDFUrlPath comes back as the file's bytes in Base64, not as a path; decoding them
            // gives the written text.
            Assert.Equal("%PDF-1.4 consent", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(details.PDFUrlPath)));
        }

        /// <summary>
        /// Covers the older group-based address book, its quick list and its zip export, which also
        /// exports address lists.
        /// </summary>
        [Fact]
        public void LegacyAddressBookKeepsGroupsAndMembersAndExportsThemAsAZip()
        {
            User user = NewUser();
            AddressbookManager book = new AddressbookManager();
            book.InsertGroup(user.UserId, "Family", "", null);
            book.InsertGroup(user.UserId, "Work", "", null);
            // A second group with an existing name throws ApplicationException.
            Assert.Throws<ApplicationException>(() => book.InsertGroup(user.UserId, "Work", "", null));
            // Group membership is given as a comma-separated name string; IsQuick puts Ali on the
            // quick list.
            book.InsertRecipient(user.UserId, new Recipient { Name = "Ali", GsmNumber = "0532 111 22 33", GroupNames = "Family,Work", IsQuick = true });
            book.InsertRecipient(user.UserId, new Recipient { Name = "Veli", GsmNumber = "05324445566", GroupNames = "Work" });

            Assert.Equal("Family,Work", book.GetGroups(user.UserId));
            // Both recipients are in Work and both are active.
            Assert.Equal((2, 0), (book.GetGroup(user.UserId, "Work").CountActive, book.GetGroup(user.UserId, "Work").CountPassive));
            // The unspaced number finds Ali, who was stored with spaces, and returns his id.
            Assert.True(book.IsGsmNumberExist(user.UserId, "05321112233", out int aliId));
            Assert.Equal("Family,Work", book.GetRecipient(user.UserId, aliId).GroupNames);
            // The quick list has each group in brackets, then the quick recipient as a quoted name
            // followed by a space, and the number as stored.
            Assert.Equal("[Family],[Work],\"Ali \" <0532 111 22 33>", book.GetQuickListItems(user.UserId));

            Dictionary<string, string> zip = Unzip(book.GetAddressBookZip(user.UserId, "book", 6));
            // One csv per group, under a folder named by the second argument.
            Assert.Equal(new[] { "book/Family.csv", "book/Work.csv" }, zip.Keys.OrderBy(k => k));
            Assert.Contains("\"Veli\"", zip["book/Work.csv"]);
            Assert.Contains("\"Ali\"", zip["book/Work.csv"]);

            // The address lists export the same way, one csv per list.
            AddressList list = NewList(user, "Clients");
            NewRecipient(user, list.ListId, "Ayse");
            // The trailing filter selects address lists by id, and each csv is named after its
            // list.
            Dictionary<string, string> lists = Unzip(book.GetAddressBookZip(user.UserId, "lists", 6, "r.ListId in(" + list.ListId + ")"));
            Assert.Contains("\"Ayse\"", lists["lists/Clients.csv"]);

            book.DeleteGroup(user.UserId, "Work");
            // Deleting Work removes Veli, who was only in that group.
            Assert.False(book.IsGsmNumberExist(user.UserId, "05324445566", out int gone));
        }

        /// <summary>
        /// Turns a zip into entry name to text.
        /// </summary>
        private static Dictionary<string, string> Unzip(byte[] bytes)
        {
            Dictionary<string, string> files = new Dictionary<string, string>();
            using (ZipInputStream zip = new ZipInputStream(new MemoryStream(bytes)))
            {
                ZipEntry entry;
                // GetNextEntry positions the stream at the entry's data, so the reader below reads
                // only that entry.
                while ((entry = zip.GetNextEntry()) != null)
                {
                    // Reads as UTF-16 unless a byte-order mark says otherwise. The reader is never
                    // disposed, because that would close the shared zip stream before the next
                    // entry.
                    StreamReader reader = new StreamReader(zip, System.Text.Encoding.Unicode, true);
                    // An entry name that repeats overwrites the earlier text.
                    files[entry.Name] = reader.ReadToEnd();
                }
            }
            return files;
        }

        [Fact]
        public void TheSeededResellersUsersGetItsUserTemplate()
        {
            // The home path is built from the same value NewUser passes to CreateUser, together
            // with the new user's name.
            User user = NewUser();
            string home = MainSystem.Context.Paths.GetUserHomePath(3501, user.UserName);
            // Passing the path as the message shows where the file was expected if the assert
            // fails.
            Assert.True(File.Exists(Path.Combine(home, "reseller.txt")), home);
        }
    }
}
