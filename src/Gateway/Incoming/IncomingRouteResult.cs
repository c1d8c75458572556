/*
 * Routing outcome for an incoming message; as a serializable value struct, it is copied on
 * assignment.
 */
using System;

namespace SMSCenter.Gateway.Incoming
{
	[Serializable]
	public struct IncomingRouteResult
	{
		public int UserId;
		public bool IsChannelExist;
		public string RouteKey;
		public string AlertMail;
	}
}
