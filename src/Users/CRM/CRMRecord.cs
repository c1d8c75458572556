/*
 * A serializable data holder for one CRM entry linking a user to a support user. CRMProvider fills
 * SupportUser only when listing records by user.
 */
using System;
namespace SMSCenter.Users.CRM
{
    [Serializable]
    public class CRMRecord
    {
        public int RecordId { get; set; }
        public int UserId { get; set; }
        public int SupportUserId { get; set; }
        public DateTime RelationDate { get; set; }
        public CRMRelationType RelationType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public User SupportUser { get; set; }
    }
}
