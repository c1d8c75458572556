/*
 * Holds the bulk-mail gateway settings as public fields on an XmlConfigFile built over the given
 * file; each field carries a Config attribute value and a Description.
 */
namespace SMSCenter.BulkMailGateway.Provider
{
    using System.ComponentModel;

    using SMSCenter.SystemClasses.ConfigFile;

    public class BulkMailGatewayVariables : XmlConfigFile
    {
        /// <summary>
        /// FeedQueue uses this as the wait, in seconds, after a poll finds no active jobs; stop()
        /// can end the wait early.
        /// </summary>
        [Config("5")]
        [Description("Gonderilmek üzere beklyen mailler kaç saniye ara ile kontrol edilcek.")]
        public int QueueCheckSecond;

        [Config("60")]
        [Description("Hiçbir gatewayi olmayan mailler kaç saniye ara ile kontrol edilcek.")]
        public int GlobalQueueCheckSecond;

        /// <summary>
        /// FeedQueue notifies admins about a job that has not started yet when its Sendings count
        /// exceeds this value.
        /// </summary>
        [Config("1000")]
        [Description("bu adetten fazla alıcısı olan mailler için uyarı gider")]
        public int NotifyAmount;

        /// <summary>
        /// CreateTestRecipient only writes this value to its log line.
        /// </summary>
        [Config("test.user@mail.example")]
        [Description("Aktif gönderimlerde processi başlatmak için kullanılacak olan mail adresi")]
        public string GlobalTestAddress;


        [Config("10")]
        [Description("Statusu Waiting (100) ve Processing de olmayan (101,199) mesajlarıRecipients tablosundan silip RecipientReport tablosuna taşınma periyodu")]
        public int MoveToRecipientReportCheckSecond;

        public BulkMailGatewayVariables(string configFile)
            : base(configFile)
        {
        }
    }
}
