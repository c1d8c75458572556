/*
 * Keeps one user's allowed originators in an in-memory list that mirrors that user's rows in the
 * Originators table. The list is loaded once at construction unless the user is pending. Add and
 * Remove change memory first and then the table, skipping the table for pending users. IsCanUse
 * combines this list with the user's settings and roles to decide whether an originator may be
 * used.
 */
using System;
using System.Collections.Generic;
using SMSCenter.Users;
using SMSCenter.SystemClasses.Services;
using System.Data;
using System.Data.SqlClient;
using System.Collections.ObjectModel;
using SMSCenter.Users.Roles;

namespace SMSCenter.Users.Originator
{
	public class OriginatorManager : ServiceBase
	{
		#region fields...
		private readonly User user;
		private readonly Collection<string> originators;
		#endregion
		#region constructor...
		/// <summary>
		/// A pending user starts with an empty list and is never read from the database.
		/// </summary>
		public OriginatorManager(User user)
		{
			this.user = user;
			this.originators = new Collection<string>();
			if (user.IsPendingUser) return;
			getOriginators();
		}
		#endregion
		#region properties...
		public Collection<string> Originators
		{
			get
			{
				return originators;
			}
		}
		#endregion
		#region method...
		#region private method...
		private void getOriginators()
		{
			originators.Clear();
			// Rows with a RowNumber come first in ascending order, and rows without one come after
			// them.
			MainSystem.Context.Databases.System.ExecuteReader("SELECT * FROM Originators WHERE UserId=@UserId ORDER BY (CASE WHEN RowNumber IS NULL THEN 1 ELSE 0 END), RowNumber", CommandType.Text, CommandBehavior.Default,
				new SqlParameter[] { new SqlParameter("@UserId", user.UserId) },
				delegate(SqlDataReader _reader)
				{
					while (_reader.Read())
					{
						originators.Add((string)_reader["Originator"]);
					}
				});
		}
		#endregion
		#region public method...
		public void AddRange(string originators)
		{
			// Commas split the string and empty pieces are skipped, but whitespace around names is
			// kept.
			foreach (string originator in originators.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Add(originator);
			}
		}
		public void AddRange(string[] originators)
		{
			foreach (string originator in originators)
			{
				Add(originator);
			}
		}
		public void Add(string originator)
		{
			// Memory changes before the INSERT, so a failed INSERT leaves the originator in the
			// list.
			originators.Add(originator);
			if (user.IsPendingUser) return;
			MainSystem.Context.Databases.System.ExecuteNonQuery("INSERT INTO Originators (UserId, Originator)  VALUES (@UserId, @Originator)", CommandType.Text,
				new SqlParameter("@UserId", user.UserId),
				new SqlParameter("@Originator", originator));
		}
		public void Remove(string originator)
		{
			// Only the first equal entry leaves the list, while the DELETE removes every matching
			// row.
			originators.Remove(originator);
			if (user.IsPendingUser) return;
			MainSystem.Context.Databases.System.ExecuteNonQuery("DELETE FROM Originators WHERE UserId=@UserId AND Originator=@Originator", CommandType.Text,
				new SqlParameter("@UserId", user.UserId),
				new SqlParameter("@Originator", originator));
		}
		public bool IsExist(string originator)
		{
			return originators.Contains(originator);
		}
		public bool IsCanUse(string originator)
		{
			// Any one of these allows use: an empty originator, a user setting that frees
			// originators, a listed originator, or membership in Admins. A null originator is not
			// equal to string.Empty, so it passes only through one of the other three conditions.
			return (originator == string.Empty || user.Settings.ConfigOriginatorIsFree || IsExist(originator) || user.Role.IsInRole(Role.Admins));
		}
		public override string ToString()
		{
			return string.Join(",", originators);
		}
		#endregion
		#endregion
	}
}
