/*
 * Keeps contact address rows (city, district and free-text address) tied to list recipients in the
 * AddressListRecipientContact table, using inline SQL rather than stored procedures. AddParameters
 * supplies the parameter sets, and the private ReadParametersFromReader fills an instance from a
 * row. Create, Read and Delete work by Id. UpdateValues and GetByListRecipientId work by
 * ListRecipientId instead, and UpdateValues inserts a row first when none exists so its update has
 * something to change.
 */
using CMFNET.CommonLibrary;
using CMFNET.CommonLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace SMSCenter.SystemClasses.Address
{
    [Serializable]
    public class AddressListRecipientContact
    {
        public int Id { get; set; }
        public int ListRecipientId { get; set; }
        public int CityId { get; set; }
        public int DistrictId { get; set; }
        public string FullAddress { get; set; }


        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _pars = new List<SqlParameter>();

            if (addParam == DalAddParameters.Update || addParam == DalAddParameters.Read)
            {
                _pars.Add(new SqlParameter("@Id", Id) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.Update)
            {
                _pars.Add(new SqlParameter("@ListRecipientId", ListRecipientId) { Direction = ParameterDirection.Input });
                _pars.Add(new SqlParameter("@CityId", CityId) { Direction = ParameterDirection.Input });
                _pars.Add(new SqlParameter("@DistrictId", DistrictId) { Direction = ParameterDirection.Input });
                // A null FullAddress is sent as DBNull, matching the DBNull handling in the config class.
                _pars.Add(new SqlParameter("@FullAddress", (object)FullAddress ?? DBNull.Value) { Direction = ParameterDirection.Input });
            }
            return _pars;
        }


        /// <summary>
        /// NULL ids become 0 and a NULL FullAddress becomes an empty string, so a null written by
        /// UpdateValues reads back as "".
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientContact instance)
        {
            instance.Id = (_reader["Id"] == DBNull.Value) ? 0 : (int)_reader["Id"];
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value) ? 0 : (int)_reader["ListRecipientId"];
            instance.CityId = (_reader["CityId"] == DBNull.Value) ? 0 : (int)_reader["CityId"];
            instance.DistrictId = (_reader["DistrictId"] == DBNull.Value) ? 0 : (int)_reader["DistrictId"];
            instance.FullAddress = (_reader["FullAddress"] == DBNull.Value) ? "" : (string)_reader["FullAddress"];
        }

        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// Id is not filled in after the insert; GetByListRecipientId loads the stored row together
        /// with its Id.
        /// </summary>
        public int Create()
        {
            List<SqlParameter> _pars = AddParameters(DalAddParameters.Update);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("INSERT INTO AddressListRecipientContact (ListRecipientId ,CityId, DistrictId, FullAddress) VALUES (@ListRecipientId, @CityId, @DistrictId, @FullAddress)", CommandType.Text, _pars.ToArray());
        }

        public void Read(int id)
        {
            Id = id;
            Read();
        }

        /// <summary>
        /// SELECT * means columns are matched by name. Only the first row is copied, and with no
        /// row the instance is left unchanged.
        /// </summary>
        public void Read()
        {
            List<SqlParameter> _pars = AddParameters(DalAddParameters.Read);
            MainSystem.Context.Databases.AddressBook.ExecuteReader("SELECT * FROM AddressListRecipientContact WHERE Id = @Id", CommandType.Text, CommandBehavior.CloseConnection, _pars.ToArray(), delegate (SqlDataReader _reader) { if (_reader.Read()) { ReadParametersFromReader(_reader); } });
        }

        public int Delete(int id)
        {
            Id = id;
            return Delete();
        }

        public int Delete()
        {
            List<SqlParameter> _pars = AddParameters(DalAddParameters.Read);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("DELETE FROM AddressListRecipientContact where Id = @Id", CommandType.Text, _pars.ToArray());
        }

        /// <summary>
        /// Removes every contact row of that recipient, not just one.
        /// </summary>
        public int DeleteByListRecipientId(int listRecipientId)
        {
            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("DELETE FROM AddressListRecipientContact where ListRecipientId = @ListRecipientId", CommandType.Text, _pars.ToArray());
        }

        public int UpdateValues(int listRecipientId, int cityId, int districtId, string fullAddress)
        {
            ListRecipientId = listRecipientId;
            CityId = cityId;
            DistrictId = districtId;
            FullAddress = fullAddress;
            return UpdateValues();
        }

        /// <summary>
        /// Acts as an upsert keyed on ListRecipientId. When no row exists, one is inserted with
        /// only ListRecipientId set, then the UPDATE writes the other columns on every row of that
        /// recipient. Id is neither sent nor used. The returned count can cover both statements,
        /// for example 2 for a new recipient.
        /// </summary>
        public int UpdateValues()
        {

            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@ListRecipientId", ListRecipientId) { Direction = ParameterDirection.Input });
            _pars.Add(new SqlParameter("@CityId", CityId) { Direction = ParameterDirection.Input });
            _pars.Add(new SqlParameter("@DistrictId", DistrictId) { Direction = ParameterDirection.Input });
            _pars.Add(new SqlParameter("@FullAddress", (object)FullAddress ?? DBNull.Value) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery(@"DECLARE @C int
                    SELECT @C = COUNT(0) from AddressListRecipientContact WHERE ListRecipientId = @ListRecipientId 
                    IF(@C = 0)
                    BEGIN
                        INSERT INTO AddressListRecipientContact ([ListRecipientId])
                        VALUES(@ListRecipientId)
                    END
                 UPDATE AddressListRecipientContact SET CityId = @CityId, DistrictId = @DistrictId, FullAddress = @FullAddress where ListRecipientId = @ListRecipientId ", CommandType.Text, _pars.ToArray());
        }

        /// <summary>
        /// Always returns an instance. When no row matches, its Id is 0 and its other properties
        /// keep their defaults, so testing Id detects a miss.
        /// </summary>
        public static AddressListRecipientContact GetByListRecipientId(int listRecipientId)
        {
            AddressListRecipientContact _rec = new AddressListRecipientContact();
            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("SELECT * FROM AddressListRecipientContact WHERE ListRecipientId = @ListRecipientId", CommandType.Text, CommandBehavior.CloseConnection, _pars.ToArray(), delegate (SqlDataReader _reader) { if (_reader.Read()) { ReadParametersFromReader(_reader, _rec); } });
            return _rec;
        }
    }
}
