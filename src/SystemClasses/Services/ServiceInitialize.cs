namespace SMSCenter.SystemClasses.Services
{
	/// <summary>
	/// Delegete for Service Initialize
	/// </summary>
	/// <param name="sender">ServiceBase arguement</param>
	public delegate void ServiceInitialize(ServiceBase sender);
}
