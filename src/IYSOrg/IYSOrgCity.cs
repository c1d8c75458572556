/*
 * Maps one IYS city row to the AddressBook database through stored procedures for create, read,
 * update and delete, plus a static ReadAll. Every read goes through _readParametersFromReader,
 * which replaces database nulls with 0 or an empty string. Create writes the generated key back
 * into Id, so a new instance is usable right after the call.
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
    public class IYSOrgCity
    {
        public int Id{ get; set; }

        public int IYSCode{ get; set; }
        
        public string Name{ get; set; }
        
        /// <summary>
        /// Returns the affected row count and sets Id from the output parameter. The value of Id
        /// passed in is not sent, because the direction is Output.
        /// </summary>
        internal int Create()
        {
            var paramterOut_Id = new SqlParameter("@Id",Id);
            paramterOut_Id.Direction = System.Data.ParameterDirection.Output;

            SqlParameter[] parameters = new SqlParameter[]
            {
                paramterOut_Id,
                new SqlParameter("@IYSCode",IYSCode),
                new SqlParameter("@Name",Name),
            };
            int affectedRowCount = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgCities_Create", System.Data.CommandType.StoredProcedure, parameters);
            // Read after ExecuteNonQuery because output values are filled only once the command
            // has run. The cast expects the procedure to set @Id to an int.
            Id = (int)parameters[0].Value;
            return affectedRowCount;
        }
        
        /// <summary>
        /// If no row matches, the reader yields nothing and this instance keeps its current values,
        /// so a fresh instance stays at Id 0.
        /// </summary>
        internal void Read(int id)
        {

            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgCities_Read", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@Id",id)}, delegate(SqlDataReader reader)
            {

                if(reader.Read())
                {
                    _readParametersFromReader(reader,this);
                }
            });
        }
        
        /// <summary>
        /// Calls the same procedure with no parameters and copies only the first row it returns
        /// into this instance.
        /// </summary>
        internal void Read()
        {

            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgCities_Read", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, null, delegate(SqlDataReader reader)
            {

                if(reader.Read())
                {
                    _readParametersFromReader(reader,this);
                }
            });
        }
        
        /// <summary>
        /// Sends all current fields keyed by Id and returns the affected row count. A result of 0
        /// means no row had that Id.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgCities_Update", System.Data.CommandType.StoredProcedure, new SqlParameter[]
            {
            new SqlParameter("@Id",Id),
            new SqlParameter("@IYSCode",IYSCode),
            new SqlParameter("@Name",Name),
            });



        }
        
        /// <summary>
        /// Deletes by the argument, not by this instance's Id, so any instance can delete any city.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgCities_Delete", System.Data.CommandType.StoredProcedure, new SqlParameter[] {new SqlParameter("@Id",id)});
        }

        /// <summary>
        /// Reads every row from the parameterless call into new instances. Returns an empty list
        /// when there are no rows.
        /// </summary>
        public static List<IYSOrgCity> ReadAll()
        {
            List<IYSOrgCity> iysOrgCities = new List<IYSOrgCity>();
            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgCities_Read", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, null, delegate(SqlDataReader reader)
            {

                while(reader.Read())
                {
                    IYSOrgCity iysOrgCity = new IYSOrgCity();
                    _readParametersFromReader(reader,iysOrgCity);
                    iysOrgCities.Add(iysOrgCity);
                }
            });
            
            return iysOrgCities;
        }
        
        private static void _readParametersFromReader(SqlDataReader reader, IYSOrgCity instance)
        {
            // Database nulls become 0 for the numbers and "" for Name, so a null column cannot be
            // told apart from a stored 0 or empty name.
            instance.Id = (reader["Id"] == DBNull.Value) ? 0  : (int)reader["Id"];
            instance.IYSCode = (reader["IYSCode"] == DBNull.Value) ? 0  : (int)reader["IYSCode"];
            instance.Name = (reader["Name"] == DBNull.Value) ? "" : (string)reader["Name"];
        }
    }
}
