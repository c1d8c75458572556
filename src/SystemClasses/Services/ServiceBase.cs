using System;
using log4net;

namespace SMSCenter.SystemClasses.Services
{
    /// <summary>
    /// Implement all base function as System.ServiceProcess.ServiceBase
    /// This class was write for unused System.serviceProcess
    /// </summary>
    public abstract class ServiceBase : MarshalByRefObject
    {
        #region Fields

        private readonly string _name;
        private readonly string _comment;
        private readonly ILog _log;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ServiceBase class.
        /// </summary>
        internal ServiceBase()
            : this(string.Empty, string.Empty)
        { }

        /// <summary>
        /// Initializes a new instance of the ServiceBase class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="comment"></param>
        internal ServiceBase(string name, string comment)
        {
            // GetType() returns the runtime subclass. An empty name becomes, for example,
            // "SmsSender" and an empty comment becomes that type's full name.
            _name    = string.IsNullOrEmpty(name) ? GetType().Name : name;
            _comment = string.IsNullOrEmpty(comment) ? GetType().FullName : comment;

            _log = LogManager.SystemLog;
        }

        /// <summary>
        /// The finalizer passes false, so OnDispose never runs from the finalizer. Only the
        /// Disposed flag is set.
        /// </summary>
        ~ServiceBase()
        {
            Dispose(false);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get service name
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        
        /// <summary>
        /// Get service commet
        /// </summary>
        public string Comment
        {
            get { return _comment; }
        }
        
        /// <summary>
        /// Return log4net interface
        /// </summary>
        public ILog Log
        {
            get { return _log; }
        }

        protected bool Disposed { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Dispose event method.
        /// Inter implement class can overide method
        /// </summary>
        protected virtual void OnDispose()
        { }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Dipose all resource used
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Runs only after Dispose(true) returns normally. If OnDispose throws, the finalizer
            // stays registered.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// dispose resource
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (Disposed)
                return;

            if (disposing)
            {
                OnDispose();
            }

            // Indicate that the instance has been disposed.
            Disposed = true;            
        }

        #endregion

        #region MarshalByRefObject Override

        /// <summary>
        /// A null lease means the remoting lifetime never expires, so a remote proxy to a
        /// long-lived service keeps working.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // eternal lifetime for this object
            return null;
        }

        #endregion
    }
}
