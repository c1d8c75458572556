using System;
using System.Collections.Generic;

namespace SMSCenter.Users.AgreementRequestForms
{
    /// <summary>
    /// Kullanıcı artırma izin talebi provider sınıfdır.
    /// </summary>
    [Serializable]
    public class AgreementRequestFormProvider : MarshalByRefObject
    {
        /// <summary>
        /// Temp koleksiyonunda bulunan dolu kutucukları, listelere aktarır.
        /// </summary>
        /// <param name="listRecipientId"></param>
        /// <param name="agreementRequestFormId"></param>
        /// <param name="listId"></param>
        public void AgreementRequestForm_MoveTempRecipient(int listRecipientId, int agreementRequestFormId, int listId, byte FormType)
        {
            // MoveTempRecipient returns the address book the temp recipient was moved into. Zero
            // means nothing was moved, and the method stops there.
            int AddressBookId = AgreementRequestForm.MoveTempRecipient(listRecipientId, agreementRequestFormId, listId, FormType);

            // Without this guard a queue entry would be added for address book 0.
            if (AddressBookId == 0)
                return;

            // The queue entry is charged to the user who owns the form, not to the caller. The
            // form is read only after the move has succeeded.
            int UserId = MainSystem.Context.Users.AgreementRequestForm.AgreementRequestForm_Read(agreementRequestFormId).UserId;

            // Queues the target address book and list so the moved recipient is sent out. It only
            // runs once the move has returned a real address book id.
            MainSystem.Context.AddressListManager.AddPushQueue(UserId, AddressBookId, listId);
        }
        /// <summary>
        /// Temp koleksiyonunda bulunan dolu kutucukları, listelere aktarır.
        /// </summary>
        /// <param name="listRecipientId"></param>
        /// <param name="permitRequestFormId"></param>
        /// <param name="listId"></param>
        public void AgreementRequestForm_MoveTempRecipientForMobileSignature(int listRecipientId, int permitRequestFormId, int listId, byte FormType)
        {
            // This is the mobile-signature form of the move. It takes the same arguments and
            // follows the same rule: zero means nothing was moved.
            int AddressBookId = AgreementRequestForm.MoveTempRecipientMobileSignature(listRecipientId, permitRequestFormId, listId, FormType);

            // Skips queueing when the move did not produce an address book.
            if (AddressBookId == 0)
                return;

            // The queue entry belongs to the agreement form's owner, as in the standard move.
            int UserId = MainSystem.Context.Users.AgreementRequestForm.AgreementRequestForm_Read(permitRequestFormId).UserId;

            // Queues delivery for the form owner, the same way the standard move does.
            MainSystem.Context.AddressListManager.AddPushQueue(UserId, AddressBookId, listId);
        }

        /// <summary>
        /// Yazdığımız kullanıcı artırmanın oluşturma metodudur.
        /// </summary>
        /// <param name="agreementRequestForm"></param>
        /// <returns></returns>
        public AgreementRequestForm AgreementRequestForm_Create(AgreementRequestForm agreementRequestForm)
        {
            // Create works on the instance passed in, and that same object is returned. Callers
            // get back whatever state Create has left on it.
            agreementRequestForm.Create();
            return agreementRequestForm;
        }

        /// <summary>
        /// Hazırdadığımız izin talebini dönüyor.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public AgreementRequestForm AgreementRequestForm_Read(int id)
        {
            // A fresh instance is filled by Read. The caller always gets an object back, so it has
            // to check the id to tell whether a form was found.
            AgreementRequestForm agreementRequestForm = new AgreementRequestForm();
            agreementRequestForm.Read(id);
            return agreementRequestForm;
        }

        /// <summary>
        /// Kullanıcının talebini okutuyoruzturyoruz bu ID'Ye
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<AgreementRequestForm> AgreementRequestForm_GetByUserId(int userId)//okutmaya yarar
        {
            // Hands straight through to the static lookup by owner.
            return AgreementRequestForm.GetByUserId(userId);
        }

        /// <summary>
        /// izin istenen id'yi butmaya yarar.
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public AgreementRequestForm AgreementRequestForm_GetByFormId(int formId)//okutmaya yarar
        {
            // Looks up a single form by its form id.
            return AgreementRequestForm.GetAgreementRequestFormByFormId(formId);
        }

        /// <summary>
        /// Agent İD'den 
        /// </summary>
        /// <param name="agentId"></param>
        /// <returns></returns>
        public List<AgreementRequestForm> AgreementRequestForm_GetByAgentRel(int agentId)
        {
            // Returns the forms linked to the given agent through the agent assignment records.
            return AgreementRequestForm.GetByAgentRel(agentId);
        }

