/*
 * Represents one address-book recipient and carries all of its SQL Server access: the instance
 * holds contact fields, per-channel activation flags and two permission statuses stored as bytes.
 * Writes build SqlParameter lists from instance state, mostly through AddParameters, and call
 * stored procedures through MainSystem.Context.Databases. Reads pass each result row to the static
 * ReadParametersFromReader mapper, which turns database NULLs into fixed defaults such as 0, "",
 * false and DateTime.MinValue. The many static methods run paged searches, list-membership
 * changes, consent and opt-in/opt-out calls, history reports and route lookups. They share one
 * static lock for primary-key reservation, and Create depends on reserving a key before its
 * insert. Instance updates are keyed by ListRecipientId, so they need a recipient that was read or
 * created first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Text.RegularExpressions;

namespace SMSCenter.SystemClasses.Address
{
    /// <summary>
    /// [Serializable] makes binary serialization include every field, including the private byte
    /// status fields and the cached custom-field list, so a recipient serialized after its custom
    /// fields were loaded carries that list with it.
    /// </summary>
    [Serializable]
    public class AddressListRecipient
     {
		#region private members
        /// <summary>
        /// Null means "not loaded yet". The RecipientCustomFieldList getter fills this once and
        /// then keeps returning the same list, even if ListRecipientId changes later or
        /// UpdateRecipientCustomFields rewrites the rows in the database.
        /// </summary>
        private List<AddressListRecipientCustomField> _recipientCustomFieldList = null;
       
		#endregion

		#region public properties
		/// <summary>
		/// Not mapped by ReadParametersFromReader and not sent by AddParameters; GetPushQueue is
		/// the only method here that sets it, from the ListId column of its own result set.
		/// </summary>
		public int RelListId
        {
            get;set;
        }
		/// <summary>
		/// Row key for every instance-level call (Read, UpdateProperties, UpdateMobilePhone,
		/// UpdateIsActiveAddress, custom-field loading). The constructor sets it to 0, and Create
		/// replaces it with a newly reserved key before inserting.
		/// </summary>
		public int ListRecipientId
        {
            get;set;

        }
		/// <summary>
		/// Owner of the recipient. MobilePhoneRoute and UpdateMobilePhoneCountryCode pass it to the
		/// fixed-number lookup, so it must be set before those are used.
		/// </summary>
		public int UserId
        {
            get;set;

        }
		/// <summary>
		/// Varchar(255)
		/// </summary>
		public string Name
        {
            get;set;

        }
		/// <summary>
		/// Varchar(255)
		/// </summary>
		public string Surname
        {
            get;set;

        }
		/// <summary>
		/// Varchar(16)
		/// </summary>
		public string MobilePhone
        {
            // Sent as it stands by AddParameters, UpdateProperties and UpdateMobilePhone, with no
            // empty-to-NULL mapping, so an empty string is stored as an empty string.
            // UpdateMobilePhoneCountryCode uses this value, not FixedMobilePhone, as the number to
            // look up.
            get;set;

        }
		/// <summary>
		/// Varchar(16)
		/// </summary>
		public string FixedMobilePhone
        {
            // Read by MobilePhoneRoute and, with a "+" prefix, by GetIYSOrgActivationDetail;
            // UpdateMobilePhoneCountryCode rewrites it as the new country code plus the national
            // part before saving.
            get;set;

        }
		/// <summary>
		/// Varchar(255)
		/// </summary>
		public string Email
        {
            // An empty string is written as NULL and a NULL column is read back as "", so after a
            // save-and-read round trip null and "" cannot be told apart.
            get;set;

        }
		/// <summary>
		/// Char(11)
		/// </summary>
		public string TcKimlik
        {
            // TcKimlik and VergiNo follow the same empty-to-NULL on write and NULL-to-"" on read
            // mapping as Email, and both are search columns in prepare and filter arguments in the
            // pageable queries.
            get;set;

        }
		/// <summary>
		/// Char(10)
		/// </summary>
		public string VergiNo
        {
            get;set;

        }
		/// <summary>
		/// Matches Gender
		/// </summary>
		public string Gender
        {
            // Mapped like Email; RegexReplace returns it for the placeholder name "gender".
            get;set;

        }
		/// <summary>
		/// DateTime.MinValue stands for "no birthdate": the constructor sets it, AddParameters and
		/// UpdateProperties turn it into NULL, and a NULL column is read back as MinValue.
		/// </summary>
		public DateTime Birthdate
        {
            get;set;

        }
		/// <summary>
		///	
		///0 - Bloke olmamis, izin yok (Real User)
		///1 - Izin Var (Whitelist)
		///2 - Bloke (Blacklist)
		///3 - Bloke olmamis, ama kendisine uygun tarife ile arama yapilirsa paket onay gonderilebilir (SesDij)
		///@0 - Izin verilmediği için şu anı itibariyle mesaj atılamaz (WOW)  
		/// </summary>
		private byte permissionStatus { get; set; }
        /// <summary>
        /// Typed view over the private permissionStatus byte. AddParameters and
        /// ReadParametersFromReader work on the byte directly, while callers and UpdateProperties
        /// go through this property.
        /// </summary>
        public EPermissionStatus PermissionStatus
		{
            // Enum.Parse accepts the byte's decimal text, so a stored 2 becomes the member with
            // value 2. A numeric string with no named member still parses to that numeric value
            // rather than throwing, so any byte read from the database converts.
            get { return (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), permissionStatus.ToString()); }
            // The explicit cast narrows the enum value to a byte before it is stored in the
            // backing field.
            set { permissionStatus = (byte)value; }
		}
        /// <summary>
        /// Backing byte for KVKKPermissionStatus; ReadParametersFromReader writes it directly, and
        /// a NULL column leaves 0.
        /// </summary>
        private byte kVKKPermissionStatus { get; set; }
        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            // Converts the same way as PermissionStatus: the byte's decimal text is parsed into
            // EKVKKPermissionStatus, so any stored byte yields a value.
            get { return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kVKKPermissionStatus.ToString()); }
            set { kVKKPermissionStatus = (byte)value; }
        }
		
		/// <summary>
		/// Stays at DateTime.MinValue after construction until Create sets it to DateTime.Now.
		/// Unlike UpdateDate, AddParameters sends it without mapping MinValue to NULL.
		/// </summary>
		public DateTime CreateDate
        {
            get;set;

        }
		/// <summary>
		/// AddParameters sends MinValue as NULL. UpdateProperties and UpdateMobilePhone send
		/// DateTime.Now to the database without changing this property, so the instance keeps its
		/// old value until it is read again.
		/// </summary>
		public DateTime UpdateDate
        {
            get;set;

        }
		/// <summary>
		/// A NULL column reads as false; the raw text of the same column is kept separately in
		/// IsActiveSmsForKVKKPackage.
		/// </summary>
		public bool IsActiveSms
        {
            get;set;

        }
        #region Kvkk
        /// <summary>
        /// These three dates are filled only when the reader has more than 25 columns and the
        /// columns exist. Otherwise they stay null, and no method here writes them back to the
        /// database.
        /// </summary>
        public Nullable<DateTime> IysMsgCreationDate
        {
            get;set;
        }
        public Nullable<DateTime> IysEmailCreationDate
        {
            get;set;
        }
        public Nullable<DateTime> IysCallCreationDate
        {
            get;set;
        }
        #endregion
        /// <summary>
        /// Holds IsActiveSms as text: a bit column read as true gives "True", false gives "False",
        /// and NULL gives null. This keeps the NULL case that the bool property turns into false.
        /// </summary>
        public string IsActiveSmsForKVKKPackage
        {
            get;set;
        }
        /// <summary>
        /// Like IsActiveSms, every IsActive* flag below is sent by AddParameters, UpdateProperties
        /// and UpdateIsActiveAddress, and reads as false when its column is NULL.
        /// </summary>
        public bool IsActiveMail
        {
            get;set;
        }
        
        public bool IsActiveMms
        {
            get;set;
        }
        /// <summary>
        /// Sesli mesaj aktif mi?
        /// </summary>
        public bool IsActiveIvr
        {
            get;set;
        }
        /// <summary>
        /// Push aktif mi?
        /// </summary>
        public bool IsActivePush
        {
            get;set;
        }
        /// <summary>
        /// Whatsapp aktif mi?
        /// </summary>
        public bool IsActiveWhatsapp
        {
            get;set;
        }

        /// <summary>
        /// CallCenter (Cagri merkezi) aktif mi?
        /// </summary>
        public bool IsActiveCallCenter
        {
            get;set;
        }
      
		/// <summary>
		/// Varchar(256)
		/// </summary>
		public string Description
        {
            // The constructor sets it to "", and it is sent as it stands, so the database gets an
            // empty string rather than NULL for a new recipient.
            get;set;

        }
		/// <summary>
		/// Sent on create and on UpdateProperties; a NULL column reads as 0.
		/// </summary>
		public int CreatedBy
        {
            get;set;

        }

        /// <summary>
        /// Loads the custom fields by this recipient's ListRecipientId on first access and caches
        /// them in _recipientCustomFieldList. Reading it before ListRecipientId is set queries with
        /// key 0 and caches whatever that returns.
        /// </summary>
        public List<AddressListRecipientCustomField> RecipientCustomFieldList
        {
            get
            {
                // Only a null cache triggers a load; an empty list that was already loaded is kept
                // and not fetched again.
                if (_recipientCustomFieldList == null)
                {
                    _recipientCustomFieldList = AddressListRecipientCustomField.GetListByIdenticalId(this.ListRecipientId);
                }
                return _recipientCustomFieldList;
            }
        }
        /// <summary>
        /// Recomputed on every get, with two manager calls each time and no caching, so callers in
        /// a loop should read it once into a local.
        /// </summary>
        public SMSCenter.Gateway.Routes.RouteItem MobilePhoneRoute
        {
            get
            {
                // Resolves the user-specific fixed form of FixedMobilePhone first, because the
                // route lookup on the next line takes that resolved number.
                string fixedMobilePhone = MainSystem.Context.AddressListManager.AddressListRecipient_GetUserFixedMobilePhone(this.UserId, this.FixedMobilePhone);
                return MainSystem.Context.AddressListManager.AddressListRecipient_GetMobilePhoneRoute(fixedMobilePhone);
            }
        }
		#endregion

		#region public methods

        /// <summary>
        /// Sets the sentinels the rest of the class depends on: key 0 for "not created", MinValue
        /// for "no date", Unknown statuses and an empty Description.
        /// </summary>
        public AddressListRecipient()
		{
            this.ListRecipientId=0;
            // Birthdate and UpdateDate start at DateTime.MinValue so that AddParameters sends NULL
            // for them until real values are set.
            this.Birthdate=DateTime.MinValue;
            this.UpdateDate = DateTime.MinValue;
            this.PermissionStatus = EPermissionStatus.Unknown;
            this.KVKKPermissionStatus = EKVKKPermissionStatus.Unknown;
            this.Description="";
		}
        public List<SqlParameter> AddParameters(CMFNET.CommonLibrary.Data.DalAddParameters addParam)
		{
            List<SqlParameter> retList = new List<SqlParameter>();
            // The key parameter comes first when included, so with All the list starts with
            // @ListRecipientId followed by the data fields.
            if (addParam  == CMFNET.CommonLibrary.Data.DalAddParameters.All || addParam == CMFNET.CommonLibrary.Data.DalAddParameters.PrimaryKey)
            retList.Add(new SqlParameter("@ListRecipientId", this.ListRecipientId) { Direction = ParameterDirection.Input });
            if (addParam == CMFNET.CommonLibrary.Data.DalAddParameters.All || addParam == CMFNET.CommonLibrary.Data.DalAddParameters.AllExceptPrimaryKey)
            {
			retList.Add(new SqlParameter("@UserId", this.UserId) { Direction = ParameterDirection.Input });
			// String.IsNullOrEmpty maps both null and "" to DBNull.Value. The (object) cast gives
			// the two branches of the conditional a common type.
			retList.Add(new SqlParameter("@Name", 	String.IsNullOrEmpty(this.Name) ? DBNull.Value : (object)this.Name) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@Surname", 	String.IsNullOrEmpty(this.Surname) ? DBNull.Value : (object)this.Surname) { Direction = ParameterDirection.Input });
			// MobilePhone and FixedMobilePhone are sent without the empty-to-NULL mapping used for
			// Name, Email and the other text columns.
			retList.Add(new SqlParameter("@MobilePhone", this.MobilePhone) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@FixedMobilePhone", this.FixedMobilePhone) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@Email", 	String.IsNullOrEmpty(this.Email) ? DBNull.Value : (object)this.Email) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@TcKimlik", 	String.IsNullOrEmpty(this.TcKimlik) ? DBNull.Value : (object)this.TcKimlik) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@VergiNo", 	String.IsNullOrEmpty(this.VergiNo) ? DBNull.Value : (object)this.VergiNo) { Direction = ParameterDirection.Input });
            // MinValue means "no birthdate" and is sent as NULL; any other value is sent as it is.
            retList.Add(new SqlParameter("@Birthdate", this.Birthdate == DateTime.MinValue ? DBNull.Value : (object)this.Birthdate) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@Gender", 	String.IsNullOrEmpty(this.Gender) ? DBNull.Value : (object)this.Gender) { Direction = ParameterDirection.Input });
            // CreateDate is sent without a MinValue check, so it needs a real date by this point;
            // Create sets it to DateTime.Now just before calling this method.
            retList.Add(new SqlParameter("@CreateDate", this.CreateDate) { Direction = ParameterDirection.Input });
            // Same MinValue-to-NULL rule as Birthdate, so a recipient that was never updated is
            // inserted with a NULL UpdateDate.
            retList.Add(new SqlParameter("@UpdateDate", this.UpdateDate == DateTime.MinValue ? DBNull.Value : (object)this.UpdateDate) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@IsActiveSms", this.IsActiveSms) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@IsActiveMail", this.IsActiveMail) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@IsActiveMms", this.IsActiveMms) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@IsActiveIvr", this.IsActiveIvr) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@IsActivePush", this.IsActivePush) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@IsActiveWhatsapp", this.IsActiveWhatsapp) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@IsActiveCallCenter", this.IsActiveCallCenter) { Direction = ParameterDirection.Input });
			// Uses the private byte field directly, which gives the same value as casting the
			// PermissionStatus property.
			retList.Add(new SqlParameter("@PermissionStatus",(byte)this.permissionStatus) { Direction = ParameterDirection.Input });
            retList.Add(new SqlParameter("@KVKKPermissionStatus", (byte)this.kVKKPermissionStatus) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@Description", this.Description) { Direction = ParameterDirection.Input });
			retList.Add(new SqlParameter("@CreatedBy", this.CreatedBy) { Direction = ParameterDirection.Input });
            }
			// A mode other than the three handled ones adds nothing and returns an empty list.
			return retList;
		}
		/// <summary>
		/// Maps one row into instance. Every column named below must exist in the result set,
		/// because the SqlDataReader name indexer throws IndexOutOfRangeException for an unknown
		/// column. The casts unbox, so each column must also arrive as the exact .NET type: int,
		/// string, DateTime, bool or byte (tinyint).
		/// </summary>
		private static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipient instance)
		{
			
			// A NULL key maps to 0, the same value the constructor uses for "not created", so a
			// row from an outer join with no matching recipient looks like a new, unsaved
			// instance.
			instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value) ? (int)0 : (int)_reader["ListRecipientId"];
			instance.UserId = (_reader["UserId"] == DBNull.Value) ? (int)0 : (int)_reader["UserId"];
			// NULL text columns become "" rather than null, so code reading a loaded instance
			// never sees null for these fields.
			instance.Name = (_reader["Name"] == DBNull.Value) ? (String)"" : (String)_reader["Name"];
			instance.Surname = (_reader["Surname"] == DBNull.Value) ? (String)"" : (String)_reader["Surname"];
			instance.MobilePhone = (_reader["MobilePhone"] == DBNull.Value) ? (String)"" : (String)_reader["MobilePhone"];
			instance.FixedMobilePhone = (_reader["FixedMobilePhone"] == DBNull.Value) ? (String)"" : (String)_reader["FixedMobilePhone"];
			instance.Email = (_reader["Email"] == DBNull.Value) ? (String)"" : (String)_reader["Email"];
			instance.TcKimlik = (_reader["TcKimlik"] == DBNull.Value) ? (String)"" : (String)_reader["TcKimlik"];
			instance.VergiNo = (_reader["VergiNo"] == DBNull.Value) ? (String)"" : (String)_reader["VergiNo"];
			instance.Gender = (_reader["Gender"] == DBNull.Value) ? (String)"" : (String)_reader["Gender"];
			// NULL dates become DateTime.MinValue, matching the sentinel that AddParameters turns
			// back into NULL.
			instance.Birthdate = (_reader["Birthdate"] == DBNull.Value) ? (DateTime)DateTime.MinValue : (DateTime)_reader["Birthdate"];
			instance.CreateDate = (_reader["CreateDate"] == DBNull.Value) ? (DateTime)DateTime.MinValue : (DateTime)_reader["CreateDate"];
			instance.UpdateDate = (_reader["UpdateDate"] == DBNull.Value) ? (DateTime)DateTime.MinValue : (DateTime)_reader["UpdateDate"];
            // Stores the column's text before the bool conversion on the next line, so that the
            // NULL case survives as null instead of collapsing to false.
            instance.IsActiveSmsForKVKKPackage = _reader["IsActiveSms"] == DBNull.Value ? null : _reader["IsActiveSms"].ToString();
			// The && stops before the cast when the column is NULL, giving false without an
			// invalid unboxing.
			instance.IsActiveSms =  _reader["IsActiveSms"] != DBNull.Value && (bool)_reader["IsActiveSms"];
            instance.IsActiveMail =  _reader["IsActiveMail"] != DBNull.Value && (bool)_reader["IsActiveMail"];
            

 
            instance.IsActiveMms =  _reader["IsActiveMms"] != DBNull.Value && (bool)_reader["IsActiveMms"];
            instance.IsActiveIvr =  _reader["IsActiveIvr"] != DBNull.Value && (bool)_reader["IsActiveIvr"];
            instance.IsActivePush = _reader["IsActivePush"] != DBNull.Value && (bool)_reader["IsActivePush"];
            instance.IsActiveWhatsapp = _reader["IsActiveWhatsapp"] != DBNull.Value && (bool)_reader["IsActiveWhatsapp"];
            instance.IsActiveCallCenter = _reader["IsActiveCallCenter"] != DBNull.Value && (bool)_reader["IsActiveCallCenter"];
			// The backing byte is set directly; a NULL status column becomes 0, and the
			// PermissionStatus getter then parses "0".
			instance.permissionStatus = (_reader["PermissionStatus"] == DBNull.Value) ? (byte)0 : (byte)_reader["PermissionStatus"];
            instance.kVKKPermissionStatus = (_reader["KVKKPermissionStatus"] == DBNull.Value) ? (byte)0 : (byte)_reader["KVKKPermissionStatus"];
            instance.Description = (_reader["Description"] == DBNull.Value) ? (String)"" : (String)_reader["Description"];
			instance.CreatedBy = (_reader["CreatedBy"] == DBNull.Value) ? (int)0 : (int)_reader["CreatedBy"];
            // The 24 columns above are required. The three Iys dates are tried only when the row
            // has at least 26 columns, so narrower result sets leave them null without a lookup.
            if (_reader.FieldCount > 25)
            {
                // Any failure here is swallowed, including a missing column name. If only the
                // first of the three columns exists, its date is kept and the rest stay null.
                try
                {
                    // Nullable casts let a NULL column become null instead of DateTime.MinValue.
                    instance.IysMsgCreationDate = (_reader["IysMsgCreationDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)_reader["IysMsgCreationDate"];
                    instance.IysEmailCreationDate = (_reader["IysEmailCreationDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)_reader["IysEmailCreationDate"];
                    instance.IysCallCreationDate = (_reader["IysCallCreationDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)_reader["IysCallCreationDate"];
                }
                catch (Exception) { }
            }
		}

        /// <summary>
        /// Instance shortcut that fills this object; Read, ReadByUser, ReadByMobileNuber and
        /// ReadByEmail use it.
        /// </summary>
        void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

		#region CRUD
        /// <summary>
        /// createdBy alanını doldurmak zorunlu ve addresslistrecipet için her listede
        /// bir tane olması lazım
        /// </summary>
        /// <returns>created affected count</returns>
        public int Create(int listId)
        {
            // The key is reserved through AddressListRecipient_GetPrimaryKey before the insert and
            // sent with it, so ListRecipientId is known on the client and is not sent back by the
            // procedure. A failed insert leaves that key unused.
            this.ListRecipientId = GetPrimaryKey();
            // CreateDate is stamped on the client because AddParameters sends it without a NULL
            // fallback.
            this.CreateDate = DateTime.Now;

            // With All, the parameter list includes the key just reserved, so the insert writes
            // that exact ListRecipientId.
            List<SqlParameter> plst = AddParameters(CMFNET.CommonLibrary.Data.DalAddParameters.All);
			// @ListId is not part of AddParameters; it names the list the new recipient is created
			// in and is added only for this call.
			plst.Add(new SqlParameter("@ListId",listId){Direction=ParameterDirection.Input});

            // Returns whatever the database helper's ExecuteNonQuery reports for the procedure,
            // which the summary above describes as the affected count.
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_Create", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Same as GetRecipient; both return a fresh instance, never null.
        /// </summary>
        public static AddressListRecipient GetUserById (int listrecipientId)
        {
            return GetRecipient(listrecipientId);
        }

        /// <summary>
        /// Returns a new AddressListRecipient in every case. When no row matches, the caller gets a
        /// default instance with ListRecipientId 0 and empty fields, so test the key rather than
        /// comparing with null.
        /// </summary>
        public static AddressListRecipient GetRecipient(int recipiId)
        {
            // Pre-created so the method still returns an instance when the reader yields no rows.
            AddressListRecipient _recipient = new AddressListRecipient();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", recipiId){Direction=ParameterDirection.Input});
            
          
            // Results are collected through the delegate into the captured _recipient local, which
            // is returned after the call.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
             delegate(SqlDataReader _reader)
            {
                // Each row replaces _recipient with a newly mapped instance, so when several rows
                // come back the last one is returned.
                while (_reader.Read())
                {

                    AddressListRecipient temp = new AddressListRecipient();
                    ReadParametersFromReader(_reader, temp);
                    _recipient = temp;
                }
            });
            return _recipient;
        }

        /// <summary>
        /// Primary key'e bakarak bulunulan instance'i dolduruyor
        /// </summary>
        public void Read(int listrecipientId)
        {
            // Sets the key first, because the parameterless Read builds its only parameter from
            // this.ListRecipientId.
            this.ListRecipientId = listrecipientId;
            Read();
        }
		/// <summary>
        /// Primary key'e bakarak bulunulan instance'i dolduruyor
        /// </summary>

        public void Read()
		{
            // PrimaryKey mode yields just @ListRecipientId from this instance.
            List<SqlParameter> plst = AddParameters(CMFNET.CommonLibrary.Data.DalAddParameters.PrimaryKey);

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
             delegate(SqlDataReader _reader)
            {
                // Only the first row is mapped. When no row matches, the instance keeps its
                // earlier values, including the key that was set, and the cached custom-field list
                // is not reset either way.
                if (_reader.Read())
                {
                    ReadParametersFromReader(_reader);
                }
            });
		}

        /// <summary>
        /// Reads by key plus owner, so a key that belongs to another user leaves this instance
        /// unchanged.
        /// </summary>
        public void ReadByUser(int listRecipientId, int userId)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
      
       

            // As in Read, only the first row is mapped and a miss leaves the instance untouched.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_ReadByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
             delegate(SqlDataReader _reader)
             {
                 if (_reader.Read())
                 {
                     ReadParametersFromReader(_reader);
                 }
             });
        }
        /// <summary>
        /// Looks up this user's recipient by phone number and fills this instance from the first
        /// matching row, if any.
        /// </summary>
        public void ReadByMobileNuber(int userId, string mobileNumber)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });



            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_ReadByMobileNumber", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
             delegate(SqlDataReader _reader)
             {
                 if (_reader.Read())
                 {
                     ReadParametersFromReader(_reader);
                 }
             });
        }

        public void ReadByEmail(int userId, string mobileNumber)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", mobileNumber) { Direction = ParameterDirection.Input });



            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_ReadByEmail", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
             delegate(SqlDataReader _reader)
             {
                 if (_reader.Read())
                 {
                     ReadParametersFromReader(_reader);
                 }
             });
        }

        /// <summary>
        /// Primary key'e bakarak silme yapiyor
        /// </summary>
        /// <returns>deleted affected count</returns>
        public int Delete(int listRecipientId, int userId)
		{
            // The output @Deleted parameter is placed at index 0 so the result can be read back by
            // position once the call has finished.
            List<SqlParameter> plst = new List<SqlParameter>();
            // No value is given for the output parameter; the procedure sets it, and a NULL result
            // would make the (int) cast below throw InvalidCastException.
            plst.Add(new SqlParameter("@Deleted", SqlDbType.Int) { Direction = ParameterDirection.Output });
            plst.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_Delete", CommandType.StoredProcedure, plst.ToArray());
            // Returns the count the procedure wrote into @Deleted, not the ExecuteNonQuery result.
            // The listRecipientId and userId arguments are used instead of this instance's fields.
            return (int)plst[0].Value;
		}

        /// <summary>
        /// Removes recipients by an inclusive key range as defined by the procedure; it pairs with
        /// the start and end values produced by GetPrimaryKeyRange.
        /// </summary>
        public static int DeleteRange(int startId, int endId)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@StartId", startId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@EndId", endId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_DeleteRange", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Primary key'e bakarak Name, Surname, MobilePhone, Email alanlarini guncelliyor
        /// </summary>
        /// <returns>updated affected count</returns>
        public int UpdateProperties(int listRecipientId, string name, string surname, string mobilePhone, string fixedMobilePhone, string email, string tcKimlik, string vergiNo, string gender, EPermissionStatus permissionStatus, EKVKKPermissionStatus kVKKPermissionStatus, DateTime birthdate, int createdBy)
		{
            // Copies the arguments onto this instance so the parameterless overload can send them.
            // Description and the IsActive* flags are not among the arguments, so their current
            // instance values are sent unchanged.
            this.ListRecipientId = listRecipientId;
            this.Name = name;
            this.Surname = surname;
            this.MobilePhone = mobilePhone;
            this.FixedMobilePhone = fixedMobilePhone;
            this.Email = email;
            this.TcKimlik = tcKimlik;
            this.VergiNo = vergiNo;
            this.Gender = gender;
            this.Birthdate = birthdate;
            this.PermissionStatus = permissionStatus;
            this.KVKKPermissionStatus = kVKKPermissionStatus;
            this.CreatedBy = createdBy;

            // The values set above are what get written; the instance is left holding them after
            // the call.
            return UpdateProperties();
		}

        /// <summary>
        /// Writes the instance's editable fields keyed by ListRecipientId, which must already
        /// identify an existing row. CreateDate and UserId are not sent.
        /// </summary>
        public int UpdateProperties()
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", this.ListRecipientId) { Direction = ParameterDirection.Input });
            // Name is sent as it stands here, with no empty-to-NULL mapping, while Surname and the
            // other text columns below map empty to NULL.
            plst.Add(new SqlParameter("@Name", this.Name) { Direction = ParameterDirection.Input });
            // Empty or null Surname is written as NULL, matching AddParameters.
            plst.Add(new SqlParameter("@Surname", String.IsNullOrEmpty(this.Surname) ? DBNull.Value : (object)this.Surname) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobilePhone", this.MobilePhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@FixedMobilePhone", this.FixedMobilePhone) { Direction = ParameterDirection.Input });
			plst.Add(new SqlParameter("@Email", 	String.IsNullOrEmpty(this.Email) ? DBNull.Value : (object)this.Email) { Direction = ParameterDirection.Input });
			plst.Add(new SqlParameter("@TcKimlik", 	String.IsNullOrEmpty(this.TcKimlik) ? DBNull.Value : (object)this.TcKimlik) { Direction = ParameterDirection.Input });
			plst.Add(new SqlParameter("@VergiNo", 	String.IsNullOrEmpty(this.VergiNo) ? DBNull.Value : (object)this.VergiNo) { Direction = ParameterDirection.Input });
			plst.Add(new SqlParameter("@Birthdate", this.Birthdate == DateTime.MinValue ? DBNull.Value : (object)this.Birthdate) { Direction = ParameterDirection.Input });
			plst.Add(new SqlParameter("@Gender", 	String.IsNullOrEmpty(this.Gender) ? DBNull.Value : (object)this.Gender) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)this.PermissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (byte)this.KVKKPermissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Description", this.Description) { Direction = ParameterDirection.Input });
            // The database receives the current time as UpdateDate, but this.UpdateDate keeps its
            // earlier value.
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CreatedBy", this.CreatedBy) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveSms", this.IsActiveSms) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveMail", this.IsActiveMail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveMms", this.IsActiveMms) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveIvr", this.IsActiveIvr) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActivePush", this.IsActivePush) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveWhatsapp", this.IsActiveWhatsapp) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveCallCenter", this.IsActiveCallCenter) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_UpdateProperties", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Recomputes stored fixed numbers using the country code of the given user. A zero for any
        /// id is sent as NULL, and how the procedure treats a NULL id is up to the procedure.
        /// </summary>
        public static int UpdateFixedAddress(int userId, int recipientId, int listId) 
        {
            // The user is loaded first because its CountryCode is the only value here that does
            // not come from the arguments.
            SMSCenter.Users.User user = MainSystem.Context.Users.GetUser(userId);

            List<SqlParameter> plst = new List<SqlParameter>();
            // 0 becomes DBNull.Value for each of the three ids, so callers pass 0 to leave an id
            // unspecified.
            plst.Add(new SqlParameter("@UserId", (userId == 0) ? DBNull.Value : (object)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ListRecipientId", (recipientId == 0) ? DBNull.Value : (object)recipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ListId", (listId == 0) ? DBNull.Value : (object)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CountryCode", user.CountryCode ) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_UpdateFixedAddress", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Writes only the two phone columns and a fresh UpdateDate for this.ListRecipientId.
        /// UpdateMobilePhoneCountryCode calls it after recomputing FixedMobilePhone.
        /// </summary>
        public int UpdateMobilePhone()
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", this.ListRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobilePhone", this.MobilePhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@FixedMobilePhone", this.FixedMobilePhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_UpdateMobilePhone", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Sets all seven channel flags on the instance, then saves exactly those seven plus the
        /// key. ListRecipientId must already be set, because the update is keyed on it.
        /// </summary>
        public int UpdateIsActiveAddress(bool isActiveSms, bool isActiveMail, bool IsActiveMms, bool IsActiveIvr, bool IsActivePush, bool IsActiveWhatsapp, bool IsActiveCallCenter)
        {
            // The instance is updated before the database call, so when the call throws the object
            // already holds the new flag values.
            this.IsActiveSms = isActiveSms;
            this.IsActiveMail = isActiveMail;
            this.IsActiveMms = IsActiveMms;
            this.IsActiveIvr = IsActiveIvr;
            this.IsActivePush = IsActivePush;
            this.IsActiveWhatsapp = IsActiveWhatsapp;
            this.IsActiveCallCenter = IsActiveCallCenter;
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", this.ListRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveSms", this.IsActiveSms) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveMail", this.IsActiveMail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveMms", this.IsActiveMms) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveIvr", this.IsActiveIvr) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActivePush", this.IsActivePush) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveWhatsapp", this.IsActiveWhatsapp) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IsActiveCallCenter", this.IsActiveCallCenter) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_UpdateIsActiveAddress", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Links an existing recipient to another list, stamped with the current time. The
        /// instance's own fields are not used.
        /// </summary>
        public void AddRecipientToList(int listRecipientId, int addListId)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@AddListId", addListId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CreateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_AddRecipientToList", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Same parameter shape as AddRecipientToList but a different procedure, so what happens to
        /// the recipient's current list membership is decided there.
        /// </summary>
        public void MoveRecipientToList(int listRecipientId, int addListId)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@AddListId", addListId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CreateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_MoveRecipientToList", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Takes the identicalId and list to remove it from, and returns the count reported by
        /// ExecuteNonQuery.
        /// </summary>
        public int RemoveRecipientFromList(int identicalId, int removeListId)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@IdenticalId", identicalId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@RemoveListId", removeListId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_RemoveRecipientFromList", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Replaces, not merges, the custom fields for identicalId. Every existing field is deleted
        /// first, then each given field is created, so an empty list clears them all.
        /// </summary>
        public void UpdateRecipientCustomFields(int identicalId, List<AddressListRecipientCustomField> customFieldList)
        {
            // The delete runs on its own, outside any transaction shown here, so a failure partway
            // through the loop below leaves only the fields created before the failure.
            AddressListRecipientCustomField.RemoveAllCustomFieldsByIdenticalId(identicalId);

            // A null customFieldList throws here, after the old fields have already been removed.
            foreach (AddressListRecipientCustomField customField in customFieldList)
            {
                // Each field is re-pointed at identicalId before its Create, so entries taken from
                // another recipient are saved under this one.
                customField.IdenticalId = identicalId;
                customField.Create();
            }
        }
        #endregion

        #region Searching
        /// <summary>
        /// Runs one page of the list search and returns mapped instances plus the full match count.
        /// The isActive argument is not added to the parameters.
        /// </summary>
        public static List<AddressListRecipient> GetSearchPageableList(int listId, int pageIndex, int pageSize, bool inAll, bool inName, bool inSurname, bool inPhone, bool inEmail, bool inTcKimlik, bool inVergiNo, object isActive, SMSCenter.SystemClasses.Address.EPermissionStatus permissionStat, string filterText, out int totalCount)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();

            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", (int)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", (int)pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", (int)pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InAll", (bool)inAll) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InName", (bool)inName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InSurname", (bool)inSurname) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InPhone", (bool)inPhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InEmail", (bool)inEmail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InTcKimlik", (bool)inTcKimlik) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InVergiNo", (bool)inVergiNo) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStat) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@FilterText", filterText) { Direction = ParameterDirection.Input });
            // @TotalCount is declared without a value; the procedure sets it and it is read after
            // the reader has been consumed.
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetSearchPageableList", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    // Every row becomes its own instance, in the order the procedure returns them.
                    while (_reader.Read())
                    {

                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            // Read after ExecuteReader returns, since ADO.NET fills output parameters only once
            // the data reader is closed. A NULL count would make this cast throw.
            totalCount = (int)param.Value;
            return _recipientList;
        }

        /// <summary>
        /// Returns the recipients whose activation details share a calendar day with the given
        /// history entry, limited to details dated today.
        /// </summary>
        public static List<AddressListRecipient> GetIYSOrgActivationHistoryDetail(int id)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();

            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@Id", (int)id) { Direction = ParameterDirection.Input });
            

            // dateadd(DAY, 0, datediff(day, 0, x)) is the T-SQL idiom that drops the time part, so
            // the join and the filter compare whole days. Because the WHERE clause tests a details
            // column, history rows with no matching details on that day produce no rows.
            MainSystem.Context.Databases.AddressBook.ExecuteReader(

                @"SELECT auidt.* FROM [smscenter_addressbook].[dbo].[AddressListRecipientIYSOrgActivationHistory] history
                left join [smscenter_addressbook].[dbo].[AddressListRecipientIYSOrgActivationDetails] details on dateadd(DAY,0, datediff(day,0, history.ProcessDate)) = dateadd(DAY,0, datediff(day,0, details.IYSOrgActivationDate))
                left join [smscenter_addressbook].[dbo].[AddressListRecipient] auidt on details.ListRecipientId = auidt.ListRecipientId
                 where dateadd(DAY,0, datediff(day,0, IYSOrgActivationDate)) = dateadd(DAY,0, datediff(day,0, GETDATE())) and history.Id = @Id",
            CommandType.Text, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate (SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {

                        // A detail whose ListRecipientId has no recipient row comes back with all
                        // auidt columns NULL and maps to a default instance with key 0.
                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            return _recipientList;
        }

        /// <summary>
        /// Builds the consent history for one recipient. The recipient is loaded by id, its
        /// FixedMobilePhone is prefixed with "+", and every report row is translated into display
        /// labels.
        /// </summary>
        public static List<SMSCenter.IYSOrg.IYSOrgActivationDetails> GetIYSOrgActivationDetail(int userId, int recipi)
        {
            List<SMSCenter.IYSOrg.IYSOrgActivationDetails> _activationDetail = new List<SMSCenter.IYSOrg.IYSOrgActivationDetails>();

            // GetUserById never returns null. For an unknown id, FixedMobilePhone on the default
            // instance is null, so the contact sent is just "+".
            string phone = "+" + GetUserById(recipi).FixedMobilePhone;
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", (int)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ContactDetail ", phone) { Direction = ParameterDirection.Input });


            // The report rows must include every column read below. The Id, UserId and
            // ListRecipientId columns are cast without NULL checks, so they must be non-null.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("iys_rpt_status", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
            delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    string consentType = "";
                    // "1", "2" and "3" map to the three channel labels; any other value leaves
                    // consentType empty.
                    switch (_reader["ConsentType"].ToString())
                    {
                        case "1":
                            consentType = "SMS";
                            break;
                        case "2":
                            consentType = "EMAIL";
                            break;
                        case "3":
                            consentType = "ARAMA";
                            break;
                    }

                    // Only an exact "Y" counts as consent given; any other value, including an
                    // empty or NULL column, gets the second label.
                    string consentRequest = _reader["ConsentRequest"].ToString() == "Y" ? "İzin Alındı" : "İzinden Çıkarıldı";
                    string requestStatus= _reader["RequestStatus"].ToString() == "success" ? "Başarılı" : "Başarısız";
                    // ConsentSource and Status go through Enum.Parse, which throws
                    // ArgumentException for text that is neither a member name nor a number. The
                    // two timestamps are sent through a short-date string and back, so their time
                    // part is dropped and a value of any hour comes out at midnight of the same
                    // day. RequestId and SubRequestId use Guid.Empty for NULL.
                    SMSCenter.IYSOrg.IYSOrgActivationDetails temp = new SMSCenter.IYSOrg.IYSOrgActivationDetails()
                    {
                        Id = (int)_reader["Id"],
                        UserId = (int)_reader["UserId"],
                        ConsentApplicationResponse = _reader["ConsentApplicationResponse"].ToString(),
                        ConsentApplicationStatus = _reader["ConsentApplicationStatus"].ToString(),
                        ConsentRequest = consentRequest,
                        ConsentSource = (SMSCenter.SystemClasses.Address.EPermissionSource)Enum.Parse(typeof(SMSCenter.SystemClasses.Address.EPermissionSource), _reader["ConsentSource"].ToString()),
                        ConsentTimestamp = _reader["ConsentTimestamp"] != DBNull.Value ? Convert.ToDateTime(Convert.ToDateTime(_reader["ConsentTimestamp"]).ToShortDateString()).Date : DateTime.MinValue,
                        ConsentType = consentType,
                        ContactDetail = _reader["ContactDetail"].ToString(),
                        CreationDate = _reader["CreationDate"] != DBNull.Value ? Convert.ToDateTime(Convert.ToDateTime(_reader["CreationDate"]).ToShortDateString()).Date : DateTime.MinValue,
                        ListRecipientId = (int)_reader["ListRecipientId"],
                        RequestId = _reader["RequestId"] == DBNull.Value ? Guid.Empty : Guid.Parse(_reader["RequestId"].ToString()),
                        RequestStatus = requestStatus,
                        Status = (SMSCenter.IYSOrg.EAddressListRecipientIYSOrgActivationDetailStatus)Enum.Parse(typeof(SMSCenter.IYSOrg.EAddressListRecipientIYSOrgActivationDetailStatus), _reader["Status"].ToString()),
                        SubRequestId = _reader["SubRequestId"] == DBNull.Value ? Guid.Empty : Guid.Parse(_reader["SubRequestId"].ToString()),
                        TransactionId = _reader["SubRequestId"].ToString(),
                        Description = _reader["Description"].ToString()
                    };
                    // One detail object is added per report row, in report order.
                    _activationDetail.Add(temp);

                }
            });
            return _activationDetail;
        }
        /// <summary>
        /// Same mapping as GetIYSOrgActivationDetail, but the contact string is taken as given with
        /// no recipient lookup and no "+" prefix added.
        /// </summary>
        public static List<SMSCenter.IYSOrg.IYSOrgActivationDetails> GetIYSLogHistory(int userId, string contact)
        {
            List<SMSCenter.IYSOrg.IYSOrgActivationDetails> _activationDetail = new List<SMSCenter.IYSOrg.IYSOrgActivationDetails>();

            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", (int)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ContactDetail ", contact) { Direction = ParameterDirection.Input });


            MainSystem.Context.Databases.AddressBook.ExecuteReader("iys_rpt_status", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
            delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    string consentType = "";
                    switch (_reader["ConsentType"].ToString())
                    {
                        case "1":
                            consentType = "SMS";
                            break;
                        case "2":
                            consentType = "EMAIL";
                            break;
                        case "3":
                            consentType = "ARAMA";
                            break;
                    }
                    // The consent labels here start in lower case, unlike
                    // GetIYSOrgActivationDetail, so code comparing labels across these methods
                    // must match the exact text.
                    string consentRequest = _reader["ConsentRequest"].ToString() == "Y" ? "izin alındı" : "izinden çıkarıldı";
                    string requestStatus = _reader["RequestStatus"].ToString() == "success" ? "Başarılı" : "Başarısız";
                    SMSCenter.IYSOrg.IYSOrgActivationDetails temp = new SMSCenter.IYSOrg.IYSOrgActivationDetails()
                    {
                        Id = (int)_reader["Id"],
                        UserId = (int)_reader["UserId"],
                        ConsentApplicationResponse = _reader["ConsentApplicationResponse"].ToString(),
                        ConsentApplicationStatus = _reader["ConsentApplicationStatus"].ToString(),
                        ConsentRequest = consentRequest,
                        ConsentSource = (SMSCenter.SystemClasses.Address.EPermissionSource)Enum.Parse(typeof(SMSCenter.SystemClasses.Address.EPermissionSource), _reader["ConsentSource"].ToString()),
                        ConsentTimestamp = _reader["ConsentTimestamp"] != DBNull.Value ? Convert.ToDateTime(Convert.ToDateTime(_reader["ConsentTimestamp"]).ToShortDateString()).Date : DateTime.MinValue,
                        ConsentType = consentType,
                        ContactDetail = _reader["ContactDetail"].ToString(),
                        CreationDate = _reader["CreationDate"] != DBNull.Value ? Convert.ToDateTime(Convert.ToDateTime(_reader["CreationDate"]).ToShortDateString()).Date : DateTime.MinValue,
                        ListRecipientId = (int)_reader["ListRecipientId"],
                        RequestId = _reader["RequestId"] == DBNull.Value ? Guid.Empty : Guid.Parse(_reader["RequestId"].ToString()),
                        RequestStatus = requestStatus,
                        Status = (SMSCenter.IYSOrg.EAddressListRecipientIYSOrgActivationDetailStatus)Enum.Parse(typeof(SMSCenter.IYSOrg.EAddressListRecipientIYSOrgActivationDetailStatus), _reader["Status"].ToString()),
                        SubRequestId = _reader["SubRequestId"] == DBNull.Value ? Guid.Empty : Guid.Parse(_reader["SubRequestId"].ToString()),
                        TransactionId = _reader["SubRequestId"].ToString(),
                        Description = _reader["Description"].ToString()
                    };
                    _activationDetail.Add(temp);

                }
            });
            return _activationDetail;
        }
        /// <summary>
        /// Same row mapping as GetIYSLogHistory, but selects this user's report rows by a start and
        /// end date instead of by one contact.
        /// </summary>
        public static List<SMSCenter.IYSOrg.IYSOrgActivationDetails> GetIYSLogHistoryBetweenDate(int userId, DateTime startDate, DateTime endDate)
        {
            List<SMSCenter.IYSOrg.IYSOrgActivationDetails> _activationDetail = new List<SMSCenter.IYSOrg.IYSOrgActivationDetails>();

            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", (int)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@StartDate", (DateTime)startDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@EndDate", (DateTime)endDate) { Direction = ParameterDirection.Input });

            // The date range is handled by the procedure; the mapping below repeats the one in
            // GetIYSLogHistory.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("iys_rpt_status_BetweenDate", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
            delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    string consentType = "";
                    switch (_reader["ConsentType"].ToString())
                    {
                        case "1":
                            consentType = "SMS";
                            break;
                        case "2":
                            consentType = "EMAIL";
                            break;
                        case "3":
                            consentType = "ARAMA";
                            break;
                    }
                    string consentRequest = _reader["ConsentRequest"].ToString() == "Y" ? "izin alındı" : "izinden çıkarıldı";
                    string requestStatus = _reader["RequestStatus"].ToString() == "success" ? "Başarılı" : "Başarısız";
                    SMSCenter.IYSOrg.IYSOrgActivationDetails temp = new SMSCenter.IYSOrg.IYSOrgActivationDetails()
                    {
                        Id = (int)_reader["Id"],
                        UserId = (int)_reader["UserId"],
                        ConsentApplicationResponse = _reader["ConsentApplicationResponse"].ToString(),
                        ConsentApplicationStatus = _reader["ConsentApplicationStatus"].ToString(),
                        ConsentRequest = consentRequest,
                        ConsentSource = (SMSCenter.SystemClasses.Address.EPermissionSource)Enum.Parse(typeof(SMSCenter.SystemClasses.Address.EPermissionSource), _reader["ConsentSource"].ToString()),
                        ConsentTimestamp = _reader["ConsentTimestamp"] != DBNull.Value ? Convert.ToDateTime(Convert.ToDateTime(_reader["ConsentTimestamp"]).ToShortDateString()).Date : DateTime.MinValue,
                        ConsentType = consentType,
                        ContactDetail = _reader["ContactDetail"].ToString(),
                        CreationDate = _reader["CreationDate"] != DBNull.Value ? Convert.ToDateTime(Convert.ToDateTime(_reader["CreationDate"]).ToShortDateString()).Date : DateTime.MinValue,
                        ListRecipientId = (int)_reader["ListRecipientId"],
                        RequestId = _reader["RequestId"] == DBNull.Value ? Guid.Empty : Guid.Parse(_reader["RequestId"].ToString()),
                        RequestStatus = requestStatus,
                        Status = (SMSCenter.IYSOrg.EAddressListRecipientIYSOrgActivationDetailStatus)Enum.Parse(typeof(SMSCenter.IYSOrg.EAddressListRecipientIYSOrgActivationDetailStatus), _reader["Status"].ToString()),
                        SubRequestId = _reader["SubRequestId"] == DBNull.Value ? Guid.Empty : Guid.Parse(_reader["SubRequestId"].ToString()),
                        TransactionId = _reader["SubRequestId"].ToString(),
                        Description = _reader["Description"].ToString()
                    };
                    _activationDetail.Add(temp);

                }
            });
            return _activationDetail;
        }
        /// <summary>
        /// Looks up one user's active brand settings on one of three fixed remote databases chosen
        /// by serverName. It returns null for an unknown name, for no matching row, and for any
        /// exception.
        /// </summary>
        public static SMSCenter.IYSOrg.IYSOrgBrands GetIYSOrgBrandsByUserIdWithMultipleDb(int userId, string serverName)
        {

                SMSCenter.IYSOrg.IYSOrgBrands _iob =   null;
            string query = null;
                // The match is exact and case-sensitive; any other serverName leaves query null
                // and skips the database call.
                switch (serverName)
                {
                    case "Server1":
                        query = "Select* from [SERVER1.DB.EXAMPLE].smscenter.dbo.UserSettingsIYSOrgBrands where IsActive = '1' and UserId = @UserId";
                        break;
                    case "Server6":
                        query = "Select* from [SERVER6.DB.EXAMPLE].smscenter.dbo.UserSettingsIYSOrgBrands where IsActive = '1' and UserId = @UserId";
                        break;
                    case "Server7":
                        query = "Select* from [SERVER7.DB.EXAMPLE].smscenter.dbo.UserSettingsIYSOrgBrands where IsActive = '1' and UserId = @UserId";
                    break;
                }

            // Every failure is turned into a null result, so callers cannot tell a database error
            // from a missing row.
            try
            {
                // A null query means serverName was not recognized; control goes straight to the
                // return null below.
                if (query != null)
                {
                    List<SqlParameter> plst = new List<SqlParameter>()
                { new SqlParameter("@UserId", (int)userId) { Direction = ParameterDirection.Input }};

                    MainSystem.Context.Databases.System.ExecuteReader(query, CommandType.Text, CommandBehavior.CloseConnection, plst.ToArray(),
                    delegate (SqlDataReader _reader)
                    {
                        // Only the first active row is mapped; NULL columns become 0, false or
                        // null.
                        if (_reader.Read())
                        {
                            _iob = new SMSCenter.IYSOrg.IYSOrgBrands()
                            {
                                BrandCode = _reader["BrandCode"] == DBNull.Value ? 0 : (int)_reader["BrandCode"],
                                CompanyInfo = _reader["CompanyInfo"] == DBNull.Value ? null : _reader["CompanyInfo"].ToString(),
                                Id = _reader["Id"] == DBNull.Value ? 0 : (int)_reader["Id"],
                                IsActive = _reader["IsActive"] != DBNull.Value && (bool)_reader["IsActive"],
                                IYSCode = _reader["IYSCode"] == DBNull.Value ? 0 : (int)_reader["IYSCode"],
                                ServerId = _reader["ServerId"] == DBNull.Value ? (byte)0 : (byte)_reader["ServerId"],
                                SmsBrandCode = _reader["SmsBrandCode"] == DBNull.Value ? 0 : (int)_reader["SmsBrandCode"],
                                SmsIsActive = _reader["SmsIsActive"] != DBNull.Value && (bool)_reader["SmsIsActive"],
                                SmsIYSCode = _reader["SmsIYSCode"] == DBNull.Value ? 0 : (int)_reader["SmsIYSCode"],
                                SmsPermissionStatus = _reader["SmsPermissionStatus"] == DBNull.Value ? (byte)0 : (byte)_reader["SmsPermissionStatus"],
                                UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"]
                            };
                        }
                    });
                    // Still null here when the query ran but returned no rows.
                    return _iob;
                }
                // Reached only when serverName matched none of the three cases.
                return null;
            }
            catch (Exception)
            {
                // Any exception from the query or the casts ends up here.
                return null;
            }
        }
        /// <summary>
        /// Collects this user's history rows between the two dates; each row's column mapping is
        /// delegated to AddressListRecipientCustom.ReadParametersFromReader.
        /// </summary>
        public static List<AddressListRecipientCustom> GetHistoryBetweenDate(int userId, DateTime startDate, DateTime endDate)
        {
            List<AddressListRecipientCustom> _recipientList = new List<AddressListRecipientCustom>();
            List<SqlParameter> plst = new List<SqlParameter>() { 
            new SqlParameter("@UserId",  userId) { Direction = ParameterDirection.Input },
            new SqlParameter("@StartDate",  startDate) { Direction = ParameterDirection.Input },
            new SqlParameter("@EndDate", endDate) { Direction = ParameterDirection.Input }
            };

            MainSystem.Context.Databases.AddressBook.ExecuteReader(

                "AddressListRecipient_GetHistoryBetweenDate",
                CommandType.StoredProcedure, 
                CommandBehavior.CloseConnection, 
                plst.ToArray(),
                delegate (SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipientCustom temp = new AddressListRecipientCustom();
                        // The custom type's own static mapper fills each row, so the columns it
                        // needs are defined there, not by this class's mapper.
                        AddressListRecipientCustom.ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            return _recipientList;
        }

        /// <summary>
        /// Returns one page of KVKK list rows plus the total count. The kvkkStatus name is turned
        /// into the numeric text the procedure receives.
        /// </summary>
        public static List<AddressListRecipientCustomForKVKKList> GetKVKKListBetweenDate(int userId, DateTime startDate, DateTime endDate, int pageIndex, string kvkkStatus, int pageSize, out int totalCount)
        {
            List<AddressListRecipientCustomForKVKKList> _recipientList = new List<AddressListRecipientCustomForKVKKList>();
            // Each known status name is replaced by its number as text. For example "Permitted"
            // becomes "1" and "WhiteList" becomes "4".
            switch (kvkkStatus)
            {
                case "Unknown":
                    kvkkStatus = "0";
                    break;
                case "Permitted":
                    kvkkStatus = "1";
                    break;
                case "NotPermitted":
                    kvkkStatus = "2";
                    break;
                case "WhiteList":
                    kvkkStatus = "4";
                    break;
                case "OnlyNotBlackList":
                    kvkkStatus = "5";
                    break;
                // Any other text, such as a value already given as "3", is passed through
                // unchanged. A null kvkkStatus reaches this branch and throws
                // NullReferenceException on ToString.
                default:
                    kvkkStatus = kvkkStatus.ToString();
                    break;
            }

            // @KVKKStatus is sent as a string, not a byte, so the procedure receives the text
            // produced by the switch above.
            List<SqlParameter> plst = new List<SqlParameter>() { 
            new SqlParameter("@UserId",  userId) { Direction = ParameterDirection.Input },
            new SqlParameter("@KVKKStatus",  kvkkStatus) { Direction = ParameterDirection.Input },
            new SqlParameter("@StartDate",  startDate) { Direction = ParameterDirection.Input },
            new SqlParameter("@EndDate", endDate) { Direction = ParameterDirection.Input },
            new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input },
            new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input }
            };
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            MainSystem.Context.Databases.AddressBook.ExecuteReader(

                "AddressListRecipient_GetKVKKBetweenDateWithPaging",
                CommandType.StoredProcedure,
                CommandBehavior.CloseConnection,
                plst.ToArray(),
                delegate (SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipientCustomForKVKKList temp = new AddressListRecipientCustomForKVKKList();
                        AddressListRecipientCustomForKVKKList.ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });

            // Available only after the reader is finished; the cast needs the procedure to set a
            // non-NULL count.
            totalCount = (int)param.Value;
            return _recipientList;
        }

        /// <summary>
        /// Paged form of GetHistoryBetweenDate; the rows are mapped by
        /// AddressListRecipientCustom_V2 and the total count comes back through the output
        /// parameter.
        /// </summary>
        public static List<AddressListRecipientCustom_V2> GetHistoryBetweenDate_V2(int userId, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, out int totalCount)
        {
            List<AddressListRecipientCustom_V2> _recipientList = new List<AddressListRecipientCustom_V2>();
            List<SqlParameter> plst = new List<SqlParameter>() { 
            new SqlParameter("@UserId",  userId) { Direction = ParameterDirection.Input },
            new SqlParameter("@StartDate",  startDate) { Direction = ParameterDirection.Input },
            new SqlParameter("@EndDate", endDate) { Direction = ParameterDirection.Input },
            new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input },
            new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input }
            };
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            MainSystem.Context.Databases.AddressBook.ExecuteReader(

                "AddressListRecipient_GetHistoryBetweenDatePaging",
                CommandType.StoredProcedure,
                CommandBehavior.CloseConnection,
                plst.ToArray(),
                delegate (SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipientCustom_V2 temp = new AddressListRecipientCustom_V2();
                        AddressListRecipientCustom_V2.ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });

            // Read once the reader callback has finished, as with the other paged readers.
            totalCount = (int)param.Value;
            return _recipientList;
        }

        /// <summary>
        /// Runs the history procedure once per number and appends all rows to one list in the order
        /// of the input numbers.
        /// </summary>
        public static List<AddressListRecipientCustom_V2> GetHistoryByMobileNumber_V2(int userId, string[] mobileNumbers)
        {
            List<AddressListRecipientCustom_V2> _recipientList = new List<AddressListRecipientCustom_V2>();
            // An empty array makes no database call and returns an empty list; a null array throws
            // here.
            foreach (var mobileNumber in mobileNumbers)
            {
                List<SqlParameter> plst = new List<SqlParameter>() { 
            new SqlParameter("@UserId",  userId) { Direction = ParameterDirection.Input },
            new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input }
            };
                // Each iteration builds its own parameter list, because SqlParameter objects
                // cannot be shared across commands that are both still alive.
                MainSystem.Context.Databases.AddressBook.ExecuteReader(

                    "AddressListRecipient_GetHistoryByMobileNumber",
                    CommandType.StoredProcedure,
                    CommandBehavior.CloseConnection,
                    plst.ToArray(),
                    delegate (SqlDataReader _reader)
                    {
                        while (_reader.Read())
                        {
                            AddressListRecipientCustom_V2 temp = new AddressListRecipientCustom_V2();
                            AddressListRecipientCustom_V2.ReadParametersFromReader(_reader, temp);
                            _recipientList.Add(temp);

                        }
                    });
            }

            return _recipientList;
        }

        /// <summary>
        /// Paged, filtered and ordered recipient list. Any filter given as 0, empty or
        /// DateTime.MinValue is sent as NULL, and the two status enums are always sent as bytes.
        /// </summary>
        public static List<AddressListRecipient> GetListPageableWithFilter(int listId, int userId, int pageIndex, int pageSize,
                            string orderColumnName, bool orderAscending, string name, string surname, string fixedMobilePhone,
                            string email, string tcKimlik, string vergiNo, DateTime birthdate, EPermissionStatus permissionStat, EKVKKPermissionStatus kvkkPermissionStat, DateTime createDate, out int totalCount)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            #region Additional Parameters
            // 0 for listId or userId becomes NULL, so the procedure receives "not given" rather
            // than a key of 0.
            plst.Add(new SqlParameter("@ListId", (listId == 0) ? DBNull.Value : (object)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", (userId == 0) ? DBNull.Value : (object)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Name", (String.IsNullOrEmpty(name)) ? DBNull.Value : (object)name) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Surname", (String.IsNullOrEmpty(surname)) ? DBNull.Value : (object)surname) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@FixedMobilePhone", (String.IsNullOrEmpty(fixedMobilePhone)) ? DBNull.Value : (object)fixedMobilePhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", (String.IsNullOrEmpty(email)) ? DBNull.Value : (object)email) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@TcKimlik", (String.IsNullOrEmpty(tcKimlik)) ? DBNull.Value : (object)tcKimlik) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@VergiNo", (String.IsNullOrEmpty(vergiNo)) ? DBNull.Value : (object)vergiNo) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Birthdate", (birthdate == DateTime.MinValue) ? DBNull.Value : (object)birthdate) { Direction = ParameterDirection.Input });
            // The status filters have no NULL mapping here, unlike the Free handling in
            // GetListPageableWithOrderAndFilterDt; every enum value is sent as its byte.
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStat) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (byte)kvkkPermissionStat) { Direction = ParameterDirection.Input });

            plst.Add(new SqlParameter("@CreateDate", (createDate == DateTime.MinValue) ? DBNull.Value : (object)createDate) { Direction = ParameterDirection.Input });
            #endregion

            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetListPageableWithFilter", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {

                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            // The count covers all filtered rows, not just this page.
            totalCount = (int)param.Value;
            return _recipientList;
        }

        /// <summary>
        /// Ordered overload; an empty orderColumnName is sent as NULL, and listId and userId are
        /// sent even when 0.
        /// </summary>
        public static List<AddressListRecipient> GetListPageable(int listId, int userId, int pageIndex, int pageSize, string orderColumnName, bool orderAscending, out int totalCount)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);

            // Uses the WithOrder procedure, which GetListPageableDt also calls to return a
            // DataTable.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetListPageableWithOrder", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {

                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            totalCount = (int)param.Value;
            return _recipientList;
        }

        /// <summary>
        /// Unordered overload that calls the plain pageable procedure with no ordering parameters.
        /// </summary>
        public static List<AddressListRecipient> GetListPageable(int listId, int userId, int pageIndex, int pageSize, out int totalCount)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);

            // Each row becomes a mapped instance; the total comes through @TotalCount.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetListPageable", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {

                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            totalCount = (int)param.Value;
            return _recipientList;
        }

        /// <summary>
        /// Returns every recipient of a list for this user, with no paging, so the result can be as
        /// large as the list.
        /// </summary>
        public static List<AddressListRecipient> GetListByListId(int listId, int userId)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();

            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
     
            

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetListByListId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {

                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            return _recipientList;
        }
        public static DataTable GetSearchPageableListDt(int userId, int listId, int pageIndex, int pageSize, bool inAll, bool inName, bool inSurname, bool inPhone, bool inEmail, bool inTcKimlik, bool inVergiNo, object isActive, SMSCenter.SystemClasses.Address.EPermissionStatus permissionStat, string filterText, string orderColumn, bool orderColumnAsc, out int totalCount)
        {

            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", (userId == 0) ? DBNull.Value : (object)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ListId", (listId == 0) ? DBNull.Value : (object)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", (int)pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", (int)pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InAll", (bool)inAll) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InName", (bool)inName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InSurname", (bool)inSurname) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InPhone", (bool)inPhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InEmail", (bool)inEmail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InTcKimlik", (bool)inTcKimlik) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@InVergiNo", (bool)inVergiNo) { Direction = ParameterDirection.Input });
            // isActive is an object so callers can pass null for "any"; null becomes DBNull.Value
            // and any other value is sent as it is.
            plst.Add(new SqlParameter("@IsActive", isActive == null ? DBNull.Value : isActive) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStat) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@FilterText", filterText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumn)) ? DBNull.Value : (object)orderColumn) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderColumnAsc) { Direction = ParameterDirection.Input });
            
            
                
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);

            
            // ExecuteDataTable fills the table from the procedure's result set, so no instances
            // are mapped and columns keep their database names.
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressListRecipient_GetSearchPageableList", CommandType.StoredProcedure, plst.ToArray());
            // The count is read only after the table has been filled.
            totalCount = (int)param.Value;
            return dt;

        }

        public static DataTable AddressListRecipientGetSearchPageableListAllList(int UserId, int pageIndex, int pageSize, bool inAll, bool inName, bool inSurname, bool inBirthdate, bool inPhone, bool inEmail, bool inTcKimlik, bool inVergiNo, bool inPermissionStatus,
         EPermissionStatus permissionStatus, bool inKVKKPermissionStatus, EKVKKPermissionStatus kVKKPermissionStatus, string filterText, out int totalCount)
        {
            List<SqlParameter> plst;

            // prepare creates plst, so the parameters added below come after the @ValN search
            // values.
            string command = prepare(inAll, inName, inSurname, inBirthdate, inPhone, inEmail, inTcKimlik, inVergiNo, inPermissionStatus, permissionStatus, inKVKKPermissionStatus, kVKKPermissionStatus, filterText, out plst);

            plst.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
            // The owner condition is appended after the bracketed search clause. A filter that
            // produced "(1=1)" therefore still limits the rows to this user.
            command += " AND UserId=@UserId ";
            // The status condition is added only when requested; otherwise no @PermissionStatus
            // parameter exists, and the SQL does not refer to one.
            if (inPermissionStatus)
            {
                plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
                command += " AND PermissionStatus=@PermissionStatus ";
            }

            // PageIndex is 1-based in the OFFSET formula below: pageIndex 3 with pageSize 20 skips
            // 40 rows and returns rows 41 to 60. pageIndex 0 gives a negative offset, which SQL
            // Server rejects.
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });

            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);



            // The first SELECT only assigns @TotalCount and returns no rows to the client, so the
            // table is filled from the second statement. ROW_NUMBER is ordered by ListRecipientId,
            // so pages follow key order.
            string query = @"
               
                
			        SELECT @TotalCount=count(0)
			        FROM AddressListRecipient with(nolock)
			        WHERE {0}						

			
				    SELECT ROW_NUMBER() OVER (ORDER BY ListRecipientId) AS [row_number], *
				    FROM AddressListRecipient with(nolock)
				    WHERE {0}				 
				    order by [row_number]
				    OFFSET ( ( @PageIndex - 1 ) * @PageSize ) ROWS
				    FETCH NEXT @PageSize ROWS ONLY      ";


            // {0} appears twice, so the same WHERE text goes into both statements and the count
            // always matches the paged rows.
            query = string.Format(query, command);


            // Inline SQL is run as CommandType.Text; every value goes through the parameters, and
            // only column names and fixed text come from code.
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable(query, CommandType.Text,
                                    plst.ToArray());


            // Set by the assignment SELECT inside the batch and read after the table has been
            // filled.
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// List-scoped version of the previous search, with a join to RecipientList so that the
        /// ListId condition can apply.
        /// </summary>
        public static DataTable AddressListRecipientGetSearchPageableInList(int ListId, int UserId, int pageIndex, int pageSize, bool inAll, bool inName, bool inSurname, bool inBirthdate, bool inPhone, bool inEmail, bool inTcKimlik, bool inVergiNo, bool inPermissionStatus,
          EPermissionStatus permissionStatus, bool inKVKKPermissionStatus, EKVKKPermissionStatus kVKKPermissionStatus, string filterText,out int totalCount)
        {
            List<SqlParameter> plst;

            string command = prepare(inAll, inName, inSurname, inBirthdate, inPhone, inEmail, inTcKimlik, inVergiNo, inPermissionStatus, permissionStatus, inKVKKPermissionStatus, kVKKPermissionStatus, filterText, out plst);

            plst.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
            // Filters on the joined RL.ListId. Because this condition sits in WHERE, recipients
            // without a RecipientList row drop out even though the join is LEFT.
            command += " AND RL.ListId=@ListId ";
            plst.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
            command += " AND UserId=@UserId ";
            if (inPermissionStatus)
            {
                plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
                command += " AND PermissionStatus=@PermissionStatus ";
            }

            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            // Same two-statement batch as the user-wide search, but selecting R.* so the table has
            // the recipient columns plus row_number.
            string query = @"
			    SELECT @TotalCount=count(0)
			    FROM AddressListRecipient R with(nolock) LEFT JOIN RecipientList RL ON R.ListRecipientId = RL.ListRecipientId
			    WHERE {0}						

			
				SELECT ROW_NUMBER() OVER (ORDER BY R.ListRecipientId) AS [row_number], R.*
				FROM AddressListRecipient R with(nolock) LEFT JOIN RecipientList RL ON R.ListRecipientId = RL.ListRecipientId
				WHERE {0}				 
				order by [row_number]
				OFFSET ( ( @PageIndex - 1 ) * @PageSize ) ROWS
				FETCH NEXT @PageSize ROWS ONLY";

            // The combined condition fills both {0} slots, as in the user-wide search.
            query = string.Format(query, command);


            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable(query, CommandType.Text,
                                    plst.ToArray());


            totalCount = (int)param.Value;
            return dt;
        }

        private static string prepare(bool inAll, bool inName, bool inSurname, bool inBirthdate, bool inPhone, bool inEmail, bool inTcKimlik, bool inVergiNo, bool inPermissionStatus,
          EPermissionStatus permissionStatus, bool inKVKKPermissionStatus, EKVKKPermissionStatus kVKKPermissionStatus, string filterText, out List<SqlParameter> _paramList)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string filterParam = "";
            // filterText must not be null, because ParseSearchString calls StartsWith on it first.
            string[] parsedFilter = ParseSearchString(filterText);
            for (int i = 0; i < parsedFilter.Length; i++)
            {
                // Parameter names are numbered by token position, so "a b" gives @Val0 = "%a%" and
                // @Val1 = "%b%".
                parameters.Add(string.Format("@Val{0}", i), parsedFilter[i]);
            }
            List<string> _columnList = new List<string>();
            // inAll selects the six columns listed in this branch and ignores the individual
            // flags; Email is searched only through inEmail in the else branch.
            if (inAll)
            {
                _columnList.Add("Name");
                _columnList.Add("Surname");
                _columnList.Add("Birthdate");
                _columnList.Add("MobilePhone");
                _columnList.Add("TcKimlik");
                _columnList.Add("VergiNo");
            }
            else
            {
                if (inName)
                {
                    _columnList.Add("Name");
                }
                if (inSurname)
                {
                    _columnList.Add("Surname");
                }
                if (inBirthdate)
                {
                    _columnList.Add("Birthdate");
                }
                if (inPhone)
                {
                    _columnList.Add("MobilePhone");
                }
                if (inEmail)
                {
                    _columnList.Add("Email");
                }
                if (inTcKimlik)
                {
                    _columnList.Add("TcKimlik");
                }
                if (inVergiNo)
                {
                    _columnList.Add("VergiNo");
                }
            }

            // Every selected column is paired with every @ValN name; the values themselves stay in
            // parameters and never enter the SQL text.
            filterParam = CreateSqlFilter(_columnList.ToArray(), new List<string>(parameters.Keys).ToArray());
            // An empty clause happens when no column is selected or the filter produced no tokens,
            // for example an empty or blank filterText. Both cases fall back to a clause that
            // matches every row.
            if (filterParam == string.Empty)
            {
                filterParam = "1=1";
            }
            // The outer brackets keep the OR chain together when the callers append " AND …"
            // conditions.
            filterParam = string.Format("({0})", filterParam);
            _paramList = new List<SqlParameter>();
            // One SqlParameter per token, with the type inferred from the string value.
            foreach (string parameterName in parameters.Keys)
            {
                SqlParameter param = new SqlParameter(parameterName, parameters[parameterName]);
                _paramList.Add(param);
            }

            return filterParam;
        }

        protected static string CreateSqlFilter(string[] fields, string[] parameterNames)
        {
            string _sqlNewFilter = string.Empty;
            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i];
                for (int j = 0; j < parameterNames.Length; j++)
                {
                    // Field names come from fixed strings in prepare, so only those column names
                    // reach the SQL text.
                    _sqlNewFilter += string.Format("{0} LIKE {1} ", field, parameterNames[j]);
                    // Adds OR between the values of one field, but not after its last value.
                    if (j < parameterNames.Length - 1 && _sqlNewFilter != string.Empty)
                    {
                        _sqlNewFilter += "OR ";
                    }
                }
                // Adds OR between fields. The empty check keeps a leading OR out when the inner
                // loop added nothing, as happens when parameterNames is empty.
                if (i < fields.Length - 1 && _sqlNewFilter != string.Empty)
                {
                    _sqlNewFilter += "OR ";
                }

            }
            if (_sqlNewFilter != string.Empty)
            {
                // Brackets are added only around a non-empty clause, so an empty result stays
                // exactly string.Empty for the check in prepare.
                _sqlNewFilter = " (" + _sqlNewFilter + ") ";
            }

            return _sqlNewFilter;
        }

        /// <summary>
        /// Splits a search string into LIKE patterns. Plain words are wrapped in %, quoted phrases
        /// are kept exact without their quotes, and a "bd…-…" form is turned into one reversed
        /// pattern. For example, foo "bar baz" gives "%foo%" and "bar baz". The argument must not
        /// be null.
        /// </summary>
        public static string[] ParseSearchString(string searchString)
        {
            // \x22 is the double-quote character. The pattern matches either a whole quoted phrase
            // or a run of word characters, %, @, . and :, so other punctuation and spaces separate
            // tokens.
            string mRegex = @"\x22[^\x22]*?\x22|[\w%@.:]+";
            List<string> keyArray = new List<string>();
            // The "bd" prefix with a dash bypasses normal tokenizing and returns a single pattern.
            // Matching is case-sensitive and at the very start of the string.
            if (searchString.StartsWith("bd") && searchString.Contains("-"))
            {
                // After "bd" is removed, the dash-separated parts are folded in reverse: "bd05-12"
                // gives the parts 05 and 12 and the pattern "%12-05%". With three parts,
                // "bd01-02-03" folds to "%03-%02-01%%".
                keyArray.Add(searchString.Remove(0, 2).Split('-').Aggregate((a, b) => "%" + b + "-" + a + "%"));
                return keyArray.ToArray();
            }
            // Each regex match becomes one token in input order; an input with no matching
            // characters yields an empty array.
            foreach (Match m in Regex.Matches(searchString, mRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                keyArray.Add(m.Value);
            }
            for (int i = 0; i < keyArray.Count; ++i)
            {
                string key = keyArray[i];
                key = key.Trim();
                // A quoted token is used without wildcards, so it matches only the exact text
                // unless the user typed % inside the quotes.
                if (key.StartsWith("\"") && key.EndsWith("\""))
                {
                    // Removes just the first and last characters, the two quotes.
                    key = key.Substring(1, key.Length-2);
                }
                else
                {
                    // Unquoted tokens get % added only where one is missing, so "%abc" becomes
                    // "%abc%" rather than "%%abc%".
                    if (!key.StartsWith("%"))
                        key = "%" + key;

                    if (!key.EndsWith("%"))
                        key = key + "%";
                }
                keyArray[i] = key;
            }
            return keyArray.ToArray();

        }

        public static DataTable GetListPageableWithFilterDt(int listId, int userId, int pageIndex, int pageSize,
                           string orderColumnName, bool orderAscending,
                           string name, string surname, string fixedMobilePhone, string email, string tcKimlik, string vergiNo, DateTime birthdate, bool isActive,
                           EPermissionStatus permissionStat, EKVKKPermissionStatus kvkkPermissionStat, DateTime createDate, out int totalCount)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            #region Additional Parameters
            plst.Add(new SqlParameter("@ListId", (listId == 0) ? DBNull.Value : (object)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", (userId == 0) ? DBNull.Value : (object)userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", (int)pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", (int)pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", (bool)orderAscending) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Name", (String.IsNullOrEmpty(name)) ? DBNull.Value : (object)name) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Surname", (String.IsNullOrEmpty(surname)) ? DBNull.Value : (object)surname) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@FixedMobilePhone", (String.IsNullOrEmpty(fixedMobilePhone)) ? DBNull.Value : (object)fixedMobilePhone) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", (String.IsNullOrEmpty(email)) ? DBNull.Value : (object)email) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@TcKimlik", (String.IsNullOrEmpty(tcKimlik)) ? DBNull.Value : (object)tcKimlik) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@VergiNo", (String.IsNullOrEmpty(vergiNo)) ? DBNull.Value : (object)vergiNo) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Birthdate", (birthdate == DateTime.MinValue) ? DBNull.Value : (object)birthdate) { Direction = ParameterDirection.Input });
            // Unlike the search methods, IsActive here is a plain bool, so there is no "any" value
            // to pass.
            plst.Add(new SqlParameter("@IsActive", (bool)isActive) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStat) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (byte)kvkkPermissionStat) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CreateDate", (createDate == DateTime.MinValue) ? DBNull.Value : (object)createDate) { Direction = ParameterDirection.Input });
            #endregion
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            // Same procedure as GetListPageableWithFilter; only the result shape differs.
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressListRecipient_GetListPageableWithFilter", CommandType.StoredProcedure, plst.ToArray());
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// Returns the list's recipients as selected by the procedure for this user, with no
        /// paging.
        /// </summary>
        public static List<AddressListRecipient> GetListIsActiveSMSNull(int listId, int userId)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>()
                                      { 
                                         new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input },
                                         new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input }
                                      };



            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetListIsActiveSmsNull", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {

                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);

                    }
                });
            return _recipientList;
        }

        #region DataTable
        /// <summary>
        /// DataTable form of the ordered GetListPageable. The _recipientList created below is not
        /// used, and the helper receives 90 as its last argument.
        /// </summary>
        public static DataTable GetListPageableDt(int listId, int userId, int pageIndex, int pageSize, string orderColumnName, bool orderAscending, out int totalCount)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            // The count is read after the table has been filled.
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetListPageableWithOrder", CommandType.StoredProcedure, plst.ToArray(),90);
            totalCount = (int)param.Value;
            return dt;
        }
        //Tüm Alanlar Uygun
        public static DataTable GetListPageableWithOrderAndFilterDt(int userId, int listId, DateTime birthdate, DateTime createDate, Nullable<EPermissionStatus> permissionStatus, Nullable<EKVKKPermissionStatus> kvkkPermissionStatus,
                                                                    int pageIndex, int pageSize,string searchColumnName, string orderColumnName, string searchStr, bool orderAscending)
        {
            // Converts the 1-based page into a row offset: page 1 gives 0, and page 4 with
            // pageSize 25 gives 75.
            int offset = ((pageIndex-1) * pageSize);
                                                 
            List<SqlParameter> plst = new List<SqlParameter>();

            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            // listId 0 is sent as NULL; userId is always sent.
            plst.Add(new SqlParameter("@ListId", listId == 0 ? DBNull.Value : (object)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Birthdate", birthdate == DateTime.MinValue ? DBNull.Value : (object)birthdate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CreateDate", createDate == DateTime.MinValue ? DBNull.Value : (object)createDate) { Direction = ParameterDirection.Input });
            // Free is sent as NULL. Any other value is boxed as the enum itself rather than cast
            // to byte, and a null Nullable boxes to a null reference, which ADO.NET treats as a
            // parameter with no value rather than as DBNull.
            plst.Add(new SqlParameter("@PermissionStatus", (permissionStatus == EPermissionStatus.Free? DBNull.Value: (object)permissionStatus) ) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (kvkkPermissionStatus == EKVKKPermissionStatus.Free ? DBNull.Value : (object)kvkkPermissionStatus)) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Offset", (int)offset) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", (int)pageSize) { Direction = ParameterDirection.Input });
            // Empty search and order names become NULL; otherwise the procedure receives the
            // column names as given.
            plst.Add(new SqlParameter("@SearchColumnName", (String.IsNullOrEmpty(searchColumnName)) ? DBNull.Value : (object)searchColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@SearchStr", (String.IsNullOrEmpty(searchStr)) ? DBNull.Value : (object)searchStr) { Direction = ParameterDirection.Input });
            // This returns rows only; the matching count comes from
            // GetListPageableWithOrderAndFilterDt_TotalCount, which must be given the same filter
            // arguments to agree.
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetListPageableWithOrderAndFilter", CommandType.StoredProcedure, plst.ToArray(), 90);
            return dt;
        }

        //Tüm Alanlar Uygun
        public static int GetListPageableWithOrderAndFilterDt_TotalCount(int userId, int listId, DateTime birthdate, DateTime createDate, Nullable<EPermissionStatus> permissionStatus, 
                                                                            Nullable<EKVKKPermissionStatus> kvkkPermissionStatus, string searchColumnName, string searchStr)
        {
            List<SqlParameter> plst = new List<SqlParameter>();

            // These filters mirror the data method's parameters, without the paging and ordering
            // ones, so both procedures see the same conditions.
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ListId", listId == 0 ? DBNull.Value : (object)listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Birthdate", birthdate == DateTime.MinValue ? DBNull.Value : (object)birthdate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CreateDate", createDate == DateTime.MinValue ? DBNull.Value : (object)createDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (permissionStatus == EPermissionStatus.Free ? DBNull.Value : (object)permissionStatus)) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (kvkkPermissionStatus == EKVKKPermissionStatus.Free ? DBNull.Value : (object)kvkkPermissionStatus)) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@SearchColumnName", (String.IsNullOrEmpty(searchColumnName)) ? DBNull.Value : (object)searchColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@SearchStr", (String.IsNullOrEmpty(searchStr)) ? DBNull.Value : (object)searchStr) { Direction = ParameterDirection.Input });

            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_GetListPageableWithOrderAndFilter_TotalCount", CommandType.StoredProcedure, plst.ToArray());
            // A NULL output gives 0 instead of an invalid cast.
            if (param.Value != DBNull.Value) return (int)param.Value; else return 0;
        }
        /// <summary>
        /// DataTable form of the unordered GetListPageable.
        /// </summary>
        public static DataTable GetListPageableDt(int listId, int userId, int pageIndex, int pageSize, out int totalCount)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetListPageable", CommandType.StoredProcedure, plst.ToArray(),90);
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// Returns one page of this user's rows filtered by a raw permission byte, together with
        /// the total count.
        /// </summary>
        public static DataTable GetIYSListPageableDt(int userId, byte permissionStatus, int pageIndex, int pageSize, out int totalCount)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetIYSListPageable", CommandType.StoredProcedure, plst.ToArray(), 90);
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// Ordered overload. The out count sits before orderAscending in the parameter list, so
        /// named arguments help avoid mixing it up with the previous overload.
        /// </summary>
        public static DataTable GetIYSListPageableDt(int userId, byte permissionStatus, int pageIndex, int pageSize, string orderColumnName, out int totalCount, bool orderAscending)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetIYSListPageableWithOrder", CommandType.StoredProcedure, plst.ToArray(), 90);
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// Same shape as GetIYSListPageableDt, filtered by the KVKK status byte.
        /// </summary>
        public static DataTable GetKVKKListPageableDt(int userId, byte kvkkPermissionStatus, int pageIndex, int pageSize, out int totalCount)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", kvkkPermissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetKVKKListPageable", CommandType.StoredProcedure, plst.ToArray(), 90);
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// Ordered KVKK overload, with the same argument order as the ordered IYS one.
        /// </summary>
        public static DataTable GetKVKKListPageableDt(int userId, byte kvkkPermissionStatus, int pageIndex, int pageSize, string orderColumnName, out int totalCount, bool orderAscending)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", kvkkPermissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderColumnName", (String.IsNullOrEmpty(orderColumnName)) ? DBNull.Value : (object)orderColumnName) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            SqlParameter param = new SqlParameter("@TotalCount", SqlDbType.Int);
            param.Direction = ParameterDirection.Output;
            plst.Add(param);
            DataTable dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTableTimeoutless("AddressListRecipient_GetKVKKListPageableWithOrder", CommandType.StoredProcedure, plst.ToArray(),90);
            totalCount = (int)param.Value;
            return dt;
        }

        /// <summary>
        /// Returns a default instance with key 0 when no recipient matches, never null.
        /// </summary>
        public static AddressListRecipient GetRecipientByPhoneNumber(int userId, string phoneNumber)
        {
            AddressListRecipient _recipient = new AddressListRecipient();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PhoneNumber", phoneNumber) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetRecipientByPhoneNumber", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    // Every row is mapped into the same instance, so with several matches the last
                    // row's values win.
                    while (_reader.Read())
                    {
                        ReadParametersFromReader(_reader, _recipient);
                    }
                });
            return _recipient;
        }

        /// <summary>
        /// Calls a different procedure from GetRecipientByPhoneNumber (plural "Recipients") and
        /// returns every match as a separate instance.
        /// </summary>
        public static List<AddressListRecipient> GetRecipientsByPhoneNumber(int userId, string phoneNumber)
        {
            List<AddressListRecipient> _recipient = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PhoneNumber", phoneNumber) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipients_GetRecipientByPhoneNumber", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipient.Add(temp);
                    }
                });
            return _recipient;
        }

        #endregion

        #endregion

        #region Range helper methods for LongTask
        /// <summary>
        /// Shared by every caller in this process, so key reservations from this class run one at a
        /// time; it gives no ordering across processes.
        /// </summary>
        static object m_KeyLock = new object();

        public static int GetPrimaryKey()
        {
            // The whole database call runs inside the lock, so a slow call blocks other
            // reservations from this process.
            lock (m_KeyLock)
            {
                SqlParameter paramPrimaryKey = new SqlParameter("@PrimaryKey", SqlDbType.Int);
                paramPrimaryKey.Direction = ParameterDirection.Output;
                List<SqlParameter> plst = new List<SqlParameter>();
                plst.Add(new SqlParameter("@Range", SqlDbType.Int) { Value = 1, Direction = ParameterDirection.Input });
                plst.Add(paramPrimaryKey);
                MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_GetPrimaryKey", CommandType.StoredProcedure, plst.ToArray());
                // A NULL output would make this cast throw, so the procedure must always return a
                // key.
                return (int)paramPrimaryKey.Value;
            }
        }

        /// <summary>
        /// Reserves range consecutive keys with one call and returns the inclusive bounds.
        /// </summary>
        public static void GetPrimaryKeyRange(int range, out int startId, out int endId)
        {
            lock (m_KeyLock)
            {
                SqlParameter paramPrimaryKey = new SqlParameter("@PrimaryKey", SqlDbType.Int);
                paramPrimaryKey.Direction = ParameterDirection.Output;
                List<SqlParameter> plst = new List<SqlParameter>();
                plst.Add(new SqlParameter("@Range", SqlDbType.Int) { Value = range, Direction = ParameterDirection.Input });
                plst.Add(paramPrimaryKey);
                MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_GetPrimaryKey", CommandType.StoredProcedure, plst.ToArray());
                // The procedure's output is the last key of the block, so the first key is derived
                // from it.
                endId = (int)paramPrimaryKey.Value;
                // For range 100 and output 5100: startId = 5100 - 100 + 1 = 5001, so the block is
                // 5001 to 5100 inclusive. A range of 0 gives startId one above endId.
                startId = endId - range + 1;
            }

        }
        #endregion

        /// <summary>
        /// Its signature matches MatchEvaluator, so it can be passed to Regex.Replace. Group 1 of
        /// the match must capture the placeholder name, which is compared in lower case with seven
        /// built-in fields and then with the custom field names.
        /// </summary>
        public string RegexReplace(Match m)
        {
            string exp = string.Empty;
            // The comparison is case-insensitive: a captured "Surname" or "SURNAME" both select
            // this.Surname.
            switch (m.Groups[1].Value.ToLower())
            {
                case "name":
                    exp = this.Name;
                    break;
                case "surname":
                    exp = this.Surname;
                    break;
                case "mobilephone":
                    exp = this.MobilePhone;
                    break;
                case "email":
                    exp = this.Email;
                    break;
                case "tckimlik":
                    exp = this.TcKimlik;
                    break;
                case "vergino":
                    exp = this.VergiNo;
                    break;
                case "gender":
                    exp = this.Gender;
                    break;
                default:
                    exp = "";
                    break;
            }

            // The fallback runs for unknown names and also for a built-in field holding "". A
            // built-in field that is null gives null, not "", so its result is returned without
            // the fallback.
            if (exp == "")
            {
                // Reading RecipientCustomFieldList here can cause the one-time database load of
                // the custom fields.
                foreach (AddressListRecipientCustomField customField in this.RecipientCustomFieldList)
                {
                    // The first custom field whose FieldName matches, ignoring case, supplies the
                    // value; a name with no match returns "".
                    if (m.Groups[1].Value.ToLower().Equals(customField.CustomField.FieldName.ToLower()))
                    {
                        exp = customField.CustomFieldValue;
                        break;
                    }
                }
            }

            return exp;
        }

        /// <summary>
        /// The scalar result is unboxed straight to int, so the procedure must return an int and
        /// never an empty result.
        /// </summary>
        public int GetPhoneNumberCount(int userId, string phoneNumber)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PhoneNumber", phoneNumber) { Direction = ParameterDirection.Input });
            // An empty result set makes ExecuteScalar return null, and unboxing null throws
            // NullReferenceException.
            return (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetPhoneNumberCount", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Returns the recipient id for this user's number, or 0 when the procedure returns no row.
        /// </summary>
        public int GetPhoneNumberRecipientId(int userId, string phoneNumber)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PhoneNumber", phoneNumber) { Direction = ParameterDirection.Input });
            object PhoneNumberRecipientId = MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetPhoneNumberRecipientId", CommandType.StoredProcedure, plst.ToArray());
            // Only a null result maps to 0; a DBNull.Value result would fail the cast.
            if (PhoneNumberRecipientId != null)
                return (int)PhoneNumberRecipientId;
            else
                return 0;
        }

        /// <summary>
        /// Same as the two-argument overload, with the source type passed to the procedure as the
        /// enum value itself.
        /// </summary>
        public int GetPhoneNumberRecipientId(int userId, string phoneNumber, AddressListSourceType source)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PhoneNumber", phoneNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@DataSource", source) { Direction = ParameterDirection.Input });
            object PhoneNumberRecipientId = MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetPhoneNumberRecipientIdBySource", CommandType.StoredProcedure, plst.ToArray());
            if (PhoneNumberRecipientId != null)
                return (int)PhoneNumberRecipientId;
            else
                return 0;
        }

        /// <summary>
        /// Returns the recipient id for this user's email, with 0 when no row comes back.
        /// </summary>
        public int GetEmailRecipientId(int userId, string email)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", email) { Direction = ParameterDirection.Input });
            object EmailRecipientId = MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetEmailRecipientId", CommandType.StoredProcedure, plst.ToArray());
            if (EmailRecipientId != null)
                return (int)EmailRecipientId;
            else
                return 0;
        }

        /// <summary>
        /// Like GetPhoneNumberCount, the result must be a non-null int.
        /// </summary>
        public int GetEmailCount(int userId, string email)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", email) { Direction = ParameterDirection.Input });
            return (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetEmailCount", CommandType.StoredProcedure, plst.ToArray());
        }

        /// <summary>
        /// Get BirthDate LisRecipient
        /// </summary>
        public static List<AddressListRecipient> GetBirthDateList(int listId, DateTime scheduleDate)
        {
            // Selection for the schedule date is done by the procedure; each row is mapped with
            // the shared reader mapper.
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ScheduleDate", scheduleDate) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetBirthDatesInList", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);
                    }
                });
            return _recipientList;
        }

        /// <summary>
        /// Same pattern as GetBirthDateList, but selects by a custom date field identified by
        /// customFieldId.
        /// </summary>
        public static List<AddressListRecipient> GetCustomDateList(int listId, int customFieldId, DateTime scheduleDate)
        {
            List<AddressListRecipient> _recipientList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@CustomFieldId", customFieldId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ScheduleDate", scheduleDate) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetCustomDatesInList", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        _recipientList.Add(temp);
                    }
                });
            return _recipientList;
        }

        /// <summary>
        /// Reads the route for a phone number from the System database; it returns null when no row
        /// matches.
        /// </summary>
        public SMSCenter.Gateway.Routes.RouteItem GetMobilePhoneRoute(string phoneNumber)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@MobilePhone", phoneNumber) { Direction = ParameterDirection.Input });

            SMSCenter.Gateway.Routes.RouteItem _rIt = null;
            MainSystem.Context.Databases.System.ExecuteReader("Route_ReadMobilePhoneRoute", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    // Only the first route row is used.
                    if (_reader.Read())
                    {
                        // NULL columns become "" for text, 0 for the length bytes and false for
                        // the two flags, so the RouteItem is always built from non-null values.
                        _rIt = new SMSCenter.Gateway.Routes.RouteItem((_reader["RoutePath"] == DBNull.Value) ? "" : (String)_reader["RoutePath"],
                                                    (_reader["RouteKey"] == DBNull.Value) ? "" : (String)_reader["RouteKey"],
                                                    (_reader["CountryCode"] == DBNull.Value) ? "" : (String)_reader["CountryCode"],
                                                    (_reader["CountryTelCode"] == DBNull.Value) ? "" : (String)_reader["CountryTelCode"],
                                                    (_reader["MinLength"] == DBNull.Value) ? (byte)0 : (byte)_reader["MinLength"],
                                                    (_reader["MaxLength"] == DBNull.Value) ? (byte)0 : (byte)_reader["MaxLength"],
                                                    (_reader["Registrar"] == DBNull.Value) ? "" : (String)_reader["Registrar"],
                                                    (_reader["Location"] == DBNull.Value) ? "" : (String)_reader["Location"],
                                                    (_reader["Destination"] == DBNull.Value) ? "" : (String)_reader["Destination"],
                                                    (_reader["IsChached"] != DBNull.Value && (bool)_reader["IsChached"]),
                                                    (_reader["IsActive"] != DBNull.Value && (bool)_reader["IsActive"])
                                                    );
                    }
                });
            // Still null when the procedure returned nothing; UpdateMobilePhoneCountryCode and
            // GetFixedMobilePhoneCountryCode both check for this.
            return _rIt;
        }

        /// <summary>
        /// Finds a route by country code with the same column mapping as GetMobilePhoneRoute; null
        /// when nothing matches.
        /// </summary>
        public static SMSCenter.Gateway.Routes.RouteItem GetCountryCodeRoute(string countryCode)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@CountryCode", countryCode) { Direction = ParameterDirection.Input });

            SMSCenter.Gateway.Routes.RouteItem _rIt = null;
            MainSystem.Context.Databases.System.ExecuteReader("Route_ReadCountryCodeRoute", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    if (_reader.Read())
                    {
                        _rIt = new SMSCenter.Gateway.Routes.RouteItem((_reader["RoutePath"] == DBNull.Value) ? "" : (String)_reader["RoutePath"],
                                                    (_reader["RouteKey"] == DBNull.Value) ? "" : (String)_reader["RouteKey"],
                                                    (_reader["CountryCode"] == DBNull.Value) ? "" : (String)_reader["CountryCode"],
                                                    (_reader["CountryTelCode"] == DBNull.Value) ? "" : (String)_reader["CountryTelCode"],
                                                    (_reader["MinLength"] == DBNull.Value) ? (byte)0 : (byte)_reader["MinLength"],
                                                    (_reader["MaxLength"] == DBNull.Value) ? (byte)0 : (byte)_reader["MaxLength"],
                                                    (_reader["Registrar"] == DBNull.Value) ? "" : (String)_reader["Registrar"],
                                                    (_reader["Location"] == DBNull.Value) ? "" : (String)_reader["Location"],
                                                    (_reader["Destination"] == DBNull.Value) ? "" : (String)_reader["Destination"],
                                                    (_reader["IsChached"] != DBNull.Value && (bool)_reader["IsChached"]),
                                                    (_reader["IsActive"] != DBNull.Value && (bool)_reader["IsActive"])
                                                    );
                    }
                });
            return _rIt;
        }

        /// <summary>
        /// Returns the user-specific fixed form of mobilePhone from the System database. With no
        /// row it returns the input unchanged; with a row whose column is NULL it returns "".
        /// </summary>
        public string GetUserFixedMobilePhone(int userId, string mobilePhone)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobilePhone", mobilePhone) { Direction = ParameterDirection.Input });

            // Starting from the input means that a missing row returns the caller's number as it
            // was.
            string _fixedMobilePhone = mobilePhone;
            MainSystem.Context.Databases.System.ExecuteReader("User_GetMobilePhoneFixAddress", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    if (_reader.Read())
                    {
                        // A NULL column gives "", not the original number.
                        _fixedMobilePhone = (_reader["FixedMobileNumber"] == DBNull.Value) ? "" : (String)_reader["FixedMobileNumber"];
                    }
                });
            return _fixedMobilePhone;
        }

        /// <summary>
        /// Moves a recipient's fixed number to another country code and saves it. It returns 0
        /// without saving when the new country code has no route.
        /// </summary>
        public static int UpdateMobilePhoneCountryCode(AddressListRecipient rcp, string newCountryCode)
        {
            // The lookup starts from rcp.MobilePhone, not from the current FixedMobilePhone.
            string _fnPhone = MainSystem.Context.AddressListManager.AddressListRecipient_GetUserFixedMobilePhone(rcp.UserId, rcp.MobilePhone);
            SMSCenter.Gateway.Routes.RouteItem _arIt = MainSystem.Context.AddressListManager.AddressListRecipient_GetMobilePhoneRoute(_fnPhone);
            // Everything below depends on finding a route for the new country code.
            SMSCenter.Gateway.Routes.RouteItem _nrIt = GetCountryCodeRoute(newCountryCode);

            // With no route for the new code, nothing is changed or saved.
            if (_nrIt != null)
            {
                if (_arIt != null)
                {
                    // Removes the old country dialing code by length. With old code "12" and fixed
                    // number "12345678", the national part is "345678"; a number shorter than the
                    // code throws ArgumentOutOfRangeException.
                    string _orgMsisdn = _fnPhone.Substring(_arIt.CountryTelCode.Length);

                    rcp.FixedMobilePhone = _nrIt.CountryTelCode + _orgMsisdn;
                }
                else
                {
                    // When the current number has no route, the new code is prefixed to the raw
                    // MobilePhone as it stands.
                    rcp.FixedMobilePhone = _nrIt.CountryTelCode + rcp.MobilePhone;
                }
                // Only the phone columns and UpdateDate are written; the return value is
                // UpdateMobilePhone's count.
                return rcp.UpdateMobilePhone();
            }
            return 0;
        }


        /// <summary>
        /// Performs the same calculation as UpdateMobilePhoneCountryCode, but returns the number
        /// without saving anything.
        /// </summary>
        public static string GetFixedMobilePhoneCountryCode(int userId, string mobilePhone, string newCountryCode)
        {
            string _fnPhone = MainSystem.Context.AddressListManager.AddressListRecipient_GetUserFixedMobilePhone(userId, mobilePhone);
            SMSCenter.Gateway.Routes.RouteItem _arIt = MainSystem.Context.AddressListManager.AddressListRecipient_GetMobilePhoneRoute(_fnPhone);
            SMSCenter.Gateway.Routes.RouteItem _nrIt = GetCountryCodeRoute(newCountryCode);

            if (_nrIt != null)
            {
                if (_arIt != null)
                {
                    string _orgMsisdn = _fnPhone.Substring(_arIt.CountryTelCode.Length);

                    // With the example above and new code "99", the result is "99345678".
                    mobilePhone = _nrIt.CountryTelCode + _orgMsisdn;
                }
                else
                {
                    mobilePhone = _nrIt.CountryTelCode + mobilePhone;
                }
            }
            // When the new code has no route, mobilePhone comes back exactly as passed in.
            return mobilePhone;
        }

        /// <summary>
        /// Returns this user's recipient ids for a phone number as strings, in result order.
        /// </summary>
        public static List<string> GetIdenticalIdListByPhoneNumber(string phoneNumber, int userId)
        {
            List<string> _idList = new List<string>();
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@PhoneNumber", phoneNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetIdenticalIdListByPhoneNumber", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        String _strId = (_reader["ListRecipientId"] == DBNull.Value) ? "" : Convert.ToString(_reader["ListRecipientId"]);
                        // NULL ids are skipped, so the list holds only non-empty ids.
                        if (!String.IsNullOrEmpty(_strId))
                        {
                            _idList.Add(_strId);
                        }
                    }
                });
            return _idList;
        }

        /// <summary>
        /// Writes a new permission status with the current time for one recipient and returns the
        /// count from ExecuteNonQuery.
        /// </summary>
        public static int UpdatePermissionStatus(int listRecipientId, EPermissionStatus permissionStatus)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_UpdatePermissionStatus", CommandType.StoredProcedure, plst.ToArray());
        }


        /// <summary>
        /// User'a ait izinli recipient sayısını verir. kullanım amacı: yurtiçi sms kota geçişi (masterDal.) (IsActiveSMS yada toplam count...)
        /// </summary>
        public static int GetRecipientCountByUserId(int UserId, EPermissionStatus permissionStatus)
        {
            // The status is passed as its byte; the count itself is computed by the procedure.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            // Convert.ToInt32 returns 0 for a null result, so an empty result set counts as zero.
            return Convert.ToInt32(MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetActiveRecipientCount_ByUserId", CommandType.StoredProcedure, plst.ToArray()));
        }

        public static int GetRecipientCountByUserId(int UserId, EKVKKPermissionStatus kvkkPermissionStatus)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (byte)kvkkPermissionStatus) { Direction = ParameterDirection.Input });
            return Convert.ToInt32(MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetActiveKVKKPermittedRecipientCount_ByUserId", CommandType.StoredProcedure, plst.ToArray()));
        }

        /// <summary>
        /// Count of SMS-approval recipients for the user, with the same null-to-0 conversion.
        /// </summary>
        public static int GetSmsApprovalRecipientCountByUserId(int UserId)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
            return Convert.ToInt32(MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetSmsApprovalRecipientCount_ByUserId", CommandType.StoredProcedure, plst.ToArray()));
        }

        /// <summary>
        /// Return count of records updated at AddressBook Database. This procedure works with LinkedServer. Needs AddressBookInt19..?
        /// </summary>
        public static int KVKKOptOutByMobileNumber_LinkedServer(int userId, string mobileNumber, EKVKKPermissionStatus permissionStatus, EKVKKPermissionSource permissionSource, string responseText, int referenceTableId, string referenceTableName)
        {
            // Runs on the System database connection with the current time as UpdateDate.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referenceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            // The ExecuteNonQuery count is divided by 5 and rounded down: 10 gives 2, 7 gives 1, 4
            // gives 0. A -1 result floors to -1.
            return (int)Math.Floor(MainSystem.Context.Databases.System.ExecuteNonQuery("Linked_AddressListRecipient_KVKKOptOutByMobileNumber", CommandType.StoredProcedure, plst.ToArray())/(double)5);
        }

        public static int SetRecipientBlackList(int userId, string mobileNumber, EPermissionStatus permissionStatus, string responseText)
        {
            return 1;
        }
        /// <summary>
        /// Sets black list of user. Should use only if User is an our customers
        /// </summary>
        public static int AddressListRecipient_SetBlackList(int userId, string mobileNumber, EPermissionStatus permissionStatus, string responseText)
        {
            // Runs on the System database, and its result is divided by 5 and rounded down like
            // the opt-out methods.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            return (int)Math.Floor(MainSystem.Context.Databases.System.ExecuteNonQuery("AddressListRecipientSetBlackList", CommandType.StoredProcedure, plst.ToArray()) / (double)5);
        }


        /// <summary>
        /// Return count of records updated at AddressBook Database. This procedure works with LinkedServer. Needs AddressBookInt19..?
        /// </summary>
        public static int KVKKOptOutByMobileNumber_LinkedServer(int userId, string mobileNumber, EKVKKPermissionStatus permissionStatus, EKVKKPermissionSource permissionSource, string responseText, int referenceTableId, string referenceTableName, DateTime processDate)
        {
            // Same as the first KVKK opt-out overload, except that @UpdateDate is the caller's
            // processDate instead of the current time.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@KVKKPermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", processDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referenceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            return (int)Math.Floor(MainSystem.Context.Databases.System.ExecuteNonQuery("Linked_AddressListRecipient_KVKKOptOutByMobileNumber", CommandType.StoredProcedure, plst.ToArray()) / (double)5);
        }

        public static int OptOutByMobileNumber(int userId, string mobileNumber, SESetStatus permSMS, SESetStatus permIvr, SESetStatus permPush, SESetStatus permWhatsapp, SESetStatus permCallCenter, SESetStatus permEmail, EPermissionSource permissionSource, DateTime? permissionDate, string responseText, int referanceTableId, string referenceTableName)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            // The output parameter is placed first so that plst[0] reads it back after the call.
            plst.Add(new SqlParameter("@AffectedCount", SqlDbType.Int) { Direction = ParameterDirection.Output });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            // A null permissionDate is passed as a null value, which ADO.NET treats as an unset
            // parameter rather than DBNull.
            plst.Add(new SqlParameter("@PermissionDate", permissionDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermSMS", (byte)permSMS) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermIvr", (byte)permIvr) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermPush", (byte)permPush) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermWhatsapp", (byte)permWhatsapp) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermCallCenter", (byte)permCallCenter) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermEmail", (byte)permEmail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referanceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_MobileOptOut", CommandType.StoredProcedure, plst.ToArray());
            // A NULL @AffectedCount would make this cast throw.
            return (int)plst[0].Value;
        }

        /// <summary>
        /// Single-status opt-out on the AddressBook database, timestamped now; the result uses the
        /// same divide-by-5 floor as the other opt-out methods.
        /// </summary>
        public static int OptOutByMobileNumber(int userId, string mobileNumber, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string responseText, int referenceTableId, string referenceTableName)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referenceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            // For example, 15 affected rows give 3.
            return (int)Math.Floor(MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_OptOutByMobileNumber", CommandType.StoredProcedure, plst.ToArray()) / (double)5);
        }
        /// <summary>
        /// Return count of records updated at AddressBook Database. This procedure works with LinkedServer. Needs AddressBookInt19..?
        /// </summary>
        public static int OptOutByMobileNumber_LinkedServer(int userId, string mobileNumber, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string responseText, int referenceTableId, string referenceTableName)
        {
            // Same parameters as the previous overload, but runs the linked procedure on the
            // System database.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referenceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            // Uses the same divide-by-5 floor as the AddressBook variant.
            return (int)Math.Floor(MainSystem.Context.Databases.System.ExecuteNonQuery("Linked_AddressListRecipient_OptOutByMobileNumber", CommandType.StoredProcedure, plst.ToArray()) / (double)5);
        }

        public static int OptOutByMobileNumber(int userId, string mobileNumber, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string responseText, int referenceTableId, string referenceTableName, DateTime processDate)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", processDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referenceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            return (int)Math.Floor(MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_OptOutByMobileNumber", CommandType.StoredProcedure, plst.ToArray()) / (double)5);
        }

        /// <summary>
        /// Return count of records updated at AddressBook Database. This procedure works with LinkedServer. Needs AddressBookInt19..?
        /// </summary>
        public static int OptOutByMobileNumber_LinkedServer(int userId, string mobileNumber, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string responseText, int referenceTableId, string referenceTableName, DateTime processDate)
        {
            // Linked variant of the processDate overload, run on the System database.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@UpdateDate", processDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referenceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            return (int)Math.Floor(MainSystem.Context.Databases.System.ExecuteNonQuery("Linked_AddressListRecipient_OptOutByMobileNumber", CommandType.StoredProcedure, plst.ToArray()) / (double)5);
        }

        public static int OptOutByEmail(int userId, string eMail, SESetStatus permEmail, EPermissionSource permissionSource, DateTime? permissionDate, string responseText, int referanceTableId, string referenceTableName)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@AffectedCount", SqlDbType.Int) { Direction = ParameterDirection.Output });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", eMail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionDate", permissionDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermEmail", (byte)permEmail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referanceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_EmailOptOut", CommandType.StoredProcedure, plst.ToArray());
            return (int)plst[0].Value;
        }
        /// <summary>
        /// Üyelerin sms, mail, ivr izinlerini açar. eMail, subscription numarasına (code) veya telefon numarasına göre güncelleyebilir. LinkedServer'daki
        /// Subscribers tablosunu da günceller. (User, Message, Other Database'i çekebilmek için AddressBookInt19...? linked server açıldı.)
        /// </summary>
        public static int OptInByCode_LinkedServer(string code, string name, string surname, string email, EPermissionStatus permissionStatus, EPermissionSource permissionSource, string IP)
        {
            // Runs on the User database connection and returns the ExecuteNonQuery count
            // unchanged, without the divide-by-5 used by the opt-out methods.
            List<SqlParameter> plst = new List<SqlParameter>();

            plst.Add(new SqlParameter("@Code",code ) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Name",name ) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Surname",surname ) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email",email ) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@IP", IP) { Direction = ParameterDirection.Input });
            // No user id is sent; the procedure finds the subscriber from the code and the other
            // given fields.
            return MainSystem.Context.Databases.User.ExecuteNonQuery("Linked_AddressListRecipient_OptInByCode", CommandType.StoredProcedure, plst.ToArray());
        }

        public static int OptInByMobileNumber(int userId, string mobileNumber, SESetStatus permSMS, SESetStatus permIvr, SESetStatus permPush, SESetStatus permWhatsapp, SESetStatus permCallCenter, SESetStatus permEmail, EPermissionSource permissionSource, DateTime? permissionDate, string responseText, int referanceTableId, string referenceTableName)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@AffectedCount", SqlDbType.Int) { Direction = ParameterDirection.Output });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionDate", permissionDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermSMS", (byte)permSMS) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermIvr", (byte)permIvr) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermPush", (byte)permPush) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermWhatsapp", (byte)permWhatsapp) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermCallCenter", (byte)permCallCenter) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermEmail", (byte)permEmail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referanceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_MobileOptIn", CommandType.StoredProcedure, plst.ToArray());
            return (int)plst[0].Value;
        }

        /// <summary>
        /// Email opt-in, with the same output-parameter count pattern as OptOutByEmail.
        /// </summary>
        public static int OptInByEmail(int userId, string eMail, SESetStatus permEmail, EPermissionSource permissionSource, DateTime? permissionDate, string responseText, int referanceTableId, string referenceTableName)
        {
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@AffectedCount", SqlDbType.Int) { Direction = ParameterDirection.Output });
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@Email", eMail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionDate", permissionDate) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermissionSource", (byte)permissionSource) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@PermEmail", (byte)permEmail) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ResponseText", responseText) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableId", referanceTableId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@ReferenceTableName", referenceTableName) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_EmailOptIn", CommandType.StoredProcedure, plst.ToArray());
            return (int)plst[0].Value;
        }

        /// <summary>
        /// Veritabanındaki Izins blacklist kontrol eder..
        /// </summary>
        public EPermissionStatus GetIysStatus_ByMobileNumber(int userId, string mobileNumber)
        {
            // Keeps digits only, so "+1 (234) 56-78" is sent as "12345678".
            mobileNumber = Regex.Replace(mobileNumber, @"[^0-9]", "");
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            // The scalar must be a non-null int; unboxing any other type, or a null result,
            // throws.
            int iStatus = (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetIysStatusByMobileNumber", CommandType.StoredProcedure, plst.ToArray());
            // The number is parsed through its text, so any int converts, including values that
            // name no member.
            return (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), iStatus.ToString());
        }

        /// <summary>
        /// KVKK counterpart of GetIysStatus_ByMobileNumber, with the same digit stripping and
        /// int-to-enum parsing.
        /// </summary>
        public EKVKKPermissionStatus GetKVKKStatus_ByMobileNumber(int userId, string mobileNumber)
        {
            mobileNumber = Regex.Replace(mobileNumber, @"[^0-9]", "");
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@MobileNumber", mobileNumber) { Direction = ParameterDirection.Input });
            int iStatus = (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipient_GetKVKKStatusByMobileNumber", CommandType.StoredProcedure, plst.ToArray());
            return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), iStatus.ToString());
        }

        /// <summary>
        /// Geçici olarak upload edilmiş ve üçüncü taraf tarafından Temp tablosuna doldurulmuş olan dataları ister. Tamamında çakışan kayıtları siler. Geri Kalanına 
        /// ListId = -1 set eder ve digerlerini gerçek tablolaraktan siler..
        /// </summary>
        public static int EliminateDuplicateAddressListRecordsFromTempTable(int startId, int endId)
        {
            // The key range passed to the procedure usually comes from GetPrimaryKeyRange.
            List<SqlParameter> plst = new List<SqlParameter>();
            plst.Add(new SqlParameter("@StartId", startId) { Direction = ParameterDirection.Input });
            plst.Add(new SqlParameter("@EndId", endId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_Temp_EliminateDup", CommandType.StoredProcedure, plst.ToArray());
        }

        #region Push Methods

        /// <summary>
        /// Reads the pending push queue with no parameters. Each row needs the usual recipient
        /// columns plus ListId.
        /// </summary>
        public static List<AddressListRecipient> GetPushQueue()
        {
            List<AddressListRecipient> _recipient = new List<AddressListRecipient>();
            // Null is passed as the parameter array because the procedure takes no arguments.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetPushQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null,
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        AddressListRecipient temp = new AddressListRecipient();
                        ReadParametersFromReader(_reader, temp);
                        // ListId is read after the shared mapper and stored in RelListId, the only
                        // place in this class that sets it.
                        temp.RelListId = (_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"];
                        _recipient.Add(temp);
                    }
                });
            return _recipient;

        }

        /// <summary>
        /// Queues a recipient for push under a list. These parameters have no explicit Direction,
        /// which defaults to Input in ADO.NET.
        /// </summary>
        public void AddPushQueue(int userId, int listRecipientId, int listId)
        {
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_AddPushQueue", CommandType.StoredProcedure,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ListRecipientId", listRecipientId),
                new SqlParameter("@ListId", listId)
                }
                );
        }

        /// <summary>
        /// Sets IsPushed to 1 with inline SQL, for the key passed in rather than this instance's
        /// key.
        /// </summary>
        public void SetPushed(int listRecipientId)
        {
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UPDATE AddressListRecipient SET IsPushed = 1 WHERE ListRecipientId = @ListRecipientId", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@ListRecipientId", listRecipientId) }
                );
        }

        #endregion

        /// <summary>
        /// Returns the ids of the lists a recipient belongs to.
        /// </summary>
        public static List<int> RecipientList(int listRecipientId)
        {
            List<int> recipientLists = new List<int>();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientListByRecipientId_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@ListRecipientId", listRecipientId) },
                    delegate(SqlDataReader _reader)
                    {
                        while (_reader.Read())
                        {
                            // A NULL ListId is added as 0, unlike GetIdenticalIdListByPhoneNumber,
                            // which skips NULLs.
                            recipientLists.Add((_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"]);
                        }
                    }
            );
            return recipientLists;
        }

        /// <summary>
        /// Reads PDF permission records for a user's number and downloads each row's PDF while the
        /// reader is still open.
        /// </summary>
        public static List<SystemClasses.PermissionPDF.PermPDFActivationDetails> PermPDFActivationDetails(string phone,int userId)
        {
            List<SystemClasses.PermissionPDF.PermPDFActivationDetails> _recipients = new List<SMSCenter.SystemClasses.PermissionPDF.PermPDFActivationDetails>();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetPermissionPDFActivationDetailsByListRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@MobilePhone",phone)
                },
                    delegate (SqlDataReader _reader)
                    {
                        while (_reader.Read())
                        {
                            // ProcessDate has no NULL check, and Convert.ToDateTime throws on
                            // DBNull, so that column must be set. PDFUrlPath triggers a
                            // synchronous download for every row, and an error there ends the
                            // whole read.
                            SystemClasses.PermissionPDF.PermPDFActivationDetails temp = new SMSCenter.SystemClasses.PermissionPDF.PermPDFActivationDetails()
                            {
                                UserId = (_reader["UserId"] == DBNull.Value) ? (int)0 : (int)_reader["UserId"],
                                MobilePhone = (_reader["MobilePhone"] == DBNull.Value) ? "" : _reader["MobilePhone"].ToString(),
                                Description = (_reader["Description"] == DBNull.Value) ? "" : _reader["Description"].ToString(),
                                AgentId = (_reader["AgentId"] == DBNull.Value) ? (int)0 : (int)_reader["AgentId"],
                                ProcessDate = Convert.ToDateTime(_reader["ProcessDate"]),
                                PDFPath = (_reader["PDFPath"] == DBNull.Value) ? "" : _reader["PDFPath"].ToString(),
                                PDFUrlPath =  (_reader["PDFUrlPath"] == DBNull.Value)? "" : ConvertPdfUrlPathtoBase64String(_reader["PDFUrlPath"].ToString()),
                                PDFName = (_reader["PDFName"] == DBNull.Value) ? "" : _reader["PDFName"].ToString()
                            };

                            // Each record is added in the order the procedure returns them, with
                            // its PDF content already encoded.
                            _recipients.Add(temp);
                        }
                    }
            );
            return _recipients;
        }

        /// <summary>
        /// Downloads the file at pdfUrl and returns its bytes as Base64 text.
        /// </summary>
        public static string ConvertPdfUrlPathtoBase64String(string pdfUrl)
        {
            using (System.Net.WebClient webClient = new System.Net.WebClient())
            {
                // DownloadData blocks until the whole file is in memory and throws WebException on
                // failure.
                byte[] data = webClient.DownloadData(pdfUrl);

                // Base64 takes 4 characters for every 3 bytes, so a 3,000-byte PDF becomes 4,000
                // characters.
                return Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// Inserts a PDF permission record. The parameters get their types from their values, and a
        /// null string is passed as an unset value, not NULL.
        /// </summary>
        public static void PermPDFActivationDetailsCreate(int userId, string mobilePhone, DateTime processDate, int agentId, string description, string pdfPath, string pdfUrlPath, string pdfName)
        {
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipient_PermissionPDFActivationDetailsCreate", CommandType.StoredProcedure,
                new SqlParameter[] {
                new SqlParameter("@UserId", userId),
                new SqlParameter("@MobilePhone",mobilePhone),
                new SqlParameter("@ProcessDate", processDate),
                new SqlParameter("@Description",description),
                new SqlParameter("@AgentId", agentId),
                new SqlParameter("@PdfPath",pdfPath),
                 new SqlParameter("@PdfUrlPath", pdfUrlPath),
                new SqlParameter("@PdfName", pdfName) });
        }

        /// <summary>
        /// Returns this user's FixedMobilePhone for the recipient. It returns "" when nothing
        /// matches, and the last row's value when several rows come back.
        /// </summary>
        public static string RecipientPhoneNumber(int userId, int listRecipientId)
        {
            string phone = "";
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetPhoneNumberByListRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                 new SqlParameter[] {
                 new SqlParameter("@UserId", userId),
                 new SqlParameter("@ListRecipientId", listRecipientId)
                 },
                     delegate (SqlDataReader _reader)
                     {
                         // Every row overwrites phone, so only the final value survives.
                         while (_reader.Read())
                         {
                             phone = (_reader["FixedMobilePhone"] == DBNull.Value) ? "" : _reader["FixedMobilePhone"].ToString();
                         }
                     }
            );
            return phone;
        }

        #region Dynamic

        /// <summary>
        /// Returns this user's recipients for a set of cities. cityList is sent as a single string,
        /// and its format is whatever the procedure expects.
        /// </summary>
        public static List<AddressListRecipient> GetAddressListRecipientsByUserAndCities(int userId, string cityList)
        {
            List<AddressListRecipient> _addrList = new List<AddressListRecipient>();
            List<SqlParameter> plst = new List<SqlParameter>() 
                                      { 
                                          new SqlParameter("@CityIdList", cityList) { Direction = ParameterDirection.Input } ,
                                          new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input } 
                                      };

            // Each row is mapped with the shared reader mapper, so the procedure must return all
            // of its required columns.
            MainSystem.Context
                    .Databases
                    .AddressBook
                    .ExecuteReader("GetAddressListRecipientsByUserAndCities", CommandType.StoredProcedure, CommandBehavior.CloseConnection, plst.ToArray(),
                                    delegate (SqlDataReader _reader)
                                    {
                                        while (_reader.Read())
                                        {
                                            AddressListRecipient temp = new AddressListRecipient();
                                            ReadParametersFromReader(_reader, temp);
                                            _addrList.Add(temp);
                                        }
                                    });
            return _addrList;
        }

        #endregion
    }
    #endregion
}
