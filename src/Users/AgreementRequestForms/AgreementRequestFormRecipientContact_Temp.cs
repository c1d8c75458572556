/*
 * Stores one temporary address record (city id, district id and full address) for a list
 * recipient, and moves it to and from the AddressBook database through stored procedures. Create
 * sends the current property values and writes the generated key back into Id.
 * ReadByListRecipientId builds a fresh instance and fills it through the shared row mapper.
 * DeleteByListRecipientId removes rows by the same recipient key and returns the count that
 * ExecuteNonQuery reports.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.AgreementRequestForms
{
    /// <summary>
    /// Kullanıcı artırma izin talebi cokadan bilgileri tutması gereken sınıf.
    /// </summary>
    [Serializable]
    public class AgreementRequestFormRecipientContact_Temp
    {
        /// <summary>
        /// id'si
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// listedeki kayıt id'si
        /// </summary>
        public int ListRecipientId
        {
            get;
            set;
        }

        /// <summary>
        /// Cok ID'si
        /// </summary>
        public int CityId
        {
            get;
            set;
        }

        /// <summary>
        /// Cokbin ID'si
        /// </summary>
        public int DistrictId
        {
            get;
            set;
        }

        /// <summary>
        /// Cok Bin Full adresi
        /// </summary>
        public string FullAddress
        {
            get;
            set;
        }

        internal int Create()
        {
            // The @Id parameter is output only, so the value passed in is ignored and the
            // procedure returns the new key in it. A null FullAddress is sent as DBNull, so it is
            // stored as SQL NULL.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", Id) { Direction = System.Data.ParameterDirection.Output },
                new SqlParameter("@ListRecipientId", ListRecipientId),
                new SqlParameter("@CityId", CityId),
                new SqlParameter("@DistrictId", DistrictId),
                new SqlParameter("@FullAddress", FullAddress ?? (object)DBNull.Value)
            };

            int res = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestFormRecipientContact_Temp_Create", System.Data.CommandType.StoredProcedure, parameters);
            // This must run after the call. Index 0 has to stay the @Id entry for the key to be
            // read back.
            Id = (int)parameters[0].Value;
            return res;
        }

        static void _readParametersFromReader(SqlDataReader reader, AgreementRequestFormRecipientContact_Temp instance)
        {
            // Null columns become 0 for the numbers and an empty string for FullAddress, so a row
            // read from the database never leaves the address null.
            instance.Id = reader["Id"] == DBNull.Value ? (int)0 : (int)reader["Id"];
            instance.ListRecipientId = reader["ListRecipientId"] == DBNull.Value ? (int)0 : (int)reader["ListRecipientId"];
            instance.CityId = reader["CityId"] == DBNull.Value ? (int)0 : (int)reader["CityId"];
            instance.DistrictId = reader["DistrictId"] == DBNull.Value ? (int)0 : (int)reader["DistrictId"];
            instance.FullAddress = reader["FullAddress"] == DBNull.Value ? "" : (string)reader["FullAddress"];
        }

        /// <summary>
        /// Liste Id'sine göre giderek bize girdiler sonuçları ile bize getiriyor.
        /// </summary>
        /// <param name="listRecipientId"></param>
        /// <returns></returns>
        public static AgreementRequestFormRecipientContact_Temp ReadByListRecipientId(int listRecipientId)
        {
            AgreementRequestFormRecipientContact_Temp instance = new AgreementRequestFormRecipientContact_Temp();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AgreementRequestFormRecipientContact_Temp_ReadByListRecipientId", System.Data.CommandType.StoredProcedure,
                System.Data.CommandBehavior.CloseConnection, new SqlParameter[]
                {
                    new SqlParameter("@ListRecipientId", listRecipientId)
                }, reader =>
                {
                    // Each row overwrites the same instance, so if several rows match, the last
                    // one wins. If none match, the fresh instance comes back with Id 0 and
                    // FullAddress null.
                    while (reader.Read())
                        _readParametersFromReader(reader, instance);
                });

            return instance;
        }

        /// <summary>
        /// Göndren numara 
        /// liste ıd
        /// listedeki kayıt id'sine göre silme işlemi yapıyor
        /// </summary>
        /// <param name="listRecipientId"></param>
        public static int DeleteByListRecipientId(int listRecipientId)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestFormRecipientContact_Temp_DeleteByListRecipientId", System.Data.CommandType.StoredProcedure,
                new SqlParameter[]
                {
                    new SqlParameter("@ListRecipientId", listRecipientId)
                });
        }
    }
}
