/*
 * Carries a login attempt in and its outcome back out. AuthRequest holds the user hint, password,
 * client address and two flags, and AuthResponse holds the resulting status, user id, text and
 * session id. Both are plain serializable holders with settable properties, so the authorizing
 * code fills in a request, evaluates it, and builds one response per attempt.
 */
using System;

namespace SMSCenter.Authorizes
{
    /// <summary>
    /// User Authentication Message Request
    /// </summary>
    [Serializable]
    public class AuthRequest
    {
        #region Fields

        private string m_UserHint;
        private string m_Password;
        private string m_ClientIp;
        /// <summary>
        /// The constructor does not set this, so it stays false and no session is issued unless the
        /// caller sets it before authorizing.
        /// </summary>
        private bool m_IsCreateSession;

        #endregion

        #region Constructor

        public AuthRequest(string userHint, string password, string clientIp)
        {
            m_UserHint = userHint;
            m_Password = password;
            m_ClientIp = clientIp;
        } // Constructor Sonu

        #endregion

        public string UserHint
        {
            get { return m_UserHint; }
            set { m_UserHint = value; }
        } // UserHint Sonu

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        } // Password Sonu

        public string ClientIp
        {
            get { return m_ClientIp; }
            set { m_ClientIp = value; }
        } // ClientIp Sonu

        public bool IsCreateSession
        {
            get { return m_IsCreateSession; }
            set { m_IsCreateSession = value; }
        } // IsCreateSession Sonu

        /// <summary>
        /// When true, the login is refused for a user whose settings have API usage turned off.
        /// </summary>
        public bool IsApiRequest { get; set; }
    }


    /// <summary>
    /// User authentication Message Response
    /// </summary>
    [Serializable]
    public class AuthResponse
    {
        #region Fields

        private UserAuthorizeStatus m_Status;
        /// <summary>
        /// The password-based authorization sets this to 0 unless the status is Ok, while the
        /// session-based lookup passes back the session's user id whatever the status.
        /// </summary>
        private int m_UserId;
        private string m_Description;
        private Guid m_SessionId;

        #endregion

        #region Constructor

        public AuthResponse(UserAuthorizeStatus status, int userId, string description, Guid sessionId)
        {
            m_Status = status;
            m_UserId = userId;
            m_Description = description;
            m_SessionId = sessionId;
        } // Constructor Sonu

        #endregion

        public UserAuthorizeStatus Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        } // Status Sonu

        /// <summary>
        /// UserId in Authorization Response
        /// </summary>
        public int UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        } // UserId Sonu

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        } // Description Sonu

        /// <summary>
        /// If (authRequest.IsCreateSession is true) SessionId return for next request.
        /// </summary>
        public Guid SessionId
        {
            get { return m_SessionId; }
            set { m_SessionId = value; }
        } // SessionId Sonu
    }
}
