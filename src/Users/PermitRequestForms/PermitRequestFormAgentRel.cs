/*
 * Links an agent to a permit request form as one row in the System database, with Create, Read,
 * Update and Delete each calling its own stored procedure. Rows are mapped through
 * _readParametersFromReader, and the static functions list or delete links for one form by its
 * FormId.
 */
using System.Data.SqlClient;
using System.Data;
using SMSCenter;
using System;
using System.Collections.Generic;
namespace SMSCenter.Users.PermitRequestForms
{
    [Serializable]
    public class PermitRequestFormAgentRel
    {
        public int Id { get; set; }

        public int AgentId { get; set; }

        public int FormId { get; set; }

        #region DALCODE

        internal int Create()
        {
            SqlParameter pId = new SqlParameter("@Id", this.Id);
            pId.Direction = ParameterDirection.Output;
            SqlParameter[] Params = new SqlParameter[] { 
            pId,
            new SqlParameter("@AgentId",this.AgentId),
new SqlParameter("@FormId",this.FormId)};

            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormAgentRel_Create", CommandType.StoredProcedure, Params);
            this.Id = (int)Params[0].Value;
            return result;
        }


        /// <summary>
        /// Fills this instance from the row with the given id; when no row is found nothing
        /// changes.
        /// </summary>
        internal void Read(int id)
        {
            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestFormAgentRel_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@Id", id) }, delegate(SqlDataReader reader)
                {
                    if (reader.Read())
                    {
                        _readParametersFromReader(reader, this);
                    }

                });

        }


        internal int Update()
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormAgentRel_Update", CommandType.StoredProcedure, new SqlParameter[] { 
            new SqlParameter("@Id",this.Id),
new SqlParameter("@AgentId",this.AgentId),
new SqlParameter("@FormId",this.FormId)});
        }

        /// <summary>
        /// Uses the id argument rather than this.Id.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormAgentRel_Delete", CommandType.StoredProcedure, new SqlParameter[] { new SqlParameter("@Id", id) });
        }


        /// <summary>
        /// NULL columns map to 0; the (int) unboxing casts require int columns.
        /// </summary>
        private static void _readParametersFromReader(SqlDataReader reader, PermitRequestFormAgentRel instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value) ? 0 : (int)(reader["Id"]);
            instance.AgentId = (reader["AgentId"] == DBNull.Value) ? 0 : (int)(reader["AgentId"]);
            instance.FormId = (reader["FormId"] == DBNull.Value) ? 0 : (int)(reader["FormId"]);
        }

        #endregion  DALCODE

        #region DALCODE Functions

        /// <summary>
        /// Returns one new instance per row for the form in reader order, or an empty list when
        /// there are none.
        /// </summary>
        public static List<PermitRequestFormAgentRel> GetByPermitRequestFormId(int permitRequestFormId)
        {
            List<PermitRequestFormAgentRel> recordset = new List<PermitRequestFormAgentRel>();

            MainSystem.Context.Databases.System.ExecuteReader("PermitRequestFormAgentRel_GetByPermitRequestFormId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@FormId", permitRequestFormId) }, delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        PermitRequestFormAgentRel n = new PermitRequestFormAgentRel();
                        _readParametersFromReader(reader, n);
                        recordset.Add(n);
                    }

                });

            return recordset;
        }

        public static int DeleteByPermitRequestFormId(int permitRequestFormId)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("PermitRequestFormAgentRel_DeleteByPermitRequestFormId", CommandType.StoredProcedure, new SqlParameter[] { new SqlParameter("@FormId", permitRequestFormId) });
        }

        #endregion  DALCODE Functions
    }
}
