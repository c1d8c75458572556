/*
 * Loads raw survey answers for one page as rows of phone, answer text and send date. Each of the
 * five loaders runs a different stored procedure, one per question kind, with the same @PageId
 * input and the same row mapping. Each returns a new list, which is empty when no rows come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    /// <summary>
    /// Each instance is one answer row. The loader methods also live on this class; they are called
    /// on an empty instance and ignore its properties.
    /// </summary>
    [Serializable]
    public class TCellMobileInfoAnswers
    {
        public DateTime SendDate
        {
            get;
            set;
        }
        public String Phone
        {
            get;
            set;
        }
        public String Answer
        {
            get;
            set;
        }
        /// <summary>
        /// Sadece rating tipindeki soruların cevaplarını öğren
        /// </summary>
        public List<TCellMobileInfoAnswers> GetRatingAnswer(int pageId)
        {
            // Rows come from MobileSurveyForDataTable_Ratings and are kept in the order the
            // procedure returns them.
            List<TCellMobileInfoAnswers> answers = new List<TCellMobileInfoAnswers>();
            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",pageId) {Direction=ParameterDirection.Input}
            };

            MainSystem.Context.Databases.System.ExecuteReader("MobileSurveyForDataTable_Ratings", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                 _reader =>
                 {
                     while (_reader.Read())
                     {
                         // A NULL Answer or Phone becomes an empty string, and a NULL SendDate
                         // becomes DateTime.MinValue. Answer and Phone go through ToString, so
                         // non-text columns are accepted, while SendDate must be a SQL datetime
                         // for the cast to succeed.
                         var answer = new TCellMobileInfoAnswers()
                         {
                             Answer = _reader["Answer"] == DBNull.Value ? "" : (_reader["Answer"]).ToString(),
                             SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"],
                             Phone = _reader["Phone"] == DBNull.Value ? "" : _reader["Phone"].ToString(),
                         };
                         answers.Add(answer);
                     }
                 });

            return answers;
        }

        /// <summary>
        /// Sadece demografi sorularına verilen cevapları döner.
        /// </summary>
        public List<TCellMobileInfoAnswers> GetDemographyAnswer(int pageId)
        {
            List<TCellMobileInfoAnswers> answers = new List<TCellMobileInfoAnswers>();
            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",pageId) {Direction=ParameterDirection.Input}
            };

            // Same mapping as the rating loader, with the rows taken from
            // MobileSurveyForDataTable_Demography.
            MainSystem.Context.Databases.System.ExecuteReader("MobileSurveyForDataTable_Demography", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var answer = new TCellMobileInfoAnswers()
                        {
                            Answer = _reader["Answer"] == DBNull.Value ? "" : (_reader["Answer"]).ToString(),
                            SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"],
                            Phone = _reader["Phone"] == DBNull.Value ? "" : _reader["Phone"].ToString(),
                        };
                        answers.Add(answer);
                    }
                });

            return answers;
        }

        /// <summary>
        /// Sadece text tipindeki sorulardan tüm cevapları döner.
        /// </summary>
        public List<TCellMobileInfoAnswers> GetTextAnswer(int pageId)
        {
            List<TCellMobileInfoAnswers> answers = new List<TCellMobileInfoAnswers>();
            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",pageId) {Direction=ParameterDirection.Input}
            };

            // Passes CommandBehavior.Default instead of CloseConnection, so closing the reader
            // does not by itself close the connection, unlike the other four loaders.
            MainSystem.Context.Databases.System.ExecuteReader("MobileSurveyForDataTable_Text", CommandType.StoredProcedure,
                CommandBehavior.Default, _params.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var answer = new TCellMobileInfoAnswers()
                        {
                            Answer = _reader["Answer"] == DBNull.Value ? "" : (_reader["Answer"]).ToString(),
                            SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"],
                            Phone = _reader["Phone"] == DBNull.Value ? "" : _reader["Phone"].ToString(),
                        };
                        answers.Add(answer);
                    }
                });
            return answers;
        }
        /// <summary>
        /// Birden fazla cevabın seçilebildiği sorulardaki cevapları tüm cevapları döner.
        /// </summary>
        public List<TCellMobileInfoAnswers> GetMultiSelectAnswer(int pageId)
        {
            List<TCellMobileInfoAnswers> answers = new List<TCellMobileInfoAnswers>();
            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",pageId) {Direction=ParameterDirection.Input}
            };

            // Rows come from TcellMobileInfoPostItem_GetAnswersForMultiSelect. The list holds one
            // object per returned row, with no grouping by phone.
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoPostItem_GetAnswersForMultiSelect", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var answer = new TCellMobileInfoAnswers()
                        {
                            Answer = _reader["Answer"] == DBNull.Value ? "" : (_reader["Answer"]).ToString(),
                            SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"],
                            Phone = _reader["Phone"] == DBNull.Value ? "" : _reader["Phone"].ToString(),
                        };
                        answers.Add(answer);
                    }
                });

            return answers;
        }
        /// <summary>
        /// Tek selectionun kullanıldığı soruların cevaplarını tüm cevpalarına döner
        /// </summary>
        public List<TCellMobileInfoAnswers> GetOnlyOneSelectAnswers(int PageId)
        {
            List<TCellMobileInfoAnswers> answers = new List<TCellMobileInfoAnswers>();
            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",PageId) {Direction=ParameterDirection.Input}
            };

            // Rows come from TcellMobileInfoPostItem_GetAnswersForRadioSelect. The parameter is
            // named PageId here, but it is bound exactly like pageId in the other loaders.
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoPostItem_GetAnswersForRadioSelect", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var answer = new TCellMobileInfoAnswers()
                        {
                            Answer = _reader["Answer"] == DBNull.Value ? "" : (_reader["Answer"]).ToString(),
                            SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"],
                            Phone = _reader["Phone"] == DBNull.Value ? "" : _reader["Phone"].ToString(),
                        };
                        answers.Add(answer);
                    }
                });

            return answers;
        }
    }
}
