/*
 * Declares the gateway service's settings as public fields of an XML config file object, each
 * tagged with a Description text and a Config string. The constructor only hands the file path to
 * the XmlConfigFile base. The fields fall into groups: polling and updater intervals, message
 * expiry and duplicate windows, bulk-notification targets and a threshold, thread counts, on/off
 * switches for background work, and two service addresses. No field has logic of its own here.
 */
using System.ComponentModel;
using SMSCenter.SystemClasses.ConfigFile;

namespace SMSCenter.Gateway
{
    public class GatewayVariables : XmlConfigFile
    {
        [Description("Gonderilmek üzere beklyen mesajlar kaç saniye ara ile kontrol edilcek.")]
        [Config("1000")]
        public int QueueCheckMilliSecond;

        [Description("Eğer bütün channellar full çalışıyorsa yeni task eklemek için bekleyeceği süre.")]
        [Config("1")]
        public int FullChannelWaitSecond;

        [Description("Gatewaylerden gelen mesajId yanıtlarını ve mesaj raporları update eden process in çalışma zamanı.")]
        [Config("10")]
        public int ReportUpdaterSecond;

        [Description("Smpp Server ın clientlara mesaj raporu gönderen process çalışma zamanı.")]
        [Config("3")]
        public int SmppClientReportUpdaterSecond;

        [Description("Mesaj için varsılan expire süresi (24*60=1440)")]
        [Config("1440")]
        public int MessageDefaultExpireMinute;

        /// <summary>
        /// One string holds several numbers, separated by semicolons rather than stored as a list.
        /// </summary>
        [Description("Bulk gönderimlerde bilgilendirilecek olan adminlerin cep no ları")]
        [Config("905000000001;79000000002")]
        public string NotifyAdminMobileNos;

        [Description("Bulk gönderimlerde bilgilendirilecek - alfanumerik")]
        [Config("NOTIFIER")]
        public string NotifyAdminMobileOrginator;
        
        [Description("bu user üzerinden mesajlar gidecek")]
        [Config("notify-user")]
        public string NotifyUser;

        [Description("bu adetten fazla alıcısı olan mesajlar için uyarı gider")]
        [Config("1000")]
        public int NotifyAmount;

        
        [Description("bu dkk içinde web servisine aynı text aynı alfanumerik aynı alıcı ile mesaj gelirse, mesaj reddedilir")]
        [Config("5")]
        public int DuplicateMinute;


        /// <summary>
        /// Each boolean switch in this file has the Config string "True". Per the descriptions,
        /// stopping the related threads means running the service with the value false.
        /// </summary>
        [Description("OTP Sunucuda bulk gönderimin inaktif edilmesini sağlar")]
        [Config("True")]
        public bool IsGatewayBulkSendingActive;

        [Description("Global Job recipientsları kaç saniye ara ile kontrol edilcek.")]
        [Config("10")]
        public int GlobalQueueCheckSecond;

        /// <summary>
        /// The thread counts 15 and 5 are plain integers, and nothing in this type checks that they
        /// are positive.
        /// </summary>
        [Description("Global Que kaç thread ile çalışacak")]
        [Config("15")]
        public int GlobalJobThreadCount;

        [Description("Servis süresince rapor threadleri çalışmaz, rapor threadleri durdurmak için false ile servis çalıştırılmalı")]
        [Config("True")]
        public bool IsGatewayReportingActive;

        [Description("Global Reporting kaç thread ile çalışacak")]
        [Config("5")]
        public int GlobalReportThreadCount;

        [Description("ftp threadleri durdurmak için false ile servis çalıştırılmalı")]
        [Config("True")]
        public bool IsFtpActive;

        [Description("iys.org.tr threadlerini durdurmak için false ile servis çalıştırılmalı")]
        [Config("True")]
        public bool IsIYSOrgActive;

        [Description("push notification threadlerini durdurmak için false ile servis çalıştırılmalı")]
        [Config("True")]
        public bool IsPushNotificationActive;

        [Description("İYS otomatik yanıtlarının gönderildiği servis adresi (xml/default.aspx, OptIn.asmx); boşsa kullanıcının RedirectServerUrl'inden seçilir")]
        [Config("")]
        public string IncomingReplyServiceUrl;

        [Description("iys.org.tr servis adresi")]
        [Config("https://api.iys.org.tr")]
        public string IYSOrgAddress;

        public GatewayVariables(string configFile)
            : base(configFile)
        {
        }
    }
}
