/*
 * Facade over the permit request form types. Almost every method forwards to a static call, or to
 * an instance Create, Read, Update or Delete, on a form, its fields, its agent relations, or its
 * temporary recipient, custom-field and contact records. Create and Update methods return the same
 * object passed in, after the call has acted on it. Read methods return a newly built instance.
 * Deriving from MarshalByRefObject lets callers in another application domain use the provider by
 * reference. The two move methods chain three steps: move a temporary recipient, look up the
 * owning user of the form, then queue a push for the new recipient.
 */
using System;
using System.Collections.Generic;
using SMSCenter.Users.PermitRequestForms;
using DalAddParameters = CMFNET.CommonLibrary.Data.DalAddParameters;

namespace SMSCenter.Users.PermitRequestForms
{
    /// <summary>
    /// PermitRequestForm Provider Class
    /// </summary>
    [Serializable]
    public class PermitRequestFormProvider : MarshalByRefObject
    {


        /// <summary>
        /// Move Temporary recipient to PermitRequestForm_Recipient by using sp
        /// </summary>
        public void PermitRequestForm_MoveTempRecipient(int listRecipientId, int permitRequestFormId, int listId, byte FormType)
        {
            // MoveTempRecipient returns the new recipient id. A result of 0 means nothing was
            // moved, and the method stops without reading the form or queuing anything.
            int recipientId = Users.PermitRequestForms.PermitRequestForm.MoveTempRecipient(listRecipientId, permitRequestFormId, listId, FormType);

            if (recipientId == 0)
                return;
            
            // The form is read again through the context's provider only to get its owning UserId.
            // That id, not the caller's, decides whose push queue gets the entry.
            int UserId = MainSystem.Context.Users.PermitRequestForm.PermitRequestForm_Read(
                    permitRequestFormId).UserId;
			// Runs only after a successful move, so the queue never receives recipient id 0.
			MainSystem.Context.AddressListManager.AddPushQueue(UserId, recipientId, listId);
        }

        /// <summary>
        /// Same three steps as PermitRequestForm_MoveTempRecipient, but the move goes through
        /// MoveTempRecipientMobileSignature. The owner lookup and push-queue step are identical.
        /// </summary>
        public void PermitRequestForm_MoveTempRecipientForMobileSignature(int listRecipientId, int permitRequestFormId, int listId, byte FormType)
        {
            // A result of 0 again means no recipient was moved, and the method returns before the
            // lookup and the queue call.
            int recipientId = Users.PermitRequestForms.PermitRequestForm.MoveTempRecipientMobileSignature(listRecipientId, permitRequestFormId, listId, FormType);

            if (recipientId == 0)
                return;

            int UserId = MainSystem.Context.Users.PermitRequestForm.PermitRequestForm_Read(
                    permitRequestFormId).UserId;
            MainSystem.Context.AddressListManager.AddPushQueue(UserId, recipientId, listId);
        }

        #region PermitRequestForm
        /// <summary>
        /// PermitRequestForm create function
        /// </summary>
        public PermitRequestForm PermitRequestForm_Create(PermitRequestForm permitRequestForm)
        {
            // Create acts on the passed instance. It is returned so the caller can read whatever
            // Create set on it.
            permitRequestForm.Create();
            return permitRequestForm;
        }

        /// <summary>
        /// PermitRequestForm read function
        /// </summary>
        public PermitRequestForm PermitRequestForm_Read(int id)
        {
            // A fresh instance is filled by Read(id). What it holds when no form has that id
            // depends on Read.
            PermitRequestForm permitRequestForm = new PermitRequestForm();
            permitRequestForm.Read(id);

            return permitRequestForm;
        }

        /// <summary>
        /// PermitRequestForm GetByUserId function
        /// </summary>
        public List<PermitRequestForm> PermitRequestForm_GetByUserId(int userId)
        {
            // Forwards to the static lookup and returns its list unchanged.
            return PermitRequestForm.GetByUserId(userId);
        }

        /// <summary>
        /// PermitRequestForm GetByAgentRel function
        /// </summary>
        public List<PermitRequestForm> PermitRequestForm_GetByAgentRel(int agentId)
        {
            // Forwards the agent id to the static lookup of forms related to that agent.
            return PermitRequestForm.GetByAgentRel(agentId);
        }

        /// <summary>
        /// PermitRequestForm update function
        /// </summary>
        public PermitRequestForm PermitRequestForm_Update(PermitRequestForm permitRequestForm)
        {
            // Update works on the passed instance, which is returned as is.
            permitRequestForm.Update();
            return permitRequestForm;
        }

        /// <summary>
        /// PermitRequestForm delete function
        /// </summary>
        public void PermitRequestForm_Delete(int id)
        {
            // A throwaway instance only carries the Delete call. The id argument, not the
            // instance's own Id, selects the form.
            PermitRequestForm permitRequestForm = new PermitRequestForm();
            permitRequestForm.Delete(id);
        }

