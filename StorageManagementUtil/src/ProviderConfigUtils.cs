/*
 * Static helpers that find a sync provider, build a configuration editor for it and save its
 * configuration, all through the provider manager held in the application context. Save errors are
 * shown to the user in message boxes.
 */
using System.Windows.Forms;
using TELLERA.Components.Synchronization;

namespace TELLERA.StorageManagementUtil
{
    public class ProviderConfigUtils
    {
        private static IProviderManager ProviderManager
        {
            get
            {
                return StorageManagementUtilApp.Context.synchronizationComponent.ProviderManager;
            }
        }

        /// <summary>
        /// Returns the first provider of the given system and class whose SyncType matches, in the
        /// manager's enumeration order, or null.
        /// </summary>
        public static ProviderDesc FindProvider(string system, SyncType syncType, string classType)
        {
            foreach (ProviderDesc pd in ProviderManager.EnumSyncProviders(system, classType))
            {
                if (pd.SyncType == syncType)
                {
                    return pd;
                }
            }

            return null;
        }

        public static ProviderConfigEditor InitProviderConfigEditor(ProviderDesc pd)
        {
            string pd_id = pd.ID;
            ProviderConfig pd_cfg = ProviderManager.LoadProviderConfig(pd_id);
            // A provider without a saved configuration gets a new one. Null comes back only when
            // neither load nor create gives one.
            if (pd_cfg == null)
            {
                pd_cfg = ProviderManager.CreateProviderConfig(pd_id);
                if (pd_cfg == null)
                {
                    return null;
                }
            }

            // The configuration names the editor type, which is created through its parameterless
            // constructor and then given the manager and the configuration to edit.
            System.Type pce_type = System.Type.GetType(pd_cfg.EditorTypeName);
            ProviderConfigEditor editor = (ProviderConfigEditor)System.Activator.CreateInstance(pce_type);
            if (editor != null)
            {
                editor.ProviderManager = ProviderManager;
                editor.ProviderConfig = pd_cfg;
            }

            return editor;
        }

        public static bool SaveProviderConfig(ProviderConfig cfg)
        {
            string pid = cfg.ProviderID;
            // A non-null message means validation failed; it is shown and nothing is saved.
            string message = ProviderManager.ValidateProviderConfig(pid, cfg);
            if (message != null)
            {
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // A failed save also shows an error and returns false, so the caller sees false for
            // both kinds of failure.
            if (!ProviderManager.SaveProviderConfig(pid, cfg))
            {
                MessageBox.Show("Unable to save configuration. Please re-start the application and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
    }
}
