using System;
using System.Text.RegularExpressions;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Schedule.Internal;
using DayOfWeek = SMSCenter.SystemClasses.Schedule.Flags.DayOfWeek;

namespace SMSCenter.SystemClasses.Schedule
{
    /// <summary>
    /// Zamanlanmış işlemlerde kullanılan yardımcı fonksiyonlar.
    /// </summary>
    public static class ScheduleUtil
    {
        /// <summary>
        /// Parametrede verilen zamanlanmış görev ayarlarına göre, şu anki zamandan sonraki çalışma zamanını döndürür.
        /// </summary>
        /// <param name="beginDate">Başlangıç tarihi.</param>
        /// <param name="preferences">Zamanlanmış görev ayarları.</param>
        /// <returns>Bir sonraki çalışma zamanı.</returns>
        public static DateTime GetNextRuntime(DateTime beginDate, SchedulePreferences preferences)
        {
            // The scan starts one hour after beginDate, so beginDate itself is never returned even
            // when it matches. Minutes and seconds carry over, so 09:30 is followed by 10:30, then
            // 11:30, and so on.
            DateTime scanDate = beginDate.AddHours(1);
            // Caps the scan at about 876,000 hourly steps, for settings that can never match, such
            // as day 31 with only February selected.
            var maxDate = scanDate.AddYears(100);
            do
            {
                if (IsMatch(scanDate, preferences))
                {
                    return scanDate;
                }
                else
                {
                    scanDate = scanDate.AddHours(1);
                }
            } while (scanDate < maxDate);

            // DateTime.MaxValue is the signal that nothing within the scan window matches the
            // preferences.
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Parametrede verilen tarih uygunluğunun ayarlara göre kontrolünü yapar.
        /// </summary>
        /// <param name="targetDate">Kontrol edilecek tarih</param>
        /// <param name="preferences">Zamanlanmış görev ayarları.</param>
        /// <returns>Ayarlara göre, verilen tarihin zamanlaması uygunsa TRUE, değilse FALSE değerini döndürür.</returns>
        public static bool IsMatch(DateTime targetDate, SchedulePreferences preferences)
        {
            bool result = false;

            // Enum.GetValues returns members sorted by their unsigned value, so each array index
            // maps to a single flag only if each enum declares exactly one member per slot in flag
            // order.
            HourOfDay[] hours = (HourOfDay[])Enum.GetValues(typeof(HourOfDay));
            // The four tests are ANDed together: the hour, day of month, month and weekday flags
            // must all be set. A zero mask in any of them makes the date never match.
            if (((int)preferences.HourOfDay & (int)hours[targetDate.Hour]) > 0)
            {
                DayOfMonth[] days = (DayOfMonth[])Enum.GetValues(typeof(DayOfMonth));
                // Day and Month are 1-based, hence the -1 on both; the 5th of a month reads
                // days[4].
                if (((int)preferences.DayOfMonth & (int)days[targetDate.Day-1]) > 0)
                {
                    MonthOfYear[] month = (MonthOfYear[])Enum.GetValues(typeof(MonthOfYear));
                    if (((int)preferences.MonthOfYear & (int)month[targetDate.Month-1]) > 0)
                    {
                        DayOfWeek[] weekDays = (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek));
                        // This uses the System.DayOfWeek value of the date (Sunday = 0) as the
                        // index into the preferences' DayOfWeek enum.
                        if (((int)preferences.DayOfWeek & (int)weekDays[(int)targetDate.DayOfWeek]) > 0)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Zamanlanmış işlemdeki bilgi ve alıcılardan göndermeye hazır mesajlar üretir.
        /// </summary>
        /// <param name="scheduledItem">Zamanlanmış işlemdeki bilgi.</param>
        /// <param name="recipients">Alıcıların listesi.</param>
        /// <returns>Gönderilebilir türde mesajlar.</returns>
        public static Message CreateMessageFromScheduleItem(ScheduledMessageItem scheduledItem, InternalRecipient[] recipients)
        {
            Message message = new Message(scheduledItem.UserId, scheduledItem.Message.MessageType);
            message.UtilName = "ScheduledMessages";
            message.Subject = scheduledItem.Message.Subject;
            message.FromName = scheduledItem.Message.SenderId;
            // A date is copied over only when one was set, so otherwise the Message keeps its own
            // default SendDate.
            if (scheduledItem.Message.OutgoingSendDate != DateTime.MinValue)
            {
                message.SendDate = scheduledItem.Message.OutgoingSendDate;
            }
            // The raw template text is kept on the message, while each recipient below gets its
            // own substituted copy.
            message.Text = scheduledItem.Message.Text;
            foreach (var recipient in recipients)
            {
                // Personalised per recipient: every {field:NN} tag is replaced with a value
                // exactly NN characters wide.
                string finalText = TextUtil.CreateRecipientText(recipient, scheduledItem.Message.Text);
                message.AddRecipient(recipient.Telephone, recipient.FriendlyName, finalText, 0, null);
            }

            return message;
        }

        /// <summary>
        /// 'Zamanlanmış Gönderi' 'ni gerçekleştiren yardımcı özellikler.
        /// </summary>
        public static class TextUtil
        {
            /// <summary>
            /// Verilen alıcıya göre şablon mesajı yorumlar ve hesaplanmış yeni string'i döndürür.
            /// </summary>
            /// <param name="recipient">Alıcı.</param>
            /// <param name="templateText">Şablon mesaj.</param>
            /// <returns></returns>
            public static string CreateRecipientText(InternalRecipient recipient, string templateText)
            {
                // Each match is passed to recipient.RegexReplace, which returns that tag's
                // replacement text.
                return m_RgFieldpattern.Replace(templateText, recipient.RegexReplace);
            }

            /// <summary>
            /// Şablon Mesajı tarayan 'Regex' nesnesi.
            /// </summary>
            private static readonly Regex m_RgFieldpattern = new Regex("{(\\w+):(\\d\\d)}", RegexOptions.IgnoreCase);

        }
    }
}
