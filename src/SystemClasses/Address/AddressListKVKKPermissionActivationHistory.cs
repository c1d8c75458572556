/*
 * Maps rows from the address book database's KVKK permission activation history to objects and
 * runs the stored procedures for that history. Create and Read build their parameters with
 * AddParameters and fill fields through ReadParametersFromReader. The static methods list history
 * by address list, run bulk activations for lists or recipients, and return a count per user.
 * Status and source are stored as bytes to match the database columns and are exposed as enums.
 * Every call goes through MainSystem.Context.Databases.AddressBook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMFNET.CommonLibrary.Data;
using System.Data.SqlClient;
using System.Data;
using SMSCenter.Gateway.Messages;
using SMSCenter.Gateway;
using System.Net.Mime;
using System.Net.Mail;
using SMSCenter.Utils;
using SMSCenter.Gateway.MessageTypes;

namespace SMSCenter.SystemClasses.Address
{
    /// <summary>
    /// Public fields carry the row values, and the two byte fields back the enum properties so that
    /// parameters and reader values use the raw byte.
    /// </summary>
    [Serializable]
    public  class AddressListKVKKPermissionActivationHistory
    {
		public int ActivationId;
        public int ListId;
        public int UserId;
		private byte kVKKPermissionStatus;
        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            // Enum.Parse on the byte's decimal text returns the enum with that numeric value, so a
            // stored 2 becomes the value 2 even when no member is declared for it.
            get { return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kVKKPermissionStatus.ToString()); }
            // The setter stores the enum as the byte that AddParameters sends as
            // @KVKKPermissionStatus.
            set { kVKKPermissionStatus = (byte)value; }
        }
		private byte kVKKPermissionSource;
        public EKVKKPermissionSource KVKKPermissionSource
        {
            get { return (EKVKKPermissionSource)Enum.Parse(typeof(EKVKKPermissionSource), kVKKPermissionSource.ToString()); }
            set { kVKKPermissionSource = (byte)value; }
        }
        public string Description;
        public DateTime ProcessDate;
		
		public  List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
			List<SqlParameter> _prmList = new List<SqlParameter>();

			if (addParam == DalAddParameters.AddLinkParams)
            {
                // This must stay the first entry, because Create reads the generated key back from
                // index 0.
                _prmList.Add(new SqlParameter("@ActivationId", ActivationId) { Direction = ParameterDirection.InputOutput });
            }
		    else if (addParam == DalAddParameters.AddKeyParams || addParam == DalAddParameters.GetListParams)
            {
                _prmList.Add(new SqlParameter("@ActivationId", ActivationId) { Direction = ParameterDirection.Input });
            }
            if (addParam == DalAddParameters.AddKeyParams || addParam == DalAddParameters.AddLinkParams)
            {
				_prmList.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
				_prmList.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
				// The raw byte fields are sent here, not the enum properties.
				_prmList.Add(new SqlParameter("@KVKKPermissionStatus", kVKKPermissionStatus) { Direction = ParameterDirection.Input });
				_prmList.Add(new SqlParameter("@KVKKPermissionSource", kVKKPermissionSource) { Direction = ParameterDirection.Input });
				_prmList.Add(new SqlParameter("@Description", Description) { Direction = ParameterDirection.Input });
				_prmList.Add(new SqlParameter("@ProcessDate", ProcessDate) { Direction = ParameterDirection.Input });

            }
			
            return _prmList;
        }
		
        /// <summary>
        /// Copies one reader row into instance. A DBNull column becomes 0, an empty string or
        /// DateTime.MinValue, so a NULL ProcessDate reads as MinValue instead of throwing. A
        /// non-null value must already have the cast's exact type, such as int for ListId and
        /// tinyint (byte) for the status and source columns.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, AddressListKVKKPermissionActivationHistory instance)
        {		
			instance.ActivationId = (_reader["ActivationId"] == DBNull.Value) ? 0 : (int)_reader["ActivationId"];
			instance.ListId = (_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"];
			instance.UserId = (_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"];
			instance.kVKKPermissionStatus = (_reader["KVKKPermissionStatus"] == DBNull.Value) ? (byte)0 : (byte)_reader["KVKKPermissionStatus"];
			instance.kVKKPermissionSource = (_reader["KVKKPermissionSource"] == DBNull.Value) ? (byte)0 : (byte)_reader["KVKKPermissionSource"];
			instance.Description = (_reader["Description"] == DBNull.Value) ? "" : (string)_reader["Description"];
			instance.ProcessDate = (_reader["ProcessDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["ProcessDate"];
		
        }
		
        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
		
        public int Create()
        {
            List<SqlParameter> prmList = AddParameters(DalAddParameters.AddLinkParams);

            int result = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListKVKKPermissionActivationHistory_Create", CommandType.StoredProcedure, prmList.ToArray());
            ActivationId = (int)prmList[0].Value;

            return result;
        }

        /// <summary>
        /// Sets the key first, because Read builds its only parameter from ActivationId.
        /// </summary>
        public void Read(int activationId)
        {
            this.ActivationId = activationId;
            this.Read();
        }
		
        public void Read()
        {
            List<SqlParameter> prmList = AddParameters(DalAddParameters.GetListParams);

            // Only the first row is read. If the procedure returns no row, every field except the
            // ActivationId already set keeps its previous value.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListKVKKPermissionActivationHistory_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, prmList.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    
                    if (_reader.Read())
                    {
                        ReadParametersFromReader(_reader);
                    }

                });

        }
		
        /// <summary>
        /// Returns one instance per row for listId, in the order the procedure yields them, or an
        /// empty list when there are no rows.
        /// </summary>
        public static List<AddressListKVKKPermissionActivationHistory> GetListByListId(int listId)
        {
            List<AddressListKVKKPermissionActivationHistory> _lst = new List<AddressListKVKKPermissionActivationHistory>();

            List<SqlParameter> prmList = new List<SqlParameter>();
			prmList.Add(new SqlParameter("@ListId", listId));


            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListKVKKPermissionActivationHistory_GetListByListId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, prmList.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        var instance = new AddressListKVKKPermissionActivationHistory();
                        ReadParametersFromReader(_reader, instance);
                        _lst.Add(instance);
                    }
                });

            return _lst;

        }
		
		public static int ActivateAddressList(int jobId,string listIdStr, int userId, EKVKKPermissionStatus eKVKKPermissionStatus, EKVKKPermissionSource eKVKKPermissionSource, string description)
        {
		    SqlParameter totalInserted = new SqlParameter("@TotalInserted", SqlDbType.Int);
            totalInserted.Direction = ParameterDirection.Output;

            List<SqlParameter> prmList = new List<SqlParameter>();
		    prmList.Add(new SqlParameter("@JobId", jobId));
		    prmList.Add(new SqlParameter("@ListIdStr", listIdStr));
			prmList.Add(new SqlParameter("@UserId", userId));
			prmList.Add(new SqlParameter("@KVKKPermissionStatus", (byte)eKVKKPermissionStatus));
			prmList.Add(new SqlParameter("@KVKKPermissionSource", (byte)eKVKKPermissionSource));
			prmList.Add(new SqlParameter("@Description", description));
			prmList.Add(new SqlParameter("@ProcessDate", DateTime.Now));
			prmList.Add(totalInserted);
			
            MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressListKVKKPermissionActivationHistory_ActivateAddressList", CommandType.StoredProcedure, prmList.ToArray(), 0);

            // Output values are only available after the call has run; DBNull here means the
            // procedure set no count.
            if (totalInserted.Value != DBNull.Value)
            {
                return (int)totalInserted.Value;
            }

            return 0;
        }
		
		public static int ActivateAddressListRecipient(int userId, string recipientFromListRecipientStr, EKVKKPermissionStatus eKVKKPermissionStatus, EKVKKPermissionSource eKVKKPermissionSource, string description)
        {
		    SqlParameter totalInserted = new SqlParameter("@TotalInserted", SqlDbType.Int);
            totalInserted.Direction = ParameterDirection.Output;

            List<SqlParameter> prmList = new List<SqlParameter>();
			prmList.Add(new SqlParameter("@UserId", userId));
			prmList.Add(new SqlParameter("@InputStr", recipientFromListRecipientStr));
			prmList.Add(new SqlParameter("@Splitter", ","));
			prmList.Add(new SqlParameter("@KVKKPermissionStatus", (byte)eKVKKPermissionStatus));
			prmList.Add(new SqlParameter("@KVKKPermissionSource", (byte)eKVKKPermissionSource));
			prmList.Add(new SqlParameter("@Description", description));
			prmList.Add(new SqlParameter("@ProcessDate", DateTime.Now));
			prmList.Add(totalInserted);
			
            MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressListKVKKPermissionActivationHistory_ActivateAddressListFromRecipientIdString", CommandType.StoredProcedure, prmList.ToArray(),0);

            if (totalInserted.Value != DBNull.Value)
            {
                return (int)totalInserted.Value;
            }

            return 0;
        }
		
		/// <summary>
		/// Returns the scalar from RecipientKVKKPermissionHistory_GetCountMontly for userId, cast
		/// to int. The procedure must return a non-null int for the cast to succeed.
		/// </summary>
		public static int GetCountMontly(int userId)
        {
            List<SqlParameter> prmList = new List<SqlParameter>();
            prmList.Add(new SqlParameter("@UserId", userId));


            return (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("RecipientKVKKPermissionHistory_GetCountMontly", CommandType.StoredProcedure, prmList.ToArray());
        }
     }
}