        /// <summary>
        /// PermitRequestForm MakeDefault function
        /// </summary>
        public void PermitRequestForm_MakeDefault(int id, int userId)
        {
            // Passes both the form id and the user id to the static MakeDefault.
            PermitRequestForm.MakeDefault(id, userId);
        }


        /// <summary>
        /// PermitRequestForm BindFields function
        /// </summary>
        public PermitRequestForm PermitRequestForm_BindFields(PermitRequestForm permitRequestForm)
        {
            // Replaces Fields with a newly loaded list keyed on the form's Id. Id must already be
            // set, for example by PermitRequestForm_Read, and any unsaved edits to the old Fields
            // list are dropped.
            permitRequestForm.Fields = PermitRequestFormField.GetByPermitRequestFormId(permitRequestForm.Id);
            return permitRequestForm;
        }

        #endregion

        #region PermitRequestFormField
        /// <summary>
        /// PermitRequestFormField GetByPermitRequestFormId function
        /// </summary>
        public List<PermitRequestFormField> PermitRequestFormField_GetByPermitRequestFormId(int id)
        {
            // Same loader that PermitRequestForm_BindFields uses, but the list is returned
            // directly instead of being attached to a form.
            return PermitRequestFormField.GetByPermitRequestFormId(id);
        }

        /// <summary>
        /// PermitRequestFormField create function
        /// </summary>
        public PermitRequestFormField PermitRequestFormField_Create(PermitRequestFormField permitRequestFormField)
        {
            // Create runs on the passed field, which is returned so the caller can read what
            // Create set.
            permitRequestFormField.Create();
            return permitRequestFormField;
        }

        /// <summary>
        /// PermitRequestFormField delete function
        /// </summary>
        public void PermitRequestFormField_Delete(int id)
        {
            // As with form deletion, a throwaway instance carries the call and the id argument
            // selects the row.
            PermitRequestFormField permitRequestFormField = new PermitRequestFormField();
            permitRequestFormField.Delete(id);
        }

        /// <summary>
        /// PermitRequestFormField update function
        /// </summary>
        public PermitRequestFormField PermitRequestFormField_Update(PermitRequestFormField permitRequestFormField)
        {
            // Update runs on the passed field, which is returned unchanged otherwise.
            permitRequestFormField.Update();
            return permitRequestFormField;
        }

        /// <summary>
        /// PermitRequestForm DeleteByPermitRequestFormId function
        /// </summary>
        public int PermitRequestFormField_DeleteByPermitRequestFormId(int permitRequestFormId)
        {
            // Returns the integer result of the static bulk delete for every field of the given
            // form.
            return PermitRequestFormField.DeleteByPermitRequestFormId(permitRequestFormId);
        }
        #endregion

        #region PermitRequestFormAgentRel
        /// <summary>
        ///  PermitRequestFormRel DeleteByPermitRequestFormId function
        /// </summary>
        public int PermitRequestFormAgentRel_DeleteByPermitRequestFormId(int permitRequestFormId)
        {
            // Removes all agent relations of a form and returns the static method's integer
            // result.
            return PermitRequestFormAgentRel.DeleteByPermitRequestFormId(permitRequestFormId);
        }

        /// <summary>
        /// PermitRequestFormAgentRel GetByPermitRequestFormId function
        /// </summary>
        public List<PermitRequestFormAgentRel> PermitRequestFormAgentRel_GetByPermitRequestFormId(int id)
        {
            // Lists agent relations by form id. This is the reverse of
            // PermitRequestForm_GetByAgentRel, which lists forms by agent.
            return PermitRequestFormAgentRel.GetByPermitRequestFormId(id);
        }

        /// <summary>
        /// PermitRequestFormAgentRel create function
        /// </summary>
        public PermitRequestFormAgentRel PermitRequestFormAgentRel_Create(PermitRequestFormAgentRel permitRequestFormAgentRel)
        {
            // Create runs on the passed relation, which is returned to the caller.
            permitRequestFormAgentRel.Create();
            return permitRequestFormAgentRel;
        }
        
        #endregion

        #region PermitRequestFormRecipient_Temp
        /// <summary>
        /// PermitRequestFormRecipient_Temp create function
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_Create(
            PermitRequestFormRecipient_Temp permitRequestFormRecipient_Temp)
        {
            // Create runs on the passed temporary recipient, which is returned to the caller.
            permitRequestFormRecipient_Temp.Create();
            return permitRequestFormRecipient_Temp;
        }

        /// <summary>
        /// PermitRequestFormRecipient_Temp update function
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_Update(
            PermitRequestFormRecipient_Temp permitRequestFormRecipient_Temp)
        {
            // Update runs on the passed temporary recipient, which is returned to the caller.
            permitRequestFormRecipient_Temp.Update();
            return permitRequestFormRecipient_Temp;
        }

        /// <summary>
        /// PermitRequestFormRecipient_Temp ReadByFixedMobilePhoneAndPermitRequestFormId function
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId(int permitRequestFormId, string fixedMobilePhone)
        {
            // Looks up a temporary recipient by form id and phone number, without regard to list.
            return PermitRequestFormRecipient_Temp.ReadByFixedMobilePhoneAndPermitRequestFormId(permitRequestFormId, fixedMobilePhone);
        }


