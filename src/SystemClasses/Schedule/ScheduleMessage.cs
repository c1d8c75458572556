/*
 * Holds one scheduled message definition (sender name, text, recipient sources, permission
 * statuses and period settings) and moves it to and from the System database through the
 * ScheduleMessage_* stored procedures. Enum values are kept in private byte fields and
 * multi-valued settings in public List<int> fields. Private string properties turn the lists into
 * comma-joined text and the file map and file definer into XML, and those list and XML values
 * reach the database only in that string form. Writes build their parameters with AddParameters,
 * chosen by DalAddParameters. Reads go through ReadParametersFromReader or through matching object
 * initializers, which turn NULL columns into empty strings, 0, DateTime.MinValue or an Ignore
 * status. Instance methods Create, Read, Update and Delete work on the current ScheduleId; static
 * methods return tables, counts or lists filtered by user, address list, custom field or next
 * process date.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using CMFNET.CommonLibrary.Data;
using SMSCenter.DatabaseBlock;
using SMSCenter.Gateway.MessageTypes;
using SMSCenter.SystemClasses.Address;

namespace SMSCenter.SystemClasses.Schedule
{
    /// <summary>
    /// Marked [Serializable], so serializing an instance carries all of its fields, including the
    /// private byte fields behind the enum properties and the public List&lt;int&gt; fields, not
    /// just the public properties.
    /// </summary>
    [Serializable()]
    public class ScheduleMessage
    {
        #region public variable

        public int ScheduleId { get; set; }

        public int UserId { get; set; }

        public string ScheduleName { get; set; }

        /// <summary>
        /// The enum is held as a byte. The getter turns the byte into its decimal text and parses
        /// that back with Enum.Parse, so a stored 2 becomes the EScheduleType value 2. A number
        /// with no named member still parses, giving an unnamed enum value rather than an error.
        /// The setter casts to byte, which keeps only the low eight bits of the enum value.
        /// </summary>
        public EScheduleType ScheduleType
        {
            get { return (EScheduleType)Enum.Parse(typeof(EScheduleType), scheduleType.ToString()); }
            set { scheduleType = (byte)value; }
        }

        /// <summary>
        /// Backing byte for ScheduleType; ReadParametersFromReader and the list initializers assign
        /// it straight from the ScheduleType column without going through the setter.
        /// </summary>
        private byte scheduleType;

        /// <summary>
        /// Custom field ids for the message. The field is null on a new instance until assigned;
        /// null and an empty list both serialize to "", which AddParameters sends as DBNull.
        /// </summary>
        public List<int> CustomFieldIds;

        /// <summary>
        /// Storage form used by AddParameters and the readers. The getter joins [4, 9] into "4,9",
        /// and the setter rebuilds the list from such text.
        /// </summary>
        private string customFieldIds
        {
            get
            {
                if (CustomFieldIds != null)
                {
                    return String.Join(",", CustomFieldIds);
                }

                return "";
            }
            set
            {
                // Null or "" yields a new empty list, so any instance loaded from the database
                // ends up with a list, never null. Each piece goes through int.Parse: "4,9" gives
                // [4, 9]; "4,,9" or a trailing comma produces an empty piece and throws
                // FormatException; " 9" parses because int.Parse allows surrounding white space.
                CustomFieldIds = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        /// <summary>
        /// Read-only public copy of the same joined text for callers outside the class; it has no
        /// setter, so changes go through the CustomFieldIds list itself.
        /// </summary>
        public string CustomFieldIdsStr
        {
            get
            {
                if (CustomFieldIds != null)
                {
                    return String.Join(",", CustomFieldIds);
                }

                return "";
            }
        }

        public string FromName { get; set; }

        public string Text { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// Same byte round trip as ScheduleType, applied to the gateway MessageType enum; an
        /// unnamed number in the column still parses.
        /// </summary>
        public MessageType MessageType
        {
            get { return (MessageType)Enum.Parse(typeof(MessageType), messageType.ToString()); }
            set { messageType = (byte)value; }
        }

        public bool IsPersonalized { get; set; }

        private byte messageType;

        /// <summary>
        /// Same byte round trip. The constructor sets WhiteList, but a row whose PermissionStatus
        /// column is NULL loads as Ignore, so a fresh instance and a loaded one can start from
        /// different values.
        /// </summary>
        public EPermissionStatus PermissionStatus
        {
            get
            {
                return
                    (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), permissionStatus.ToString());
            }
            set
            {
                permissionStatus = (byte)value;
            }
        }

        /// <summary>
        /// Mirrors PermissionStatus for the KVKK status, with the same WhiteList constructor
        /// default and the same Ignore value for a NULL column.
        /// </summary>
        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            get
            {
                return
                    (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kvkkPermissionStatus.ToString());
            }
            set
            {
                kvkkPermissionStatus = (byte)value;
            }
        }

        private byte permissionStatus;

        private byte kvkkPermissionStatus;

        /// <summary>
        /// Free-text recipients entered directly; null or "" is stored as NULL and comes back as
        /// "".
        /// </summary>
        public string RecipientFromInput { get; set; }

        /// <summary>
        /// Liste Id si (yada Id leri)
        /// </summary>
        private string recipientFromList
        {
            // Uses the same join and split rules as customFieldIds: [12, 15] is stored as "12,15",
            // and a NULL column read back becomes an empty list.
            get
            {
                if (RecipientFromList != null)
                {
                    return String.Join(",", RecipientFromList);
                }

                return "";
            }
            set
            {
                RecipientFromList = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        /// <summary>
        /// Backing list for recipientFromList. It is null only on instances built in code and not
        /// yet assigned, because every read path passes "" for NULL and the setter turns "" into a
        /// new list.
        /// </summary>
        public List<int> RecipientFromList;

        public string RecipientFromListStr
        {
            get
            {
                if (RecipientFromList != null)
                {
                    return String.Join(",", RecipientFromList);
                }

                return "";
            }
        }

        /// <summary>
        /// Firma rehberi Id si
        /// </summary>
        private string recipientFromListRecipient
        {
            // Same join and split rules as recipientFromList, applied to
            // RecipientFromListRecipient.
            get
            {
                if (RecipientFromListRecipient != null)
                {
                    return String.Join(",", RecipientFromListRecipient);
                }

                return "";
            }
            set
            {
                RecipientFromListRecipient = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        public List<int> RecipientFromListRecipient;

        public string RecipientFromListRecipientStr
        {
            get
            {
                if (RecipientFromListRecipient != null)
                {
                    return String.Join(",", RecipientFromListRecipient);
                }

                return "";
            }
        }

        /// <summary>
        /// Stored as given; null or "" is written as NULL and read back as "".
        /// </summary>
        public string RecipientFromFilePath { get; set; }

        private string recipientFromFileMap
        {
            get { return AddressListRecipientImportMap.ToXml(RecipientFromFileMap); }
            set { RecipientFromFileMap = AddressListRecipientImportMap.FromXml(value); }
        }

        public AddressListRecipientImportMap RecipientFromFileMap { get; set; }

        /// <summary>
        /// XML form of RecipientFromFileDefiner. It is converted through OleDbFileDefiner.ToXml and
        /// FromXml in the same way, and a NULL column is handed to FromXml as "".
        /// </summary>
        private string recipientFromFileDefiner
        {
            get { return OleDbFileDefiner.ToXml(RecipientFromFileDefiner); }
            set { RecipientFromFileDefiner = OleDbFileDefiner.FromXml(value); }
        }

        public OleDbFileDefiner RecipientFromFileDefiner { get; set; }

        /// <summary>
        /// Byte-backed like the other enum properties and parsed back through the same decimal-text
        /// round trip.
        /// </summary>
        public EPeriodType PeriodType
        {
            get { return (EPeriodType)Enum.Parse(typeof(EPeriodType), periodType.ToString()); }
            set { periodType = (byte)value; }
        }

        private byte periodType;

        /// <summary>
        /// Storage form of HoursOfDay, with the same join and split rules as the other list
        /// properties.
        /// </summary>
        private string hoursOfDay
        {
            get
            {
                if (HoursOfDay != null)
                {
                    return String.Join(",", HoursOfDay);
                }

                return "";
            }
            set
            {
                // ReadParametersFromReader trims the column before this setter runs, so " 8,14 "
                // becomes [8, 14]. Inner spaces as in "8, 14" also parse because int.Parse accepts
                // white space around each piece.
                HoursOfDay = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        /// <summary>
        /// No range or duplicate check is made anywhere in the class; whatever ints the list holds
        /// are joined and stored as given.
        /// </summary>
        public List<int> HoursOfDay;

        public string HoursOfDayStr
        {
            get
            {
                if (HoursOfDay != null)
                {
                    return String.Join(",", HoursOfDay);
                }

                return "";
            }
        }

        /// <summary>
        /// Same rules as hoursOfDay. Inside this class the simple name DayOfWeek resolves to the
        /// List&lt;int&gt; field, not to System.DayOfWeek, so any use of the framework type here
        /// must be fully qualified.
        /// </summary>
        private string dayOfWeek
        {
            get
            {
                if (DayOfWeek != null)
                {
                    return String.Join(",", DayOfWeek);
                }

                return "";
            }
            set
            {
                DayOfWeek = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        public List<int> DayOfWeek;

        public string DayOfWeekStr
        {
            get
            {
                if (DayOfWeek != null)
                {
                    return String.Join(",", DayOfWeek);
                }

                return "";
            }
        }

        /// <summary>
        /// Same join and split rules as hoursOfDay, including the trim applied by
        /// ReadParametersFromReader.
        /// </summary>
        private string dayOfMonth
        {
            get
            {
                if (DayOfMonth != null)
                {
                    return String.Join(",", DayOfMonth);
                }

                return "";
            }
            set
            {
                DayOfMonth = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        public List<int> DayOfMonth;

        public string DayOfMonthStr
        {
            get
            {
                if (DayOfMonth != null)
                {
                    return String.Join(",", DayOfMonth);
                }

                return "";
            }
        }

        /// <summary>
        /// Same join and split rules as hoursOfDay, including the trim applied by
        /// ReadParametersFromReader.
        /// </summary>
        private string monthOfYear
        {
            get
            {
                if (MonthOfYear != null)
                {
                    return String.Join(",", MonthOfYear);
                }

                return "";
            }
            set
            {
                MonthOfYear = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList();
            }
        }

        public List<int> MonthOfYear;

        public string MonthOfYearStr
        {
            get
            {
                if (MonthOfYear != null)
                {
                    return String.Join(",", MonthOfYear);
                }

                return "";
            }
        }

        /// <summary>
        /// Sadece kodlama sırasında ilgili referansları direk bağlamak için kullanılacak
        /// </summary>
        public int ReferenceId { get; set; }

        /// <summary>
        /// Sadece kodlama sırasında ilgili referansları direk bağlamak için kullanılacak
        /// </summary>
        public string ReferenceTable { get; set; }

        /// <summary>
        /// Create stamps this with the local time just before saving. Unlike the four dates below,
        /// AddParameters sends it even when it still holds DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime UpdateDate { get; set; }

        public DateTime ExpireDate { get; set; }

        /// <summary>
        /// None of the methods in this class set LastProcessDate or NextProcessDate.
        /// GetScheduleList only passes a caller-supplied next process date to its procedure.
        /// </summary>
        public DateTime LastProcessDate { get; set; }

        public DateTime NextProcessDate { get; set; }

        public bool IsActive { get; set; }

        public bool IsDraft { get; set; }

        #endregion public variable Bitiş

        #region Constructor

        /// <summary>
        /// A new instance starts active, as a draft, with both permission statuses at WhiteList.
        /// Its lists stay null and its dates stay at DateTime.MinValue until they are assigned or
        /// read.
        /// </summary>
        public ScheduleMessage()
        {
            IsActive = true;
            IsDraft = true;
            PermissionStatus = EPermissionStatus.WhiteList;
            KVKKPermissionStatus = EKVKKPermissionStatus.WhiteList;
        }

        #endregion Constructor Bitiş

        #region Private Function

        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            // For All, @ScheduleId must stay at index 0, because Create reads the generated id
            // from parameters[0] by position.
            if (addParam == DalAddParameters.All)
            {
                parameters.Add(new SqlParameter("@ScheduleId", ScheduleId) { Direction = System.Data.ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.Update ||
                     addParam == DalAddParameters.Read)
            {
                parameters.Add(new SqlParameter("@ScheduleId", ScheduleId) { Direction = System.Data.ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.Update ||
                addParam == DalAddParameters.All)
            {
                // Parameter names here must match the stored procedures' parameter names; the
                // column list is kept in step with ReadParametersFromReader and the two list
                // initializers.
                parameters.Add(new SqlParameter("@UserId", UserId) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ScheduleName", ScheduleName) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ScheduleType", ScheduleType) { Direction = System.Data.ParameterDirection.Input });
                // Each optional text column follows one rule: null or "" becomes DBNull. An empty
                // list, which joins to "", is therefore stored as NULL, and the readers map that
                // back to an empty list.
                parameters.Add(new SqlParameter("@CustomFieldIds", string.IsNullOrEmpty(customFieldIds) ? DBNull.Value : (object)customFieldIds) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@FromName", string.IsNullOrEmpty(FromName) ? DBNull.Value : (object)FromName) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@Text", string.IsNullOrEmpty(Text) ? DBNull.Value : (object)Text) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@Subject", string.IsNullOrEmpty(Subject) ? DBNull.Value : (object)Subject) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@MessageType", MessageType) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@IsPersonalized", IsPersonalized) { Direction = System.Data.ParameterDirection.Input });
                // The raw backing bytes go out here, so a value that Enum.Parse would return as an
                // unnamed number is still stored unchanged.
                parameters.Add(new SqlParameter("@PermissionStatus", permissionStatus) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@KvkkPermissionStatus", kvkkPermissionStatus) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RecipientFromInput", string.IsNullOrEmpty(RecipientFromInput) ? DBNull.Value : (object)RecipientFromInput) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RecipientFromList", string.IsNullOrEmpty(recipientFromList) ? DBNull.Value : (object)recipientFromList) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RecipientFromListRecipient", string.IsNullOrEmpty(recipientFromListRecipient) ? DBNull.Value : (object)recipientFromListRecipient) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RecipientFromFilePath", string.IsNullOrEmpty(RecipientFromFilePath) ? DBNull.Value : (object)RecipientFromFilePath) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RecipientFromFileMap", string.IsNullOrEmpty(recipientFromFileMap) ? DBNull.Value : (object)recipientFromFileMap) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@RecipientFromFileDefiner", string.IsNullOrEmpty(recipientFromFileDefiner) ? DBNull.Value : (object)recipientFromFileDefiner) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@PeriodType", PeriodType) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@HoursOfDay", string.IsNullOrEmpty(hoursOfDay) ? DBNull.Value : (object)hoursOfDay) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@DayOfWeek", string.IsNullOrEmpty(dayOfWeek) ? DBNull.Value : (object)dayOfWeek) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@DayOfMonth", string.IsNullOrEmpty(dayOfMonth) ? DBNull.Value : (object)dayOfMonth) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@MonthOfYear", string.IsNullOrEmpty(monthOfYear) ? DBNull.Value : (object)monthOfYear) { Direction = System.Data.ParameterDirection.Input });
                // ReferenceId is sent even when it is 0, while a NULL ReferenceId column is read
                // back as 0, so 0 and NULL both load as 0.
                parameters.Add(new SqlParameter("@ReferenceId", ReferenceId) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ReferenceTable", string.IsNullOrEmpty(ReferenceTable) ? DBNull.Value : (object)ReferenceTable) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@CreateDate", CreateDate) { Direction = System.Data.ParameterDirection.Input });
                // DateTime.MinValue is the empty marker for these four dates: MinValue goes out as
                // DBNull, and a NULL column comes back as MinValue through the readers.
                parameters.Add(new SqlParameter("@UpdateDate", UpdateDate == DateTime.MinValue ? DBNull.Value : (object)UpdateDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@ExpireDate", ExpireDate == DateTime.MinValue ? DBNull.Value : (object)ExpireDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@LastProcessDate", LastProcessDate == DateTime.MinValue ? DBNull.Value : (object)LastProcessDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@NextProcessDate", NextProcessDate == DateTime.MinValue ? DBNull.Value : (object)NextProcessDate) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@IsActive", IsActive) { Direction = System.Data.ParameterDirection.Input });
                parameters.Add(new SqlParameter("@IsDraft", IsDraft) { Direction = System.Data.ParameterDirection.Input });
            }

            return parameters;
        }

        /// <summary>
        /// Copies the current reader row into instance by writing backing bytes and storage
        /// properties directly, so the list and XML conversions run on the stored text. Columns
        /// cast without a DBNull check (the ids, ScheduleName, ScheduleType, MessageType,
        /// IsPersonalized, PeriodType, CreateDate, IsActive, IsDraft) throw InvalidCastException
        /// when NULL. The other columns map NULL to "", 0, DateTime.MinValue or Ignore. It is
        /// static with an explicit target so GetScheduleList can fill fresh objects through the
        /// same code.
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, ScheduleMessage instance)
        {
            instance.ScheduleId = (int)_reader["ScheduleId"];
            instance.UserId = (int)_reader["UserId"];
            instance.ScheduleName = (string)_reader["ScheduleName"];
            instance.scheduleType = (byte)_reader["ScheduleType"];
            // Assigning the private storage property runs its setter, so the stored "4,9" ends up
            // as the list [4, 9] in CustomFieldIds.
            instance.customFieldIds = _reader["CustomFieldIds"] == DBNull.Value ? "" : (string)_reader["CustomFieldIds"];
            instance.FromName = _reader["FromName"] == DBNull.Value ? "" : (string)_reader["FromName"];
            instance.Text = _reader["Text"] == DBNull.Value ? "" : (string)_reader["Text"];
            instance.Subject = _reader["Subject"] == DBNull.Value ? "" : (string)_reader["Subject"];
            instance.messageType = (byte)_reader["MessageType"];
            instance.IsPersonalized = (bool)_reader["IsPersonalized"];
            // A NULL permission column loads as Ignore, not as the WhiteList default the
            // constructor sets.
            instance.permissionStatus = _reader["PermissionStatus"] == DBNull.Value ? (byte)EPermissionStatus.Ignore : (byte)_reader["PermissionStatus"];
            instance.kvkkPermissionStatus = _reader["KVKKPermissionStatus"] == DBNull.Value ? (byte)EKVKKPermissionStatus.Ignore : (byte)_reader["KVKKPermissionStatus"];
            instance.RecipientFromInput = _reader["RecipientFromInput"] == DBNull.Value ? "" : (string)_reader["RecipientFromInput"];
            instance.recipientFromList = _reader["RecipientFromList"] == DBNull.Value ? "" : (string)_reader["RecipientFromList"];
            instance.recipientFromListRecipient = _reader["RecipientFromListRecipient"] == DBNull.Value ? "" : (string)_reader["RecipientFromListRecipient"];
            instance.RecipientFromFilePath = _reader["RecipientFromFilePath"] == DBNull.Value ? "" : (string)_reader["RecipientFromFilePath"];
            // An empty string here is passed on to AddressListRecipientImportMap.FromXml rather
            // than leaving RecipientFromFileMap untouched.
            instance.recipientFromFileMap = _reader["RecipientFromFileMap"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileMap"];
            instance.recipientFromFileDefiner = _reader["RecipientFromFileDefiner"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileDefiner"];
            instance.periodType = (byte)_reader["PeriodType"];
            // Only the four period columns are trimmed before splitting. A value of "   "
            // therefore trims to "" and yields an empty list, whereas untrimmed it would reach
            // int.Parse as a blank piece and throw FormatException.
            instance.hoursOfDay = _reader["HoursOfDay"] == DBNull.Value ? "" : ((string)_reader["HoursOfDay"]).Trim();
            instance.dayOfWeek = _reader["DayOfWeek"] == DBNull.Value ? "" : ((string)_reader["DayOfWeek"]).Trim();
            instance.dayOfMonth = _reader["DayOfMonth"] == DBNull.Value ? "" : ((string)_reader["DayOfMonth"]).Trim();
            instance.monthOfYear = _reader["MonthOfYear"] == DBNull.Value ? "" : ((string)_reader["MonthOfYear"]).Trim();
            instance.ReferenceId = _reader["ReferenceId"] == DBNull.Value ? 0 : (int)_reader["ReferenceId"];
            instance.ReferenceTable = _reader["ReferenceTable"] == DBNull.Value ? "" : (string)_reader["ReferenceTable"];
            instance.CreateDate = (DateTime)_reader["CreateDate"];
            instance.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
            instance.ExpireDate = _reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ExpireDate"];
            instance.LastProcessDate = _reader["LastProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastProcessDate"];
            instance.NextProcessDate = _reader["NextProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["NextProcessDate"];
            instance.IsActive = (bool)_reader["IsActive"];
            instance.IsDraft = (bool)_reader["IsDraft"];
        }

        /// <summary>
        /// Instance form used by Read to fill this object from the current row.
        /// </summary>
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        #endregion Private Function

        #region Database Methods

        public int Create()
        {
            CreateDate = DateTime.Now;
            List<SqlParameter> parameters = AddParameters(DalAddParameters.All);
            int status = MainSystem.Context.Databases.System.ExecuteNonQuery("ScheduleMessage_Create", System.Data.CommandType.StoredProcedure, parameters.ToArray());
            // Unboxing to int needs the procedure to write a non-NULL id into the InputOutput
            // parameter; DBNull here throws InvalidCastException.
            ScheduleId = (int)parameters[0].Value;
            return status;
        }

        /// <summary>
        /// ScheduleId is set first because Read() builds its only parameter from that property.
        /// </summary>
        public void Read(int scheduleId)
        {
            ScheduleId = scheduleId;
            Read();
        }

        /// <summary>
        /// Loads the row for the current ScheduleId through ScheduleMessage_Read.
        /// CommandBehavior.CloseConnection makes ADO.NET close the connection when the reader
        /// closes.
        /// </summary>
        public void Read()
        {
            List<SqlParameter> parameters = AddParameters(DalAddParameters.Read);

            MainSystem.Context.Databases.System.ExecuteReader("ScheduleMessage_Read", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, parameters.ToArray(),
                                              (_reader) =>
                                              {
                                                  // Only the first row is used. If the procedure
                                                  // returns no row, the instance keeps whatever values
                                                  // it already had.
                                                  if (_reader.Read())
                                                  {
                                                      ReadParametersFromReader(_reader);
                                                  }
                                              });
        }

        /// <summary>
        /// Stamps UpdateDate with the local time, then sends ScheduleId and every column.
        /// CreateDate goes out as the instance holds it, DateTime.MinValue included, because only
        /// the four later dates get the MinValue-to-DBNull mapping.
        /// </summary>
        public int Update()
        {
            UpdateDate = DateTime.Now;
            List<SqlParameter> parameters = AddParameters(DalAddParameters.Update);
            return MainSystem.Context.Databases.System.ExecuteNonQuery("ScheduleMessage_Update", System.Data.CommandType.StoredProcedure, parameters.ToArray());
        }

        /// <summary>
        /// ScheduleId is set first because Delete() sends only that property.
        /// </summary>
        public int Delete(int scheduleId)
        {
            ScheduleId = scheduleId;
            return Delete();
        }

        public int Delete()
        {
            List<SqlParameter> parameters = AddParameters(DalAddParameters.Read);
            return MainSystem.Context.Databases.System.ExecuteNonQuery("ScheduleMessage_Delete", System.Data.CommandType.StoredProcedure, parameters.ToArray());
        }

        /// <summary>
        /// Returns the procedure's result set as a DataTable without mapping it to ScheduleMessage
        /// objects, so its columns are whatever ScheduleMessage_GetListByUserId selects.
        /// </summary>
        public static System.Data.DataTable GetListByUserId(int userId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            return MainSystem.Context.Databases.System.ExecuteDataTable("ScheduleMessage_GetListByUserId", System.Data.CommandType.StoredProcedure, parameters.ToArray());
        }

        public static System.Data.DataTable GetListByUserIdPageable(int userId, int pageIndex, int pageSize, DateTime fromDate, DateTime toDate, out int totalCount)
        {
            // An out parameter must be assigned before its value is read, and this 0 only seeds
            // the Output parameter created just below.
            totalCount = 0;
            SqlParameter[] sqlParameters = new SqlParameter[]
                {
                    new SqlParameter("@UserId", userId),
                    new SqlParameter("@PageIndex", pageIndex),
                    new SqlParameter("@PageSize", pageSize),
                    new SqlParameter("@DateFrom", fromDate),
                    new SqlParameter("@DateTo", toDate),
                    new SqlParameter("@TotalCount", totalCount) { Direction = System.Data.ParameterDirection.Output }
                };

            // The output value is available only after ExecuteDataTable returns, so the count is
            // read afterwards.
            var dt = MainSystem.Context.Databases.System.ExecuteDataTable("ScheduleMessage_GetListByUserIdPageable", System.Data.CommandType.StoredProcedure, sqlParameters);

            // The count is read from the last array entry, so @TotalCount must stay last if
            // parameters are added. A NULL output gives 0.
            totalCount = sqlParameters[sqlParameters.Length - 1].Value == DBNull.Value
                             ? 0
                             : (int)sqlParameters[sqlParameters.Length - 1].Value;

            return dt;
        }
        /// <summary>
        /// Returns the scalar from ScheduleMessage_GetUsingAddressLists for one user and list. The
        /// direct cast needs an int result; a null or DBNull result from the helper makes the cast
        /// throw.
        /// </summary>
        public static int GetUsingAddressLists(int userId, int listId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@ListId", listId) { Direction = System.Data.ParameterDirection.Input });
            return (int)MainSystem.Context.Databases.System.ExecuteScalar("ScheduleMessage_GetUsingAddressLists", System.Data.CommandType.StoredProcedure, parameters.ToArray());
        }

        /// <summary>
        /// Builds one ScheduleMessage per row through an object initializer that repeats the column
        /// mapping of ReadParametersFromReader. It can set the private storage properties and bytes
        /// because the initializer sits inside the class. It uses CommandBehavior.Default rather
        /// than CloseConnection.
        /// </summary>
        public static List<ScheduleMessage> GetListUsingAddressList(int userId, int listId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@ListId", listId) { Direction = System.Data.ParameterDirection.Input });

            List<ScheduleMessage> _scheduleMessageList = new List<ScheduleMessage>();

            MainSystem.Context.Databases.System.ExecuteReader("ScheduleMessage_GetListUsingAddressList", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.Default, parameters.ToArray(),
                                              (_reader) =>
                                              {
                                                  // An empty result set leaves the loop unentered and
                                                  // returns an empty list, not null.
                                                  while (_reader.Read())
                                                  {
                                                      // The constructor runs before the initializer, and
                                                      // each of its defaults (IsActive, IsDraft, both
                                                      // permission bytes) is overwritten by the row
                                                      // values.
                                                      var scheduleMessage = new ScheduleMessage
                                                                  {
                                                                      ScheduleId = (int)_reader["ScheduleId"],
                                                                      UserId = (int)_reader["UserId"],
                                                                      ScheduleName = (string)_reader["ScheduleName"],
                                                                      scheduleType = (byte)_reader["ScheduleType"],
                                                                      customFieldIds = _reader["CustomFieldIds"] == DBNull.Value ? "" : (string)_reader["CustomFieldIds"],
                                                                      FromName = _reader["FromName"] == DBNull.Value ? "" : (string)_reader["FromName"],
                                                                      Text = _reader["Text"] == DBNull.Value ? "" : (string)_reader["Text"],
                                                                      Subject = _reader["Subject"] == DBNull.Value ? "" : (string)_reader["Subject"],
                                                                      messageType = (byte)_reader["MessageType"],
                                                                      IsPersonalized = (bool)_reader["IsPersonalized"],
                                                                      permissionStatus = _reader["PermissionStatus"] == DBNull.Value ? (byte)EPermissionStatus.Ignore : (byte)_reader["PermissionStatus"],
                                                                      kvkkPermissionStatus = _reader["KVKKPermissionStatus"] == DBNull.Value ? (byte)EKVKKPermissionStatus.Ignore : (byte)_reader["KVKKPermissionStatus"],
                                                                      RecipientFromInput = _reader["RecipientFromInput"] == DBNull.Value ? "" : (string)_reader["RecipientFromInput"],
                                                                      recipientFromList = _reader["RecipientFromList"] == DBNull.Value ? "" : (string)_reader["RecipientFromList"],
                                                                      recipientFromListRecipient = _reader["RecipientFromListRecipient"] == DBNull.Value ? "" : (string)_reader["RecipientFromListRecipient"],
                                                                      RecipientFromFilePath = _reader["RecipientFromFilePath"] == DBNull.Value ? "" : (string)_reader["RecipientFromFilePath"],
                                                                      recipientFromFileMap = _reader["RecipientFromFileMap"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileMap"],
                                                                      recipientFromFileDefiner = _reader["RecipientFromFileDefiner"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileDefiner"],
                                                                      periodType = (byte)_reader["PeriodType"],
                                                                      hoursOfDay = _reader["HoursOfDay"] == DBNull.Value ? "" : (string)_reader["HoursOfDay"],
                                                                      dayOfWeek = _reader["DayOfWeek"] == DBNull.Value ? "" : (string)_reader["DayOfWeek"],
                                                                      dayOfMonth = _reader["DayOfMonth"] == DBNull.Value ? "" : (string)_reader["DayOfMonth"],
                                                                      monthOfYear = _reader["MonthOfYear"] == DBNull.Value ? "" : (string)_reader["MonthOfYear"],
                                                                      ReferenceId = _reader["ReferenceId"] == DBNull.Value ? 0 : (int)_reader["ReferenceId"],
                                                                      ReferenceTable = _reader["ReferenceTable"] == DBNull.Value ? "" : (string)_reader["ReferenceTable"],
                                                                      CreateDate = (DateTime)_reader["CreateDate"],
                                                                      UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"],
                                                                      ExpireDate = _reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ExpireDate"],
                                                                      LastProcessDate = _reader["LastProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastProcessDate"],
                                                                      NextProcessDate = _reader["NextProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["NextProcessDate"],
                                                                      IsActive = (bool)_reader["IsActive"],
                                                                      IsDraft = (bool)_reader["IsDraft"],
                                                                  };
                                                      _scheduleMessageList.Add(scheduleMessage);
                                                  }
                                              });
            return _scheduleMessageList;
        }

        /// <summary>
        /// Same pattern as GetUsingAddressLists, keyed by custom field id; the result must be a
        /// non-NULL int for the cast to succeed.
        /// </summary>
        public static int GetUsingCustomFields(int userId, int customFieldId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@CustomFieldId", customFieldId) { Direction = System.Data.ParameterDirection.Input });
            return (int)MainSystem.Context.Databases.System.ExecuteScalar("ScheduleMessage_GetUsingCustomFields", System.Data.CommandType.StoredProcedure, parameters.ToArray());
        }

        public static List<ScheduleMessage> GetListUsingCustomFields(int userId, int listId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            parameters.Add(new SqlParameter("@CustomFieldId", listId) { Direction = System.Data.ParameterDirection.Input });

            List<ScheduleMessage> _scheduleMessageList = new List<ScheduleMessage>();

            MainSystem.Context.Databases.System.ExecuteReader("ScheduleMessage_GetListUsingCustomFields", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.Default, parameters.ToArray(),
                                              (_reader) =>
                                              {
                                                  while (_reader.Read())
                                                  {
                                                      // As in GetListUsingAddressList, the constructor
                                                      // defaults are replaced by the row values, and the
                                                      // period columns are not trimmed before splitting.
                                                      var scheduleMessage = new ScheduleMessage
                                                                  {
                                                                      ScheduleId = (int)_reader["ScheduleId"],
                                                                      UserId = (int)_reader["UserId"],
                                                                      ScheduleName = (string)_reader["ScheduleName"],
                                                                      scheduleType = (byte)_reader["ScheduleType"],
                                                                      customFieldIds = _reader["CustomFieldIds"] == DBNull.Value ? "" : (string)_reader["CustomFieldIds"],
                                                                      FromName = _reader["FromName"] == DBNull.Value ? "" : (string)_reader["FromName"],
                                                                      Text = _reader["Text"] == DBNull.Value ? "" : (string)_reader["Text"],
                                                                      Subject = _reader["Subject"] == DBNull.Value ? "" : (string)_reader["Subject"],
                                                                      messageType = (byte)_reader["MessageType"],
                                                                      IsPersonalized = (bool)_reader["IsPersonalized"],
                                                                      permissionStatus = _reader["PermissionStatus"] == DBNull.Value ? (byte)EPermissionStatus.Ignore : (byte)_reader["PermissionStatus"],
                                                                      kvkkPermissionStatus = _reader["KVKKPermissionStatus"] == DBNull.Value ? (byte)EKVKKPermissionStatus.Ignore : (byte)_reader["KVKKPermissionStatus"],
                                                                      RecipientFromInput = _reader["RecipientFromInput"] == DBNull.Value ? "" : (string)_reader["RecipientFromInput"],
                                                                      recipientFromList = _reader["RecipientFromList"] == DBNull.Value ? "" : (string)_reader["RecipientFromList"],
                                                                      recipientFromListRecipient = _reader["RecipientFromListRecipient"] == DBNull.Value ? "" : (string)_reader["RecipientFromListRecipient"],
                                                                      RecipientFromFilePath = _reader["RecipientFromFilePath"] == DBNull.Value ? "" : (string)_reader["RecipientFromFilePath"],
                                                                      recipientFromFileMap = _reader["RecipientFromFileMap"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileMap"],
                                                                      recipientFromFileDefiner = _reader["RecipientFromFileDefiner"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileDefiner"],
                                                                      periodType = (byte)_reader["PeriodType"],
                                                                      hoursOfDay = _reader["HoursOfDay"] == DBNull.Value ? "" : (string)_reader["HoursOfDay"],
                                                                      dayOfWeek = _reader["DayOfWeek"] == DBNull.Value ? "" : (string)_reader["DayOfWeek"],
                                                                      dayOfMonth = _reader["DayOfMonth"] == DBNull.Value ? "" : (string)_reader["DayOfMonth"],
                                                                      monthOfYear = _reader["MonthOfYear"] == DBNull.Value ? "" : (string)_reader["MonthOfYear"],
                                                                      ReferenceId = _reader["ReferenceId"] == DBNull.Value ? 0 : (int)_reader["ReferenceId"],
                                                                      ReferenceTable = _reader["ReferenceTable"] == DBNull.Value ? "" : (string)_reader["ReferenceTable"],
                                                                      CreateDate = (DateTime)_reader["CreateDate"],
                                                                      UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"],
                                                                      ExpireDate = _reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ExpireDate"],
                                                                      LastProcessDate = _reader["LastProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastProcessDate"],
                                                                      NextProcessDate = _reader["NextProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["NextProcessDate"],
                                                                      IsActive = (bool)_reader["IsActive"],
                                                                      IsDraft = (bool)_reader["IsDraft"],
                                                                  };
                                                      _scheduleMessageList.Add(scheduleMessage);
                                                  }
                                              });
            return _scheduleMessageList;
        }

        /// <summary>
        /// Returns every row that ScheduleMessage_GetScheduleList yields for the given next process
        /// date; how the date selects rows is decided by the procedure. Each row is filled through
        /// ReadParametersFromReader, so the trimmed period columns apply here, and no rows gives an
        /// empty list.
        /// </summary>
        public static List<ScheduleMessage> GetScheduleList(DateTime nextProcessDate)
        {
            List<ScheduleMessage> _scheduleList = new List<ScheduleMessage>();
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@NextProcessDate", nextProcessDate) { Direction = System.Data.ParameterDirection.Input });
            MainSystem.Context.Databases.System.ExecuteReader("ScheduleMessage_GetScheduleList", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, parameters.ToArray(),
                                              (_reader) =>
                                              {
                                                  while (_reader.Read())
                                                  {
                                                      // A new instance per row is required because the
                                                      // list stores references; reusing one object would
                                                      // leave every entry showing the last row.
                                                      var _row = new ScheduleMessage();
                                                      ReadParametersFromReader(_reader, _row);
                                                      _scheduleList.Add(_row);
                                                  }
                                              });
            return _scheduleList;
        }

        #endregion Database Methods Bitiş
    }
}
