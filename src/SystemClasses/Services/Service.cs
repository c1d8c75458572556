/*
 * Manages a named service's lifecycle as a two-way Stopped/Running switch with timestamps. Start
 * and Stop first check the current status, then call the overridable start and stop steps, which
 * set Status, log, and raise OnStart or OnStop. Any failure is logged with the service name and
 * rethrown. Every status change goes through one private setter, so StateDate always follows the
 * latest change.
 */
namespace SMSCenter.SystemClasses.Services
{
    using System;
    using System.Runtime.Serialization;
    using CMFNET.CommonLibrary;

    public class Service : ServiceBase
    {
        public event ServiceStatusChange OnStart;
        public event ServiceStatusChange OnStop;

        public Service()
            : this(string.Empty, string.Empty)
        {

        }

        public Service(string name, string comment)
            : base(name, comment)
        {
            // A new instance begins Stopped, so Start is the only valid first call.
            createDate = DateTime.UtcNow;
            Status = ServiceStatus.Stopped;
        }

        private ServiceStatus status;
        private readonly DateTime createDate;
        private DateTime stateDate;

        public ServiceStatus Status
        {
            get { return status; }
            // Private so that only start and stop change the state; each assignment, even of the
            // same value, restamps stateDate in UTC.
            private set
            {
                status = value;
                stateDate = DateTime.UtcNow;
            }
        }

        public DateTime CreateDate
        {
            get { return createDate; }
        }

        public DateTime StateDate
        {
            get { return stateDate; }
        }
        public void Start()
        {
            try
            {
                // Only Stopped is accepted, so a second Start on a running service throws
                // ServiceInvalidStatus, which is logged like any other failure.
                if (status != ServiceStatus.Stopped)
                {
                    throw new ServiceInvalidStatus(status, ServiceStatus.Running);
                }
                start();
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("EX service: An error occurred while starting service '{0}'.", Name), ex);
                // Rethrows the original exception with its stack trace, so callers still see the
                // failure after it is logged.
                throw;
            }
        }

        public void Stop()
        {
            try
            {
                if (Status == ServiceStatus.Stopped)
                {
                    throw new ServiceInvalidStatus(status, ServiceStatus.Stopped);
                }
                stop();
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("EX service: An error occurred while stopping service '{0}'.", Name), ex);
                throw;
            }
        }

        public virtual void Restart()
        {
            // Stop throws on a stopped service, so restarting a stopped service fails before Start
            // runs.
            Stop();
            Start();
        }

        /// <summary>
        /// Overrides must call this base method to set Running and raise OnStart; handlers already
        /// see Status as Running.
        /// </summary>
        protected virtual void start()
        {
            Status = ServiceStatus.Running;
            Log.InfoFormat("OK service: Service '{0}' has been started.", Name);
            if (OnStart != null)
            {
                OnStart(this, ServiceStatus.Running);
            }
        }
        protected virtual void stop()
        {
            Status = ServiceStatus.Stopped;
            Log.InfoFormat("OK service: Service '{0}' has been stopped.", Name);
            if (OnStop != null)
            {
                OnStop(this, ServiceStatus.Stopped);
            }
        }
    }

    [Serializable]
    public class ServiceInvalidStatus : ExceptionBase
    {
        /// <summary>
        /// The message names the requested status first and the current one second.
        /// </summary>
        public ServiceInvalidStatus(ServiceStatus currentStatus, ServiceStatus newStatus)
            : base(string.Format("Service can't set '{0}' was '{1}'", newStatus, currentStatus))
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data, as the Serializable attribute
        /// requires.
        /// </summary>
        protected ServiceInvalidStatus(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }

}
