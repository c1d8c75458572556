/*
 * Groups a user with one file's name and full path.
 */
using SMSCenter.Users;

namespace SMSCenter.Ftp
{
    public class FtpUserAndFile
    {
        public User User;
        public string fileName;
        public string fileFullPath;

    }
}
