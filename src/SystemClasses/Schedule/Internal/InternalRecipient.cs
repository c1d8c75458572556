/*
 * Holds one message recipient's values for template substitution. InternalRecipientFromRecipient
 * copies an address book Recipient into it. RegexReplace is the MatchEvaluator that
 * ScheduleUtil.TextUtil.CreateRecipientText passes to its {(\w+):(\d\d)} pattern, and it turns
 * each placeholder into a fixed-width value. The constructor sets every string to empty and both
 * dates to DateTime.MinValue, so a fresh instance has no null strings.
 */
using System;
using System.Text.RegularExpressions;
using SMSCenter.SystemClasses.AddressBook;

namespace SMSCenter.SystemClasses.Schedule.Internal
{
    /// <summary>
    /// Mesajlarda kullanılan alıcı nesnesinin iç hali
    /// </summary>
    public class InternalRecipient
    {
        /// <summary>
        /// RecipientId starts at -1, and InternalRecipientFromRecipient does not change it.
        /// </summary>
        public InternalRecipient()
        {
            RecipientId = -1;
            Telephone   = String.Empty;
            Email       = String.Empty;
            Name        = String.Empty;
            SurName     = String.Empty;
            Company     = String.Empty;
            Custom01    = String.Empty;
            Custom02    = String.Empty;
            Custom03    = String.Empty;
            Custom04    = String.Empty;
            Custom05    = String.Empty;
            Custom06    = String.Empty;
            Custom07    = String.Empty;
            Custom08    = String.Empty;
            Custom09    = String.Empty;
            Custom10    = String.Empty;
            BirthDate = DateTime.MinValue;
            CustomDate = DateTime.MinValue;
        }

        public int RecipientId { get; set; }
        /// <summary>
        /// Returns Name, a space and SurName when Name is non-empty, and Company otherwise. Name
        /// "A" with an empty SurName gives "A " with a trailing space.
        /// </summary>
        public string FriendlyName { get
            {
                if (Name != String.Empty)
                {
                    return Name + " " + SurName;
                }
                else
                {
                    return Company;
                }
            } }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string SurName { get; set; }
        public string Company { get; set; }
        public string Custom01 { get; set; }
        public string Custom02 { get; set; }
        public string Custom03 { get; set; }
        public string Custom04 { get; set; }
        public string Custom05 { get; set; }
        public string Custom06 { get; set; }
        public string Custom07 { get; set; }
        public string Custom08 { get; set; }
        public string Custom09 { get; set; }
        public string Custom10 { get; set; }
        public DateTime BirthDate { get; set; }
        public DateTime CustomDate { get; set; }

