/*
 * Holds a cached User together with the time it was last touched. Construction and every get or
 * set of User reset LastAccessDate to DateTime.Now; reading UserId or LastAccessDate does not.
 * UserId is copied once at construction and does not follow a later set of User.
 */
using System;
namespace SMSCenter.Users.Cache
{
    public class UserCacheItem
    {
        #region Class Members
        private int userId;
        private DateTime lastAccessDate;

        private User user;
        #endregion

        #region Main Interface
        /// <summary>
        /// user must be non-null, because its UserId is read immediately.
        /// </summary>
        public UserCacheItem(User user)
        {
            this.user = user;
            this.userId = user.UserId;
            this.lastAccessDate = DateTime.Now;
        }

        #region Properties
        public int UserId
        {
            get { return userId; }
        }

        public DateTime LastAccessDate
        {
            get { return lastAccessDate; }
        }

        public User User
        {
            get
            {
                this.lastAccessDate = DateTime.Now;
                return user;
            }
            set
            {
                this.lastAccessDate = DateTime.Now;
                this.user = value;
            }
        }
        #endregion
        #endregion
    }
}