        /// <summary>
        /// Yazdığımız izin talebinin güncelleme metodudur.
        /// </summary>
        /// <param name="agreementRequestForm"></param>
        /// <returns></returns>
        public AgreementRequestForm AgreementRequestForm_Update(AgreementRequestForm agreementRequestForm)//güncelleme
        {
            // Update changes the instance passed in and returns that same object.
            agreementRequestForm.Update();
            return agreementRequestForm;
        }

        /// <summary>
        /// Yazdığımız kullanıcı artırma'nın silme metodudur.
        /// </summary>
        /// <param name="id"></param>
        public void AgreementRequestForm_Delete(int id)
        {
            // A blank instance is enough here, because Delete receives the id as an argument.
            AgreementRequestForm agreementRequestForm = new AgreementRequestForm();
            agreementRequestForm.Delete(id);
        }

        /// <summary>
        /// Yazdığımız izin talebinin forma göre gelen sorularını
        /// bu taleple ilişkili izin talep alanı
        /// ile birlikte buda 
        /// </summary>
        /// <param name="agreementRequestForm"></param>
        /// <returns></returns>
        public AgreementRequestForm AgreementRequestForm_BindFields(AgreementRequestForm agreementRequestForm)
        {
            // Replaces Fields with the rows stored for this form. The Id must already be set; any
            // unsaved fields held in the list are dropped.
            agreementRequestForm.Fields = AgreementRequestFormField.AgreementRequestFormFieldGetByFormId(agreementRequestForm.Id);
            return agreementRequestForm;
        }

        #region AgreementRequestFormField

        /// <summary>
        /// Bir izin talebine ait alanları okuyor.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<AgreementRequestFormField> AgreementRequestFormField_GetByFormId(int id)
        {
            // Reads the stored fields of one form without touching any form instance.
            return AgreementRequestFormField.AgreementRequestFormFieldGetByFormId(id);
        }

        /// <summary>
        /// Yazdığımız izin talebi alan izin talebinin create metodunu kullanıyoruz.
        /// </summary>
        /// <param name="agreementRequestFormField"></param>
        /// <returns></returns>
        public AgreementRequestFormField AgreementRequestFormField_Create(AgreementRequestFormField agreementRequestFormField)
        {
            // The same instance is returned after Create, so any values Create sets are seen by
            // the caller.
            agreementRequestFormField.Create();
            return agreementRequestFormField;
        }

        /// <summary>
        /// Yazdığımız izin talebi alan izin talebinin silme metodunu kullanıyoruz.
        /// </summary>
        /// <param name="id"></param>
        public void AgreementRequestFormField_Delete(int id)
        {
            AgreementRequestFormField agreementRequestFormField = new AgreementRequestFormField();
            // Delete receives the id, so the blank instance carries no state.
            agreementRequestFormField.Delete(id);
        }

        /// <summary>
        /// Yazdığımız izin talebi alan izin talebinin update metodunu kullanıyoruz.
        /// </summary>
        /// <param name="agreementRequestFormField"></param>
        /// <returns></returns>
        public AgreementRequestFormField AgreementRequestFormField_Update(AgreementRequestFormField agreementRequestFormField)
        {
            agreementRequestFormField.Update();
            return agreementRequestFormField;
        }

        /// <summary>
        /// Yazdığımız izin talebi alan izin talebinin silme formId metodunu kullanıyoruz.
        /// </summary>
        /// <param name="permitRequestFormId"></param>
        /// <returns></returns>
        public int AgreementRequestFormField_DeleteByFormId(int permitRequestFormId)
        {
            // Returns the number the data call reports. This lets the caller see whether any field
            // rows were removed.
            return AgreementRequestFormField.AgreementRequestFormFieldDeleteByFormId(permitRequestFormId);
        }

        /// <summary>
        /// AgreementRequestFormAgentRel tablosunda talep id'sine göre silme işlemini yapıyoruz bu method sayesinde.
        /// </summary>
        /// <param name="agreementRequestFormId"></param>
        /// <returns></returns>
        public int AgreementRequestFormAgentRel_DeleteByFormId(int agreementRequestFormId)
        {
            // Removes every agent assignment of the form in a single call and returns the count
            // the data call reports.
            return AgreementRequestFormAgentRel.AgreementRequestFormAgentRelDeleteByFormId(agreementRequestFormId);
        }

        /// <summary>
        /// AgreementRequestFormAgentRel tablosunda talep id'sine göre gelen ajan bilgilerini getirmek için kullanıyoruz
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<AgreementRequestFormAgentRel> AgreementRequestFormAgentRel_GetByFormId(int id)
        {
            // Lists the agents assigned to the form.
            return AgreementRequestFormAgentRel.AgreementRequestFormAgentRelGetByFormId(id);
        }

