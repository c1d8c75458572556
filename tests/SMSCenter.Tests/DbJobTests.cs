/*
 * Runs database jobs end to end against the started program. Each test builds a DBJobDetail and
 * adds a DBJob through DBJobProvider.AddJobToCommanderList. It then polls DBJob_Read until the
 * commander marks the job Completed or Error. Sms and Import fill the detail for the two main job
 * kinds, Run creates the job and waits, and Submitted and the smtp folder read what the SMPP and
 * SMTP listeners logged under smscenter-stubs. Numbers, texts, list names and file names carry
 * random or Guid parts, so rows and log lines left by earlier runs are not matched.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using SMSCenter.DatabaseBlock;
using SMSCenter.DbJobCommander;
using SMSCenter.DbJobCommander.CustomizedRecipient;
using SMSCenter.DbJobCommander.DbJobEnums;
using SMSCenter.DbJobCommander.TcellServices.SmartCapabilities;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.SystemClasses.Address;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    using DBJob = SMSCenter.DbJobCommander.DBJob;

    /// <summary>
    /// Jobs created through DBJobProvider and run by the started program's DB job commander; SMS go
    /// out through the SMPP stand-in, mails through the SMTP stand-in.
    /// </summary>
    [Collection("system")]
    public class DbJobTests
    {
        /// <summary>
        /// Root of the folder the SMPP and SMTP listeners log into; TMPDIR is used when set,
        /// otherwise /tmp.
        /// </summary>
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs");
        /// <summary>
        /// One generator shared by every helper that invents phone numbers.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// Read through MainSystem.Context on every use rather than kept, so each call reaches the
        /// provider of the running program.
        /// </summary>
        private static DBJobProvider Jobs => MainSystem.Context.DbJobCommander.DBJobProvider;
        private static User Admin => MainSystem.Context.Authorize.SystemAdminUser;

        /// <summary>
        /// The SystemFixture parameter binds the class to the "system" collection fixture; nothing
        /// from it is stored.
        /// </summary>
        public DbJobTests(SystemFixture system)
        {
        }

        [Fact]
        public void SmsFromTypedInputIsSentToEachNumber()
        {
            // The Guid suffix makes the text unique, so the log lines matched below can only come
            // from this run.
            string text = "typed " + Guid.NewGuid().ToString("N");
            string[] numbers = { Msisdn(), Msisdn() };
            // The input mixes a comma, a line break, an empty field between two semicolons and a
            // repeat of the first number. The assertions expect exactly two messages and two
            // recipient rows, so separators are split, empty fields dropped and the repeat sent
            // once.
            DBJob job = Run(EDbJobType.SendSMS, Sms(text, d => d.RecipientFromInput = numbers[0] + ",\r\n" + numbers[1] + ";;" + numbers[0]));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            // Both sides are sorted because the log lists the two numbers in whatever order they
            // were submitted.
            Assert.Equal(numbers.Select(n => n + " " + text).OrderBy(s => s), Submitted(numbers).OrderBy(s => s));
            // ReportMessageId on the job's detail is the message the job produced; counting its
            // MessageRecipients rows shows the repeated number was stored once.
            Assert.Equal(2, Convert.ToInt32(MainSystem.Context.Databases.System.ExecuteScalar("SELECT COUNT(*) FROM MessageRecipients WHERE MessageId=@MessageId",
                CommandType.Text, new SqlParameter("@MessageId", Jobs.DBJobDetail_Read(job.JobId).ReportMessageId))));
        }

        [Fact]
        public void PersonalizedSmsFromSpreadsheetGetsEachRowsName()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] numbers = { Msisdn(), Msisdn() };
            // A header row and then one row per recipient, written into columns A and B of Sheet1.
            string file = Xlsx(new[] { "Name", "Phone" }, new[] { "Ada", numbers[0] }, new[] { "Linus", numbers[1] });
            DBJob job = Run(EDbJobType.SendSMS, Sms("Hi {Name} " + tag, d =>
            {
                // IsPersonalized makes the {Name} placeholder take each row's Name column.
                d.IsPersonalized = true;
                d.RecipientFromFilePath = file;
                d.RecipientFromFileDefiner = new OleDbFileDefiner { FileFullPath = file, IsFirstRowHeader = true, TableName = "Sheet1" };
                // Only the phone column is mapped; the value for {Name} is expected to come from
                // the row's own Name header.
                d.RecipientFromFileMap = new AddressListRecipientImportMap { MobilePhoneMapValue = "Phone" };
            }));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            // The order key puts Ada's line first, so the comparison holds whatever order the log
            // shows.
            Assert.Equal(new[] { numbers[0] + " Hi Ada " + tag, numbers[1] + " Hi Linus " + tag }, Submitted(numbers).OrderBy(s => s == numbers[0] + " Hi Ada " + tag ? 0 : 1));
        }

        [Fact]
        public void CustomizedRecipientsEachGetTheirOwnText()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] numbers = { Msisdn(), Msisdn() };
            // The job text "unused" is expected never to be sent, because each customized
            // recipient carries its own Content. The leading "+" on the first address must be
            // stripped, since Submitted matches log numbers without it.
            DBJob job = Run(EDbJobType.SendSMS, Sms("unused", d => d.RecipientFromInputCustomized = new CustomizedRecipientCollection
            {
                new CustomizedRecipient { Address = "+" + numbers[0], Content = "first " + tag },
                new CustomizedRecipient { Address = numbers[1], Content = "second " + tag },
            }));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            Assert.Equal(new[] { numbers[0] + " first " + tag, numbers[1] + " second " + tag }, Submitted(numbers).OrderBy(s => s.StartsWith(numbers[0]) ? 0 : 1));
        }

        [Fact]
        public void SmsToAListGoesToItsRecipientsWithTheirNames()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] numbers = { Msisdn(), Msisdn() };
            // A new list per test keeps recipients from other runs out of the job.
            AddressList list = NewList();
            AddRecipient(list.ListId, "Grace", numbers[0]);
            AddRecipient(list.ListId, "Alan", numbers[1]);
            // With a list as the source, the names come from the stored recipients, so {Name}
            // becomes Grace and Alan.
            DBJob job = Run(EDbJobType.SendSMS, Sms("Dear {Name} " + tag, d => { d.IsPersonalized = true; d.RecipientFromList.Add(list.ListId); }));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            Assert.Equal(new[] { numbers[0] + " Dear Grace " + tag, numbers[1] + " Dear Alan " + tag }, Submitted(numbers).OrderBy(s => s.StartsWith(numbers[0]) ? 0 : 1));
        }

        [Fact]
        public void SpreadsheetImportPutsItsRowsIntoTheList()
        {
            string[] numbers = { Msisdn(), Msisdn() };
            // The headers "Ad" and "Telefon" are passed to Import as the name and phone columns.
            string file = Xlsx(new[] { "Ad", "Telefon" }, new[] { "Ada", numbers[0] }, new[] { "Linus", numbers[1] });
            AddressList list = NewList();
            DBJob job = Run(EDbJobType.ImportAddressList, Import(list.ListId, file, "Sheet1", true, "Ad", "Telefon"));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            // Recipients returns "Name phone" strings sorted, so "Ada ..." comes before "Linus
            // ...".
            Assert.Equal(new[] { "Ada " + numbers[0], "Linus " + numbers[1] }, Recipients(list.ListId));
            // ActiveRecipientCount is expected to be refreshed by the import itself.
            Assert.Equal(2, MainSystem.Context.AddressListManager.AddressList_Read(list.ListId).ActiveRecipientCount);
        }

        [Fact]
        public void AFailedImportLeavesItsListUnlocked()
        {
            string file = Xlsx(new[] { "Ad", "Telefon" }, new[] { "Ada", Msisdn() });
            AddressList list = NewList();
            // "Cep" names no column of the sheet, so the import fails; the list's ImportLock must
            // still be cleared afterwards.
            DBJob job = Run(EDbJobType.ImportAddressList, Import(list.ListId, file, "Sheet1", true, "Ad", "Cep"));

            Assert.Equal(EDbJobStatus.Error, job.JobStatus);
            Assert.False(MainSystem.Context.AddressListManager.AddressList_Read(list.ListId).ImportLock);
        }

        [Fact]
        public void AJobQueueWorkerOutlivesAnActionThatThrows()
        {
            // A queue used on its own, outside the commander.
            TorvonixProducerConsumerQueue queue = new TorvonixProducerConsumerQueue();
            queue.Start(1, 1);
            bool ran = false;
            // The first action throws, and the worker must go on taking items.
            queue.EnqueueAction(() => throw new InvalidOperationException());

            // The second enqueue runs on a task with a five-second limit, so an enqueue that
            // blocks fails the assertion instead of hanging the test.
            Assert.True(System.Threading.Tasks.Task.Run(() => queue.EnqueueAction(() => ran = true)).Wait(5000));
            // ran becomes true only if a worker takes the second action after the first one has
            // thrown.
            Assert.True(SpinWait.SpinUntil(() => ran, 5000));
            queue.Shutdown(waitForWorkers: true);
        }

        [Fact]
        public void CsvImportPutsItsRowsIntoTheList()
        {
            string[] numbers = { Msisdn(), Msisdn() };
            string file = Path.Combine(Path.GetTempPath(), "dbjob-" + Guid.NewGuid().ToString("N") + ".csv");
            // Semicolon-separated rows with "\n" endings and a header line.
            File.WriteAllText(file, "Ad;Telefon\nAda;" + numbers[0] + "\nLinus;" + numbers[1] + "\n");
            // The job is mapped by the names the field list offers.
            Assert.Equal(new[] { "Ad", "Telefon" }, OleDbProvider.GetFieldNames(new OleDbFileDefiner { FileFullPath = file, IsFirstRowHeader = true }, CsvTable));
            // an upper-case ending is read the same way
            string upper = Path.Combine(Path.GetTempPath(), "dbjob-" + Guid.NewGuid().ToString("N") + ".CSV");
            // Only a header is needed here; the check is that ".CSV" gives the same field names as
            // ".csv".
            File.WriteAllText(upper, "Ad;Telefon\n");
            Assert.Equal(new[] { "Ad", "Telefon" }, OleDbProvider.GetFieldNames(new OleDbFileDefiner { FileFullPath = upper, IsFirstRowHeader = true }, CsvTable));
            AddressList list = NewList();
            DBJob job = Run(EDbJobType.ImportAddressList, Import(list.ListId, file, CsvTable, true, "Ad", "Telefon"));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            Assert.Equal(new[] { "Ada " + numbers[0], "Linus " + numbers[1] }, Recipients(list.ListId));
        }

        [Fact]
        public void ConsentActivationSetsTheListRecipientsConsent()
        {
            AddressList list = NewList();
            AddRecipient(list.ListId, "Grace", Msisdn());
            AddRecipient(list.ListId, "Alan", Msisdn());
            // Subject carries the consent source by its enum name, here "EMAIL"; Text is the job
            // text.
            DBJobDetail detail = new DBJobDetail { PermissionStatus = EPermissionStatus.Permitted, Subject = EPermissionSource.EMAIL.ToString(), Text = "consent" };
            detail.RecipientFromList.Add(list.ListId);
            DBJob job = Run(EDbJobType.ActivateAddressListPermissionStatus, detail);

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            Assert.All(AddressListRecipient.GetListByListId(list.ListId, Admin.UserId), r => Assert.Equal(EPermissionStatus.Permitted, r.PermissionStatus));
            // The count keeps Assert.All from passing on an empty list; both added recipients must
            // be there.
            Assert.Equal(2, AddressListRecipient.GetListByListId(list.ListId, Admin.UserId).Count);
        }

        [Fact]
        public void CompletedJobMailsTheUsersAdmin()
        {
            // The alert and contact settings of the shared admin user are written here and stay in
            // the database for later tests.
            UserSettingsProvider settings = MainSystem.Context.Users.SettingsProvider;
            UserSettingsAlert alert = settings.GetUserSettingsAlert(Admin.UserId);
            alert.UserId = Admin.UserId;
            // MessageSendAdmin switches on the mail that goes to the admin address when a message
            // job ends.
            alert.MessageSendAdmin = true;
            settings.UpdateUserSettingsAlert(alert);
            UserSettingsContact contact = settings.GetUserSettingsContact(Admin.UserId);
            contact.UserId = Admin.UserId;
            contact.AdminEmail = "jobs@example.com";
            // Only the admin contact fields are saved, through UpdateUserSettingsContactAdminInfo.
            settings.UpdateUserSettingsContactAdminInfo(contact);

            DBJob job = Run(EDbJobType.SendSMS, Sms("mailed", d => d.RecipientFromInput = Msisdn()));

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            // Polls the .eml files in the smtp folder until one holds the completion line for this
            // job id; mails from other jobs are skipped by that id.
            string mail = Tests.Wait.For(() => Directory.GetFiles(Path.Combine(stubs, "smtp"), "*.eml").Select(File.ReadAllText)
                .FirstOrDefault(m => m.Contains("Your job " + job.JobId + " (MessageSend) has completed.")));
            // X-Envelope-To shows the mail went to the AdminEmail set above.
            Assert.Contains("X-Envelope-To: <jobs@example.com>", mail);
            Assert.Contains("Message: " + Jobs.DBJobDetail_Read(job.JobId).ReportMessageId, mail);
        }

        [Fact]
        public void DraftJobRunsOnceWaitingAndItsKeywordsFollowItsMessage()
        {
            // The job is created as Draft, so the commander does not start it yet.
            DBJob job = Create(EDbJobStatus.Draft, EDbJobType.SendSMS, Sms("keywords", d => d.RecipientFromInput = Msisdn()));
            // Keywords are attached to the job while it is still a draft.
            Jobs.DBJobMessageKeywords_Update(job.JobId, new List<MessageKeywords> { new MessageKeywords { Key = "STOP", Reply = "bye" } });
            job.JobStatusDescription = "approved";
            // Moving the job to Wait and saving it is what hands it to the commander.
            job.JobStatus = EDbJobStatus.Wait;
            Jobs.DBJob_Update(job);

            Assert.Equal(EDbJobStatus.Completed, Wait(job.JobId).JobStatus);
            // Single() expects exactly one keyword under the message the job produced, carried
            // over from the job.
            MessageKeywords keyword = Jobs.DBJobMessageKeywords_ReadByMessageId(Jobs.DBJobDetail_Read(job.JobId).ReportMessageId).Single();
            Assert.Equal(("STOP", "bye"), (keyword.Key, keyword.Reply));
        }

        [Fact]
        public void DuplicateCheckFindsTheSameJobOnly()
        {
            string text = "same " + Guid.NewGuid().ToString("N");
            // A fixed number is fine here because nothing is sent; the job stays a draft.
            DBJobDetail detail = Sms(text, d => d.RecipientFromInput = "905320000001");
            DBJob job = Create(EDbJobStatus.Draft, EDbJobType.SendSMS, detail);

            // The same sender, text and number find the draft, while a different number gives 0.
            Assert.Equal(job.JobId, Jobs.CheckJobDuplicateId("SMSCENTER", text, 0, "905320000001", null, null));
            Assert.Equal(0, Jobs.CheckJobDuplicateId("SMSCENTER", text, 0, "905320000002", null, null));
        }

        [Fact]
        public void TcknInquiryOfAUserWithoutTcknServiceEndsTheQueryWithError()
        {
            // The one-second margin keeps this test's query inside the time window passed to
            // GetList below.
            DateTime from = DateTime.Now.AddSeconds(-1);
            // Two identity numbers separated by a line break; no SMS detail type is set.
            DBJob job = Run(EDbJobType.TcknInquiry, new DBJobDetail { RecipientFromInput = "12345678901\r\n10987654321" });

            // The job itself completes even though the user has no TCKN service; the failure is
            // recorded on the query instead.
            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            // The window starts just before the job was added, so the first row is taken to be
            // this test's query.
            DataRow query = MainSystem.Context.DbJobCommander.TcellSmartTcknQuery.GetList(Admin.UserId, (int)ETcellSmartTcknServiceType.SearchMsisdn, 1, 10, from, DateTime.Now.AddMinutes(1), out int total).Rows[0];
            // TotalCount counts both numbers, and QueryCategory records CompletedWithError.
            Assert.Equal((2, (int)ETcellSmartTcknQueryCategory.CompletedWithError), (Convert.ToInt32(query["TotalCount"]), Convert.ToInt32(query["QueryCategory"])));
            // The items keep the order in which the numbers were given.
            Assert.Equal(new[] { "12345678901", "10987654321" }, TcellSmartTcknQueryItem.GetListByQueryId(Convert.ToInt32(query["QueryId"])).Select(i => i.TCKN));
        }

        [Fact]
        public void ImportOfAFileThatIsNoSpreadsheetEndsInError()
        {
            string file = Path.Combine(Path.GetTempPath(), "notasheet-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // Plain text under an .xlsx name, so the spreadsheet reader cannot open it.
            File.WriteAllText(file, "Name;Phone\nAda;905320000000\n");
            DBJob job = Run(EDbJobType.ImportAddressList, new DBJobDetail
            {
                RecipientFromFilePath = file,
                RecipientFromFileDefiner = new OleDbFileDefiner { FileFullPath = file, IsFirstRowHeader = true, TableName = "Sheet1" },
                RecipientFromFileMap = new AddressListRecipientImportMap { MobilePhoneMapValue = "Phone" },
            });

            Assert.Equal(EDbJobStatus.Error, job.JobStatus);
            // The error status comes with a non-empty description of the failure.
            Assert.False(string.IsNullOrEmpty(job.JobStatusDescription));
        }

        /// <summary>
        /// "90532" followed by seven digits. Next(1000000, 9999999) returns 1000000 to 9999998, so
        /// 4821377 gives the 12-digit 905324821377.
        /// </summary>
        private static string Msisdn() => "90532" + random.Next(1000000, 9999999);

        /// <summary>The table name the CSV reader gives its one sheet.</summary>
        private const string CsvTable = "Table1";

        private static AddressList NewList()
        {
            // A Guid makes the list name unique; the list belongs to the system admin.
            return MainSystem.Context.AddressListManager.AddressList_Create(new AddressList { UserId = Admin.UserId, ListName = "jobs " + Guid.NewGuid().ToString("N"), CreateDate = DateTime.Now });
        }

        private static void AddRecipient(int listId, string name, string phone)
        {
            MainSystem.Context.AddressListManager.AddressListRecipient_Create(new AddressListRecipient { UserId = Admin.UserId, Name = name, MobilePhone = phone, CreateDate = DateTime.Now }, listId);
        }

        /// <summary>"Name MobilePhone" of the list's recipients, by name.</summary>
        private static string[] Recipients(int listId)
        {
            // Sorting by the whole "Name phone" string gives the rows in name order for the
            // assertions.
            return AddressListRecipient.GetListByListId(listId, Admin.UserId).Select(r => r.Name + " " + r.MobilePhone).OrderBy(r => r).ToArray();
        }

        private static DBJobDetail Import(int listId, string file, string table, bool header, string name, string phone)
        {
            // CreateNewAndUpdateIfExist adds new rows and updates recipients already on the list.
            DBJobDetail detail = new DBJobDetail
            {
                AddresslistImportType = EDbJobDetailImportType.CreateNewAndUpdateIfExist,
                RecipientFromFilePath = file,
                RecipientFromFileDefiner = new OleDbFileDefiner { FileFullPath = file, IsFirstRowHeader = header, TableName = table },
                RecipientFromFileMap = new AddressListRecipientImportMap { NameMapValue = name, MobilePhoneMapValue = phone },
            };
            // The target list goes into RecipientFromList, the same field SMS jobs use for lists.
            detail.RecipientFromList.Add(listId);
            return detail;
        }

        private static DBJobDetail Sms(string text, Action<DBJobDetail> recipients)
        {
            // The message is valid from now for one hour. "SMSCENTER" is the sender the duplicate
            // check looks up.
            DBJobDetail detail = new DBJobDetail
            {
                JobDetailType = EDbJobDetailType.MSG_SMS, FromName = "SMSCENTER", Text = text,
                SendDate = DateTime.Now, ExpireDate = DateTime.Now.AddHours(1)
            };
            // The callback sets the recipient source, so each test chooses typed input, a file, a
            // list or customized recipients.
            recipients(detail);
            return detail;
        }

        /// <summary>Creates the job as a front end does and waits until the commander has ended it.</summary>
        private static DBJob Run(EDbJobType type, DBJobDetail detail)
        {
            // Wait status lets the commander pick the job up straight away.
            return Wait(Create(EDbJobStatus.Wait, type, detail).JobId);
        }

        private static DBJob Create(EDbJobStatus status, EDbJobType type, DBJobDetail detail)
        {
            // AddJobToCommanderList stores the job and its detail and returns the stored job,
            // whose JobId the callers use.
            return Jobs.AddJobToCommanderList(new DBJob
            {
                UserId = Admin.UserId, JobType = type, JobStatus = status, Priority = MessagePriority.Normal,
                UserIp = "127.0.0.1", UtilName = "DbJobTests"
            }, detail);
        }

        private static DBJob Wait(int jobId)
        {
            // Wait.For gets null until the job reaches Completed or Error. If it still ends with
            // null, the job is read once more, so the caller's status assertion reports the status
            // the job was left in.
            return Tests.Wait.For(() =>
            {
                DBJob read = Jobs.DBJob_Read(jobId);
                return read.JobStatus == EDbJobStatus.Completed || read.JobStatus == EDbJobStatus.Error ? read : null;
            }) ?? Jobs.DBJob_Read(jobId);
        }

        /// <summary>"number text" of each part the SMPP stand-in was given for the numbers.</summary>
        private static string[] Submitted(string[] numbers)
        {
            string log = Path.Combine(stubs, "smpp", "submitted.log");
            // The log is tab-separated, with field 3 the destination number and field 7 the text,
            // joined as "number text"; lines for other numbers are skipped. Polling stops once
            // there is a line for every number, though a message split into parts can give more.
            // If nothing arrives, an empty array makes the caller's assertion fail while showing
            // the lines it expected.
            return Tests.Wait.For(() =>
            {
                string[] lines = File.Exists(log) ? File.ReadAllLines(log).Select(l => l.Split('\t')).Where(f => numbers.Contains(f[3]))
                    .Select(f => f[3] + " " + f[7]).ToArray() : new string[0];
                return lines.Length >= numbers.Length ? lines : null;
            }) ?? new string[0];
        }

        /// <summary>A one-sheet workbook ("Sheet1") of inline strings.</summary>
        internal static string Xlsx(params string[][] rows)
        {
            // A fresh Guid name in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), "dbjob-" + Guid.NewGuid().ToString("N") + ".xlsx");
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rels = "http://schemas.openxmlformats.org/package/2006/relationships";
            const string docRels = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // Row i gets r="i+1" and cell j gets column letter 'A'+j, so the second cell of the
            // first row is B1. Letters only run to Z, and values go into the XML unescaped, so
            // they must not contain '<' or '&'.
            string sheet = string.Concat(rows.Select((r, i) => "<row r=\"" + (i + 1) + "\">"
                + string.Concat(r.Select((v, j) => "<c r=\"" + (char)('A' + j) + (i + 1) + "\" t=\"inlineStr\"><is><t>" + v + "</t></is></c>")) + "</row>"));
            // Disposing the archive at the end of the using block writes the central directory
            // before the path is returned.
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                Action<string, string> add = (name, xml) =>
                {
                    // Entries are written as UTF-8 with no byte-order mark.
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(xml);
                };
                // Content types: defaults for .rels and .xml parts, plus overrides for the
                // workbook and its one sheet.
                add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                // The package relationship points at xl/workbook.xml as the main document.
                add("_rels/.rels", "<Relationships xmlns=\"" + rels + "\"><Relationship Id=\"rId1\" Type=\"" + docRels + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                // The sheet is named "Sheet1", which is the TableName the tests pass.
                add("xl/workbook.xml", "<workbook xmlns=\"" + main + "\" xmlns:r=\"" + docRels + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                // Workbook relationship rId1 leads to the worksheet part.
                add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + rels + "\"><Relationship Id=\"rId1\" Type=\"" + docRels + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                add("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + main + "\"><sheetData>" + sheet + "</sheetData></worksheet>");
            }
            return file;
        }
    }
}
