/*
 * Maps one agreement request form row to and from the System database through stored procedures.
 * Create, Read, Update and Delete work on the current object, and Create writes the
 * database-generated key back into Id. The static lookups build a fresh instance for each row.
 * Every read path goes through _readParametersFromReader, which turns NULL columns into 0, empty
 * string, false or null. The two MoveTempRecipient methods run against the AddressBook database
 * instead and return only a new id taken from an output parameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace SMSCenter.Users.AgreementRequestForms
{
    using System;
    using System.Data;

    [Serializable]
    public class AgreementRequestForm
	{
		#region Properties
		public int Id { get; set; }
		public int UserId { get; set; }
        public virtual string ListName { get; set; }
		public int ListId { get; set; }
		public string Name { get; set; }
		public bool IsActive { get; set; }
		public string CommercialAgreement { get; set; }
		public string CustomAgreement { get; set; }
		public string LogoPath { get; set; }
		public DateTime? CreateDate { get; set; }
		public DateTime? UpdateDate { get; set; }
		public string AfterSMS { get; set; }
        public bool SplittedPermission { get; set; }
        public int TTL { get; set; }
        public bool InsertStoreInput { get; set; }
        public string StoreLabelName { get; set; }
        public bool CanUserChangeStore { get; set; }
        /// <summary>
        /// Fields, Agreements, Agents and ListName are never set by Read or the lookups and never
        /// sent by Create or Update, so they stay null unless a caller fills them.
        /// </summary>
        public virtual List<AgreementRequestFormField> Fields { get; set; }
        public virtual List<Agreements> Agreements { get; set; }
        public virtual List<int> Agents { get; set; }
        public string KVKKPermissionText { get; set; }
        public string IYSPermissionText { get; set; }
        public string RequestFormTitle { get; set; }
        public byte FormType { get; set; }
        public string CustomAgreementTitle { get; set; }
        public bool IsFa2Active { get; set; }
        public bool IsAllPageSignature { get; set; }
        #endregion

        #region DB Methods
        internal int Create()
        {
            // Must stay at index 0 of pArray, because that is where the generated key is read back
            // after the call.
            SqlParameter pId = new SqlParameter("@Id", this.Id) { Direction = ParameterDirection.Output };
            SqlParameter[] pArray = new SqlParameter[]
            {
                pId,
                new SqlParameter("@UserId", this.UserId),
                new SqlParameter("@ListId", this.ListId),
                new SqlParameter("@Name", this.Name),
                new SqlParameter("@IsActive", this.IsActive),
                new SqlParameter("@CommercialAgreement", this.CommercialAgreement),
                new SqlParameter("@CustomAgreement", this.CustomAgreement),
                new SqlParameter("@LogoPath", this.LogoPath),
                new SqlParameter("@CreateDate", this.CreateDate),
                new SqlParameter("@AfterSMS", this.AfterSMS == null ? (object)DBNull.Value : this.AfterSMS),
                new SqlParameter("@SplittedPermission", this.SplittedPermission),
                new SqlParameter("@TTL", this.TTL),
                new SqlParameter("@InsertStoreInput", this.InsertStoreInput),
                new SqlParameter("@StoreLabelName", this.StoreLabelName),
                new SqlParameter("@KVKKPermissionText", this.KVKKPermissionText),
                new SqlParameter("@IYSPermissionText", this.IYSPermissionText),
                new SqlParameter("@FormType", this.FormType),
                new SqlParameter("@RequestFormTitle", this.RequestFormTitle),
                new SqlParameter("@CustomAgreementTitle", this.CustomAgreementTitle),
                new SqlParameter("@IsFa2Active", this.IsFa2Active),
                new SqlParameter("@IsAllPageSignature", this.IsAllPageSignature)

            };
            var result = MainSystem.Context.Databases.System.ExecuteNonQuery(
                "AgreementRequestForms_Create", CommandType.StoredProcedure,
                pArray);
            // The unboxing cast needs an int in @Id. If the procedure leaves it NULL, the cast
            // throws and Id keeps its old value.
            this.Id = (int)pArray[0].Value;
            return result;
        }

        /// <summary>
        /// Loads the row with the given id into this instance. Only the first row is used, and if
        /// none comes back every property keeps its current value.
        /// </summary>
        internal void Read(int id)
        {
            MainSystem.Context.Databases.System.ExecuteReader(
                "AgreementRequestForms_Read",
                CommandType.StoredProcedure,
                CommandBehavior.CloseConnection,
                new SqlParameter[]
				{
					new SqlParameter("@Id", id)
				},
                reader =>
				{
					if (reader.Read())
						_readParametersFromReader(reader, this);
				});
        }

        /// <summary>
        /// Writes the mapped properties back, keyed by Id, and this includes CreateDate. UpdateDate
        /// is sent exactly as the property holds it, because nothing here sets it to the current
        /// time.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery(
                "AgreementRequestForms_Update",
                CommandType.StoredProcedure,
                new SqlParameter("@Id", this.Id),
                new SqlParameter("@UserId", this.UserId),
                new SqlParameter("@ListId", this.ListId),
                new SqlParameter("@Name", this.Name),
                new SqlParameter("@IsActive", this.IsActive),
                new SqlParameter("@CommercialAgreement", this.CommercialAgreement),
                new SqlParameter("@CustomAgreement", this.CustomAgreement),
                new SqlParameter("@LogoPath", this.LogoPath),
                new SqlParameter("@CreateDate", this.CreateDate),
                new SqlParameter("@UpdateDate", this.UpdateDate),
                new SqlParameter("@AfterSMS", this.AfterSMS == null ? (object)DBNull.Value : this.AfterSMS),
                 new SqlParameter("@SplittedPermission", this.SplittedPermission),
                new SqlParameter("@InsertStoreInput", this.InsertStoreInput),
                new SqlParameter("@StoreLabelName", this.StoreLabelName),
                new SqlParameter("@CanUserChangeStore", this.CanUserChangeStore),
                new SqlParameter("@KVKKPermissionText", this.KVKKPermissionText),
                new SqlParameter("@IYSPermissionText", this.IYSPermissionText),
                new SqlParameter("@FormType", this.FormType),
                new SqlParameter("@RequestFormTitle", this.RequestFormTitle),
                new SqlParameter("@CustomAgreementTitle", this.CustomAgreementTitle),
                new SqlParameter("@IsFa2Active", this.IsFa2Active),
                new SqlParameter("@IsAllPageSignature", this.IsAllPageSignature)

            );
        }

        /// <summary>
        /// Deletes by the id argument, not this.Id, and leaves this instance's properties
        /// untouched.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery(
                "AgreementRequestForms_Delete",
                CommandType.StoredProcedure,
                new SqlParameter("@Id", id));
        }

        /// <summary>
        /// Copies one reader row into instance and returns that same object, so callers may ignore
        /// the result or assign it. Every column named here must be in the result set, or the
        /// indexer throws. Non-null values are unboxed by cast, so SQL types must match exactly:
        /// int for ids and TTL, bit for flags, and tinyint for FormType.
        /// </summary>
        private static AgreementRequestForm _readParametersFromReader(SqlDataReader reader, AgreementRequestForm instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value) ? 0 : (int)reader["Id"];
            instance.UserId = (reader["UserId"] == DBNull.Value) ? 0 : (int)reader["UserId"];
            instance.ListId = (reader["ListId"] == DBNull.Value) ? 0 : (int)reader["ListId"];
            instance.Name = (reader["Name"] == DBNull.Value) ? "" : (string)reader["Name"];
            instance.IsActive = !(reader["IsActive"] == DBNull.Value) && (bool)reader["IsActive"];
            instance.CommercialAgreement = (reader["CommercialAgreement"] == DBNull.Value) ? "" : (string)reader["CommercialAgreement"];
            instance.CustomAgreement = (reader["CustomAgreement"] == DBNull.Value) ? "" : (string)reader["CustomAgreement"];
            instance.LogoPath = (reader["LogoPath"] == DBNull.Value) ? "" : (string)reader["LogoPath"];
            // The date is turned into text and parsed back under the current culture. The default
            // format keeps whole seconds only, so a stored 10:15:30.250 comes back as 10:15:30.
            instance.CreateDate = (reader["CreateDate"] != DBNull.Value
                ? (DateTime?)DateTime.Parse(reader["CreateDate"].ToString())
                : null);
            instance.UpdateDate = (reader["UpdateDate"] != DBNull.Value
                ? (DateTime?)DateTime.Parse(reader["UpdateDate"].ToString())
                : null);
            instance.AfterSMS = (reader["AfterSMS"] == DBNull.Value) ? "" : (string)reader["AfterSMS"];
            instance.SplittedPermission = !(reader["SplittedPermission"] == DBNull.Value) && (bool)reader["SplittedPermission"];
            instance.TTL = (reader["TTL"] == DBNull.Value) ? 0 : (int)reader["TTL"];
            instance.InsertStoreInput = !(reader["InsertStoreInput"] == DBNull.Value) && (bool)reader["InsertStoreInput"];
            instance.StoreLabelName = (reader["StoreLabelName"] == DBNull.Value) ? "" : (string)reader["StoreLabelName"];
            instance.CanUserChangeStore = !(reader["CanUserChangeStore"] == DBNull.Value) && (bool)reader["CanUserChangeStore"];
            instance.KVKKPermissionText = (reader["KVKKPermissionText"] == DBNull.Value) ? "" : (string)reader["KVKKPermissionText"];
            instance.IYSPermissionText = (reader["IYSPermissionText"] == DBNull.Value) ? "" : (string)reader["IYSPermissionText"];
            instance.FormType = (reader["FormType"] == DBNull.Value) ? (byte)0 : (byte)reader["FormType"];
            instance.RequestFormTitle = (reader["RequestFormTitle"] == DBNull.Value) ? "" : (string)reader["RequestFormTitle"];
            instance.CustomAgreementTitle = (reader["CustomAgreementTitle"] == DBNull.Value) ? "" : (string)reader["CustomAgreementTitle"];
            instance.IsFa2Active = !(reader["IsFa2Active"] == DBNull.Value) && (bool)reader["IsFa2Active"];
            instance.IsAllPageSignature = !(reader["IsAllPageSignature"] == DBNull.Value) && (bool)reader["IsAllPageSignature"];
            return instance;
        }

        /// <summary>
        /// Returns every form for userId, one new instance per row, in the order the procedure
        /// returns them. With no rows the list is empty, never null.
        /// </summary>
        public static List<AgreementRequestForm> GetByUserId(int userId)
        {
            List<AgreementRequestForm> agreementRequestForms = new List<AgreementRequestForm>();
            MainSystem.Context.Databases.System.ExecuteReader("AgreementRequestForms_GetByUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@UserId", userId) },
                reader =>
                {
                    while (reader.Read())
                    {
                        AgreementRequestForm agreementRequestForm = new AgreementRequestForm();
                        _readParametersFromReader(reader, agreementRequestForm);
                        agreementRequestForms.Add(agreementRequestForm);
                    }
                });
            return agreementRequestForms;
        }

        public static List<AgreementRequestForm> GetByAgentRel(int agentId)
        {
            List<AgreementRequestForm> agreementRequestForms = new List<AgreementRequestForm>();
            MainSystem.Context.Databases.System.ExecuteReader("AgreementRequestForms_GetByAgentRel", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@AgentId", agentId) },
                reader =>
                {
                    while (reader.Read())
                    {
                        AgreementRequestForm agreementRequestForm = new AgreementRequestForm();
                        _readParametersFromReader(reader, agreementRequestForm);
                        agreementRequestForms.Add(agreementRequestForm);
                    }
                });
            return agreementRequestForms;
        }

        public static int MoveTempRecipient(int listRecipientId, int agreementRequestFormId, int listId,byte FormType)
        {
            // returnVal is a variable, so new SqlParameter picks the (string, object) constructor.
            // A literal 0 would convert to SqlDbType and pick the type overload instead.
            int returnVal = 0;
            var parameters = new[]
            {
                new SqlParameter("@ListRecipientId",listRecipientId),
                new SqlParameter("@AgreementRequestFormId", agreementRequestFormId),
                new SqlParameter("@ListId", listId),
                new SqlParameter("@FormType", FormType),
                new SqlParameter("@NewId", returnVal){Direction = ParameterDirection.Output}
            };
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestForm_MoveTempRecipient",
                CommandType.StoredProcedure,
                parameters);
            // @NewId is fetched with Last(), so it must remain the final array entry.
            // Convert.ToInt32 throws InvalidCastException if the procedure leaves it as DBNull.
            return Convert.ToInt32(parameters.Last().Value);
        }

        public static int MoveTempRecipientMobileSignature(int listRecipientId, int permitRequestFormId, int listId, byte FormType)
        {
            int returnVal = 0;
            var parameters = new[]
            {
                new SqlParameter("@ListRecipientId",listRecipientId),
                new SqlParameter("@AgreementRequestFormId", permitRequestFormId),
                new SqlParameter("@ListId", listId),
                new SqlParameter("@FormType", FormType),
                new SqlParameter("@NewId", returnVal){Direction = ParameterDirection.Output}
            };
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestForm_MoveTempRecipientForMobileSignature",
                CommandType.StoredProcedure,
                parameters);
            return Convert.ToInt32(parameters.Last().Value);
        }

        /// <summary>
        /// Runs the same procedure as Read but returns a new instance and never null. With no
        /// matching row the caller gets a default object with Id 0 and null strings, whereas a
        /// loaded row has empty strings in place of NULLs.
        /// </summary>
        public static AgreementRequestForm GetAgreementRequestFormByFormId(int formId)
        {
            AgreementRequestForm agreementForm = new AgreementRequestForm();
            MainSystem.Context.Databases.System.ExecuteReader("AgreementRequestForms_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@Id", formId) }, reader =>
                {
                    if (reader.Read())
                        agreementForm = _readParametersFromReader(reader, agreementForm);
                });
            return agreementForm;
        }
        #endregion
    }
}