        /// <summary>
        /// AgreementRequestFormAgentRel tablosuna havale ettiğimiz ajanı kaydediyororuz
        /// </summary>
        /// <param name="agreementRequestFormAgentRel"></param>
        /// <returns></returns>
        public AgreementRequestFormAgentRel AgreementRequestFormAgentRel_Create(AgreementRequestFormAgentRel agreementRequestFormAgentRel)
        {
            // Stores one agent assignment and returns the same instance.
            agreementRequestFormAgentRel.Create();
            return agreementRequestFormAgentRel;
        }

        #endregion

        #region Sözleşmeler

        /// <summary>
        /// FormId göre formdan seçilen sözleşmeleri bize getiren AgreementRequestFormAgreements_GetByFormId metodudur
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public List<Agreements> AgreementRequestFormAgreements_GetByFormId(int formId)
        {
            // Returns the agreements that were chosen on the given form.
            return Agreements.AgreementRequestFormAgreementsGetByFormId(formId);
        }

        /// <summary>
        /// Forma göre girdiğimiz sözleşmeleri kaydediyor.
        /// </summary>
        /// <param name="agreements"></param>
        /// <returns></returns>
        public Agreements AgreementRequestFormAgreement_Create(Agreements agreements)
        {
            // Create works on the caller's instance, which is then returned as is.
            agreements.Create();
            return agreements;
        }

        /// <summary>
        /// forma ve sözleşmeye göre silme yapmakta olan AgreementRequestFormAgreement_Delete metodudur
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public void AgreementRequestFormAgreement_Delete(int formId)
        {
            Agreements agreements = new Agreements();
            // The value passed to Delete is a form id, so every agreement of that form is the
            // target.
            agreements.Delete(formId);
        }
        #endregion

        #region Formda Girilen Alanları ALıyoruz.

        /// <summary>
        /// Bize formdan gelen Konum alanını database'ye kaydediyor.
        /// </summary>
        /// <param name="agreementRequestFormRecipient_Temp"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipient_Temp AgreementRequestFormRecipient_Temp_Create(AgreementRequestFormRecipient_Temp agreementRequestFormRecipient_Temp)
        {
            // Returns the caller's instance. Create writes the generated ListRecipientId back onto
            // it.
            agreementRequestFormRecipient_Temp.Create();
            return agreementRequestFormRecipient_Temp;
        }

        /// <summary>
        /// Bize formdan gelen Konum alanın update edip database'ye kaydediyor.
        /// </summary>
        /// <param name="agreementRequestFormRecipient_Temp"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipient_Temp AgreementRequestFormRecipient_Temp_Update(AgreementRequestFormRecipient_Temp agreementRequestFormRecipient_Temp)
        {
            // Update writes the recipient row keyed by ListRecipientId, so that id must be set
            // beforehand.
            agreementRequestFormRecipient_Temp.Update();
            return agreementRequestFormRecipient_Temp;
        }

        /// <summary>
        /// Sabit numara,izin talebi, ve liste ile okutna çeviri listelerini okutuyor.
        /// </summary>
        /// <param name="permitRequestFormId"></param>
        /// <param name="fixedMobilePhone"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId(
            int permitRequestFormId,
            string fixedMobilePhone
            )
        {
            // When nothing matches, this returns an empty instance with ListRecipientId 0, not
            // null.
            return AgreementRequestFormRecipient_Temp.ReadByFixedMobilePhoneAndPermitRequestFormId(
                permitRequestFormId,
                fixedMobilePhone
                );
        }

