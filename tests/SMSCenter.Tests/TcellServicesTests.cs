/*
 * Runs the program's operator service features against the stub servers: identity-number (TCKN)
 * queries and checks, location SMS campaigns, voice projects, interactive messages and mobile-info
 * surveys. Each test makes a new user with NewUser and stores that user's service settings. It
 * then either queues a job through Create and polls it with Run until the job completes or fails,
 * or calls the feature's helper directly. Results are read back through the helpers, through Query
 * for the query tables, or with raw SQL through Column. Tckn makes identity numbers with valid
 * check digits, and the expected phone numbers are built from their middle digits.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using CMFNET.TurkcellLibrary.VoiceMessage;
using SMSCenter.DatabaseBlock;
using SMSCenter.DBJob.InteractiveMessage;
using SMSCenter.DBJob.VoiceMessage;
using SMSCenter.DbJobCommander;
using SMSCenter.DbJobCommander.DbJobEnums;
using SMSCenter.DbJobCommander.TcellServices.Location;
using SMSCenter.DbJobCommander.TcellServices.MobileInfo;
using SMSCenter.DbJobCommander.TcellServices.SmartCapabilities;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Address;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    using DBJob = SMSCenter.DbJobCommander.DBJob;

    /// <summary>
    /// The Turkcell and Türk Telekom service jobs of the started program against their stand-ins
    /// (stubs/Services/TcellServer.cs, TelekomServer.cs): TCKN queries, location SMS, voice projects,
    /// interactive SIM messages and mobile-info surveys.
    /// </summary>
    [Collection("system")]
    public class TcellServicesTests
    {
        private static readonly Random random = new Random();
        private static DBJobProvider Jobs => MainSystem.Context.DbJobCommander.DBJobProvider;
        private static UserSettingsProvider Settings => MainSystem.Context.Users.SettingsProvider;

        public TcellServicesTests(SystemFixture system)
        {
        }

        [Fact]
        public void TcknInquiryOfATurkcellUserGetsEachKnownTcknsNumbers()
        {
            User user = NewUser(EGatewayOperator.TURKCELL);
            // The settings update is expected to return 1 for this new user's smart-capabilities
            // record.
            Assert.Equal(1, Settings.UpdateTcellSmartCapabilities(new UserSettingsTcell { UserId = user.UserId, SmartCapabilities_IsActive = true,
                SmartCapabilities_UserId = "sp" + user.UserId, SmartCapabilities_Password = "secret", SmartCapabilities_VariantId = "v1" }));
            // unknown keeps the first ten digits and adds one to the last digit, wrapping 9 to 0:
            // ...7 becomes ...8. This leaves its final check digit wrong.
            string known = Tckn(), unknown = known.Substring(0, 10) + (char)('0' + (known[10] - '0' + 1) % 10);

            // The two numbers are given on separate lines. The query expects one success and one
            // failure.
            TcellSmartTcknQueryItem[] items = Query(Run(user, EDbJobType.TcknInquiry, new DBJobDetail { RecipientFromInput = known + "\r\n" + unknown }),
                ETcellSmartTcknServiceType.SearchMsisdn, 1, 1);
            // Expected numbers are "9053" and "9054" followed by TCKN digits 3 to 10, with the
            // first one also as ResultCode. For 12345678901 that is "905345678901,905445678901".
            Assert.Equal((0, "9053" + known.Substring(3, 8) + ",9054" + known.Substring(3, 8), long.Parse("9053" + known.Substring(3, 8))),
                (items[0].ErrorCode, items[0].MSISDN, items[0].ResultCode));
            // A missing MSISDN is treated as "" so the tuple can be compared.
            Assert.Equal((102, "TCKN not found", ""), (items[1].ErrorCode, items[1].ErrorDescription, items[1].MSISDN ?? ""));
        }

        [Fact]
        public void TcknInquiryOfATelekomUserGetsEachKnownTcknsNumbers()
        {
            User user = NewUser(EGatewayOperator.TURKTELEKOM);
            // This operator's query needs only a username setting.
            Settings.UpdateTcellSmartCapabilitiesTelvirix(new UserSettingsTcell { UserId = user.UserId, SmartCapabilities_Telvirix_Username = "client" + user.UserId });
            string known = Tckn(), unknown = known.Substring(0, 10) + (char)('0' + (known[10] - '0' + 1) % 10);

            // The input is comma-separated. Both items count as successes, including the one with
            // no number.
            TcellSmartTcknQueryItem[] items = Query(Run(user, EDbJobType.TcknInquiry, new DBJobDetail { RecipientFromInput = known + "," + unknown }),
                ETcellSmartTcknServiceType.SearchMsisdn, 2, 0);
            Assert.Equal((0, "9053" + known.Substring(3, 8) + ",9054" + known.Substring(3, 8)), (items[0].ErrorCode, items[0].MSISDN));
            // the service's "no number" fault is an empty answer
            Assert.Equal((0, ""), (items[1].ErrorCode, items[1].MSISDN));
            // The no-number item has its explanation in ErrorDescription, with ErrorCode still 0.
            Assert.StartsWith("No Msisdn found ", items[1].ErrorDescription);
        }

        [Fact]
        public void TcknConfirmOfATurkcellUserTellsWhichNumbersBelongToTheirTckn()
        {
            User user = NewUser(EGatewayOperator.TURKCELL);
            Settings.UpdateTcellSmartCapabilities(new UserSettingsTcell { UserId = user.UserId, SmartCapabilities_IsActive = true,
                SmartCapabilities_UserId = "sp" + user.UserId, SmartCapabilities_Password = "secret", SmartCapabilities_VariantId = "v1" });
            string tckn = Tckn();
            // The sheet pairs the TCKN first with its own "9054" number and then with an unrelated
            // number.
            string file = DbJobTests.Xlsx(new[] { "TCKN", "Phone" }, new[] { tckn, "9054" + tckn.Substring(3, 8) }, new[] { tckn, "905559998877" });

            TcellSmartTcknQueryItem[] items = Query(Run(user, EDbJobType.TcknConfirm, new DBJobDetail
            {
                RecipientFromFilePath = file,
                RecipientFromFileDefiner = new OleDbFileDefiner { FileFullPath = file, IsFirstRowHeader = true, TableName = "Sheet1" },
                RecipientFromFileMap = new AddressListRecipientImportMap { TcKimlikMapValue = "TCKN", MobilePhoneMapValue = "Phone" },
            }), ETcellSmartTcknServiceType.ConfirmMsisdn, 2, 0);
            // ResultCode 1 marks the number that belongs to the TCKN and 0 the one that doesn't;
            // both have ErrorCode 0.
            Assert.Equal(new[] { (0, 1L), (0, 0L) }, items.Select(i => (i.ErrorCode, i.ResultCode)));
        }

        [Fact]
        public void LocationSmsCampaignIsRegisteredWithTheUploadedNumbers()
        {
            User user = NewUser(EGatewayOperator.TURKCELL);
            UserSettingsTcellLocationSms lbs = new UserSettingsTcellLocationSms { UserId = user.UserId, LbsUser = "lbs", LbsPassword = "lp",
                ServiceUser = "su", ServicePassword = "sp", ProductId = "p1", ShortCode = "4545", VariantId = "v1" };
            Settings.UpdateUserSettingsTcellLocationSms(lbs);
            LocationSmsHelper helper = MainSystem.Context.DbJobCommander.LocationSms;
            // The indoor areas are fetched from the service and later attached to the campaign.
            List<LocationSmsArea> indoor = helper.getLocations(new LocationSmsMap { AreaType = ELocationSmsAreaType.IndoorArea }, lbs).AreaList;
            Assert.NotEmpty(indoor);
            // Every area returned for this area type has AreaType "1".
            Assert.All(indoor, a => Assert.Equal("1", a.AreaType));

            // The campaign is built in steps: created, areas stored, then sender, type and a date
            // range from tomorrow to the day after saved with an update.
            LocationSmsMap campaign = helper.Message_Create(new LocationSmsMap { UserId = user.UserId });
            campaign.AreaList = indoor;
            helper.InsertArea(campaign);
            campaign.SenderName = "SENDER"; campaign.CampaignType = ELocationSmsCampaignType.TLC;
            campaign.StartDate = DateTime.Today.AddDays(1); campaign.StopDate = DateTime.Today.AddDays(2);
            helper.Message_Update(campaign);
            // The job is made as Draft and its detail is passed to CreateLocationSms directly,
            // unlike Run, which queues Wait jobs. The input mixes comma, semicolon and line-break
            // separators, several number prefixes, a short value and a repeat.
            DBJob job = Create(user, EDbJobStatus.Draft, EDbJobType.LocationSms, new DBJobDetail
            {
                LocationSmsId = campaign.MessageId, Text = "Hos geldiniz", RecipientFromInput = "05321110001,905321110002;+905321110003\r\n12345,05321110001"
            });

            LocationSmsMap registered = helper.CreateLocationSms(Jobs.DBJob_Read(job.JobId));

            // Three numbers remain after the input is cleaned: 12345 and the repeated 05321110001
            // drop out. A null ErrorCode is treated as "".
            Assert.Equal(("", "3"), (registered.ErrorCode ?? "", registered.MsisdnCount));
            LocationSmsMap stored = helper.Message_Read(campaign.MessageId);
            Assert.Equal((registered.CampaignId, "3", "Hos geldiniz"), (stored.CampaignId, stored.MsisdnCount, stored.SmsText));
            // Numbers are stored as ten digits with the 0, 90 or +90 prefix removed.
            Assert.Equal(new[] { "5321110001", "5321110002", "5321110003" }, Column("SELECT Recipient FROM TcellLocationSmsRecipients WHERE MsisdnListId=@Id ORDER BY Recipient", stored.MsisdnListId));
            // The registration's session id is copied onto the stored record so the read call can
            // be made with it.
            stored.SessionId = registered.SessionId;
            LocationSmsMap read = helper.readLocationSms(stored, lbs);
            Assert.Equal(("Hos geldiniz", "3"), (read.SmsText, read.MaxMsisdnCount));
            // The service returns the areas in the order they were attached.
            Assert.Equal(indoor.Select(a => a.AreaName), read.AreaList.Select(a => a.AreaName));
            // a campaign the service doesn't know: its error is kept
            Assert.Equal("-1448", helper.readLocationSms(new LocationSmsMap { SessionId = registered.SessionId, CampaignId = "LS0" }, lbs).ErrorCode);
        }

        [Fact]
        public void VoiceMessageJobAddsItsNumbersToTheProject()
        {
            User user = NewUser(EGatewayOperator.TURKCELL);
            string login = "voice" + user.UserId;
            Settings.UpdateVoiceMessage(new UserSettingsTcell { UserId = user.UserId, VoiceMessage_UserName = login, VoiceMessage_Password = login, VoiceMessage_IsActive = true });
            string sound = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N") + ".wav");
            // An eight-byte file serves as the project's sound content.
            File.WriteAllBytes(sound, new byte[] { 82, 73, 70, 70, 1, 2, 3, 4 });
            ClsTcellVoiceMessage project = new ClsTcellVoiceMessage { Name = "project", Method = 1, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(3),
                StartHour = TimeSpan.FromHours(10), EndHour = TimeSpan.FromHours(20), ForbiddenDays = "", RetryCount = 1, RetryMinute = 5, ContentPath = sound };
            // The project is created on the service with no numbers, and Result 0 is taken as
            // success.
            VoiceMessageResult created = Jobs.VoiceMessageHelper.CreateProject(project, new List<string>(), login, login);
            Assert.Equal(0, created.Result);
            // A local project row points at the service's project id. The same batch returns the
            // new local id, which the job refers to.
            int projectId = Convert.ToInt32(MainSystem.Context.Databases.System.ExecuteScalar(
                "INSERT INTO TcellVoiceMessage (TurkcellId, Name, Method) VALUES (@TurkcellId, 'project', 1); SELECT LAST_INSERT_ID();",
                CommandType.Text, new SqlParameter("@TurkcellId", created.ProjectId)));

            // "123" is dropped. The two remaining numbers come from different prefixes and end up
            // as the same 11-digit form beginning with 0.
            DBJob job = Run(user, EDbJobType.SendVoiceMessage, new DBJobDetail { VoiceProjectId = projectId, RecipientFromInput = "905321110001,5321110002;123" });

            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            Assert.Equal(new[] { "05321110001", "05321110002" }, Column("SELECT MSISDN FROM TcellVoiceMessageRecipient WHERE ProjectId=@Id ORDER BY MSISDN", projectId));
            // The service's list for the project holds the same two numbers the local table does.
            Assert.Equal(new[] { "05321110001", "05321110002" }, Jobs.VoiceMessageHelper.ListMsisdn(created.ProjectId, "", login, login).MsisdnList);
        }

        [Fact]
        public void InteractiveMessageIsSentToEachRecipient()
        {
            User user = NewUser(EGatewayOperator.TURKCELL);
            InteractiveMessageHelper helper = MainSystem.Context.DbJobCommander.InteractiveMessage;
            int id = helper.Message_Create(new TcellInteractive { UserId = user.UserId, MessageStatus = InteractiveMessageHelper.InteractiveMessageStatus.Draft });
            // There are three pages: a text display, a numeric input of 1 to 3 characters, and an
            // SMS answer.
            helper.Page_Create(new TcellInteractiveDetail { InteractiveMessageId = id, PageMap = new InteractiveMessagePageMap { PopupType = InteractiveMessageHelper.EDbJobPopupPage.ShowText, ViewText = "Anket" } });
            helper.Page_Create(new TcellInteractiveDetail { InteractiveMessageId = id, PageMap = new InteractiveMessagePageMap { PopupType = InteractiveMessageHelper.EDbJobPopupPage.InputText, ViewText = "Yasiniz?", InputTextType = "0", InputTextMinChar = "1", InputTextMaxChar = "3" } });
            helper.Page_Create(new TcellInteractiveDetail { InteractiveMessageId = id, PageMap = new InteractiveMessagePageMap { PopupType = InteractiveMessageHelper.EDbJobPopupPage.SmsAnswer, ViewText = "ANKET", CallNumber = "(4848)" } });
            // 5321110001 and 05321110001 are one number in two forms, so only two recipients are
            // expected.
            DBJob job = Create(user, EDbJobStatus.Draft, EDbJobType.SendPopupMessage, new DBJobDetail
            {
                InteractiveMessageId = id, RecipientType = EDbJobDetailRecipientType.RecipientFromInput, RecipientFromInput = "5321110001;905321110002;05321110001"
            });

            helper.createInteractiveMessage(job.JobId);

            // After sending, the message is expected to have method 3, status Sent and service
            // status code "0".
            Assert.Equal((3, InteractiveMessageHelper.InteractiveMessageStatus.Sent, "0"), (helper.Message_Read(id).TcellMetod, helper.Message_Read(id).MessageStatus, helper.Message_Read(id).TcellStatusCode));
            List<TcellInteractiveRecipients> recipients = helper.Recipient_ReadList(id);
            // Recipients are stored as ten digits, and each one is marked SENT.
            Assert.Equal(new[] { ("5321110001", "SENT"), ("5321110002", "SENT") }, recipients.Select(r => (r.FixedNumber, r.MessageStatus)));
            Assert.All(recipients, r => Assert.StartsWith("TX", r.TransactionId));
        }

        [Fact]
        public void SurveyWithPagesAndAnswersReadsBackWithItsCharts()
        {
            User user = NewUser(EGatewayOperator.TURKCELL);
            MobileInfoHelper helper = MainSystem.Context.DbJobCommander.MobileInfo;
            // The survey has two interactive pages: one with Evet/Hayir radio items and one with a
            // 1-5 rating item.
            TcellMobileInfo info = helper.MobileInfo_Create(new TcellMobileInfo { UserId = user.UserId, InfoTitle = "Memnuniyet", MessageText = "Anketimize katilin", CreateDate = DateTime.Now });
            TcellMobileInfoPage choice = helper.MobileInfoPage_Create(new TcellMobileInfoPage { InfoId = info.InfoId, EContentType = EPageContentType.Interactive, Header = "Memnun musunuz?", ContentOrder = 1 });
            TcellMobileInfoPage rating = helper.MobileInfoPage_Create(new TcellMobileInfoPage { InfoId = info.InfoId, EContentType = EPageContentType.Interactive, Header = "Puaniniz", ContentOrder = 2 });
            TcellMobileInfoPageItem yes = helper.MobileInfoPageItem_Create(new TcellMobileInfoPageItem { PageId = choice.PageId, ItemType = (byte)EContentItemType.Radio, ItemContent = "Evet", ItemOrder = 1 });
            TcellMobileInfoPageItem no = helper.MobileInfoPageItem_Create(new TcellMobileInfoPageItem { PageId = choice.PageId, ItemType = (byte)EContentItemType.Radio, ItemContent = "Hayir", ItemOrder = 2 });
            TcellMobileInfoPageItem stars = helper.MobileInfoPageItem_Create(new TcellMobileInfoPageItem { PageId = rating.PageId, ItemType = (byte)EContentItemType.Rating, ItemContent = "1-5" });
            string[] numbers = { "5321110001", "5321110002", "5321110003" };
            // The second number first posts a rating of "1", which a later answer replaces with
            // "4".
            string[] choices = { "yes", "no", "yes" }, ratings = { "5", "4", "5" };
            for (int i = 0; i < numbers.Length; i++)
            {
                TcellMobileInfoPost post = helper.MobileInfoPost_Create(new TcellMobileInfoPost { InfoId = info.InfoId, UserId = user.UserId, Msisdn = numbers[i], SendDate = DateTime.Now });
                foreach (TcellMobileInfoPageItem item in new[] { yes, no })
                {
                    // An item is checked when it matches the answer. For "no", the yes item gets
                    // Unchecked and the no item gets Checked.
                    bool chosen = (item == yes) == (choices[i] == "yes");
                    helper.MobileInfoPostItem_Upsert(new TcellMobileInfoPostItem { PostId = post.PostId, UserId = user.UserId, InfoId = info.InfoId, PageId = choice.PageId,
                        PageItemId = item.PageItemId, Msisdn = numbers[i], PostValue = (byte)(chosen ? EPostItemResultValue.Checked : EPostItemResultValue.Unchecked), PostDate = DateTime.Now });
                }
                // Each number posts a rating text on the rating page; index 1 posts "1" at this
                // point.
                helper.MobileInfoPostItem_Upsert(new TcellMobileInfoPostItem { PostId = post.PostId, UserId = user.UserId, InfoId = info.InfoId, PageId = rating.PageId,
                    PageItemId = stars.PageItemId, Msisdn = numbers[i], PostText = i == 1 ? "1" : ratings[i], PostValue = (byte)EPostItemResultValue.Default, PostDate = DateTime.Now });
            }
            // a second answer of the same number replaces its first
            helper.MobileInfoPostItem_Upsert(new TcellMobileInfoPostItem { UserId = user.UserId, InfoId = info.InfoId, PageId = rating.PageId, PageItemId = stars.PageItemId,
                Msisdn = numbers[1], PostText = "4", PostValue = (byte)EPostItemResultValue.Default, PostDate = DateTime.Now });

            Assert.Equal("Memnuniyet", helper.MobileInfo_Read(info.InfoId).InfoTitle);
            Assert.Equal(new[] { "Memnun musunuz?:Evet,Hayir", "Puaniniz:1-5" },
                helper.MobileInfoPage_GetListByInfoId(info.InfoId).Select(p => p.Header + ":" + string.Join(",", p.PageItemList.Select(i => i.ItemContent))));
            // Two numbers chose Evet and one chose Hayir.
            Assert.Equal(new[] { ("Evet", 2), ("Hayir", 1) }, helper.GetAnswersChart(choice.PageId).Select(a => (a.Content, a.ItemCount)));
            // The replaced rating of "1" is not counted, leaving one 4 and two 5s.
            Assert.Equal(new[] { ("4", 1), ("5", 2) }, helper.GetAnswersRatingChart(rating.PageId).Select(a => (a.Content, a.ItemCount)));
            Assert.Equal(new[] { "5321110001 Evet", "5321110002 Hayir", "5321110003 Evet" },
                helper.GetAnswersFromContentOnlyOneSelect(choice.PageId).Select(a => a.Phone + " " + a.Answer).OrderBy(a => a));
            // The yes item was checked by two numbers and unchecked by one.
            Assert.Equal((2, 1), (helper.MobileInfoPageItem_ReadResultCount(yes.PageItemId).CheckedCount, helper.MobileInfoPageItem_ReadResultCount(yes.PageItemId).UncheckedCount));
            // Each of the three numbers made one post.
            Assert.Equal(3, helper.MobileInfoResult_Read(info.InfoId).PostedCount);
            // a full number's post is found for its completion date
            helper.MobileInfoPost_UpdatePostDate(info.InfoId, numbers[2], DateTime.Today);
            // The date set for the third number comes back as that post's CompleteDate.
            Assert.Equal(DateTime.Today, helper.MobileInfoPost_GetListByInfoId(info.InfoId).Single(p => p.Msisdn == numbers[2]).CompleteDate);
        }

        /// <summary>A TCKN with right check digits.</summary>
        private static string Tckn()
        {
            // The first digit is 1 to 9, so the number has no leading zero.
            int[] d = new int[11];
            d[0] = random.Next(1, 10);
            for (int i = 1; i < 9; i++) d[i] = random.Next(0, 10);
            // Digit 9 is seven times the sum of the digits at even indexes minus the sum at odd
            // indexes, taken mod 10. The +10 and second % keep it from going negative, because
            // C#'s % keeps the sign. For 1 followed by eight zeros, this gives 7.
            d[9] = (((d[0] + d[2] + d[4] + d[6] + d[8]) * 7 - (d[1] + d[3] + d[5] + d[7])) % 10 + 10) % 10;
            // Digit 10 is the sum of the first ten digits mod 10. Continuing the example, (1+7)%10
            // = 8, so the number is 10000000078.
            d[10] = d.Take(10).Sum() % 10;
            return string.Concat(d);
        }

        /// <summary>The items of the user's one query of that type, after checking its counts and that it completed.</summary>
        private static TcellSmartTcknQueryItem[] Query(DBJob job, ETcellSmartTcknServiceType type, int success, int fail)
        {
            Assert.Equal(EDbJobStatus.Completed, job.JobStatus);
            // The user's queries of this type from the last hour are listed, and the first row is
            // taken as the job's query, since a new user has only one.
            DataRow query = MainSystem.Context.DbJobCommander.TcellSmartTcknQuery.GetList(job.UserId, (int)type, 1, 10, DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(1), out int total).Rows[0];
            // The query must be Completed with the expected success and fail counts.
            Assert.Equal(((int)ETcellSmartTcknQueryCategory.Completed, success, fail),
                (Convert.ToInt32(query["QueryCategory"]), Convert.ToInt32(query["SuccessCount"]), Convert.ToInt32(query["FailCount"])));
            return TcellSmartTcknQueryItem.GetListByQueryId(Convert.ToInt32(query["QueryId"])).ToArray();
        }

        private static string[] Column(string sql, int id)
        {
            // Every statement passed in takes its single parameter as @Id, and the first column of
            // each row is returned as text.
            DataTable table = MainSystem.Context.Databases.System.ExecuteDataTable(sql, CommandType.Text, new[] { new SqlParameter("@Id", id) });
            return table.Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        /// <summary>A user of the seed reseller whose operator is the one given.</summary>
        private static User NewUser(EGatewayOperator gatewayOperator)
        {
            // The name is "tc", the UTC time as HHmmss and six random digits, so users made in the
            // same second still differ.
            string name = "tc" + DateTime.UtcNow.ToString("HHmmss") + random.Next(100000, 999999);
            User user = MainSystem.Context.Users.CreateUser(name, "secret1", 3501);
            user.Name = "Ada"; user.Surname = "Lovelace"; user.Email = name + "@example.com"; user.Telephone = "5321234567"; user.UserGroup = "F"; user.CountryCode = "tr";
            int userId = MainSystem.Context.Users.AddUser(user);
            Settings.UpdateOperatorName(userId, gatewayOperator);
            // The user is read back after the operator setting is stored.
            return MainSystem.Context.Users.GetUser(userId);
        }

        private static DBJob Run(User user, EDbJobType type, DBJobDetail detail)
        {
            // The job is queued as Wait and then polled.
            int jobId = Create(user, EDbJobStatus.Wait, type, detail).JobId;
            // Polling runs up to 120 times, 500 ms apart, which is about a minute. It stops early
            // on Completed or Error.
            for (int i = 0; i < 120; i++)
            {
                DBJob read = Jobs.DBJob_Read(jobId);
                if (read.JobStatus == EDbJobStatus.Completed || read.JobStatus == EDbJobStatus.Error) return read;
                Thread.Sleep(500);
            }
            // After the polls run out, the last state is returned whatever it is, and the caller's
            // status assertion decides the result.
            return Jobs.DBJob_Read(jobId);
        }

        private static DBJob Create(User user, EDbJobStatus status, EDbJobType type, DBJobDetail detail)
        {
            // Every job here uses normal priority, a loopback IP and this class's name as
            // UtilName.
            return Jobs.AddJobToCommanderList(new DBJob
            {
                UserId = user.UserId, JobType = type, JobStatus = status, Priority = MessagePriority.Normal, UserIp = "127.0.0.1", UtilName = "TcellServicesTests"
            }, detail);
        }
    }
}
