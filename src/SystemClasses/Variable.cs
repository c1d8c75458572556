/*
 * Holds the application's settings as members of a class built on XmlConfigFile, one member per
 * setting. Each member carries a Description text and a Config attribute whose argument is that
 * setting's default written as text, so int and bool members use forms such as "100" and "False".
 * The constructor passes the file path to the base class and then loads a separate culture list
 * from cultures.xml in the configured config folder. One helper property turns a comma-separated
 * setting into an array.
 */
namespace SMSCenter.SystemClasses
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using SMSCenter.SystemClasses.ConfigFile;
    
    [Serializable]
    public class Variable : ConfigFile.XmlConfigFile
    {
        /// <summary>
        /// These fields are readonly and no code here assigns them, so they can only be given
        /// values during construction, through the base constructor, or by reflection.
        /// </summary>
        [Description("Çalışan sistemin 2 harfli kendi kodu")]
        [Config("LC")] public readonly string ServiceCode;

        [Description("Notify Admin mesajları için kullanılacak olan sunucu adı")]
        [Config("USER.SMSHOST.EXAMPLE")] public readonly string ServiceName;

        [Description("Notify Admin mesajlarının gönderileceği servis link")]
        [Config("http://otpservice.example/xml/default.aspx")] public readonly string NotifyServiceLink;

        [Description("Notify Admin mesajlarının gönderileceği user")]
        [Config("3501-admin")] public readonly string NotifyServiceUser;

        [Description("Notify Admin mesajlarının gönderileceği user password")]
        [Config("CHANGE_ME")] public readonly string NotifyServicePassword;

        [Description("Notify Admin mesajlarının gönderileceği senderID")]
        [Config("SMSSENDER")] public readonly string NotifyServiceSender;

        [Description("Çalışan servisin seri nosu")]
        [Config("YOUR-SERIAL-KEY")] public readonly string SerialKey;

        [Description("şifreleme işlemlerinde kullanılcak anahtar")]
        [Config("YOUR-SALT-KEY")] public readonly string SaltKey;

        [Description("Yeni yaratılan reseller icin user ismi")]
        [Config("admin")] 
        public readonly string ResellerDefaultUserName;

        [Description("Yeni yaratılan reseller icin default roller")]
        [Config("Everyone,Users,Resellers")] public readonly string ResellerDefaultRoles;

        [Description("Yeni yaratılan user icin default roller")]
        [Config("Everyone,Users")] public readonly string UserDefaultRoles;

        [Description("Yeni yaratilan userlar icin time zone")]
        [Config("")] public readonly string DefaultTimeZoneId;

        [Description("yeni kullanici icin default culture")]
        [Config("tr-tr")] public readonly string DefaultCulture;

        [Description("Sistemin kullanacağı para birimi")]
        [Config("False")] public readonly bool IsClearPassWord;

        [Description("Sistemin kendi içinde kullanacağı biçimlendirme")]
        [Config("en-us")] public readonly string DefaultInternalCulture;

        [Description("Çalışma anında bellekte tutulacak user sayısı")]
        [Config("100")] public readonly int UserCacheSize;

        [Description("hesap askıya alınmadan once yanlış sifre denemsi")]
        [Config("10")] public readonly int InvalidPasswordAttempt;

        [Description("hatalı şifreden hesap askıya kaç dakika alınacak")]
        [Config("30")] public readonly int InvalidPasswordSuspendMinutes;

        [Description("sistemin kendi içinde kullanacağı kullanıcının tam adı.")]
        [Config("3501-admin")] public readonly string SystemUser;

        [Description("DbJob ları işleyecek thread sayısı")]
        [Config("3")] public readonly int DbJobThreadSize;

        [Description("DbJob ları işlemek için bu kadar saniyede bir kuyruk kontrol edilecek")]
        [Config("5")] public readonly int DbJobQueCheckSecond;

        [Description("DbJob ların database den bir seferde getirilecek job sayısı")]
        [Config("10")] public readonly int DbJobQueLimit;

        [Description("vodafone ve telvirix gibi multipart desteklemeyen gatewayler için varsayılan gateway ne olsun")]
        [Config("")] public readonly string DefaultGatewayName;

        [Description("İzinli Database için yönlendirilecek adres")]
        [Config("http://m1.example/p")] public readonly string PermissionDbWebAddress;

        [Description("Diğer programların servislere .NET Remoting (TCP, 127.0.0.1) ile ulaşacağı port")]
        [Config("8090")] public readonly int RemotingPort;

        [Description("Bulk Mail aktif mi")]
        [Config("false")] public readonly bool BulkMailActive;

        [Description("3Pay ödeme sisteminden tanımlanan usercode")]
        [Config("YOUR-PAY-USERCODE")] public readonly string PAYUserCode;

        [Description("3Pay ödeme sisteminden tanımlanan pin")]
        [Config("YOUR-PAY-PIN")] public readonly string PAYPin;

        /// <summary>
        /// Declared as string although its default is the digit text "0", so the value is kept as
        /// text rather than as a number.
        /// </summary>
        [Description("3Pay ödeme sisteminden tanımlanan smslerin gönderileceği servis Id")]
        [Config("0")] public readonly string PAYTcellServiceId;

        /// <summary>
        /// This text and the error text below end with a colon and a space, so anything appended to
        /// them follows directly.
        /// </summary>
        [Description("3Pay ödeme sisteminde ödeme başarılı olduğunda müşteriye gidecek sms")]
        [Config("Odemeniz basari ile alinmistir. Islem No : ")] public readonly string PAYOnSuccessfulSmsText;
        
        [Description("3Pay ödeme sisteminde ödeme başarısız olduğunda müşteriye gidecek sms")]
        [Config("Odemeniz alinamadi. Islem No : ")] public readonly string PAYOnErrorSmsText;

        [Description("3Pay ödeme sisteminde ödeme başarılı olduğunda redirect edilecek url")]
        [Config("/Bulksms/Reports")] public readonly string PAYSuccessPageUrl;

        [Description("3Pay ödeme sisteminde ödeme başarısız olduğunda redirect edilecek url")]
        [Config("/Users/Edit/Profile.aspx")] public readonly string PAYErrorPageUrl;

        [Description("Bulk sistemler için uygundur, message recipient tablolarının indexlerini düzenler")]
        [Config("True")] public readonly bool IsSystemCheckerActive;

        /// <summary>
        /// The default ends in a comma; the array property below drops the empty entry this
        /// produces.
        /// </summary>
        [Description("bu listedeki kullanıcıların tüm kurulan mesajları bildirilecek")]
        [Config("350100001,")] public readonly string NotifyUserAllMessage;

        /// <summary>
        /// Splits again on every access and returns a new array each time. With RemoveEmptyEntries,
        /// "350100001," yields the single element "350100001", and "a,,b" yields two elements.
        /// NotifyUserAllMessage must be non-null.
        /// </summary>
        public string[] NotifyUserAllMessageArr
        {
            get { return NotifyUserAllMessage.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries); }
        }
        
        private string publishUrl;
        
        /// <summary>
        /// The base constructor runs first with configFile. Only after it returns is the culture
        /// list loaded, from a path built on MainSystem.Context.Paths.Config, so that context must
        /// be set up before any Variable is created.
        /// </summary>
        public Variable(string configFile) : base(configFile)
        {
            cultures = new Cultures(Path.Combine(MainSystem.Context.Paths.Config, "cultures.xml"));
        }
      
        /// <summary>
        /// Set only in the constructor and exposed read-only, so one Cultures instance serves the
        /// object for its whole lifetime.
        /// </summary>
        private Cultures cultures;
        public Cultures Cultures
        {
            get { return cultures; }
        }

        /// <summary>
        /// Unlike the readonly fields, this is a settable property backed by publishUrl, so its
        /// value can change after construction.
        /// </summary>
        [Description("Sistemin çalıştığı web adresi")]
        [Config("http://www.smspanel.example/v2/")]
        public string PublishUrl
        {
            get { return publishUrl; }
            set { publishUrl = value; }
        }
    }
}
