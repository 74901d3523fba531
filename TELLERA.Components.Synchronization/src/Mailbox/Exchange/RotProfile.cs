/*
 * Creates or edits a MAPI profile that reaches Exchange over RPC over TCP, then saves the settings
 * to the registry through MapiProfileRegistryData once the MAPI call succeeds. Each method returns
 * true only after both steps finish. On failure it logs, notifies through notifyUser when one is
 * given, and returns false.
 */
#region

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using MapiWrapper;

#endregion

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	public class RotProfile
	{
		public static bool CreateRotProfile(MAPIProfileROTConfigurationData configData, ILog logger, IMapiConnection mapiConnection, NotifyUserDelegate notifyUser = null)
		{
			try
			{
				// Only the server and mailbox names are required; the profile name is passed on
				// unchecked.
				if (string.IsNullOrEmpty(configData.ExchangeServerName) || string.IsNullOrEmpty(configData.MailboxName))
				{
					if (notifyUser != null)
					{
						notifyUser("Please provide Exchange server name and Mailbox name to create MAPI Profile - Rpc over Tcp", "MAPI Profile", MessageBoxIcon.Asterisk);
					}
					return false;
				}

				logger.Info(string.Format("Going to create MAPI Profile. Profile name: {0}, Exchange server name: {1}, Mailbox: {2}", configData.ProfileName, configData.ExchangeServerName, configData.MailboxName));

				mapiConnection.CreateProfile(configData.ProfileName, configData.ExchangeServerName, configData.MailboxName);

				logger.Info(string.Format("Completed creating MAPI Profile. Profile name: {0}, Exchange server name: {1}, Mailbox: {2}", configData.ProfileName, configData.ExchangeServerName, configData.MailboxName));

				// The save comes after the completion log, so a registry failure still goes to the
				// catch and removes the just-created profile.
				MapiProfileRegistryData.SaveROTConfigurationToRegistry(configData);

				return true;
			}
			catch (Exception ex)
			{
				// Deletes any profile of this name after a failure, whether creation or the
				// registry save threw; errors from these two calls are not caught here.
				if (mapiConnection.ProfileExists(configData.ProfileName))
				{
					mapiConnection.DeleteProfile(configData.ProfileName);
					logger.Info("Error when trying to create the profile. Deleted MAPI profile: " + configData.ProfileName);
				}

				logger.Error("Unable to create Mapi profile", ex);
				if (notifyUser != null)
				{
					const string msg = "Unable to create MAPI profile - Rpc over Tcp.\nPlease make sure that:\n 1. Exchange Server name and the Mailbox are valid.\n 2. Reboot the machine and try again.";
					notifyUser(msg, "MAPI Profile", MessageBoxIcon.Hand);
				}
			}
			return false;
		}

		public static bool EditROTProfile(MAPIProfileROTConfigurationData configData, ILog logger, IMapiConnection mapiConnection, NotifyUserDelegate notifyUser = null)
		{
			try
			{
				logger.Info(string.Format("Going to edit MAPI Profile. Profile name: {0}, Exchange server name: {1}, Mailbox: {2}",
												 configData.ProfileName, configData.ExchangeServerName, configData.MailboxName));

				mapiConnection.EditProfile(configData.ProfileName, configData.ExchangeServerName, configData.MailboxName);

				MapiProfileRegistryData.SaveROTConfigurationToRegistry(configData);
				logger.Info(string.Format("Completed editing MAPI Profile. Profile name: {0}, Exchange server name: {1}, Mailbox: {2}",
												 configData.ProfileName, configData.ExchangeServerName, configData.MailboxName));

				return true;
			}
			catch (COMException cex)
			{
				// COM failures add the MAPI error text for ErrorCode to the log; the user message
				// asks the user to check the server and mailbox names.
				logger.Error(string.Format("Unable to edit MAPI Profile - Rpc over Tcp [{0}]", MapiErrors.ErrorText(cex.ErrorCode)), cex);
				if (notifyUser != null)
				{
					const string msg = "Unable to edit MAPI Profile - Rpc over Tcp. \nPlease make sure that:\n 1. Exchange Server name and the Mailbox are valid.\n 2. Reboot the machine and try again.";
					notifyUser(msg, "MAPI Profile", MessageBoxIcon.Hand);
				}
			}
			catch (Exception ex)
			{
				// Other failures keep the detail in the log and only point the user to the log
				// file.
				logger.Error("Unable to edit MAPI Profile - Rpc over Tcp. Please make sure that the Exchange Server name and the Mailbox are valid.", ex);
				if (notifyUser != null)
				{
					const string msg = "Unable to edit MAPI Profile - Rpc over Tcp, please see the log file for further detail";
					notifyUser(msg, "MAPI Profile", MessageBoxIcon.Hand);
				}
			}
			// Both catch blocks fall through to here; a failed edit never deletes the profile.
			return false;
		}
	}
}
