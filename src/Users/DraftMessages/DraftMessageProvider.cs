/*
 * Loads a user's drafts through the DraftMessage_GetByUserId stored procedure, turning each row
 * into a DraftMessage in the order the procedure returns them.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Users.DraftMessages
{
    /// <summary>
    /// Reads the messages a user saved as drafts.
    /// </summary>
    public class DraftMessageProvider : ServiceBase
    {
        public List<DraftMessage> GetUserDraftMessages(int userId)
        {
            List<DraftMessage> drafts = new List<DraftMessage>();
            // The rows are read inside the callback into the list captured outside it; a user with
            // no drafts gets an empty list, never null.
            MainSystem.Context.Databases.System.ExecuteReader("DraftMessage_GetByUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new[] { new SqlParameter("@UserId", userId) }, delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        // Text uses as, so a database NULL becomes null, while the MessageId and
                        // CreateDate casts throw on NULL.
                        drafts.Add(new DraftMessage
                        {
                            MessageId = (int)reader["MessageId"],
                            Text = reader["Text"] as string,
                            CreateDate = (System.DateTime)reader["CreateDate"]
                        });
                    }
                });
            return drafts;
        }
    }
}
