/*
 * Turns stored message schedules into gateway messages once a minute while the service runs. A
 * timer tick calls CheckScheduleMessages, which takes ScheduleLock, loads the schedule list for
 * the current time and handles each schedule on its own. For custom-date schedules it computes
 * today's remaining send times and the next run time, builds one temporary draft with its
 * recipients, copies it into one gateway message per send time, and then deletes the draft. For
 * birth-date and custom-field-date schedules it collects the recipients whose date falls on today
 * and saves one gateway message per remaining hour. Each created message is published and linked
 * to its schedule, and NextProcessDate is stored so later ticks know when to pick the schedule up
 * again.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Timers;
using SMSCenter.DatabaseBlock;
using SMSCenter.DbJobCommander;
using SMSCenter.DbJobCommander.DbJobMessageTemp;
using SMSCenter.Gateway;
using SMSCenter.Gateway.Messages;
using MessageTypes = SMSCenter.Gateway.MessageTypes;
using SMSCenter.SystemClasses.Address;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Users;
using DBJobMessageTemp = SMSCenter.DbJobCommander.DbJobMessageTemp.DBJobMessageTemp;

namespace SMSCenter.SystemClasses.Schedule
{
    public class ScheduleManager : Service
    {
        /// <summary>
        /// Public, so any code that locks it runs exclusive of CheckScheduleMessages. Timer ticks
        /// that overlap a long run also wait on it.
        /// </summary>
        public readonly object ScheduleLock;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. A tick can therefore start
        /// while an earlier one is still running, which is why the work is serialized by
        /// ScheduleLock.
        /// </summary>
        private System.Timers.Timer scheduleCheckTimer;

        public ScheduleManager()
        {
            ScheduleLock = new object();
            scheduleCheckTimer = new System.Timers.Timer();
            // The handler is attached once here, but the timer is not enabled until start() runs.
            scheduleCheckTimer.Elapsed += new ElapsedEventHandler(ClockOnRaise);
            scheduleCheckTimer.Interval = 60 * 1000; //run every minute
        }

        private void ClockOnRaise(object sender, ElapsedEventArgs e)
        {
            // Elapsed can still fire just after stop() disables the timer, so the handler checks
            // the service status itself and does nothing unless the service is Running.
            if (Status != ServiceStatus.Running)
                return;

            try
            {
                Log.Info("ScheduleManager CheckScheduleMessages runs");
                CheckScheduleMessages();
            }
            catch (Exception ex)
            {
                // Any exception escaping a tick is logged here, so the timer keeps firing on later
                // minutes.
                Log.Error("ScheduleManager EXCEPTION " + ex.Message + " STACK TRACE : " + ex.StackTrace);
            }
        }

        public void CheckScheduleMessages()
        {
            // Holding the lock for the whole pass means two passes never build messages for the
            // same schedule list at once.
            lock (ScheduleLock)
            {
                List<ScheduleMessage> schList = ScheduleMessage.GetScheduleList(DateTime.Now);

                foreach (ScheduleMessage sch in schList)
                {
                    // The try/catch is per schedule, so a failure in one schedule is logged and
                    // the loop moves on to the next.
                    try
                    {
                        switch (sch.MessageType)
                        {
                            case MessageTypes.MessageType.sms:
                            case MessageTypes.MessageType.unicodesms:
                            case MessageTypes.MessageType.tckimliksms:
                            case MessageTypes.MessageType.tckimlikunicodesms:
                            case MessageTypes.MessageType.mms:
                            case MessageTypes.MessageType.turkcesms:
                                CreateScheduleMessage(sch);
                                break;
                            // Voice messages are accepted but nothing is created for them. Their
                            // NextProcessDate is not touched here.
                            case MessageTypes.MessageType.voicemessage:
                                break;
                            default:
                                // An unknown message type is skipped; the schedules after it in
                                // this tick are still processed.
                                continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception thrown inside CreateScheduleMessage skips its final Update
                        // call. The schedule then keeps the NextProcessDate it was loaded with.
                        Log.Error("ScheduleManager SchId : " + sch.ScheduleId + " EXCEPTION " + ex.Message + " STACK TRACE : " + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches one schedule by its ScheduleType, publishes every gateway message the branch
        /// returns, and stores the branch's next run time. Any ScheduleType other than CustomDate
        /// or BirthDate is handled as a custom-field-date schedule.
        /// </summary>
        private void CreateScheduleMessage(ScheduleMessage schM)
        {
            Log.Info("ScheduleManager CreateScheduleManager runs, ScheduleID : " + schM.ScheduleId + "  ScheduleType: " + schM.ScheduleType.ToString() + " permissionStatus: " + schM.PermissionStatus);

            User _user = MainSystem.Context.Users.GetUser(schM.UserId);
            // LastProcessDate is set in memory at the start. It is only saved when Update runs at
            // the end.
            schM.LastProcessDate = DateTime.Now;
            DateTime nextRunTime = DateTime.MinValue;
            List<int> cratedMessageIds = null;

            if (schM.ScheduleType == EScheduleType.CustomDate)
            {
                cratedMessageIds = CreateScheduleMessageCustomDate(schM, _user, out nextRunTime);
            }
            else if (schM.ScheduleType == EScheduleType.BirthDate)
            {
                cratedMessageIds = CreateScheduleMessageBirthDate(schM, _user, out nextRunTime);
            }
            else
            {
                cratedMessageIds = CreateScheduleMessageCustomFieldDate(schM, _user, out nextRunTime);
            }

            // The branches shown always return a list, possibly empty. An empty list publishes
            // nothing, but the next run time is still saved.
            if (cratedMessageIds != null)
            {
                foreach (int messageId in cratedMessageIds)
                {
                    // Messages are built as drafts, so this publish step is what releases each
                    // one. It happens after all gateway messages of the schedule are created.
                    MainSystem.Context.Gateway.Messages.PublishDraftMessageUser(messageId, null);
                }
            }

            //Bir sonraki process time belirlenir.
            schM.NextProcessDate = nextRunTime;
            // Persists both LastProcessDate and NextProcessDate. It runs only if every step above
            // succeeded.
            schM.Update();
        }

        /// <summary>
        /// Builds a single temporary draft and copies it into one gateway message per remaining
        /// send time today. For example, a daily schedule with hours 9, 14 and 20 checked at 10:30
        /// yields two gateway messages, for 14:00 and 20:00. The returned list is empty when no
        /// time remains today, while nextRunTime is still set by GetNextTimes.
        /// </summary>
        public List<int> CreateScheduleMessageCustomDate(ScheduleMessage schM, User _user, out DateTime nextRunTime)
        {
            Log.Info("ScheduleManager CreateScheduleMessageCustomDate ScheduleId : " + schM.ScheduleId);

            List<DateTime> dates = CalculateCustomSendDate(schM, out nextRunTime);
            List<int> gatewayMessageIds = new List<int>();

            if (dates.Count > 0)
            {
                // The draft takes the earliest send time, because dates is sorted ascending. Each
                // copy later gets its own send date.
                DBJobMessageTemp _messageTemp = GetScheduleMessageTemp(schM, _user, dates[0]);
                Log.Info("ScheduleManager CreateScheduleMessageCustomDate ScheduleId : " + schM.ScheduleId + "  NextDate:" + dates[0].ToString());
                _messageTemp.Create();
                string[] _textParts = SMSCenter.DbJobCommander.DbJobMessageTemp.DBJobMessageTemp.GetMessageTextParts(_messageTemp);

                // Recipients are inserted once, against the draft's MessageId. Every gateway
                // message created below is made from that same recipient set.
                InsertRecipientToTempTable(schM, _user, _messageTemp, _textParts);

                DBJobMessageTemp.UpdateRecipientSettings(0, _messageTemp.UserId, _messageTemp.MessageId, _messageTemp.MessageType.Key, _messageTemp.MessageType.Id, _messageTemp.Priority, schM.PermissionStatus, schM.KVKKPermissionStatus, false, 0);
                // Read reloads the draft after the recipient settings update, before any copy is
                // made.
                _messageTemp.Read();

                foreach (DateTime processTime in dates)
                {
                    int gatewayMessageId = DBJobMessageTemp.CreateGatewayMessage(_messageTemp.MessageId, 0);
                    gatewayMessageIds.Add(gatewayMessageId);

                    // Each copy's send date is overwritten with its own time, converted to UTC
                    // like the draft's SendDate.
                    MainSystem.Context.Gateway.Messages.UpdateSendDate(gatewayMessageId, processTime.ToUniversalTime());
                    // Resets the draft recipients' IsReady flag after each copy, so the next
                    // CreateGatewayMessage call starts from the same state.
                    DBJobRecipientTemp.UpdateRecipientsIsReadyToNull(_messageTemp.MessageId);

                    CreateScheduleMessageItem(schM, gatewayMessageId);
                }

                // The temporary draft is removed only after all copies exist. An exception before
                // this line leaves it in place.
                _messageTemp.Delete(0, _messageTemp.MessageId);
            }

            return gatewayMessageIds;
        }

        /// <summary>
        /// Keeps the leading run of times that fall on today's month and day, and stops at the
        /// first time that does not. This works because GetNextTimes returns the times sorted, so
        /// today's times come first. Year is not compared, which matters only for yearly lists
        /// whose times are all in the current year.
        /// </summary>
        private List<DateTime> CalculateCustomSendDate(ScheduleMessage schM, out DateTime nextRunTime)
        {
            List<DateTime> processTimes = new List<DateTime>();

            List<DateTime> allTimes = GetNextTimes(schM, out nextRunTime);
            foreach (DateTime t in allTimes)
            {
                if (t.Month != DateTime.Now.Month)
                    break;

                if (t.Day != DateTime.Now.Day)
                    break;

                processTimes.Add(t);
            }

            return processTimes;
        }

        /// <summary>
        /// Expands the schedule's month, day, weekday and hour settings into concrete times after
        /// now, and sets nextRunTime to 00:01 on the first later day found. If no later day is
        /// found, it falls back to the start of the next period. A PeriodType other than the four
        /// handled here yields an empty list and nextRunTime of DateTime.MinValue.
        /// </summary>
        private List<DateTime> GetNextTimes(ScheduleMessage schM, out DateTime nextRunTime)
        {
            List<DateTime> allTimes = new List<DateTime>();
            bool nextTimefound = false;

            nextRunTime = DateTime.MinValue;

            // Yearly: every listed month of the current year is combined with every listed day and
            // hour. Times already past are dropped.
            if (schM.PeriodType == EPeriodType.Yearly)
            {
                foreach (int month in schM.MonthOfYear)
                {
                    //aynı yıl olsa bile yıldan yıl ayın gün sayılarının farklı olbileceği düşündük
                    int days = DateTime.DaysInMonth(DateTime.Now.Year, month);

                    foreach (int day in schM.DayOfMonth)
                    {
                        // Days 29 to 31 may not exist in the month, and these cases are mapped to
                        // the month's last day. For example, February of a non-leap year has 28
                        // days. With DayOfMonth {15, 31}, day 15 is used, and 31 falls back to 28
                        // because 28 is not in the list. With {28, 31}, day 31 just stops, so day
                        // 28 is not added twice.
                        if (day == 29 || day == 30 || day == 31)
                        {
                            if (days < day)  //girilerin gün sayısı seçilen ayın gün sayısından fazla ise
                            {
                                if (schM.DayOfMonth.Contains(days)) //Eğer DayOfMonth listinde ayın günü varsa işlem yapmıyoruz
                                    break;
                                else
                                {
                                    int counter = days;
                                    foreach (int hour in schM.HoursOfDay)
                                    {
                                        DateTime t = ParseDateTime(DateTime.Now.Year, month, counter, hour);
                                        if (t > DateTime.Now)
                                            allTimes.Add(t);
                                    }
                                    // After the month's last day has been added, the remaining
                                    // days of this month are skipped as well.
                                    break;
                                }
                            }
                        }

                        foreach (int hour in schM.HoursOfDay)
                        {
                            DateTime t = ParseDateTime(DateTime.Now.Year, month, day, hour);
                            if (t > DateTime.Now)
                                allTimes.Add(t);
                        }
                    }
                }

                // nextRunTime takes the first time in the order the loops added it whose day is
                // not today. Today's times are sent by the current run.
                foreach (DateTime t in allTimes)
                {
                    if (t.Month == DateTime.Now.Month && t.Day == DateTime.Now.Day)
                        continue;

                    nextRunTime = new DateTime(DateTime.Now.Year, t.Month, t.Day, 0, 1, 0);
                    nextTimefound = true;
                    break;
                }

                if (!nextTimefound)
                {
                    // If no other day remains this year, the schedule is checked again at 00:01 on
                    // January 1 of the next year.
                    nextRunTime = new DateTime(DateTime.Now.Year + 1, 1, 1, 0, 1, 0);
                }
            }
            else if (schM.PeriodType == EPeriodType.Monthly)
            {
                // Monthly: the same expansion as yearly, limited to the current month. The
                // out-of-range days 29 to 31 are handled by the same last-day rule.
                int days = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                foreach (int day in schM.DayOfMonth)
                {
                    if (day == 29 || day == 30 || day == 31)
                    {
                        if (days < day)
                        {
                            //Eğer ki Listede ayın son gün sayısı(29, 30, 31) var mı kheck ediliyor
                            if (schM.DayOfMonth.Contains(days))
                                break;
                            else
                            {
                                int counter = days;
                                foreach (int hour in schM.HoursOfDay)
                                {
                                    DateTime t = ParseDateTime(DateTime.Now.Year, DateTime.Now.Month, counter, hour);
                                    if (t > DateTime.Now)
                                        allTimes.Add(t);
                                }
                                break;
                            }
                        }
                    }

                    foreach (int hour in schM.HoursOfDay)
                    {
                        DateTime t = ParseDateTime(DateTime.Now.Year, DateTime.Now.Month, day, hour);
                        if (t > DateTime.Now)
                            allTimes.Add(t);
                    }
                }

                foreach (DateTime t in allTimes)
                {
                    if (t.Month == DateTime.Now.Month && t.Day == DateTime.Now.Day)
                        continue;

                    nextRunTime = new DateTime(DateTime.Now.Year, t.Month, t.Day, 0, 1, 0);
                    nextTimefound = true;
                    break;
                }

                if (!nextTimefound)
                {
                    // AddMonths(1) carries December over to January of the next year, so the
                    // fallback is 00:01 on the first of the next month.
                    nextRunTime = new DateTime(DateTime.Now.AddMonths(1).Year, DateTime.Now.AddMonths(1).Month, 1, 0, 1, 0);
                }
            }
            else if (schM.PeriodType == EPeriodType.Weekly)
            {
                // Weekly: every day of the current month is tested against each listed weekday and
                // hour. Only times later than now that land on a chosen weekday are kept. Because
                // days are visited in ascending order, the first non-today entry found below is
                // the earliest later day.
                int days = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                for (int day = 1; day <= days; day++)
                {
                    foreach (int dday in schM.DayOfWeek)
                    {
                        foreach (int hour in schM.HoursOfDay)
                        {
                            DateTime t = ParseDateTime(DateTime.Now.Year, DateTime.Now.Month, day, hour);

                            if (t > DateTime.Now)
                            {
                                // dday % 7 maps the schedule's numbering onto the .NET DayOfWeek
                                // enum, where Sunday is 0. For example, 7 becomes 0 (Sunday) and 1
                                // stays Monday. Enum.Parse of the numeric string yields that enum
                                // value.
                                if (t.DayOfWeek == (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (dday % 7).ToString()))
                                    allTimes.Add(t);
                            }
                        }
                    }
                }

                foreach (DateTime t in allTimes)
                {
                    if (t.Month == DateTime.Now.Month && t.Day == DateTime.Now.Day)
                        continue;

                    nextRunTime = new DateTime(DateTime.Now.Year, t.Month, t.Day, 0, 1, 0);
                    nextTimefound = true;
                    break;
                }

                if (!nextTimefound)
                {
                    // Weeks running into the next month are not expanded here. The schedule is
                    // checked again at 00:01 on the first of the next month, and that month is
                    // expanded then.
                    nextRunTime = new DateTime(DateTime.Now.AddMonths(1).Year, DateTime.Now.AddMonths(1).Month, 1, 0, 1, 0);
                }
            }
            else if (schM.PeriodType == EPeriodType.Daily)
            {
                // Daily: only today's listed hours after now are kept. An hour outside 0 to 23
                // turns into DateTime.MinValue in ParseDateTime and is dropped by the comparison.
                foreach (int hour in schM.HoursOfDay)
                {
                    DateTime t = ParseDateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour);
                    if (t > DateTime.Now)
                        allTimes.Add(t);
                }

                // Daily schedules always come back at 00:01 tomorrow, even when no hour remained
                // today.
                nextRunTime = new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 0, 1, 0);
            }

            // Sorting by ticks puts today's times first, which CalculateCustomSendDate relies on.
            // Invalid dates have already been removed by the t > now filters.
            return allTimes.OrderBy(x => x.Ticks).ToList();
        }

        /// <summary>
        /// Adds recipients from up to four independent sources to the same draft: a file, whole
        /// address lists, single list recipients, and typed input. Each non-empty source is
        /// inserted, so a schedule may combine several. The list, recipient and input sources index
        /// textParts up to index 8, so GetMessageTextParts must return at least nine entries.
        /// </summary>
        private void InsertRecipientToTempTable(ScheduleMessage schM, User _user, DBJobMessageTemp _messageTemp, string[] _textParts)
        {
            // recipient from file
            if (!string.IsNullOrEmpty(schM.RecipientFromFilePath))
            {
                InsertTempRecipientsFromFile(_messageTemp, schM, _textParts);

                if (schM.IsPersonalized)
                {
                    // For personalized file sends, the per-row texts written by the bulk copy are
                    // split afterwards by this call.
                    DBJobRecipientTemp.SplitCustomizedText(_messageTemp.MessageId);
                }
            }

            //recipient from list
            if (schM.RecipientFromList != null && schM.RecipientFromList.Count > 0)
            {
                DBJobRecipientTemp.BulkInsertFromAddressList
                    (0, _messageTemp.MessageId, schM.RecipientFromListStr, _messageTemp.IsPersonalized, _messageTemp.Text,
                        _textParts[0], _textParts[1], _textParts[2], _textParts[3], _textParts[4], _textParts[5], _textParts[6], _textParts[7], _textParts[8]);
            }

            //recipient from list recipient
            if (schM.RecipientFromListRecipient != null && schM.RecipientFromListRecipient.Count > 0)
            {
                DBJobRecipientTemp.BulkInsertFromRecipientIdString
                    (_messageTemp.MessageId, schM.RecipientFromListRecipientStr, _messageTemp.IsPersonalized, _messageTemp.Text,
                    _textParts[0], _textParts[1], _textParts[2], _textParts[3], _textParts[4], _textParts[5], _textParts[6], _textParts[7], _textParts[8]);
            }

            //recipient from input
            if (!string.IsNullOrEmpty(schM.RecipientFromInput))
            {
                // The formatted input is written back onto the schedule. The Update call in
                // CreateScheduleMessage therefore receives the formatted value.
                schM.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(schM.RecipientFromInput);

                DBJobRecipientTemp.BulkInsertFromInputString
                    (_messageTemp.MessageId, schM.RecipientFromInput, _messageTemp.Text, _textParts[0], _textParts[1], _textParts[2], _textParts[3], _textParts[4], _textParts[5], _textParts[6], _textParts[7], _textParts[8]);
            }
        }

        /// <summary>
        /// Builds an unsaved draft in memory from the schedule and the user's settings. The caller
        /// must call Create before recipients can reference its MessageId.
        /// </summary>
        private DBJobMessageTemp GetScheduleMessageTemp(ScheduleMessage schM, User _user, DateTime sendDate)
        {
            // The schedule stores the message type as an enum. It is cast to byte to look up the
            // gateway's message type entry, whose Key the draft needs.
            DBJobMessageTemp _msgTemp = new DBJobMessageTemp(schM.UserId, MainSystem.Context.Gateway.MessageTypes.GetMessageTypeById((byte)schM.MessageType).Key);

            _msgTemp.SenderHost = "";
            _msgTemp.UtilName = "ScheduleManager";
            _msgTemp.SendDate = sendDate.ToUniversalTime();
            // The expiry is always one day after the UTC send time.
            _msgTemp.ExpireDate = _msgTemp.SendDate.AddDays(1);
            // The user's default priority is stored as a string. Enum.Parse throws if it matches
            // no MessagePriority name or number, and that exception is logged per schedule by
            // CheckScheduleMessages.
            _msgTemp.Priority = (MessagePriority)Enum.Parse(typeof(MessagePriority), _user.Settings.ConfigDefaultMessagePriority);
            _msgTemp.FromName = schM.FromName;

            // For MMS, the schedule text holds XML. The SMIL part becomes the message text, and
            // the media file path travels in the MmsFilePath header.
            if (schM.MessageType == MessageTypes.MessageType.mms)
            {
                _msgTemp.Text = MmsTextParts.FromXml(schM.Text).MmsSmilText;

                string MmsFilePathText = MmsTextParts.FromXml(schM.Text).MmsFilePathText;
                _msgTemp.Header.Add("MmsFilePath", MmsFilePathText);
            }
            else
            {
                _msgTemp.Text = schM.Text;
            }
            _msgTemp.Subject = schM.Subject.Trim();

            _msgTemp.IsPersonalized = schM.IsPersonalized;
            // Created as Draft. CreateScheduleMessage publishes the resulting gateway messages
            // after all of them exist.
            _msgTemp.MessageCategory = MessageCategory.Draft;
            _msgTemp.CreateDate = DateTime.UtcNow;

            return _msgTemp;
        }

        /// <summary>
        /// Loads the recipient file into a DataTable, adds computed columns holding the message id,
        /// status, part count, address and text, and bulk-copies the rows into
        /// dbo.DBJobRecipientTemp. Only the first four text parts are used here. Missing parts
        /// become empty strings.
        /// </summary>
        private void InsertTempRecipientsFromFile(DBJobMessageTemp _messageTemp, ScheduleMessage schM, string[] textParts)
        {
            string tPart1 = textParts.Length >= 1 ? textParts[0] : "";
            string tPart2 = textParts.Length >= 2 ? textParts[1] : "";
            string tPart3 = textParts.Length >= 3 ? textParts[2] : "";
            string tPart4 = textParts.Length >= 4 ? textParts[3] : "";
            // The part count is the position of the last non-empty part among the first four,
            // checked from the fourth down. For example, parts "a", "b", "", "" give 2, "a", "",
            // "c" give 3, and all-empty gives 1.
            int partCnt = !string.IsNullOrEmpty(tPart4) ? 4 : !string.IsNullOrEmpty(tPart3) ? 3 : !string.IsNullOrEmpty(tPart2) ? 2 : 1;

            // The returned table carries a PackId column, which is mapped to the destination's
            // PackId below.
            DataTable dt = OleDbSqlServerProvider.GetAllDataWithIdentityKey(schM.RecipientFromFileDefiner, schM.RecipientFromFileDefiner.TableName, "PackId", 1, 1);

            using (System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                bulkCopy.DestinationTableName = "dbo.DBJobRecipientTemp";

                // MessageID
                DataColumn MessageIdColumn = new DataColumn("MessageId");
                MessageIdColumn.DataType = typeof(Int32);
                dt.Columns.Add(MessageIdColumn);
                // A constant Expression makes the column evaluate to the same value on every row.
                // The numeric MessageId string is read as a number literal.
                dt.Columns["MessageId"].Expression = _messageTemp.MessageId.ToString();

                //StatusId
                DataColumn StatusIdColumn = new DataColumn("StatusId");
                StatusIdColumn.DataType = typeof(Int32);
                dt.Columns.Add(StatusIdColumn);
                // The quoted literal '100' is converted to the column's Int32 type, so every row
                // gets status 100.
                dt.Columns["StatusId"].Expression = "'100'";

                DataColumn PartCountColumn = new DataColumn("PartCount");
                PartCountColumn.DataType = typeof(Int32);
                dt.Columns.Add(PartCountColumn);
                dt.Columns["PartCount"].Expression = partCnt.ToString();

                //Mobile Phone
                DataColumn MobilePhoneColumn = new DataColumn("MobileAddress");
                MobilePhoneColumn.DataType = typeof(string);
                dt.Columns.Add(MobilePhoneColumn);
                // Reads the file column chosen in the schedule's mapping. Rows where it is null
                // get the address "0" instead of null.
                dt.Columns["MobileAddress"].Expression = "ISNULL([" + schM.RecipientFromFileMap.MobilePhoneMapValue + "], '0')";

                // For personalized text, the message becomes a DataColumn expression that
                // concatenates file columns. Single quotes are doubled to escape them, the text is
                // wrapped in quotes, then "{" closes the literal and "}" reopens it. For example,
                // Hi {Name}! becomes 'Hi '+Name+'!', so each row's text takes that row's Name
                // value. Placeholders must therefore match column names in the file table.
                if (_messageTemp.IsPersonalized)
                {
                    // message text'i dosyadaki alan bilgilerine gore olusturuyor.
                    string _txt = _messageTemp.Text.Replace("'", "''");
                    _txt = "'" + _txt + "'";
                    _txt = _txt.Replace("{", "'+");
                    _txt = _txt.Replace("}", "+'");

                    DataColumn TextColumn = new DataColumn("Text");
                    TextColumn.DataType = typeof(string);
                    dt.Columns.Add(TextColumn);
                    dt.Columns["Text"].Expression = _txt;
                }
                else
                {
                    // text'in tamami kaydediliyor.
                    DataColumn TextColumn = new DataColumn("Text");
                    TextColumn.DataType = typeof(string);
                    dt.Columns.Add(TextColumn);
                    dt.Columns["Text"].Expression = "'" + _messageTemp.Text.Replace("'", "''") + "'";

                    //Text'in parçaları
                    DataColumn TextPart1Column = new DataColumn("TextPart1");
                    TextPart1Column.DataType = typeof(string);
                    dt.Columns.Add(TextPart1Column);
                    dt.Columns["TextPart1"].Expression = "'" + tPart1.Replace("'", "''") + "'";

                    DataColumn TextPart2Column = new DataColumn("TextPart2");
                    TextPart2Column.DataType = typeof(string);
                    dt.Columns.Add(TextPart2Column);
                    dt.Columns["TextPart2"].Expression = "'" + tPart2.Replace("'", "''") + "'";

                    DataColumn TextPart3Column = new DataColumn("TextPart3");
                    TextPart3Column.DataType = typeof(string);
                    dt.Columns.Add(TextPart3Column);
                    dt.Columns["TextPart3"].Expression = "'" + tPart3.Replace("'", "''") + "'";

                    DataColumn TextPart4Column = new DataColumn("TextPart4");
                    TextPart4Column.DataType = typeof(string);
                    dt.Columns.Add(TextPart4Column);
                    dt.Columns["TextPart4"].Expression = "'" + tPart4.Replace("'", "''") + "'";

                    // The TextPart columns exist only in this branch, so they are mapped only
                    // here. Personalized rows get no TextPart values from this copy.
                    bulkCopy.ColumnMappings.Add("TextPart1", "TextPart1");
                    bulkCopy.ColumnMappings.Add("TextPart2", "TextPart2");
                    bulkCopy.ColumnMappings.Add("TextPart3", "TextPart3");
                    bulkCopy.ColumnMappings.Add("TextPart4", "TextPart4");
                }

                bulkCopy.BatchSize = 5000;
                bulkCopy.ColumnMappings.Add("MessageId", "MessageId");
                bulkCopy.ColumnMappings.Add("Text", "Text");
                bulkCopy.ColumnMappings.Add("StatusId", "StatusId");
                bulkCopy.ColumnMappings.Add("PackId", "PackId");
                bulkCopy.ColumnMappings.Add("PartCount", "PartCount");
                // MobileAddress is the only column whose destination name differs. It fills
                // Address.
                bulkCopy.ColumnMappings.Add("MobileAddress", "Address");

                // Computed columns are evaluated as the rows are read. A file with zero rows
                // writes nothing, and the draft then has no file recipients.
                bulkCopy.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Sends one message per remaining hour today to every recipient whose birthday is today.
        /// Month and day are compared and the year is ignored, so a 29 February birthday only
        /// matches in leap years. nextRunTime is always 00:01 tomorrow, so the schedule is checked
        /// every day.
        /// </summary>
        public List<int> CreateScheduleMessageBirthDate(ScheduleMessage schM, User _user, out DateTime nextRunTime)
        {
            Log.Info("ScheduleManager CreateScheduleMessageBirthDate ScheduleId : " + schM.ScheduleId);

            List<AddressListRecipient> recipients = new List<AddressListRecipient>();
            List<int> gatewayMessageIds = new List<int>();

            string recipientIds = "";

            foreach (int listId in schM.RecipientFromList)
            {
                // List recipients are filtered for today by GetBirthDateList. Individually chosen
                // recipients are checked in code below.
                List<AddressListRecipient> rl = AddressListRecipient.GetBirthDateList(listId, DateTime.Now);
                recipients.AddRange(rl);
            }

            foreach (int recipientId in schM.RecipientFromListRecipient)
            {
                AddressListRecipient r = new AddressListRecipient();
                r.Read(recipientId);

                // DateTime.MinValue marks a recipient without a birth date, and such recipients
                // are never matched.
                if (r.Birthdate != DateTime.MinValue &&
                    r.Birthdate.Month == DateTime.Now.Month &&
                    r.Birthdate.Day == DateTime.Now.Day)
                {
                    recipients.Add(r);
                    // recipientIds is used only for the log line. The code does not remove a
                    // recipient reached both through a list and by id.
                    recipientIds += recipientId.ToString() + ",";
                }
            }

            if (recipients.Count > 0)
            {
                Log.Info("ScheduleManager CreateScheduleMessageBirthDate ScheduleId : " + schM.ScheduleId + "  RecipientFromList: " + string.Join(",", schM.RecipientFromList) + "  RecipientFromListRecipient : " + recipientIds);

                foreach (int hour in schM.HoursOfDay)
                {
                    // Hours are taken from today at minute 0. Hours already past, including the
                    // current hour once it has started, are skipped.
                    DateTime processTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, 0, 0);

                    if (processTime > DateTime.Now)
                    {
                        // Every hour gets its own draft and gateway message, each with the full
                        // recipient set.
                        int gatewayMessageId = SaveScheduledMessageForRecipient(schM, _user, recipients, processTime);
                        gatewayMessageIds.Add(gatewayMessageId);
                        
                        CreateScheduleMessageItem(schM, gatewayMessageId);
                    }
                }
            }

            nextRunTime = new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 0, 1, 0);
            return gatewayMessageIds;
        }

        /// <summary>
        /// Works like the birth-date path, but the date comes from each custom field listed in
        /// CustomFieldIds. A recipient matching more than one of those fields is added once per
        /// field. nextRunTime is always 00:01 tomorrow.
        /// </summary>
        public List<int> CreateScheduleMessageCustomFieldDate(ScheduleMessage schM, User _user, out DateTime nextRunTime)
        {
            Log.Info("ScheduleManager CreateScheduleMessageCustomFieldDate ScheduleId : " + schM.ScheduleId);

            List<AddressListRecipient> recipients = new List<AddressListRecipient>();
            List<int> gatewayMessageIds = new List<int>();

            string recipientIds = "";
            foreach (int customFieldId in schM.CustomFieldIds)
            {
                foreach (int listId in schM.RecipientFromList)
                {
                    // For lists, matching against today is done inside GetCustomDateList, with the
                    // field id and the current time.
                    List<AddressListRecipient> rl = AddressListRecipient.GetCustomDateList(listId, customFieldId, DateTime.Now);
                    recipients.AddRange(rl);
                }

                foreach (int recipientId in schM.RecipientFromListRecipient)
                {
                    AddressListRecipient r = new AddressListRecipient();
                    r.Read(recipientId);

                    AddressListRecipientCustomField customField = new AddressListRecipientCustomField();
                    customField.Read(r.ListRecipientId, customFieldId);

                    DateTime cfDate;
                    // Field values must be exactly dd/MM/yyyy. On a parse failure TryParseExact
                    // leaves cfDate as DateTime.MinValue, which the next check rejects. For
                    // example, "15/03/1990" matches on 15 March of every year.
                    DateTime.TryParseExact(customField.CustomFieldValue, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out cfDate);
                    if (cfDate != DateTime.MinValue &&
                        cfDate.Month == DateTime.Now.Month &&
                        cfDate.Day == DateTime.Now.Day)
                    {
                        recipients.Add(r);
                        recipientIds += r.ListRecipientId.ToString() + ",";
                    }
                }
            }

            if (recipients.Count > 0)
            {
                foreach (int hour in schM.HoursOfDay)
                {
                    // This line is logged once per hour entry, including hours that are already
                    // past.
                    Log.Info("ScheduleManager CreateScheduleMessageCustomFieldDate ScheduleId : " + schM.ScheduleId + "  RecipientFromList: " + string.Join(",", schM.RecipientFromList) + "  RecipientFromListRecipient : " + recipientIds);
                    DateTime processTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, 0, 0);

                    if (processTime > DateTime.Now)
                    {
                        int gatewayMessageId = SaveScheduledMessageForRecipient(schM, _user, recipients, processTime);
                        gatewayMessageIds.Add(gatewayMessageId);
                        
                        CreateScheduleMessageItem(schM, gatewayMessageId);
                    }
                }
            }

            nextRunTime = new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 0, 1, 0);
            return gatewayMessageIds;
        }

        /// <summary>
        /// Turns impossible combinations such as 30 February or hour 24 into DateTime.MinValue
        /// instead of throwing. Callers drop that value because it is never later than now.
        /// </summary>
        private DateTime ParseDateTime(int year, int month, int day, int hour)
        {
            try
            {
                return new DateTime(year, month, day, hour, 0, 0);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Records the link from the schedule to one created gateway message, with the reference
        /// table set to "Messages". ScheduleMessageItem_GetListByScheduleId reads these links back.
        /// </summary>
        private void CreateScheduleMessageItem(ScheduleMessage schM, int _gatewayMessageId)
        {
            ScheduleMessageItem schMessageItem = new ScheduleMessageItem();
            schMessageItem.MessageType = schM.MessageType;
            schMessageItem.ScheduleMessageId = schM.ScheduleId;
            schMessageItem.ReferenceTable = "Messages";
            schMessageItem.ReferenceId = _gatewayMessageId;
            schMessageItem.Create();
            Log.Info("ScheduleManager ScheduledMessageItemCreated MessageID : " + schMessageItem.ItemId);
        }

        /// <summary>
        /// Creates a draft for one send time, inserts the given recipients by id, turns the draft
        /// into one gateway message and deletes it. The caller supplies a non-empty list. The ids
        /// are joined with commas, for example 12,15,40.
        /// </summary>
        private int SaveScheduledMessageForRecipient(ScheduleMessage schM, User _user, List<AddressListRecipient> _rcpList, DateTime _sendDate)
        {
            DBJobMessageTemp _msgTemp = GetScheduleMessageTemp(schM, _user, _sendDate);
            
            Log.Info("ScheduleManager SaveScheduledMessageForRecipient ScheduleId : " + schM.ScheduleId + "  NextDate:" + _sendDate.ToString());
            _msgTemp.Create();
            string[] _textParts = SMSCenter.DbJobCommander.DbJobMessageTemp.DBJobMessageTemp.GetMessageTextParts(_msgTemp);

            string recipientIds = string.Empty;

            foreach (AddressListRecipient r in _rcpList)
            {
                recipientIds += recipientIds.Equals(string.Empty) ? r.ListRecipientId.ToString() : ("," + r.ListRecipientId.ToString());
            }

            DBJobRecipientTemp.BulkInsertFromRecipientIdString
                (_msgTemp.MessageId, recipientIds, _msgTemp.IsPersonalized, _msgTemp.Text,
                _textParts[0], _textParts[1], _textParts[2], _textParts[3], _textParts[4], _textParts[5], _textParts[6], _textParts[7], _textParts[8]);

            // Recipient settings use the schedule's permission flags and must be applied before
            // the draft is read back and copied.
            DBJobMessageTemp.UpdateRecipientSettings(0, _msgTemp.UserId, _msgTemp.MessageId, _msgTemp.MessageType.Key, _msgTemp.MessageType.Id, _msgTemp.Priority, schM.PermissionStatus, schM.KVKKPermissionStatus, false, 0);
            _msgTemp.Read();

            int gatewayMessageId = DBJobMessageTemp.CreateGatewayMessage(_msgTemp.MessageId, 0);

            // The draft is deleted once the gateway message exists. Its MessageId is not used
            // after this.
            _msgTemp.Delete(0, _msgTemp.MessageId);

            return gatewayMessageId;
        }

        /// <summary>
        /// The base service is started before the timer is enabled, so the first tick sees the
        /// updated status.
        /// </summary>
        protected override void start()
        {
            base.start();
            scheduleCheckTimer.Enabled = true;
        }

        protected override void stop()
        {
            // The timer is disabled first. A tick already queued is then stopped by the status
            // check in ClockOnRaise.
            scheduleCheckTimer.Enabled = false;
            base.stop();
        }

        /// <summary>
        /// Persists the schedule through its own Create and returns the same instance.
        /// </summary>
        public ScheduleMessage ScheduleMessage_Create(ScheduleMessage schMessg)
        {
            schMessg.Create();
            
            return schMessg;
        }

        /// <summary>
        /// Reads into a new instance. What an unknown id yields depends on ScheduleMessage.Read.
        /// </summary>
        public ScheduleMessage ScheduleMessage_Read(int scheduleId)
        {
            ScheduleMessage _schMessg = new ScheduleMessage();
            _schMessg.Read(scheduleId);
            
            return _schMessg;
        }

        /// <summary>
        /// Update here does not take ScheduleLock, so it can run while a timer pass is processing
        /// schedules.
        /// </summary>
        public ScheduleMessage ScheduleMessage_Update(ScheduleMessage schMessg)
        {
            schMessg.Update();
            return schMessg;
        }

        public void ScheduleMessage_Delete(int scheduleId)
        {
            ScheduleMessage _schMessg = new ScheduleMessage();
            _schMessg.Delete(scheduleId);
        }

        /// <summary>
        /// The wrappers from here down pass their arguments straight to ScheduleMessage or
        /// ScheduleMessageItem static methods.
        /// </summary>
        public DataTable ScheduleMessage_GetListByUserId(int userId)
        {
            return ScheduleMessage.GetListByUserId(userId);
        }

        /// <summary>
        /// totalCount is filled by the underlying pageable query.
        /// </summary>
        public DataTable ScheduleMessage_GetListByUserIdPageable(int userId, int pageIndex, int pageSize, DateTime fromDate, DateTime toDate, out int totalCount)
        {
            return ScheduleMessage.GetListByUserIdPageable(userId, pageIndex, pageSize, fromDate, toDate, out totalCount);
        }

        public int ScheduleMessage_GetUsingAddressLists(int userId, int listId)
        {
            return ScheduleMessage.GetUsingAddressLists(userId, listId);
        }
        
        public List<ScheduleMessage> ScheduleMessage_GetListUsingAddressList(int userId, int listId)
        {
            return ScheduleMessage.GetListUsingAddressList(userId, listId);
        }

        public int ScheduleMessage_GetUsingCustomFields(int userId, int customFieldId)
        {
            return ScheduleMessage.GetUsingCustomFields(userId, customFieldId);
        }
        
        public List<ScheduleMessage> ScheduleMessage_GetListUsingCustomFields(int userId, int customFieldId)
        {
            return ScheduleMessage.GetListUsingCustomFields(userId, customFieldId);
        }

        /// <summary>
        /// This is the same query CheckScheduleMessages runs with DateTime.Now, open to callers
        /// with any date.
        /// </summary>
        public List<ScheduleMessage> ScheduleMessage_GetScheduleList(DateTime nextProcessDate)
        {
            return ScheduleMessage.GetScheduleList(nextProcessDate);
        }

        public DataTable ScheduleMessageItem_GetListByScheduleId(int scheduleMessageId)
        {
            return ScheduleMessageItem.GetListByScheduleId(scheduleMessageId);
        }
    }
}
