/*
 * Holds one recipient record of the permit request form's temporary data and moves it to and from
 * the database. Create and Update each send the same 22 values to AddressBook stored procedures,
 * and Create copies the generated ListRecipientId back. Read and the static ReadBy lookups fill an
 * instance through _readParametersFromReader, the one place where columns are mapped to
 * properties. The two permission statuses are kept as private bytes that go to and from the
 * database unchanged, while the public enum-typed properties convert them on each access.
 */
namespace SMSCenter.Users.PermitRequestForms
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using SMSCenter.SystemClasses;
	using SMSCenter.SystemClasses.Address;
    using SMSCenter.SystemClasses.Services;
	using SMSCenter.Utils;

    ///
    /// Recipient of Permit Request Form Wizard..(TEMP)
    ///
    [Serializable]
    public class PermitRequestFormRecipient_Temp
    {
        public Int32 ListRecipientId { get; set; }
        public Int32 UserId { get; set; }
        public Int32 PermitRequestFormId { get; set; }
        public Int32 ListId { get; set; }
        public String Name { get; set; }
        public String Surname { get; set; }
        public String FixedMobilePhone { get; set; }
        public String Email { get; set; }
        public String TcKimlik { get; set; }
        public String Gender { get; set; }
        public Boolean IsActiveSms { get; set; }
        public Boolean IsActiveMail { get; set; }
        public Boolean IsActiveMms { get; set; }
        public Boolean IsActiveIvr { get; set; }
        public Boolean IsActivePush { get; set; }
        public Boolean IsActiveWhatsapp { get; set; }
        public Boolean IsActiveCallCenter { get; set; }
        /// <summary>
        /// Raw stored value of the permission status. Create and Update send this byte and the
        /// reader fills it, so the database column and the enum share the same numbers.
        /// </summary>
        private byte permissionStatus { get; set; }
        /// <summary>
        /// The getter turns the byte into its decimal text and parses that, so 2 becomes "2" and
        /// then the enum member whose value is 2. Enum.Parse also accepts a number that has no
        /// named member, so an undefined stored value comes back as that number instead of failing.
        /// The setter casts the enum straight to a byte.
        /// </summary>
        public EPermissionStatus PermissionStatus { get{return (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus),this.permissionStatus.ToString());}set{permissionStatus=(byte)value;} }
        public String PermissionDescription { get; set; }
        /// <summary>
        /// Same byte-behind-enum scheme as permissionStatus, used for the KVKK status. A new
        /// instance starts at 0.
        /// </summary>
        private byte kVKKPermissionStatus { get; set; }
        public EKVKKPermissionStatus KVKKPermissionStatus { get{return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus),this.kVKKPermissionStatus.ToString());}set{kVKKPermissionStatus=(byte)value;} }
        public String KVKKPermissionDescription { get; set; }
        public Int32 CreatedBy { get; set; }

        internal Int32 Create()
        {
            // Stored procedure parameters are bound by name, so slot order only matters for
            // paramz[0], whose value is read back after the call.
            System.Data.SqlClient.SqlParameter[] paramz = new System.Data.SqlClient.SqlParameter[22];
            // Output-only, so the procedure supplies the new key and the current ListRecipientId
            // is not used as input.
            paramz[0] = new System.Data.SqlClient.SqlParameter("@ListRecipientId", this.ListRecipientId){Direction = System.Data.ParameterDirection.Output};
            paramz[1] = new System.Data.SqlClient.SqlParameter("@UserId", this.UserId);
            paramz[2] = new System.Data.SqlClient.SqlParameter("@PermitRequestFormId", this.PermitRequestFormId);
            paramz[3] = new System.Data.SqlClient.SqlParameter("@ListId", this.ListId);
            // Null strings are sent as DBNull.Value so the column receives SQL NULL instead of the
            // parameter going unsupplied.
            paramz[4] = new System.Data.SqlClient.SqlParameter("@Name", this.Name==null ? (object)DBNull.Value : this.Name);
            paramz[5] = new System.Data.SqlClient.SqlParameter("@Surname", this.Surname==null ? (object)DBNull.Value : this.Surname);
            paramz[6] = new System.Data.SqlClient.SqlParameter("@FixedMobilePhone", this.FixedMobilePhone==null ? (object)DBNull.Value : this.FixedMobilePhone);
            paramz[7] = new System.Data.SqlClient.SqlParameter("@Email", this.Email==null ? (object)DBNull.Value : this.Email);
            paramz[8] = new System.Data.SqlClient.SqlParameter("@TcKimlik", this.TcKimlik==null ? (object)DBNull.Value : this.TcKimlik);
            paramz[9] = new System.Data.SqlClient.SqlParameter("@Gender", this.Gender==null ? (object)DBNull.Value : this.Gender);
            paramz[10] = new System.Data.SqlClient.SqlParameter("@IsActiveSms", this.IsActiveSms==null ? (object)DBNull.Value : this.IsActiveSms);
            paramz[11] = new System.Data.SqlClient.SqlParameter("@IsActiveMail", this.IsActiveMail==null ? (object)DBNull.Value : this.IsActiveMail);
            paramz[12] = new System.Data.SqlClient.SqlParameter("@IsActiveMms", this.IsActiveMms==null ? (object)DBNull.Value : this.IsActiveMms);
            paramz[13] = new System.Data.SqlClient.SqlParameter("@IsActiveIvr", this.IsActiveIvr==null ? (object)DBNull.Value : this.IsActiveIvr);
            paramz[14] = new System.Data.SqlClient.SqlParameter("@IsActivePush", this.IsActivePush==null ? (object)DBNull.Value : this.IsActivePush);
            paramz[15] = new System.Data.SqlClient.SqlParameter("@IsActiveWhatsapp", this.IsActiveWhatsapp==null ? (object)DBNull.Value : this.IsActiveWhatsapp);
            paramz[16] = new System.Data.SqlClient.SqlParameter("@IsActiveCallCenter", this.IsActiveCallCenter==null ? (object)DBNull.Value : this.IsActiveCallCenter);
            // The private byte is sent, not the enum, so the procedure receives the numeric
            // status.
            paramz[17] = new System.Data.SqlClient.SqlParameter("@PermissionStatus", this.permissionStatus);
            paramz[18] = new System.Data.SqlClient.SqlParameter("@PermissionDescription", this.PermissionDescription==null ? (object)DBNull.Value : this.PermissionDescription);
            paramz[19] = new System.Data.SqlClient.SqlParameter("@KVKKPermissionStatus", this.kVKKPermissionStatus);
            paramz[20] = new System.Data.SqlClient.SqlParameter("@KVKKPermissionDescription", this.KVKKPermissionDescription==null ? (object)DBNull.Value : this.KVKKPermissionDescription);
            // CreatedBy is a plain int, so an unset value goes out as 0.
            paramz[21] = new System.Data.SqlClient.SqlParameter("@CreatedBy", this.CreatedBy);

            int result = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestFormRecipient_Temp_Create", CommandType.StoredProcedure, paramz);
            // The new key can only be read once ExecuteNonQuery has returned. The method returns
            // the helper's result rather than the key.
            this.ListRecipientId = (Int32)paramz[0].Value;
            return result;
        }

        internal void Read(int listRecipientId)
        {
            // Fills this instance through the System database helper. If no row comes back, every
            // property keeps the value it already had.
            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestFormRecipient_Temp_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, 
						new SqlParameter[] { new SqlParameter("@ListRecipientId", listRecipientId) },
                         delegate(SqlDataReader reader)
			{
				// Only the first row is mapped; any further rows are ignored.
				if (reader.Read())
				{
                    _readParametersFromReader(reader, this);
				}
			});
        }

        internal int Update()
        {
            System.Data.SqlClient.SqlParameter[] paramz = new System.Data.SqlClient.SqlParameter[22];
            // ListRecipientId is an ordinary input here, so the instance's current key is what the
            // procedure receives. On an unfilled instance that key is 0.
            paramz[0] = new System.Data.SqlClient.SqlParameter("@ListRecipientId", this.ListRecipientId);
            paramz[1] = new System.Data.SqlClient.SqlParameter("@UserId", this.UserId);
            paramz[2] = new System.Data.SqlClient.SqlParameter("@PermitRequestFormId", this.PermitRequestFormId);
            paramz[3] = new System.Data.SqlClient.SqlParameter("@ListId", this.ListId);
            paramz[4] = new System.Data.SqlClient.SqlParameter("@Name", this.Name==null ? (object)DBNull.Value : this.Name);
            paramz[5] = new System.Data.SqlClient.SqlParameter("@Surname", this.Surname==null ? (object)DBNull.Value : this.Surname);
            paramz[6] = new System.Data.SqlClient.SqlParameter("@FixedMobilePhone", this.FixedMobilePhone==null ? (object)DBNull.Value : this.FixedMobilePhone);
            paramz[7] = new System.Data.SqlClient.SqlParameter("@Email", this.Email==null ? (object)DBNull.Value : this.Email);
            paramz[8] = new System.Data.SqlClient.SqlParameter("@TcKimlik", this.TcKimlik==null ? (object)DBNull.Value : this.TcKimlik);
            paramz[9] = new System.Data.SqlClient.SqlParameter("@Gender", this.Gender==null ? (object)DBNull.Value : this.Gender);
            paramz[10] = new System.Data.SqlClient.SqlParameter("@IsActiveSms", this.IsActiveSms==null ? (object)DBNull.Value : this.IsActiveSms);
            paramz[11] = new System.Data.SqlClient.SqlParameter("@IsActiveMail", this.IsActiveMail==null ? (object)DBNull.Value : this.IsActiveMail);
            paramz[12] = new System.Data.SqlClient.SqlParameter("@IsActiveMms", this.IsActiveMms==null ? (object)DBNull.Value : this.IsActiveMms);
            paramz[13] = new System.Data.SqlClient.SqlParameter("@IsActiveIvr", this.IsActiveIvr==null ? (object)DBNull.Value : this.IsActiveIvr);
            paramz[14] = new System.Data.SqlClient.SqlParameter("@IsActivePush", this.IsActivePush==null ? (object)DBNull.Value : this.IsActivePush);
            paramz[15] = new System.Data.SqlClient.SqlParameter("@IsActiveWhatsapp", this.IsActiveWhatsapp==null ? (object)DBNull.Value : this.IsActiveWhatsapp);
            paramz[16] = new System.Data.SqlClient.SqlParameter("@IsActiveCallCenter", this.IsActiveCallCenter==null ? (object)DBNull.Value : this.IsActiveCallCenter);
            paramz[17] = new System.Data.SqlClient.SqlParameter("@PermissionStatus", this.permissionStatus);
            paramz[18] = new System.Data.SqlClient.SqlParameter("@PermissionDescription", this.PermissionDescription==null ? (object)DBNull.Value : this.PermissionDescription);
            paramz[19] = new System.Data.SqlClient.SqlParameter("@KVKKPermissionStatus", this.kVKKPermissionStatus);
            paramz[20] = new System.Data.SqlClient.SqlParameter("@KVKKPermissionDescription", this.KVKKPermissionDescription==null ? (object)DBNull.Value : this.KVKKPermissionDescription);
            paramz[21] = new System.Data.SqlClient.SqlParameter("@CreatedBy", this.CreatedBy);

            int result = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestFormRecipient_Temp_Update", CommandType.StoredProcedure, paramz);
            // paramz[0] is an input parameter, so this assigns back the same value that was sent.
            this.ListRecipientId = (Int32)paramz[0].Value;
            return result;
        }


        /// <summary>
        /// Fills the recipient instance from the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="instance">The instance to fill.</param>
        private static void _readParametersFromReader(SqlDataReader reader, PermitRequestFormRecipient_Temp instance)
        {
            // NULL columns map to 0, false or "", so after a read a null string cannot be told
            // from an empty one; the two descriptions keep NULL as null.
            instance.ListRecipientId = reader["ListRecipientId"] == DBNull.Value ? (Int32)0 : (Int32)reader["ListRecipientId"];
            instance.UserId = reader["UserId"] == DBNull.Value ? (Int32)0 : (Int32)reader["UserId"];
            instance.PermitRequestFormId = reader["PermitRequestFormId"] == DBNull.Value ? (Int32)0 : (Int32)reader["PermitRequestFormId"];
            instance.ListId = reader["ListId"] == DBNull.Value ? (Int32)0 : (Int32)reader["ListId"];
            instance.Name = reader["Name"] == DBNull.Value ? "" : (String)reader["Name"];
            instance.Surname = reader["Surname"] == DBNull.Value ? "" : (String)reader["Surname"];
            instance.FixedMobilePhone = reader["FixedMobilePhone"] == DBNull.Value ? "" : (String)reader["FixedMobilePhone"];
            instance.Email = reader["Email"] == DBNull.Value ? "" : (String)reader["Email"];
            instance.TcKimlik = reader["TcKimlik"] == DBNull.Value ? "" : (String)reader["TcKimlik"];
            instance.Gender = reader["Gender"] == DBNull.Value ? "" : (String)reader["Gender"];
            // A NULL flag reads as false, so it cannot be told apart from a stored false.
            instance.IsActiveSms = reader["IsActiveSms"] == DBNull.Value ? false : (Boolean)reader["IsActiveSms"];
            instance.IsActiveMail = reader["IsActiveMail"] == DBNull.Value ? false : (Boolean)reader["IsActiveMail"];
            instance.IsActiveMms = reader["IsActiveMms"] == DBNull.Value ? false : (Boolean)reader["IsActiveMms"];
            instance.IsActiveIvr = reader["IsActiveIvr"] == DBNull.Value ? false : (Boolean)reader["IsActiveIvr"];
            instance.IsActivePush = reader["IsActivePush"] == DBNull.Value ? false : (Boolean)reader["IsActivePush"];
            instance.IsActiveWhatsapp = reader["IsActiveWhatsapp"] == DBNull.Value ? false : (Boolean)reader["IsActiveWhatsapp"];
            instance.IsActiveCallCenter = reader["IsActiveCallCenter"] == DBNull.Value ? false : (Boolean)reader["IsActiveCallCenter"];
			// The unboxing cast only succeeds if the column arrives as a byte. NULL gives 0, which
			// the enum getters then parse as the member whose value is 0.
			instance.permissionStatus = reader["PermissionStatus"] == DBNull.Value ? (Byte)0 : (Byte)reader["PermissionStatus"];
            instance.kVKKPermissionStatus = reader["KVKKPermissionStatus"] == DBNull.Value ? (Byte)0 : (Byte)reader["KVKKPermissionStatus"];
            instance.PermissionDescription = reader["PermissionDescription"] == DBNull.Value ? null : (String)reader["PermissionDescription"];
            instance.KVKKPermissionDescription = reader["KVKKPermissionDescription"] == DBNull.Value ? null : (String)reader["KVKKPermissionDescription"];
            // A NULL creator reads as 0, the same value an unset CreatedBy is sent as by Create
            // and Update.
            instance.CreatedBy = reader["CreatedBy"] == DBNull.Value ? (Int32)0 : (Int32)reader["CreatedBy"];
        }

        ///
        /// Reads a record by FixedMobilePhone And PermitRequestFormId
        ///
        public static PermitRequestFormRecipient_Temp ReadByFixedMobilePhoneAndPermitRequestFormId(int permitRequestFormId, string fixedMobilePhone)
        {
            // Always returns an instance, never null. On a miss it keeps its defaults: 0 ids, null
            // strings and false flags. A row that is read turns NULL strings into empty ones
            // instead, so a null Name is a sign that no row was found.
            PermitRequestFormRecipient_Temp result = new PermitRequestFormRecipient_Temp();
            
            // Only the first matching row is mapped, so duplicates for the same phone and form go
            // unseen here.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@PermitRequestFormId", permitRequestFormId), new SqlParameter("@FixedMobilePhone", fixedMobilePhone) }, delegate(SqlDataReader reader) { if (reader.Read()) { _readParametersFromReader(reader, result); } });

            return result;
        }

        ///
        /// Reads a record by FixedMobilePhone And PermitRequestFormId And ListId
        ///
        public static PermitRequestFormRecipient_Temp ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId(int permitRequestFormId, string fixedMobilePhone, int listId)
        {
            // Behaves like the two-key lookup: first row only, and a default instance when nothing
            // matches. ListId is sent as a third key.
            PermitRequestFormRecipient_Temp result = new PermitRequestFormRecipient_Temp();
            
            MainSystem.Context.Databases.AddressBook.ExecuteReader("PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@PermitRequestFormId", permitRequestFormId), new SqlParameter("@FixedMobilePhone", fixedMobilePhone), new SqlParameter("@ListId", listId) }, delegate(SqlDataReader reader) { if (reader.Read()) { _readParametersFromReader(reader, result); } });

            return result;
        }

        ///
        /// Reads a record by PermitRequestFormId And ListId
        ///
        public static PermitRequestFormRecipient_Temp ReadByPermitRequestFormIdAndListId(int permitRequestFormId, int listId)
        {
            PermitRequestFormRecipient_Temp result = new PermitRequestFormRecipient_Temp();
            
            // Without a phone number this can match several recipients, but only the first
            // returned row fills the result.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@PermitRequestFormId", permitRequestFormId), new SqlParameter("@ListId", listId) }, delegate(SqlDataReader reader) { if (reader.Read()) { _readParametersFromReader(reader, result); } });

            return result;
        }

        ///
        /// Reads a record by PermitRequestFormId And ListId And ListRecipientId
        ///
        public static PermitRequestFormRecipient_Temp ReadByPermitRequestFormIdAndListIdAndListRecipientId(int permitRequestFormId, int listId, int listRecipientId)
        {
            PermitRequestFormRecipient_Temp result = new PermitRequestFormRecipient_Temp();
            
            // A miss still yields a fresh instance whose ListRecipientId is 0, not the id that was
            // asked for.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@PermitRequestFormId", permitRequestFormId), new SqlParameter("@ListId", listId), new SqlParameter("@ListRecipientId", listRecipientId) }, delegate(SqlDataReader reader) { if (reader.Read()) { _readParametersFromReader(reader, result); } });

            return result;
        }
    }
}
