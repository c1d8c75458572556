/*
 * Records and reads the posts of a mobile info entry to a subscriber number, with message,
 * recipient, user and send and completion dates, through stored procedures on
 * Context.Databases.System. AddParameters builds the parameter set for each call and
 * ReadParametersFromReader maps a row back onto the properties. Methods with an id argument set
 * the matching property and delegate to the parameterless overload. UpdatePostDate stands apart:
 * it builds its parameters from its arguments and ignores the instance's properties. The parent
 * info entry is loaded on first access and cached.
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
    /// One post row; its properties are the columns sent by AddParameters and filled by
    /// ReadParametersFromReader.
    /// </summary>
    [Serializable]
    public class TcellMobileInfoPost
    {
        /// <summary>
        /// Cache for MobileInfo; null until that property is first read.
        /// </summary>
        private TcellMobileInfo _mobileInfo = null;
        #region Public Properties

        public int PostId
        {
            get; set;
        }
        public int MessageId
        {
            get; set;
        }
        public int RecipientId
        {
            get; set;
        }
        public int InfoId
        {
            get; set;
        }
        public int UserId
        {
            get; set;
        }
        public string Msisdn
        {
            get; set;
        }
        /// <summary>
        /// DateTime.MinValue stands for a missing date in both directions: it is sent as NULL and
        /// NULL is read back as MinValue.
        /// </summary>
        public DateTime SendDate
        {
            get; set;
        }
        public DateTime CompleteDate
        {
            get; set;
        }
        /// <summary>
        /// Reads the parent info with the current InfoId on first access and keeps it; a later
        /// InfoId change does not reload it.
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
        #endregion

        #region Constructors

        public TcellMobileInfoPost()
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
            // When an id parameter is added it is the first entry, so Create can read the new key
            // back from index 0.
            List<SqlParameter> parametersDal = new List<SqlParameter>();

            // AddAllParameters makes @PostId InputOutput for the create procedure to return the
            // key; the update and where modes send it as input only; any other mode adds no id.
            if (addParam == DalAddParameters.AddAllParameters)
                parametersDal.Add(new SqlParameter("@PostId", PostId) { Direction = ParameterDirection.InputOutput });
            else if (addParam == DalAddParameters.AddUpdateParametersOnly || addParam == DalAddParameters.AddWhereParametersOnly)
                parametersDal.Add(new SqlParameter("@PostId", PostId) { Direction = ParameterDirection.Input });

            // Only the all and update modes add the data columns; the where mode sends the id
            // alone.
            if (addParam == DalAddParameters.AddUpdateParametersOnly || addParam == DalAddParameters.AddAllParameters)
            {
                parametersDal.Add(new SqlParameter("@MessageId", MessageId) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@RecipientId", RecipientId) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@InfoId", InfoId) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                // The property is Msisdn but the parameter and column are named MSISDN; null or
                // empty text goes out as NULL.
                parametersDal.Add(new SqlParameter("@MSISDN", (!string.IsNullOrEmpty(Msisdn)) ? (object)this.Msisdn : DBNull.Value) { Direction = ParameterDirection.Input });
                // A SendDate never assigned is DateTime.MinValue and is therefore sent as NULL
                // instead of that date.
                parametersDal.Add(new SqlParameter("@SendDate", (this.SendDate == DateTime.MinValue) ? DBNull.Value : (object)this.SendDate) { Direction = ParameterDirection.Input });
                parametersDal.Add(new SqlParameter("@CompleteDate", (this.CompleteDate == DateTime.MinValue) ? DBNull.Value : (object)this.CompleteDate) { Direction = ParameterDirection.Input });
            }

            return parametersDal;
        }

        /// <summary>
        /// Reads given <paramref name="_reader"/> and assigns the retrieved data to a given instance 
        /// </summary>
        /// <param name="_reader"></param>
        /// <param name="instance"></param>
        public static void ReadParametersFromReader(SqlDataReader _reader, TcellMobileInfoPost instance)
        {
            // Every column falls back to zero, empty text or DateTime.MinValue when NULL; each
            // named column must exist in the result set, or the reader indexer throws.
            instance.PostId = (_reader["PostId"] != DBNull.Value ? (int)_reader["PostId"] : 0);
            instance.MessageId = (_reader["MessageId"] != DBNull.Value ? (int)_reader["MessageId"] : 0);
            instance.RecipientId = (_reader["RecipientId"] != DBNull.Value ? (int)_reader["RecipientId"] : 0);
            instance.InfoId = (_reader["InfoId"] != DBNull.Value ? (int)_reader["InfoId"] : 0);
            instance.UserId = (_reader["UserId"] != DBNull.Value ? (int)_reader["UserId"] : 0);
            instance.Msisdn = (_reader["MSISDN"] != DBNull.Value ? (string)_reader["MSISDN"] : string.Empty);
            instance.SendDate = (_reader["SendDate"] != DBNull.Value ? (DateTime)_reader["SendDate"] : DateTime.MinValue);
            instance.CompleteDate = (_reader["CompleteDate"] != DBNull.Value ? (DateTime)_reader["CompleteDate"] : DateTime.MinValue);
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
            int _result = Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPost_Create", CommandType.StoredProcedure, parametersDal.ToArray());
            this.PostId = (int)parametersDal[0].Value;
            return _result;
        }

        public int CreateForGroup(int GroupId)
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddUpdateParametersOnly);
            parametersDal.Add(new SqlParameter("@GroupId", GroupId));
            int _result = Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPost_CreateForGroup", CommandType.StoredProcedure, parametersDal.ToArray());
            this.PostId = (int)parametersDal[0].Value;
            return _result;
        }

        public void Read(int postId)
        {
            PostId = postId;
            Read();
        }
        /// <summary>
        /// Looks up by the current PostId and maps only the first row; if none comes back, the
        /// other properties keep their earlier values.
        /// </summary>
        public void Read()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddWhereParametersOnly);

            Context.Databases.System.ExecuteReader("TcellMobileInfoPost_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                if (_reader.Read())
                    ReadParametersFromReader(_reader);
            });
        }

        /// <summary>
        /// Sends PostId as input plus all data columns, so unset dates go out as NULL and unset
        /// numbers as zero.
        /// </summary>
        public int Update()
        {
            List<SqlParameter> parametersDal = AddParameters(DalAddParameters.AddUpdateParametersOnly);
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPost_Update", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Updates the Tcell_MobileInfoPost Entity Post Date for the given InfoId and MSISDN
        /// </summary>
        /// <param name="infoId"></param>
        /// <param name="msisdn"></param>
        /// <param name="completeDate"></param>
        /// <returns></returns>
        public int UpdatePostDate(int infoId, string msisdn, DateTime completeDate)
        {
            // Built from the arguments alone: the post is matched by InfoId and MSISDN, and
            // completeDate travels under the name @PostDate.
            List<SqlParameter> parametersDal = new List<SqlParameter>();
            parametersDal.Add(new SqlParameter("@InfoId", infoId));
            parametersDal.Add(new SqlParameter("@MSISDN", msisdn));
            parametersDal.Add(new SqlParameter("@PostDate", completeDate));
            return Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPost_Update_CompleteDate", CommandType.StoredProcedure, parametersDal.ToArray());
        }

        /// <summary>
        /// Selects Tcell_MobileInfoPost Entity list by InfoId
        /// </summary>
        /// <param name="infoId"></param>
        /// <returns></returns>
        public List<TcellMobileInfoPost> GetListByInfoId(int infoId)
        {
            InfoId = infoId;
            return GetListByInfoId();
        }

        /// <summary>
        /// Gets the Tcell_MobileInfoPost Entity list - This method depends on a expected infoid - That can be set explicitly before calling the method
        /// </summary>
        /// <returns>Tcell_MobileInfoPost Entity list</returns>
        public List<TcellMobileInfoPost> GetListByInfoId()
        {
            // Builds @InfoId by hand because AddParameters has no mode keyed on InfoId. Each row
            // becomes a new post; with no rows the list is empty, not null.
            List<TcellMobileInfoPost> _lst = new List<TcellMobileInfoPost>();
            List<SqlParameter> parametersDal = new List<SqlParameter>();
            parametersDal.Add(new SqlParameter("@InfoId", InfoId));
            Context.Databases.System.ExecuteReader("TcellMobileInfoPost_GetList_ByInfoId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parametersDal.ToArray(), _reader =>
            {
                while (_reader.Read())
                {
                    TcellMobileInfoPost _obj = new TcellMobileInfoPost();
                    ReadParametersFromReader(_reader, _obj);
                    _lst.Add(_obj);
                }
            });
            return _lst;
        }
        #endregion

    }
}
