/*
 * Implements IMainWindow with methods that do nothing, while ConfigData and AppState hold a new
 * ConfigurationData and a NullApplicationState. Code written against IMainWindow can call its
 * navigation, button and help-link methods on this object without effect and still read and write
 * configuration.
 */
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Windows;

namespace TELLERA.SyncManager.Console.Wizard
{
    public class NullMainWindow : IMainWindow
    {
        public NullMainWindow()
        {
            ConfigData = new ConfigurationData();
            AppState = new NullApplicationState();
        }

        #region properties
        public ConfigurationData ConfigData { get; set; }

        public IApplicationState AppState { get; set; }

        #endregion

        public void DisableBack()
        {
        }

        public void DisableNext()
        {
        }

        public void EnableBack()
        {
        }

        public void EnableNext()
        {
        }

        /// <summary>
        /// Does nothing, so the helpers' completion callbacks that call ForceNext do not move to
        /// another page.
        /// </summary>
        public void ForceNext()
        {
        }

        public void HideNext()
        {
        }
        public void HideBack()
        {
        }

        public void ShowNext()
        {
        }

        public void ShowBack()
        {
        }

        public void SetHelpLink(Uri link)
        {
        }

        public void SetNextButtonWidth(int width)
        {
        }

        public void CloseWindow()
        {}

        public void ResetNextButtonWidth()
        {}
    }
}
