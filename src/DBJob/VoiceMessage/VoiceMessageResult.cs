/*
 * Turns the XML text returned by the voice-call service into typed fields. The constructor sets
 * defaults first, then picks a parser by the action name. Every parser loads the text into an
 * XmlDocument with external resolution turned off, reads the first response element as the integer
 * Result, and fills ResultDescription from a code table. Some parsers also read one extra element
 * (projectid, toneid or status), collect msisdn elements, or keep the whole reply. Any exception
 * while parsing is swallowed, so a bad reply leaves the defaults, or the fields set before the
 * failing step, in place instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SMSCenter.DBJob.VoiceMessage
{
    /// <summary>
    /// Marked Serializable, so a formatter can copy instances by value rather than pass them by
    /// reference.
    /// </summary>
    [Serializable]
    public class VoiceMessageResult
    {
        #region Properties

        /// <summary>
        /// The service reply code: 0 means OK, and 101 to 103 are the login, action and daily-limit
        /// errors shared by every table. Smaller codes mean different things per action, and -1
        /// means no code could be read.
        /// </summary>
        public int Result { get; set; }

        public string ResultDescription { get; set; }

        /// <summary>
        /// Set only by a newproject reply; it is -1 otherwise, or when the projectid element is
        /// missing or unreadable.
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// Set only by an addtone reply; -1 otherwise.
        /// </summary>
        public int ToneId { get; set; }

        /// <summary>
        /// InitValues does not set this, so it stays 0 for every action except listproject, where a
        /// missing status element gives -1.
        /// </summary>
        public int ProjectStatus { get; set; }

        /// <summary>
        /// Not null after construction; filled only for getmsisdnlist.
        /// </summary>
        public List<string> MsisdnList { get; set; }

        /// <summary>
        /// Null unless a report reply was parsed through its last step.
        /// </summary>
        public string ReportXml { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// An unknown action matches no case and leaves the defaults. Worked case: newproject with
        /// &lt;r&gt;&lt;response&gt;0&lt;/response&gt;&lt;projectid&gt;42&lt;/projectid&gt;&lt;/r&gt;
        /// gives Result 0, ResultDescription "0 : OK" and ProjectId 42.
        /// </summary>
        public VoiceMessageResult(string returnStr, string action)
        {
            // Defaults are set before the try block, so a throw from LoadXml or int.Parse still
            // leaves a readable failure state.
            InitValues();
            try
            {
                switch (action)
                {
                    case "newproject":
                        SetNewProjectResult(returnStr);
                        break;
                    case "addmsisdn":
                        SetAddMsisdnResult(returnStr);
                        break;
                    case "addtone":
                        SetAddToneResult(returnStr);
                        break;
                    case "listproject":
                        SetListProjectResult(returnStr);
                        break;
                    case "updateproject":
                        SetUpdateProjectResult(returnStr);
                        break;
                    case "cancelproject":
                        SetCancelProjectResult(returnStr);
                        break;
                    case "commitproject":
                        SetCommitProjectResult(returnStr);
                        break;
                    case "getmsisdnlist":
                        SetMsisdnListResult(returnStr);
                        break;
                    case "starttestrun":
                        SetTestRunResult(returnStr);
                        break;
                    case "report":
                        SetReportResult(returnStr);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void InitValues()
        {
            // -1 has no case in any code table, so it can't be mistaken for a reply code and shows
            // as the unknown-reply text.
            Result = -1;
            ResultDescription = "Cevap yorumlanamadı.";
            ProjectId = -1;
            ToneId = -1;
            // Creating the list here lets callers iterate MsisdnList for any action without a null
            // check.
            MsisdnList = new List<string>();
        }

        private void SetNewProjectResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            // A null resolver stops LoadXml from fetching DTDs or external entities named in the
            // reply.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            // GetElementsByTagName searches the whole document at any depth, and only the first
            // match is used.
            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            XmlNodeList projectIdNodeList = xdoc.GetElementsByTagName("projectid");
            // A missing response element gives -1, described as "-1 : Cevap yorumlanamadı.".
            // Non-numeric text makes int.Parse throw, and the constructor's catch leaves Result at
            // -1 with the default description.
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetNewProjectResponseDetail(Result);

            // This is read after Result, so if projectid holds non-numeric text, Result and its
            // description are already set but ProjectId stays -1.
            ProjectId = (0 < projectIdNodeList.Count) ? int.Parse(projectIdNodeList[0].InnerText) : -1;
        }

        private void SetAddMsisdnResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            // No element besides the response code is read for addmsisdn.
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetAddMisisdnResponseDetail(Result);
        }

        private void SetAddToneResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            XmlNodeList toneIdNodeList = xdoc.GetElementsByTagName("toneid");
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetAddToneResponseDetail(Result);

            // Read the same way as ProjectId, and after Result for the same reason.
            ToneId = (0 < toneIdNodeList.Count) ? int.Parse(toneIdNodeList[0].InnerText) : -1;
        }

        private void SetListProjectResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            XmlNodeList statusNodeList = xdoc.GetElementsByTagName("status");
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetListProjectResponseDetail(Result);

            // The only place ProjectStatus is written.
            ProjectStatus = (0 < statusNodeList.Count) ? int.Parse(statusNodeList[0].InnerText) : -1;
        }

        private void SetUpdateProjectResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            // Update, cancel, commit, test-run and report replies are reduced to their response
            // code, apart from ReportXml for reports.
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetUpdateProjectResponseDetail(Result);
        }

        private void SetCancelProjectResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetCancelProjectResponseDetail(Result);
        }

        private void SetCommitProjectResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetCommitProjectResponseDetail(Result);
        }

        private void SetMsisdnListResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            XmlNodeList msisdnNodeList = xdoc.GetElementsByTagName("msisdn");
            // Numbers are collected in document order before the response code is read, so a bad
            // response code still leaves the list filled.
            foreach (XmlNode item in msisdnNodeList)
            {
                MsisdnList.Add(item.InnerText);
            }
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            // This reply is described with the cancel-project table, so code 3 reads as a project
            // id error.
            ResultDescription = GetCancelProjectResponseDetail(Result);
        }

        private void SetTestRunResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetTestRunResponseDetail(Result);
        }

        private void SetReportResult(string returnStr)
        {
            var xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(returnStr);

            XmlNodeList responseNodeList = xdoc.GetElementsByTagName("response");
            Result = (0 < responseNodeList.Count) ? int.Parse(responseNodeList[0].InnerText) : -1;
            ResultDescription = GetReportResponseDetail(Result);
            // OuterXml re-serializes the whole loaded document, so callers get every element of
            // the report, not just the code. It stays null if the response code fails to parse.
            ReportXml = xdoc.OuterXml;
        }

        #endregion

        #region Response Detail Mothods

        /// <summary>
        /// Each table returns the number, " : " and a Turkish message, so 103 gives "103 : Günlük
        /// mesaj sınırı aşıldı.". Codes without a case, including -1, give the unknown-reply text.
        /// </summary>
        public string GetNewProjectResponseDetail(int status)
        {
            // The number comes first even in the fallback, so the raw code can be read from any
            // description.
            string result = status + " : ";

            switch (status)
            {
                // 0 is the success code in every table.
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                // Codes below 100 are specific to this action: 3 to 16 each name a field that
                // failed the service's checks.
                case 3:
                    result += "Proje ismi hatalı.";
                    break;
                case 4:
                    result += "Ses dosyası hatalı (format uygun değil ya da istenilen boyuttan yüksek)";
                    break;
                case 5:
                    result += "Method hatalı.";
                    break;
                case 6:
                    result += "Proje başlangıç tarihi hatalı.";
                    break;
                case 7:
                    result += "Proje bitiş tarihi hatalı.";
                    break;
                case 8:
                    result += "Gönderim yapılamayacak günler hatalı.";
                    break;
                case 9:
                    result += "Başlangıç saati hatalı.";
                    break;
                case 10:
                    result += "Bitiş saati hatalı.";
                    break;
                case 11:
                    result += "Yeniden deneme sayısı hatalı.";
                    break;
                case 12:
                    result += "Yeniden deneme zamanı hatalı.";
                    break;
                case 13:
                    result += "MSISDN'ler izin verilen adetten yüksek.";
                    break;
                case 14:
                    result += "Başlangıç saati 10:00'dan önce olamaz.";
                    break;
                case 15:
                    result += "Bitiş saati 21:00'dan sonra olamaz.";
                    break;
                case 16:
                    result += "Yeniden deneme süresi 5 dakika ve katları olmalıdır.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// In this table, codes 3 to 7 cover the MSISDN list, the project id and testprod, and code
        /// 4 carries the 1000-number limit.
        /// </summary>
        public string GetAddMisisdnResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "MSISDN boş ( array değil ).";
                    break;
                case 4:
                    result += "Msisdn ler izin verilen adetten yüksek ( max 1000 adet )";
                    break;
                case 5:
                    result += "Projectid hatalı.";
                    break;
                case 6:
                    result += "Msisdn’lerden en az bir tanesinin formatı hatalı.";
                    break;
                case 7:
                    result += "testprod değeri hatalı.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// In this table, code 7 refuses a tone for a project whose method only plays the main
        /// file.
        /// </summary>
        public string GetAddToneResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "Projectid hatalı.";
                    break;
                case 4:
                    result += "Msisdn ler izin verilen adetten yüksek ( max 1000 adet )";
                    break;
                case 5:
                    result += "Toneid hatalı.";
                    break;
                case 6:
                    result += "Dosya hatalı.";
                    break;
                case 7:
                    result += "Girmiş olduğunuz projectid nin methodu sadece ses dinletmek için ayarlanmıştır.";
                    break;
                case 8:
                    result += "File methodu hatalı.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only the shared codes 0 and 101 to 103 have text here; every other code gives the
        /// unknown-reply text.
        /// </summary>
        public string GetListProjectResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Also used for getmsisdnlist replies.
        /// </summary>
        public string GetCancelProjectResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "Projectid hatalı.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Code 3 covers both an unknown project id and a project that was already committed.
        /// </summary>
        public string GetCommitProjectResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "Projectid hatalı ya da daha önceden commitlenmiş.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Matches the newproject table except that 13 is a project id error and 17 refuses a file
        /// change for a project already running.
        /// </summary>
        public string GetUpdateProjectResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "Proje ismi hatalı.";
                    break;
                case 4:
                    result += "Ses dosyası hatalı (format uygun değil ya da istenilen boyuttan yüksek)";
                    break;
                case 5:
                    result += "Method hatalı.";
                    break;
                case 6:
                    result += "Proje başlangıç tarihi hatalı.";
                    break;
                case 7:
                    result += "Proje bitiş tarihi hatalı.";
                    break;
                case 8:
                    result += "Gönderim yapılamayacak günler hatalı.";
                    break;
                case 9:
                    result += "Başlangıç saati hatalı.";
                    break;
                case 10:
                    result += "Bitiş saati hatalı.";
                    break;
                case 11:
                    result += "Yeniden deneme sayısı hatalı.";
                    break;
                case 12:
                    result += "Yeniden deneme zamanı hatalı.";
                    break;
                case 13:
                    result += "ProjectId hatalı.";
                    break;
                case 14:
                    result += "Başlangıç saati 10:00'dan önce olamaz.";
                    break;
                case 15:
                    result += "Bitiş saati 21:00'dan sonra olamaz.";
                    break;
                case 16:
                    result += "Yeniden deneme süresi 5 dakika ve katları olmalıdır.";
                    break;
                case 17:
                    result += "Proje çalıştırıldığı için ses dosyası değiştirilemez.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Code 4 is returned for a project that is already committed or whose test run has
        /// started.
        /// </summary>
        public string GetTestRunResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "Projectid hatalı.";
                    break;
                case 4:
                    result += "Commitlenmiş vaya test çalışması başlatılmış proje.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Codes 4 and 5 concern the report's start and end dates.
        /// </summary>
        public string GetReportResponseDetail(int status)
        {
            string result = status + " : ";

            switch (status)
            {
                case 0:
                    result += "OK";
                    break;
                case 101:
                    result += "Kullanıcı adı ya da şifre hatalı.";
                    break;
                case 102:
                    result += "Action hatalı.";
                    break;
                case 103:
                    result += "Günlük mesaj sınırı aşıldı.";
                    break;
                case 3:
                    result += "Projectid hatalı.";
                    break;
                case 4:
                    result += "Başlangıç tarihi hatalı.";
                    break;
                case 5:
                    result += "Bitiş tarihi hatalı.";
                    break;
                default:
                    result += "Cevap yorumlanamadı.";
                    break;
            }

            return result;
        }

        #endregion
    }
}
