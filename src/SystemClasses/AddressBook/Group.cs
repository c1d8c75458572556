using System;

namespace SMSCenter.SystemClasses.AddressBook
{
    /// <summary>
    /// A group of the legacy address book (AddressbookGroups) with its active and passive member counts, as
    /// AddressbookManager.GetGroup reads it. Id -1 stands for all of the user's recipients.
    /// </summary>
    [Serializable]
    public class Group
    {
        public int Id;
        public string Name;
        public string Comment;
        public DateTime CreateDate;
        public DateTime UpdateDate;
        public int CountActive;
        public int CountPassive;
        public string DynamicSqlXml;
    }
}
