/*
 * Maps one bulk-mail recipient row to SQL Server stored procedures in the Mail database and back.
 * AddParameters builds the parameter list that Create, Update and Read pass.
 * ReadParametersFromReader fills the properties from a row, turning NULL into 0, DateTime.MinValue
 * or an empty string. The remaining public methods call set-based procedures keyed by message id,
 * status pair or pack Guid, and use none of the instance's fields. Reading a job list and queuing
 * a pack both run inside a lock on MailGateway.MailRecipientsLock.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;
using System;
using System.Data;
using CMFNET.CommonLibrary;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Mail
{
	[Serializable]
	public class BulkMailRecipient
	{

		public int MailRecipientId { get; set; }
		public int MailMessageId { get; set; }
		public int MailUserId { get; set; }
		public int SmscUserId { get; set; }
		public int AddressListRecipientId { get; set; }
		public int StatusId { get; set; }
		public DateTime StatusDate { get; set; }
		public DateTime OutDate { get; set; }
		public string RemoteId { get; set; }
		public string Email { get; set; }
		public string CustomizedText { get; set; }

		public BulkMailRecipient() { }

		public List<SqlParameter> AddParameters(DalAddParameters addParam)
		{
			List<SqlParameter> prms = new List<SqlParameter>();

			if (addParam == DalAddParameters.All)
			{
				prms.Add(new SqlParameter("@MailRecipientId", MailRecipientId) { Direction = ParameterDirection.InputOutput });
			}
			else if (addParam == DalAddParameters.WithKeys || addParam == DalAddParameters.OnlyKeys)
			{
				prms.Add(new SqlParameter("@MailRecipientId", MailRecipientId) { Direction = ParameterDirection.Input });
			}

			if (addParam == DalAddParameters.WithKeys || addParam == DalAddParameters.All)
			{
				prms.Add(new SqlParameter("@MailMessageId", MailMessageId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@MailUserId", MailUserId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@SmscUserId", SmscUserId) { Direction = ParameterDirection.Input });
				// An id of 0 is sent as NULL, and ReadParametersFromReader turns NULL back into 0,
				// so 0 and NULL stand for each other in both directions.
				prms.Add(new SqlParameter("@AddressListRecipientId", AddressListRecipientId == 0 ? (object)System.DBNull.Value : this.AddressListRecipientId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@StatusId", StatusId) { Direction = ParameterDirection.Input });
				// DateTime.MinValue is the in-memory form of NULL for both dates, and the reader
				// maps NULL back to it the same way.
				prms.Add(new SqlParameter("@StatusDate", StatusDate == DateTime.MinValue ? (object)System.DBNull.Value : StatusDate) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@OutDate", OutDate == DateTime.MinValue ? (object)System.DBNull.Value : OutDate) { Direction = ParameterDirection.Input });
				// Only a null string becomes NULL here, so an empty RemoteId or Email is stored as
				// an empty string; CustomizedText below sends both null and empty as NULL.
				prms.Add(new SqlParameter("@RemoteId", (object)RemoteId ?? DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Email", (object)Email ?? DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@CustomizedText", !String.IsNullOrEmpty(CustomizedText) ? CustomizedText : (object)DBNull.Value) { Direction = ParameterDirection.Input });
			}

			return prms;
		}

		/// <summary>
		/// Static so GetListForJob can fill fresh instances. The id and status columns are cast
		/// directly, so a NULL in any of them throws InvalidCastException, while the nullable
		/// columns fall back to 0, DateTime.MinValue or an empty string.
		/// </summary>
		public static void ReadParametersFromReader(SqlDataReader _reader, BulkMailRecipient instance)
		{
			instance.MailRecipientId = (int)_reader["MailRecipientId"];
			instance.MailMessageId = (int)_reader["MailMessageId"];
			instance.MailUserId = (int)_reader["MailUserId"];
			instance.SmscUserId = (int)_reader["SmscUserId"];
			instance.AddressListRecipientId = _reader["AddressListRecipientId"] == DBNull.Value ? 0 : (int)_reader["AddressListRecipientId"];
			instance.StatusId = (int)_reader["StatusId"];
			instance.StatusDate = _reader["StatusDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["StatusDate"];
			instance.OutDate = _reader["OutDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["OutDate"];
			instance.RemoteId = _reader["RemoteId"] == DBNull.Value ? "" : (string)_reader["RemoteId"];
			instance.Email = _reader["Email"] == DBNull.Value ? "" : (string)_reader["Email"];
			instance.CustomizedText = _reader["CustomizedText"] == DBNull.Value ? "" : (string)_reader["CustomizedText"];

		}
		public void ReadParametersFromReader(SqlDataReader _reader)
		{
			BulkMailRecipient.ReadParametersFromReader(_reader,this);
		}


		/// <summary>
		/// Inserts the row and returns the value ExecuteNonQuery reports; the new key arrives
		/// through the InputOutput parameter.
		/// </summary>
		public int Create()
		{
			List<SqlParameter> prms = AddParameters(DalAddParameters.All);
			int result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_Create",
				CommandType.StoredProcedure, prms.ToArray());

			// prms[0] is the InputOutput @MailRecipientId only because AddParameters adds it first
			// in All mode; reordering that list would break this read.
			MailRecipientId = (int)prms[0].Value;

			return result;
		}

		public int Update()
		{
			List<SqlParameter> prms = AddParameters(DalAddParameters.WithKeys);
			int result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_Update",
				CommandType.StoredProcedure, prms.ToArray());

			return result;
		}

		/// <summary>
		/// Sets the key before loading, so after a lookup that finds no row the instance holds the
		/// new id with all other fields unchanged.
		/// </summary>
		public void Read(int mailRecipientId)
		{
			this.MailRecipientId = mailRecipientId;
			Read();
		}

		/// <summary>
		/// Looks the row up by MailRecipientId alone and copies the first returned row, if any,
		/// into this instance; further rows are ignored.
		/// </summary>
		public void Read()
		{
			List<SqlParameter> prms = AddParameters(DalAddParameters.OnlyKeys);
			MainSystem.Context.Databases.Mail.ExecuteReader("BulkMailRecipient_Read",
				CommandType.StoredProcedure, CommandBehavior.CloseConnection, prms.ToArray(),
				delegate(SqlDataReader _reader)
				{
					if (_reader.Read())
					{
						ReadParametersFromReader(_reader);
					}
				});
		}
		/// <summary>
		/// Builds a new list from fresh instances, one per row the procedure returns for the
		/// message and status pair, with mailPerPack passed as its limit; this instance is not
		/// changed.
		/// </summary>
		public List<BulkMailRecipient> GetListForJob(int mailMessageId, RecipientStatus from, RecipientStatus to, int mailPerPack)
		{
			List<BulkMailRecipient> _mailRecipients = new List<BulkMailRecipient>();
			// A deadlock or timeout is logged as a warning and swallowed. The method then returns
			// whatever rows were read before the error, possibly none, so the caller gets a list
			// rather than an exception. Any other SqlException propagates.
			try
			{
				// Held across the whole read so it cannot interleave with CreatePackOnQueu, which
				// takes the same lock.
				lock (MainSystem.Context.MailGateway.MailRecipientsLock)
				{
					MainSystem.Context.Databases.Mail.ExecuteReader("BulkMailRecipient_GetListForJob", CommandType.StoredProcedure,
						CommandBehavior.CloseConnection,
						new SqlParameter[] {
						new SqlParameter("@MailMessageId", mailMessageId),
						new SqlParameter("@From", (int)from),
						new SqlParameter("@To", (int)to),
						new SqlParameter("@Limit", mailPerPack) },
						delegate(SqlDataReader _reader)
						{
							while (_reader.Read())
							{
								BulkMailRecipient _BulkMailRecipient = new BulkMailRecipient();
								ReadParametersFromReader(_reader, _BulkMailRecipient);

								_mailRecipients.Add(_BulkMailRecipient);
							}
						});
				}
			}
			catch (SqlException exsq)
			{
				//deadlock
				if (exsq.Number == 1205)
				{
					MainSystem.Context.MailGateway.BulkMailLog.Warn("BulkMailRecipient Deadlock catched.", exsq);
				}
				//timeout
				else if (exsq.Number == -2)
				{
					MainSystem.Context.MailGateway.BulkMailLog.Warn("BulkMailRecipient Timeout catched.", exsq);
				}
				else
				{
					throw;
				}
			}

			return _mailRecipients;
		}

		/// <summary>
		/// Passes message id, status pair, limit, pack Guid and test flag in one procedure call
		/// made under MailRecipientsLock, and returns what ExecuteNonQuery reports.
		/// </summary>
		public int CreatePackOnQueu(int mailMessageId, RecipientStatus from, RecipientStatus to, int mailPerPack, Guid packGuid, bool isTest)
		{
            var result = 0;
			lock (MainSystem.Context.MailGateway.MailRecipientsLock)
			{
                result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_CreatePackOnQueu", CommandType.StoredProcedure,
				new SqlParameter("@MailMessageId", mailMessageId),
				new SqlParameter("@From", (int)from),
				new SqlParameter("@To", (int)to),
				new SqlParameter("@Limit", mailPerPack),
				new SqlParameter("@PackGuid", packGuid),
				new SqlParameter("@IsTest", isTest)
				);
			}
            return result;
		}

		/// <summary>
		/// Runs without MailRecipientsLock and discards the ExecuteNonQuery result, so the caller
		/// gets no count of changed rows.
		/// </summary>
		public void CreatePackFile(int remoteMailMessageId, RecipientStatus status, string fullFilePath, Guid packGuid, bool isTest)
		{
			MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_CreatePackFile", CommandType.StoredProcedure,
				new SqlParameter("@RemoteMailMessageId", remoteMailMessageId),
				new SqlParameter("@Status", (int)status),
				new SqlParameter("@FullFilePath", fullFilePath),
				new SqlParameter("@PackGuid", packGuid),
				new SqlParameter("@IsTest", isTest)
				);
		}

		/// <summary>
		/// Keyed only by pack Guid and a status pair; like CreatePackFile, it takes no lock and
		/// returns nothing.
		/// </summary>
		public void UpdateRecipientStatusAsSent(RecipientStatus from, RecipientStatus to, Guid packGuid)
		{
			MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_UpdateRecipientStatusAsSent", CommandType.StoredProcedure,
				new SqlParameter("@From", (int)from),
				new SqlParameter("@To", (int)to),
				new SqlParameter("@PackGuid", packGuid)
				);
		}

		/// <summary>
		/// An empty Guid returns at once without touching the database. Otherwise, rows of that
		/// pack still in Processing are moved to toStatus with a UTC status date.
		/// </summary>
		public void UpdateStatusProcessingRecipients(Guid packGuid, RecipientStatus toStatus)
		{
			if (packGuid == Guid.Empty)
				return;

			int affectedRows = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_RequeuProcessingRecipients", CommandType.StoredProcedure,
				new SqlParameter("@PackGuid", packGuid),
				new SqlParameter("@From", (int)RecipientStatus.Processing),
				new SqlParameter("@To", (int)toStatus),
				new SqlParameter("@StatusDate", DateTime.UtcNow)
				);
			// The log line is written only when at least one row changed, so a pack with nothing
			// left in Processing stays silent.
			if (affectedRows > 0)
			{
				MainSystem.Context.MailGateway.BulkMailLog.InfoFormat("BulkMailRecipient Previously queued recipients are returned in sending queue back.");
			}
		}

		/// <summary>
		/// Joins the recipients' ids with commas, e.g. ids 5, 9 and 12 give "5,9,12", and an empty
		/// list gives an empty string.
		/// </summary>
		private string GetOrderIdsFromRecipientsArr(List<BulkMailRecipient> recipientArray)
		{
			List<int> orderIds = new List<int>();
			foreach (BulkMailRecipient recipient in recipientArray)
			{
				orderIds.Add(recipient.MailRecipientId);
			}

			return String.Join(",", orderIds.ToArray());
		}

	}
}
