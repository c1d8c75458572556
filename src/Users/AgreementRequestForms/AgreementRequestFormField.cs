/*
 * Persists the fields of an agreement request form in the System database, one row per field. The
 * instance methods create, read, update and delete a single field by Id through stored procedures,
 * and Create stores the generated key in Id. The static methods load or delete all fields of one
 * form by AgreementRequestFormId. Reading turns NULL columns into 0, false or empty string.
 */
namespace SMSCenter.Users.AgreementRequestForms
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Collections.Generic;
	
	[Serializable]
	public class AgreementRequestFormField
	{
		#region Properties
		public int Id { get; set; }
		public int AgreementRequestFormId { get; set; }
		public bool IsMandatory { get; set; }
		public int LineNumber { get; set; }
        public int CustomFieldId { get; set; }
        /// <summary>
        /// Create and Update write null as DBNull.Value, and reading turns that back into an empty
        /// string. A field saved with null therefore reloads with "".
        /// </summary>
        public string AddressListRecipientColumnName { get; set; }
		#endregion
	
		#region DB Methods
		/// <summary>
		/// Returns whatever ExecuteNonQuery returns. The new key is read from the first parameter
		/// afterwards.
		/// </summary>
		internal int Create()
		{
			var parameters = new[]{
				new SqlParameter("@Id", this.Id) { Direction = ParameterDirection.Output }, 
				new SqlParameter("@AgreementRequestFormId", this.AgreementRequestFormId), 
				new SqlParameter("@IsMandatory", this.IsMandatory), 
				new SqlParameter("@LineNumber", this.LineNumber), 
				new SqlParameter("@CustomFieldId", (object)this.CustomFieldId ?? DBNull.Value), 
				new SqlParameter("@AddressListRecipientColumnName", this.AddressListRecipientColumnName == null ? (object)DBNull.Value : this.AddressListRecipientColumnName)
			};
			var result = MainSystem.Context.Databases.System.ExecuteNonQuery(
				"AgreementRequestFormField_Create",
				CommandType.StoredProcedure,
				parameters);
			// Needs the procedure to set @Id, because a NULL output makes the int cast throw.
			this.Id = (int)parameters[0].Value;
			return result;
		}
	
		internal void Read(int id)
		{
			MainSystem.Context.Databases.System.ExecuteReader(
				"AgreementRequestFormField_Read",
				CommandType.StoredProcedure,
				CommandBehavior.CloseConnection,
				new SqlParameter[]
				{
					new SqlParameter("@Id", id)
				},
				reader =>
				{
					// Only the first row is used. With none, this instance keeps its current
					// values.
					if (reader.Read())
						_readParametersFromReader(reader, this);
				});
		}
	
		/// <summary>
		/// Sends every property keyed by Id, with the same null handling as Create.
		/// </summary>
		internal int Update()
		{
			return MainSystem.Context.Databases.System.ExecuteNonQuery(
				"AgreementRequestFormField_Update",
				CommandType.StoredProcedure,
				new SqlParameter("@Id", this.Id), 
				new SqlParameter("@AgreementRequestFormId", this.AgreementRequestFormId), 
				new SqlParameter("@IsMandatory", this.IsMandatory), 
				new SqlParameter("@LineNumber", this.LineNumber), 
				new SqlParameter("@CustomFieldId", (object)this.CustomFieldId ?? DBNull.Value),
				new SqlParameter("@AddressListRecipientColumnName", this.AddressListRecipientColumnName == null ? (object)DBNull.Value : this.AddressListRecipientColumnName)
                );
		}
	
		/// <summary>
		/// Deletes by the id argument, not this.Id.
		/// </summary>
		internal int Delete(int id)
		{
			return MainSystem.Context.Databases.System.ExecuteNonQuery(
				"AgreementRequestFormField_Delete",
				CommandType.StoredProcedure,
				new SqlParameter("@Id", id));
		}
	
		/// <summary>
		/// Each column must be present and have the exact SQL type its cast expects: int for the
		/// ids, LineNumber and CustomFieldId, and bit for IsMandatory.
		/// </summary>
		private static void _readParametersFromReader(SqlDataReader reader, AgreementRequestFormField instance)
		{
			instance.Id = (reader["Id"] == DBNull.Value) ? 0 : (int)reader["Id"];
			instance.AgreementRequestFormId = (reader["AgreementRequestFormId"] == DBNull.Value) ? 0 : (int)reader["AgreementRequestFormId"];
			instance.IsMandatory = !(reader["IsMandatory"] == DBNull.Value) && (bool)reader["IsMandatory"];
			instance.LineNumber = (reader["LineNumber"] == DBNull.Value) ? 0 : (int)reader["LineNumber"];
			instance.CustomFieldId = (reader["CustomFieldId"] == DBNull.Value) ? 0 : (int)reader["CustomFieldId"];
            instance.AddressListRecipientColumnName = (reader["AddressListRecipientColumnName"] == DBNull.Value) ? "" : (string)reader["AddressListRecipientColumnName"];
        }

        /// <summary>
        /// Returns the form's fields in the order the procedure returns them, or an empty list when
        /// there are none.
        /// </summary>
        public static List<AgreementRequestFormField> AgreementRequestFormFieldGetByFormId(int agreementRequestFormId)
        {
            List<AgreementRequestFormField> agreementRequestFormFields = new List<AgreementRequestFormField>();
            MainSystem.Context.Databases.System.ExecuteReader("AgreementRequestFormField_GetByFormId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                                                new SqlParameter[] { new SqlParameter("@AgreementRequestFormId", agreementRequestFormId) },
                                                reader =>
                                                {
                                                    while (reader.Read())
                                                    {
                                                        AgreementRequestFormField agreementRequestFormField = new AgreementRequestFormField();

                                                        _readParametersFromReader(reader, agreementRequestFormField);

                                                        agreementRequestFormFields.Add(agreementRequestFormField);
                                                    }
                                                });
            return agreementRequestFormFields;
        }
        /// <summary>
        /// Deletes every field of the form in one call and returns the ExecuteNonQuery result.
        /// </summary>
        public static int AgreementRequestFormFieldDeleteByFormId(int agreementRequestFormId)
        {
         return    MainSystem.Context.Databases.System.ExecuteNonQuery("AgreementRequestFormField_DeleteByFormId", CommandType.StoredProcedure,
                new SqlParameter("@AgreementRequestFormId", agreementRequestFormId)
            );
        }
        #endregion

    }
}