        /// <summary>
        /// Sabit numara,listeId, ve liste ile okutna çeviri listelerini okutuyor.
        /// </summary>
        /// <param name="permitRequestFormId"></param>
        /// <param name="fixedMobilePhone"></param>
        /// <param name="listId"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdListId(
            int permitRequestFormId,
            string fixedMobilePhone,
            int listId
            )
        {
            // Same lookup with the list as a further filter. No match gives ListRecipientId 0.
            return AgreementRequestFormRecipient_Temp.ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId(
                permitRequestFormId,
                fixedMobilePhone,
                listId
                );
        }

        /// <summary>
        /// Liste ID'si
        /// </summary>
        /// <param name="permitRequestFormId"></param>
        /// <param name="listId"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListId(
            int permitRequestFormId,
            int listId
            )
        {
            // Returns the first matching row only. No match gives an instance with ListRecipientId
            // 0.
            return AgreementRequestFormRecipient_Temp.ReadByAgreementRequestFormIdAndListId(
                permitRequestFormId,
                listId
                );
        }

        /// <summary>
        /// Looks up the temp recipient by form, list and recipient id together. No match gives
        /// ListRecipientId 0.
        /// </summary>
        public AgreementRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId(
            int permitRequestFormId,
            int listId,
            int listRecipientId
            )
        {
            return AgreementRequestFormRecipient_Temp.ReadByAgreementRequestFormIdAndListIdAndListRecipientId(
                permitRequestFormId,
                listId,
                listRecipientId
                );
        }

        /// <summary>
        /// ID'si gelen PermitRequestFormRecipient_Temp'yi okutuyoruz
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_Read(int id)
        {
            // Read fills the new instance only when a row exists; otherwise every property keeps
            // its default.
            AgreementRequestFormRecipient_Temp agreementRequestFormRecipient_Temp = new AgreementRequestFormRecipient_Temp();
            agreementRequestFormRecipient_Temp.Read(id);
            return agreementRequestFormRecipient_Temp;
        }
        /// <summary>
        /// Textbox'tan gelen değerleri valuelari database'ye kaydetmek için Create kullanıyoruz
        /// </summary>
        /// <param name="permitRequestFormRecipientCustomField_Temp"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipientCustomField_Temp PermitRequestFormRecipientCustomField_Temp_Create(AgreementRequestFormRecipientCustomField_Temp permitRequestFormRecipientCustomField_Temp)
        {
            // Returns the caller's instance after Create.
            permitRequestFormRecipientCustomField_Temp.Create();
            return permitRequestFormRecipientCustomField_Temp;
        }

        /// <summary>
        /// ID'den gelen listeninin üzerinde Textbox'larda girilen mükerrerler olan formda girilen bilgileri bizlara okutyor.
        /// </summary>
        /// <param name="listRecipientId"></param>
        /// <returns></returns>
        public List<AgreementRequestFormRecipientCustomField_Temp> PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId(int listRecipientId)
        {
            // Returns every custom field value stored for the recipient.
            return AgreementRequestFormRecipientCustomField_Temp.ReadByListRecipientId(listRecipientId);
        }

        /// <summary>
        /// kolon
        /// üzeridne ki bilgilerin yerine göre istenilen yere silmeyi yapıyor.
        /// </summary>
        /// <param name="listRecipientId"></param>
        public void PermitRequestFormRecipientCustomField_Temp_DeleteByListRecipientId(int listRecipientId)
        {
            // Removes all custom field values of the recipient in one call.
            AgreementRequestFormRecipientCustomField_Temp.DeleteByListRecipientId(listRecipientId);
        }
        
        /// <summary>
        /// Id'si verilen özel alanı getiriyor
        /// </summary>
        /// <param name="fieldId"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipientCustomField_Temp GetCustomFieldById(int fieldId)
        {
            // Reads one custom field by its id.
            return AgreementRequestFormRecipientCustomField_Temp.GetCustomField(fieldId);
        }
        #endregion

        #region Coka ait bilgilerin kayıt edildiği metod
        /// <summary>
        /// cokadan gelen değerleri database'ye kaydetmek için Create kullanıyoruz
        /// </summary>
        /// <param name="permitRequestFormRecipientCustomField_Temp"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipientContact_Temp PermitRequestFormRecipientContact_Temp_Create(AgreementRequestFormRecipientContact_Temp permitRequestFormRecipientCustomField_Temp)
        {
            // Returns the caller's instance. Create writes the generated Id back onto it.
            permitRequestFormRecipientCustomField_Temp.Create();
            return permitRequestFormRecipientCustomField_Temp;
        }

        /// <summary>
        /// cokden gelen id'ye ait bilgileri bize okutuyor.
        /// </summary>
        /// <param name="listRecipientId"></param>
        /// <returns></returns>
        public AgreementRequestFormRecipientContact_Temp PermitRequestFormRecipientContact_Temp_ReadByListRecipientId(int listRecipientId)
        {
            // Returns an empty instance with Id 0 when the recipient has no address row.
            return AgreementRequestFormRecipientContact_Temp.ReadByListRecipientId(listRecipientId);
        }

        /// <summary>
        /// Gönderen numara 
        /// liste ıd
        /// listedeki kayıt id'sine göre silme işlemi yapıyor
        /// </summary>
        /// <param name="listRecipientId"></param>
        public void PermitRequestFormRecipientContact_Temp_DeleteByListRecipientId(int listRecipientId)
        {
            // Removes the recipient's address rows. The count the data call returns is discarded
            // here.
            AgreementRequestFormRecipientContact_Temp.DeleteByListRecipientId(listRecipientId);
        }
        #endregion
    }
}
