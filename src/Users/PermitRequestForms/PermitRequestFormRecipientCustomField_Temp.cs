/*
 * Stores and loads custom field values of a list recipient in the AddressBook database. Create
 * inserts one value through a stored procedure and copies the generated IdenticalId back.
 * ReadByListRecipientId builds a list with one instance per returned row, and
 * DeleteByListRecipientId removes those rows by recipient. GetCustomField reuses the same type to
 * carry a field definition read with plain SQL text rather than a recipient's value.
 */
namespace SMSCenter.Users.PermitRequestForms
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using SMSCenter.SystemClasses;
    using SMSCenter.SystemClasses.Services;
	using SMSCenter.Utils;

    ///
    /// Custom Values of Recipient of Permit Request Form.(TEMP)
    ///
    [Serializable]
    public class PermitRequestFormRecipientCustomField_Temp
    {
        public Int32 IdenticalId { get; set; }
        public Int32 CustomFieldId { get; set; }
        public Int32 ListRecipientId { get; set; }
        public Int32 ListId { get; set; }
        public String CustomFieldValue { get; set; }

        internal Int32 Create()
        {
            // Stored procedure parameters are bound by name, so array order only matters for the
            // first slot, which is read back after the call.
            System.Data.SqlClient.SqlParameter[] paramz = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@IdenticalId", this.IdenticalId){Direction = System.Data.ParameterDirection.Output}, 
                new System.Data.SqlClient.SqlParameter("@CustomFieldId", this.CustomFieldId), 
                new System.Data.SqlClient.SqlParameter("@ListRecipientId", this.ListRecipientId), 
                new System.Data.SqlClient.SqlParameter("@ListId", this.ListId), 
                new System.Data.SqlClient.SqlParameter("@CustomFieldValue", this.CustomFieldValue)
            };

            int result = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestFormRecipientCustomField_Temp_Create", CommandType.StoredProcedure, paramz);
            // The generated key is readable only once the call has returned. The method returns
            // the helper's result rather than the key.
            this.IdenticalId = (Int32)paramz[0].Value;
            return result;
        }


        private static void _readParametersFromReader(SqlDataReader reader, PermitRequestFormRecipientCustomField_Temp instance)
        {
            // NULL integer columns become 0 and a NULL value becomes an empty string, so a value
            // read back is never null.
            instance.IdenticalId = reader["IdenticalId"] == DBNull.Value ? (Int32)0 : (Int32)reader["IdenticalId"];
            instance.CustomFieldId = reader["CustomFieldId"] == DBNull.Value ? (Int32)0 : (Int32)reader["CustomFieldId"];
            instance.ListId = reader["ListId"] == DBNull.Value ? (Int32)0 : (Int32)reader["ListId"];
            instance.CustomFieldValue = reader["CustomFieldValue"] == DBNull.Value ? "" : (String)reader["CustomFieldValue"];
            instance.ListRecipientId = reader["ListRecipientId"] == DBNull.Value ? (Int32)0 : (Int32)reader["ListRecipientId"];
        }

        public static List<PermitRequestFormRecipientCustomField_Temp> ReadByListRecipientId(int listRecipientId)
        {
            // Each row gets its own new instance. When nothing matches, the result is an empty
            // list, never null.
            List<PermitRequestFormRecipientCustomField_Temp> result = new List<PermitRequestFormRecipientCustomField_Temp>();
            
            MainSystem.Context.Databases.AddressBook.ExecuteReader("PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@ListRecipientId", listRecipientId) }, delegate(SqlDataReader reader) { while (reader.Read()){ PermitRequestFormRecipientCustomField_Temp model = new PermitRequestFormRecipientCustomField_Temp(); _readParametersFromReader(reader, model); result.Add(model); } });

            return result;
        }

        ///
        /// Deletes the custom field values of a list recipient.
        ///

        public static int DeleteByListRecipientId(int listRecipientId)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestFormRecipientCustomField_Temp_DeleteByListRecipientId", CommandType.StoredProcedure, new SqlParameter("@ListRecipientId", listRecipientId));
        }

        public static PermitRequestFormRecipientCustomField_Temp GetCustomField(int fieldId)
        {
            PermitRequestFormRecipientCustomField_Temp result = new PermitRequestFormRecipientCustomField_Temp();

            // Queries AddressListCustomField with SQL text instead of a stored procedure. The id
            // still travels as a parameter, not inside the string.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("Select * From AddressListCustomField where CustomFieldId = @CustomFieldId", CommandType.Text, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@CustomFieldId", fieldId) }, delegate(SqlDataReader reader)
            {
                while (reader.Read())
                {
                    result.CustomFieldId = reader["CustomFieldId"] == DBNull.Value ? (Int32)0 : (Int32)reader["CustomFieldId"];
                    result.ListId = reader["ListId"] == DBNull.Value ? (Int32)0 : (Int32)reader["ListId"];
                    // The field's FieldName is put into CustomFieldValue, while IdenticalId and
                    // ListRecipientId stay 0. If several rows match, the last row's values remain;
                    // with none, every property keeps its default.
                    result.CustomFieldValue = reader["FieldName"] == DBNull.Value ? "" : (String)reader["FieldName"];
                }
            });

            return result;
        }

    }
}
