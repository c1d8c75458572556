/*
 * Stores and loads permission activation history records for address lists through stored
 * procedures on the AddressBook database. An instance holds one record. AddParameters builds the
 * SqlParameter list for Create, Read or Update, and the static ReadParametersFromReader copies a
 * result row into an instance; both Read and GetListByListId rely on it. Status and source are
 * kept as raw bytes and exposed as enums through properties. The static activation calls stamp the
 * current time, run a bulk procedure and return the count it reports through an output parameter,
 * while GetCountMontly returns a per-user scalar count.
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
	public class AddressListPermissionActivationHistory {
        public int ActivationId;
        public int ListId;
        public int UserId;
        /// <summary>
        /// These hold the tinyint values as stored. AddParameters sends them as they are, and
        /// ReadParametersFromReader fills them directly, bypassing the enum properties.
        /// </summary>
        private byte permissionStatus;
        private byte permissionSource;
        public string Description;
        public DateTime ProcessDate;

        /// <summary>
        /// The getter converts the stored byte through its decimal string. Enum.Parse accepts
        /// numeric strings, so a byte with no named member, such as 9, still yields the enum value
        /// 9. The setter casts to byte, so only enum values from 0 to 255 keep their meaning.
        /// </summary>
        public EPermissionStatus PermissionStatus {
            get { return (EPermissionStatus)(Enum.Parse(typeof(EPermissionStatus), permissionStatus.ToString())); }
            set { permissionStatus = (byte)value; }
        }
        public EPermissionSource PermissionSource {
            get { return (EPermissionSource)(Enum.Parse(typeof(EPermissionSource), permissionSource.ToString())); }
            set { permissionSource = (byte)value; }
        }

        public List<SqlParameter> AddParameters(DalAddParameters addParam) {
			List<SqlParameter> _pars = new List<SqlParameter>();
			
			if (addParam == DalAddParameters.Create) {
                _pars.Add(new SqlParameter("@ActivationId", ActivationId) { Direction = ParameterDirection.InputOutput });
			} else if (addParam == DalAddParameters.Update || addParam == DalAddParameters.Read) {
                _pars.Add(new SqlParameter("@ActivationId", ActivationId) { Direction = ParameterDirection.Input });
			}
			
			if (addParam == DalAddParameters.Update || addParam == DalAddParameters.Create) {
 				_pars.Add(new SqlParameter("@ListId", ListId){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@UserId", UserId){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@PermissionStatus", permissionStatus){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@PermissionSource", permissionSource){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@Description", Description){ Direction = ParameterDirection.Input} );
				_pars.Add(new SqlParameter("@ProcessDate", ProcessDate){ Direction = ParameterDirection.Input} );
			}
			
			return _pars;
		}
		
		
		/// <summary>
		/// This is static so GetListByListId can fill fresh instances. NULL columns become 0, an
		/// empty string or DateTime.MinValue. Other values are unboxed directly, so ids must arrive
		/// as int and status and source as tinyint, or the cast throws InvalidCastException.
		/// </summary>
		public static void ReadParametersFromReader(SqlDataReader _reader, AddressListPermissionActivationHistory instance) {
			instance.ActivationId = (_reader["ActivationId"] == DBNull.Value) ? 0 : (int)_reader["ActivationId"];
			instance.ListId = (_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"];
			instance.UserId = (_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"];
			instance.permissionStatus = (_reader["PermissionStatus"] == DBNull.Value) ? (byte)0 : (byte)_reader["PermissionStatus"];
			instance.permissionSource = (_reader["PermissionSource"] == DBNull.Value) ? (byte)0 : (byte)_reader["PermissionSource"];
			instance.Description = (_reader["Description"] == DBNull.Value) ? "" : (string)_reader["Description"];
			instance.ProcessDate = (_reader["ProcessDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["ProcessDate"];
		}

		public void ReadParametersFromReader(SqlDataReader _reader) {
			ReadParametersFromReader(_reader, this);
		}
		
		/// <summary>
		/// Returns the rows-affected count. Afterwards ActivationId holds whatever the procedure
		/// wrote into the InputOutput parameter at index 0.
		/// </summary>
		public int Create() {
			List<SqlParameter> _pars = AddParameters(DalAddParameters.Create);
			int recordsAffected = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListPermissionActivationHistory_Create", CommandType.StoredProcedure, _pars.ToArray());
			ActivationId = (int)_pars[0].Value;
			return recordsAffected;
		}
		
		public void Read(int activationId) {
            ActivationId = activationId;
			Read();
		}
		
		/// <summary>
		/// Looks the record up by the current ActivationId and copies only the first row; if no row
		/// comes back, the instance keeps its previous field values.
		/// </summary>
		public void Read() {
			List<SqlParameter> _pars = AddParameters(DalAddParameters.Read);
			MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListPermissionActivationHistory_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _pars.ToArray(), delegate(SqlDataReader _reader) { if (_reader.Read()) { ReadParametersFromReader(_reader); } });
		}

        /// <summary>
        /// Returns one new instance per row, in reader order, or an empty list when the list has no
        /// history.
        /// </summary>
        public static List<AddressListPermissionActivationHistory> GetListByListId(int listId)
        {
            List<AddressListPermissionActivationHistory> _lst = new List<AddressListPermissionActivationHistory>();
            List<SqlParameter> _pars = new List<SqlParameter>();

            _pars.Add(new SqlParameter("@ListId", listId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListPermissionActivationHistory_GetListByListId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _pars.ToArray(),
                                        delegate(SqlDataReader _reader)
                                        {
                                            while (_reader.Read())
                                            {
                                                AddressListPermissionActivationHistory _rec = new AddressListPermissionActivationHistory();
                                                ReadParametersFromReader(_reader, _rec);
                                                _lst.Add(_rec);
                                            }
                                        }
                                   );
            return _lst;
        }
        public static int ActivateAddressList(int jobId, string listIdStr, int userId, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string description)
        {
            SqlParameter paramTotalInserted = new SqlParameter("@TotalInserted", SqlDbType.Int) { Direction = ParameterDirection.Output };

            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@JobId", jobId));
            _pars.Add(new SqlParameter("@ListIdStr", listIdStr));
            _pars.Add(new SqlParameter("@UserId", userId));
            _pars.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus));
            _pars.Add(new SqlParameter("@PermissionSource", (byte)permissionSource));
            _pars.Add(new SqlParameter("@Description", description));
            _pars.Add(new SqlParameter("@ProcessDate", DateTime.Now));

            _pars.Add(paramTotalInserted);
            MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressListPermissionActivationHistory_ActivateAddressList", CommandType.StoredProcedure, _pars.ToArray(), 0);
            // The output value can only be read after the call returns; DBNull here means the
            // procedure never set it.
            if (paramTotalInserted.Value != DBNull.Value)
            {
                return (int)paramTotalInserted.Value;
            }
            return 0;
        }

        public static int ActivateAddressListRecipient(int userId, string recipientFromListRecipientStr, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string description)
        {
            SqlParameter paramTotalInserted = new SqlParameter("@TotalInserted", SqlDbType.Int) { Direction = ParameterDirection.Output };

            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@UserId", userId));
            _pars.Add(new SqlParameter("@InputStr", recipientFromListRecipientStr));
            _pars.Add(new SqlParameter("@Splitter", ","));
            _pars.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus));
            _pars.Add(new SqlParameter("@PermissionSource", (byte)permissionSource));
            _pars.Add(new SqlParameter("@Description", description));
            _pars.Add(new SqlParameter("@ProcessDate", DateTime.Now));

            _pars.Add(paramTotalInserted);
            MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressListPermissionActivationHistory_ActivateAddressListFromRecipientIdString", CommandType.StoredProcedure, _pars.ToArray(), 0);
            if (paramTotalInserted.Value != DBNull.Value)
            {
                return (int)paramTotalInserted.Value;
            }
            return 0;
        }

        /// <summary>
        /// The scalar result is unboxed straight to int, so the procedure must return an int value.
        /// </summary>
        public static int GetCountMontly(int userId)
        {
            List<SqlParameter> _pars = new List<SqlParameter>();
            _pars.Add(new SqlParameter("@UserId", userId));

            return (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("RecipientPermissionHistory_GetCountMontly", CommandType.StoredProcedure, _pars.ToArray());
        }
	}
}
