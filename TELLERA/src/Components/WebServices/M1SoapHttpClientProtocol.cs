using System;
using System.Web.Services.Protocols;
using System.Net;

namespace TELLERA.Components.WebServices
{
	/// <summary>
	/// Base class for web service clients.
	/// </summary>
	public abstract class M1SoapHttpClientProtocol : SoapHttpClientProtocol
	{
        /// <summary>
        /// forces the framework to create a new connection group, 
        /// disconnecting any existing connections.
        /// </summary>
		public virtual void Disconnect()
		{
			// A fresh tick-based group name makes later requests open new connections instead of
			// reusing those pooled under the previous group.
			ConnectionGroupName = DateTime.Now.Ticks.ToString();
		}

		/// <summary>
		/// m1 specific initializations for the request about to be made
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		protected override WebRequest GetWebRequest(Uri uri)
		{
			HttpWebRequest request = (HttpWebRequest) base.GetWebRequest(uri);

			// long polls hang after a minute; turn off keep-alive to address that problem
			request.KeepAlive = false;

			// Gives the proxy the process account's Windows credentials so authenticating proxies
			// accept the request.
			if (request.Proxy != null)
				request.Proxy.Credentials = CredentialCache.DefaultCredentials;

			// allow 30 minutes for long queries to come back
			request.Timeout = 1800000;

			return request;
		}
	}
}
