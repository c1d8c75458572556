/*
 * Holds one bulk-mail sender account with its servers, contact details, quotas and sent counters,
 * and persists it through stored procedures in the Mail database. AddParameters builds the
 * parameter list shared by Create, Update and Read. ReadParametersFromReader fills properties from
 * a row, mapping NULLs to empty strings, 0, -1, false or DateTime.MinValue. Create and Update
 * stamp CreateDate or UpdateDate before building parameters, so that stamp is what gets written.
 * UpdateSentTotals rolls the counters forward against UTC now and writes only the counters and
 * LastSendDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;
using System.Data;

namespace SMSCenter.Mail
{
	[Serializable]
	public class BulkMailUser
	{

		public int MailUserId { get; set; }
		public int MainUserId { get; set; }
		public int RemoteAccountId { get; set; }
		public int RemoteUserId { get; set; }
		public int SmscUserId { get; set; }
		public string AccountName { get; set; }
		public string SmtpServer { get; set; }
		public string Pop3Server { get; set; }
		public string MailAddress { get; set; }
		public string ReplyToAddress { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Tel { get; set; }
        public string Company { get; set; }
        public string Url { get; set; }
        public int DailyQuota { get; set; }
		public int MonthlyQuota { get; set; }
		public int DailySentCount { get; set; }
		public int MonthlySentCount { get; set; }
		public DateTime LastSendDate { get; set; }
		public string MailGatewayName { get; set; }
		string  testAddresses = "";
        /// <summary>
        /// The getter builds a new list on each call, so adding to the returned list changes
        /// nothing; assign a whole list instead, e.g. ["a@x", "b@y"] is stored as "a@x;b@y".
        /// Assigning null makes string.Join throw ArgumentNullException.
        /// </summary>
        public List<string> TestAddresses
        {
            // With StringSplitOptions.RemoveEmptyEntries, an empty store yields an empty list,
            // and a trailing ";" adds no empty entry.
            get { return this.testAddresses.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
            set { this.testAddresses = string.Join(";", value); }
        }
		public DateTime CreateDate { get; set; }
		public DateTime UpdateDate { get; set; }
		public bool IsActive { get; set; }

		public BulkMailUser() { }

		public List<SqlParameter> AddParameters(DalAddParameters addParam)
		{
			List<SqlParameter> prms = new List<SqlParameter>();

			if (addParam == DalAddParameters.All)
			{
				prms.Add(new SqlParameter("@MailUserId", MailUserId) { Direction = ParameterDirection.InputOutput });
			}
			else if (addParam == DalAddParameters.WithKeys || addParam == DalAddParameters.OnlyKeys)
			{
				prms.Add(new SqlParameter("@MailUserId", MailUserId) { Direction = ParameterDirection.Input });
			}

			if (addParam == DalAddParameters.WithKeys || addParam == DalAddParameters.All)
			{
				prms.Add(new SqlParameter("@MainUserId", MainUserId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@RemoteAccountId", RemoteAccountId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@RemoteUserId", RemoteUserId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@SmscUserId", SmscUserId) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@AccountName", !String.IsNullOrEmpty(AccountName) ? AccountName : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@SmtpServer", !String.IsNullOrEmpty(SmtpServer) ? SmtpServer : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Pop3Server", !String.IsNullOrEmpty(Pop3Server) ? Pop3Server : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@MailAddress", !String.IsNullOrEmpty(MailAddress) ? MailAddress : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@ReplyToAddress", !String.IsNullOrEmpty(ReplyToAddress) ? ReplyToAddress : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Name", !String.IsNullOrEmpty(Name) ? Name : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@LastName", !String.IsNullOrEmpty(this.LastName) ? this.LastName : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Email", !String.IsNullOrEmpty(Email) ? Email : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Tel", !String.IsNullOrEmpty(this.Tel) ? this.Tel : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Company", !String.IsNullOrEmpty(this.Company) ? this.Company : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@Url", !String.IsNullOrEmpty(this.Url) ? this.Url : (object)DBNull.Value) { Direction = ParameterDirection.Input });
				// Quotas and counters are sent as they stand, so a -1 that
				// ReadParametersFromReader produced from a NULL column is written back as -1, not
				// NULL.
				prms.Add(new SqlParameter("@DailyQuota", DailyQuota) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@MonthlyQuota", MonthlyQuota) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@DailySentCount", DailySentCount) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@MonthlySentCount", MonthlySentCount) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@LastSendDate", LastSendDate == DateTime.MinValue ? (object)System.DBNull.Value : LastSendDate) { Direction = ParameterDirection.Input });
				// Unlike the strings above, MailGatewayName and testAddresses skip the
				// empty-to-NULL mapping, so an empty test-address list is stored as an empty
				// string.
				prms.Add(new SqlParameter("@MailGatewayName", MailGatewayName) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@TestAddresses", testAddresses) { Direction = ParameterDirection.Input });
				// CreateDate has no MinValue-to-NULL mapping, which is why Create stamps it before
				// building the list.
				prms.Add(new SqlParameter("@CreateDate", CreateDate) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@UpdateDate", UpdateDate == DateTime.MinValue ? (object)System.DBNull.Value : UpdateDate) { Direction = ParameterDirection.Input });
				prms.Add(new SqlParameter("@IsActive", IsActive) { Direction = ParameterDirection.Input });
			}

			return prms;
		}

		/// <summary>
		/// MainUserId falls back to 0, quotas and counters to -1, IsActive to false, optional
		/// strings to an empty string and optional dates to DateTime.MinValue. MailGatewayName,
		/// CreateDate and the other ids are cast directly and throw InvalidCastException on NULL.
		/// </summary>
		public static void ReadParametersFromReader(SqlDataReader _reader, BulkMailUser instance)
		{
			instance.MailUserId = (int)_reader["MailUserId"];
			instance.MainUserId = _reader["MainUserId"] == DBNull.Value ? 0 : (int)_reader["MainUserId"];
			instance.RemoteAccountId = (int)_reader["RemoteAccountId"];
			instance.RemoteUserId = (int)_reader["RemoteUserId"];
			instance.SmscUserId = (int)_reader["SmscUserId"];
			instance.AccountName = _reader["AccountName"] == DBNull.Value ? "" : (string)_reader["AccountName"];
			instance.SmtpServer = _reader["SmtpServer"] == DBNull.Value ? "" : (string)_reader["SmtpServer"];
			instance.Pop3Server = _reader["Pop3Server"] == DBNull.Value ? "" : (string)_reader["Pop3Server"];
			instance.MailAddress = _reader["MailAddress"] == DBNull.Value ? "" : (string)_reader["MailAddress"];
			instance.ReplyToAddress = _reader["ReplyToAddress"] == DBNull.Value ? "" : (string)_reader["ReplyToAddress"];
			instance.Name = _reader["Name"] == DBNull.Value ? "" : (string)_reader["Name"];
			instance.LastName = _reader["LastName"] == DBNull.Value ? "" : (string)_reader["LastName"];
			instance.Email = _reader["Email"] == DBNull.Value ? "" : (string)_reader["Email"];
			instance.Tel = _reader["Tel"] == DBNull.Value ? "" : (string)_reader["Tel"];
			instance.Company = _reader["Company"] == DBNull.Value ? "" : (string)_reader["Company"];
			instance.Url = _reader["Url"] == DBNull.Value ? "" : (string)_reader["Url"];
			instance.DailyQuota = _reader["DailyQuota"] == DBNull.Value ? -1 : (int)_reader["DailyQuota"];
			instance.MonthlyQuota = _reader["MonthlyQuota"] == DBNull.Value ? -1 : (int)_reader["MonthlyQuota"];
			instance.DailySentCount = _reader["DailySentCount"] == DBNull.Value ? -1 : (int)_reader["DailySentCount"];
			instance.MonthlySentCount = _reader["MonthlySentCount"] == DBNull.Value ? -1 : (int)_reader["MonthlySentCount"];
			instance.LastSendDate = _reader["LastSendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastSendDate"];
			instance.MailGatewayName = (string)_reader["MailGatewayName"];
			// Writes the backing field directly rather than through the TestAddresses setter,
			// keeping the stored string exactly as read.
			instance.testAddresses = _reader["TestAddresses"] == DBNull.Value ? "" : (string)_reader["TestAddresses"];
			instance.CreateDate = (DateTime)_reader["CreateDate"];
			instance.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
			instance.IsActive = _reader["IsActive"] == DBNull.Value ? false : (bool)_reader["IsActive"];
		}

		public void ReadParametersFromReader(SqlDataReader _reader)
		{
			BulkMailUser.ReadParametersFromReader(_reader,this);
		}


		/// <summary>
		/// Stamps CreateDate with local time, inserts the row and returns the ExecuteNonQuery
		/// value; the new key comes back through the first parameter.
		/// </summary>
		public int Create()
		{
			CreateDate = System.DateTime.Now;
			List<SqlParameter> prms = AddParameters(DalAddParameters.All);
			int result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailUser_Create",
				CommandType.StoredProcedure, prms.ToArray());

			// Relies on AddParameters putting the InputOutput @MailUserId at index 0 in All mode.
			MailUserId = (int)prms[0].Value;

			return result;
		}

		/// <summary>
		/// Stamps UpdateDate with local time before building the parameters, then writes every
		/// column keyed by MailUserId.
		/// </summary>
		public int Update()
		{
			UpdateDate = System.DateTime.Now;
			List<SqlParameter> prms = AddParameters(DalAddParameters.WithKeys);
			int result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailUser_Update",
				CommandType.StoredProcedure, prms.ToArray());

			return result;
		}

		/// <summary>
		/// Adds amount to both counters, first resetting them when LastSendDate falls on an earlier
		/// UTC day or month, then writes only the counters and LastSendDate. Example with
		/// DailySentCount 40, MonthlySentCount 300 and amount 10: a last send earlier today gives
		/// 50 and 310. One on an earlier day of the same month gives 10 and 310. A different month,
		/// or an unset MinValue date, gives 10 and 10.
		/// </summary>
		public int UpdateSentTotals(int amount)
		{
			DateTime now = DateTime.UtcNow;
			// Day, month and year are compared field by field, so the daily count survives only
			// when all three match; the monthly check ignores the day.
			var dailyCount = LastSendDate.Year != now.Year || LastSendDate.Month != now.Month || LastSendDate.Day != now.Day ? 0 : this.DailySentCount;
			var monthlyCount = LastSendDate.Year != now.Year || LastSendDate.Month != now.Month ? 0 : this.MonthlySentCount;

			// The instance fields change before the database call, so if ExecuteNonQuery throws,
			// this object already holds the new totals and LastSendDate.
			DailySentCount = dailyCount + amount;
			MonthlySentCount = monthlyCount + amount;
			LastSendDate = now;

			List<SqlParameter> prms = new List<SqlParameter>();
			prms.Add(new SqlParameter("@MailUserId", MailUserId) { Direction = ParameterDirection.Input });
			prms.Add(new SqlParameter("@DailySentCount", DailySentCount) { Direction = ParameterDirection.Input });
			prms.Add(new SqlParameter("@MonthlySentCount", MonthlySentCount) { Direction = ParameterDirection.Input });
			// LastSendDate was just set to now, so the NULL branch of this check is never taken
			// here.
			prms.Add(new SqlParameter("@LastSendDate", LastSendDate == DateTime.MinValue ? (object)System.DBNull.Value : LastSendDate) { Direction = ParameterDirection.Input });

			int result = MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailUser_UpdateSentTotals",
				CommandType.StoredProcedure, prms.ToArray());

			return result;
		}

		/// <summary>
		/// Sets the key and loads; when no row is found, only MailUserId changes.
		/// </summary>
		public void Read(int mailUserId)
		{
			this.MailUserId = mailUserId;
			Read();
		}

		/// <summary>
		/// Looks the row up by MailUserId alone and copies the first returned row, if any, into
		/// this instance.
		/// </summary>
		public void Read()
		{
			List<SqlParameter> prms = AddParameters(DalAddParameters.OnlyKeys);
			MainSystem.Context.Databases.Mail.ExecuteReader("BulkMailUser_Read",
				CommandType.StoredProcedure, CommandBehavior.CloseConnection, prms.ToArray(),
				delegate(SqlDataReader _reader)
				{
					if (_reader.Read())
					{
						ReadParametersFromReader(_reader);
					}
				});
		}
	}
}
