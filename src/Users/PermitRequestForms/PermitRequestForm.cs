/*
 * Maps one permit request form row to and from the System database, with each operation calling
 * one stored procedure whose parameters are built from the properties. Create, Update and the
 * single-row Read act on the instance itself, while the static functions load lists or run
 * procedures that take plain ids. Every reader-based method passes its rows through
 * _readParametersFromReader, which turns NULL columns into 0, empty string, false or a null date.
 * Fields, Agents and ListName are not filled by that mapping, and the two MoveTempRecipient
 * variants run against the AddressBook database instead of System.
 */
using System.Data.SqlClient;
using System.Data;
using SMSCenter;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SMSCenter.Users.PermitRequestForms
{
    [Serializable]
    public class PermitRequestForm
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public int ListId { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public string CommercialAgreement { get; set; }

        public string CustomAgreement { get; set; }

        public string LogoPath { get; set; }

        public string ThankYouText { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? UpdateDate { get; set; }

        public string BeforeSMS { get; set; }

        public string AfterSMS { get; set; }

        public bool SplittedPermission { get; set; }
        /// <summary>
        /// IsDefault is filled when reading but is passed by neither Create nor Update; in this
        /// class it is written only through MakeDefault.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Sent by Create but not by Update, so Update does not write an edited TTL; a NULL column
        /// reads back as 0.
        /// </summary>
        public int TTL { get; set; }

        public bool InsertStoreInput { get; set; }

        public string StoreLabelName { get; set; }

        public bool CanUserChangeStore { get; set; }

        /// <summary>
        /// Not set by _readParametersFromReader, so after Read or the list functions this stays
        /// null unless other code fills it.
        /// </summary>
        public virtual List<PermitRequestFormField> Fields { get; set; }

        public virtual List<int> Agents { get; set; }

        public string KVKKPermissionText { get; set; }

        public string IYSPermissionText { get; set; }

        public string RequestFormTitle { get; set; }

        public byte FormType { get; set; }

        public string CustomAgreementTitle { get; set; }

        /// <summary>
        /// ListName has no column in the mapping below and is sent by neither Create nor Update.
        /// </summary>
        public virtual string ListName { get; set; }

        public string QRCodeTitle { get; set; }
        public string Theme { get; set; }
        #region DALCODE

        internal int Create()
        {
            SqlParameter pId = new SqlParameter("@Id", this.Id);
            // With Output direction the initial this.Id is not passed in; pId must stay at index 0
            // because the key is read back from Params[0].
            pId.Direction = ParameterDirection.Output;
            SqlParameter[] Params = new SqlParameter[] { 
            pId,
            new SqlParameter("@UserId",this.UserId),
new SqlParameter("@ListId",this.ListId),
new SqlParameter("@Name",this.Name),
new SqlParameter("@IsActive",this.IsActive),
new SqlParameter("@CommercialAgreement",this.CommercialAgreement),
new SqlParameter("@CustomAgreement",this.CustomAgreement),
new SqlParameter("@LogoPath",this.LogoPath),
new SqlParameter("@ThankYouText",this.ThankYouText),
new SqlParameter("@CreateDate",this.CreateDate),
new SqlParameter("@AfterSMS",this.AfterSMS==null?DBNull.Value:(object)this.AfterSMS),
new SqlParameter("@BeforeSMS",this.BeforeSMS),
new SqlParameter("@SplittedPermission",this.SplittedPermission),
new SqlParameter("@TTL",this.TTL),
new SqlParameter("@InsertStoreInput",this.InsertStoreInput),
new SqlParameter("@StoreLabelName",this.StoreLabelName),
new SqlParameter("@KVKKPermissionText",this.KVKKPermissionText),
new SqlParameter("@IYSPermissionText",this.IYSPermissionText),
new SqlParameter("@FormType",this.FormType),
new SqlParameter("@RequestFormTitle",this.RequestFormTitle),
new SqlParameter("@CustomAgreementTitle",this.CustomAgreementTitle),
new SqlParameter("@QRCodeTitle",this.QRCodeTitle),
new SqlParameter("@Theme",this.Theme)};

            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestForms_Create", CommandType.StoredProcedure, Params);
            // The unboxing cast needs the procedure to set @Id to an int; a DBNull output would
            // make it throw.
            this.Id = (int)Params[0].Value;
            return result;
        }


        /// <summary>
        /// Loads the row with the given id into this instance. If no row comes back, reader.Read()
        /// is false and every property keeps its previous value, including Id, so callers cannot
        /// tell a miss from the data alone.
        /// </summary>
        internal void Read(int id)
        {
            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestForms_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@Id", id) }, delegate(SqlDataReader reader)
                {
                    if (reader.Read())
                    {
                        _readParametersFromReader(reader, this);
                    }

                });

        }


        /// <summary>
        /// Writes the mapped properties back by Id; TTL and IsDefault are not sent. Because the
        /// mapping turns NULL strings into "", a form that was read and then saved again sends ""
        /// for AfterSMS rather than DBNull.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestForms_Update", CommandType.StoredProcedure, new SqlParameter[] { 
            new SqlParameter("@Id",this.Id),
new SqlParameter("@UserId",this.UserId),
new SqlParameter("@ListId",this.ListId),
new SqlParameter("@Name",this.Name),
new SqlParameter("@IsActive",this.IsActive),
new SqlParameter("@CommercialAgreement",this.CommercialAgreement),
new SqlParameter("@CustomAgreement",this.CustomAgreement),
new SqlParameter("@LogoPath",this.LogoPath),
new SqlParameter("@ThankYouText",this.ThankYouText),
new SqlParameter("@CreateDate",this.CreateDate),
new SqlParameter("@UpdateDate",this.UpdateDate),
new SqlParameter("@AfterSMS",this.AfterSMS==null?DBNull.Value:(object)this.AfterSMS),
new SqlParameter("@BeforeSMS",this.BeforeSMS),
new SqlParameter("@SplittedPermission",this.SplittedPermission),
new SqlParameter("@InsertStoreInput",this.InsertStoreInput),
new SqlParameter("@StoreLabelName",this.StoreLabelName),
new SqlParameter("@CanUserChangeStore",this.CanUserChangeStore),
new SqlParameter("@KVKKPermissionText",this.KVKKPermissionText),
new SqlParameter("@IYSPermissionText",this.IYSPermissionText),
new SqlParameter("@FormType",this.FormType),
new SqlParameter("@RequestFormTitle",this.RequestFormTitle),
new SqlParameter("@CustomAgreementTitle",this.CustomAgreementTitle),
new SqlParameter("@QRCodeTitle",this.QRCodeTitle),
new SqlParameter("@Theme",this.Theme)});
        }

        /// <summary>
        /// Deletes by the id argument, not by this.Id, so it can be called on any instance.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestForms_Delete", CommandType.StoredProcedure, new SqlParameter[] { new SqlParameter("@Id", id) });
        }


        /// <summary>
        /// Copies one reader row into instance. NULL ints become 0, NULL strings become "", NULL
        /// bits become false and NULL dates become null. Each (int), (bool), (byte) and (string)
        /// cast is an unboxing or reference cast, so the column type must match exactly; a smallint
        /// in Id or an int in FormType would throw InvalidCastException.
        /// </summary>
        private static void _readParametersFromReader(SqlDataReader reader, PermitRequestForm instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value) ? 0 : (int)(reader["Id"]);
            instance.UserId = (reader["UserId"] == DBNull.Value) ? 0 : (int)(reader["UserId"]);
            instance.ListId = (reader["ListId"] == DBNull.Value) ? 0 : (int)(reader["ListId"]);
            instance.Name = (reader["Name"] == DBNull.Value) ? "" : (string)(reader["Name"]);
            // False when the column is NULL or holds false, true otherwise; the same pattern is
            // used for every bool below.
            instance.IsActive = (reader["IsActive"] == DBNull.Value || !((bool)reader["IsActive"])) ? false : true;
            instance.CommercialAgreement = (reader["CommercialAgreement"] == DBNull.Value) ? "" : (string)(reader["CommercialAgreement"]);
            instance.CustomAgreement = (reader["CustomAgreement"] == DBNull.Value) ? "" : (string)(reader["CustomAgreement"]);
            instance.LogoPath = (reader["LogoPath"] == DBNull.Value) ? "" : (string)(reader["LogoPath"]);
            instance.ThankYouText = (reader["ThankYouText"] == DBNull.Value) ? "" : (string)(reader["ThankYouText"]);
            // The value goes through ToString and DateTime.Parse, both using the current culture,
            // instead of a direct cast; sub-second precision that the default ToString does not
            // print is lost.
            instance.CreateDate = (reader["CreateDate"] == DBNull.Value) ? (DateTime?)null : DateTime.Parse(reader["CreateDate"].ToString());
            instance.UpdateDate = (reader["UpdateDate"] == DBNull.Value) ? (DateTime?)null : DateTime.Parse(reader["UpdateDate"].ToString());
            instance.BeforeSMS = (reader["BeforeSMS"] == DBNull.Value) ? "" : (string)(reader["BeforeSMS"]);
            instance.AfterSMS = (reader["AfterSMS"] == DBNull.Value) ? "" : (string)(reader["AfterSMS"]);
            instance.SplittedPermission = (reader["SplittedPermission"] == DBNull.Value || !((bool)reader["SplittedPermission"])) ? false : true;
            instance.IsDefault = (reader["IsDefault"] == DBNull.Value || !((bool)reader["IsDefault"])) ? false : true;
            instance.TTL = (reader["TTL"] == DBNull.Value) ? 0 : (int)(reader["TTL"]);
            instance.InsertStoreInput = (reader["InsertStoreInput"] == DBNull.Value || !((bool)reader["InsertStoreInput"])) ? false : true;
            instance.StoreLabelName = (reader["StoreLabelName"] == DBNull.Value) ? "" : (string)(reader["StoreLabelName"]);
            instance.CanUserChangeStore = (reader["CanUserChangeStore"] == DBNull.Value || !((bool)reader["CanUserChangeStore"])) ? false : true;
            instance.KVKKPermissionText = (reader["KVKKPermissionText"] == DBNull.Value) ? "" : (string)(reader["KVKKPermissionText"]);
            instance.IYSPermissionText = (reader["IYSPermissionText"] == DBNull.Value) ? "" : (string)(reader["IYSPermissionText"]);
            // (byte)0 keeps both branches of the conditional typed as byte; the unboxing cast
            // requires a tinyint column.
            instance.FormType = (reader["FormType"] == DBNull.Value) ? (byte)0 : (byte)(reader["FormType"]);
            instance.RequestFormTitle = (reader["RequestFormTitle"] == DBNull.Value) ? "" : (string)(reader["RequestFormTitle"]);
            instance.CustomAgreementTitle = (reader["CustomAgreementTitle"] == DBNull.Value) ? "" : (string)(reader["CustomAgreementTitle"]);
            instance.QRCodeTitle = (reader["QRCodeTitle"] == DBNull.Value) ? "" : (string)(reader["QRCodeTitle"]);
            instance.Theme = (reader["Theme"] == DBNull.Value) ? "" : (string)(reader["Theme"]);
        }

        #endregion  DALCODE

        #region DALCODE Functions
        /// <summary>
        /// Returns one new instance per row the procedure yields for userId, in reader order; the
        /// result is an empty list, never null, when there are none.
        /// </summary>
        public static List<PermitRequestForm> GetByUserId(int userId)
        {
            List<PermitRequestForm> recordset = new List<PermitRequestForm>();

            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestForms_GetByUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@UserId", userId) }, delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        PermitRequestForm n = new PermitRequestForm();
                        _readParametersFromReader(reader, n);
                        recordset.Add(n);
                    }

                });

            return recordset;
        }

        /// <summary>
        /// Same shape as GetByUserId but filtered by agentId through a different procedure; Fields,
        /// Agents and ListName stay unset on each result.
        /// </summary>
        public static List<PermitRequestForm> GetByAgentRel(int agentId)
        {
            List<PermitRequestForm> recordset = new List<PermitRequestForm>();

            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestForms_GetByAgentRel", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@AgentId", agentId) }, delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        PermitRequestForm n = new PermitRequestForm();
                        _readParametersFromReader(reader, n);
                        recordset.Add(n);
                    }

                });

            return recordset;
        }

        public static int MoveTempRecipient(int listRecipientId, int permitRequestFormId, int listId, byte FormType)
        {
            int newId = 0;

            SqlParameter[] Params = new SqlParameter[]{
                new SqlParameter("@ListRecipientId",listRecipientId),
                new SqlParameter("@PermitRequestFormId", permitRequestFormId),
                new SqlParameter("@ListId", listId),
                new SqlParameter("@FormType", FormType),
                new SqlParameter("@NewId",newId){Direction=ParameterDirection.Output}
            };

            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestForm_MoveTempRecipient", CommandType.StoredProcedure, Params);
            return Convert.ToInt32(Params.Last().Value);
        }

        public static int MoveTempRecipientMobileSignature(int listRecipientId, int permitRequestFormId, int listId, byte FormType)
        {
            int newId = 0;

            SqlParameter[] Params = new SqlParameter[]{
                new SqlParameter("@ListRecipientId",listRecipientId),
                new SqlParameter("@PermitRequestFormId", permitRequestFormId),
                new SqlParameter("@ListId", listId),
                new SqlParameter("@FormType", FormType),
                new SqlParameter("@NewId",newId){Direction=ParameterDirection.Output}
            };

            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestForm_MoveTempRecipientForMobileSignature", CommandType.StoredProcedure, Params);
            return Convert.ToInt32(Params.Last().Value);
        }

        /// <summary>
        /// Runs PermitRequestForms_MakeDefault with the form id and the user id; nothing is
        /// returned and no property on any instance is changed.
        /// </summary>
        public static void MakeDefault(int id, int userId)
        {
            MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestForms_MakeDefault", CommandType.StoredProcedure,
                new SqlParameter[] { new SqlParameter("@Id", id), new SqlParameter("@UserId", userId) });
        }
        #endregion  DALCODE Functions
    }
}
