/*
 * Holds a user's roles as a single Role value combined with bitwise operations. Names are parsed
 * with Enum.Parse, which throws for an unknown name. Checks, adds and removals work on bits, and
 * GetAllRoles turns the combined value back into names.
 */
using System;
using SMSCenter.Users.Roles;

namespace SMSCenter.Users.Roles
{
	public class UserRoles : MarshalByRefObject
	{
		#region fields...
		private Role roles;
		#endregion
		#region constructor...
		public UserRoles(string[] roleNames)
		{
			LoadSelf(roleNames);
		}
		#endregion
		#region method...
		#region public method...
		public bool IsInRole(string roleName)
		{
			Role role = (Role)Enum.Parse(typeof(Role), roleName);
			return IsInRole(role);
		}
		public bool IsInRole(Role role)
		{
			// The result is true only when every bit of the given role is set. So a combined role
			// passes only when all of its parts are held.
			return (roles & role) == role;
		}
		public void AddRole(string roleName)
		{
			Role role = (Role)Enum.Parse(typeof(Role), roleName);
			AddRole(role);
		}
		public void AddRole(Role role)
		{
			roles |= role;
		}
		public void RemoveRole(string roleName)
		{
			Role role = (Role)Enum.Parse(typeof(Role), roleName);
			RemoveRole(role);
		}
		public void RemoveRole(Role role)
		{
			// Clearing the bits of the given role leaves every other role unchanged.
			roles = roles & ~role;
		}
		public string[] GetAllRoles()
		{
			// Relies on the enum's ToString listing the names separated by ", ". Removing the
			// spaces and splitting then yields one name per array entry.
			return roles.ToString().Replace(" ", "").Split(new char[] { ',' });
		}
		internal void LoadSelf(string[] roleNames)
		{
			foreach (string roleName in roleNames)
			{
				// OR-ing the names together means duplicates in the input have no further effect.
				roles |= (Role)Enum.Parse(typeof(Role), roleName);
			}
		}
		#endregion
		#endregion
	}
}
