/*
 * Keeps one user's blacklisted addresses in an in-memory list that mirrors the Blacklist table
 * rows for that user. The constructor fills the list from the database unless the user is pending.
 * After that, the add and remove methods change the list first and then the table. For a pending
 * user, only the list changes and the database is never touched. The list is never reloaded after
 * construction, so lookups and ToString read only from memory.
 */
using System;
using System.Collections.Generic;
using SMSCenter.SystemClasses.Services;
using System.Data.SqlClient;
using System.Data;
using System.Collections.ObjectModel;
using SMSCenter.Users.Roles;

namespace SMSCenter.Users.Blacklist
{
	/// <summary>
	/// Each instance belongs to one user, and its list is assumed to match the table only for
	/// changes made through this instance.
	/// </summary>
	public class BlacklistManager : ServiceBase
	{
		#region fields...
		private readonly User user;
		private readonly Collection<string> addresses;
		#endregion
		#region constructor...
		public BlacklistManager(User user)
		{
			this.user = user;
			this.addresses = new Collection<string>();

			// A pending user has no table rows to load, so the list starts empty.
			if (user.IsPendingUser) return;
			getAddresses();
		}
		#endregion
		#region properties...
		public Collection<string> Addresses
		{
			get
			{
				return addresses;
			}
		}
		#endregion
		#region method...
		#region public method...
		public void AddRange(string addresses)
		{
			// Commas split the string, and empty pieces are dropped, but spaces are not trimmed.
			// For example, "a,,b" adds "a" and "b", while "a, b" adds "a" and " b".
			foreach (string origanator in addresses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Add(origanator);
			}
		}
		public void AddRange(string[] addresses)
		{
			foreach (string address in addresses)
			{
				Add(address);
			}
		}
		public void Add(string address)
		{
			// The list changes before the INSERT runs, so if the INSERT throws, the address stays
			// in memory anyway. Duplicates are not checked at either level.
			addresses.Add(address);
			if (user.IsPendingUser) return;
			MainSystem.Context.Databases.System.ExecuteNonQuery("INSERT INTO Blacklist VALUES (@UserId, @Address)", CommandType.Text,
				new SqlParameter("@UserId", user.UserId),
				new SqlParameter("@Address", address));
		}
		public void Remove(string address)
		{
			// Collection.Remove drops only the first equal entry from the list. The DELETE removes
			// every row that matches the user and address pair.
			addresses.Remove(address);
			if (user.IsPendingUser) return;
			MainSystem.Context.Databases.System.ExecuteNonQuery("DELETE FROM Blacklist WHERE UserId=@UserId AND Address=@Address", CommandType.Text,
				new SqlParameter("@UserId", user.UserId),
				new SqlParameter("@Address", address));
		}
		public bool IsExist(string address)
		{
			// Reads only the in-memory list and uses ordinal, case-sensitive string equality.
			return addresses.Contains(address);
		}
		public override string ToString()
		{
			// Gives the same comma-separated form that AddRange(string) accepts.
			return string.Join(",",addresses);
		}
		#endregion
		#region private method...
		private void getAddresses()
		{
			// Clearing first means any later call reloads the list instead of adding to it.
			addresses.Clear();
			MainSystem.Context.Databases.System.ExecuteReader("SELECT Address FROM Blacklist WHERE UserId=@UserId", CommandType.Text, CommandBehavior.Default,
				new SqlParameter[] { new SqlParameter("@UserId", user.UserId) },
				delegate(SqlDataReader _reader)
				{
					while (_reader.Read())
					{
						addresses.Add((string)_reader["Address"]);
					}
				});
		}
		#endregion
		#endregion
	}
}
