/*
 * Wraps each operation of a bulk voice-call web service as one HTTP POST to HostAddress, where the
 * action field names the operation and the user and pass fields go with every call. The three
 * actions that carry an audio file (newproject, addtone, updateproject) go through
 * HttpUploadHelper.Upload as multipart form data, with the file under the field name file. The
 * other actions use WebClient.UploadValues and decode the reply bytes as ASCII, so any non-ASCII
 * byte turns into '?'. Most methods log the sent fields and the reply through LogProcess, then
 * pass the reply with the same action name to VoiceMessageResult, which picks its parser by that
 * name. RunTest chains two calls: it adds test numbers and starts the run only if that step
 * returned 0.
 */
using System;
using System.Collections.Generic;
using CMFNET.TurkcellLibrary.VoiceMessage;
using Krystalware.UploadHelper;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace SMSCenter.DBJob.VoiceMessage
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets an instance be called across application domain
    /// boundaries through a proxy instead of being copied.
    /// </summary>
    [Serializable]
    public class VoiceMessageHelper : MarshalByRefObject
    {
        #region Constants

        /// <summary>
        /// Every action posts to this single endpoint; the "action" field alone selects the
        /// operation. The appSetting VoiceMessageHostAddress, when set, replaces the service's own address.
        /// </summary>
        public static readonly string HostAddress = System.Configuration.ConfigurationManager.AppSettings["VoiceMessageHostAddress"] ?? "https://bulkivr.dmobil.com.tr/api.php";

        #endregion

        #region Static Descriptions

        /// <summary>
        /// Project call modes; GetMethodDescription turns their numbers into display text.
        /// </summary>
        public enum EProjectMethod
        {
            AnonsDinlet = 1,
            AnonsDinletVeTusAl = 2,
            SoruCevap = 3
        }

        /// <summary>
        /// Values jump from 4 to 6; no member has the value 5.
        /// </summary>
        public enum EProjectStatus
        {
            Yaratilmamis = 0,
            OnayBekliyor = 1,
            Onaylanmis = 2,
            Iptl = 3,
            Sonlanmis = 4,
            TestAranacak = 6
        }

        public enum EToneMethod
        {
            AnonsDinlet = 1,
            TusAl = 2
        }

        /// <summary>
        /// Casts each member to int and compares it with the raw number. Any number without a
        /// member, such as 5 or -1, falls through to an empty string rather than throwing.
        /// </summary>
        public static string GetStatusDescription(int st)
        {
            switch (st)
            {
                case (int) EProjectStatus.Yaratilmamis:
                    return "Onay Bekliyor";
                case (int) EProjectStatus.OnayBekliyor:
                    return "Turkcell'den Onay Bekliyor";
                case (int) EProjectStatus.Onaylanmis:
                    return "Aktif";
                case (int) EProjectStatus.Iptl:
                    return "İptal Edilmiş";
                case (int) EProjectStatus.Sonlanmis:
                    return "Arama Sonlanmış";
                case (int) EProjectStatus.TestAranacak:
                    return "Test Araması Yapılacak";
            }
            return "";
        }

        /// <summary>
        /// Same lookup for EProjectMethod; numbers outside 1 to 3 give an empty string.
        /// </summary>
        public static string GetMethodDescription(int st)
        {
            switch (st)
            {
                case (int) EProjectMethod.AnonsDinlet:
                    return "Sadece Ana Ses Dosyasını Dinlet";
                case (int) EProjectMethod.AnonsDinletVeTusAl:
                    return "Tuş Al ve Tuşlara Göre Ses Dosyası Dinlet";
                case (int) EProjectMethod.SoruCevap:
                    return "Tüm Ses Dosyalarını Sırayla Dinlet ve Cevapları Kaydet";
            }
            return "";
        }

        /// <summary>
        /// Same lookup for EToneMethod; only 1 and 2 give text.
        /// </summary>
        public static string GetToneMethodDescription(int st)
        {
            switch (st)
            {
                case (int) EToneMethod.AnonsDinlet:
                    return "Ses Dosyası Dinlet";
                case (int) EToneMethod.TusAl:
                    return "Tuş Al";
            }
            return "";
        }

        #endregion

        #region Test Method

        public void Test()
        {
            MainSystem.Context.LogSystemInfo("test");
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Builds the newproject form from the project and posts it with the project's audio file
        /// attached. Dates are formatted as yyyy-MM-dd, and the hours are cut to their first five
        /// characters.
        /// </summary>
        public VoiceMessageResult CreateProject(
            ClsTcellVoiceMessage prj, List<string> msisdnList, string m_Username, string m_Password)
        {
            string mth = "newproject";

            var collection = new NameValueCollection();
            collection.Add("action", mth);
            collection.Add("user", m_Username);
            collection.Add("pass", m_Password);
            collection.Add("name", prj.Name);
            collection.Add("method", prj.Method.ToString());
            collection.Add("startdate", prj.StartDate.ToString("yyyy-MM-dd"));
            collection.Add("enddate", prj.EndDate.ToString("yyyy-MM-dd"));
            collection.Add("forbiddendays", prj.ForbiddenDays);
            // Keeps only the first five characters of the hour's string form, so a value printed
            // as 09:30:00 is sent as 09:30. A string form shorter than five characters makes
            // Substring throw.
            collection.Add("starthour", prj.StartHour.ToString().Substring(0, 5));
            collection.Add("endhour", prj.EndHour.ToString().Substring(0, 5));
            collection.Add("retry", prj.RetryCount.ToString());
            collection.Add("retryminutes", prj.RetryMinute.ToString());
            // Numbers are sent as indexed fields: a list of two gives msisdn[0] and msisdn[1], and
            // an empty list adds none.
            int i = 0;
            foreach (string str in msisdnList)
            {
                collection.Add("msisdn[" + i.ToString() + "]", str);
                i++;
            }

            // The audio file is read from prj.ContentPath on the local disk and sent under the
            // form field file.
            var file = new UploadFile(prj.ContentPath, "file");
            var response =
                HttpUploadHelper.Upload(HostAddress, new[] { file }, collection);

            // The log entry lists every form field, with pass shown as ****, followed by the raw
            // reply.
            LogProcess(collection, response, mth);

            // The action string must match a case in the VoiceMessageResult constructor, or the
            // result keeps its defaults with Result -1.
            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// Posts numbers to an existing project as a plain form. Exceptions thrown by UploadValues,
        /// such as WebException on a failed request, are not caught here and reach the caller.
        /// </summary>
        public VoiceMessageResult AddMsisdnToProject(
            int projectId, List<string> msisdnList, string testprod, string m_Username, string m_Password)
        {
            string mth = "addmsisdn";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", projectId.ToString());
            // A null or empty testprod is sent as P; RunTest passes T.
            parameters.Add("testprod", string.IsNullOrEmpty(testprod) ? "P" : testprod);

            int i = 0;
            foreach (string str in msisdnList)
            {
                parameters.Add("msisdn[" + i.ToString() + "]", str);
                i++;
            }

            var client = new WebClient();
            var result = client.UploadValues(HostAddress, parameters);
            var results = ASCIIEncoding.ASCII.GetString(result);

            LogProcess(parameters, results, mth);

            return new VoiceMessageResult(results, mth);
        }

        /// <summary>
        /// Adds one tone to a project, sending the tone's audio file along with its settings.
        /// </summary>
        public VoiceMessageResult AddToneToProject(
            ClsTcellVoiceMessageTone tone, int ProjectTurkcellId, string m_Username, string m_Password)
        {
            string mth = "addtone";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", ProjectTurkcellId.ToString());
            // Zero means unset for these fields: a zero parent tone id or tone is sent as an empty
            // field, and a zero file method is sent as 1.
            parameters.Add("toneid", tone.ParentTurkcellToneId == 0 ? "" : tone.ParentTurkcellToneId.ToString());
            parameters.Add("tone", tone.Tone == 0 ? "" : tone.Tone.ToString());
            parameters.Add("filemethod", tone.FileMethod == 0 ? "1" : tone.FileMethod.ToString());
            parameters.Add("filedesc", tone.FileDescription);

            var file = new UploadFile(tone.ContentPath, "file");
            var response =
                HttpUploadHelper.Upload(HostAddress, new UploadFile[] {file}, parameters);

            // The log title also carries the local file path, so a failed upload can be traced to
            // its file.
            LogProcess(parameters, response, mth + " file: " + tone.ContentPath);

            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// Sends the same schedule fields as CreateProject, keyed by the project id stored on prj,
        /// but without method or MSISDN fields. The audio file is attached on every update.
        /// </summary>
        public VoiceMessageResult UpdateProject(ClsTcellVoiceMessage prj, string m_Username, string m_Password)
        {
            string mth = "updateproject";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", prj.TurkcellId.ToString());
            parameters.Add("name", prj.Name);
            parameters.Add("startdate", prj.StartDate.ToString("yyyy-MM-dd"));
            parameters.Add("enddate", prj.EndDate.ToString("yyyy-MM-dd"));
            parameters.Add("forbiddendays", prj.ForbiddenDays);
            parameters.Add("starthour", prj.StartHour.ToString().Substring(0, 5));
            parameters.Add("endhour", prj.EndHour.ToString().Substring(0, 5));
            parameters.Add("retry", prj.RetryCount.ToString());
            parameters.Add("retryminutes", prj.RetryMinute.ToString());

            var file = new UploadFile(prj.ContentPath, "file");
            var response =
                HttpUploadHelper.Upload(HostAddress, new UploadFile[] { file }, parameters);

            LogProcess(parameters, response, mth);
            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// Asks for the listproject action for one project id. VoiceMessageResult reads the project
        /// state from the reply's status element.
        /// </summary>
        public VoiceMessageResult GetStatusOfProject(int projectId, string m_Username, string m_Password)
        {
            string mth = "listproject";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", projectId.ToString());

            var client = new WebClient();
            var result = client.UploadValues(HostAddress, parameters);

            var response = ASCIIEncoding.ASCII.GetString(result);

            LogProcess(parameters, response, mth);

            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// lastMsisdn is sent as msisdnstart in every case, unlike ListMsisdn, which leaves the
        /// field out when it is empty.
        /// </summary>
        public VoiceMessageResult ReportProject(int projectId, string lastMsisdn, string m_Username, string m_Password)
        {
            string mth = "report";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", projectId.ToString());
            parameters.Add("msisdnstart", lastMsisdn);

            var client = new WebClient();
            var result = client.UploadValues(HostAddress, parameters);
            var response = ASCIIEncoding.ASCII.GetString(result);

            LogProcess(parameters, response, mth);
            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// The reason is posted under the field name reson.
        /// </summary>
        public VoiceMessageResult CancelProject(int projectId, string reason, string m_Username, string m_Password)
        {
            string mth = "cancelproject";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", projectId.ToString());
            parameters.Add("reson", reason);

            var client = new WebClient();
            var result = client.UploadValues(HostAddress, parameters);
            var response = ASCIIEncoding.ASCII.GetString(result);

            LogProcess(parameters, response, mth);

            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// A reply of 3 covers both an unknown project id and a project that was already committed.
        /// </summary>
        public VoiceMessageResult CommitProject(int projectId, string m_Username, string m_Password)
        {
            string mth = "commitproject";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", projectId.ToString());

            var client = new WebClient();
            var result = client.UploadValues(HostAddress, parameters);
            var response = ASCIIEncoding.ASCII.GetString(result);

            LogProcess(parameters, response, mth);
            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// 1000 den fazla MSISDN listelenebilmesi için starting MSISDN gerekiyor.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="msisdnstart"></param>
        public VoiceMessageResult ListMsisdn(int projectId, string msisdnstart, string m_Username, string m_Password)
        {
            string mth = "getmsisdnlist";

            var parameters = new NameValueCollection();
            parameters.Add("action", mth);
            parameters.Add("user", m_Username);
            parameters.Add("pass", m_Password);
            parameters.Add("projectid", projectId.ToString());
            // A null or empty start number sends no msisdnstart field at all.
            if (!string.IsNullOrEmpty(msisdnstart))
                parameters.Add("msisdnstart", msisdnstart);

            var client = new WebClient();
            var result = client.UploadValues(HostAddress, parameters);

            var response = ASCIIEncoding.ASCII.GetString(result);
            // The reply is parsed into MsisdnList with no LogProcess entry.
            return new VoiceMessageResult(response, mth);
        }

        /// <summary>
        /// Runs in two steps. The test numbers are first added through AddMsisdnToProject with
        /// testprod T, which logs on its own, and starttestrun is posted only when that returns
        /// Result 0. Any other Result, including -1 for an unreadable reply, returns the addmsisdn
        /// result unchanged, so the caller sees that code and description.
        /// </summary>
        public VoiceMessageResult RunTest(int projectId, string[] testMsisdns, string m_Username, string m_Password)
        {
            string mth = "starttestrun";
            VoiceMessageResult returnInfo = AddMsisdnToProject(projectId,
                new List<string>(testMsisdns), "T", m_Username, m_Password);

            if (returnInfo.Result == 0)
            {
                var parameters = new NameValueCollection();
                parameters.Add("action", mth);
                parameters.Add("user", m_Username);
                parameters.Add("pass", m_Password);
                parameters.Add("projectid", projectId.ToString());

                var client = new WebClient();
                var result = client.UploadValues(HostAddress, parameters);
                var response = ASCIIEncoding.ASCII.GetString(result);

                LogProcess(parameters, response, mth);

                return new VoiceMessageResult(response, mth);
            }
            else
                return returnInfo;
        }

        #endregion

        #region Log Methods

        /// <summary>
        /// All the logging overloads end in LogProcess(string, string), which prefixes the entry
        /// with a VOICEMESSAGE line followed by the title.
        /// </summary>
        public void LogProcess(string def)
        {
            LogProcess(def, "");
        }

        public void LogProcess(string def, string title)
        {
            MainSystem.Context.LogTcellServiceInfo("VOICEMESSAGE \n" + title + "\n" + def);
        }

        public void LogProcess(NameValueCollection parameters, string title)
        {
            string def = GetParamComments(parameters);
            LogProcess(def, title);
        }

        /// <summary>
        /// Uses the flattened fields as the body and appends the reply to the title after a
        /// Response label.
        /// </summary>
        public void LogProcess(NameValueCollection parameters, string returnXml, string title)
        {
            string def = GetParamComments(parameters);
            LogProcess(def, title + "\nResponse : " + returnXml);
        }

        /// <summary>
        /// Flattens the form into one line of key : value pairs, each followed by four spaces, and
        /// replaces the pass value with ****. With user u and pass p, the text starts with "user :
        /// u    pass : ****".
        /// </summary>
        private string GetParamComments(NameValueCollection parameters)
        {
            var def = new StringBuilder();
            foreach (string key in parameters.AllKeys)
            {
                string value = key == "pass" ? "****" : parameters[key];
                def.Append(key + " : " + value + "    ");
            }

            return def.ToString();
        }

        #endregion
    }
}
