/*
 * Helps a Windows Forms front end find sync providers, open a provider's configuration editor,
 * save a new provider configuration onto a task, and rename the organization. Provider lookups and
 * configuration go through the IProviderManager given to the constructor, and task renames go
 * through the ITaskManager. RenameOrganization asks for a new name in a dialog, checks other
 * registered instances for a clash, renames the registration, and only then renames the directory,
 * contacts and calendar tasks after it.
 */
using System;
using System.Windows.Forms;
using TELLERA.Components.Registration;
using TELLERA.Components.Synchronization;
using TELLERA.SyncManager.Core.Forms;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	/// Summary description for ProviderConfigUtils.
	/// </summary>
	public class ProviderConfigUtils
	{
		#region Life cycle

		public ProviderConfigUtils(IProviderManager providerManager, ITaskManager taskManager)
		{
			// Both managers are required up front, because the public methods use them later
			// without checking for null again.
			if (providerManager == null)
			{
				throw new ArgumentNullException("providerManager", "Must supply a valid instance of the provider manager");
			}
			if (taskManager == null)
			{
				throw new ArgumentNullException("taskManager", "Must supply a valid instance of the sync task manager");
			}
			_providerManager = providerManager;
			_taskManager = taskManager;
		}
		#endregion

		#region Properties

		private IProviderManager ProviderManager
		{
			get{return _providerManager;}
		}
		#endregion

		#region API

		public ProviderDesc FindProvider(string system, string classType, SyncType syncType)
		{
			// The first enumerated provider whose sync type and class type both match wins; null
			// means none matched.
			foreach(ProviderDesc provider in ProviderManager.EnumSyncProviders(system, classType))
			{
				if (provider.SyncType == syncType && provider.ClassType == classType)
				{
					return provider;
				}
			}
			return null;
		}

		public ProviderConfigEditor InitProviderConfigEditor(ProviderDesc pd)
		{
			// First check to see if it is configured
			ProviderConfig pcfg = ProviderManager.LoadProviderConfig(pd.ID);
			// An existing configuration is reused; otherwise a new one is created, and if creation
			// also gives null, no editor is returned.
			if (pcfg == null)
			{
				pcfg = ProviderManager.CreateProviderConfig(pd.ID);
				if (pcfg == null)
				{
					return null;
				}
			}
			// The editor class is named by the configuration itself and is built through its
			// parameterless constructor, then cast to ProviderConfigEditor.
			Type editorType = Type.GetType(pcfg.EditorTypeName);
			ProviderConfigEditor editor = (ProviderConfigEditor) Activator.CreateInstance(editorType);
			if (editor != null)
			{
				editor.ProviderManager = ProviderManager;
				editor.ProviderConfig = pcfg;
			}
			return editor;
		}

		public bool SaveNewProviderConfig(ProviderConfig cfg, TaskDesc task)
		{
			// This overload always validates before saving.
			return SaveNewProviderConfig(cfg, task, true);
		}

		public bool SaveNewProviderConfig(ProviderConfig cfg, TaskDesc task, bool validateConfig)
		{
			string providerId = cfg.ProviderID;

			// First validate the configuration
			if (validateConfig)
			{

				// A non-null result is an error message; it is shown to the user and nothing is
				// saved.
				string error = ProviderManager.ValidateProviderConfig(providerId, cfg);
				if (error != null)
				{
					MessageBox.Show(error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}

			// Save config and configure task to use
			if (!ProviderManager.SaveProviderConfig(providerId, cfg))
			{
				MessageBox.Show("Unable to save configuration. Please re-start the application and try again.",
				                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// The task only receives the provider ID after a successful save; the task itself is
			// not persisted here.
			task.ProviderID = providerId;
			return true;
		}

		/// <summary>
		/// Renames the organization. Returns the resulting name, or null on failure.
		/// </summary>
		/// <param name="ownerWindow">The owner window.</param>
		/// <param name="directoryProviderID">The directory provider ID.</param>
		/// <param name="rc">The registration manager.</param>
		/// <param name="directoryTaskId">The directory task id.</param>
		/// <param name="contactsTaskId">The contacts task id.</param>
		/// <param name="calendarTaskId">The calendar task id.</param>
		/// <returns></returns>
		public string RenameOrganization(
			Control ownerWindow,
			string directoryProviderID,
			RegistrationComponent rc,
			string directoryTaskId,
			string contactsTaskId,
			string calendarTaskId)
		{
			using (OrgRenameForm f = new OrgRenameForm())
			{
				f.CurrentName = rc.LocalRegistration.OrgName;
				f.NewName = GetSuggestedOrgName(directoryProviderID);
				// On Cancel the current name is returned unchanged, which callers can tell apart
				// from null, the failure result.
				if (f.ShowDialog(ownerWindow) == DialogResult.Cancel)
					return rc.LocalRegistration.OrgName;
				string newName = f.NewName;
				// Choosing the same name returns early, without touching the registration or the
				// tasks.
				if (newName == rc.LocalRegistration.OrgName)
					return newName;

				Registration[] registrations = rc.GetSyncManagerInstances();
				if (registrations != null)
				{
					foreach (Registration r in registrations)
					{
						// A clash counts only when another instance, with a different key, already
						// has the name.
						if (r.OrgName == newName && r.Key != rc.LocalRegistration.Key)
						{
							MessageBox.Show(ownerWindow, "SyncManager for " + newName + " already registered on " + r.MachineName +
							                ".\nYou must uninstall that SyncManager before renaming.", "Error", MessageBoxButtons.OK,
							                MessageBoxIcon.Error);
							return null;
						}
					}
				}
				try
				{
					// Repainting the owner clears the closed dialog before the wait cursor is
					// shown; the finally block puts the cursor back even on an early return or an
					// exception.
					ownerWindow.Update(); // make sure dialog has goney
					ownerWindow.Cursor = Cursors.WaitCursor;
					// If the registration rename fails, the tasks keep their old names.
					if (!rc.RenameRegistration(newName))
					{
						return null;
					}
					// Task names are the new name plus a fixed suffix, so "Sales" gives "Sales
					// Directory", "Sales Contacts" and "Sales Calendar".
					RenameTask(directoryTaskId, newName + " Directory");
					RenameTask(contactsTaskId, newName + " Contacts");
					RenameTask(calendarTaskId, newName + " Calendar");
					return newName;
				}
				finally
				{
					ownerWindow.Cursor = Cursors.Default;

				}
			}
		}

		private void RenameTask(string id, string newName)
		{
			TaskDesc t = _taskManager.Tasks[id];
			// An ID that yields no task is skipped without error.
			if (t != null)
			{
				t.Name = newName;
				_taskManager.SaveTask(t);
			}
		}

		public string GetSuggestedOrgName(string providerID)
		{
			string orgName = null;
			// The provider is cast to the directory interface to read the organization name and is
			// disposed as soon as the name has been read.
			using(TELLERA.Components.Synchronization.Directory.IDirectorySyncProvider directoryProvider = (TELLERA.Components.Synchronization.Directory.IDirectorySyncProvider) _providerManager.GetProvider(providerID))
			{
				orgName = directoryProvider.GetOrgName();
			}
			return orgName;
		}

		#endregion
		#region Private Members
		private IProviderManager _providerManager;
		private ITaskManager _taskManager;
		#endregion
	}
}
