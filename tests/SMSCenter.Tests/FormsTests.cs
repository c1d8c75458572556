/*
 * Tests the permit and agreement request form providers against the database. Forms are created,
 * their fields, agent links and agreements are added, and all of it is read back through the
 * lookups the providers offer. Permit forms also have temporary recipient records with custom
 * field and contact rows, which PermitRequestForm_MoveTempRecipient carries into the form's
 * address list. Owner ids and phone numbers carry random digits, so rows from earlier runs are not
 * read back.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Linq;
using SMSCenter.SystemClasses.Address;
using SMSCenter.Users.AgreementRequestForms;
using SMSCenter.Users.PermitRequestForms;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>Permit request forms and agreement request forms, through the providers MainSystem.Context.Users hands
    /// out. Every test uses its own owner id (the database persists between runs).</summary>
    [Collection("system")]
    public class FormsTests
    {
        /// <summary>
        /// Shared generator for owner ids and phone numbers.
        /// </summary>
        private static readonly Random random = new Random();

        public FormsTests(SystemFixture system) { }

        private static PermitRequestFormProvider Permit => MainSystem.Context.Users.PermitRequestForm;
        private static AgreementRequestFormProvider Agreement => MainSystem.Context.Users.AgreementRequestForm;
        /// <summary>
        /// Returns 200000000 to 899999999, always nine digits, for example 345678901.
        /// </summary>
        private static int NewOwner() => random.Next(200000000, 900000000);

        /// <summary>
        /// Every permit form made here is active, with FormType 2, TTL 30 and fixed thank-you and
        /// KVKK texts; the assertions read these values back.
        /// </summary>
        private static PermitRequestForm NewPermitForm(int userId, int listId, string name) => Permit.PermitRequestForm_Create(new PermitRequestForm
        {
            UserId = userId, ListId = listId, Name = name, IsActive = true, FormType = 2, TTL = 30, ThankYouText = "Tesekkurler",
            KVKKPermissionText = "KVKK", CreateDate = DateTime.UtcNow
        });

        [Fact]
        public void PermitFormWithFieldsAgentsAndADefault()
        {
            int owner = NewOwner(), agent = NewOwner();
            PermitRequestForm form = NewPermitForm(owner, 7, "Magaza");
            PermitRequestForm other = NewPermitForm(owner, 8, "Web");
            Permit.PermitRequestFormField_Create(new PermitRequestFormField { PermitRequestFormId = form.Id, LineNumber = 2, CustomFieldId = 41, IsMandatory = false });
            Permit.PermitRequestFormField_Create(new PermitRequestFormField { PermitRequestFormId = form.Id, LineNumber = 1, AddressListRecipientColumnName = "Name", IsMandatory = true });
            Permit.PermitRequestFormAgentRel_Create(new PermitRequestFormAgentRel { AgentId = agent, FormId = form.Id });

            // BindFields fills Fields on the form that was read back.
            PermitRequestForm read = Permit.PermitRequestForm_BindFields(Permit.PermitRequestForm_Read(form.Id));
            Assert.Equal((owner, 7, "Magaza", (byte)2, 30, "Tesekkurler"), (read.UserId, read.ListId, read.Name, read.FormType, read.TTL, read.ThankYouText));
            // The expected order follows LineNumber, not creation order; values left unset read
            // back as "" and 0.
            Assert.Equal(new[] { ("Name", true, 0), ("", false, 41) }, read.Fields.Select(f => (f.AddressListRecipientColumnName, f.IsMandatory, f.CustomFieldId)).ToArray());
            // The agent relation is checked in both directions.
            Assert.Equal(new[] { form.Id }, Permit.PermitRequestForm_GetByAgentRel(agent).Select(f => f.Id).ToArray());
            Assert.Equal(new[] { agent }, Permit.PermitRequestFormAgentRel_GetByPermitRequestFormId(form.Id).Select(a => a.AgentId).ToArray());

            // Making the second form default must clear the first one, leaving one default per
            // owner.
            Permit.PermitRequestForm_MakeDefault(form.Id, owner);
            Permit.PermitRequestForm_MakeDefault(other.Id, owner);
            // The owner's forms are expected in creation order.
            Assert.Equal(new[] { (form.Id, false), (other.Id, true) }, Permit.PermitRequestForm_GetByUserId(owner).Select(f => (f.Id, f.IsDefault)).ToArray());

            // The delete returns the number of rows it removed, here the two fields.
            Assert.Equal(2, Permit.PermitRequestFormField_DeleteByPermitRequestFormId(form.Id));
            Assert.Empty(Permit.PermitRequestFormField_GetByPermitRequestFormId(form.Id));
        }

        [Fact]
        public void SubmittedRecipientWaitsWithItsCustomFieldsAndContact()
        {
            PermitRequestForm form = NewPermitForm(NewOwner(), 9, "Kampanya");
            // "90535" followed by seven random digits.
            string phone = "90535" + random.Next(1000000, 9999999);
            // The temporary row is a submitted form recipient that has not yet been moved into the
            // list; CreatedBy is the form owner.
            PermitRequestFormRecipient_Temp recipient = Permit.PermitRequestFormRecipient_Temp_Create(new PermitRequestFormRecipient_Temp
            {
                UserId = form.UserId, PermitRequestFormId = form.Id, ListId = form.ListId, Name = "Ayse", Surname = "Yilmaz", FixedMobilePhone = phone,
                IsActiveSms = true, PermissionStatus = SystemClasses.Address.EPermissionStatus.Permitted, PermissionDescription = "Magazada", CreatedBy = form.UserId
            });
            // The custom field and contact rows are keyed by the temporary recipient's
            // ListRecipientId.
            Permit.PermitRequestFormRecipientCustomField_Temp_Create(new PermitRequestFormRecipientCustomField_Temp
                { ListRecipientId = recipient.ListRecipientId, ListId = form.ListId, CustomFieldId = 5, CustomFieldValue = "Kadikoy" });
            Permit.PermitRequestFormRecipientContact_Temp_Create(new PermitRequestFormRecipientContact_Temp
                { ListRecipientId = recipient.ListRecipientId, CityId = 34, DistrictId = 12, FullAddress = "Moda Cd. 1" });

            PermitRequestFormRecipient_Temp read = Permit.PermitRequestFormRecipient_Temp_Read(recipient.ListRecipientId);
            Assert.Equal(("Ayse", phone, true, SystemClasses.Address.EPermissionStatus.Permitted), (read.Name, read.FixedMobilePhone, read.IsActiveSms, read.PermissionStatus));
            // The lookup by phone and the lookup by recipient id must both find the same row.
            Assert.Equal(recipient.ListRecipientId, Permit.PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdListId(form.Id, phone, form.ListId).ListRecipientId);
            Assert.Equal(recipient.ListRecipientId, Permit.PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId(form.Id, form.ListId, recipient.ListRecipientId).ListRecipientId);
            // Under another form id, the lookup returns an object whose ListRecipientId is 0
            // rather than null.
            Assert.Equal(0, Permit.PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId(form.Id + 1, phone).ListRecipientId);
            Assert.Equal("Kadikoy", Permit.PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId(recipient.ListRecipientId).Single().CustomFieldValue);
            // The lambda is cast to a Func so the contact can be turned into a tuple inline.
            Assert.Equal((34, 12, "Moda Cd. 1"), ((Func<PermitRequestFormRecipientContact_Temp, (int, int, string)>)(c => (c.CityId, c.DistrictId, c.FullAddress)))(
                Permit.PermitRequestFormRecipientContact_Temp_ReadByListRecipientId(recipient.ListRecipientId)));

            read.Surname = "Demir";
            // Update writes the whole record back; PermissionDescription must come through
            // unchanged.
            Permit.PermitRequestFormRecipient_Temp_Update(read);
            read = Permit.PermitRequestFormRecipient_Temp_Read(recipient.ListRecipientId);
            Assert.Equal(("Demir", "Magazada"), (read.Surname, read.PermissionDescription));
        }

        [Fact]
        public void SubmittedRecipientIsMovedIntoTheFormsListAndQueuedForPush()
        {
            AddressListManager lists = MainSystem.Context.AddressListManager;
            // The owner is a user whose list changes are pushed to its address-book service.
            Users.User user = MainSystem.Context.Users.CreateUser("form" + NewOwner(), "secret1", 3501);
            user.Email = user.UserName + "@example.com";
            int owner = MainSystem.Context.Users.AddUser(user);
            // The URL is written straight into UserSettings; because of it, the recipient moved
            // below is expected to wait in the push queue.
            MainSystem.Context.Databases.System.ExecuteNonQuery("UPDATE UserSettings SET AddressBookServiceUrl='http://127.0.0.1:8088/addressbook' WHERE UserId=@UserId",
                System.Data.CommandType.Text, new SqlParameter("@UserId", owner));
            AddressList list = lists.AddressList_Create(new AddressList { UserId = owner, ListName = "Form listesi", CreateDate = DateTime.UtcNow });
            AddressListCustomField district = lists.AddressListCustomField_Create(new AddressListCustomField { ListId = list.ListId, FieldName = "Ilce" });
            PermitRequestForm form = NewPermitForm(owner, list.ListId, "Kayit");
            Permit.PermitRequestFormField_Create(new PermitRequestFormField { PermitRequestFormId = form.Id, LineNumber = 1, CustomFieldId = district.CustomFieldId });
            // GetCustomFieldById returns the field's name in CustomFieldValue, together with its
            // list id.
            Assert.Equal(("Ilce", list.ListId), (Permit.GetCustomFieldById(district.CustomFieldId).CustomFieldValue, Permit.GetCustomFieldById(district.CustomFieldId).ListId));

            string phone = "90536" + random.Next(1000000, 9999999);
            PermitRequestFormRecipient_Temp submitted = Permit.PermitRequestFormRecipient_Temp_Create(new PermitRequestFormRecipient_Temp
                { UserId = owner, PermitRequestFormId = form.Id, ListId = list.ListId, Name = "Can", FixedMobilePhone = phone, IsActiveSms = true,
                  PermissionStatus = EPermissionStatus.Permitted, CreatedBy = owner });
            Permit.PermitRequestFormRecipientCustomField_Temp_Create(new PermitRequestFormRecipientCustomField_Temp
                { ListRecipientId = submitted.ListRecipientId, ListId = list.ListId, CustomFieldId = district.CustomFieldId, CustomFieldValue = "Besiktas" });

            // A submission of another form is not moved.
            Permit.PermitRequestForm_MoveTempRecipient(submitted.ListRecipientId, form.Id + 1, list.ListId, form.FormType);
            // The temporary record must still be readable with its phone number.
            Assert.Equal(phone, Permit.PermitRequestFormRecipient_Temp_Read(submitted.ListRecipientId).FixedMobilePhone);

            // With the right form id, the record is moved.
            Permit.PermitRequestForm_MoveTempRecipient(submitted.ListRecipientId, form.Id, list.ListId, form.FormType);
            // Single() on the phone expects exactly one queued recipient with this new number.
            AddressListRecipient moved = lists.AddressListRecipient_GetPushQueue().Single(r => r.FixedMobilePhone == phone);
            Assert.Equal((owner, list.ListId, EPermissionStatus.Permitted), (moved.UserId, moved.RelListId, moved.PermissionStatus));
            // The move also refreshes the list's active count.
            Assert.Equal(1, lists.AddressList_Read(list.ListId).ActiveRecipientCount);
            // Reading the moved record gives ListRecipientId 0, and no custom field rows remain,
            // so the temporary rows are gone.
            Assert.Equal(0, Permit.PermitRequestFormRecipient_Temp_Read(submitted.ListRecipientId).ListRecipientId);
            Assert.Empty(Permit.PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId(submitted.ListRecipientId));
        }

        [Fact]
        public void AgreementFormAgentsAndAgreementsReadBack()
        {
            int owner = NewOwner(), agent = NewOwner();
            // IsFa2Active and IsAllPageSignature are both set so the read-back can show them.
            AgreementRequestForm form = Agreement.AgreementRequestForm_Create(new AgreementRequestForm
                { UserId = owner, ListId = 11, Name = "Sozlesme", IsActive = true, IsFa2Active = true, IsAllPageSignature = true, FormType = 1 });
            Agreement.AgreementRequestFormField_Create(new AgreementRequestFormField { AgreementRequestFormId = form.Id, LineNumber = 1, AddressListRecipientColumnName = "TcKimlik" });
            Agreement.AgreementRequestFormAgentRel_Create(new AgreementRequestFormAgentRel { AgentId = agent, FormId = form.Id });
            // Two agreements; the second has no description.
            Agreement.AgreementRequestFormAgreement_Create(new Agreements { FormId = form.Id, AgreementName = "KVKK", AgreementDesc = "Aydinlatma", AgreementContent = "<p>metin</p>" });
            Agreement.AgreementRequestFormAgreement_Create(new Agreements { FormId = form.Id, AgreementName = "Uyelik", AgreementContent = "uyelik" });

            AgreementRequestForm read = Agreement.AgreementRequestForm_GetByFormId(form.Id);
            Assert.Equal((owner, "Sozlesme", true, true), (read.UserId, read.Name, read.IsFa2Active, read.IsAllPageSignature));
            // BindFields gives the form its single field.
            Assert.Equal("TcKimlik", Agreement.AgreementRequestForm_BindFields(read).Fields.Single().AddressListRecipientColumnName);
            Assert.Equal(new[] { agent }, Agreement.AgreementRequestFormAgentRel_GetByFormId(form.Id).Select(a => a.AgentId).ToArray());
            Assert.Equal(new[] { form.Id }, Agreement.AgreementRequestForm_GetByAgentRel(agent).Select(f => f.Id).ToArray());
            List<Agreements> agreements = Agreement.AgreementRequestFormAgreements_GetByFormId(form.Id);
            // Agreements come back in creation order, and a description never set reads as null.
            Assert.Equal(new[] { ("KVKK", "Aydinlatma", "<p>metin</p>"), ("Uyelik", null, "uyelik") },
                agreements.Select(a => (a.AgreementName, a.AgreementDesc, a.AgreementContent)).ToArray());

            // Deleting by form id removes every agreement of the form.
            Agreement.AgreementRequestFormAgreement_Delete(form.Id);
            Assert.Empty(Agreement.AgreementRequestFormAgreements_GetByFormId(form.Id));
        }
    }
}