        /// <summary>
        /// Verilen regex eşleşmesine göre, alıcıyla ilgili
        /// etiketlerinin yerleri alıcı bilgileriyle değiştirilerek bir string geri döndürür.
        /// </summary>
        /// <param name="m">Eşleşme nesnesi.</param>
        /// <returns>Alıcı bilgileriyle değiştirilmiş string.</returns>
        public string RegexReplace(Match m)
        {
            // Group 2 is the two-digit width from the pattern, so fieldLength ranges from 0 to 99;
            // {name:05} gives 5.
            int fieldLength = Convert.ToInt32(m.Groups[2].Value);

            string fieldSpaces = String.Empty;
            // Blank filler of fieldLength spaces, returned only for placeholder names the switch
            // does not know.
            for (int i = 0; i < fieldLength; i++)
            {
                fieldSpaces += " ";
            }

            string finalString;
            // Lower-casing makes {Name:05} and {NAME:05} reach the same case. Each branch
            // truncates longer values and right-pads shorter ones to exactly fieldLength
            // characters: with width 5, Name "Alexander" becomes "Alexa" and "Al" becomes "Al"
            // followed by three spaces.
            switch (m.Groups[1].Value.ToLower())
            {
                case "name": finalString = (Name.Length > fieldLength) ? Name.Substring(0, fieldLength) : Name.PadRight(fieldLength, ' '); break;
                case "surname": finalString = (SurName.Length > fieldLength) ? SurName.Substring(0, fieldLength) : SurName.PadRight(fieldLength, ' '); break;
                // Date and time come from DateTime.Now at the moment of each match, not from the
                // message's send date. A width of 04 on the ten-character yyyy-MM-dd text keeps
                // only the year.
                case "date": { string dateValue = DateTime.Now.ToString("yyyy-MM-dd"); finalString = (dateValue.Length > fieldLength) ? dateValue.Substring(0, fieldLength) : dateValue.PadRight(fieldLength, ' '); break; }
                case "time": { string timeValue = DateTime.Now.ToString("HH:mm:ss"); finalString = (timeValue.Length > fieldLength) ? timeValue.Substring(0, fieldLength) : timeValue.PadRight(fieldLength, ' '); break; }
                case "custom1": finalString = (Custom01.Length > fieldLength) ? Custom01.Substring(0, fieldLength) : Custom01.PadRight(fieldLength, ' '); break;
                case "custom2": finalString = (Custom02.Length > fieldLength) ? Custom02.Substring(0, fieldLength) : Custom02.PadRight(fieldLength, ' '); break;
                case "custom3": finalString = (Custom03.Length > fieldLength) ? Custom03.Substring(0, fieldLength) : Custom03.PadRight(fieldLength, ' '); break;
                case "custom4": finalString = (Custom04.Length > fieldLength) ? Custom04.Substring(0, fieldLength) : Custom04.PadRight(fieldLength, ' '); break;
                case "custom5": finalString = (Custom05.Length > fieldLength) ? Custom05.Substring(0, fieldLength) : Custom05.PadRight(fieldLength, ' '); break;
                case "custom6": finalString = (Custom06.Length > fieldLength) ? Custom06.Substring(0, fieldLength) : Custom06.PadRight(fieldLength, ' '); break;
                case "custom7": finalString = (Custom07.Length > fieldLength) ? Custom07.Substring(0, fieldLength) : Custom07.PadRight(fieldLength, ' '); break;
                case "custom8": finalString = (Custom08.Length > fieldLength) ? Custom08.Substring(0, fieldLength) : Custom08.PadRight(fieldLength, ' '); break;
                case "custom9": finalString = (Custom09.Length > fieldLength) ? Custom09.Substring(0, fieldLength) : Custom09.PadRight(fieldLength, ' '); break;
                case "custom10": finalString = (Custom10.Length > fieldLength) ? Custom10.Substring(0, fieldLength) : Custom10.PadRight(fieldLength, ' '); break;
                default: finalString = fieldSpaces; break;
            }

            return finalString;
        }

        /// <summary>
        /// 'AdresDefteri' nesnesi olan 'Recipient' nesnesinden sınıfımız olan 'InternalRecipient' oluşturur.
        /// </summary>
        /// <param name="recipient">Adres defteri nesnesi.</param>
        /// <param name="forEmail">Bu mesaj e-posta için mi?</param>
        /// <returns>Çevirilmiş nesne.</returns>
        public static InternalRecipient InternalRecipientFromRecipient(Recipient recipient, bool forEmail)
        {
            var internalRecipient = new InternalRecipient();
            // Name falls back to Company when the recipient's Name is empty, so FriendlyName then
            // yields Company, a space and SurName.
            internalRecipient.Name = (recipient.Name == String.Empty) ? recipient.Company : recipient.Name;
            // Telephone holds the delivery address: the e-mail address when forEmail is true,
            // otherwise the GSM number. CreateMessageFromScheduleItem passes it to AddRecipient.
            if (forEmail)
            {
                internalRecipient.Telephone = recipient.Email;
            }
            else
            {
                internalRecipient.Telephone = recipient.GsmNumber;
            }
            // Email, Company, BirthDate and CustomDate are not copied and keep their constructor
            // defaults.
            internalRecipient.SurName = recipient.Surname;
            internalRecipient.Custom01 = recipient.Custom1;
            internalRecipient.Custom02 = recipient.Custom2;
            internalRecipient.Custom03 = recipient.Custom3;
            internalRecipient.Custom04 = recipient.Custom4;
            internalRecipient.Custom05 = recipient.Custom5;
            internalRecipient.Custom06 = recipient.Custom6;
            internalRecipient.Custom07 = recipient.Custom7;
            internalRecipient.Custom08 = recipient.Custom8;
            internalRecipient.Custom09 = recipient.Custom9;
            internalRecipient.Custom10 = recipient.Custom10;
            return internalRecipient;
        }
    }
}
