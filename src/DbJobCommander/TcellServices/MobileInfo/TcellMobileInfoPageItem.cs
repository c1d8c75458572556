/*
 * Loads, stores and lists the items placed on an info page, each with a type, text, check state,
 * counters, input length limits and an input value type, through stored procedures on
 * Context.Databases.System. AddParameters builds the parameter set for each call and
 * ReadParametersFromReader maps a row back, so Read, ReadResultCount and the list method share one
 * column mapping. Methods with an id argument set the matching property and delegate to the
 * parameterless overload. The owning page and the item's post items are loaded on first access and
 * cached.
 */
using CMFNET.CommonLibrary.Data;
using MainSystem;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    /// <summary>
    /// One page item row; its scalar properties are the columns sent by AddParameters and filled by
    /// ReadParametersFromReader.
    /// </summary>
    [Serializable]
    public class TcellMobileInfoPageItem
    {
        /// <summary>
        /// Cache for MobileInfoPage; null until that property is first read.
        /// </summary>
        private TcellMobileInfoPage _page = null;
        /// <summary>
        /// Public cache behind PostItemList; callers can assign or clear it, and while it is null
        /// the next get reloads it.
        /// </summary>
        public List<TcellMobileInfoPostItem> _postItemList = null;
        #region Public Properties
        public int PageItemId { get; set; }
        public int PageId { get; set; }
        public byte ItemType { get; set; }
        public string ItemContent { get; set; }
        public string Properties { get; set; }
        public bool HasEdit { get; set; }
        public bool IsChecked { get; set; }
        public int ItemOrder { get; set; }
        public int CheckedCount { get; set; }
        public int UncheckedCount { get; set; }
        public int MinInputLength { get; set; }
        public int MaxInputLength { get; set; }
        /// <summary>
        /// Sent as its int value and read back by parsing the stored number; a NULL column reads as
        /// ALPHANUMERIC.
        /// </summary>
        public EInputValueType InputValueType { get; set; }
        /// <summary>
        /// Same numeric round trip as the page's content type: ItemType 2 becomes "2" and then
        /// (EContentItemType)2 through Enum.Parse.
        /// </summary>
        public EContentItemType EItemType { get { return (EContentItemType)Enum.Parse(typeof(EContentItemType), ItemType.ToString()); } set { ItemType = (byte)value; } }
        /// <summary>
        /// Loads the owning page through TcellMobileInfoPage.Read with this PageId on first access
        /// and keeps it; if no page row exists, that object has only PageId set. A later PageId
        /// change does not reload it.
        /// </summary>
        public TcellMobileInfoPage MobileInfoPage
        {
            get
            {
                if (_page == null)
                {
                    _page = new TcellMobileInfoPage();
                    _page.Read(this.PageId);
                }
                return _page;
            }
        }
        public List<TcellMobileInfoPostItem> PostItemList
        {
            get
            {
                if (_postItemList == null)
                {
                    TcellMobileInfoPostItem item = new TcellMobileInfoPostItem();
                    // Fetched once by PageItemId through TcellMobileInfoPostItem and reused until
                    // _postItemList is cleared.
                    _postItemList = item.GetListByPageItemId(this.PageItemId);
                }
                return _postItemList;
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Both flags start false, the same value ReadParametersFromReader gives them when the
        /// column is NULL.
        /// </summary>
        public TcellMobileInfoPageItem()
        {
            HasEdit = false;
            IsChecked = false;
        }
        #endregion

        #region SqlParameters
        /// <summary>
        /// Prepares sql parameter for transact operations
        /// </summary>
        /// <param name="addParam"></param>
        /// <returns>List of <paramref name="SqlParameter"/></returns>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            // When an id parameter is added it is the first entry, so Create can read the new key
            // back from index 0.
            List<SqlParameter> parametersDal = new List<SqlParameter>();

            // AddAllParameters makes @PageItemId InputOutput for the create procedure to return
            // the key; the update and where modes send it as input only; any other mode adds no
            // id.
            if (addParam == DalAddParameters.AddAllParameters)
                parametersDal.Add(new SqlParameter("@PageItemId", PageItemId) { Direction = ParameterDirection.InputOutput });
            else if (addParam == DalAddParameters.AddUpdateParametersOnly || addParam == DalAddParameters.AddWhereParametersOnly)
                parametersDal.Add(new SqlParameter("@PageItemId", PageItemId) { Direction = ParameterDirection.Input });

            // Only the all and update modes carry the data columns; the where mode sends the id
            // alone, which is what Read, ReadResultCount and Delete need.
            if (addParam == DalAddParameters.AddUpdateParametersOnly || addParam == DalAddParameters.AddAllParameters)
            {
                parametersDal.Add(new SqlParameter("@PageId", PageId) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@ItemType", ItemType) { Direction = ParameterDirection.Input });
                // Null or empty ItemContent and Properties both go out as NULL and come back as
                // string.Empty.
                parametersDal.Add(new SqlParameter("@ItemContent", (!string.IsNullOrEmpty(ItemContent)) ? (object)this.ItemContent : DBNull.Value) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@Properties", (!string.IsNullOrEmpty(this.Properties)) ? (object)this.Properties : DBNull.Value) { Direction = ParameterDirection.Input });
                // The two flags are sent as bool values, so they reach the procedure as bit
                // parameters; NULL is never sent for them.
                parametersDal.Add(new SqlParameter("@HasEdit", HasEdit) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@IsChecked", IsChecked) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@ItemOrder", ItemOrder) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@CheckedCount", CheckedCount) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@UncheckedCount", UncheckedCount) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@MinInputLength", MinInputLength) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@MaxInputLength", MaxInputLength) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@InputValueType", (int)InputValueType) { Direction = ParameterDirection.Input });
            }
            return parametersDal;
        }

        /// <summary>
        /// Reads given <paramref name="_reader"/> and assigns the retrieved data to a given instance 
        /// </summary>
        /// <param name="_reader"></param>
        /// <param name="instance"></param>
        public static void ReadParametersFromReader(SqlDataReader _reader, TcellMobileInfoPageItem instance)
        {
            // Every column falls back to zero, empty text or false when NULL. Each named column
            // must be present in the result set, or the reader indexer throws.
            instance.PageItemId = (_reader["PageItemId"] != DBNull.Value ? (int)_reader["PageItemId"] : 0);
            instance.PageId = (_reader["PageId"] != DBNull.Value ? (int)_reader["PageId"] : 0);
            // byte.Parse on the column text accepts any numeric column type holding 0 to 255;
            // larger values throw OverflowException.
            instance.ItemType = (_reader["ItemType"] != DBNull.Value ? byte.Parse(_reader["ItemType"].ToString()) : (byte)0);
            instance.ItemContent = (_reader["ItemContent"] != DBNull.Value ? (string)_reader["ItemContent"] : string.Empty);
            instance.Properties = (_reader["Properties"] != DBNull.Value ? (string)_reader["Properties"] : string.Empty);
            // The && only casts when the column is not NULL, so NULL yields false instead of an
            // invalid cast.
            instance.HasEdit = (_reader["HasEdit"] != DBNull.Value && (bool)_reader["HasEdit"]);
            instance.IsChecked = (_reader["IsChecked"] != DBNull.Value && (bool)_reader["IsChecked"]);
            instance.ItemOrder = (_reader["ItemOrder"] != DBNull.Value ? (int)_reader["ItemOrder"] : 0);
            instance.CheckedCount = (_reader["CheckedCount"] != DBNull.Value ? (int)_reader["CheckedCount"] : 0);
            instance.UncheckedCount = (_reader["UncheckedCount"] != DBNull.Value ? (int)_reader["UncheckedCount"] : 0);
            instance.MinInputLength = (_reader["MinInputLength"] != DBNull.Value ? (int)_reader["MinInputLength"] : 0);
            instance.MaxInputLength = (_reader["MaxInputLength"] != DBNull.Value ? (int)_reader["MaxInputLength"] : 0);
            // Parses the text of the stored number, so 1 becomes (EInputValueType)1; a NULL column
            // gives ALPHANUMERIC instead of parsing.
            instance.InputValueType = (_reader["InputValueType"] != DBNull.Value ? (EInputValueType)Enum.Parse(typeof(EInputValueType), _reader["InputValueType"].ToString()) : EInputValueType.ALPHANUMERIC);
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
        #endregion

        #region CRUD    Create - Read - Update - Delete
        public int Create()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddAllParameters);
            int _result = Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPageItem_Create", CommandType.StoredProcedure, parametersDal.ToArray());
            this.PageItemId = (int)parametersDal[0].Value;
            return _result;
        }

        public void Read(int pageItemId)
        {
            PageItemId = pageItemId;
            Read();
        }
        /// <summary>
        /// Looks up by the current PageItemId and maps only the first row; if no row comes back,
        /// the other properties keep their earlier values.
        /// </summary>
        public void Read()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);

            Context.Databases.System.ExecuteReader("TcellMobileInfoPageItem_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                if (_reader.Read())
                    ReadParametersFromReader(_reader);
            });
        }

        public void ReadResultCount(int pageItemId)
        {
            PageItemId = pageItemId;
            ReadResultCount();
        }
        public void ReadResultCount()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);

            Context.Databases.System.ExecuteReader("TcellMobileInfoPageItem_Read_ResultCount", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                if (_reader.Read())
                    ReadParametersFromReader(_reader);
            });
        }

        /// <summary>
        /// Sends PageItemId as input plus all data columns, so properties never filled are written
        /// as zero, false or NULL.
        /// </summary>
        public int Update()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddUpdateParametersOnly);
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPageItem_Update", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Deletes the Tcell_MobileInfoPageItem Entity with the given PageItemId
        /// </summary>
        /// <param name="pageItemId"></param>
        /// <returns></returns>
        public int Delete(int pageItemId)
        {
            PageItemId = pageItemId;
            return Delete();
        }

        /// <summary>
        /// Deletes the Tcell_MobileInfoPageItem Entity - This method depends on a expected PageItemId - That can be set explicitly before calling the method
        /// </summary>
        /// <returns></returns>
        public int Delete()
        {
            // Only @PageItemId is sent; it must be set first, either directly or through
            // Delete(int).
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPageItem_Delete", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Gets the Tcell_MobileInfoPageItem Entity list by the given PageId
        /// </summary>
        /// <returns>Tcell_MobileInfoPageItem Entity list</returns>
        public List<TcellMobileInfoPageItem> GetListByPageId(int pageId)
        {
            PageId = pageId;
            return GetListByPageId();
        }

        /// <summary>
        /// Gets the Tcell_MobileInfoPageItem Entity list - This method depends on a expected PageId - That can be set explicitly before calling the method
        /// </summary>
        /// <returns>Tcell_MobileInfoPageItem Entity list</returns>
        public List<TcellMobileInfoPageItem> GetListByPageId()
        {
            // Builds @PageId by hand because AddParameters has no mode keyed on PageId. Each row
            // becomes a new item; with no rows the list is empty, not null.
            List<TcellMobileInfoPageItem> _lst = new List<TcellMobileInfoPageItem>();
            List<SqlParameter> parametersDal = new List<SqlParameter>();
            parametersDal.Add(new SqlParameter("@PageId", PageId));
            Context.Databases.System.ExecuteReader("TcellMobileInfoPageItem_GetList_ByPageId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    TcellMobileInfoPageItem _obj = new TcellMobileInfoPageItem();
                    ReadParametersFromReader(_reader, _obj);
                    _lst.Add(_obj);
                }
            });
            return _lst;
        }
        #endregion

    }
}
