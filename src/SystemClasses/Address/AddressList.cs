/*
 * Maps one address-list row between ADO.NET and a plain object, and runs the stored procedures and
 * inline SQL that create, read, update, delete and query address lists. AddParameters turns the
 * properties into SqlParameters and ReadParametersFromReader fills them back from a data reader.
 * The two are used as a pair by the instance CRUD methods, which share the instance's ListId as
 * the key. The static query methods each run one command on
 * MainSystem.Context.Databases.AddressBook and build a fresh AddressList per returned row. Paged
 * queries compute a zero-based row offset and report the total through an output parameter. The
 * unsubscribe helpers at the end use the System database instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.SystemClasses.Address
{
    /// <summary>
    /// Holds one address list's column values plus the list's custom fields, which are loaded
    /// lazily. Every property has a public setter, so the instance methods below read and write
    /// whatever state the caller or an earlier call left in it.
    /// </summary>
    [Serializable]
    public class AddressList
    {
        /// <summary>
        /// Cache behind GetCustomFieldList; it stays null until the first call and is never cleared
        /// afterwards.
        /// </summary>
        private List<AddressListCustomField> _customFieldList;

        #region Database Parameters

        public int ListId { get; set; }

        public int UserId { get; set; }

        public string ListName { get; set; }

        public string ListComment { get; set; }

        public int ActiveRecipientCount { get; set; }

        public int PermittedRecipientCount { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime UpdateDate { get; set; }

        public bool ImportLock { get; set; }

        public string ImportRatio { get; set; }

        public int NotPermittedCount { get; set; }

        public int UnknownCount { get; set; }

        public int BlackListCount { get; set; }

        public int KVKKPermittedRecipientCount { get; set; }

        public int KVKKNotPermittedCount { get; set; }

        public int KVKKUnknownCount { get; set; }


        public bool InShare { get; set; }

        public int ParentId { get; set; }

        public bool HasSubList { get; set; }

        /// <summary>
        /// Sent as DBNull when set to AddressListSourceType.ALL, so ALL acts as "no specific
        /// source" in parameters rather than as a stored value.
        /// </summary>
        public AddressListSourceType DataSource { get; set; }

        /// <summary>
        /// Nullable in memory; null goes to the database as DBNull, but a NULL column is read back
        /// as 0, not null.
        /// </summary>
        public int? TimeToLive { get; set; }

        /// <summary>
        /// Loads the custom fields for the current ListId on first call and returns the same list
        /// on every later call, even if ListId has been changed since; the count reported by
        /// GetListByListId is discarded.
        /// </summary>
        public List<AddressListCustomField> GetCustomFieldList()
        {
            if (_customFieldList == null)
            {
                var count = 0;
                _customFieldList = AddressListCustomField.GetListByListId(ListId, out count);
            }
            return _customFieldList;
        }

        #endregion Database Parameters

        /// <summary>
        /// Sets the defaults that AddParameters turns into NULLs: UpdateDate at DateTime.MinValue
        /// and TimeToLive at null are both sent as DBNull. A new list is a top-level (ParentId 0),
        /// unshared, manual list with no sub-lists.
        /// </summary>
        public AddressList()
        {
            ActiveRecipientCount = 0;
            PermittedRecipientCount = 0;
            UpdateDate = DateTime.MinValue;

            ImportLock = false;
            NotPermittedCount = 0;
            UnknownCount = 0;
            BlackListCount = 0;

            KVKKPermittedRecipientCount = 0;
            KVKKNotPermittedCount = 0;
            KVKKUnknownCount = 0;


            ParentId = 0;
            HasSubList = false;
            InShare = false;
            DataSource = AddressListSourceType.MANUAL;

            TimeToLive = null;
        }

        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            var paramList = new List<SqlParameter>();

            // @ListId must stay the first entry of the list: Create reads the new id from
            // paramList[0].
            if (addParam == DalAddParameters.ALL)
            {
                paramList.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.I || addParam == DalAddParameters.Others)
            {
                paramList.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.I || addParam == DalAddParameters.ALL)
            {
                paramList.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@ListName", ListName) { Direction = ParameterDirection.Input });
                // Both null and an empty comment become DBNull, so an empty string is never stored
                // through this path.
                paramList.Add(new SqlParameter("@ListComment", !string.IsNullOrEmpty(ListComment) ? (object)ListComment : DBNull.Value) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@ActiveRecipientCount", ActiveRecipientCount) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@PermittedRecipientCount", PermittedRecipientCount) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@CreateDate", CreateDate) { Direction = ParameterDirection.Input });
                // DateTime.MinValue is the "never updated" marker set by the constructor and by
                // ReadParametersFromReader for a NULL column; it is written back as NULL rather
                // than as a date.
                paramList.Add(new SqlParameter("@UpdateDate", UpdateDate == DateTime.MinValue ? (object)DBNull.Value : UpdateDate) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@ImportLock", ImportLock) { Direction = ParameterDirection.Input });
                // Only null becomes DBNull here; an empty ratio, which is what
                // ReadParametersFromReader produces for a NULL column, is sent as an empty string.
                paramList.Add(new SqlParameter("@ImportRatio", ImportRatio != null ? (object)ImportRatio : DBNull.Value) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@NotPermittedCount", NotPermittedCount) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@UnknownCount", UnknownCount) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@BlackListCount", BlackListCount) { Direction = ParameterDirection.Input });

                paramList.Add(new SqlParameter("@KVKKPermittedRecipientCount", KVKKPermittedRecipientCount) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@KVKKNotPermittedCount", KVKKNotPermittedCount) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@KVKKUnknownCount", KVKKUnknownCount) { Direction = ParameterDirection.Input });

                paramList.Add(new SqlParameter("@InShare", InShare) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@ParentId", ParentId) { Direction = ParameterDirection.Input });
                paramList.Add(new SqlParameter("@HasSubList", HasSubList) { Direction = ParameterDirection.Input });
                // AddressListSourceType.ALL maps to DBNull; any other value is passed as the enum
                // itself.
                paramList.Add(new SqlParameter("@DataSource", DataSource == AddressListSourceType.ALL ? (object)DBNull.Value : DataSource) { Direction = ParameterDirection.Input });

                // With TimeToLive null the coalesce yields DBNull; otherwise the boxed int is
                // sent.
                paramList.Add(new SqlParameter("@TimeToLive", TimeToLive ?? (object)DBNull.Value) { Direction = ParameterDirection.Input });
            }

            return paramList;
        }

        /// <summary>
        /// Copies one reader row into the given instance, turning each NULL into a default: 0 for
        /// numbers, "" for strings, DateTime.MinValue for dates and false for flags. The direct
        /// casts require each column to hold exactly that .NET type, and the name indexer throws
        /// when a column is missing, so every procedure whose rows come through here must return
        /// all of these columns.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, AddressList instance)
        {
            instance.ListId = _reader["ListId"] == DBNull.Value ? 0 : (int)_reader["ListId"];
            instance.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
            instance.ListName = _reader["ListName"] == DBNull.Value ? "" : (string)_reader["ListName"];
            instance.ListComment = _reader["ListComment"] == DBNull.Value ? "" : (string)_reader["ListComment"];
            instance.ActiveRecipientCount = _reader["ActiveRecipientCount"] == DBNull.Value ? 0 : (int)_reader["ActiveRecipientCount"];
            instance.PermittedRecipientCount = _reader["PermittedRecipientCount"] == DBNull.Value ? 0 : (int)_reader["PermittedRecipientCount"];
            instance.CreateDate = _reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["CreateDate"];
            instance.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
            instance.ImportLock = _reader["ImportLock"] != DBNull.Value ? (bool)_reader["ImportLock"] : false;
            instance.ImportRatio = _reader["ImportRatio"] == DBNull.Value ? "" : (string)_reader["ImportRatio"];
            instance.NotPermittedCount = _reader["NotPermittedCount"] == DBNull.Value ? 0 : (int)_reader["NotPermittedCount"];
            instance.UnknownCount = _reader["UnknownCount"] == DBNull.Value ? 0 : (int)_reader["UnknownCount"];
            instance.BlackListCount = _reader["BlackListCount"] == DBNull.Value ? 0 : (int)_reader["BlackListCount"];

            instance.KVKKPermittedRecipientCount = _reader["KVKKPermittedRecipientCount"] == DBNull.Value ? 0 : (int)_reader["KVKKPermittedRecipientCount"];
            instance.KVKKNotPermittedCount = _reader["KVKKNotPermittedCount"] == DBNull.Value ? 0 : (int)_reader["KVKKNotPermittedCount"];
            instance.KVKKUnknownCount = _reader["KVKKUnknownCount"] == DBNull.Value ? 0 : (int)_reader["KVKKUnknownCount"];

            instance.InShare = _reader["InShare"] != DBNull.Value ? (bool)_reader["InShare"] : false;
            instance.ParentId = _reader["ParentId"] == DBNull.Value ? 0 : (int)_reader["ParentId"];
            instance.HasSubList = _reader["HasSubList"] != DBNull.Value ? (bool)_reader["HasSubList"] : false;
            // Convert.ToInt32 accepts any integer column type, unlike the plain unboxing casts
            // above. A NULL becomes enum value 0.
            instance.DataSource = (AddressListSourceType)(_reader["DataSource"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["DataSource"]));
            // A NULL TimeToLive becomes 0, not null, so the constructor's null default does not
            // survive a read.
            instance.TimeToLive = (_reader["TimeToLive"] == DBNull.Value ? 0 : (int)_reader["TimeToLive"]);
        }

        /// <summary>
        /// Instance form used by Read, ReadByName and ReadByUserId so the row lands on the object
        /// the caller holds.
        /// </summary>
        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        #region Database Methods

        public int Create()
        {
            //Created Date değiştirilemez gelen değer ne olursa olsun güncel tarihi kaydeder.
            CreateDate = DateTime.Now;

            var paramList = AddParameters(DalAddParameters.ALL);
            var affectedRows = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_Create", CommandType.StoredProcedure, paramList.ToArray());
            // Works only because AddParameters(ALL) puts @ListId first; the cast expects the
            // procedure to have set an integer output.
            ListId = (int)paramList[0].Value;
            return affectedRows;
        }

        /// <summary>
        /// Sets ListId before delegating, so the instance keeps that id even when no row is found.
        /// </summary>
        public void Read(int listId)
        {
            ListId = listId;
            Read();
        }

        /// <summary>
        /// Loads the row for the current ListId over the existing properties. When the procedure
        /// returns no row, nothing is changed and the object keeps its previous values.
        /// </summary>
        public void Read()
        {
            // Others sends only @ListId, so the other properties play no part in the lookup.
            var paramList = AddParameters(DalAddParameters.Others);

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                if (_reader.Read())
                {
                    ReadParametersFromReader(_reader);
                }
            });
        }

        /// <summary>
        /// Looks the list up by name within one user. Neither argument is stored on the instance,
        /// and with no match the object is left as it was, including ListId.
        /// </summary>
        public void ReadByName(string name, int userId)
        {
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_ReadByName", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new[] { new SqlParameter("@Name", name), new SqlParameter("@UserId", userId) }, _reader =>
            {
                if (_reader.Read())
                {
                    ReadParametersFromReader(_reader);
                }
            });
        }

        /// <summary>
        /// Loads the list only if the procedure finds it for that user. The arguments are not
        /// copied to the instance, so with no match ListId keeps its earlier value.
        /// </summary>
        public void ReadByUserId(int listId, int userId)
        {
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_ReadByUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new[] { new SqlParameter("@ListId", listId), new SqlParameter("@UserId", userId) }, _reader =>
            {
                if (_reader.Read())
                {
                    ReadParametersFromReader(_reader);
                }
            });
        }

        /// <summary>
        /// Stores the id on the instance before deleting, so the object still carries the deleted
        /// list's id afterwards.
        /// </summary>
        public int Delete(int listId)
        {
            ListId = listId;
            return Delete();
        }

        /// <summary>
        /// Deletes by the current ListId through the timeout-taking helper and returns the reported
        /// affected-row count.
        /// </summary>
        public int Delete()
        {
            var paramList = AddParameters(DalAddParameters.Others);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressList_Delete", CommandType.StoredProcedure, paramList.ToArray(), 60);
        }

        /// <summary>
        /// Overwrites ListId with the argument, then removes the list's recipients through
        /// AddressList_DeleteAllRecipients via the same helper as Delete; the list row itself is
        /// not touched by this method.
        /// </summary>
        public int DeleteAllRecipients(int listId)
        {
            ListId = listId;

            var paramList = AddParameters(DalAddParameters.Others);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressList_DeleteAllRecipients", CommandType.StoredProcedure, paramList.ToArray(), 60);
        }

        #region Update Methods

        /// <summary>
        /// Copies the four values onto the instance before writing, so the object reflects the
        /// update even if the call fails.
        /// </summary>
        public int UpdateNameComment(int listId, string listName, string listComment, AddressListSourceType addressListSourceType)
        {
            ListId = listId;
            ListName = listName;
            ListComment = listComment;
            DataSource = addressListSourceType;
            return UpdateNameComment();
        }

        public int UpdateNameComment()
        {
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ListName", ListName) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ListComment", ListComment) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@DataSource", DataSource) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateNameComment", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Works purely from its arguments and leaves the instance's properties unchanged; the
        /// update time is taken from DateTime.Now.
        /// </summary>
        public int UpdateNameCommentParentId(int listId, string listName, string listComment, int parentId, AddressListSourceType addressListSourceType)
        {
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ListName", listName) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ListComment", listComment) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ParentId", parentId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@DataSource", addressListSourceType) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateNameCommentParentId", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Same as UpdateNameCommentParentId plus a TimeToLive. Because timeToLive is a
        /// non-nullable int, this path cannot write a NULL TTL.
        /// </summary>
        public int UpdateNameCommentParentIdDataSourceTimeToLive(int listId, string listName, string listComment, int parentId, AddressListSourceType addressListSourceType, int timeToLive)
        {
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ListName", listName) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ListComment", listComment) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ParentId", parentId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@DataSource", addressListSourceType) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@TimeToLive", timeToLive) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateNameCommentParentIdDataSourceTimeToLive", CommandType.StoredProcedure, paramList.ToArray());
        }


        /// <summary>
        /// Moves a list under another parent and stamps the update time. The instance's ParentId is
        /// not changed.
        /// </summary>
        public int UpdateParentId(int listId, int parentId)
        {
            var paramList = new List<SqlParameter>
            {
                new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input },
                new SqlParameter("@ParentId", parentId) { Direction = ParameterDirection.Input },
                new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input }
            };
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateParentId", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Asks AddressList_UpdateActiveRecipientCount to refresh the stored count for one list;
        /// the count is not returned, only the affected-row figure.
        /// </summary>
        public static int UpdateActiveRecipientCount(int listId)
        {
            var paramList = new List<SqlParameter>
            {
                new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input },
                new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input }
            };
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateActiveRecipientCount", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Batch form of the count refresh: the ids travel as a single string to a separate
        /// procedure, which does its own parsing of that string.
        /// </summary>
        public static int UpdateActiveRecipientCount(string listIds)
        {
            var paramList = new List<SqlParameter>
            {
                new SqlParameter("@ListIds", listIds) { Direction = ParameterDirection.Input },
                new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input }
            };

            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateActiveRecipientCount_List", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Resets both CreateDate and UpdateDate with inline SQL. Each value comes from its own
        /// DateTime.Now call, so the two can differ by a few ticks.
        /// </summary>
        public int UpdateDates(int listId)
        {
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@CreateDate", DateTime.Now) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = ParameterDirection.Input });

            var sqlString = "UPDATE [AddressList] SET CreateDate = @CreateDate, UpdateDate = @UpdateDate WHERE ListId = @ListId";
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery(sqlString, CommandType.Text, paramList.ToArray());
        }

        #endregion Update Methods

        #region Get Methods

        /// <summary>
        /// All GetXxx list readers share one pattern: run a procedure, build a new AddressList per
        /// row through ReadParametersFromReader, and return the filled list, which is empty rather
        /// than null when nothing matches.
        /// </summary>
        public static List<AddressList> GetAllListByUser(int userId)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetAllList_ByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// The ALL source is sent as DBNull to the procedure; any other value is passed as the
        /// enum.
        /// </summary>
        public static List<AddressList> GetAllListByUser(int userId, AddressListSourceType source)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));
            paramList.Add(new SqlParameter("@Source", source == AddressListSourceType.ALL ? (object)DBNull.Value : source));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetAllList_ByUserAndSource", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// Same pattern with AddressList_GetRootList_ByUser; only the procedure decides which lists
        /// count as roots.
        /// </summary>
        public static List<AddressList> GetRootListByUser(int userId)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetRootList_ByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// Reads the lists AddressList_GetGroupList_ByUser returns for the user, one object per
        /// row.
        /// </summary>
        public static List<AddressList> GetGroupListByUser(int userId)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetGroupList_ByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// Source-filtered form of GetGroupListByUser; ALL becomes DBNull as in the other source
        /// filters.
        /// </summary>
        public static List<AddressList> GetGroupListByUser(int userId, AddressListSourceType source)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));
            paramList.Add(new SqlParameter("@Source", source == AddressListSourceType.ALL ? (object)DBNull.Value : source));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetGroupList_ByUserAndSource", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// Reads the lists AddressList_GetLeafList_ByUser returns for the user.
        /// </summary>
        public static List<AddressList> GetLeafListByUser(int userId)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetLeafList_ByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// Defaults to MANUAL, so a caller that omits the source gets only manual lists unless it
        /// passes ALL, which is sent as DBNull.
        /// </summary>
        public static List<AddressList> GetWritableLeafListByUser(int userId, AddressListSourceType source = AddressListSourceType.MANUAL)
        {
            var _lst = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId));
            paramList.Add(new SqlParameter("@DataSource", source == AddressListSourceType.ALL ? (object)DBNull.Value : source));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetWritableLeafList_ByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var lItem = new AddressList();
                    ReadParametersFromReader(_reader, lItem);
                    _lst.Add(lItem);
                }
            });
            return _lst;
        }

        /// <summary>
        /// Returns one page of root lists plus the total row count. pageIndex is 1-based: pageIndex
        /// 3 with pageSize 20 gives offset (3 - 1) * 20 = 40, so rows 41 to 60. A pageIndex of 0
        /// gives a negative offset.
        /// </summary>
        public static List<AddressList> GetRootListPageable(int userId, int pageIndex, int pageSize, out int totalCount)
        {
            var offset = (pageIndex - 1) * pageSize;

            var _addrList = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@Offset", offset) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            // Output-only parameter; its value is available only after the reader has been
            // consumed, so it is read after ExecuteReader returns.
            SqlParameter paramOut = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            paramList.Add(paramOut);

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetRootListPageable", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var src = new AddressList();
                    ReadParametersFromReader(_reader, src);
                    _addrList.Add(src);
                }
            });
            // A NULL total is reported as 0.
            totalCount = paramOut.Value == DBNull.Value ? 0 : (int)paramOut.Value;

            return _addrList;
        }

        /// <summary>
        /// Adds sorting and a search string to the paged root query. An empty or null column name
        /// or search string is sent as DBNull; the offset is computed as in GetRootListPageable.
        /// </summary>
        public static List<AddressList> GetRootListPageableWithOrderAndFilter(int userId, int pageIndex, int pageSize, string orderColumnName, bool orderAscending, string searchStr, out int totalCount)
        {
            var offset = (pageIndex - 1) * pageSize;

            var _addrList = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@Offset", offset) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderColumnName", !String.IsNullOrEmpty(orderColumnName) ? (object)orderColumnName : DBNull.Value) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@SearchStr", !String.IsNullOrEmpty(searchStr) ? (object)searchStr : DBNull.Value) { Direction = ParameterDirection.Input });
            SqlParameter paramOut = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            paramList.Add(paramOut);
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetRootListPageableWithOrderAndFilter", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var src = new AddressList();
                    ReadParametersFromReader(_reader, src);
                    _addrList.Add(src);
                }
            });
            // Cast directly, without the DBNull check used in GetRootListPageable.
            totalCount = (int)paramOut.Value;
            return _addrList;
        }

        /// <summary>
        /// Runs the same procedure as GetRootListPageableWithOrderAndFilter but returns the raw
        /// result as a DataTable, so callers get whatever columns the procedure returns without the
        /// type conversions of ReadParametersFromReader.
        /// </summary>
        public static DataTable GetRootListPageableWithOrderAndFilterDt(int userId, int pageIndex, int pageSize, string orderColumnName, bool orderAscending, string searchStr, out int totalCount)
        {
            var offset = (pageIndex - 1) * pageSize;

            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@Offset", offset) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderColumnName", !String.IsNullOrEmpty(orderColumnName) ? (object)orderColumnName : DBNull.Value) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@SearchStr", !String.IsNullOrEmpty(searchStr) ? (object)searchStr : DBNull.Value) { Direction = ParameterDirection.Input });
            SqlParameter paramOut = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            paramList.Add(paramOut);
            var _dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressList_GetRootListPageableWithOrderAndFilter", CommandType.StoredProcedure, paramList.ToArray());

            totalCount = (int)paramOut.Value;
            return _dt;
        }

        /// <summary>
        /// Pages the sub-lists of one group with sorting, search and a source filter; ALL becomes
        /// DBNull. Note that totalCount comes before source in the parameter order, so callers must
        /// pass the out argument in the middle.
        /// </summary>
        public static DataTable GetRootGroupSubListsPageableWithOrderAndFilter(int userId, int groupId, int pageIndex, int pageSize, string orderColumnName, bool orderAscending, string searchStr, out int totalCount, AddressListSourceType source)
        {
            var offset = (pageIndex - 1) * pageSize;

            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@GroupId", groupId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@Offset", offset) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderColumnName", !String.IsNullOrEmpty(orderColumnName) ? (object)orderColumnName : DBNull.Value) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@SearchStr", !String.IsNullOrEmpty(searchStr) ? (object)searchStr : DBNull.Value) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@DataSource", source == AddressListSourceType.ALL ? (object)DBNull.Value : source) { Direction = ParameterDirection.Input });
            SqlParameter paramOut = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            paramList.Add(paramOut);
            var _dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressList_GetRootGroupSubListsPageableWithOrderAndFilter", CommandType.StoredProcedure, paramList.ToArray());

            totalCount = (int)paramOut.Value;
            return _dt;
        }

        /// <summary>
        /// Reads the direct children of one list for a user. A null or empty orderColumnName is
        /// sent as DBNull, as GetSubListCount does by passing null.
        /// </summary>
        public static List<AddressList> GetSubLists(int listId, int userId, string orderColumnName, bool orderAscending)
        {
            var _addrList = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderColumnName", !String.IsNullOrEmpty(orderColumnName) ? (object)orderColumnName : DBNull.Value) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetSubLists", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var src = new AddressList();
                    ReadParametersFromReader(_reader, src);
                    _addrList.Add(src);
                }
            });
            return _addrList;
        }

        /// <summary>
        /// DataTable form of GetSubLists over the same procedure, with the same parameters and NULL
        /// handling.
        /// </summary>
        public static DataTable GetSubListsDataTable(int listId, int userId, string orderColumnName, bool orderAscending)
        {
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderColumnName", !String.IsNullOrEmpty(orderColumnName) ? (object)orderColumnName : DBNull.Value) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@OrderAscending", orderAscending) { Direction = ParameterDirection.Input });

            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("AddressList_GetSubLists", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Reads the lists a given list recipient belongs to. It is an instance method but uses no
        /// instance state.
        /// </summary>
        public List<AddressList> GetRecipientLists(int listRecipientId)
        {
            var _addrList = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetRecipientLists", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var src = new AddressList();
                    ReadParametersFromReader(_reader, src);
                    _addrList.Add(src);
                }
            });
            return _addrList;
        }

        /// <summary>
        /// Reads the leaf lists that AddressList_GetRecipientExcludedLeafLists returns for the
        /// recipient and user; like GetRecipientLists it uses no instance state.
        /// </summary>
        public List<AddressList> GetRecipientExcludedLeafLists(int listRecipientId, int userId)
        {
            var _addrList = new List<AddressList>();
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListRecipientId", listRecipientId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressList_GetRecipientExcludedLeafLists", CommandType.StoredProcedure, CommandBehavior.CloseConnection, paramList.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    var src = new AddressList();
                    ReadParametersFromReader(_reader, src);
                    _addrList.Add(src);
                }
            });
            return _addrList;
        }

        /// <summary>
        /// Sets the import lock flag and ratio for one list. importRatio is passed as given, with
        /// no DBNull mapping.
        /// </summary>
        public static int UpdateImportLock(int listId, bool importLock, string importRatio)
        {
            var paramList = new List<SqlParameter>();
            paramList.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ImportLock", importLock) { Direction = ParameterDirection.Input });
            paramList.Add(new SqlParameter("@ImportRatio", importRatio) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressList_UpdateImportLock", CommandType.StoredProcedure, paramList.ToArray());
        }

        /// <summary>
        /// Issues one separate UpdateImportLock call per id with no shared transaction, so a
        /// failure partway leaves earlier lists already updated. The per-call row counts are
        /// discarded.
        /// </summary>
        public static void UpdateImportLock(int[] listIds, bool importLock, string importRatio)
        {
            foreach (var listId in listIds)
            {
                UpdateImportLock(listId, importLock, importRatio);
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a null scalar, as from an empty result, into 0.
        /// </summary>
        public static int GetTotalActiveRecipientCount_ByUserId(int UserId)
        {
            var paramList = new List<SqlParameter>()
            {
                new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input }
            };

            return Convert.ToInt32(MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressList_TotalActiveCount_ByUser", CommandType.StoredProcedure, paramList.ToArray()));
        }

        /// <summary>
        /// Returns how many of the user's lists the procedure counts for the given name, converted
        /// the same way as the total above.
        /// </summary>
        public static int GetNameCount_ByUserId(int userId, string name)
        {
            var paramList = new List<SqlParameter>()
            {
                new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input },
                new SqlParameter("@Name", name) { Direction = ParameterDirection.Input }
            };

            return Convert.ToInt32(MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressList_GetNameCount_ByUser", CommandType.StoredProcedure, paramList.ToArray()));
        }

        /// <summary>
        /// Sums ActiveRecipientCount over every descendant of the list, recursing into each
        /// sub-list whose HasSubList is set; the list's own count is not included. Example:
        /// sub-lists B (10, has sub-lists) and C (5), with B holding D (3), give 10 + 3 + 5 = 18.
        /// Each level costs one GetSubLists query.
        /// </summary>
        private static int GetSubListCount(AddressList list, int userId)
        {
            int totalCount = 0;
            foreach (var subList in GetSubLists(list.ListId, userId, null, true))
            {
                totalCount += subList.ActiveRecipientCount;

                if (subList.HasSubList)
                {
                    totalCount += GetSubListCount(subList, userId);
                }
            }
            return totalCount;
        }

        /// <summary>
        /// Runs one AddressList_TotalPermissionCount scalar query per id and adds the results. For
        /// example, ids 4 and 7 returning 100 and 25 give 125. An empty list gives 0, and a
        /// repeated id is counted again.
        /// </summary>
        public static int CalcTotalListRecipientCount(List<int> addressList, EPermissionStatus permissionStatus)
        {
            int totalContactListCount = 0;
            foreach (int contactList in addressList)
            {
                var paramList = new List<SqlParameter>()
                {
                    new SqlParameter("@ListId", contactList) { Direction = ParameterDirection.Input },
                    new SqlParameter("@PermissionStatus", (byte)permissionStatus) { Direction = ParameterDirection.Input }
                };

                int totalPermission = Convert.ToInt32(MainSystem.Context.Databases.AddressBook.ExecuteScalar("AddressList_TotalPermissionCount", CommandType.StoredProcedure, paramList.ToArray()));
                totalContactListCount += totalPermission;
            }
            return totalContactListCount;
        }

        /// <summary>
        /// Records an unsubscribe in the System database rather than AddressBook. Any exception is
        /// swallowed and reported as false, so callers see only success or failure.
        /// </summary>
        public static bool Unsubscribe_Insert(int messageId, string email, int userId)
        {
            try
            {
                List<SqlParameter> llist = new List<SqlParameter>() {
                    new SqlParameter("@messageId",messageId),
                    new SqlParameter("@userId",userId),
            new SqlParameter("@email",email)
                };

                var sql = "INSERT INTO Unsubscribe (MessageId,UserId,Email) VALUES (@messageId,@userId,@email)";

                MainSystem.Context.Databases.System.ExecuteNonQuery(sql, CommandType.Text, llist.ToArray());


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ExecuteScalar returns null when no row matches, which yields false; any returned row
        /// yields true. A database error also yields false, so it cannot be told apart from "not
        /// unsubscribed".
        /// </summary>
        public static bool HasBefore_Unsubscribe(int messageId, string email)
        {
            try
            {
                List<SqlParameter> llist = new List<SqlParameter>() {
                    new SqlParameter("@messageId",messageId),
            new SqlParameter("@email",email)
                };

                var sql = " select * from Unsubscribe where MessageId= @messageId and Email= @email ";

                if (MainSystem.Context.Databases.System
                        .ExecuteScalar(sql, CommandType.Text, llist.ToArray()) != null)
                {
                    return true;

                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Get Methods

        #endregion Database Methods
    }
}
