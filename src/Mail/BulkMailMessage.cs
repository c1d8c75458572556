/*
 * Stores one bulk mail message, mapping each property to and from the parameters and result
 * columns of the message stored procedures. AddParameters builds the parameter list for insert,
 * update or read. Create, Update and Read run the matching procedure. ReadParametersFromReader
 * copies a result row back into the properties. Empty strings are written as NULL and read back as
 * "". Category and priority are kept as raw bytes and turned into enums on each get. The remaining
 * methods each update one or two columns through their own procedure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.Mail
{
    /// <summary>
    /// Serializable, so binary serialization copies every field, including the private category and
    /// priority bytes and the raw testAddresses string.
    /// </summary>
    [Serializable]
    public class BulkMailMessage
    {
        /// <summary>
        /// Raw database value behind MessageCategory. The reader writes it directly, so a stored
        /// byte reaches the enum getter unchanged.
        /// </summary>
        private byte messageCategory;
        public int MailMessageId { get; set; }
        public int MailUserId { get; set; }
        public int SmscUserId { get; set; }
        public int RemoteMessageId { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public bool SubjectIsPersonalized { get; set; }
        public string SenderAddress { get; set; }
        public bool MessageIsCustomized { get; set; }
        public string CustomizedColumnNames { get; set; }
        public string MailPath { get; set; }

        public string MailLink { get; set; }

        public Gateway.Messages.MessageCategory MessageCategory
        {
            // Enum.Parse on the byte's decimal string gives the enum member with that numeric
            // value, e.g. byte 2 becomes "2" and then the member whose value is 2. A numeric
            // string parses even when no member has that value, so an unknown byte does not throw
            // here.
            get { return (Gateway.Messages.MessageCategory)Enum.Parse(typeof(Gateway.Messages.MessageCategory), messageCategory.ToString()); }
            set { messageCategory = (byte)value; }
        }
        public int TotalRecipient { get; set; }
        public int SuccessCount { get; set; }
        public int FailCount { get; set; }
        public string GatewayName { get; set; }
        /// <summary>
        /// Private backing value for Priority, filled directly by ReadParametersFromReader and
        /// converted on each get in the same way as messageCategory.
        /// </summary>
        private byte priority { get; set; }
        public Gateway.Messages.MessagePriority Priority
        {
            get { return (Gateway.Messages.MessagePriority)Enum.Parse(typeof(Gateway.Messages.MessagePriority), priority.ToString()); }
            set { priority = (byte)value; }
        }
        public DateTime LastProcessDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime SendDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public List<string> TestAddresses
        {
            get
            {
                // Each get builds a new list from the stored string, so adding to the returned
                // list changes nothing; assign a whole list to persist it. "a;b" gives two items,
                // and with StringSplitOptions.None "a;;b" keeps an empty middle entry. A null or
                // empty string gives an empty list.
                return string.IsNullOrEmpty(testAddresses) ? new List<string>() : testAddresses.Split(new[] { ";" }, StringSplitOptions.None).ToList();
            }
            set
            {
                // Joins with ";" so the getter can split it back. Assigning null makes String.Join
                // throw ArgumentNullException.
                testAddresses = String.Join(";", value);
            }
        }
        public bool IsTest { get; set; }
        public bool IsTestSent { get; set; }

        /// <summary>
        /// Raw semicolon-joined storage behind TestAddresses. It is sent to and read from the
        /// database as is, without going through the list form.
        /// </summary>
        public string testAddresses;

        public BulkMailMessage()
        {
        }

        /// <summary>
        /// Parameter order matters: for AddForInsert the id must stay at index 0, because Create
        /// reads the generated id back from parameters[0]. AddForRead yields only the id.
        /// AddForUpdate yields the id as plain input followed by every column. Any other value
        /// yields no id parameter.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            var parameters = new List<SqlParameter>();
            if (addParam == DalAddParameters.AddForInsert)
            {
                // InputOutput lets BulkMailMessage_Create return the new id through this same
                // parameter object.
                parameters.Add(new SqlParameter("@MailMessageId", MailMessageId) { Direction = System.Data.ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.AddForRead || addParam == DalAddParameters.AddForUpdate)
            {
                parameters.Add(new SqlParameter("@MailMessageId", MailMessageId) { Direction = System.Data.ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.AddForUpdate || addParam == DalAddParameters.AddForInsert)
            {
                parameters.Add(new SqlParameter("@MailUserId", MailUserId) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@SmscUserId", SmscUserId) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RemoteMessageId", RemoteMessageId) { Direction = System.Data.ParameterDirection.Input });
                // Empty or null text goes to the database as NULL. ReadParametersFromReader turns
                // NULL back into "", so "" and null both round-trip as "".
                parameters.Add(new SqlParameter("@Title", (!string.IsNullOrEmpty(Title)) ? Title : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@Subject", !string.IsNullOrEmpty(Subject) ? Subject : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@SubjectIsPersonalized", SubjectIsPersonalized) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@SenderAddress", !string.IsNullOrEmpty(SenderAddress) ? SenderAddress : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@MessageIsCustomized", MessageIsCustomized) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@CustomizedColumnNames", !string.IsNullOrEmpty(CustomizedColumnNames) ? CustomizedColumnNames : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@MailPath", !string.IsNullOrEmpty(MailPath) ? MailPath : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@MailLink", !string.IsNullOrEmpty(MailLink) ? MailLink : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                // Sends the raw byte rather than the enum, so the column receives exactly the
                // value the reader stored.
                parameters.Add(new SqlParameter("@MessageCategory", messageCategory) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@TotalRecipient", TotalRecipient) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@SuccessCount", SuccessCount) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@FailCount", FailCount) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@GatewayName", GatewayName) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@Priority", Priority) { Direction = System.Data.ParameterDirection.Input });
                // DateTime.MinValue stands for "not set" and is written as NULL. This applies only
                // to LastProcessDate, SendDate and UpdateDate; CreateDate and ExpireDate are sent
                // as they are.
                parameters.Add(new SqlParameter("@LastProcessDate", LastProcessDate == DateTime.MinValue ? DBNull.Value : (object)LastProcessDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@CreateDate", CreateDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@SendDate", SendDate == DateTime.MinValue ? DBNull.Value : (object)SendDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ExpireDate", ExpireDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@UpdateDate", UpdateDate == DateTime.MinValue ? DBNull.Value : (object)UpdateDate) { Direction = System.Data.ParameterDirection.Input });
                // Sends the raw joined string, not the list form of TestAddresses.
                parameters.Add(new SqlParameter("@TestAddresses", testAddresses) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@IsTest", IsTest) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@IsTestSent", IsTestSent) { Direction = System.Data.ParameterDirection.Input });
            }

            return parameters;
        }

        /// <summary>
        /// Direct casts need exact column types: int for the counts and ids, tinyint (byte) for
        /// category and priority, bit for the flags, datetime for dates. Any other type throws
        /// InvalidCastException. MailMessageId, MailUserId, SmscUserId, RemoteMessageId and
        /// CreateDate have no NULL check, so a NULL in those columns throws. The rest fall back to
        /// "", 0, false or DateTime.MinValue.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, BulkMailMessage instance)
        {
            instance.MailMessageId = (int)_reader["MailMessageId"];
            instance.MailUserId = (int)_reader["MailUserId"];
            instance.SmscUserId = (int)_reader["SmscUserId"];
            instance.RemoteMessageId = (int)_reader["RemoteMessageId"];
            instance.Title = _reader["Title"] == DBNull.Value ? "" : (string)_reader["Title"];
            instance.Subject = _reader["Subject"] == DBNull.Value ? "" : (string)_reader["Subject"];
            instance.SubjectIsPersonalized = _reader["SubjectIsPersonalized"] != DBNull.Value && (bool)_reader["SubjectIsPersonalized"];
            instance.SenderAddress = _reader["SenderAddress"] == DBNull.Value ? "" : (string)_reader["SenderAddress"];
            instance.MessageIsCustomized = _reader["MessageIsCustomized"] != DBNull.Value && (bool)_reader["MessageIsCustomized"];
            instance.CustomizedColumnNames = _reader["CustomizedColumnNames"] == DBNull.Value ? "" : (string)_reader["CustomizedColumnNames"];
            instance.MailPath = _reader["MailPath"] == DBNull.Value ? "" : (string)_reader["MailPath"];
            instance.MailLink = _reader["MailLink"] == DBNull.Value ? "" : (string)_reader["MailLink"];

            // Writes the private byte directly, bypassing the enum setter, so no parse happens
            // until MessageCategory is read.
            instance.messageCategory = _reader["MessageCategory"] == DBNull.Value ? (byte)0 : (byte)_reader["MessageCategory"];
            instance.TotalRecipient = _reader["TotalRecipient"] == DBNull.Value ? 0 : (int)_reader["TotalRecipient"];
            instance.SuccessCount = _reader["SuccessCount"] == DBNull.Value ? 0 : (int)_reader["SuccessCount"];
            instance.FailCount = _reader["FailCount"] == DBNull.Value ? 0 : (int)_reader["FailCount"];
            instance.GatewayName = _reader["GatewayName"] == DBNull.Value ? "" : (string)_reader["GatewayName"];
            instance.priority = _reader["Priority"] == DBNull.Value ? (byte)0 : (byte)_reader["Priority"];
            instance.LastProcessDate = _reader["LastProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastProcessDate"];
            instance.CreateDate = (DateTime)_reader["CreateDate"];
            instance.SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"];
            // A NULL ExpireDate becomes MinValue. If this instance is later passed to Create, that
            // counts as unset and is replaced by the one-day default.
            instance.ExpireDate = _reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ExpireDate"];
            instance.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];

            instance.testAddresses = _reader["testAddresses"] == DBNull.Value ? "" : (string)_reader["testAddresses"];
            instance.IsTest = _reader["IsTest"] != DBNull.Value && (bool)_reader["IsTest"];
            instance.IsTestSent = _reader["IsTestSent"] != DBNull.Value && (bool)_reader["IsTestSent"];
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            // Instance wrapper so the Read callback can fill this object.
            ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// Stamps CreateDate with local time before building parameters, so the new value is what
        /// gets inserted.
        /// </summary>
        public int Create()
        {
            CreateDate = DateTime.Now;
            // Unset ExpireDate defaults to one day after creation. For example, a CreateDate of
            // 10:00 gives an ExpireDate of 10:00 on the next day. An explicitly set ExpireDate is
            // kept.
            ExpireDate = (ExpireDate == DateTime.MinValue) ? CreateDate.AddDays(1) : ExpireDate;

            var parameters = this.AddParameters(DalAddParameters.AddForInsert);

            var _result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_Create", System.Data.CommandType.StoredProcedure, parameters.ToArray());

            // Reads the id written back by the procedure into the InputOutput parameter that
            // AddForInsert placed at index 0.
            this.MailMessageId = (int)parameters[0].Value;

            // Returns whatever ExecuteNonQuery reports for the procedure call.
            return _result;
        }
        public int Update()
        {
            // Stamped before AddParameters so the new UpdateDate is included in the update.
            UpdateDate = DateTime.Now;
            var parameters = this.AddParameters(DalAddParameters.AddForUpdate);

            var _result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_Update", System.Data.CommandType.StoredProcedure, parameters.ToArray());

            return _result;
        }
        /// <summary>
        /// Works on the given id rather than this instance's MailMessageId, sends the fixed
        /// category value 1, and leaves this object's fields unchanged.
        /// </summary>
        public int PublishDraftMail(int mailMessageId)
        {
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@MailMessageId", mailMessageId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@MessageCategory", (byte)1) { Direction = System.Data.ParameterDirection.Input });
            var _result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_PublishDraftMail", System.Data.CommandType.StoredProcedure, parameters.ToArray());
            return _result;
        }
        /// <summary>
        /// Static and stamped with DateTime.UtcNow, whereas Create and Update stamp with local
        /// DateTime.Now. No instance is touched.
        /// </summary>
        public static int UpdateLastProcessDate(int mailMessageId)
        {
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@MailMessageId", mailMessageId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@LastProcessDate", DateTime.UtcNow) { Direction = System.Data.ParameterDirection.Input });
            var _result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_UpdateLastProcessDate", System.Data.CommandType.StoredProcedure, parameters.ToArray());
            return _result;
        }

        public void Read(int mailMessageId)
        {
            // Sets the key first because Read() builds its only parameter from MailMessageId.
            MailMessageId = mailMessageId;
            this.Read();
        }
        /// <summary>
        /// Needs MailMessageId set beforehand. If no row comes back, the properties keep their
        /// previous values and no error is raised.
        /// </summary>
        public void Read()
        {
            var parameters = this.AddParameters(DalAddParameters.AddForRead);
            MainSystem.Context.Databases.Mail.ExecuteReader("BulkMailMessage_Read",
                System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, parameters.ToArray(), _reader =>
                {
                    // Only the first row is copied; any further rows are ignored.
                    if (_reader.Read())
                    {
                        this.ReadParametersFromReader(_reader);
                    }
                });
        }

        /// <summary>
        /// Sets the stored flag to true only; this object's IsTestSent property is not changed, so
        /// call Read to see the new value.
        /// </summary>
        public int UpdateIsTestSent()
        {
            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@MailMessageId", MailMessageId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@IsTestSent", true) { Direction = System.Data.ParameterDirection.Input });
            var _result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_UpdateIsTestSent", System.Data.CommandType.StoredProcedure, parameters.ToArray());
            return _result;
        }
        public int UpdateRemoteMessageId(int remoteMessageId)
        {
            // Updates the local property before the database call. If the call throws, the object
            // already holds the new id.
            RemoteMessageId = remoteMessageId;

            var parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@MailMessageId", MailMessageId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@RemoteMessageId", RemoteMessageId) { Direction = System.Data.ParameterDirection.Input });
            var _result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_UpdateRemoteMessageId", System.Data.CommandType.StoredProcedure, parameters.ToArray());

            return _result;
        }
    }
}
