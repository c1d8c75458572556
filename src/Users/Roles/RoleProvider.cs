/*
 * Reads and writes users' role names through stored procedures, and holds role comments loaded
 * once when the provider is built. GetUserRoles always includes Everyone in its result.
 * SaveUserRoles replaces a user's roles by clearing them and then adding each name inside one
 * transaction. GetRoleComment reads only the dictionary filled at construction, so roles or
 * comments changed later in the database are not seen.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using SMSCenter.Utils;
using SMSCenter.SystemClasses.Services;
using System.Transactions;
namespace SMSCenter.Users.Roles
{
	public class RoleProvider : ServiceBase
	{
		#region fields...
		private SerializableDictionary<string, string> roleComments;
		#endregion
		#region constructor...
		public RoleProvider()
		{
			roleComments=new SerializableDictionary<string, string>();
			loadRoleComment();
		}
		#endregion
		#region method...
		#region public method...
		public string[] GetUserRoles(int userId)
		{
			SerializableList<string> roles=new SerializableList<string>();
			MainSystem.Context.Databases.System.ExecuteReader("rlsGetUserRoles", CommandType.StoredProcedure, CommandBehavior.Default,
				new SqlParameter[]
				{
					new SqlParameter("@userId", userId),
				}, delegate(SqlDataReader reader)
				{
					while (reader.Read())
					{
						roles.Add((string)reader["RoleName"]);
					}
				});
			// Everyone is added even when the database returns no roles, so every user gets at
			// least that one name. The "g" format gives the enum member's name.
			if(!roles.Contains(Role.Everyone.ToString("g")))
			{
				roles.Add(Role.Everyone.ToString("g"));
			}
			return roles.ToArray();
		}
		
		public void SaveUserRoles(int userId, string[] roleNames)
		{
			// The clear and every add commit together. If any call throws, Complete is skipped and
			// disposing the scope rolls back, so the old roles are kept.
			using (TransactionScope ts = new TransactionScope())
			{
				MainSystem.Context.Databases.System.ExecuteNonQuery("rlsClearUserRoles", CommandType.StoredProcedure,
					new SqlParameter("@userId", userId)
				);

				foreach (var roleName in roleNames)
				{
					MainSystem.Context.Databases.System.ExecuteNonQuery("rlsAddUserRole", CommandType.StoredProcedure,
						new SqlParameter("@userId", userId),
						new SqlParameter("@RoleName",roleName));
				}
				ts.Complete();
			}
			// Logging runs only after the scope has been disposed, so it is reached only when no
			// exception was thrown.
			Log.InfoFormat("User {0}'s roles was update. New roles : {1}", userId,string.Join(",",roleNames));
		}
		public void SaveUserRoles(int userId, UserRoles userRoles)
		{
			SaveUserRoles(userId, userRoles.GetAllRoles());
		}
		public string GetRoleComment(string roleName)
		{
			return roleComments[roleName];
		}
		public string GetRoleComment(Role role)
		{
			// The "g" format turns the enum value into the name used as the dictionary key.
			return GetRoleComment(string.Format("{0:g}", role));
		}
		private void loadRoleComment()
		{
			// Called from the constructor, this fills the comments once with one entry per
			// returned role name.
			roleComments.Clear();
			MainSystem.Context.Databases.System.ExecuteReader("rlsGetAllRoles", CommandType.StoredProcedure, CommandBehavior.Default, null, delegate(SqlDataReader reader)
			{
				while (reader.Read())
				{
					roleComments.Add(((string)reader["RoleName"]), ((string)reader["RoleComment"]));
				}
			});
		}
		#endregion
		#endregion
	}
}
