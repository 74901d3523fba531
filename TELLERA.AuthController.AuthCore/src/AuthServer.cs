/*
 * Polls a backend for pending authentication requests on a self-rearming timer. It checks each
 * username, password and domain against the domain through a native call, then sends back one
 * reply per request. Controller health rides along with each request fetch, normally reported at
 * most once per 90 seconds. When a failure other than a credential denial marks the controller
 * unavailable, later ticks stop fetching work and instead probe with dummy credentials each minute
 * until a definite answer returns.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Timers;
using TELLERA.Components;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Authentication;
using TELLERA.Components.Synchronization;
using TELLERA.Datacenter.Legacy.AuthService;
using log4net;

namespace TELLERA.AuthController.AuthCore
{
	public class AuthServer
	{
		/// <summary>
		/// Code for rejected credentials; any code other than this and SEC_E_OK is treated as the
		/// controller being unable to answer.
		/// </summary>
		private const uint SEC_E_LOGON_DENIED = 0x8009030C;
		private const uint SEC_E_OK = 0;
		private readonly ILog m_logger;
		private AuthenticationComponent m_svc;
		private ComponentContext m_context;
		private Timer m_timer=new Timer();
		private System.Random m_rand=new Random();

		//Begin Status
		private const int STATUS_NO_UPDATE=0;
		private const int STATUS_CONTROLLER_OK=1;
		private const int STATUS_CONTROLLER_UNAVAILABLE=2;

		/// <summary>
		/// Shared health state written by authenticateUser and read by getStatus, isOnline and the
		/// timer; it starts OK so the first tick fetches work.
		/// </summary>
		private int m_status=STATUS_CONTROLLER_OK;
		/// <summary>
		/// MinValue makes the first getStatus call report a real status at once.
		/// </summary>
		private DateTime m_lastStatusUpdate=DateTime.MinValue;
		//End Status

		private const int RESULT_OK=0;
		private const int RESULT_DENIED=1;


		public AuthServer()
		{
			m_logger = LogManager.GetLogger(GetType());
		}


		public void StartServer()
		{
			m_context = ComponentContext.newInstance();
			m_svc = new AuthenticationComponent(m_context.registrationComponent);
			

			m_timer.AutoReset=false;
			m_timer.Elapsed+=new ElapsedEventHandler(OnTimerElapsed);
			// A 1 ms interval fires the first poll almost immediately; with AutoReset off,
			// OnTimerElapsed re-arms the timer in its finally block, so ticks never overlap.
			m_timer.Interval=1;
			m_timer.Start();

			m_logger.Info("The Authentication Manager Service has been started");
		}

		public void StopServer()
		{
			m_timer.Stop();
		}

		/// <summary>
		/// Returns RESULT_OK, RESULT_DENIED, or -1 when no definite answer was obtained; every -1
		/// path also marks the controller unavailable.
		/// </summary>
		private int authenticateUser(string userName, string password, string domain)
		{
			int result=-1;

			try
			{
				
				// A request holding only a SID arrives with a marker domain, and the SID is
				// resolved to a real domain and account name before authenticating.
				if(domain==SyncConstants.DefaultDomainWhenOnlyHaveSid)
				{
					m_logger.InfoFormat("Received what appears to only be a SID (domain was {0}), going to attempt to perform a lookup on {1}", domain, userName );

					string sSid=userName;
					try
					{
						SecurityIdentifier sid=new SecurityIdentifier(sSid);
						UserPrincipal up=GeneralADHelper.LookupUserFromSid(sid);
						domain=GeneralADHelper.ConvertDnToDomainName(up.DistinguishedName);
						userName=up.SamAccountName;
						m_logger.InfoFormat("SID {0} was successfully resolved to {1}\\{2}", sSid, domain, userName);
					}
					catch(Exception ex)
					{
						m_logger.Info(string.Format("Unable to resolve the SID ({0}), this is possibly because this auth controller is in the wrong forest or doesn't have permissions.  Telling the DC that we couldn't process this request", sSid), ex);
						m_status=STATUS_CONTROLLER_UNAVAILABLE;
						return -1;
					}
				}

				// The cast keeps the low 32 bits of the native result so it compares with the uint
				// constants.
				uint auth=(uint)LogonCreds.DLLSSPAuthenticateUserW(userName, password, domain);

				string authHex=auth.ToString("X");

				if(m_logger.IsDebugEnabled)
				{
					System.Console.WriteLine(domain + @"/" + userName + " " + (auth==SEC_E_OK ? "SUCCEEDED (" : "FAILED (") + authHex + ") ");
					m_logger.Debug(domain + @"/" + userName + " " + (auth==SEC_E_OK ? "SUCCEEDED (" : "FAILED (") + authHex + ") ");
				}
	
				if(auth==SEC_E_LOGON_DENIED)
				{
					m_status=STATUS_NO_UPDATE;
					result=RESULT_DENIED;
				}
				else if(auth==SEC_E_OK)
				{
					m_status=STATUS_NO_UPDATE;
					result=RESULT_OK;
				}
				else
				{
					m_status=STATUS_CONTROLLER_UNAVAILABLE;
					m_logger.Warn(domain + "/" + userName + " failed, for reasons other than bad credentials,  with error code (" + authHex + ") ");
					result=-1;
				}
			}
			catch(Exception ex)
			{
				m_status=STATUS_CONTROLLER_UNAVAILABLE;
				m_logger.Error(domain + "/" + userName + " failed due to an unknown exception", ex);
				result=-1;
			}

			return result;
		}

		private int getStatus()
		{
			// Reports NO_UPDATE unless 90 seconds have passed since the last report; for example,
			// a call 30 s after a report sends NO_UPDATE.
			int status=STATUS_NO_UPDATE;

			TimeSpan ts=DateTime.Now.Subtract(m_lastStatusUpdate);
			if(ts.TotalSeconds>=90)
			{
				if(m_status==STATUS_CONTROLLER_UNAVAILABLE)
				{
					status=STATUS_CONTROLLER_UNAVAILABLE;
				}
				else
				{
					status=STATUS_CONTROLLER_OK;
				}

				m_lastStatusUpdate=DateTime.Now;
			}


			return status;
		}



		private AuthenticationRequest[] getRequests()
		{
			AuthenticationRequest[] reqs=null;
			try
			{
				// The timestamp in getStatus is updated before this call, so a report counts as
				// sent even if the fetch throws.
				reqs=m_svc.getAuthenticationRequests(getStatus());
				
				// Empty arrays become null, so callers test only one case.
				if(reqs==null || reqs.Length==0)
					return null;
			}
			catch(Exception ex)
			{
				m_logger.Debug("(this only logged to debug)Error getting requests from server, make sure communications with the backend are up.", ex);
				m_logger.Error("Error getting requests from server, make sure communications with the backend are up.");
			}

			return reqs;
		}



		private void sendReplies(AuthenticationRequest[] reqs)
		{
			if(reqs==null || reqs.Length==0)
				return;

			AuthenticationReply[] reps=new AuthenticationReply[reqs.Length];

			for(int i=0 ; i<reqs.Length ; i++)
			{
				AuthenticationRequest req=reqs[i];

				reps[i]=new AuthenticationReply();
				reps[i].id=req.id;
				reps[i].status=RESULT_OK;

				try
				{
					reps[i].status=authenticateUser(req.userName, req.password, req.domain);
				}
				catch(Exception ex)
				{
					m_logger.Error("Error while authenticating " + req.domain + "/" + req.userName, ex);
				}
			}

			// A single batch carries a reply for every request, including -1 replies for those
			// that could not be processed.
			m_svc.sendAuthenticationReplies(reps);
		}

		private bool isOnline()
		{
			bool online=false;
			
			//pin availability to signal the domain
			if(m_status==STATUS_CONTROLLER_UNAVAILABLE)
			{
				// Any definite answer, even a denial of these dummy credentials, shows the domain
				// is reachable again; -1 keeps the controller unavailable.
				if(this.authenticateUser("XXbogususernameXX", "XXboguspasswordXX", "XXbogusdomainXX" ) >=0)
				{
					m_status=STATUS_CONTROLLER_OK;
					online=true;
				}
			}
			else if(m_status==STATUS_CONTROLLER_OK || m_status==STATUS_NO_UPDATE)
			{
				online=true;
			}

			return online;
		}


		private void OnTimerElapsed(object sender, ElapsedEventArgs args)
		{
			try
			{
				System.Console.WriteLine("Timer Elapsed");

				//if we are online, then perform the nessisary tasks, otherwise sleep again
				if(isOnline())
				{
					sendReplies(getRequests());

					//there shouldn't be any requests sent back if the sysyem is unable to process authentication requests at the moment
					if(m_status==STATUS_CONTROLLER_UNAVAILABLE)
					{
						// Clearing the timestamp makes getStatus report UNAVAILABLE on this fetch
						// right away instead of waiting out 90 seconds.
						m_lastStatusUpdate=DateTime.MinValue;
						AuthenticationRequest[] shouldBeNull=getRequests();
						if(shouldBeNull!=null && shouldBeNull.Length!=0)
							m_logger.Error("The server should not send requests back when the sevices in unavailable, or on status updates");
					}
				}
				
			}
			catch(Exception e)
			{
				m_logger.Error("Error in timer processing: ", e);
			}
			finally
			{
				// While unavailable, retry every minute; otherwise wait a random 10 to 19 seconds,
				// since Next excludes its upper bound.
				if(m_status==STATUS_CONTROLLER_UNAVAILABLE)
					m_timer.Interval=60 * 1000; //we want to come back up every minute and check to see if things are back online.
				else
					m_timer.Interval=m_rand.Next(10, 20) *1000; //we wait between 10 and 20

				m_timer.Start();
			}
		}
	}
}
