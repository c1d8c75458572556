using System;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Schedule.Internal;
using DayOfWeek = SMSCenter.SystemClasses.Schedule.Flags.DayOfWeek;
using SMSCenter.Utils;

namespace SMSCenter.SystemClasses.Schedule
{
    /// <summary>
    /// Zamanlanmış işlem.
    /// </summary>
    [Serializable()]
    public class ScheduledMessageItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ScheduledMessageItem()
        {
            // Every member starts non-null, and the ids start at -1 so an unsaved item can be told
            // apart from a stored one.
            Preferences = new SchedulePreferences();
            Message     = new ScheduledMessage();
            UserId      = -1;
            ItemName    = String.Empty;
            ItemId      = -1;
        }

        /// <summary>
        /// Zamanlanmış işlemin durumu.
        /// </summary>
        public SchedulePreferences Preferences { get; set; }
        /// <summary>
        /// Zamanlanacak mesaj.
        /// </summary>
        public ScheduledMessage    Message     { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin sahibi.
        /// </summary>
        public int UserId    { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin adı.
        /// </summary>
        public string ItemName     { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin numarası.
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin aktivitesi.
        /// </summary>
        public bool IsActive       { get; set; }
    }

    /// <summary>
    /// Zamanlanmış işlemin öncelikleri.
    /// </summary>
    [Serializable()]
    public class SchedulePreferences
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public SchedulePreferences()
        {
            // Stamped in UTC, so any comparison with Runtime or LastRuntime must use the same
            // clock.
            CreateDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Zamanlanan işlem türü.
        /// </summary>
        public ScheduledMessageItemType     ItemType    { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin filtre türü.
        /// </summary>
        public RecipientFilterType          FilterType  { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin oluştuğu tarih.
        /// </summary>
        public DateTime                     CreateDate  { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin bir sonraki çalışma tarihi.
        /// </summary>
        public DateTime                     Runtime     { get; set; }
        /// <summary>
        /// Zamanlanmış işlemin son çalıştığı tarih.
        /// </summary>
        public DateTime                     LastRuntime { get; set; }
        /// <summary>
        /// Önceliklerdeki ayların seçili olduğu gün.
        /// </summary>
        public DayOfMonth                   DayOfMonth  { get; set; }
        /// <summary>
        /// Önceliklerdeki günlerin seçili olduğu gün.
        /// </summary>
        public DayOfWeek                    DayOfWeek   { get; set; }
        /// <summary>
        /// Önceliklerdeki saatlerin seçili olduğu gün.
        /// </summary>
        public HourOfDay                    HourOfDay   { get; set; }
        /// <summary>
        /// Önceliklerdeki ayların seçili olduğu yıl.
        /// </summary>
        public MonthOfYear                  MonthOfYear { get; set; }
    }

    /// <summary>
    /// Zamanlanmış işlemdeki mesaj nesnesi.
    /// </summary>
    [Serializable()]
    public class ScheduledMessage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ScheduledMessage()
        {
            // Defaults to the "sms" type; CreateMessageFromScheduleItem hands this string straight
            // to the Message constructor.
            MessageType             = "sms";
            MessageHeader           = String.Empty;
            Subject                 = String.Empty;
            SenderId                = String.Empty;
            // DateTime.MinValue means "no fixed send date"; CreateMessageFromScheduleItem skips
            // SendDate while it holds this value.
            OutgoingSendDate        = DateTime.MinValue;
            Text                    = String.Empty;
            // Both id lists start empty rather than null, so callers can enumerate them without
            // checks.
            RecipientIds            = new SerializableList<int>();
            GroupIds                = new SerializableList<int>();
            ManuelRecipients        = String.Empty;
        }

        /// <summary>
        /// Mesajın türü.
        /// </summary>
        public string       MessageType             { get; set; }
        /// <summary>
        /// Mesajın başlık bilgisi.
        /// </summary>
        public string       MessageHeader           { get; set; }
        /// <summary>
        /// Mesajın konusu.
        /// </summary>
        public string       Subject                 { get; set; }
        /// <summary>
        /// Mesajı gönderen.
        /// </summary>
        public string       SenderId                { get; set; }
        /// <summary>
        /// Mesajın gönderileceği tarih.
        /// </summary>
        public DateTime     OutgoingSendDate        { get; set; }
        /// <summary>
        /// Mesajın içeriği.
        /// </summary>
        public string       Text                    { get; set; }
        /// <summary>
        /// Mesajın alıcılarının 'adres defteri' deki kişi numaraları.
        /// </summary>
        public SerializableList<int>    RecipientIds            { get; set; }
        /// <summary>
        /// Mesajın alıcılarının 'adres defteri' deki liste numaraları.
        /// </summary>
        public SerializableList<int>    GroupIds                { get; set; }
        /// <summary>
        /// Mesajın alıcılarının 'telefon' ile seçilmesi.
        /// </summary>
        public string       ManuelRecipients        { get; set; }
    }
}
