/*
 * Maps an address list's custom fields between this object and the AddressBook database through
 * stored procedures. AddParameters builds the parameter set used by Create, Read and Delete. The
 * static ReadParametersFromReader fills an instance from a reader row for both Read and
 * GetListByListId. Instance methods act on the object's own fields, so CustomFieldId must be set,
 * directly or through the overloads taking an id, before Read, Delete or an update. The static
 * queries return either typed objects or a DataTable, and the list queries pass the total count
 * back through an output parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;
using System.Linq;
using SMSCenter;

namespace SMSCenter.SystemClasses.Address
{
   [Serializable]
	public class AddressListCustomField
	{
		public int CustomFieldId;
		public int ListId;
		public string FieldName;
		/// <summary>
		/// Raw stored value of the field type; EFieldType exposes it as ECustomFieldType.
		/// </summary>
		public byte FieldType;
		public bool IsMandatory;
		public DateTime CreateDate;
		public DateTime UpdateDate;

	    public ECustomFieldType EFieldType
	    {
	        get
            {
	            // Goes through the number's string form, e.g. FieldType 2 becomes "2". Enum.Parse
	            // accepts a numeric string even when no member has that value, so an undefined
	            // byte still yields an enum value rather than an error.
	            return (ECustomFieldType)Enum.Parse(typeof (ECustomFieldType), this.FieldType.ToString());
	        }
	        set
	        {
                this.FieldType = (byte)value;
            }
	    }
		public AddressListCustomField()
		{
			// MinValue marks "never updated"; AddParameters sends it to the database as NULL
			// rather than as a date.
			this.UpdateDate = System.DateTime.MinValue;
		}

		/// <summary>
		/// Picks parameters by mode. NotPrimaryKeyIdentity sends CustomFieldId as InputOutput so
		/// the procedure can return the new id, plus every data column. All sends the id as plain
		/// input plus every data column. OnlyPrimaryKey sends just the id. CustomFieldId is always
		/// added first, and Create depends on that position.
		/// </summary>
		public List<SqlParameter> AddParameters( DalAddParameters addParam )
		{
			List<SqlParameter> _lst = new List<SqlParameter>();

			if ( addParam == DalAddParameters.NotPrimaryKeyIdentity )
			{
				_lst.Add( new SqlParameter( "@CustomFieldId", this.CustomFieldId ) { Direction = ParameterDirection.InputOutput } );
			}
			else if( addParam == DalAddParameters.All || addParam == DalAddParameters.OnlyPrimaryKey )
			{
				_lst.Add( new SqlParameter( "@CustomFieldId", this.CustomFieldId ) { Direction = ParameterDirection.Input } );
			}

			if( addParam == DalAddParameters.NotPrimaryKeyIdentity || addParam == DalAddParameters.All )
			{
				_lst.Add( new SqlParameter( "@ListId", this.ListId ) { Direction = ParameterDirection.Input } );
				_lst.Add( new SqlParameter( "@FieldName", this.FieldName ) { Direction = ParameterDirection.Input } );
				_lst.Add( new SqlParameter( "@FieldType", this.FieldType ) { Direction = ParameterDirection.Input } );
				_lst.Add( new SqlParameter( "@IsMandatory", this.IsMandatory ) { Direction = ParameterDirection.Input } );
				_lst.Add( new SqlParameter( "@CreateDate", this.CreateDate ) { Direction = ParameterDirection.Input } );
				// Turns the MinValue sentinel back into DBNull, so an object that was never
				// updated stores NULL.
				_lst.Add( new SqlParameter( "@UpdateDate", this.UpdateDate == DateTime.MinValue ? DBNull.Value : (object)this.UpdateDate ) { Direction = ParameterDirection.Input } );
			}

			
			return _lst;
		}

		/// <summary>
		/// NULL columns fall back to 0, "", false or DateTime.MinValue, so a NULL UpdateDate
		/// round-trips to the same sentinel. The direct casts expect the columns to come back as
		/// int, string, byte, bool and DateTime, and a different type throws InvalidCastException.
		/// </summary>
		private static void ReadParametersFromReader( SqlDataReader _reader, AddressListCustomField instance )
		{
			instance.CustomFieldId = _reader[ "CustomFieldId" ] == DBNull.Value ? 0 : (int)_reader[ "CustomFieldId" ];
			instance.ListId = _reader[ "ListId" ] == DBNull.Value ? 0 : (int)_reader[ "ListId" ];
			instance.FieldName = _reader[ "FieldName" ] == DBNull.Value ? "" : (string)_reader[ "FieldName" ];
			instance.FieldType = _reader[ "FieldType" ] == DBNull.Value ? (byte)0 : (byte)_reader[ "FieldType" ];
			instance.IsMandatory = _reader[ "IsMandatory" ] == DBNull.Value ? false : (bool)_reader[ "IsMandatory" ];
			instance.CreateDate = _reader[ "CreateDate" ] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader[ "CreateDate" ];
			instance.UpdateDate = _reader[ "UpdateDate" ] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader[ "UpdateDate" ];
		}

		private void ReadParametersFromReader( SqlDataReader _reader )
		{
			AddressListCustomField.ReadParametersFromReader( _reader, this );
		}

		public int Create()
		{
			List<SqlParameter> _lstParameters = this.AddParameters( DalAddParameters.NotPrimaryKeyIdentity );

			int result = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListCustomField_Create", CommandType.StoredProcedure, _lstParameters.ToArray() );

			// Index 0 is the InputOutput @CustomFieldId added first by AddParameters, and the
			// procedure's value is copied back onto this object after the call. The cast to int
			// throws if that value is NULL.
			this.CustomFieldId = (int)_lstParameters[0].Value;

			return result;
		}

		public void Read( int customFieldId )
		{
			this.CustomFieldId = customFieldId;
			this.Read();
		}
		/// <summary>
		/// Needs CustomFieldId already set. If no row matches, the reader yields nothing and every
		/// field keeps its previous value without an error.
		/// </summary>
		public void Read()
		{
			List<SqlParameter> _lstParameters = this.AddParameters( DalAddParameters.OnlyPrimaryKey );

			MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListCustomField_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,_lstParameters.ToArray(), ( SqlDataReader _reader ) =>
			{
				// Only the first row is read; any further rows are ignored.
				if( _reader.Read() )
				{
					this.ReadParametersFromReader( _reader );
				}
			});
		}

		public int Delete( int customFieldId )
		{
			// The id is stored on the object before delegating, so it keeps this id after the
			// call.
			this.CustomFieldId = customFieldId;

			return this.Delete();
		}

		public int Delete()
		{
			List<SqlParameter> _lstParameters = this.AddParameters( DalAddParameters.OnlyPrimaryKey );

			return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListCustomField_Delete", CommandType.StoredProcedure, _lstParameters.ToArray() );
		}

	    /// <summary>
	    /// Despite the name, this also changes FieldType. The arguments overwrite this object's
	    /// fields before the parameterless overload sends them.
	    /// </summary>
	    public int UpdateNameIsMandatory(int customFieldId, string fieldName, byte fieldType, bool isMandatory)
	    {
	        this.CustomFieldId = customFieldId;
            this.FieldName = fieldName;
	        this.IsMandatory = isMandatory;
            this.FieldType = fieldType;
            return this.UpdateNameIsMandatory();
	    }
        public int UpdateName(int customFieldId, string fieldName)
        {
            this.CustomFieldId = customFieldId;
            this.FieldName = fieldName;
            return this.UpdateName();
        }

	    public int UpdateNameIsMandatory()
	    {
	        List<SqlParameter> _lstParameters = new List<SqlParameter>();

            _lstParameters.Add(new SqlParameter("@CustomFieldId", this.CustomFieldId) { Direction = ParameterDirection.Input });
            _lstParameters.Add(new SqlParameter("@FieldName", this.FieldName) { Direction = ParameterDirection.Input });
            _lstParameters.Add(new SqlParameter("@FieldType", this.FieldType) { Direction = ParameterDirection.Input });
            _lstParameters.Add(new SqlParameter("@IsMandatory", this.IsMandatory) { Direction = ParameterDirection.Input });
            // The stored update time is the current local time, not this object's UpdateDate
            // field, which is left unchanged.
            _lstParameters.Add(new SqlParameter("@UpdateDate", System.DateTime.Now) { Direction = ParameterDirection.Input });

            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListCustomField_UpdateNameIsMandatory", CommandType.StoredProcedure, _lstParameters.ToArray());
	    }

        /// <summary>
        /// Sends only the id and name, so the type, mandatory flag and update time are not passed
        /// to the procedure.
        /// </summary>
        public int UpdateName()
        {
            List<SqlParameter> _lstParameters = new List<SqlParameter>();

            _lstParameters.Add(new SqlParameter("@CustomFieldId", this.CustomFieldId) { Direction = ParameterDirection.Input });
            _lstParameters.Add(new SqlParameter("@FieldName", this.FieldName) { Direction = ParameterDirection.Input });
         
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListCustomField_UpdateName", CommandType.StoredProcedure, _lstParameters.ToArray());
        }

        public static List<AddressListCustomField> GetListByListId(int listId, out int totalCount)
        {
            List<AddressListCustomField> _lst = new List<AddressListCustomField>();
            List<SqlParameter> _lstParameters = new List<SqlParameter>();

            _lstParameters.Add(new SqlParameter("@ListId", listId));

            var _vOut = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            _lstParameters.Add(_vOut);

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListCustomField_GetList_ByAddressList", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _lstParameters.ToArray(), (SqlDataReader _reader) =>
            {
                while (_reader.Read())
                {
                    AddressListCustomField item = new AddressListCustomField();

                    AddressListCustomField.ReadParametersFromReader(_reader, item);
                    _lst.Add(item);
                }
            });
            // Read after ExecuteReader returns, because SqlClient fills output parameters only
            // once the reader has been consumed and closed. The cast throws if the procedure
            // leaves it NULL.
            totalCount = (int)_vOut.Value;

            return _lst;
        }
	    /// <summary>
	    /// Runs the same procedure as GetListByListId but returns the raw table, keeping all
	    /// columns rather than mapping them onto objects.
	    /// </summary>
	    public static DataTable GetDtByListId(int listId, out int totalCount)
        {           
            List<SqlParameter> _lstParameters = new List<SqlParameter>();

            _lstParameters.Add(new SqlParameter("@ListId", listId));

            var _vOut = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            _lstParameters.Add(_vOut);

            DataTable result = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressListCustomField_GetList_ByAddressList",CommandType.StoredProcedure, _lstParameters.ToArray() );
            totalCount = (int)_vOut.Value;

            return result;
        }

        /// <summary>
        /// Returns the fields by list recipient instead of by list, without a total count.
        /// </summary>
        public static DataTable GetDtByListRecipientId(int listRecipientId)
        {
            List<SqlParameter> _lstParameters = new List<SqlParameter>();

            _lstParameters.Add(new SqlParameter("@ListRecipientId", listRecipientId));
            
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressListCustomField_GetList_ByListRecipientId", CommandType.StoredProcedure, _lstParameters.ToArray());
        }

        public int GetFieldUsedCount()
		{
			return GetFieldUsedCount( this.CustomFieldId );
		}

		/// <summary>
		/// Takes the first column of the first row as the count and casts it straight to int.
		/// </summary>
		public static int GetFieldUsedCount( int customFieldId )
		{
			List<SqlParameter> _lstParameters = new List<SqlParameter>();

			_lstParameters.Add( new SqlParameter( "@CustomFieldId", customFieldId ) );

			return (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListCustomField_GetFieldUsedCount", CommandType.StoredProcedure, _lstParameters.ToArray() );
		}

		public static int ContainsByListIdAndFieldName( int listId, string fieldName )
		{
			List<SqlParameter> _lstParameters = new List<SqlParameter>();

			_lstParameters.Add( new SqlParameter( "@ListId", listId ) );
			_lstParameters.Add( new SqlParameter( "@FieldName", fieldName ) );

			var result = MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListCustomField_ContainsByListIdAndFieldName", CommandType.StoredProcedure, _lstParameters.ToArray() );
			// ExecuteScalar returns null when the procedure produces no rows; that case is
			// reported as 0.
			if( result == null )
				return 0;
			else
				return (int)result;
		}

	}
}
