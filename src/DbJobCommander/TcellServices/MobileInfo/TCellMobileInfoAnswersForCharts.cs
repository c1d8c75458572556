/*
 * Loads chart data for one survey page as pairs of a text label and a count. The data comes from
 * one of two stored procedures, and each row becomes one object in the returned list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    [Serializable]
    public class TCellMobileInfoAnswersForCharts
    {
        public String Content
        {
            get;
            set;
        }
        public int ItemCount
        {
            get;
            set;
        }

        public List<TCellMobileInfoAnswersForCharts> GetAnswerFromChart(int pageId)
        {
            List<TCellMobileInfoAnswersForCharts> answers = new List<TCellMobileInfoAnswersForCharts>();

            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",pageId) {Direction=ParameterDirection.Input}
            };

            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoPostItem_ChartResult", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        // A NULL Content becomes an empty string and a NULL ItemCount becomes 0.
                        // The ItemCount unboxing needs a SQL int column, because a bigint value
                        // would make the cast throw InvalidCastException.
                        var answer = new TCellMobileInfoAnswersForCharts()
                        {
                            Content = _reader["Content"] == DBNull.Value ? "" : (_reader["Content"]).ToString(),
                            ItemCount = _reader["ItemCount"] == DBNull.Value ? 0 : (int)(_reader["ItemCount"])
                        };
                        answers.Add(answer);
                    }
                });

            return answers;
        }

        /// <summary>
        /// Same mapping as GetAnswerFromChart, but the rows come from MobileSurveyForChart_Ratings.
        /// </summary>
        public List<TCellMobileInfoAnswersForCharts> GetAnswerFromRatingChart(int pageId)
        {
            List<TCellMobileInfoAnswersForCharts> answers = new List<TCellMobileInfoAnswersForCharts>();

            List<SqlParameter> _params = new List<SqlParameter>(){
                new SqlParameter("@PageId",pageId) {Direction=ParameterDirection.Input}
            };

            MainSystem.Context.Databases.System.ExecuteReader("MobileSurveyForChart_Ratings", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    while (_reader.Read())
                    {
                        var answer = new TCellMobileInfoAnswersForCharts()
                        {
                            Content = _reader["Content"] == DBNull.Value ? "" : (_reader["Content"]).ToString(),
                            ItemCount = _reader["ItemCount"] == DBNull.Value ? 0 : (int)(_reader["ItemCount"])
                        };
                        answers.Add(answer);
                    }
                });
            return answers;
        }
    }
}
