/*
 * Gives the EWS validation failure pane the number of validation attempts counted so far, read
 * once from ConfigData at construction.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for the ews validation failed pane
    /// </summary>
    public class EwsValidationFailedViewModel : BaseViewModel
    {
        private IMainWindow _mainWindow;

        public EwsValidationFailedViewModel(IMainWindow mainUiHanlders, ConfigurationData configData)
        {
            _mainWindow = mainUiHanlders;
            Initialize(configData);
        }

        private void Initialize(ConfigurationData configData)
        {
            // MainWindow raises this count each time Next is pressed on the failure pane.
            Attempt = configData.EWSValidationAttemptCount;
        }

        public int Attempt { get; private set; }
    }
}
