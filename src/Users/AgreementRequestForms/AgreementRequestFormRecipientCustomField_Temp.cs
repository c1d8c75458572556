/*
 * Maps a recipient's temporary custom-field values to rows in the AddressBook database. Create
 * inserts one row through a stored procedure and reads the new IdenticalId back from an output
 * parameter. ReadByListRecipientId and DeleteByListRecipientId work on all rows of one list
 * recipient. GetCustomField instead reads a field definition from AddressListCustomField with a
 * text query. The reads map DBNull to 0 or to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SMSCenter;

namespace SMSCenter.Users.AgreementRequestForms
{
    [Serializable]
   public class AgreementRequestFormRecipientCustomField_Temp
    {
        public Int32 IdenticalId { get; set; }
        public Int32 CustomFieldId { get; set; }
        public Int32 ListRecipientId { get; set; }
        public Int32 ListId { get; set; }
        public string CustomFieldValue { get; set; }


       /// <summary>
       /// Returns the affected-row count from ExecuteNonQuery. The output parameter has to stay
       /// first in the array, because it is read back by index after the call.
       /// </summary>
       internal int Create()

       {
           SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@IdenticalId",IdenticalId) { Direction=ParameterDirection.Output},
                new SqlParameter("@CustomFieldId",CustomFieldId),
                 new SqlParameter("@ListRecipientId",ListRecipientId),
                  new SqlParameter("@ListId",ListId),
                  
                    new SqlParameter("@CustomFieldValue",(object)CustomFieldValue ?? DBNull.Value)
                    };



           int ret = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestFormRecipientCustomField_Temp_Create", CommandType.StoredProcedure, parameters);
           // The cast throws InvalidCastException if the procedure leaves the output parameter as
           // DBNull.
           IdenticalId = (int)parameters[0].Value;
           return ret;
       }

       /// <summary>
       /// Every listed column must be in the result set, and the integer columns must come back as
       /// Int32, or the reader lookup or the cast throws.
       /// </summary>
       private static void _readParametersFromReader(SqlDataReader reader, AgreementRequestFormRecipientCustomField_Temp instance)
       {
           instance.IdenticalId = reader["IdenticalId"] == System.DBNull.Value ? 0 : (System.Int32)reader["IdenticalId"];
           instance.CustomFieldId = reader["CustomFieldId"] == System.DBNull.Value ? 0 : (System.Int32)reader["CustomFieldId"];
           instance.ListId = reader["ListId"] == System.DBNull.Value ? 0 : (System.Int32)reader["ListId"];
           instance.CustomFieldValue = reader["CustomFieldValue"] == System.DBNull.Value ? "" : (System.String)reader["CustomFieldValue"];
           instance.ListRecipientId = reader["ListRecipientId"] == System.DBNull.Value ? 0 : (System.Int32)reader["ListRecipientId"];
           
       }

       public static  List<AgreementRequestFormRecipientCustomField_Temp> ReadByListRecipientId(int listRecipientId)
       {
           List<AgreementRequestFormRecipientCustomField_Temp> dataList = new List<AgreementRequestFormRecipientCustomField_Temp>();

           // CommandBehavior.CloseConnection asks for the connection to close along with the
           // reader; the delegate fills dataList while the reader is open, so the list is complete
           // when the call returns.
           MainSystem.Context.Databases.AddressBook.ExecuteReader("AgreementRequestFormRecipientCustomField_Temp_ReadByListRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
               new SqlParameter[]{
                    new SqlParameter("@ListRecipientId",listRecipientId),
                 },
               delegate(SqlDataReader reader)
               {
                   while (reader.Read())
                   {
                       AgreementRequestFormRecipientCustomField_Temp temp = new AgreementRequestFormRecipientCustomField_Temp();
                       _readParametersFromReader(reader, temp);
                       dataList.Add(temp);
                   }
               }
               );

           return dataList;
       }

       /// <summary>
       /// Returns the number of rows the procedure reports as affected.
       /// </summary>
       public static int DeleteByListRecipientId(int listRecipientId)
       {
           return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestFormRecipientCustomField_Temp_DeleteByListRecipientId", CommandType.StoredProcedure,
               new SqlParameter[]{
                    new SqlParameter("@ListRecipientId",listRecipientId),
                 });
       }

       /// <summary>
       /// Fills one object from a field definition, with FieldName placed in CustomFieldValue and
       /// IdenticalId and ListRecipientId left at 0. If several rows match, the last row wins; if
       /// none match, an instance with default values is returned rather than null.
       /// </summary>
       public static AgreementRequestFormRecipientCustomField_Temp GetCustomField(int fieldId)
       {
           AgreementRequestFormRecipientCustomField_Temp item = new AgreementRequestFormRecipientCustomField_Temp();
           MainSystem.Context.Databases.AddressBook.ExecuteReader("Select * From AddressListCustomField where CustomFieldId = @CustomFieldId",
               CommandType.Text, CommandBehavior.CloseConnection,
               new SqlParameter[]
               {
               new SqlParameter("@CustomFieldId",  fieldId),
               }
               ,
                delegate(SqlDataReader reader)
                {
                    while(reader.Read())
                    {
                        item.CustomFieldId = reader["CustomFieldId"]== System.DBNull.Value ? 0: (System.Int32)reader["CustomFieldId"];
                        item.ListId =  reader["ListId"]== System.DBNull.Value ? 0: (System.Int32)reader["ListId"];
                        item.CustomFieldValue =reader["FieldName"]== System.DBNull.Value ? "" : (System.String)reader["FieldName"] ;
                    }
                });
           return item;
       }
    }
}
