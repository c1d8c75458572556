/*
 * Stores and loads one contact address row tied to a list recipient through three AddressBook
 * stored procedures. Create sends the properties and copies the generated key back into Id.
 * ReadByListRecipientId fills a single instance from whatever rows come back, and
 * DeleteByListRecipientId removes rows by the same recipient key.
 */
namespace SMSCenter.Users.PermitRequestForms
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using SMSCenter.SystemClasses;
    using SMSCenter.SystemClasses.Services;
	using SMSCenter.Utils;

    ///
    /// Contact of Recipient of Permit Request Form Wizard..(TEMP)
    ///
    [Serializable]
    public class PermitRequestFormRecipientContact_Temp
    {
        public Int32 Id { get; set; }
        public Int32 ListRecipientId { get; set; }
        public Int32 CityId { get; set; }
        public Int32 DistrictId { get; set; }
        public String FullAddress { get; set; }

        internal Int32 Create()
        {
            SqlParameter[] paramz = new SqlParameter[5];
            // Id is an output-only parameter, so its current value is not used as input. Only the
            // value the procedure sets is read back below.
            paramz[0] = new SqlParameter("@Id", this.Id){Direction = ParameterDirection.Output};
            paramz[1] = new SqlParameter("@ListRecipientId", this.ListRecipientId);
            paramz[2] = new SqlParameter("@CityId", this.CityId);
            paramz[3] = new SqlParameter("@DistrictId", this.DistrictId);
            // A null FullAddress is sent as DBNull.Value so the column gets SQL NULL, because a
            // parameter whose Value is plain null is not supplied at all.
            paramz[4] = new SqlParameter("@FullAddress", this.FullAddress==null ? (object)DBNull.Value : this.FullAddress);

            int result = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestFormRecipientContact_Temp_Create", CommandType.StoredProcedure, paramz);
            // The output value can only be read after ExecuteNonQuery returns. The method returns
            // the helper's result, not the new Id.
            this.Id = (Int32)paramz[0].Value;
            return result;
        }


        private static void _readParametersFromReader(SqlDataReader reader, PermitRequestFormRecipientContact_Temp instance)
        {
            instance.Id = reader["Id"] == DBNull.Value ? (Int32)0 : (Int32)reader["Id"];
            instance.ListRecipientId = reader["ListRecipientId"] == DBNull.Value ? (Int32)0 : (Int32)reader["ListRecipientId"];
            instance.CityId = reader["CityId"] == DBNull.Value ? (Int32)0 : (Int32)reader["CityId"];
            instance.DistrictId = reader["DistrictId"] == DBNull.Value ? (Int32)0 : (Int32)reader["DistrictId"];
            instance.FullAddress = reader["FullAddress"] == DBNull.Value ? "" : (String)reader["FullAddress"];
        }

        public static PermitRequestFormRecipientContact_Temp ReadByListRecipientId(int listRecipientId)
        {
            PermitRequestFormRecipientContact_Temp result = new PermitRequestFormRecipientContact_Temp();
            
            // Every row overwrites the same instance, so with several rows the last one wins. With
            // no rows a fresh instance is returned, with Id 0 and a null FullAddress, rather than
            // null.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("PermitRequestFormRecipientContact_Temp_ReadByListRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@ListRecipientId", listRecipientId) }, delegate(SqlDataReader reader) { while (reader.Read()) { _readParametersFromReader(reader, result); } });

            return result;
        }

        ///
        /// Deletes the contacts of a list recipient.
        ///

        public static int DeleteByListRecipientId(int listRecipientId)
        {
            // Returns whatever the ExecuteNonQuery helper reports for the delete.
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("PermitRequestFormRecipientContact_Temp_DeleteByListRecipientId", CommandType.StoredProcedure, new SqlParameter("@ListRecipientId", listRecipientId));
        }

    }
}
