/*
 * Maps one job-detail row to an object and back. The class keeps enum-typed settings as raw bytes
 * and list and map settings as serialized strings, and exposes them through typed properties.
 * AddParameters turns the current field values into stored-procedure parameters for Create and
 * Update, and ReadParametersFromReader fills the fields from a result row for Read. In both
 * directions, empty strings, zero ids and DateTime.MinValue stand for database NULL. Smaller
 * methods update only the status, the report message id or the interactive message id of a given
 * job, two others read a recipient count back from an output parameter, and a last pair packs four
 * mail settings into one "&&&"-separated string and unpacks them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Transactions;
using SMSCenter.DatabaseBlock;
using CMFNET.CommonLibrary.Data;
using SMSCenter.DbJobCommander.CustomizedRecipient;
using SMSCenter.SystemClasses.Address;

namespace SMSCenter.DbJobCommander
{
    /// <summary>
    /// With this attribute, binary serialization stores the fields themselves: the raw byte fields
    /// behind the enum properties, the two int lists and the auto-property backing fields. The
    /// string views, which are computed properties with no field of their own, are not stored.
    /// </summary>
    [Serializable]
    public class DBJobDetail
    {
        /// <summary>
        /// Key for every database call that uses this object's state. Read(int) and
        /// UpdateDetailStatus overwrite it, while UpdateRelatedMessageId and
        /// UpdateInteractiveMessageId take their own job id and leave it alone.
        /// </summary>
        public int JobId { get; set; }
        /// <summary>
        /// Raw value behind JobDetailType. This byte, not the enum, is what AddParameters sends and
        /// what the reader fills. The getter converts it back by parsing its decimal text, so byte
        /// 3 becomes "3" and then the member with value 3. Enum.Parse accepts numeric text even
        /// when no member has that value.
        /// </summary>
        private byte jobDetailType;
        /// <summary>
        /// Ýþin detayýnýn, hangi tip iþ olduðu bilgisi
        /// </summary>
        public DbJobEnums.EDbJobDetailType JobDetailType { get { return (DbJobEnums.EDbJobDetailType)Enum.Parse(typeof(DbJobEnums.EDbJobDetailType), jobDetailType.ToString()); } set { jobDetailType = (byte)value; } }
        /// <summary>
        /// Raw value behind JobDetailStatus, handled the same way as jobDetailType. UpdateStatus
        /// reaches it through the enum property and casts back to byte rather than reading this
        /// field.
        /// </summary>
        private byte jobDetailStatus;
        /// <summary>
        /// Ýþin detayýnýn hangi durumda olduðu bilgisi
        /// </summary>
        public DbJobEnums.EDbJobDetailStatus JobDetailStatus { get { return (DbJobEnums.EDbJobDetailStatus)Enum.Parse(typeof(DbJobEnums.EDbJobDetailStatus), jobDetailStatus.ToString()); } set { jobDetailStatus = (byte)value; } }
        /// <summary>
        /// FromName, Text and Subject are written as NULL when empty and read back as "" when NULL,
        /// so null and "" cannot be told apart after a round trip.
        /// </summary>
        public string FromName { get; set; }
        public string Text { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Ýþin gideceði tarihi gösterir.
        /// Ýþin getirilirken belirtilen tarih-saat geçmiþi dikkate alýnacaktýr. Yani hemen gönderilecekse Now verilmelidir.
        /// Geçmiþ olarak da verilebilir, bu durumda da iþ Hemen gönderilecek gibi kabul edilir.
        /// </summary>
        public DateTime SendDate { get; set; }
        /// <summary>
        /// Ýþin Süresinin Biteceði Tarih
        /// </summary>
        public DateTime ExpireDate { get; set; }
        /// <summary>
        /// SMS kampanyalarý için personalized gönderilsin mi? (Özelleþtirilmiþ Gönderim)
        /// Bu özellik !!SADECE KULLANICI YÖNETÝMÝ ÝÇÝN!! geçerli olacaktýr.
        /// </summary>
        public bool IsPersonalized { get; set; }
        /// <summary>
        /// Raw byte behind PermissionStatus. A NULL column reads as 0, so the property then yields
        /// the member with value 0, or the bare value 0 if there is no such member.
        /// </summary>
        private byte permissionStatus;
        /// <summary>
        /// Ýzin Statüsü
        /// </summary>
        public EPermissionStatus PermissionStatus { get { return (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), permissionStatus.ToString()); } set { permissionStatus = (byte)value; } }
        /// <summary>
        /// Raw byte behind KVKKPermissionStatus, stored and read the same way as permissionStatus.
        /// </summary>
        private byte kVKKPermissionStatus;
        /// <summary>
        /// KVKK Ýzin Statüsü
        /// </summary>
        public EKVKKPermissionStatus KVKKPermissionStatus { get { return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kVKKPermissionStatus.ToString()); } set { kVKKPermissionStatus = (byte)value; } }
        /// <summary>
        /// Alýcýlarýn adres defterine þu þekilde eklrnir/unutulur:
        /// 
        /// - Eðer Adres Listesi Import Tipi veya AddressListAccessMode  herhangi bir nedenden 'None' geliyor ise, alýcýlar adres defterine eklenmez. 
        /// - Eðer AddresslistImportType=EmptyOldList ise, önceki alýcýlar silindikten sonra alýcýlar adres defterine eklenir. AddressListAccessMode herhangi bir þekilde olunabilir.
        /// - Eðer AddresslistImportType=AppendToOld, AddressListAccessMode=SpecificAddressList ise, yeni eklenen alýcýlar adres defterine eklenir.
        /// - Eðer AddresslistImportType=AppendToOld, AddressListAccessMode=DefaultAddressList ise, yeni eklenen alýcýlar, kendi adres listelerinden sistemde ilk bulunan adres listesine eklenir.
        /// </summary>
        private byte addresslistImportType { get; set; }
        public DbJobEnums.EDbJobDetailImportType AddresslistImportType { get { return (DbJobEnums.EDbJobDetailImportType)Enum.Parse(typeof(DbJobEnums.EDbJobDetailImportType), addresslistImportType.ToString()); } set { addresslistImportType = (byte)value; } }
        /// <summary>
        /// Private auto-property holding the byte behind AddresslistImportFromType. A NULL column
        /// reads as 0.
        /// </summary>
        private byte addresslistImportFromType { get; set; }
        /// <summary>
        /// Ýþ süresince Alýcý listesine dokunulup dokunulmayacaðýný gösterir.
        /// </summary>
        public DbJobEnums.EDbJobDetailImportFromType AddresslistImportFromType { get { return (DbJobEnums.EDbJobDetailImportFromType)Enum.Parse(typeof(DbJobEnums.EDbJobDetailImportFromType), addresslistImportFromType.ToString()); } set { addresslistImportFromType = (byte)value; } }
        /// <summary>
        /// Raw byte behind RecipientType, sent and read like the other byte-backed settings.
        /// </summary>
        private byte recipientType;
        /// <summary>
        /// Ýþin gönderileceði alýcýlarýn gönderim sýrasýnda hangi özeliklerden faydalanýlarak alýnacaðýný gösterir
        /// </summary>
        public DbJobEnums.EDbJobDetailRecipientType RecipientType { get { return (DbJobEnums.EDbJobDetailRecipientType)Enum.Parse(typeof(DbJobEnums.EDbJobDetailRecipientType), recipientType.ToString()); } set { recipientType = (byte)value; } }
        /// <summary>
        /// Alýcýlarý oluþturmak için kullanýlacak veri
        /// </summary>
        public string RecipientFromInput { get; set; }
        /// <summary>
        /// Public string view of RecipientFromInputCustomized, used for the database column. The
        /// getter asks a fresh CustomizedRecipientCollection for the XML of the current collection,
        /// and the setter replaces the collection with one built from the given XML. The reader
        /// passes "" for a NULL column, so what FromXml makes of an empty string decides the
        /// collection after Read.
        /// </summary>
        public string recipientFromInputCustomized { get { return new CustomizedRecipientCollection().ToXml(RecipientFromInputCustomized); } set { RecipientFromInputCustomized = new CustomizedRecipientCollection().FromXml(value); } }
        /// <summary>
        /// Alýcýlarý oluþturmak için kullanýlacak veri (Parametrize)
        /// </summary>
        public CustomizedRecipientCollection RecipientFromInputCustomized { get; set; }
        /// <summary>
        /// Comma-separated form of RecipientFromList, used for the database column. The getter
        /// joins the ids, so [3, 7] gives "3,7" and a null list gives "". The setter turns null or
        /// "" into a new empty list and otherwise parses each piece with int.Parse. So "3,7" gives
        /// [3, 7], while "3,,7" throws FormatException.
        /// </summary>
        private string recipientFromList { get { return RecipientFromList != null ? string.Join(",", RecipientFromList) : ""; } set { RecipientFromList = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList(); } }
        /// <summary>
        /// Alýcýlarý oluþturmak için kullanýlacak liste
        /// </summary>
        public List<int> RecipientFromList;
        /// <summary>
        /// RecipientFromList, ',' Seperator'u ile Database' e kayýt edilir.
        /// </summary>
        public string RecipientFromListStr { get { return RecipientFromList != null ? string.Join(",", RecipientFromList) : ""; } }
        /// <summary>
        /// Same comma-separated round trip as recipientFromList, applied to
        /// RecipientFromListRecipient.
        /// </summary>
        private string recipientFromListRecipient { get { return RecipientFromListRecipient != null ? string.Join(",", RecipientFromListRecipient) : ""; } set { RecipientFromListRecipient = string.IsNullOrEmpty(value) ? new List<int>() : value.Split(',').Select(n => int.Parse(n)).ToList(); } }
        /// <summary>
        /// Alýcýlarý oluþturmak için kullanýlacak Alýcý listesi
        /// </summary>
        public List<int> RecipientFromListRecipient;
        /// <summary>
        /// RecipientFromListRecipient, ',' Seperator'u ile Database' e kayýt edilir.
        /// </summary>
        public string RecipientFromListRecipientStr { get { return RecipientFromListRecipient != null ? string.Join(",", RecipientFromListRecipient) : ""; } }
        /// <summary>
        /// Alýcýlarý oluþturmak için kullanýlacak olan dosyanýn bulunduðu yer
        /// </summary>
        public string RecipientFromFilePath { get; set; }
        /// <summary>
        /// XML form of RecipientFromFileMap for the database column, produced and parsed by the
        /// static helpers of AddressListRecipientImportMap. The reader passes "" here when the
        /// column is NULL.
        /// </summary>
        private string recipientFromFileMap { get { return AddressListRecipientImportMap.ToXml(RecipientFromFileMap); } set { RecipientFromFileMap = AddressListRecipientImportMap.FromXml(value); } }
        /// <summary>
        /// RecipientFromFileMap: Sistemin ihtiyaç duyduðu bilgilere karþýlýk gelen excel sütün numaralarý (örn; MilTelNo=7)
        /// </summary>
        public AddressListRecipientImportMap RecipientFromFileMap { get; set; }
        /// <summary>
        /// XML form of RecipientFromFileDefiner, built and parsed the same way through the static
        /// helpers of OleDbFileDefiner.
        /// </summary>
        private string recipientFromFileDefiner { get { return OleDbFileDefiner.ToXml(RecipientFromFileDefiner); } set { RecipientFromFileDefiner = OleDbFileDefiner.FromXml(value); } }
        /// <summary>
        /// RecipientFromFileDefiner: Direkte Excel üzerinden okunan dosya tanýmlayýcýsý
        /// </summary>
        public OleDbFileDefiner RecipientFromFileDefiner { get; set; }
        /// <summary>
        /// Zero means no related message: AddParameters writes 0 as NULL and the reader turns NULL
        /// back into 0. UpdateRelatedMessageId sets this column in the database without touching
        /// this property.
        /// </summary>
        public int ReportMessageId { get; set; }
        /// <summary>
        /// Gönderilen sesli mesajýn projesi
        /// </summary>
        public int VoiceProjectId { get; set; }
        /// <summary>
        /// Same zero-means-NULL rule as ReportMessageId. UpdateInteractiveMessageId changes the
        /// column without changing this property.
        /// </summary>
        public int InteractiveMessageId { get; set; }
        /// <summary>
        /// Zero is written as NULL, and NULL is read back as zero.
        /// </summary>
        public int LocationSmsId { get; set; }
        /// <summary>
        /// Tablo Güncelleme Tarihi
        /// </summary>
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// Always sent as a value, never as NULL. A NULL column reads as false.
        /// </summary>
        public bool DiscardBulkAnnoySettings { get; set; }
        /// <summary>
        /// Always sent as a byte value. A NULL column reads as 0.
        /// </summary>
        public byte BulkAnnoyPeriod { get; set; }
        /// <summary>
        /// DBJobdetail Contructor
        /// </summary>
        public DBJobDetail()
        {
            // Both lists start empty, so the Str getters and callers that add ids do not meet
            // null. The getters still handle null because these fields are public and can be
            // reassigned.
            RecipientFromList = new List<int>();
            RecipientFromListRecipient = new List<int>();
        }
        /// <summary>
        /// DBJobdetail Parametrelerini girmek için method
        /// </summary>
        /// <param name="addParam">DalAddParameters</param>
        /// <returns>Sql parametrelerini döndürür</returns>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            // JobId is sent as input for In and ReadParams and as input-output for InOut.
            // ReadParams goes no further than this step, so Read sends only @JobId. For any other
            // value of addParam, the list comes back empty.
            if (addParam == DalAddParameters.In || addParam == DalAddParameters.ReadParams)
                sqlParams.Add(new SqlParameter("@JobId", JobId) { Direction = System.Data.ParameterDirection.Input });
            else if (addParam == DalAddParameters.InOut)
                sqlParams.Add(new SqlParameter("@JobId", JobId) { Direction = System.Data.ParameterDirection.InputOutput });


            // In and InOut both add every column. DBJobDetail_Create and DBJobDetail_Update both
            // receive this list, so the names here must match their parameters.
            if (addParam == DalAddParameters.In || addParam == DalAddParameters.InOut)
            {
                // The byte-backed settings go out as raw bytes, not enum values, so the column
                // receives the same number the reader later casts back with (byte).
                sqlParams.Add(new SqlParameter("@JobDetailType", jobDetailType) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@JobDetailStatus", jobDetailStatus) { Direction = System.Data.ParameterDirection.Input });
                // Empty strings become DBNull, so an empty FromName is stored as NULL rather than
                // as an empty string.
                sqlParams.Add(new SqlParameter("@FromName", !string.IsNullOrEmpty(FromName) ? FromName : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@Text", !string.IsNullOrEmpty(Text) ? Text : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@Subject", !string.IsNullOrEmpty(Subject) ? Subject : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                // DateTime.MinValue marks an unset date and is sent as NULL. The reader maps NULL
                // back to MinValue.
                sqlParams.Add(new SqlParameter("@SendDate", SendDate == DateTime.MinValue ? DBNull.Value : (object)SendDate) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@ExpireDate", ExpireDate == DateTime.MinValue ? DBNull.Value : (object)ExpireDate) { Direction = System.Data.ParameterDirection.Input });
                // Booleans and bytes have no empty marker and are always sent as values, even when
                // false or 0.
                sqlParams.Add(new SqlParameter("@IsPersonalized", IsPersonalized ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@PermissionStatus", permissionStatus ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@KVKKPermissionStatus", kVKKPermissionStatus ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@AddresslistImportType", addresslistImportType ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@AddresslistImportFromType", addresslistImportFromType ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@RecipientType", recipientType ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@RecipientFromInput", !string.IsNullOrEmpty(RecipientFromInput) ? RecipientFromInput : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                // The XML getter runs twice, once for the emptiness test and once for the value.
                // An empty result is stored as NULL.
                sqlParams.Add(new SqlParameter("@RecipientFromInputCustomized", !string.IsNullOrEmpty(recipientFromInputCustomized) ? recipientFromInputCustomized : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                // An empty id list joins to "" and is stored as NULL, which the reader turns back
                // into an empty list.
                sqlParams.Add(new SqlParameter("@RecipientFromList", !string.IsNullOrEmpty(recipientFromList) ? recipientFromList : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@RecipientFromListRecipient", !string.IsNullOrEmpty(recipientFromListRecipient) ? recipientFromListRecipient : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@RecipientFromFilePath", !string.IsNullOrEmpty(RecipientFromFilePath) ? RecipientFromFilePath : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                // The map and the definer are serialized to XML here, and each getter runs twice
                // in the same way as above.
                sqlParams.Add(new SqlParameter("@RecipientFromFileMap", !string.IsNullOrEmpty(recipientFromFileMap) ? recipientFromFileMap : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@RecipientFromFileDefiner", !string.IsNullOrEmpty(recipientFromFileDefiner) ? recipientFromFileDefiner : (object)DBNull.Value) { Direction = System.Data.ParameterDirection.Input });
                // Zero ids are stored as NULL, matching the reader's NULL-to-zero rule.
                sqlParams.Add(new SqlParameter("@ReportMessageId", ReportMessageId == 0 ? DBNull.Value : (object)ReportMessageId) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@VoiceProjectId", VoiceProjectId == 0 ? DBNull.Value : (object)VoiceProjectId) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@InteractiveMessageId", InteractiveMessageId == 0 ? DBNull.Value : (object)InteractiveMessageId) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@LocationSmsId", LocationSmsId == 0 ? DBNull.Value : (object)LocationSmsId) { Direction = System.Data.ParameterDirection.Input });
                // Update stamps UpdateDate with the current time before building this list. Create
                // does not, so an UpdateDate the caller never assigned goes out as NULL.
                sqlParams.Add(new SqlParameter("@UpdateDate", UpdateDate == DateTime.MinValue ? DBNull.Value : (object)UpdateDate) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@DiscardBulkAnnoySettings", DiscardBulkAnnoySettings ) { Direction = System.Data.ParameterDirection.Input });
                sqlParams.Add(new SqlParameter("@BulkAnnoyPeriod", BulkAnnoyPeriod ) { Direction = System.Data.ParameterDirection.Input });
            }
            return sqlParams;
        }
        /// <summary>
        /// Veritabanýndan dönen verileri DBJobdetail nesnesine aktarýr
        /// </summary>
        /// <param name="_reader">Veri okuyucu</param>
        /// <param name="instance">Nesne</param>
        private static void ReadParametersFromReader(SqlDataReader _reader, DBJobDetail instance)
        {
            // JobId, JobDetailType and JobDetailStatus are cast with no DBNull check, so a NULL in
            // any of them throws InvalidCastException. Because unboxing does not convert, the
            // columns must arrive as exactly int and byte.
            instance.JobId = (int)_reader["JobId"];
            instance.jobDetailType = (byte)_reader["JobDetailType"];
            instance.jobDetailStatus = (byte)_reader["JobDetailStatus"];
            // NULL strings come back as "", mirroring AddParameters, which writes "" as NULL.
            instance.FromName = _reader["FromName"] == DBNull.Value ? "" : (string)_reader["FromName"];
            instance.Text = _reader["Text"] == DBNull.Value ? "" : (string)_reader["Text"];
            instance.Subject = _reader["Subject"] == DBNull.Value ? "" : (string)_reader["Subject"];
            // NULL dates become DateTime.MinValue, the same marker that AddParameters turns back
            // into NULL.
            instance.SendDate = _reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["SendDate"];
            instance.ExpireDate = _reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ExpireDate"];
            // NULL bit columns read as false.
            instance.IsPersonalized = _reader["IsPersonalized"] == DBNull.Value ? false : (bool)_reader["IsPersonalized"];
            // NULL byte settings read as 0, and the enum properties then parse "0".
            instance.permissionStatus = _reader["PermissionStatus"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionStatus"];
            instance.kVKKPermissionStatus = _reader["KVKKPermissionStatus"] == DBNull.Value ? (byte)0 : (byte)_reader["KVKKPermissionStatus"];
            instance.addresslistImportType = _reader["AddresslistImportType"] == DBNull.Value ? (byte)0 : (byte)_reader["AddresslistImportType"];
            instance.addresslistImportFromType = _reader["AddresslistImportFromType"] == DBNull.Value ? (byte)0 : (byte)_reader["AddresslistImportFromType"];
            instance.recipientType = _reader["RecipientType"] == DBNull.Value ? (byte)0 : (byte)_reader["RecipientType"];
            instance.RecipientFromInput = _reader["RecipientFromInput"] == DBNull.Value ? "" : (string)_reader["RecipientFromInput"];
            // Assigned through the string view, so the setter rebuilds the
            // CustomizedRecipientCollection from the stored XML.
            instance.recipientFromInputCustomized = _reader["RecipientFromInputCustomized"] == DBNull.Value ? "" : (string)_reader["RecipientFromInputCustomized"];
            // Assigned through the string view, so a stored value such as "12,15" becomes [12,
            // 15], and NULL becomes "" and thus a new empty list.
            instance.recipientFromList = _reader["RecipientFromList"] == DBNull.Value ? "" : (string)_reader["RecipientFromList"];
            instance.recipientFromListRecipient = _reader["RecipientFromListRecipient"] == DBNull.Value ? "" : (string)_reader["RecipientFromListRecipient"];
            instance.RecipientFromFilePath = _reader["RecipientFromFilePath"] == DBNull.Value ? "" : (string)_reader["RecipientFromFilePath"];
            // Passes through the XML setters of the map and the file definer. A NULL column hands
            // "" to their FromXml.
            instance.recipientFromFileMap = _reader["RecipientFromFileMap"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileMap"];
            instance.recipientFromFileDefiner = _reader["RecipientFromFileDefiner"] == DBNull.Value ? "" : (string)_reader["RecipientFromFileDefiner"];
            // NULL ids become 0, the value AddParameters writes back as NULL.
            instance.ReportMessageId = _reader["ReportMessageId"] == DBNull.Value ? 0 : (int)_reader["ReportMessageId"];
            instance.VoiceProjectId = _reader["VoiceProjectId"] == DBNull.Value ? 0 : (int)_reader["VoiceProjectId"];
            instance.InteractiveMessageId = _reader["InteractiveMessageId"] == DBNull.Value ? 0 : (int)_reader["InteractiveMessageId"];
            instance.LocationSmsId = _reader["LocationSmsId"] == DBNull.Value ? 0 : (int)_reader["LocationSmsId"];
            instance.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
            instance.DiscardBulkAnnoySettings = _reader["DiscardBulkAnnoySettings"] == DBNull.Value? false: (bool)_reader["DiscardBulkAnnoySettings"];
            instance.BulkAnnoyPeriod = _reader["BulkAnnoyPeriod"] == DBNull.Value ? (byte)0 : (byte)_reader["BulkAnnoyPeriod"];
        }
        /// <summary>
        /// Veritabanýndan dönen verileri DBJobdetail nesnesine aktarýr
        /// </summary>
        /// <param name="_reader">Veri okuyucu</param>
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            // Instance form used by Read. It fills this object in place through the static
            // overload.
            ReadParametersFromReader(_reader, this);
        }
        /// <summary>
        /// Veritabaný üzerinde Create iþlemi gerçekleþtiren method
        /// </summary>
        /// <returns>Etkilenen kayýt sayýsýný döndürür</returns>
        public int Create()
        {
            // In mode sends JobId as a plain input plus every column. Nothing is read back
            // afterwards, so the object keeps the JobId it had.
            List<SqlParameter> sqlParams = AddParameters(DalAddParameters.In); //yollanan parametreleri listeye attýk.
            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobDetail_Create", System.Data.CommandType.StoredProcedure, sqlParams.ToArray()); //execute nonquery create olduðunda direk update iþlemi yapar.
        }
        /// <summary>
        /// Görevin özelliklerini okumak için
        /// </summary>
        /// <param name="jobId">Ýþ id'si</param>
        public void Read(int jobId)
        {
            // Set first because AddParameters reads JobId to build the only parameter that Read
            // sends.
            JobId = jobId;
            Read();
        }
        /// <summary>
        /// Görev Okunuyor
        /// </summary>
        public void Read()
        {
            // ReadParams yields just @JobId.
            List<SqlParameter> sqlParams = AddParameters(DalAddParameters.ReadParams);
            // With CommandBehavior.CloseConnection, closing the reader also closes its connection.
            MainSystem.Context.Databases.System.ExecuteReader("DBJobDetail_Read", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, sqlParams.ToArray(), _reader =>
            {
                // Only the first row is used. If no row comes back, the object keeps its earlier
                // field values, including the JobId just set, and no error is raised.
                if (_reader.Read())
                {
                    ReadParametersFromReader(_reader);
                }
            });
        }
        /// <summary>
        /// Update edilen nesneyi Databaseye kaydeden method.
        /// </summary>
        /// <returns>Etkilenen kayýt sayýsýný döndürür</returns>
        public int Update()
        {
            // Stamped before AddParameters so the new time becomes part of the update. The
            // property keeps this value afterwards.
            UpdateDate = DateTime.Now;
            // Same full parameter list as Create, with JobId selecting the row.
            List<SqlParameter> sqlParams = AddParameters(DalAddParameters.In);
            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobDetail_Update", System.Data.CommandType.StoredProcedure, sqlParams.ToArray());
        }
        /// <summary>
        /// DetailStatusu update eder. UpdateStatus'tan farký update edilecek jobid ve detailstatus'ü parametre olarak kabul eder.
        /// </summary>
        /// <param name="jobId">Görevin id numarasý</param>
        /// <param name="detailStatus">Yeni durum</param>
        /// <returns>Etkilenen kayýt sayýsýný döndürür</returns>
        public int UpdateDetailStatus(int jobId, DbJobEnums.EDbJobDetailStatus detailStatus)
        {
            // Overwrites this object's JobId and status before UpdateStatus sends them, so the
            // instance reflects the new status after the call.
            JobId = jobId;
            JobDetailStatus = detailStatus;
            return UpdateStatus();
        }
        /// <summary>
        /// DbJobId'ye göre detail statusu update etmek için. 
        /// </summary>
        /// <returns>Etkilenen kayýt sayýsýný döndürür</returns>
        public int UpdateStatus()
        {
            // Builds its own three parameters instead of calling AddParameters, so only the status
            // and the update time change for the job.
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(new SqlParameter("@JobId", JobId) { Direction = System.Data.ParameterDirection.Input });
            // Goes through the enum property and back to byte, so the raw value is sent unchanged:
            // a jobDetailStatus of 2 parses to the member with value 2 and casts back to 2.
            sqlParams.Add(new SqlParameter("@JobDetailStatus", (byte)JobDetailStatus) { Direction = System.Data.ParameterDirection.Input });
            // The current time is sent, but this object's UpdateDate property is not changed.
            sqlParams.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = System.Data.ParameterDirection.Input });//UpdateDate

            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobDetail_UpdateDetailStatus", System.Data.CommandType.StoredProcedure, sqlParams.ToArray());
        }
        /// <summary>
        /// iliþkili mesaj gönderildikten sonra relatedmessageid'yi güncellemek için.
        /// </summary>
        /// <param name="jobId">Görevin id numarasý</param>
        /// <param name="relatedMessageId">Update edilecek relatedMessageId</param>
        /// <returns>Etkilenen kayýt sayýsýný döndürür</returns>
        public int UpdateRelatedMessageId(int jobId, int relatedMessageId)
        {
            // Uses the jobId argument, not this object's JobId, and leaves every field of this
            // object as it was. A relatedMessageId of 0 is sent as 0, not as NULL as AddParameters
            // would send it.
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(new SqlParameter("@JobId", jobId) { Direction = System.Data.ParameterDirection.Input });
            sqlParams.Add(new SqlParameter("@ReportMessageId", relatedMessageId) { Direction = System.Data.ParameterDirection.Input });
            sqlParams.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = System.Data.ParameterDirection.Input });//UpdateDate

            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobDetail_UpdateRelatedMessageId", System.Data.CommandType.StoredProcedure, sqlParams.ToArray());
        }
        /// <summary>
        /// UI' SMS' i ile iliþkili mesaj gönderildikten sonra relatedmessageid'yi güncellemek için.
        /// </summary>
        /// <param name="jobId">Görevin id numarasý</param>
        /// <param name="interactiveMessageId">Update edilecek interactiveMessageId</param>
        /// <returns>Etkilenen kayýt sayýsýný döndürür</returns>
        public int UpdateInteractiveMessageId(int jobId, int interactiveMessageId)
        {
            // Same shape as UpdateRelatedMessageId: the jobId argument selects the row, and this
            // object's InteractiveMessageId stays unchanged.
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(new SqlParameter("@JobId", jobId) { Direction = System.Data.ParameterDirection.Input });
            sqlParams.Add(new SqlParameter("@interactiveMessageId", interactiveMessageId) { Direction = System.Data.ParameterDirection.Input });
            sqlParams.Add(new SqlParameter("@UpdateDate", DateTime.Now) { Direction = System.Data.ParameterDirection.Input });//UpdateDate

            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobDetail_UpdateInteractiveMessageId", System.Data.CommandType.StoredProcedure, sqlParams.ToArray());
        }

        /// <summary>
        /// ÖNÝZLEME Ýþlemi: Yapýlacak olan gönderimde kaç adet kredi harcanacak bilgisi alýnýr.
        /// </summary>
        /// <param name="userId">Kullanýcýnýn Tablo Numarasý</param>
        /// <param name="jobId">Görev ID</param>
        /// <returns></returns>
        public int PredictCredit(int userId, int jobId)
        {
            // The count comes back through @RecipientCount, declared InputOutput with a starting
            // value of 0. The method uses only its arguments, not this object's fields.
            int returnValue = 0;
            SqlParameter returnValueParam = new SqlParameter("@RecipientCount", returnValue) { Direction = System.Data.ParameterDirection.InputOutput };
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(returnValueParam);
            sqlParams.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            sqlParams.Add(new SqlParameter("@JobId", jobId) { Direction = System.Data.ParameterDirection.Input });

            // The procedure is expected to write the count into @RecipientCount. After the call,
            // the value is read from the parameter object itself.
            MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobRecipientTemp_PredictCredit", System.Data.CommandType.StoredProcedure, sqlParams.ToArray());
            // Unboxed straight to int, so the procedure must leave an int there. A NULL would make
            // the cast throw.
            returnValue = (int)returnValueParam.Value;
            return returnValue;
        }
        /// <summary>
        /// Sonucu görüntüle kýsmýnda listelenecek adet miktarýný gösterir.
        /// </summary>
        /// <param name="userId">Kullanýcýnýn Tablo Numarasý</param>
        /// <param name="jobId">Görev ID</param>
        /// <returns>LOCATIONSMS veya MOBILE'A ÖZEL Recipient Sayýsýný Gösterir</returns>
        public int ListActiveCount(int userId, int jobId)
        {
            // Same output-parameter pattern as PredictCredit, but it calls
            // DBJobRecipientTemp_ListActiveCount.
            int returnValue = 0;
            SqlParameter returnValueParam = new SqlParameter("@RecipientCount", returnValue) { Direction = System.Data.ParameterDirection.InputOutput };
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(returnValueParam);
            sqlParams.Add(new SqlParameter("@UserId", userId) { Direction = System.Data.ParameterDirection.Input });
            sqlParams.Add(new SqlParameter("@JobId", jobId) { Direction = System.Data.ParameterDirection.Input });

            MainSystem.Context.Databases.System.ExecuteNonQuery("DBJobRecipientTemp_ListActiveCount", System.Data.CommandType.StoredProcedure, sqlParams.ToArray());
            returnValue = (int)returnValueParam.Value;
            return returnValue;
        }
        /// <summary>
        /// Packs four mail settings into one string with "&amp;&amp;&amp;" between them, so ("T",
        /// "p", "c", "l") gives "T&amp;&amp;&amp;p&amp;&amp;&amp;c&amp;&amp;&amp;l".
        /// GetMailParamsFromJobText can undo this only when no part contains "&amp;&amp;&amp;". A
        /// null part becomes an empty segment, because string concatenation treats null as empty.
        /// </summary>
        public string GetJobTextFromMailParams(string title, string mailPath, string customizedColumnNames, string mailLink)
        {
            return title + "&&&" + mailPath + "&&&" + customizedColumnNames + "&&&" + mailLink;

        }
        /// <summary>
        /// Stores the parts under the keys title, mailPath, customizedColumnNames and mailLink, in
        /// that order. Missing parts become "" and parts past the fourth are dropped, so
        /// "T&amp;&amp;&amp;p" gives title "T", mailPath "p" and "" for the other two. A null text
        /// throws when Split is called on it.
        /// </summary>
        public Hashtable GetMailParamsFromJobText(string text)
        {
            Hashtable ht = new Hashtable();

            // StringSplitOptions.None keeps empty segments so positions stay aligned: "T&&&&&&c"
            // still puts "c" under customizedColumnNames.
            string[] splitted = text.Split(new string[] { "&&&" }, StringSplitOptions.None);
            // Split always returns at least one element, so title is always present. The length
            // checks only matter for the later keys.
            ht.Add("title", splitted.Count() > 0 ? splitted[0] : "");
            ht.Add("mailPath", splitted.Count() > 1 ? splitted[1] : "");
            ht.Add("customizedColumnNames", splitted.Count() > 2 ? splitted[2] : "");
            ht.Add("mailLink", splitted.Count() > 3 ? splitted[3] : "");
            return ht;
        }
    }
}