        /// <summary>
        /// Like the lookup above, but also narrowed by listId. It forwards to
        /// ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId.
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdListId(int permitRequestFormId, string fixedMobilePhone, int listId)
        {
            return PermitRequestFormRecipient_Temp.ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId(permitRequestFormId, fixedMobilePhone, listId);
        }

        /// <summary>
        /// Looks up by form and list only, with no phone number or recipient id.
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListId(int permitRequestFormId, int listId)
        {
            return PermitRequestFormRecipient_Temp.ReadByPermitRequestFormIdAndListId(permitRequestFormId, listId);
        }

        /// <summary>
        /// The narrowest lookup, by form, list and list recipient id.
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId(int permitRequestFormId, int listId, int listRecipientId)
        {
            return PermitRequestFormRecipient_Temp.ReadByPermitRequestFormIdAndListIdAndListRecipientId(permitRequestFormId, listId, listRecipientId);
        }

        /// <summary>
        /// PermitRequestFormRecipient_Temp read function
        /// </summary>
        public PermitRequestFormRecipient_Temp PermitRequestFormRecipient_Temp_Read(int id)
        {
            // Builds a new instance and fills it by Read(id), as PermitRequestForm_Read does for
            // forms.
            PermitRequestFormRecipient_Temp permitRequestFormRecipient_Temp = new PermitRequestFormRecipient_Temp();
            permitRequestFormRecipient_Temp.Read(id);

            return permitRequestFormRecipient_Temp;
        }
        #endregion

        #region PermitRequestFormRecipientCustomField_Temp
        /// <summary>
        /// PermitRequestFormRecipientCustomField_Temp create function
        /// </summary>
        public PermitRequestFormRecipientCustomField_Temp
            PermitRequestFormRecipientCustomField_Temp_Create(
            PermitRequestFormRecipientCustomField_Temp permitRequestFormRecipientCustomField_Temp)
        {
            // Create runs on the passed custom-field record, which is returned to the caller.
            permitRequestFormRecipientCustomField_Temp.Create();
            return permitRequestFormRecipientCustomField_Temp;
        }


        /// <summary>
        /// PermitRequestFormRecipientCustomField_Temp read by listRecipientId function
        /// </summary>
        public List<PermitRequestFormRecipientCustomField_Temp>
            PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId(int listRecipientId)
        {
            // Returns every temporary custom-field record for one list recipient, as a list.
            return PermitRequestFormRecipientCustomField_Temp.ReadByListRecipientId(listRecipientId);
        }

        /// <summary>
        /// PermitRequestFormRecipientCustomField_Temp delete by listRecipientId function
        /// </summary>
        public void PermitRequestFormRecipientCustomField_Temp_DeleteByListRecipientId(int listRecipientId)
        {
            // Removes every temporary custom-field record for the list recipient. Nothing is
            // returned.
            PermitRequestFormRecipientCustomField_Temp.DeleteByListRecipientId(listRecipientId);
        }

        /// <summary>
        /// PermitRequestFormRecipientCustomField_Temp Read function
        /// </summary>
        public PermitRequestFormRecipientCustomField_Temp GetCustomFieldById(int fieldId)
        {
            // Reads a single temporary custom-field record by its own field id.
            return PermitRequestFormRecipientCustomField_Temp.GetCustomField(fieldId);
        }
        #endregion

        #region PermitRequestFormRecipientParent_Temp
        /// <summary>
        /// PermitRequestFormRecipientContactCustomField_Temp create function
        /// </summary>
        public PermitRequestFormRecipientContact_Temp
            PermitRequestFormRecipientContact_Temp_Create(
            PermitRequestFormRecipientContact_Temp permitRequestFormRecipientCustomField_Temp)
        {
            // Create runs on the passed contact record, which is returned to the caller.
            permitRequestFormRecipientCustomField_Temp.Create();
            return permitRequestFormRecipientCustomField_Temp;
        }


        /// <summary>
        /// PermitRequestFormRecipientContactCustomField_Temp read by listRecipientId function
        /// </summary>
        public PermitRequestFormRecipientContact_Temp
            PermitRequestFormRecipientContact_Temp_ReadByListRecipientId(int listRecipientId)
        {
            // Returns one contact record per list recipient, unlike the custom-field reader above,
            // which returns a list.
            return PermitRequestFormRecipientContact_Temp.ReadByListRecipientId(listRecipientId);
        }

        /// <summary>
        /// PermitRequestFormRecipientContactCustomField_Temp delete by listRecipientId function
        /// </summary>
        public void PermitRequestFormRecipientContact_Temp_DeleteByListRecipientId(int listRecipientId)
        {
            // Removes the temporary contact data for the list recipient. Nothing is returned.
            PermitRequestFormRecipientContact_Temp.DeleteByListRecipientId(listRecipientId);
        }
        #endregion

    }
}
