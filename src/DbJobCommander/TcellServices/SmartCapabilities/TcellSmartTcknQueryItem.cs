/*
 * Each item is one TCKN line of a query, holding the MSISDN found or supplied and the outcome
 * fields that SmartCapabilitiesHelper fills in. Single rows use the same AddParameters, Create,
 * Read and Update pattern as TcellSmartTcknQuery, through the TcellSmartTcknQueryItem_*
 * procedures. Static bulk methods fill a query's items on the server from an address list (walking
 * its sublists), a comma-separated recipient id string, or a semicolon-separated input string. The
 * TcellSmartConfirm region does the same through TcellSmartTcknConfirmItem_* procedures.
 * GetListByQueryId loads every item of a query for processing, and GetListByQueryIdPageable
 * returns one page as a DataTable.
 */
using SMSCenter.SystemClasses.Address;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.DbJobCommander.TcellServices.SmartCapabilities
{
    [Serializable]
    public class TcellSmartTcknQueryItem
    {
        public int ItemId { get; set; }
        public int QueryId { get; set; }
        public string TCKN { get; set; }
        public string MSISDN { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public long ResultCode { get; set; }

        public TcellSmartTcknQueryItem()
        {
        }

        /// <summary>
        /// Uses the same mode table as TcellSmartTcknQuery, with ItemId in the key slot at index 0,
        /// which Create reads back.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            if (addParam == DalAddParameters.All)
            {
                parameters.Add(new SqlParameter("@ItemId", ItemId) { Direction = ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.OnlyPrimaryKeys || addParam == DalAddParameters.IgnoreSelectValues)
            {
                parameters.Add(new SqlParameter("@ItemId", ItemId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.IgnoreSelectValues || addParam == DalAddParameters.All)
            {
                parameters.Add(new SqlParameter("@QueryId", QueryId) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@TCKN", TCKN) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@MSISDN", MSISDN) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ErrorCode", ErrorCode) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ErrorDescription", ErrorDescription) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ResultCode", ResultCode) { Direction = ParameterDirection.Input });
            }
            return parameters;
        }

        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            this.ItemId = (int)_reader["ItemId"];
            this.QueryId = (int)_reader["QueryId"];
            // NULL string columns become "" and NULL numeric columns become 0, so a loaded item
            // never carries null text.
            this.TCKN = _reader["TCKN"] == DBNull.Value ? "" : (string)_reader["TCKN"]; 
            this.MSISDN = _reader["MSISDN"] == DBNull.Value ? "" : (string)_reader["MSISDN"];
            this.ErrorCode = _reader["ErrorCode"] == DBNull.Value ? 0 : (int)_reader["ErrorCode"];
            this.ErrorDescription = _reader["ErrorDescription"] == DBNull.Value ? "" : (string)_reader["ErrorDescription"];
            // The ResultCode column must come back as a boxed long for this unboxing cast to
            // succeed.
            this.ResultCode = _reader["ResultCode"] == DBNull.Value ? 0 : (long)_reader["ResultCode"];
        }

        public int Create()
        {
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.All);

            int affectedRows = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellSmartTcknQueryItem_Create", CommandType.StoredProcedure, parameters.ToArray());

            // The generated ItemId is read from the InputOutput parameter once execution has
            // finished.
            this.ItemId = (int)(parameters[0].Value);

            return affectedRows;
        }


        /// <summary>
        /// The argument is the ItemId of the row to load; Read looks rows up by ItemId.
        /// </summary>
        public void Read(int itemId)
        {
            this.ItemId = itemId;

            // Loads by ItemId only; QueryId and every other field are taken from the row.
            this.Read();
        }

        public void Read()
        {
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.OnlyPrimaryKeys);

            MainSystem.Context.Databases.System.ExecuteReader("TcellSmartTcknQueryItem_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parameters.ToArray(),
                 new Action<SqlDataReader>((_reader) =>
                 {
                     // With no matching row, every field other than ItemId keeps its previous
                     // value.
                     if (_reader.Read())
                     {
                         this.ReadParametersFromReader(_reader);
                     }
                 })
                 );

        }

        public int Update()
        {
            // Writes every field back by ItemId, including ErrorCode, ErrorDescription and
            // ResultCode as set by the helper.
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.IgnoreSelectValues);

            int affectedRows = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellSmartTcknQueryItem_Update", CommandType.StoredProcedure, parameters.ToArray());

            return affectedRows;
        }

        /// <summary>
        /// Recurses depth-first, so sublists are inserted before the list's own rows. For example,
        /// if list 10 has sublist 11 and 11 has sublist 12, insertion runs 12, then 11, then 10,
        /// all under the same queryId.
        /// </summary>
        public static void BulkInsertTcknQueryItemFromAddressList(int queryId, int addressListId, int userId)
        {
            //ensure all sublists
            AddressList addressList = new AddressList();
            addressList.Read(addressListId);
            if (addressList.HasSubList)
            {
                List<AddressList> addresssSubLists = MainSystem.Context.AddressListManager.AddressList_GetSubLists(addressListId, userId, null, true);

                foreach (AddressList list in addresssSubLists)
                {
                    BulkInsertTcknQueryItemFromAddressList(queryId, list.ListId, userId);
                }
            }

            // Inserts the rows of this list itself once its sublists have been handled.
            BInsertTcknQueryItemFromAddressList(queryId, addressListId);
        }

        private static void BInsertTcknQueryItemFromAddressList(int queryId, int addressListId)
        {
            List<SqlParameter> list = new List<SqlParameter>
                    {
                        new SqlParameter("@QueryId", queryId),
                        new SqlParameter("@AddressListId", addressListId)  
                    };
            MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless("TcellSmartTcknQueryItem_BulkInsertFromAddressList", System.Data.CommandType.StoredProcedure, list.ToArray(), 0);
        }

        public static int BulkInsertTcknQueryItemFromRecipientIdString(int queryId, string recipientFromListRecipientStr)
        {
            List<SqlParameter> list = new List<SqlParameter>
                    {
                        new SqlParameter("@QueryId", queryId),
                        new SqlParameter("@InputStr", recipientFromListRecipientStr),
                        new SqlParameter("@Splitter", ",")  
                    };
            return MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless("TcellSmartTcknQueryItem_BulkInsertFromRecipientIdString", System.Data.CommandType.StoredProcedure, list.ToArray(), 0);
        }

        public static int BulkInsertTcknQueryItemFromInputString(
            int queryId, 
            string inputStr
            )
        {
            List<SqlParameter> list = new List<SqlParameter> {
            new SqlParameter("@QueryId", queryId),
            new SqlParameter("@InputStr", inputStr),
            new SqlParameter("@Splitter", ";")
            };

            return MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless(
                "TcellSmartTcknQueryItem_BulkInsertFromInputStr", 
                CommandType.StoredProcedure, 
                list.ToArray(), 
                0
                );
        }

        #region TcellSmartConfirm
        /// <summary>
        /// Uses the same depth-first walk over sublists as BulkInsertTcknQueryItemFromAddressList,
        /// but fills rows through the confirm-item procedure.
        /// </summary>
        public static void BulkInsertTcknConfirmItemFromAddressList(int queryId, int addressListId, int userId)
        {
            //ensure all sublists
            AddressList addressList = new AddressList();
            addressList.Read(addressListId);
            if (addressList.HasSubList)
            {
                List<AddressList> addresssSubLists = MainSystem.Context.AddressListManager.AddressList_GetSubLists(addressListId, userId, null, true);

                foreach (AddressList list in addresssSubLists)
                {
                    BulkInsertTcknConfirmItemFromAddressList(queryId, list.ListId, userId);
                }
            }

            BInsertTcknConfirmItemFromAddressList(queryId, addressListId);
        }

        private static void BInsertTcknConfirmItemFromAddressList(int queryId, int addressListId)
        {
            List<SqlParameter> list = new List<SqlParameter>
                    {
                        new SqlParameter("@QueryId", queryId),
                        new SqlParameter("@AddressListId", addressListId)  
                    };
            MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless("TcellSmartTcknConfirmItem_BulkInsertFromAddressList", System.Data.CommandType.StoredProcedure, list.ToArray(), 0);
        }

        public static int BulkInsertTcknConfirmItemFromRecipientIdString(int queryId, string recipientFromListRecipientStr)
        {
            List<SqlParameter> list = new List<SqlParameter>
                    {
                        new SqlParameter("@QueryId", queryId),
                        new SqlParameter("@InputStr", recipientFromListRecipientStr),
                        new SqlParameter("@Splitter", ",")  
                    };
            return MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless("TcellSmartTcknConfirmItem_BulkInsertFromRecipientIdString", System.Data.CommandType.StoredProcedure, list.ToArray(), 0);
        }
        #endregion

        /// <summary>
        /// Reads every row for the query into a new item; when no rows match, the result is an
        /// empty list, never null.
        /// </summary>
        public static List<TcellSmartTcknQueryItem> GetListByQueryId(int queryId)
        {

            List<TcellSmartTcknQueryItem> _itemList = new List<TcellSmartTcknQueryItem>();
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(new SqlParameter("@QueryId", queryId) { Direction = ParameterDirection.Input });

            MainSystem.Context.Databases.System.ExecuteReader("TcellSmartTcknQueryItem_GetListByQueryId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parameters.ToArray(),
             new Action<SqlDataReader>((_reader) =>
             {
                 while (_reader.Read())
                 {
                     TcellSmartTcknQueryItem item = new TcellSmartTcknQueryItem();
                     item.ReadParametersFromReader(_reader);
                     _itemList.Add(item);
                 }
             })
             );

            return _itemList;
        }

        public static DataTable GetListByQueryIdPageable(int QueryId, int PageIndex, int PageSize, out int TotalCount)
        {
            List<SqlParameter>  parameters = new List<SqlParameter>();

            parameters.Add(new SqlParameter("@QueryId", QueryId) { Direction = ParameterDirection.Input });
            parameters.Add(new SqlParameter("@PageIndex", PageIndex) { Direction = ParameterDirection.Input });
            parameters.Add(new SqlParameter("@PageSize", PageSize) { Direction = ParameterDirection.Input });

            SqlParameter returnParam = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            parameters.Add(returnParam);


            DataTable items = MainSystem.Context.Databases.System.ExecuteDataTable("TcellSmartTcknQueryItem_GetListByQueryId_Pageable",
                                                                                       CommandType.StoredProcedure, parameters.ToArray());
            // The total is read from the output parameter after the DataTable has been filled,
            // since output values are only set once execution finishes.
            TotalCount = (int)(returnParam.Value);

            return items;
        }

    }
}
