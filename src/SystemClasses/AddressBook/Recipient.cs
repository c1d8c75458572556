using System;
using SMSCenter.Users;

namespace SMSCenter.SystemClasses.AddressBook
{
    /// <summary>
    /// One recipient of the legacy address book (AddressbookRecipients), as AddressbookManager reads and writes it.
    /// Text fields start empty (the table keeps no NULL text); DateTime.MinValue means no date. GroupNames is the
    /// comma-separated names of the groups the recipient belongs to.
    /// </summary>
    [Serializable]
    public class Recipient
    {
        public int RecipientId;
        public string Name = string.Empty;
        public string Surname = string.Empty;
        public string Company = string.Empty;
        public string GsmNumber = string.Empty;
        public string GsmNumber2 = string.Empty;
        public string GsmNumber3 = string.Empty;
        public string Email = string.Empty;
        public string Telephone = string.Empty;
        public Gender Gender;
        public DateTime BirthDate = DateTime.MinValue;
        public DateTime MarriedDate = DateTime.MinValue;
        public string Country = string.Empty;
        public string City = string.Empty;
        public string Area = string.Empty;
        public string Address = string.Empty;
        public string Notice = string.Empty;
        public bool IsQuick;
        public bool IsActive = true;
        public string GroupNames = string.Empty;
        public string Custom1 = string.Empty;
        public string Custom2 = string.Empty;
        public string Custom3 = string.Empty;
        public string Custom4 = string.Empty;
        public string Custom5 = string.Empty;
        public string Custom6 = string.Empty;
        public string Custom7 = string.Empty;
        public string Custom8 = string.Empty;
        public string Custom9 = string.Empty;
        public string Custom10 = string.Empty;
    }
}
