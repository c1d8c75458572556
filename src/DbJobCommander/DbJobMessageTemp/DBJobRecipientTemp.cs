/*
 * Loads message recipients into a temporary recipient table through stored procedures and runs
 * follow-up procedures on the loaded rows. Each bulk-insert method builds its parameters in the
 * same shape. First come the ids and the recipient source, then the message text and nine optional
 * parts, with null or empty strings sent as DBNull. The recipient-id, large-recipient and
 * address-list variants also add a permission database address read from shared context. The
 * large-recipient and address-list variants return the count from a @TotalInserted output
 * parameter, and the rest return whatever ExecuteNonQueryTimeoutless returns.
 * GetFormattedRecipientInput turns raw pasted addresses into the ';'-separated text that the
 * input-string inserts pair with their ';' splitter.
 */
using SMSCenter.DbJobCommander.CustomizedRecipient;

using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace SMSCenter.DbJobCommander.DbJobMessageTemp
{
    /// <summary>
    /// Row shape for a temporary recipient record; the properties carry no logic, and none of the
    /// static methods below reads or fills an instance, since they work only through stored
    /// procedures.
    /// </summary>
    public class DBJobRecipientTemp
    {
        public int RecipientId { get; set; }
        public int MessageId { get; set; }
        public string Address { get; set; }
        public string FixedAddress { get; set; }
        public string FriendlyName { get; set; }
        public string RoutePath { get; set; }
        public string GatewayName { get; set; }
        public int StatusId { get; set; }
        public string RemoteStatus { get; set; }
        public Decimal Amount { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Instances hold four text parts, while every insert method passes nine part parameters to
        /// its procedure.
        /// </summary>
        public string TextPart1 { get; set; }
        public string TextPart2 { get; set; }
        public string TextPart3 { get; set; }
        public string TextPart4 { get; set; }
        public int PartCount { get; set; }
        public int PackId { get; set; }
        public bool IsReady { get; set; }
        public int AddressListRecipientId { get; set; }

        #region Bulk Insert Operations

        /// <summary>
        /// Sends inputStr with ';' as the splitter, so text that may contain newlines, tabs or
        /// commas should first go through GetFormattedRecipientInput. inputStr is passed unchanged,
        /// unlike the text fields, which are converted to DBNull when empty. A command timeout of 0
        /// is passed; in ADO.NET a zero timeout means no limit.
        /// </summary>
        public static int BulkInsertFromInputString(int messageId, string inputStr, string text
                                                    , string part1, string part2, string part3, string part4
                                                    , string part5, string part6, string part7, string part8, string part9)
        {
            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@MessageId", messageId)
                                          , new SqlParameter("@InputStr", inputStr)
                                          , new SqlParameter("@Splitter", ";") };
            // The cast to object lets the conditional mix a string with DBNull.Value. Null and ""
            // both reach the procedure as SQL NULL, so it cannot tell an empty part from a missing
            // one; for example, part3 = "" and part3 = null send the same value.
            paramList.Add(new SqlParameter("@Text", (!String.IsNullOrEmpty(text) ? text : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part1", (!String.IsNullOrEmpty(part1) ? part1 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part2", (!String.IsNullOrEmpty(part2) ? part2 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part3", (!String.IsNullOrEmpty(part3) ? part3 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part4", (!String.IsNullOrEmpty(part4) ? part4 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part5", (!String.IsNullOrEmpty(part5) ? part5 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part6", (!String.IsNullOrEmpty(part6) ? part6 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part7", (!String.IsNullOrEmpty(part7) ? part7 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part8", (!String.IsNullOrEmpty(part8) ? part8 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part9", (!String.IsNullOrEmpty(part9) ? part9 : (object)DBNull.Value)));
            return MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless
             (
                  commandText: "DBJobRecipientTemp_BulkInsertFromInputStr"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
                , commandTimeout: 0
             );
        }

        /// <summary>
        /// Takes the same arguments and builds the same parameter list as
        /// BulkInsertFromInputString, with the same ';' splitter; only the stored procedure name
        /// differs, so a change to one list should be checked against the other.
        /// </summary>
        public static int BulkInsertFromInputString_ForEmail(int messageId, string inputStr, string text
                                                    , string part1, string part2, string part3, string part4
                                                    , string part5, string part6, string part7, string part8, string part9)
        {
            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@MessageId", messageId)
                                          , new SqlParameter("@InputStr", inputStr)
                                          , new SqlParameter("@Splitter", ";") };
            paramList.Add(new SqlParameter("@Text", (!String.IsNullOrEmpty(text) ? text : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part1", (!String.IsNullOrEmpty(part1) ? part1 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part2", (!String.IsNullOrEmpty(part2) ? part2 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part3", (!String.IsNullOrEmpty(part3) ? part3 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part4", (!String.IsNullOrEmpty(part4) ? part4 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part5", (!String.IsNullOrEmpty(part5) ? part5 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part6", (!String.IsNullOrEmpty(part6) ? part6 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part7", (!String.IsNullOrEmpty(part7) ? part7 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part8", (!String.IsNullOrEmpty(part8) ? part8 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part9", (!String.IsNullOrEmpty(part9) ? part9 : (object)DBNull.Value)));
            return MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless
             (
                  commandText: "DBJobRecipientTemp_BulkInsertFromInputStr_ForEmailProject"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
                , commandTimeout: 0
             );
        }

        public static int BulkInsertFromRecipientIdString(int messageId, string recipientFromListRecipientStr, bool isPersonalized
                                                          , string text, string part1, string part2, string part3, string part4
                                                          , string part5, string part6, string part7, string part8, string part9)
        {
            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@MessageId", messageId)
                                          , new SqlParameter("@InputStr", recipientFromListRecipientStr)
                                          , new SqlParameter("@Splitter", ",")
                                          , new SqlParameter("@IsPersonalized", isPersonalized) };
            paramList.Add(new SqlParameter("@Text", (!String.IsNullOrEmpty(text) ? text : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part1", (!String.IsNullOrEmpty(part1) ? part1 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part2", (!String.IsNullOrEmpty(part2) ? part2 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part3", (!String.IsNullOrEmpty(part3) ? part3 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part4", (!String.IsNullOrEmpty(part4) ? part4 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part5", (!String.IsNullOrEmpty(part5) ? part5 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part6", (!String.IsNullOrEmpty(part6) ? part6 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part7", (!String.IsNullOrEmpty(part7) ? part7 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part8", (!String.IsNullOrEmpty(part8) ? part8 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part9", (!String.IsNullOrEmpty(part9) ? part9 : (object)DBNull.Value)));
            // Read from MainSystem.Context.Variables on every call, so the current setting is what
            // the procedure receives.
            paramList.Add(new SqlParameter("@PermDbLink", MainSystem.Context.Variables.PermissionDbWebAddress));
            return MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless
             (
                  commandText: "DBJobRecipientTemp_BulkInsertFromRecipientIdString"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
                , commandTimeout: 0
             );
        }

        public static int BulkInsertFromLargeRecipient(int messageId
                                                       , int jobId
                                                       , int userId
                                                       , bool isPersonalized
                                                       , string text
                                                       , string part1, string part2, string part3, string part4
                                                       , string part5, string part6, string part7, string part8, string part9)
        {
            // An output parameter carries no input value to infer a type from, so its SqlDbType is
            // set explicitly as Int, which the unboxing below relies on.
            SqlParameter totalInsertedParam = new SqlParameter("@TotalInserted", SqlDbType.Int);
            totalInsertedParam.Direction = ParameterDirection.Output;

            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@MessageId", messageId)
                                          , new SqlParameter("@JobId", jobId)
                                          , new SqlParameter("@UserId", userId)
                                          , new SqlParameter("@IsPersonalized", isPersonalized)

                                         };
            paramList.Add(new SqlParameter("@Text", (!String.IsNullOrEmpty(text) ? text : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part1", (!String.IsNullOrEmpty(part1) ? part1 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part2", (!String.IsNullOrEmpty(part2) ? part2 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part3", (!String.IsNullOrEmpty(part3) ? part3 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part4", (!String.IsNullOrEmpty(part4) ? part4 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part5", (!String.IsNullOrEmpty(part5) ? part5 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part6", (!String.IsNullOrEmpty(part6) ? part6 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part7", (!String.IsNullOrEmpty(part7) ? part7 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part8", (!String.IsNullOrEmpty(part8) ? part8 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part9", (!String.IsNullOrEmpty(part9) ? part9 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@PermDbLink", MainSystem.Context.Variables.PermissionDbWebAddress));
            // The same SqlParameter object stays referenced in totalInsertedParam, so after the
            // call its Value can be read directly, without searching the array passed to the
            // command.
            paramList.Add(totalInsertedParam);
            MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless
            (
                  commandText: "DBJobRecipientTemp_BulkInsertFromLargeRecipients"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
                , commandTimeout: 0
            );
            // A DBNull output gives 0; any other value is unboxed as int, so a reported count of
            // 250 returns 250.
            if (totalInsertedParam.Value != DBNull.Value)
                return (int)totalInsertedParam.Value;
            return 0;
        }

        /// <summary>
        /// Follows the same output-count pattern as BulkInsertFromLargeRecipient, but the source is
        /// addressListIdStr and no splitter parameter is passed. jobId comes before messageId here,
        /// the reverse of BulkInsertFromLargeRecipient; both are ints, so swapped arguments still
        /// compile.
        /// </summary>
        public static int BulkInsertFromAddressList(int jobId, int messageId, string addressListIdStr, bool isPersonalized
                                                          , string text, string part1, string part2, string part3, string part4
                                                          , string part5, string part6, string part7, string part8, string part9)
        {
            // Declared before the list is built and added last, so its position in the parameter
            // array is after @PermDbLink; the parameters are matched by name.
            SqlParameter totalInsertedParam = new SqlParameter("@TotalInserted", SqlDbType.Int);
            totalInsertedParam.Direction = ParameterDirection.Output;

            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@JobId", jobId)
                                          , new SqlParameter("@MessageId", messageId)
                                          , new SqlParameter("@AddressListIdStr", addressListIdStr)
                                          , new SqlParameter("@IsPersonalized", isPersonalized)
                                          
                                         };
            paramList.Add(new SqlParameter("@Text", (!String.IsNullOrEmpty(text) ? text : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part1", (!String.IsNullOrEmpty(part1) ? part1 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part2", (!String.IsNullOrEmpty(part2) ? part2 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part3", (!String.IsNullOrEmpty(part3) ? part3 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part4", (!String.IsNullOrEmpty(part4) ? part4 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part5", (!String.IsNullOrEmpty(part5) ? part5 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part6", (!String.IsNullOrEmpty(part6) ? part6 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part7", (!String.IsNullOrEmpty(part7) ? part7 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part8", (!String.IsNullOrEmpty(part8) ? part8 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part9", (!String.IsNullOrEmpty(part9) ? part9 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@PermDbLink", MainSystem.Context.Variables.PermissionDbWebAddress));
            paramList.Add(totalInsertedParam);
            MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless
            (
                  commandText: "DBJobRecipientTemp_BulkInsertFromAddressList"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
                , commandTimeout: 0
            );
            // A DBNull output returns 0, so a caller cannot tell "no rows" from "count not
            // reported".
            if (totalInsertedParam.Value != DBNull.Value)
                return (int)totalInsertedParam.Value;
            return 0;
        }

        /// <summary>
        /// Same arguments, parameter list and output handling as BulkInsertFromAddressList,
        /// including jobId before messageId; only the stored procedure name differs.
        /// </summary>
        public static int BulkInsertFromAddressList_ForEmail(int jobId, int messageId, string addressListIdStr, bool isPersonalized
                                                          , string text, string part1, string part2, string part3, string part4
                                                          , string part5, string part6, string part7, string part8, string part9)
        {
            SqlParameter totalInsertedParam = new SqlParameter("@TotalInserted", SqlDbType.Int);
            totalInsertedParam.Direction = ParameterDirection.Output;

            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@JobId", jobId)
                                          , new SqlParameter("@MessageId", messageId)
                                          , new SqlParameter("@AddressListIdStr", addressListIdStr)
                                          , new SqlParameter("@IsPersonalized", isPersonalized)
                                          
                                         };
            paramList.Add(new SqlParameter("@Text", (!String.IsNullOrEmpty(text) ? text : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part1", (!String.IsNullOrEmpty(part1) ? part1 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part2", (!String.IsNullOrEmpty(part2) ? part2 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part3", (!String.IsNullOrEmpty(part3) ? part3 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part4", (!String.IsNullOrEmpty(part4) ? part4 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part5", (!String.IsNullOrEmpty(part5) ? part5 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part6", (!String.IsNullOrEmpty(part6) ? part6 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part7", (!String.IsNullOrEmpty(part7) ? part7 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part8", (!String.IsNullOrEmpty(part8) ? part8 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@Part9", (!String.IsNullOrEmpty(part9) ? part9 : (object)DBNull.Value)));
            paramList.Add(new SqlParameter("@PermDbLink", MainSystem.Context.Variables.PermissionDbWebAddress));
            paramList.Add(totalInsertedParam);
            MainSystem.Context.Databases.System.ExecuteNonQueryTimeoutless
            (
                  commandText: "DBJobRecipientTemp_BulkInsertFromAddressList_ForEmail"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
                , commandTimeout: 0
            );
            // As in the other output-count methods, DBNull maps to 0 and any other value is
            // unboxed as an int.
            if (totalInsertedParam.Value != DBNull.Value)
                return (int)totalInsertedParam.Value;
            return 0;
        }

        /// <summary>
        /// Sends only the message id, through ExecuteNonQuery with no explicit command timeout,
        /// unlike the bulk inserts, which pass 0. It returns nothing, so callers get no row count.
        /// </summary>
        public static void SplitCustomizedText(int messageId)
        {
            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@MessageId", messageId) };

            MainSystem.Context.Databases.System.ExecuteNonQuery
             (
                  commandText: "DBJobRecipientTemp_SplitText"
                , commandType: System.Data.CommandType.StoredProcedure
                , sqlParameters: paramList.ToArray()
             );
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Each CR, LF, tab and comma becomes ';' and every other character is kept, so the result
        /// splits on the ';' that the input-string inserts send. Runs of separators are not
        /// collapsed: "a,,b" becomes "a;;b". A null str throws at the first Replace.
        /// </summary>
        public static string GetFormattedRecipientInput(string str)
        {
            // Replacing the platform newline first makes a whole CRLF one separator where NewLine
            // is "\r\n". For example, "a\r\nb" gives "a;b", while the loop alone would give
            // "a;;b". Where NewLine is "\n", each CR left over still becomes its own ';'.
            str = str.Replace(Environment.NewLine, ";");

            // The capacity is the length after the replacement; the output is exactly that long,
            // because the loop maps each character to one character.
            StringBuilder builder = new StringBuilder(str.Length);

            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];

                // A worked trace: "x,y\tz" becomes "x;y;z", since the comma and the tab each take
                // the ';' branch and the letters take the default branch.
                switch (ch)
                {
                    case '\r':
                        builder.Append(';');
                        break;
                    case '\n':
                        builder.Append(';');
                        break;
                    case '\t':
                        builder.Append(';');
                        break;
                    case ',':
                        builder.Append(';');
                        break;
                    default:
                        builder.Append(ch);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Sends only the message id, through ExecuteNonQuery with no explicit timeout; the
        /// affected-row count is discarded, so callers cannot see how many rows changed.
        /// </summary>
        public static void UpdateRecipientsIsReadyToNull(int messageId)
        {
            List<SqlParameter> paramList
               = new List<SqlParameter> { new SqlParameter("@MessageId", messageId) };
            MainSystem.Context.Databases.System.ExecuteNonQuery(
                 commandText: "DBJobRecipientTemp_UpdateIsReadyToNull"
                 , commandType: System.Data.CommandType.StoredProcedure
                 , sqlParameters: paramList.ToArray()
              );
        }

        #endregion
    }
}
