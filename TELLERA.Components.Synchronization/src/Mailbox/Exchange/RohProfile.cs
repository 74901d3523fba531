/*
 * Creates or edits a MAPI profile that reaches Exchange over RPC over HTTP(S), then records the
 * settings in the registry through MapiProfileRegistryData. Both methods log the parameters before
 * and after the MAPI call and return true only when the profile call and the registry save both
 * finish. On failure they log the exception, show a message through the notifyUser callback when
 * one is given, and return false. A failed creation removes any profile it left behind; a failed
 * edit leaves the profile as it is.
 */
#region

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TELLERA.Components.Utils;
using log4net;
using MapiWrapper;

#endregion

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	public class RohProfile
	{
		public static bool CreateRohProfile(MAPIProfileROHConfigurationData configData, ILog logger, IMapiConnection mapiConnection, NotifyUserDelegate notifyUser = null)
		{
			try
			{
				// All three names (server, mailbox and proxy server) must be non-empty; a missing
				// one returns false before any MAPI call, with an Asterisk notice only if
				// notifyUser is set.
				if (string.IsNullOrEmpty(configData.ExchangeServerName) || string.IsNullOrEmpty(configData.MailboxName) || string.IsNullOrEmpty(configData.ExchangeRpcHttpProxyServerName))
				{
					if (notifyUser != null)
					{
						const string msg = "Please make sure all configuration information are available in order to create MAPI Profile - Rpc over Http/s";
						notifyUser(msg, "MAPI Profile", MessageBoxIcon.Asterisk);
					}
					return false;
				}

				// The log shows RpcHttpAuthenticationScheme and ProfileSSLEnabled, while the
				// profile call below receives RpcHttpAuthenticationSchemeMAPIVersion.
				logger.Info(string.Format("Going to create MAPI Profile - Rpc over Http/s with the following parameters. Exchange Server name: {0}, Mailbox Name: {1}, Exchange Rpc Http Proxy Server Name: {2}, Rpc Http Authentication Scheme: {3}, SSL Enabled: {4}",
														  configData.ExchangeServerName,
														  configData.MailboxName,
														  configData.ExchangeRpcHttpProxyServerName,
														  configData.RpcHttpAuthenticationScheme,
														  configData.ProfileSSLEnabled.ToString()));

				mapiConnection.CreateProfileForRPCOverHttp(configData.ProfileName,
														   configData.ExchangeServerName,
														   configData.MailboxName,
														   configData.ExchangeRpcHttpProxyServerName,
														   configData.RpcHttpAuthenticationSchemeMAPIVersion,
														   configData.ProfileSSLEnabled);
				
				// The registry is written only after the profile call returns, so a failed
				// creation never stores these settings; a failure here still lands in the catch
				// below.
				MapiProfileRegistryData.SaveROHConfigurationToRegistry(configData);
				
				logger.Info(string.Format("Completed creating MAPI Profile - Rpc over Http/s. Saved the following parameters. Exchange Server name: {0}, Mailbox Name: {1}, Exchange Rpc Http Proxy Server Name: {2}, Rpc Http Authentication Scheme: {3}, SSL Enabled: {4}",
																	 configData.ExchangeServerName,
																	 configData.MailboxName,
																	 configData.ExchangeRpcHttpProxyServerName,
																	 configData.RpcHttpAuthenticationScheme,
																	 configData.ProfileSSLEnabled.ToString()
								   ));
				return true;
			}
			catch (Exception ex)
			{
				// Any exception, whether from creation or from the registry save, deletes a
				// profile of that name if one exists, so the next attempt starts without it. An
				// exception thrown by ProfileExists or DeleteProfile here is not caught and leaves
				// the method.
				if (mapiConnection.ProfileExists(configData.ProfileName))
				{
					mapiConnection.DeleteProfile(configData.ProfileName);
					logger.InfoFormat("Error when trying to create the profile. Deleted MAPI profile: {0}", configData.ProfileName);
				}

				logger.Error(string.Format("Can't create Mapi profile - Rpc over Http/s: {0}", configData.ProfileName), ex);
				if (notifyUser != null)
				{
					// The message fills both {0} slots with the branded product name and appends
					// the exception text.
					var msg = string.Format("Can't create MAPI profile - Rpc over Http/s.\nPlease make sure that: \n 1. You login as {0} service account.\n 2. The {0} service account has permission to the mailbox that resides in Exchange 2013 mailstore.\n 3. Exchange 2013 autodiscover is enabled and configured properly.\n 4. Reboot the machine and try again.\nError: {1}", Brander.GetBrandFullProductName(), ex.Message);
					notifyUser(msg, "MAPI Profile", MessageBoxIcon.Hand);
				}
			}
			// Reached only after the catch block has run; the other paths return inside the try.
			return false;
		}

		public static bool EditRohProfile(MAPIProfileROHConfigurationData configData, ILog logger, IMapiConnection mapiConnection, NotifyUserDelegate notifyUser = null)
		{
			// Unlike creation, editing does not check for empty names first and does not delete
			// the profile when it fails.
			try
			{
				logger.Info(string.Format("Going to edit MAPI Profile - Rpc over Http/s with the following parameters. Exchange Server name: {0}, Mailbox Name: {1}, Exchange Rpc Http Proxy Server Name: {2}, Rpc Http Authentication Scheme: {3}, SSL Enabled: {4}",
														  configData.ExchangeServerName,
														  configData.MailboxName,
														  configData.ExchangeRpcHttpProxyServerName,
														  configData.RpcHttpAuthenticationScheme,
														  configData.ProfileSSLEnabled.ToString()));

				mapiConnection.EditProfileForRPCOverHttp(configData.ProfileName,
														 configData.ExchangeServerName,
														 configData.MailboxName,
														 configData.ExchangeRpcHttpProxyServerName,
														 configData.RpcHttpAuthenticationSchemeMAPIVersion,
														 configData.ProfileSSLEnabled);

				MapiProfileRegistryData.SaveROHConfigurationToRegistry(configData);
				logger.Info(string.Format("Completed editing MAPI Profile - Rpc over Http/s. Saved the following parameters. Exchange Server name: {0}, Mailbox Name: {1}, Exchange Rpc Http Proxy Server Name: {2}, Rpc Http Authentication Scheme: {3}, SSL Enabled: {4}",
																	 configData.ExchangeServerName,
																	 configData.MailboxName,
																	 configData.ExchangeRpcHttpProxyServerName,
																	 configData.RpcHttpAuthenticationScheme,
																	 configData.ProfileSSLEnabled.ToString()
								  ));
				return true;
			}
			catch (COMException cex)
			{
				// For a COMException, MapiErrors.ErrorText turns its ErrorCode into text for the
				// log; the user message matches the general case below.
				logger.Error(string.Format("Unable to edit MAPI Profile - Rpc over Http/s [{0}]", MapiErrors.ErrorText(cex.ErrorCode)), cex);
				if (notifyUser != null)
				{
					var msg = string.Format("Unable to edit MAPI Profile - Rpc over Http/s.\nPlease make sure that: \n 1. You login as {0} service account.\n 2. The {0} service account has permission to the mailbox that resides in Exchange 2013 mailstore.\n 3. Exchange 2013 autodiscover is enabled and configured properly.\n 4. Reboot the machine and try again.\nError: {1}", Brander.GetBrandFullProductName(), cex.Message);
					notifyUser(msg, "MAPI Profile", MessageBoxIcon.Hand);
				}

				return false;
			}
			catch (Exception ex)
			{
				// Any other exception is logged without an error-code lookup.
				logger.Error("Unable to edit MAPI Profile - Rpc over Http/s", ex);
				if (notifyUser != null)
				{
					var msg = string.Format("Unable to edit MAPI Profile - Rpc over Http/s.\nPlease make sure that: \n 1. You login as {0} service account.\n 2. The {0} service account has permission to the mailbox that resides in Exchange 2013 mailstore.\n 3. Exchange 2013 autodiscover is enabled and configured properly.\n 4. Reboot the machine and try again.\nError: {1}", Brander.GetBrandFullProductName(), ex.Message);
					notifyUser(msg, "MAPI Profile", MessageBoxIcon.Hand);
				}

				return false;
			}
		}
	}
}
