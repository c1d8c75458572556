/*
 * Maps one IYS town row, with its own code and its city's code, to the AddressBook database
 * through stored procedures. Single reads fill the current instance, and ReadByCityId builds a new
 * instance for each row. _readParametersFromReader turns database nulls into 0 or "". Create
 * writes the generated key back into Id.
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
    public class IYSOrgTown
    {
        public int Id{ get; set; }

        public int IYSCode{ get; set; }
        
        /// <summary>
        /// Holds the town's city code. ReadByCityId filters through the parameter of the same name.
        /// </summary>
        public int IYSCityCode{ get; set; }
        
        public string Name{ get; set; }
        
        /// <summary>
        /// Sends both codes and Name, returns the affected row count and sets Id from the output
        /// parameter after the call.
        /// </summary>
        internal int Create()
        {
            var paramterOut_Id = new SqlParameter("@Id",Id);
            paramterOut_Id.Direction = System.Data.ParameterDirection.Output;

            SqlParameter[] parameters = new SqlParameter[]
            {
                paramterOut_Id,
                new SqlParameter("@IYSCode",IYSCode),
                new SqlParameter("@IYSCityCode",IYSCityCode),
                new SqlParameter("@Name",Name),
            };
            int affectedRowCount = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgTowns_Create", System.Data.CommandType.StoredProcedure, parameters);
            // Works only once ExecuteNonQuery has returned. It expects the procedure to assign an
            // int to @Id.
            Id = (int)parameters[0].Value;
            return affectedRowCount;
        }
        
        /// <summary>
        /// When the id matches no row, nothing is copied and the instance is left as it was.
        /// </summary>
        internal void Read(int id)
        {

            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgTowns_Read", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@Id",id)}, delegate(SqlDataReader reader)
            {

                if(reader.Read())
                {
                    _readParametersFromReader(reader,this);
                }
            });
        }
        
        /// <summary>
        /// Updates every field of the row with key Id. Returns the affected row count, which is 0
        /// if the key is unknown.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgTowns_Update", System.Data.CommandType.StoredProcedure, new SqlParameter[]
            {
            new SqlParameter("@Id",Id),
            new SqlParameter("@IYSCode",IYSCode),
            new SqlParameter("@IYSCityCode",IYSCityCode),
            new SqlParameter("@Name",Name),
            });



        }
        
        /// <summary>
        /// Deletes the row with the given id. The instance's own Id is not used.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgTowns_Delete", System.Data.CommandType.StoredProcedure, new SqlParameter[] {new SqlParameter("@Id",id)});
        }

        public static List<IYSOrgTown> ReadByCityId(int cityId)
        {
            List<IYSOrgTown> iysOrgTowns = new List<IYSOrgTown>();
            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgTowns_ReadByCityId", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@IYSCityCode",cityId)}, delegate(SqlDataReader reader)
            {

                while(reader.Read())
                {
                    IYSOrgTown iysOrgTown = new IYSOrgTown();
                    _readParametersFromReader(reader,iysOrgTown);
                    iysOrgTowns.Add(iysOrgTown);
                }
            });
            
            return iysOrgTowns;
        }
        
        private static void _readParametersFromReader(SqlDataReader reader, IYSOrgTown instance)
        {
            // Database nulls become 0 for the numbers and "" for Name, so a loaded town never has
            // a null Name.
            instance.Id = (reader["Id"] == DBNull.Value) ? 0  : (int)reader["Id"];
            instance.IYSCode = (reader["IYSCode"] == DBNull.Value) ? 0  : (int)reader["IYSCode"];
            instance.IYSCityCode = (reader["IYSCityCode"] == DBNull.Value) ? 0  : (int)reader["IYSCityCode"];
            instance.Name = (reader["Name"] == DBNull.Value) ? "" : (string)reader["Name"];
        }
    }
}
