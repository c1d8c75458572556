using System;
using System.IO;
using SMSCenter.Users;
using SMSCenter.Users.Roles;

namespace SMSCenter.SystemClasses
{
    public class Paths : MarshalByRefObject
    {
        private readonly string system;
        private readonly string tmp;
        private readonly string config;
        private readonly string homes;
        private readonly string plugin;
        private readonly string data;
        private readonly string bulkMail;

        /// <summary>
        /// These tokens are matched in any case, because ResolvePath lowercases the whole path
        /// before replacing them; ResellerUsers and ResellerSystem expand to the reseller's users
        /// and system subfolders.
        /// </summary>
        public const string ResellerHome = "%ResellerHome%";
        public const string UserHome = "%UserHome%";
        public const string ResellerUsers = "%ResellerHome%" + "\\users";
        public const string ResellerSystem = "%ResellerHome%" + "\\system";

        public Paths(string systemFolder)
        {
            system = systemFolder;

            tmp = Path.Combine(System, "tmp");
            config = Path.Combine(System, "config");
            homes = Path.Combine(System, "homes");
            plugin = Path.Combine(System, "plugins");
            data = Path.Combine(system, "data");
            bulkMail = Path.Combine(system, "bulkMail"); 
        }

        public string System { get { return system; } }
        public string Tmp { get { return tmp; } }
        public string Config { get { return config; } }
        public string Homes { get { return homes; } }
        public string Plugin { get { return plugin; } }
        public string Data { get { return data; } }
        public string BulkMail
        {
            get
            {
                // Only the bulk-mail folder is created on first read when missing; the other
                // folder properties return the path whether or not it exists.
                if (!Directory.Exists(bulkMail))
                {
                    Directory.CreateDirectory(bulkMail);
                }
                return bulkMail;
            }
        }

        /// <summary>
        /// Returning null gives this remoted object an infinite lease, so client proxies to it do
        /// not expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string GetResellerHomePath(int resellerId)
        {
            // e.g. root C:\sms and reseller 7 give C:\sms\homes\7.
            return Path.Combine(homes, resellerId.ToString());
        }

        public string GetResellerAdminUserHomePath(int resellerId)
        {
            // Finds the reseller's admin user id first, then returns that user's home.
            return GetUserHomePath(MainSystem.Context.Users.GetResellerAdminUserId(resellerId));
        }

        public string GetUserHomePath(int resellerId, string userName)
        {
            return Path.Combine(GetResellerHomePath(resellerId), string.Format("users\\{0}", userName));
        }

        public string GetUserHomePath(int userId)
        {
            User user = MainSystem.Context.Users.GetUser(userId);
            return GetUserHomePath(user.ResellerId, user.UserName);
        }

        public string GetUserHomePath(string userHint)
        {
            User user = MainSystem.Context.Users.GetUser(userHint);
            return GetUserHomePath(user.ResellerId, user.UserName);
        }

