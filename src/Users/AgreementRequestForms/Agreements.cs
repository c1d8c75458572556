using System;
using System.Data;
using System.Data.SqlClient;
using SMSCenter;
using System.Collections.Generic;
namespace SMSCenter.Users.AgreementRequestForms
{
    [Serializable]
    public class Agreements
    {
        // Properties
        public int? FormId { get; set; }
        public string AgreementName { get; set; }
        public string AgreementDesc { get; set; }
        public string AgreementContent { get; set; }
        public DateTime CreateDate { get; set; }


        // Methods
        internal int Create()
        {
            // Create sends DateTime.Now rather than the CreateDate property. FormId must be set
            // first, because its value is read back from the first parameter after the call and
            // cast to int.
            SqlParameter[] parameters = new SqlParameter[]{
                     new SqlParameter("@FormId",FormId),
                     new SqlParameter("@AgreementName",AgreementName),
                     new SqlParameter("@AgreementDesc",AgreementDesc),
                     new SqlParameter("@AgreementContent",AgreementContent),
                     new SqlParameter("@CreateDate",DateTime.Now)
                    };

            // Holds one agreement text for an agreement request form and stores it in the
            // AddressBook database through stored procedures. Create inserts the agreement with
            // the current local time as its date. Delete removes by the form id it is given. The
            // static getter returns the form's agreements and maps DBNull to null,
            // DateTime.MinValue or 0.
            int ret = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestForm_Agreement_Create", CommandType.StoredProcedure, parameters);
            FormId = (int)parameters[0].Value;
            return ret;
        }
        internal void Delete(int formId)
        {
            // Uses the formId argument, not this instance's FormId.
            SqlParameter[] parameters = new SqlParameter[]{
                     new SqlParameter("@FormId",formId)};

            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestForm_Agreement_Delete", CommandType.StoredProcedure, parameters);
          }

        internal static List<Agreements> AgreementRequestFormAgreementsGetByFormId(int formId)
        {
            List<Agreements> agreements = new List<Agreements>();
            SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("@formId", formId) };
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AgreementRequestForm_Agreements_GetByFormId", CommandType.StoredProcedure,
            CommandBehavior.CloseConnection, parameters, delegate(SqlDataReader reader)
            {
                while (reader.Read())
                {
                    Agreements agreement = new Agreements
                    {
                        AgreementName = reader["AgreementName"] == System.DBNull.Value ? null : reader["AgreementName"].ToString(),
                        AgreementDesc = reader["AgreementDesc"] == System.DBNull.Value ? null : reader["AgreementDesc"].ToString(),
                        AgreementContent = reader["AgreementContent"] == System.DBNull.Value ? null : reader["AgreementContent"].ToString(),
                        CreateDate = reader["CreateDate"] == System.DBNull.Value ? DateTime.MinValue : System.Convert.ToDateTime(reader["CreateDate"]),
                        FormId = reader["FormId"] == System.DBNull.Value ? 0 : (System.Int32)reader["FormId"]
                    };
                    agreements.Add(agreement);
                }
            });

            return agreements;
        }
    }
}
