/*
 * Keeps per-user, per-list recipient settings made of boolean field flags and two custom field id
 * strings, and moves them to and from the AddressBook database through stored procedures.
 * AddParameters builds the parameter set for each operation. The private ReadParametersFromReader
 * fills an instance from the first returned row for both Read and ReadByUserId. Rows are addressed
 * either by AddressListRecipientConfigID or by the UserId and ListId pair, and GetList returns
 * matching rows as a DataTable instead of instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMFNET.CommonLibrary;
using CMFNET.CommonLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using SMSCenter.SystemClasses.Address;

namespace SMSCenter.SystemClasses.Address {
	[Serializable]
    public class AddressListRecipientConfig{
        public int AddressListRecipientConfigID;
        public int UserId;
        public int ListId;
        public bool Name;
        public bool Surname;
        public bool FixedMobilePhone;
        public bool Email;
        public bool TcKimlik;
        public bool VergiNo;
        public bool Birthdate;
        /// <summary>
        /// A null here is sent as DBNull on write, but a NULL column is read back as an empty
        /// string, so null does not survive a save and reload.
        /// </summary>
        public string CustomFieldIds;
        public string CustomFieldIdsHidden;
		
		/// <summary>
		/// Read yields only the id, while Update yields the id followed by every field. There is no
		/// separate Create mode: Create reuses the Update set, so the id is sent to the create
		/// procedure as well.
		/// </summary>
		public List<SqlParameter> AddParameters(DalAddParameters addParam) {
			List<SqlParameter> _pars = new List<SqlParameter>();
			
			if (addParam == DalAddParameters.Update || addParam == DalAddParameters.Read) {
				_pars.Add(new SqlParameter("@AddressListRecipientConfigID", AddressListRecipientConfigID) { Direction = ParameterDirection.Input });
			}
			
			if (addParam == DalAddParameters.Update) {
                _pars.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                _pars.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
 				_pars.Add(new SqlParameter("@Name", Name){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@Surname", Surname){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@FixedMobilePhone", FixedMobilePhone){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@Email", Email){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@TcKimlik", TcKimlik){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@VergiNo", VergiNo){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@Birthdate", Birthdate){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@CustomFieldIds", (CustomFieldIds != null ? CustomFieldIds : (object)DBNull.Value)){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@CustomFieldIdsHidden", (CustomFieldIdsHidden != null ? CustomFieldIdsHidden : (object)DBNull.Value)){ Direction = ParameterDirection.Input} );
			}
			
			return _pars;
		}
		
		
		/// <summary>
		/// Fills every field of the instance from the current row.
		/// </summary>
		private static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientConfig instance) {
			// NULL ids become 0, NULL flags become false and NULL strings become empty. The flags
			// are unboxed as bool, so those columns must come back as bit.
			instance.AddressListRecipientConfigID = (_reader["AddressListRecipientConfigID"] == DBNull.Value) ? 0 : (int)_reader["AddressListRecipientConfigID"];
			instance.UserId = (_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"];
			instance.ListId = (_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"];
			instance.Name = (_reader["Name"] != DBNull.Value && (bool)_reader["Name"]);
			instance.Surname = (_reader["Surname"] != DBNull.Value && (bool)_reader["Surname"]);
			instance.FixedMobilePhone = (_reader["FixedMobilePhone"] != DBNull.Value && (bool)_reader["FixedMobilePhone"]);
			instance.Email = (_reader["Email"] != DBNull.Value && (bool)_reader["Email"]);
			instance.TcKimlik = (_reader["TcKimlik"] != DBNull.Value && (bool)_reader["TcKimlik"]);
			instance.VergiNo = (_reader["VergiNo"] != DBNull.Value && (bool)_reader["VergiNo"]);
			instance.Birthdate = (_reader["Birthdate"] != DBNull.Value && (bool)_reader["Birthdate"]);
			instance.CustomFieldIds = (_reader["CustomFieldIds"] == DBNull.Value) ? "" : (string)_reader["CustomFieldIds"];
			instance.CustomFieldIdsHidden = (_reader["CustomFieldIdsHidden"] == DBNull.Value) ? "" : (string)_reader["CustomFieldIdsHidden"];
		}
		
		private void ReadParametersFromReader(SqlDataReader _reader) {
			ReadParametersFromReader(_reader, this);
		}
		
		/// <summary>
		/// Returns the rows-affected count and does not read any generated id back into
		/// AddressListRecipientConfigID.
		/// </summary>
		public int Create() {
			List<SqlParameter> _pars = AddParameters(DalAddParameters.Update);
			return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientConfig_Create", CommandType.StoredProcedure, _pars.ToArray());
		}
		
		public void Read(int addressListRecipientConfigID) {
			AddressListRecipientConfigID = addressListRecipientConfigID;
			Read();
		}
		
		/// <summary>
		/// Only the first row is copied, and with no row the instance keeps its current field
		/// values.
		/// </summary>
		public void Read() {
			List<SqlParameter> _pars = AddParameters(DalAddParameters.Read);
			MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipientConfig_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _pars.ToArray(), delegate(SqlDataReader _reader) { if (_reader.Read()) { ReadParametersFromReader(_reader); } });
		}

        /// <summary>
        /// Looks the record up by user and list instead of by id. The id loaded from the matching
        /// row can then drive Update or Delete.
        /// </summary>
        public void ReadByUserId(int userId, int listId)
        {
            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            _pars.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipientConfig_ReadByUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _pars.ToArray(), delegate(SqlDataReader _reader) { if (_reader.Read()) { ReadParametersFromReader(_reader); } });
        }

        public int Delete(int addressListRecipientConfigID)
        {
            AddressListRecipientConfigID = addressListRecipientConfigID;
            return Delete();
        }
		
		/// <summary>
		/// Uses the Read parameter set because deletion needs nothing but the id.
		/// </summary>
		public int Delete() {
			List<SqlParameter> _pars = AddParameters(DalAddParameters.Read);
			return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientConfig_Delete", CommandType.StoredProcedure, _pars.ToArray());
		}

        /// <summary>
        /// Removes by the user and list pair and returns the rows-affected count from the
        /// procedure.
        /// </summary>
        public int DeleteByUserId(int userId, int listId)
        {
            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            _pars.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientConfig_DeleteByUser", CommandType.StoredProcedure, _pars.ToArray());
        }

        public int Update() {
			List<SqlParameter> _pars = AddParameters(DalAddParameters.Update);
			return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientConfig_Update", CommandType.StoredProcedure, _pars.ToArray());
		}


        /// <summary>
        /// Returns an untyped DataTable, so its column names are whatever the procedure's result
        /// set provides.
        /// </summary>
        public static System.Data.DataTable GetList(int userId, int listId)
        {
            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            _pars.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });

            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressListRecipientConfig_GetList", CommandType.StoredProcedure, _pars.ToArray());
        }
    }
}
