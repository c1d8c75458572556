/*
 * Stores one link between an agent and an agreement request form in the System database, and each
 * row carries its own Id plus AgentId and FormId. The instance methods create, read, update and
 * delete a single link through stored procedures, and Create writes the generated key back into
 * Id. The static methods act on all links of one form at once, one listing them and the other
 * deleting them.
 */
namespace SMSCenter.Users.AgreementRequestForms
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Collections.Generic;
	
	[Serializable]
	public class AgreementRequestFormAgentRel
	{
		#region Properties
		public int Id { get; set; }
		public int AgentId { get; set; }
		public int FormId { get; set; }
		#endregion
	
		#region DB Methods
		internal int Create()
		{
			var parameters = new[]{
				new SqlParameter("@Id", this.Id) { Direction = ParameterDirection.Output }, 
				new SqlParameter("@AgentId", this.AgentId), 
				new SqlParameter("@FormId", this.FormId)
			};
			var result = MainSystem.Context.Databases.System.ExecuteNonQuery(
				"AgreementRequestFormAgentRel_Create",
				CommandType.StoredProcedure,
				parameters);
			// The cast needs the procedure to set @Id to an int. A NULL output makes it throw, and
			// Id keeps its old value.
			this.Id = (int)parameters[0].Value;
			return result;
		}
	
		internal void Read(int id)
		{
			MainSystem.Context.Databases.System.ExecuteReader(
				"AgreementRequestFormAgentRel_Read",
				CommandType.StoredProcedure,
				CommandBehavior.CloseConnection,
				new SqlParameter[]
				{
					new SqlParameter("@Id", id)
				},
				reader =>
				{
					// Only the first row is read. With no match this instance is left as it was.
					if (reader.Read())
						_readParametersFromReader(reader, this);
				});
		}
	
		internal int Update()
		{
			return MainSystem.Context.Databases.System.ExecuteNonQuery(
				"AgreementRequestFormAgentRel_Update",
				CommandType.StoredProcedure,
				new SqlParameter("@Id", this.Id), 
				new SqlParameter("@AgentId", this.AgentId), 
				new SqlParameter("@FormId", this.FormId)
				);
		}
	
		/// <summary>
		/// Deletes by the id argument, not this.Id.
		/// </summary>
		internal int Delete(int id)
		{
			return MainSystem.Context.Databases.System.ExecuteNonQuery(
				"AgreementRequestFormAgentRel_Delete",
				CommandType.StoredProcedure,
				new SqlParameter("@Id", id));
		}
	
		private static void _readParametersFromReader(SqlDataReader reader, AgreementRequestFormAgentRel instance)
		{
			instance.Id = (reader["Id"] == DBNull.Value) ? 0 : (int)reader["Id"];
			instance.AgentId = (reader["AgentId"] == DBNull.Value) ? 0 : (int)reader["AgentId"];
			instance.FormId = (reader["FormId"] == DBNull.Value) ? 0 : (int)reader["FormId"];
		}

        /// <summary>
        /// Returns every link for formId, or an empty list when there are none. Each row becomes
        /// its own instance.
        /// </summary>
        public static List<AgreementRequestFormAgentRel> AgreementRequestFormAgentRelGetByFormId(int formId)
        {
            List<AgreementRequestFormAgentRel> agreementRequestFormAgentRels = new List<AgreementRequestFormAgentRel>();
            MainSystem.Context.Databases.System.ExecuteReader("AgreementRequestFormAgentRel_GetByFormId",
                CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("@FormId", formId) },
                reader =>
                {
                    while (reader.Read())
                    {
                        AgreementRequestFormAgentRel agreementRequestFormAgentRel = new AgreementRequestFormAgentRel();
                        _readParametersFromReader(reader, agreementRequestFormAgentRel);
                        agreementRequestFormAgentRels.Add(agreementRequestFormAgentRel);
                    }
                });
            return agreementRequestFormAgentRels;
        }
        public static int AgreementRequestFormAgentRelDeleteByFormId(int agreementRequestFormId)
        {
           return MainSystem.Context.Databases.System.ExecuteNonQuery(
                "AgreementRequestFormAgentRel_DeleteByFormId",
               CommandType.StoredProcedure,
               new SqlParameter("@FormId", agreementRequestFormId)
           );
        }
        #endregion

    }
}
