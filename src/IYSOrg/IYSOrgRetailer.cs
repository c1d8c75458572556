/*
 * Stores a user's retailer record in the AddressBook database through stored procedures, with CRUD
 * methods and a static lookup by user. Optional fields are written as database nulls and come back
 * through _readParametersFromReader as "" or null. Status is parsed back from text and defaults to
 * ACTIVE. City and Town are declared but never filled here. Only CityId and TownId are read and
 * written.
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
    public class IYSOrgRetailer
    {
        public int Id{ get; set; }

        public int UserId{ get; set; }
        
        /// <summary>
        /// Nullable because a retailer may not have a code yet. It is written as a database null
        /// and read back as null.
        /// </summary>
        public int? RetailerCode{ get; set; }
        
        public string Title{ get; set; }
        
        public string CRSNumber{ get; set; }
        
        public string Alias{ get; set; }
        
        public string Name{ get; set; }
        
        public string TRIN{ get; set; }
        
        public string MobilePhone{ get; set; }
        
        public int CityId{ get; set; }
        
        public int TownId{ get; set; }
        
        public EAddressListRecipientIYSOrgBrandStatus Status{ get; set; }
        
        public DateTime? CreateDate{ get; set; }
        
        public DateTime? UpdateDate{ get; set; }
        
        /// <summary>
        /// Not loaded by Read or GetByUserId. It stays null unless a caller sets it.
        /// </summary>
        public virtual IYSOrgCity City{ get; set; }

        public virtual IYSOrgTown Town{ get; set; }


        /// <summary>
        /// Only RetailerCode, Alias, MobilePhone and the two dates are turned into DBNull when
        /// null. Title, CRSNumber, Name and TRIN are passed as they are.
        /// </summary>
        internal int Create()
        {
            var paramterOut_Id = new SqlParameter("@Id",Id);
            paramterOut_Id.Direction = System.Data.ParameterDirection.Output;

            SqlParameter[] parameters = new SqlParameter[]
            {
                paramterOut_Id,
                new SqlParameter("@UserId",UserId),
                new SqlParameter("@RetailerCode",RetailerCode??(object)DBNull.Value),
                new SqlParameter("@Title",Title),
                new SqlParameter("@CRSNumber",CRSNumber),
                new SqlParameter("@Alias",Alias??(object)DBNull.Value),
                new SqlParameter("@Name",Name),
                new SqlParameter("@TRIN",TRIN),
                new SqlParameter("@MobilePhone",MobilePhone??(object)DBNull.Value),
                new SqlParameter("@CityId",CityId),
                new SqlParameter("@TownId",TownId),
                new SqlParameter("@Status",Status),
                new SqlParameter("@CreateDate",CreateDate??(object)DBNull.Value),
                new SqlParameter("@UpdateDate",UpdateDate??(object)DBNull.Value),
            };
            int affectedRowCount = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgRetailer_Create", System.Data.CommandType.StoredProcedure, parameters);
            // The new key comes back through the output parameter after the procedure runs. It is
            // cast straight to int.
            Id = (int)parameters[0].Value;
            return affectedRowCount;
        }
        
        /// <summary>
        /// Leaves this instance unchanged when no row has the given id.
        /// </summary>
        internal void Read(int id)
        {

            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgRetailer_Read", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@Id",id)}, delegate(SqlDataReader reader)
            {

                if(reader.Read())
                {
                    _readParametersFromReader(reader,this);
                }
            });
        }
        
        /// <summary>
        /// Sends the same field set as Create, including CreateDate, keyed by Id. Returns the
        /// affected row count.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgRetailer_Update", System.Data.CommandType.StoredProcedure, new SqlParameter[]
            {
            new SqlParameter("@Id",Id),
            new SqlParameter("@UserId",UserId),
            new SqlParameter("@RetailerCode",RetailerCode??(object)DBNull.Value),
            new SqlParameter("@Title",Title),
            new SqlParameter("@CRSNumber",CRSNumber),
            new SqlParameter("@Alias",Alias??(object)DBNull.Value),
            new SqlParameter("@Name",Name),
            new SqlParameter("@TRIN",TRIN),
            new SqlParameter("@MobilePhone",MobilePhone??(object)DBNull.Value),
            new SqlParameter("@CityId",CityId),
            new SqlParameter("@TownId",TownId),
            new SqlParameter("@Status",Status),
            new SqlParameter("@CreateDate",CreateDate??(object)DBNull.Value),
            new SqlParameter("@UpdateDate",UpdateDate??(object)DBNull.Value),
            });



        }
        
        /// <summary>
        /// Deletes the row with the given id rather than this instance's Id.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("usp_IYSOrgRetailer_Delete", System.Data.CommandType.StoredProcedure, new SqlParameter[] {new SqlParameter("@Id",id)});
        }

        /// <summary>
        /// Returns one retailer per row for the user, or an empty list when there are none.
        /// </summary>
        public static List<IYSOrgRetailer> GetByUserId(int userId)
        {
            List<IYSOrgRetailer> addressListRecipientIYSOrgBrands = new List<IYSOrgRetailer>();
            MainSystem.Context.Databases.AddressBook.ExecuteReader("usp_IYSOrgRetailer_ReadByUserId", System.Data.CommandType.StoredProcedure,CommandBehavior.CloseConnection, new SqlParameter[] {new SqlParameter("@UserId",userId)}, delegate(SqlDataReader reader)
            {

                while(reader.Read())
                {
                    IYSOrgRetailer addressListRecipientIYSOrgBrand = new IYSOrgRetailer();
                    _readParametersFromReader(reader,addressListRecipientIYSOrgBrand);
                    addressListRecipientIYSOrgBrands.Add(addressListRecipientIYSOrgBrand);
                }
            });
            
            return addressListRecipientIYSOrgBrands;
        }
        
        private static void _readParametersFromReader(SqlDataReader reader, IYSOrgRetailer instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value) ? 0  : (int)reader["Id"];
            instance.UserId = (reader["UserId"] == DBNull.Value) ? 0  : (int)reader["UserId"];
            instance.RetailerCode = (reader["RetailerCode"]==DBNull.Value)? (int?)null : (int?)reader["RetailerCode"];
            instance.Title = (reader["Title"] == DBNull.Value) ? "" : (string)reader["Title"];
            instance.CRSNumber = (reader["CRSNumber"] == DBNull.Value) ? "" : (string)reader["CRSNumber"];
            // A null Alias or MobilePhone written by Create comes back here as "", so a saved and
            // reloaded retailer does not keep null for these fields.
            instance.Alias = (reader["Alias"] == DBNull.Value) ? "" : (string)reader["Alias"];
            instance.Name = (reader["Name"] == DBNull.Value) ? "" : (string)reader["Name"];
            instance.TRIN = (reader["TRIN"] == DBNull.Value) ? "" : (string)reader["TRIN"];
            instance.MobilePhone = (reader["MobilePhone"] == DBNull.Value) ? "" : (string)reader["MobilePhone"];
            instance.CityId = (reader["CityId"] == DBNull.Value) ? 0  : (int)reader["CityId"];
            instance.TownId = (reader["TownId"] == DBNull.Value) ? 0  : (int)reader["TownId"];
            // Enum.Parse accepts either the member name or its number as text, so a stored name
            // such as ACTIVE and a stored integer both parse. A null column becomes ACTIVE.
            instance.Status = (EAddressListRecipientIYSOrgBrandStatus)(reader["Status"] == DBNull.Value ? EAddressListRecipientIYSOrgBrandStatus.ACTIVE : Enum.Parse(typeof(EAddressListRecipientIYSOrgBrandStatus), reader["Status"].ToString()));
            // Dates stay nullable on read, unlike the string fields, which become "".
            instance.CreateDate = (reader["CreateDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)reader["CreateDate"];
            instance.UpdateDate = (reader["UpdateDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)reader["UpdateDate"];
        }
    }
}
