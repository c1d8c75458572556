/*
 * Loads add-on packs, each an id, an SMS amount and a price, from the User database through two
 * stored procedures: one row by id, or every row as a list. Both paths map rows through the static
 * ReadParametersFromReader, which turns a DBNull column into 0. A pack whose row is missing or has
 * null columns therefore shows zeros rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;
using System.Data;

namespace SMSCenter.Users.PermissionDb
{
    [Serializable]
    public class PermissionAddPacks
    {
        public int Id;
        public int SmsAmount;
        public decimal Price;
        
        /// <summary>
        /// Shared row mapper used by both Read and GetList. A non-null column must unbox exactly to
        /// the C# type, so an Id or SmsAmount stored as bigint, for example, throws
        /// InvalidCastException instead of being converted.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, PermissionAddPacks instance)
        {
            instance.Id = (_reader["Id"] == DBNull.Value ? 0 : (int)_reader["Id"]);
            instance.SmsAmount = (_reader["SmsAmount"] == DBNull.Value ? 0 : (int)_reader["SmsAmount"]);
            instance.Price = (_reader["Price"] == DBNull.Value ? 0 : (decimal)_reader["Price"]);
        }
        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        public void Read(int id)
        {
            this.Id = id;
            Read();
        }

        public void Read()
        {
                List<SqlParameter> _prms = new List<SqlParameter>();

                _prms.Add((new SqlParameter("@Id", this.Id) { Direction = ParameterDirection.Input }));

                MainSystem.Context.Databases.User.ExecuteReader("PermissionAddPacks_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                    _prms.ToArray(),
                    delegate(SqlDataReader _reader)
                    {
                        // Only the first row is used. If none comes back, Id keeps the requested
                        // value and the other fields keep whatever they held before.
                        if (_reader.Read())
                        {
                            ReadParametersFromReader(_reader);
                        }
                    });
        }

        public static List<PermissionAddPacks> GetList()
        {
            List<PermissionAddPacks> _lst = new List<PermissionAddPacks>();

            MainSystem.Context.Databases.User.ExecuteReader("PermissionAddPacks_GetList", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                    new SqlParameter[] {},
                    delegate(SqlDataReader _reader)
                    {
                        // Each row gets its own new instance, so list entries share no state. An
                        // empty result set gives an empty list, never null.
                        while (_reader.Read())
                        {
                            PermissionAddPacks _item = new PermissionAddPacks();
                            ReadParametersFromReader(_reader, _item);
                            _lst.Add(_item);
                        }
                    });
            return _lst;
                
        }
        public PermissionAddPacks() { }

    }
}