        /// <summary>
        /// Admins may access any path. Resellers may access their whole home except its system
        /// folder and each user's system folder. Users may access their own home except paths
        /// starting with system or private. Every other role is refused. All comparisons are made
        /// on lowercased full paths.
        /// </summary>
        public bool IsHaveAuthorize(int userId, string path)
        {
            User user = MainSystem.Context.Users.GetUser(userId);

            if (user.Role.IsInRole(Role.Admins)) return true;

            // The path is resolved for this user, so placeholders expand to this user's own
            // folders and relative paths are rooted at the system folder.
            string fullPath = ResolvePath(path, userId);
            if (user.Role.IsInRole(Role.Resellers))
            {
                // Passed through FixPath so that it is absolute and lowercased like fullPath;
                // without this, the string comparisons would fail on letter case.
                string resellerHomePath = FixPath(GetResellerHomePath(user.ResellerId));
                // This is a prefix test on lowercased full paths. The home path is matched as a
                // whole segment, so homes\7 does not match homes\70.
                if (fullPath == resellerHomePath || fullPath.StartsWith(resellerHomePath + Path.DirectorySeparatorChar))
                {
                    // Refuses the reseller's own system folder and anything below it.
                    if (fullPath == Path.Combine(resellerHomePath, "system") || fullPath.StartsWith(Path.Combine(resellerHomePath, @"system\"))) return false;
                    if (fullPath.StartsWith(Path.Combine(resellerHomePath, @"users\")))
                    {
                        string[] pathParts = fullPath.Remove(0, Path.Combine(resellerHomePath, @"users\").Length).Split('\\');
                        if (pathParts.Length >= 2 && pathParts[1] == "system") return false;
                    }
                    return true;
                }
                return false;
            }

            if (user.Role.IsInRole(Role.Users))
            {
                string userHomePath = FixPath(GetUserHomePath(userId));
                // The home itself is allowed. Any path inside it whose first segment starts with
                // system or private is refused, and this includes a name such as systemfiles.
                return (fullPath == userHomePath || fullPath.StartsWith(userHomePath + Path.DirectorySeparatorChar)) &&
                       !fullPath.StartsWith(Path.Combine(userHomePath, "system")) &&
                       !fullPath.StartsWith(Path.Combine(userHomePath, "private"));
            }

            return false;
        }

        public bool IsHaveAuthorize(string userHint, string path)
        {
            // Resolves the hint to a user id, then applies the id-based rules.
            return IsHaveAuthorize(MainSystem.Context.Users.GetUser(userHint).UserId, path);
        }

        public string ResolvePath(string path)
        {
            // Without a base path or user, this defaults to the system root and the system admin
            // user; the user only matters when a reseller or user placeholder appears.
            return ResolvePath(path, MainSystem.Context.Paths.system, MainSystem.Context.Authorize.SystemAdminUser.UserId);
        }

        public string ResolvePath(string path, string basePath)
        {
            return ResolvePath(path, basePath, MainSystem.Context.Authorize.SystemAdminUser.UserId);
        }

        public string ResolvePath(string path, int userId)
        {
            return ResolvePath(path, MainSystem.Context.Paths.system, userId);
        }

        public string ResolvePath(string path, string basePath, int userId)
        {
            // The input is lowercased first, so placeholders match in any case and the result is
            // lowercased even when there is nothing to expand.
            string fullPath = path.ToLower();

            if (IsNeedResolve(path))
            {
                if (fullPath.Contains("%systemhome%"))
                    fullPath = fullPath.Replace("%systemhome%", system);


                if (fullPath.Contains("%resellerhome%") || fullPath.Contains("%userhome%"))
                {
                    // The user is looked up only when a reseller or user placeholder is present.
                    User user = MainSystem.Context.Users.GetUser(userId);
                    if (fullPath.Contains("%resellerhome%"))
                        fullPath = fullPath.Replace("%resellerhome%", GetResellerHomePath(user.ResellerId));

                    if (fullPath.Contains("%userhome%"))
                        fullPath = fullPath.Replace("%userhome%", GetUserHomePath(user.UserId));
                }
            }

            // If the path is still relative after expansion, it is rooted at basePath and then
            // normalized.
            return FixPath(fullPath, basePath);
        }

        public bool IsNeedResolve(string path)
        {
            string fullPath = path.ToLower();
            return fullPath.Contains("%systemhome%") || fullPath.Contains("%resellerhome%") || fullPath.Contains("%userhome%");
        }

        public string FixPath(string path)
        {
            return FixPath(path, system);
        }

        public string FixPath(string path, string basePath)
        {
            // e.g. "tmp\a" with base C:\Sms gives c:\sms\tmp\a; DirectoryInfo.FullName also
            // collapses "." and ".." segments, so the prefix checks in IsHaveAuthorize see the
            // normalized target.
            if (!Path.IsPathRooted(path)) path = Path.Combine(basePath, path);
            return new DirectoryInfo(path).FullName.ToLower();
        }

        /// <summary>
        /// Copies the contents of one directory to another.
        /// </summary>
        /// <param name="srcdir">The name of the directory to copy.
        /// Can be a UNC path.</param>
        /// <param name="destdir">The name of the destination directory.
        /// Can be a UNC path.</param>
        /// <param name="recursive">If true copy subdirectories as well.</param>
        public void CopyDirectory(string srcdir, string destdir, bool recursive)
        {
            // Ensure the target directory exists
            if (!Directory.Exists(destdir))
            {
                Directory.CreateDirectory(destdir);
            }
            // Copy all the files
            DirectoryInfo dir = new DirectoryInfo(srcdir);
            // The destination is created before the source is checked, so a missing source still
            // leaves an empty destination folder behind.
            if (!dir.Exists)
                throw new System.ArgumentException(
                    "source dir doesn't exist -> " + srcdir);
            foreach (FileInfo file in dir.GetFiles())
            {
                string temppath = Path.Combine(destdir, file.Name);
                // With overwrite set to false, a file that already exists at the destination
                // throws an IOException and stops the copy partway.
                file.CopyTo(temppath, false);
            }

            // Process subdirs if requested
            if (recursive)
            {
                foreach (DirectoryInfo subdir in dir.GetDirectories())
                {
                    string temppath = Path.Combine(destdir, subdir.Name);
                    // Each subfolder is copied into a subfolder of the same name under destdir,
                    // with the same recursive flag.
                    CopyDirectory(subdir.FullName, temppath, recursive);
                }
            }
            dir = null;
        }

        public string GetUserAddressListPath(int userId)
        {
            User user = MainSystem.Context.Users.GetUser(userId);

            return GetUserAddressListPath(user.ResellerId, user.UserName);
        }

        public string GetUserAddressListPath(string userHint)
        {
            User user = MainSystem.Context.Users.GetUser(userHint);

            return GetUserAddressListPath(user.ResellerId, user.UserName);
        }

        public string GetUserAddressListPath(int resellerId, string userName)
        {
            // Uses the same layout as the user home with AddressList added, and creates the folder
            // when it is missing, so callers always receive an existing directory.
            string addressListPath = Path.Combine(GetResellerHomePath(resellerId), string.Format("users\\{0}\\AddressList", userName));
            if (!Directory.Exists(addressListPath)) Directory.CreateDirectory(addressListPath);

            return addressListPath;
        }
    }
}
