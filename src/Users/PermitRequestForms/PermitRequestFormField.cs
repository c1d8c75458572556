/*
 * Maps field rows of a permit request form to and from the System database, each row tied to a
 * form by PermitRequestFormId and carrying a LineNumber. Create, Read, Update and Delete each run
 * their own stored procedure, and every read goes through _readParametersFromReader.
 * GetByPermitRequestFormId and DeleteByPermitRequestFormId act on the fields of one form at once.
 */
using System.Data.SqlClient;
using System.Data;
using SMSCenter;
using System;
using System.Collections.Generic;
namespace SMSCenter.Users.PermitRequestForms
{
    [Serializable]
    public class PermitRequestFormField
    {
        public int Id { get; set; }

        public int PermitRequestFormId { get; set; }

        public bool IsMandatory { get; set; }

        public int LineNumber { get; set; }

        public int CustomFieldId { get; set; }

        public string AddressListRecipientColumnName { get; set; }

        #region DALCODE

        internal int Create()
        {
            SqlParameter pId = new SqlParameter("@Id", this.Id);
            pId.Direction = ParameterDirection.Output;
            SqlParameter[] Params = new SqlParameter[] { 
            pId,
            new SqlParameter("@PermitRequestFormId",this.PermitRequestFormId),
new SqlParameter("@IsMandatory",this.IsMandatory),
new SqlParameter("@LineNumber",this.LineNumber),
new SqlParameter("@CustomFieldId",(object)this.CustomFieldId),
new SqlParameter("@AddressListRecipientColumnName",this.AddressListRecipientColumnName==null?DBNull.Value:(object)this.AddressListRecipientColumnName)};

            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormField_Create", CommandType.StoredProcedure, Params);
            this.Id = (int)Params[0].Value;
            return result;
        }


        /// <summary>
        /// Loads the row with the given id; if none is found the instance keeps its earlier values.
        /// </summary>
        internal void Read(int id)
        {
            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestFormField_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@Id", id) }, delegate(SqlDataReader reader)
                {
                    if (reader.Read())
                    {
                        _readParametersFromReader(reader, this);
                    }

                });

        }


        /// <summary>
        /// Sends every mapped property by Id. A field read with a NULL column name holds "", so
        /// saving it again sends "" rather than DBNull.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormField_Update", CommandType.StoredProcedure, new SqlParameter[] { 
            new SqlParameter("@Id",this.Id),
new SqlParameter("@PermitRequestFormId",this.PermitRequestFormId),
new SqlParameter("@IsMandatory",this.IsMandatory),
new SqlParameter("@LineNumber",this.LineNumber),
new SqlParameter("@CustomFieldId",(object)this.CustomFieldId),
new SqlParameter("@AddressListRecipientColumnName",this.AddressListRecipientColumnName==null?DBNull.Value:(object)this.AddressListRecipientColumnName)});
        }

        /// <summary>
        /// Deletes by the id argument, not this.Id.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormField_Delete", CommandType.StoredProcedure, new SqlParameter[] { new SqlParameter("@Id", id) });
        }


        /// <summary>
        /// NULL ints become 0, a NULL bit becomes false and a NULL column name becomes ""; the
        /// unboxing casts need int, bit and string columns.
        /// </summary>
        private static void _readParametersFromReader(SqlDataReader reader, PermitRequestFormField instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value) ? 0 : (int)(reader["Id"]);
            instance.PermitRequestFormId = (reader["PermitRequestFormId"] == DBNull.Value) ? 0 : (int)(reader["PermitRequestFormId"]);
            instance.IsMandatory = (reader["IsMandatory"] == DBNull.Value || !((bool)reader["IsMandatory"])) ? false : true;
            instance.LineNumber = (reader["LineNumber"] == DBNull.Value) ? 0 : (int)(reader["LineNumber"]);
            instance.CustomFieldId = (reader["CustomFieldId"] == DBNull.Value) ? 0 : (int)(reader["CustomFieldId"]);
            instance.AddressListRecipientColumnName = (reader["AddressListRecipientColumnName"] == DBNull.Value) ? "" : (string)(reader["AddressListRecipientColumnName"]);
        }

        #endregion  DALCODE

        #region DALCODE Functions

        /// <summary>
        /// Returns one instance per row in the order the procedure yields them, with no sorting by
        /// LineNumber here; an empty list when the form has no fields.
        /// </summary>
        public static List<PermitRequestFormField> GetByPermitRequestFormId(int permitRequestFormId)
        {
            List<PermitRequestFormField> recordset = new List<PermitRequestFormField>();

            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestFormField_GetByPermitRequestFormId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@PermitRequestFormId", permitRequestFormId) }, delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        PermitRequestFormField n = new PermitRequestFormField();
                        _readParametersFromReader(reader, n);
                        recordset.Add(n);
                    }

                });

            return recordset;
        }

        /// <summary>
        /// Runs the bulk delete for one form id and returns ExecuteNonQuery's result.
        /// </summary>
        public static int DeleteByPermitRequestFormId(int permitRequestFormId)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormField_DeleteByPermitRequestFormId", CommandType.StoredProcedure, new SqlParameter[] { new SqlParameter("@PermitRequestFormId", permitRequestFormId) });
        }

        #endregion  DALCODE Functions
    }
}
