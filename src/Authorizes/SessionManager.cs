/*
 * Keeps user sessions in memory, keyed by session id, with a sliding idle lifetime of
 * m_LifeTimeMinute minutes. Add creates or reuses a session, and Get returns a live session and
 * refreshes its last access time. A timer periodically removes sessions that are expired or have
 * been idle too long. Add, Get, Delete and the timer handler all take syncLock around the
 * dictionary, because the timer fires on a separate thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using SMSCenter.Utils;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Authorizes
{
    public class SessionManager : ServiceBase
    {
        #region Constants

        /// <summary>
        /// Idle limit in minutes. A session whose last access is more than this long ago is treated
        /// as gone by Get and removed by the timer.
        /// </summary>
        private const int m_LifeTimeMinute = 20;

        #endregion

        #region Fields

        private readonly object syncLock;

        private readonly SerializableDictionary<Guid, UserSession> m_Sessions;
        private System.Timers.Timer m_sessionExpireTimer;

        #endregion

        #region Constructor

        public SessionManager()
            : base()
        {
            syncLock = new object();
            m_Sessions = new SerializableDictionary<Guid, UserSession>();
            m_sessionExpireTimer = new System.Timers.Timer();
            m_sessionExpireTimer.Elapsed += new System.Timers.ElapsedEventHandler(CheckSessionExpire);
            // The sweep interval equals the idle lifetime, so a timed-out session can stay in the
            // dictionary for up to about twice that long, although Get already refuses it.
            m_sessionExpireTimer.Interval = 2000 * 600; // milliseconds: every 20 minutes
            m_sessionExpireTimer.Enabled = true;
        } // Constructor Sonu

        #endregion

        #region Public Properties

        public int Count
        {
            get { return m_Sessions.Count; }
        }

        #endregion

        #region Public Methods

        public UserSession Add(int UserId, string ClientIp)
        {
            UserSession session;
            Guid Sid = Guid.NewGuid();
            lock (syncLock)
            {
               // On an id collision the method retries with a fresh id. The nested lock is taken
               // again by the same thread, which Monitor allows.
               if(m_Sessions.ContainsKey(Sid) )
               {
                   return Add(UserId, ClientIp);
               }

               // Reuses a live session of the same user if one exists, so the returned session may
               // carry a different client address than this call. When nothing matches,
               // FirstOrDefault yields a default pair whose Value is null.
               session = m_Sessions.FirstOrDefault(e => e.Value.UserId == UserId && !e.Value.IsExpired && DateTime.Now.Subtract(e.Value.LastAccess).TotalMinutes <= m_LifeTimeMinute).Value;

                if (session == null)
                {
                    session = new UserSession(Sid, UserId, ClientIp);
                    m_Sessions.Add(session.SessionId, session);
                }
            }

          Log.Info("SessManager sess for user : " + UserId);
          return session;
        } // Add Sonu

        public UserSession Get(Guid sessionId)
        {
            UserSession session = null;

            lock (syncLock)
            {
                if (m_Sessions.TryGetValue(sessionId, out session))
                {
                    // A stale session is hidden from the caller but left in the dictionary for the
                    // timer to remove.
                    if (session.IsExpired || DateTime.Now.Subtract(session.LastAccess).TotalMinutes > m_LifeTimeMinute)
                    {
                        session = null;
                    }
                    else
                    {
                        session.LastAccess = DateTime.Now;
                    }
                }
            }

            return session;
        } // Get Sonu

        public bool Delete(Guid sessionId)
        {
            lock (syncLock)
            {
                if (m_Sessions.Remove(sessionId))
                {
                    return true;
                }
            }

            return false;
        } // Delete Sonu

        #endregion

        #region Private Methods

        private void CheckSessionExpire(object sender, ElapsedEventArgs e)

        {
            // SilinmesiGereken Oturumlar Listeleniyor
            // Buna silincekleri tutan dictionary denilebilir
            SerializableList<Guid> expireSessions = new SerializableList<Guid>();
            // Collects the ids first and removes them in a second locked pass, because the
            // dictionary cannot be changed while it is being enumerated. Logging happens after the
            // lock is released.
            lock (syncLock)
            {
                foreach (KeyValuePair<Guid, UserSession> item in m_Sessions)
                {
                    TimeSpan ts = DateTime.Now.Subtract(item.Value.LastAccess);

                    // Zaman Aþýmý ya da sonlanmýþ ise Oturum Silinmeli
                    if (ts.TotalMinutes > m_LifeTimeMinute || item.Value.IsExpired)
                    {
                        // Oturumlarý Sil
                        expireSessions.Add(item.Key);
                    }
                }
            }

            lock (syncLock)
            {
                foreach (var item in expireSessions)
                {
                    m_Sessions.Remove(item);
                }
            }

            foreach (var item in expireSessions)
            {
                Log.DebugFormat("-- session: Session '{0}' has been removed due to expiration.", item);
            }
        } // CheckSessionExpire Sonu

        #endregion

    } // Class Sonu
}
