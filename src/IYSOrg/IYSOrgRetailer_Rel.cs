/*
 * Links an address list to a retailer by their two ids and stores the link in the AddressBook
 * database through stored procedures. The methods follow the same pattern as the other IYS
 * entities: create with an output key, read into an instance, update, delete by id, and a static
 * read of every link for one list. Nulls from the database become 0.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.IYSOrg
{
    using System;
    using DatabaseBlock;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using SMSCenter.Gateway.Formatter;
    using SMSCenter.SystemClasses.Address;

    using SystemClasses;
    using SMSCenter.Gateway.Messages;
    using SystemClasses.Services;
    using SMSCenter.Gateway.Routes;
    using SMSCenter.Gateway.MessageTypes;
    using SMSCenter.Gateway.Templates;
    
    [Serializable]
    public class IYSOrgRetailer_Rel
    {
        public int Id{ get; set; }

        public int ListId{ get; set; }
        
        public int RetailerId{ get; set; }
        
        /// <summary>
        /// Returns the affected row count and stores the generated key in Id. The Id passed in is
        /// ignored because the parameter is output only.
        /// </summary>
        internal int Create()
        {
            var paramterOut_Id = new SqlParameter("@Id",Id);
            paramterOut_Id.Direction = System.Data.ParameterDirection.Output;

            SqlParameter[] parameters = new SqlParameter[]
            {
                paramterOut_Id,
                new SqlParameter("@ListId",ListId),
                new SqlParameter("@RetailerId",RetailerId),
            };
            int affectedRowCount = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgRetailer_Rel_Create", System.Data.CommandType.StoredProcedure, parameters);
            // Read only after the command has run, when the output parameter holds the new key.
            Id = (int)parameters[0].Value;
            return affectedRowCount;
        }
        
        /// <summary>
        /// If no link has the given id, the instance keeps its previous field values.
        /// </summary>
        internal void Read(int id)
        {

            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgRetailer_Rel_Read", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@Id",id)}, delegate(SqlDataReader reader)
            {

                if(reader.Read())
                {
                    _readParametersFromReader(reader,this);
                }
            });
        }
        
        /// <summary>
        /// Rewrites both ids of the link with key Id. Returns 0 when that key does not exist.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgRetailer_Rel_Update", System.Data.CommandType.StoredProcedure, new SqlParameter[]
            {
            new SqlParameter("@Id",Id),
            new SqlParameter("@ListId",ListId),
            new SqlParameter("@RetailerId",RetailerId),
            });



        }
        
        /// <summary>
        /// Deletes the link with the given id, independent of this instance's fields.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgRetailer_Rel_Delete", System.Data.CommandType.StoredProcedure, new SqlParameter[] {new SqlParameter("@Id",id)});
        }

        /// <summary>
        /// Collects every link row for the list. An empty list means the list has no linked
        /// retailers.
        /// </summary>
        public static List<IYSOrgRetailer_Rel> GetByListId(int listId)
        {
            List<IYSOrgRetailer_Rel> addressListRecipientIYSOrgRels = new List<IYSOrgRetailer_Rel>();
            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgRetailer_Rel_ReadByListId", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@ListId",listId)}, delegate(SqlDataReader reader)
            {

                while(reader.Read())
                {
                    IYSOrgRetailer_Rel addressListRecipientIYSOrgRel = new IYSOrgRetailer_Rel();
                    _readParametersFromReader(reader,addressListRecipientIYSOrgRel);
                    addressListRecipientIYSOrgRels.Add(addressListRecipientIYSOrgRel);
                }
            });
            
            return addressListRecipientIYSOrgRels;
        }
        
        private static void _readParametersFromReader(SqlDataReader reader, IYSOrgRetailer_Rel instance)
        {
            // A null id column becomes 0, which is the same value an unsaved instance has.
            instance.Id = (reader["Id"] == DBNull.Value) ? 0  : (int)reader["Id"];
            instance.ListId = (reader["ListId"] == DBNull.Value) ? 0  : (int)reader["ListId"];
            instance.RetailerId = (reader["RetailerId"] == DBNull.Value) ? 0  : (int)reader["RetailerId"];
        }
    }
}
