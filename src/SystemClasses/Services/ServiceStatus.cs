using System;

namespace SMSCenter.SystemClasses.Services
{
	/// <summary>
	/// System Service Status
	/// </summary>
	public enum ServiceStatus
	{
		/// <summary>
		/// Running is 0, so an unset status field reads as Running, not Stopped.
		/// </summary>
		Running,
		Stopped
	}

	/// <summary>
	/// Delegate for system service status changes
	/// </summary>
	/// <param name="sender">Instantiate Service(s)</param>
	/// <param name="status">Status</param>
	public delegate void ServiceStatusChange(Service sender,ServiceStatus status);
}
