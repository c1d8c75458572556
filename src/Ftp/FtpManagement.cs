using System.Data;
using log4net;
using SMSCenter.DatabaseBlock;
using SMSCenter.Users;

namespace SMSCenter.Ftp
{
    /// <summary>
    /// The custom address-list import's handling of an uploaded file. Only its FTP-less form is
    /// called (ImportAddressListCustom): the file is already on this machine, so it is read as the
    /// user's FtpUserAndFile and its rows are logged.
    /// </summary>
    public class FtpManagement
    {
        private readonly ILog log;

        public FtpManagement(ILog log)
        {
            this.log = log;
        }

        public FtpUserAndFile DoWithoutFTP(OleDbFileDefiner definer, string tableName, User user)
        {
            FtpUserAndFile file = new FtpUserAndFile { User = user, fileName = definer.FileName, fileFullPath = definer.FileFullPath };
            DataTable rows = ExcelDataProvider.GetAllData(definer, tableName);
            log.InfoFormat("FtpManagement DoWithoutFTP UserId:{0} file:{1} rows:{2}", user.UserId, file.fileFullPath, rows.Rows.Count);
            return file;
        }
    }
}
