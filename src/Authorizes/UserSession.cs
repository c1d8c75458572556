using System;

namespace SMSCenter.Authorizes
{
    /// <summary>
    /// User Session
    /// </summary>
    [Serializable]
    public class UserSession
    {

        #region Constructor

        /// <summary>
        /// Times are local DateTime.Now, matching the comparisons in SessionManager, and LastAccess
        /// starts equal to CreateDate. SessionManager treats IsExpired true as ended regardless of
        /// LastAccess.
        /// </summary>
        public UserSession(Guid sessionId, int userId, string clientIp)
        {
            SessionId = sessionId;
            UserId = userId;
            ClientIp = clientIp;
            CreateDate = DateTime.Now;
            LastAccess = CreateDate;
        } // Constructor Sonu

        #endregion

        /// <summary>
        /// SessionId
        /// </summary>
        public Guid SessionId { get; private set; }

        /// <summary>
        /// UserId
        /// </summary>
        public int UserId { get; private set; }

        /// <summary>
        /// User's Ip
        /// </summary>
        public string ClientIp { get; private set; }

        /// <summary>
        /// Create Date
        /// </summary>
        public DateTime CreateDate { get; private set; }

        /// <summary>
        /// Last Access Date
        /// </summary>
        public DateTime LastAccess { get; set; }

        /// <summary>
        /// TRUE: Expire
        /// FALSE: No
        /// </summary>
        public bool IsExpired { get; set; }
    } // Class Sonu
}
