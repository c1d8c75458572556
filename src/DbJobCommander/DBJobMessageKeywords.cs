/*
 * Stores and loads the keyword list of a job in the DBJobMessageKeywords table through
 * MainSystem.Context.Databases.System. The JobId property is shared state. Create(jobId, ...) and
 * Read(jobId) set it, and Delete, the private insert loop and Read() then filter on it, so the
 * parameterless Read and Delete need JobId set first. Writing replaces rather than appends: rows
 * for the job are deleted before the new ones are inserted. Both read paths map each row through
 * one helper.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace SMSCenter.DbJobCommander {
	[Serializable]
	public class DBJobMessageKeywords {
		public int JobId {
			get;
			set;
		}
		/// <summary>
		/// Removes every keyword row whose JobId matches the current property and returns whatever
		/// ExecuteNonQuery reports; if JobId was never set, it targets JobId 0.
		/// </summary>
		public int Delete() {
			List<SqlParameter> _prm = new List<SqlParameter> {
				new SqlParameter("@JobId", JobId) { Direction = System.Data.ParameterDirection.Input }
			};
			var returnValue = MainSystem.Context.Databases.System.ExecuteNonQuery("DELETE FROM [DBJobMessageKeywords] WHERE JobId = @JobId", System.Data.CommandType.Text, _prm.ToArray());
			return returnValue;
		}
		public void Create(int jobId, List<MessageKeywords> json) {
			JobId = jobId;
			// Deleting first makes Create a replacement, so calling it twice with the same list
			// leaves one copy of each keyword, not two.
			Delete();
			Create(json);
		}
		private void Create(List<MessageKeywords> json) {
			// Runs one INSERT per entry; an empty list leaves the job with no rows at all after
			// the delete.
			foreach (var _line in json) {
				// AutoReply is derived from Reply: "Thanks" stores true, while null or "" stores
				// false. A null Reply or MatchCount is sent as DBNull, but "" is stored as "".
				List<SqlParameter> _prm = new List<SqlParameter> {
					new SqlParameter("@JobId", JobId) { Direction = System.Data.ParameterDirection.Input },
					new SqlParameter("@Keyword", _line.Key) { Direction = System.Data.ParameterDirection.Input },
					new SqlParameter("@AutoReply", !string.IsNullOrEmpty(_line.Reply)) { Direction = System.Data.ParameterDirection.Input },
					new SqlParameter("@Message", (object)_line.Reply ?? DBNull.Value) { Direction = System.Data.ParameterDirection.Input },
					new SqlParameter("@CreateDate", DateTime.Now) { Direction = System.Data.ParameterDirection.Input },
					new SqlParameter("@MatchCount", (object)_line.MatchCount ?? DBNull.Value) { Direction = System.Data.ParameterDirection.Input }
				};
				MainSystem.Context.Databases.System.ExecuteNonQuery(@"INSERT INTO [DBJobMessageKeywords] ([JobId], [Keyword] ,[AutoReply] ,[Message] ,[CreateDate], [MatchCount]) VALUES (@JobId, @Keyword, @AutoReply, @Message, @CreateDate, @MatchCount)", System.Data.CommandType.Text, _prm.ToArray());
			}
		}

		public List<MessageKeywords> Read(int jobId) {
			JobId = jobId;
			return Read();
		}
		/// <summary>
		/// Filters on the current JobId, so it must be set first, by Read(jobId), Create or the
		/// property setter.
		/// </summary>
		public List<MessageKeywords> Read() {
			List<MessageKeywords> _lstReturnValue = new List<MessageKeywords>();

			List<SqlParameter> _prm = new List<SqlParameter> {
				new SqlParameter("@JobId", JobId) { Direction = System.Data.ParameterDirection.Input }
			};
			MainSystem.Context.Databases.System.ExecuteReader(@"SELECT [Keyword], [AutoReply], [Message], [MatchCount] FROM [DBJobMessageKeywords] WHERE JobId = @JobId", System.Data.CommandType.Text, System.Data.CommandBehavior.CloseConnection, _prm.ToArray(), delegate (SqlDataReader _reader) {
				while (_reader.Read()) {
					_lstReturnValue.Add(ReadParametersFromReader(_reader));
				}
			});
			return _lstReturnValue;
		}

		/// <summary>
		/// Filters on MessageId instead of JobId and does not change the JobId property.
		/// </summary>
		public List<MessageKeywords> ReadByMessageId(int messageId) {
			List<MessageKeywords> _lstReturnValue = new List<MessageKeywords>();

			List<SqlParameter> _prm = new List<SqlParameter> {
					new SqlParameter("@MessageId", messageId) { Direction = System.Data.ParameterDirection.Input }
				};
			MainSystem.Context.Databases.System.ExecuteReader(@"SELECT [Keyword], [AutoReply], [Message], [MatchCount] FROM [DBJobMessageKeywords] WHERE MessageId = @MessageId", System.Data.CommandType.Text, System.Data.CommandBehavior.CloseConnection, _prm.ToArray(), delegate (SqlDataReader _reader) {
				while (_reader.Read()) {
					_lstReturnValue.Add(ReadParametersFromReader(_reader));
				}
			});
			return _lstReturnValue;
		}

		private MessageKeywords ReadParametersFromReader(SqlDataReader _reader) {
			// A NULL Keyword or Message becomes "", so a reply stored as NULL reads back as ""
			// rather than null, while a NULL MatchCount stays null.
			var _returnValue = new MessageKeywords {
				Key = _reader["Keyword"] == DBNull.Value ? "" : (string)_reader["Keyword"],
				Reply = _reader["Message"] == DBNull.Value ? "" : (string)_reader["Message"],
				MatchCount = _reader["MatchCount"] == DBNull.Value ? (int?)null : (int?)_reader["MatchCount"]
			};
			return _returnValue;
		}
	}
}
