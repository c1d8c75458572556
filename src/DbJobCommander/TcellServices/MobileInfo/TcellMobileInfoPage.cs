/*
 * Loads, stores and lists the pages of a mobile info entry through stored procedures on
 * Context.Databases.System. AddParameters builds the parameter set for each kind of call, and
 * ReadParametersFromReader maps a result row back onto the properties, so each CRUD method only
 * picks a mode and a procedure name. Methods that take an id first copy it into the matching
 * property and then call the parameterless overload, which reads that property. The parent info
 * entry and the page's items are fetched on first access and kept in private fields.
 */
using CMFNET.CommonLibrary.Data;
using MainSystem;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    /// <summary>
    /// One page row; the scalar properties are the columns sent by AddParameters and filled by
    /// ReadParametersFromReader.
    /// </summary>
    [Serializable]
    public class TcellMobileInfoPage
    {
        /// <summary>
        /// Cache for MobileInfo; stays null until that property is first read.
        /// </summary>
        private TcellMobileInfo _mobileInfo = null;
        /// <summary>
        /// Cache for PageItemList; while null, the next get reloads it, and the setter can replace
        /// it without touching the database.
        /// </summary>
        private IEnumerable<TcellMobileInfoPageItem> _itemList;
        #region Public Properties

        public int PageId
        {
            get; set;
        }
        public int InfoId
        {
            get; set;
        }
        public byte ContentType
        {
            get; set;
        }
        public string Header
        {
            get; set;
        }
        public string Content
        {
            get; set;
        }
        public string ContentPath
        {
            get; set;
        }
        public int ContentOrder
        {
            get; set;
        }

        /// <summary>
        /// Enum.Parse receives the decimal text of the stored byte, so the number maps straight
        /// across: ContentType 3 gives "3", then (EPageContentType)3, whether or not 3 is a named
        /// member.
        /// </summary>
        public EPageContentType EContentType { get { return (EPageContentType)Enum.Parse(typeof(EPageContentType), ContentType.ToString()); } set { ContentType = (byte)value; } }
        /// <summary>
        /// Reads the parent info with the current InfoId on first access and keeps it; a later
        /// change to InfoId does not reload it.
        /// </summary>
        public TcellMobileInfo MobileInfo
        {
            get
            {
                if (_mobileInfo == null)
                {
                    _mobileInfo = new TcellMobileInfo();
                    _mobileInfo.Read(this.InfoId);
                }
                return _mobileInfo;
            }
        }
        public IEnumerable<TcellMobileInfoPageItem> PageItemList
        {
            get
            {
                if (_itemList == null)
                {
                    TcellMobileInfoPageItem item = new TcellMobileInfoPageItem();
                    // Fetched once with the current PageId through the shared Context helper, then
                    // reused until the setter assigns another list.
                    _itemList = Context.DbJobCommander.MobileInfo.MobileInfoPageItem_GetListByPageId(this.PageId);
                }
                return _itemList;
            }
            set
            {
                _itemList = value;
            }
        }

        #endregion

        #region Constructors

        public TcellMobileInfoPage()
        {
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
            // When an id parameter is added it is always the first entry, because Create reads the
            // new key back from index 0.
            List<SqlParameter> parametersDal = new List<SqlParameter>();

            // AddAllParameters makes @PageId InputOutput so the create procedure can hand back the
            // new key; the update and where modes send it as input only; any other mode adds no
            // id.
            if (addParam == DalAddParameters.AddAllParameters)
                parametersDal.Add(new SqlParameter("@PageId", PageId) { Direction = ParameterDirection.InputOutput });
            else if (addParam == DalAddParameters.AddUpdateParametersOnly || addParam == DalAddParameters.AddWhereParametersOnly)
                parametersDal.Add(new SqlParameter("@PageId", PageId) { Direction = ParameterDirection.Input });

            // Only the all and update modes carry the data columns; the where mode stops after the
            // id, which is all Read and the delete methods send.
            if (addParam == DalAddParameters.AddUpdateParametersOnly || addParam == DalAddParameters.AddAllParameters)
            {
                parametersDal.Add(new SqlParameter("@InfoId", InfoId) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@ContentType", ContentType) { Direction = ParameterDirection.Input });
                // Null and empty text are both sent as NULL and read back as string.Empty, so a
                // Header of null returns as "".
                parametersDal.Add(new SqlParameter("@Header", (!string.IsNullOrEmpty(Header)) ? (object)this.Header : DBNull.Value) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@Content", (!string.IsNullOrEmpty(Content)) ? (object)this.Content : DBNull.Value) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@ContentPath", (!string.IsNullOrEmpty(ContentPath)) ? (object)this.ContentPath : DBNull.Value) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@ContentOrder", ContentOrder) { Direction = ParameterDirection.Input });
            }
            return parametersDal;
        }

        /// <summary>
        /// Reads given <paramref name="_reader"/> and assigns the retrieved data to a given instance 
        /// </summary>
        /// <param name="_reader"></param>
        /// <param name="instance"></param>
        public static void ReadParametersFromReader(SqlDataReader _reader, TcellMobileInfoPage instance)
        {
            // Every column falls back to zero or an empty string when NULL. The reader indexer
            // needs each named column to exist in the result; a result set missing one of them
            // throws.
            instance.PageId = (_reader["PageId"] != DBNull.Value ? (int)_reader["PageId"] : 0);
            instance.InfoId = (_reader["InfoId"] != DBNull.Value ? (int)_reader["InfoId"] : 0);
            // Going through the text and byte.Parse accepts any numeric column type, but only
            // values 0 to 255 fit; a stored 300 throws OverflowException.
            instance.ContentType = (_reader["ContentType"] != DBNull.Value ? byte.Parse(_reader["ContentType"].ToString()) : (byte)0);
            instance.Header = (_reader["Header"] != DBNull.Value ? (string)_reader["Header"] : string.Empty);
            instance.Content = (_reader["Content"] != DBNull.Value ? (string)_reader["Content"] : string.Empty);
            instance.ContentPath = (_reader["ContentPath"] != DBNull.Value ? (string)_reader["ContentPath"] : string.Empty);
            instance.ContentOrder = (_reader["ContentOrder"] != DBNull.Value ? (int)_reader["ContentOrder"] : 0);
        }

        /// <summary>
        /// Instance form used by Read; fills this object from the current row.
        /// </summary>
        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
        #endregion

        #region CRUD    Create - Read - Update - Delete
        public int Create()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddAllParameters);
            int _result = Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPage_Create", CommandType.StoredProcedure, parametersDal.ToArray());
            this.PageId = (int)parametersDal[0].Value;
            return _result;
        }

        /// <summary>
        /// PageId is set first because Read builds its only parameter from that property.
        /// </summary>
        public void Read(int pageId)
        {
            PageId = pageId;
            Read();
        }
        /// <summary>
        /// Looks up by the current PageId. Only the first row is mapped; when no row comes back,
        /// every other property keeps its earlier value.
        /// </summary>
        public void Read()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);

            Context.Databases.System.ExecuteReader("TcellMobileInfoPage_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                if (_reader.Read())
                    ReadParametersFromReader(_reader);
            });
        }

        /// <summary>
        /// Sends PageId as input plus every data column, so properties never filled are written as
        /// zero or NULL.
        /// </summary>
        public int Update()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddUpdateParametersOnly);
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPage_Update", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Deletes the Tcell_MobileInfoPage Entity with the given PageId
        /// </summary>
        /// <param name="pageId"></param>
        /// <returns></returns>
        public int Delete(int pageId)
        {
            PageId = pageId;
            return Delete();
        }

        /// <summary>
        /// Deletes the Tcell_MobileInfoPage Entity - This method depends on a expected PageId - That can be set explicitly before calling the method
        /// </summary>
        /// <returns></returns>
        public int Delete()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPage_Delete", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Deletes all items of the Tcell_MobileInfoPage Entity with the given PageId
        /// </summary>
        /// <param name="PageId"></param>
        /// <returns></returns>
        public int DeleteAllItems(int PageId)
        {
            this.PageId = PageId;
            return DeleteAllItems();
        }

        /// <summary>
        /// Deletes all items of the Tcell_MobileInfoPage Entity - This method depends on a expected PageId - That can be set explicitly before calling the method
        /// </summary>
        /// <returns></returns>
        public int DeleteAllItems()
        {
            // Same single @PageId parameter as Delete, sent to a different procedure.
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPage_Delete_AllItems", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Selects MobileInfoPages by Given infoId
        /// </summary>
        /// <param name="infoId"></param>
        /// <returns></returns>
        public List<TcellMobileInfoPage> GetListByInfoId(int infoId)
        {
            InfoId = infoId;
            return GetListByInfoId();
        }

        /// <summary>
        /// Gets the Tcell_MobileInfoPage Entity list - This method depends on a expected InfoId - That can be set explicitly before calling the method
        /// </summary>
        /// <returns>Tcell_MobileInfoPage Entity list</returns>
        public List<TcellMobileInfoPage> GetListByInfoId()
        {
            // Builds @InfoId by hand because AddParameters has no mode keyed on InfoId. Each row
            // becomes a new instance; with no rows the list comes back empty, not null.
            List<TcellMobileInfoPage> _lst = new List<TcellMobileInfoPage>();
            List<SqlParameter> parametersDal = new List<SqlParameter>();
            parametersDal.Add(new SqlParameter("@InfoId", InfoId));
            Context.Databases.System.ExecuteReader("TcellMobileInfoPage_GetList_ByInfoId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    TcellMobileInfoPage _obj = new TcellMobileInfoPage();
                    ReadParametersFromReader(_reader, _obj);
                    _lst.Add(_obj);
                }
            });
            return _lst;
        }
        #endregion
    }
}
