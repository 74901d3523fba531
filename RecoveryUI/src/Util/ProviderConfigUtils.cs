/*
 * Finds synchronization provider descriptions and loads, edits and saves their configurations
 * through the application's shared provider manager. FindProvider picks a provider by sync type.
 * InitProviderConfigEditor loads or creates that provider's configuration and builds the editor
 * type it names. SaveProviderConfig validates a configuration before storing it and shows any
 * failure in an error box.
 */
using System;
using System.Windows.Forms;

using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Recovery.UI;

namespace TELLERA.Recovery.UI.Util
{
    public class ProviderConfigUtils
    {
        private static IProviderManager ProviderManager
        {
            get
            { 
                return RecoveryApplication.Context.Components.synchronizationComponent.ProviderManager;
            }
        }

        public static ProviderDesc FindProvider(string system, SyncType syncType, string classType)
        {
            ProviderDesc providerDesc = null;

            // Returns the first enumerated provider for the system and class type whose sync type
            // matches, or null if none does.
            foreach (ProviderDesc pd in ProviderConfigUtils.ProviderManager.EnumSyncProviders(system, classType))
            {
                if (pd.SyncType == syncType)
                {
                    providerDesc = pd;
                    break;
                }
            }
            return providerDesc;
        }

        public static ProviderConfigEditor InitProviderConfigEditor(ProviderDesc pd)
        {
            // A stored configuration is preferred; a new one is created only when none loads, and
            // null is returned if creation also fails.
            ProviderConfig config = ProviderConfigUtils.ProviderManager.LoadProviderConfig(pd.ID);
            if (config == null)
            {
                config = ProviderConfigUtils.ProviderManager.CreateProviderConfig(pd.ID);
                if (config == null)
                    return null;
            }

            // The editor type is named by the configuration itself and is built through its
            // parameterless constructor.
            Type editorType = Type.GetType(config.EditorTypeName);
            ProviderConfigEditor editor = (ProviderConfigEditor)Activator.CreateInstance(editorType);

            if (editor != null)
            {
                editor.ProviderManager = ProviderManager; 
                editor.ProviderConfig = config; 
            }

            return editor;
        }

        public static Boolean SaveProviderConfig(ProviderConfig cfg)
        {
            string providerId = cfg.ProviderID;
            // A non-null result carries the error text and stops the save before anything is
            // stored.
            String errors = ProviderManager.ValidateProviderConfig(providerId, cfg);
            if (errors != null)
            {
                MessageBox.Show(errors, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
			
            if (!ProviderManager.SaveProviderConfig(providerId, cfg))
            {
                MessageBox.Show("Unable to save configuration. Please re-start the application and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
			
            return true;
        }
    }
}
