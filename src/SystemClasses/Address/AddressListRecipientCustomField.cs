/*
 * Stores one value per pairing of a recipient (IdenticalId) and an address-list custom field
 * (CustomFieldId), and runs stored procedures on the AddressBook database to create, read, update,
 * delete and list these values. AddParameters turns the current property values into SqlParameter
 * lists, and the instance methods call it, so they act on whatever the properties hold when
 * called. Overloads that take ids first copy them into the properties and then call the
 * parameterless version. The static reader helper fills either this object or a fresh one, which
 * lets the single-row read and the list query share the same column mapping.
 */
using CMFNET.CommonLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace SMSCenter.SystemClasses.Address
{
    [Serializable]
    public class AddressListRecipientCustomField
    {
        public int IdenticalId { get; set; }
        public int CustomFieldId { get; set; }
        public int ListId { get; set; }
        public string CustomFieldValue { get; set; }
        public string CustomFieldName { get; set; }

        /// <summary>
        /// Cache for the CustomField property: it is filled on first access and then reused.
        /// </summary>
        private AddressListCustomField m_CustomField;
        /// <summary>
        /// Loads the field definition with the CustomFieldId set at first access. Changing
        /// CustomFieldId afterwards does not reload it, because the cached object is returned from
        /// then on.
        /// </summary>
        public AddressListCustomField CustomField
        {
            get
            {
                if (m_CustomField == null)
                {
                    m_CustomField = new AddressListCustomField();
                    m_CustomField.Read(CustomFieldId);
                }

                return m_CustomField;
            }
        }

        /// <summary>
        /// Ids start at 0 and the value at "", matching what the reader writes for DBNull.
        /// CustomFieldName is left null.
        /// </summary>
        public AddressListRecipientCustomField()
        {
            IdenticalId = 0;
            CustomFieldId = 0;
            ListId = 0;
            CustomFieldValue = "";
        }

        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            var _paramList = new List<SqlParameter>();

            // Both modes need the IdenticalId/CustomFieldId pair, so it is added first and
            // AddSPECIAL only appends the rest.
            if (addParam == DalAddParameters.AddWHERE || addParam == DalAddParameters.AddSPECIAL)
            {
                _paramList.Add(new SqlParameter("@IdenticalId", IdenticalId) { Direction = ParameterDirection.Input });
                _paramList.Add(new SqlParameter("@CustomFieldId", CustomFieldId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.AddSPECIAL)
            {
                _paramList.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
                _paramList.Add(new SqlParameter("@CustomFieldValue", CustomFieldValue) { Direction = ParameterDirection.Input });
            }

            return _paramList;
        }

        /// <summary>
        /// Maps the current reader row into the given instance. A DBNull becomes 0 for ids and ""
        /// for the value. The direct casts expect int and string column types. CustomFieldName is
        /// not read here.
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientCustomField instance)
        {
            instance.IdenticalId = (_reader["IdenticalId"] == DBNull.Value) ? 0 : (int)_reader["IdenticalId"];
            instance.CustomFieldId = (_reader["CustomFieldId"] == DBNull.Value) ? 0 : (int)_reader["CustomFieldId"];
            instance.ListId = (_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"];
            instance.CustomFieldValue = (_reader["CustomFieldValue"] == DBNull.Value) ? "" : (string)_reader["CustomFieldValue"];
        }
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// Sends all four properties through AddSPECIAL and returns whatever ExecuteNonQuery
        /// reports.
        /// </summary>
        public int Create()
        {
            List<SqlParameter> _paramList = AddParameters(DalAddParameters.AddSPECIAL);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientCustomField_Create", CommandType.StoredProcedure, _paramList.ToArray());
        }

        /// <summary>
        /// Overwrites this object's IdenticalId and CustomFieldId before reading, so the instance
        /// is reused as the query key.
        /// </summary>
        public void Read(int identicalId, int customFieldId)
        {
            IdenticalId = identicalId;
            CustomFieldId = customFieldId;

            Read();
        }
        public void Read()
        {
            var _paramList = AddParameters(DalAddParameters.AddWHERE);
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipientCustomField_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _paramList.ToArray(),
                _reader =>
                {
                    // Only the first row is used. If none comes back, the properties keep their
                    // earlier values, including the ids the caller set.
                    if (_reader.Read())
                        ReadParametersFromReader(_reader);
                });
        }

        /// <summary>
        /// The parameter named IdenticalId shadows the property, so this. is required to assign the
        /// property rather than the argument.
        /// </summary>
        public int Delete(int IdenticalId, int customFieldId)
        {
            this.IdenticalId = IdenticalId;
            this.CustomFieldId = customFieldId;
            return Delete();
        }
        public int Delete()
        {
            var _paramList = AddParameters(DalAddParameters.AddWHERE);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientCustomField_Delete", CommandType.StoredProcedure, _paramList.ToArray());
        }

        /// <summary>
        /// Uses only its arguments and ignores this object's properties.
        /// </summary>
        public int DeleteByListId(int listId, int customFieldId)
        {
            var _paramList = new List<SqlParameter>();
            _paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            _paramList.Add(new SqlParameter("@CustomFieldId", customFieldId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientCustomField_DeleteByListId", CommandType.StoredProcedure, _paramList.ToArray());
        }
        public int UpdateValue(int IdenticalId, int customFieldId, string customFieldValue)
        {
            this.IdenticalId = IdenticalId;
            this.CustomFieldId = customFieldId;
            this.CustomFieldValue = customFieldValue;
            return UpdateValue();
        }
        public int UpdateValue()
        {
            var _paramList = new List<SqlParameter>();
            _paramList.Add(new SqlParameter("@IdenticalId", IdenticalId) { Direction = ParameterDirection.Input });
            _paramList.Add(new SqlParameter("@CustomFieldId", CustomFieldId) { Direction = ParameterDirection.Input });
            _paramList.Add(new SqlParameter("@CustomFieldValue", CustomFieldValue) { Direction = ParameterDirection.Input });

            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientCustomField_UpdateValue", CommandType.StoredProcedure, _paramList.ToArray());
        }

        /// <summary>
        /// Returns an empty list, never null, when the procedure yields no rows.
        /// </summary>
        public static List<AddressListRecipientCustomField> GetListByIdenticalId(int identicalId)
        {
            var _recipientList = new List<AddressListRecipientCustomField>();

            var _paramList = new List<SqlParameter>();
            _paramList.Add(new SqlParameter("@IdenticalId", identicalId) { Direction = ParameterDirection.Input });

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipientCustomField_GetListByIdenticalId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _paramList.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var instance = new AddressListRecipientCustomField();
                        ReadParametersFromReader(_reader, instance);
                        _recipientList.Add(instance);
                    }
                });

            return _recipientList;
        }
        public static int GetCountByCustomFieldId(int customFieldId)
        {
            var _paramList = new List<SqlParameter>();
            // The parameter name is passed in lower camel case, unlike the other calls.
            _paramList.Add(new SqlParameter("@customFieldId", customFieldId) { Direction = ParameterDirection.Input });
            // The direct cast expects the procedure to return an int in the first column of the
            // first row.
            return (int)MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressListRecipientCustomField_GetCountByCustomFieldId", CommandType.StoredProcedure, _paramList.ToArray());
        }
        /// <summary>
        /// Returns the raw DataTable from the procedure instead of mapped objects, so callers read
        /// its columns by name.
        /// </summary>
        public static DataTable GetListByListId(int identicalId, int listId)
        {
            var _paramList = new List<SqlParameter>();
            _paramList.Add(new SqlParameter("@IdenticalId", identicalId) { Direction = ParameterDirection.Input });
            _paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });

            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressListRecipientCustomField_GetListByListId", CommandType.StoredProcedure, _paramList.ToArray());
        }

        /// <summary>
        /// Removes every value stored under this identicalId, whatever the list or field, and
        /// returns the ExecuteNonQuery result.
        /// </summary>
        public static int RemoveAllCustomFieldsByIdenticalId(int identicalId)
        {
            var _paramList = new List<SqlParameter>();
            _paramList.Add(new SqlParameter("@IdenticalId", identicalId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientCustomField_DeleteByIdenticalId", CommandType.StoredProcedure, _paramList.ToArray());
        }
        public static int RemoveAllCustomFieldsByIdenticalIdAndListId(int identicalId, int listId)
        {
            var _paramList = new List<SqlParameter>();
            _paramList.Add(new SqlParameter("@IdenticalId", identicalId) { Direction = ParameterDirection.Input });
            _paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressListRecipientCustomField_DeleteByIdenticalIdAndListId", CommandType.StoredProcedure, _paramList.ToArray());
        }

        /// <summary>
        /// Uses a different procedure and sets only CustomFieldId, CustomFieldName (taken from the
        /// FieldName column) and CustomFieldValue. Here a DBNull value becomes null, not "" as in
        /// ReadParametersFromReader. IdenticalId and ListId stay 0.
        /// </summary>
        public static List<AddressListRecipientCustomField> RecipientCustomList(int identicalId)
        {
            var _recipientList = new List<AddressListRecipientCustomField>();

            var _paramList = new List<SqlParameter>();
            // No Direction is set, so the SqlParameter default of Input applies.
            _paramList.Add(new SqlParameter("@IdenticalId", identicalId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListCustomField_RecipientCustomFileds", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _paramList.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var instance = new AddressListRecipientCustomField()
                        {
                            CustomFieldId = _reader["CustomFieldId"] == DBNull.Value ? 0 : (int)_reader["CustomFieldId"],
                            CustomFieldName = _reader["FieldName"] == DBNull.Value ? null : _reader["FieldName"].ToString(),
                            CustomFieldValue = _reader["CustomFieldValue"] == DBNull.Value ? null : _reader["CustomFieldValue"].ToString()
                        };

                        _recipientList.Add(instance);
                    }
                });

            return _recipientList;
        }
    }
}
