/*
 * Tests the schedule manager from start to end. Each test saves a schedule through Run, which
 * creates it, forces one CheckScheduleMessages pass and reads it back. The test then checks the
 * messages that pass made, found through Made, and where a delivery is checked, through Sent.
 * Recipients come from address lists built by NewList and NewRecipient, or from a CSV file, and
 * message recipients are read straight from the MessageRecipients table. The send hours are 22 and
 * 23, so tests branch on the current hour. Sent pulls a message's send date to now and polls the
 * SMPP log under the stubs folder.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SMSCenter.DatabaseBlock;
using SMSCenter.Gateway.Messages;
using SMSCenter.Gateway.MessageTypes;
using SMSCenter.SystemClasses.Address;
using SMSCenter.SystemClasses.Schedule;
using SMSCenter.Users;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Schedules saved through the started program's ScheduleManager and run by its own tick
    /// (CheckScheduleMessages, which its 60-second timer calls). A schedule sends at whole hours later
    /// today, so each test moves the made message's send date to now to see the SMPP stand-in get it. The send hours
    /// are 22 and 23: at 23:00 and later no send hour is left today, and the schedule makes no message.
    /// </summary>
    [Collection("system")]
    public class ScheduleTests
    {
        /// <summary>
        /// The stubs folder is under TMPDIR, or /tmp when TMPDIR is unset; Sent reads
        /// smpp/submitted.log below it.
        /// </summary>
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs");
        private static readonly Random random = new Random();
        private static ScheduleManager Schedules => MainSystem.Context.ScheduleManager;
        private static AddressListManager Lists => MainSystem.Context.AddressListManager;
        private static User Admin => MainSystem.Context.Authorize.SystemAdminUser;
        /// <summary>
        /// The NextProcessDate expected after a daily run is one minute past local midnight
        /// tomorrow: a run at 14:05 on the 10th expects 00:01 on the 11th, even when no hour was
        /// left today.
        /// </summary>
        private static DateTime Tomorrow0001 => DateTime.Today.AddDays(1).AddMinutes(1);

        /// <summary>
        /// The fixture parameter lets xUnit hand the collection's shared SystemFixture to this
        /// class; nothing else is done with it.
        /// </summary>
        public ScheduleTests(SystemFixture system)
        {
        }

        [Fact]
        public void DailyScheduleToAListMakesAMessagePerHourLeftTodayAndMovesToTomorrow()
        {
            // The Guid suffix makes the text unique, so the sent-text assertion can't match a
            // message made by another schedule.
            string text = "daily " + Guid.NewGuid().ToString("N");
            AddressList list = NewList();
            string[] numbers = { Msisdn(), Msisdn() };
            // DateTime.MinValue leaves the birthdate unset, since a CustomDate schedule doesn't
            // look at it.
            foreach (string n in numbers) NewRecipient(list.ListId, "Ada", n, DateTime.MinValue);
            // The hour is read before the tick, so the expected send hours match what the tick
            // saw, unless the clock crosses an hour while the test runs.
            int hour = DateTime.Now.Hour;
            // a due schedule of a type the manager doesn't send holds up no other
            Run(EScheduleType.CustomDate, "mail " + text, s => s.MessageType = MessageType.email);
            // This list schedule runs after the due email schedule above, so the same tick has to
            // get past that one to make these messages.
            ScheduleMessage schedule = Run(EScheduleType.CustomDate, text, s => { s.RecipientFromList.Add(list.ListId); s.HoursOfDay = new List<int> { 22, 23 }; });

            Message[] messages = Made(schedule);
            // Expected send dates are today's 22:00 and 23:00 local times that are still later
            // than now, converted to UTC. At 21:30 both are expected, at 22:10 only 23:00, and at
            // 23:05 none, which makes an empty sequence.
            Assert.Equal(new[] { 22, 23 }.Where(h => h > hour).Select(h => DateTime.Today.AddHours(h).ToUniversalTime()), messages.Select(m => m.SendDate));
            // Each message made carries both list recipients.
            Assert.All(messages, m => Assert.Equal(2, Recipients(m.MessageId).Length));
            Assert.Equal(Tomorrow0001, schedule.NextProcessDate);
            // messages[0] exists only before 23:00. Both lists are sorted because the log gives no
            // fixed order between numbers.
            if (hour < 23) Assert.Equal(numbers.Select(n => n + " " + text).OrderBy(s => s), Sent(messages[0], numbers).OrderBy(s => s));
        }

        [Fact]
        public void BirthdayScheduleSendsOnlyToTheRecipientBornToday()
        {
            // With 23 as the only send hour, a run during hour 23 has no later hour left today, so
            // no message is expected.
            bool late = DateTime.Now.Hour == 23;
            string text = "happy birthday " + Guid.NewGuid().ToString("N");
            AddressList list = NewList();
            string born = Msisdn(), notBorn = Msisdn();
            // This recipient's birthday is today. The next one is born a day later, so their
            // birthday is tomorrow: for example 14 March and 15 March.
            NewRecipient(list.ListId, "Ada", born, DateTime.Today.AddYears(-30));
            NewRecipient(list.ListId, "Bob", notBorn, DateTime.Today.AddYears(-30).AddDays(1));
            ScheduleMessage schedule = Run(EScheduleType.BirthDate, text, s => { s.RecipientFromList.Add(list.ListId); s.HoursOfDay = new List<int> { 23 }; });

            Message[] made = Made(schedule);
            Assert.Equal(Tomorrow0001, schedule.NextProcessDate);
            // The schedule moves to tomorrow either way; only the message count depends on the
            // hour.
            Assert.Equal(late ? 0 : 1, made.Length);
            if (late) return;
            Message message = made[0];
            Assert.Equal(new[] { born }, Recipients(message.MessageId));
            Assert.Equal(new[] { born + " " + text }, Sent(message, new[] { born }));
        }

        [Fact]
        public void CustomFieldDateScheduleSendsToTheRecipientWhoseDateIsToday()
        {
            bool late = DateTime.Now.Hour == 23;
            AddressList list = NewList();
            // The custom field holds each recipient's date. Its values below are written as
            // dd/MM/yyyy text.
            AddressListCustomField anniversary = Lists.AddressListCustomField_Create(new AddressListCustomField { ListId = list.ListId, FieldName = "Anniversary", FieldType = 3 });
            string today = Msisdn(), other = Msisdn();
            // The first date is today five years back and the second is a day earlier, so only the
            // first one falls on today's day and month.
            foreach (var r in new[] { Tuple.Create(today, DateTime.Today.AddYears(-5)), Tuple.Create(other, DateTime.Today.AddYears(-5).AddDays(-1)) })
            {
                AddressListRecipient recipient = NewRecipient(list.ListId, "Ada", r.Item1, DateTime.MinValue);
                // IdenticalId is set to the recipient's ListRecipientId, which ties this field
                // value to that recipient.
                Lists.AddressListRecipientCustomField_Create(new AddressListRecipientCustomField
                {
                    IdenticalId = recipient.ListRecipientId, CustomFieldId = anniversary.CustomFieldId, ListId = list.ListId, CustomFieldValue = r.Item2.ToString("dd/MM/yyyy")
                });
            }
            // The text is not unique here; only the recipients of the made message are checked.
            ScheduleMessage schedule = Run(EScheduleType.CustomFieldDate, "anniversary", s =>
            {
                s.RecipientFromList.Add(list.ListId); s.CustomFieldIds.Add(anniversary.CustomFieldId); s.HoursOfDay = new List<int> { 23 };
            });

            Message[] made = Made(schedule);
            Assert.Equal(Tomorrow0001, schedule.NextProcessDate);
            Assert.Equal(late ? 0 : 1, made.Length);
            // Only the recipient whose field date is today is on the message.
            if (!late) Assert.Equal(new[] { today }, Recipients(made[0].MessageId));
        }

        [Fact]
        public void ScheduleFromACsvFileSendsEachRowItsOwnText()
        {
            bool late = DateTime.Now.Hour == 23;
            // An 8-character tag names the temp folder and ends the message text, keeping both
            // apart from other runs.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] numbers = { Msisdn(), Msisdn() };
            string folder = Path.Combine(Path.GetTempPath(), "schedule-" + tag);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "recipients.csv");
            // The CSV has a header row and two semicolon-separated rows. The second name is
            // quoted, and the expected text "Hi Linus" shows the quotes are removed.
            File.WriteAllLines(file, new[] { "Name;Phone", "Ada;" + numbers[0], "\"Linus\";" + numbers[1] });
            ScheduleMessage schedule = Run(EScheduleType.CustomDate, "Hi {Name} " + tag, s =>
            {
                // With personalization on, {Name} is filled from each row's Name column, which
                // gives each recipient its own text.
                s.IsPersonalized = true;
                s.RecipientFromFilePath = file;
                s.RecipientFromFileDefiner = new OleDbFileDefiner(file, true, ";");
                // Only the phone column is mapped; the Name column still reaches the text through
                // the {Name} placeholder.
                s.RecipientFromFileMap = new AddressListRecipientImportMap { MobilePhoneMapValue = "Phone" };
                s.HoursOfDay = new List<int> { 23 };
            });

            Message[] made = Made(schedule);
            Assert.Equal(Tomorrow0001, schedule.NextProcessDate);
            Assert.Equal(late ? 0 : 1, made.Length);
            if (late) return;
            Message message = made[0];
            // A file schedule's message is due at 23:00 local today, stored in UTC.
            Assert.Equal(DateTime.Today.AddHours(23).ToUniversalTime(), message.SendDate);
            // The sort puts the first number's line first, so it lines up with the fixed expected
            // order.
            Assert.Equal(new[] { numbers[0] + " Hi Ada " + tag, numbers[1] + " Hi Linus " + tag }, Sent(message, numbers).OrderBy(s => s.StartsWith(numbers[0]) ? 0 : 1));
        }

        [Fact]
        public void ScheduleNotDueYetSendsNothingAndKeepsItsDate()
        {
            AddressList list = NewList();
            NewRecipient(list.ListId, "Ada", Msisdn(), DateTime.MinValue);
            ScheduleMessage schedule = Run(EScheduleType.CustomDate, "not yet", s =>
            {
                // Every hour of the day is a send hour, so only the next process date, an hour
                // ahead, keeps this tick from making a message.
                s.RecipientFromList.Add(list.ListId); s.HoursOfDay = Enumerable.Range(0, 24).ToList(); s.NextProcessDate = s.ExpireDate = DateTime.Now.AddHours(1);
            });

            Assert.Empty(Made(schedule));
            // A LastProcessDate still at MinValue shows the tick left the schedule unprocessed.
            Assert.Equal(DateTime.MinValue, schedule.LastProcessDate);
        }

        [Fact]
        public void SchedulesAreFoundByTheirListsAndFieldsUpdatedPagedAndDeleted()
        {
            AddressList list = NewList();
            int field = Lists.AddressListCustomField_Create(new AddressListCustomField { ListId = list.ListId, FieldName = "Day", FieldType = 3 }).CustomFieldId;
            // A weekly custom-field schedule over list 1 and the new list, with days 1 and 7. It
            // is never run, only stored and queried.
            ScheduleMessage schedule = new ScheduleMessage
            {
                UserId = Admin.UserId, ScheduleName = "crud", ScheduleType = EScheduleType.CustomFieldDate, Text = "t", PeriodType = EPeriodType.Weekly,
                CustomFieldIds = new List<int> { field }, RecipientFromList = new List<int> { 1, list.ListId }, DayOfWeek = new List<int> { 1, 7 }
            };
            int id = Schedules.ScheduleMessage_Create(schedule).ScheduleId;

            // The new list is used only by this schedule, so the count is 1.
            Assert.Equal(1, Schedules.ScheduleMessage_GetUsingAddressLists(Admin.UserId, list.ListId));
            Assert.Equal(id, Assert.Single(Schedules.ScheduleMessage_GetListUsingCustomFields(Admin.UserId, field)).ScheduleId);
            ScheduleMessage read = Schedules.ScheduleMessage_Read(id);
            Assert.Equal(new[] { 1, 7 }, read.DayOfWeek);
            read.ScheduleName = "crud renamed";
            Schedules.ScheduleMessage_Update(read);
            Assert.Equal("crud renamed", Assert.Single(Schedules.ScheduleMessage_GetListUsingAddressList(Admin.UserId, list.ListId)).ScheduleName);
            int total;
            // The page is taken over a window from a minute before now to a minute after. total
            // gets the full count, so it can be larger than the one row returned.
            DataTable page = Schedules.ScheduleMessage_GetListByUserIdPageable(Admin.UserId, 1, 1, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1), out total);
            Assert.True(total >= 1);
            // The single row on the page is expected to be the schedule just created.
            Assert.Equal(id, Convert.ToInt32(Assert.Single(page.Rows.Cast<DataRow>())["ScheduleId"]));

            Schedules.ScheduleMessage_Delete(id);
            // After deletion, the id is gone from the user's full schedule list.
            Assert.DoesNotContain(id, Schedules.ScheduleMessage_GetListByUserId(Admin.UserId).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ScheduleId"])));
        }

        /// <summary>
        /// Each call gives a 12-digit number: "90532" followed by seven random digits, such as
        /// 905321234567. Random numbers keep log lines of different tests apart.
        /// </summary>
        private static string Msisdn() => "90532" + random.Next(1000000, 9999999);

        private static AddressList NewList()
        {
            // A Guid in the list name keeps each test's list distinct.
            return Lists.AddressList_Create(new AddressList { UserId = Admin.UserId, ListName = "schedule " + Guid.NewGuid().ToString("N"), CreateDate = DateTime.Now });
        }

        private static AddressListRecipient NewRecipient(int listId, string name, string phone, DateTime birthdate)
        {
            return Lists.AddressListRecipient_Create(new AddressListRecipient
            {
                UserId = Admin.UserId, Name = name, MobilePhone = phone, IsActiveSms = true, Birthdate = birthdate, CreateDate = DateTime.Now
            }, listId);
        }

        /// <summary>Saves an active daily sms schedule, runs a tick of the manager and reads the schedule back.</summary>
        private static ScheduleMessage Run(EScheduleType type, string text, Action<ScheduleMessage> set)
        {
            // Defaults for every run test: an active daily sms schedule with empty recipient and
            // field lists, so the callback only needs to add to them or set hours.
            ScheduleMessage schedule = new ScheduleMessage
            {
                UserId = Admin.UserId, ScheduleName = "test " + Guid.NewGuid().ToString("N"), ScheduleType = type, FromName = "SMSCENTER",
                Text = text, MessageType = MessageType.sms, PeriodType = EPeriodType.Daily, IsDraft = false,
                CustomFieldIds = new List<int>(), RecipientFromList = new List<int>(), RecipientFromListRecipient = new List<int>()
            };
            set(schedule);
            // The read-back below uses schedule.ScheduleId, which this create call fills on the
            // same object.
            Schedules.ScheduleMessage_Create(schedule);
            // One tick is run here directly instead of waiting for the 60-second timer.
            Schedules.CheckScheduleMessages();
            return Schedules.ScheduleMessage_Read(schedule.ScheduleId);
        }

        /// <summary>The messages the schedule made (its items), in order.</summary>
        private static Message[] Made(ScheduleMessage schedule)
        {
            // Each item row's ReferenceId is a message id, and each one is loaded through the
            // gateway in row order.
            return Schedules.ScheduleMessageItem_GetListByScheduleId(schedule.ScheduleId).Rows.Cast<DataRow>()
                .Select(r => MainSystem.Context.Gateway.Messages.GetMessage(Convert.ToInt32(r["ReferenceId"]))).ToArray();
        }

        private static string[] Recipients(int messageId)
        {
            // DISTINCT counts an address once even if it has several rows. The result is sorted so
            // it can be compared to expected arrays.
            return MainSystem.Context.Databases.System.ExecuteDataTable("SELECT DISTINCT Address FROM MessageRecipients WHERE MessageId=@MessageId", CommandType.Text,
                new SqlParameter("@MessageId", messageId))
                .Rows.Cast<DataRow>().Select(r => (string)r["Address"]).OrderBy(a => a).ToArray();
        }

        /// <summary>Brings the published message's send date to now and returns "number text" of what the SMPP stand-in got.</summary>
        private static string[] Sent(Message message, string[] numbers)
        {
            // Only a message in the Active category is checked for delivery.
            Assert.Equal(MessageCategory.Active, message.MessageCategory);
            // Setting the send date to UtcNow lets the gateway send at once instead of at 22:00 or
            // 23:00.
            MainSystem.Context.Gateway.Messages.UpdateSendDate(message.MessageId, DateTime.UtcNow);
            string log = Path.Combine(stubs, "smpp", "submitted.log");
            return Wait.For(() =>
            {
                // Log lines are split on tabs. Field 3 is the number and field 7 is the text, and
                // only lines for the given numbers are kept.
                string[] lines = File.Exists(log) ? File.ReadAllLines(log).Select(l => l.Split('\t')).Where(f => numbers.Contains(f[3]))
                    .Select(f => f[3] + " " + f[7]).ToArray() : new string[0];
                // Returning null makes Wait.For keep polling until there is at least one line per
                // number. If Wait.For still yields null, an empty array comes back and the
                // caller's assertion fails on content.
                return lines.Length >= numbers.Length ? lines : null;
            }) ?? new string[0];
        }
    }
}
