/*
 * Runs a delegate against a Windows Forms control on the control's own UI thread, marshalling
 * through Invoke or BeginInvoke when the caller is on another thread. The marshalled delegate
 * calls SafeInvoke again on the UI thread, so the handle and disposal checks are made there,
 * immediately before the updater runs.
 */
using log4net;
using System;
using System.Windows.Forms;

namespace TELLERA.Recovery.UI
{
    public static class ControlSafeInvokeExtension
    {
        private static ILog _logger = LogManager.GetLogger(typeof(ControlSafeInvokeExtension));

        #region ISynchronizeInvoke Extension


        public static void SafeInvoke(this Control uiElement,
                                      Action updater,
                                      bool forceSynchronous,
                                      string uiElementName)
        {
            if (uiElement == null)
            {
                throw new ArgumentNullException("uiElement");
            }

            if (uiElement.InvokeRequired)
            {
                if (forceSynchronous)
                {
                    // Invoke blocks the calling thread until the UI thread has run the re-entrant
                    // call, and an exception thrown there comes back to the caller; BeginInvoke
                    // below returns at once.
                    uiElement.Invoke((Action)(() => uiElement.SafeInvoke(updater, forceSynchronous, uiElementName)));
                }
                else
                {
                    uiElement.BeginInvoke((Action)(() => uiElement.SafeInvoke(updater, forceSynchronous, uiElementName)));
                }
            }
            else
            {
                if (!uiElement.IsHandleCreated)
                {
                    // Doesn't need to access the window handle when it is not created already
                    _logger.Debug("Inside SafeInvoke, the handle is not created already for " + uiElementName + ", return");
                    return;
                }

                // A control whose handle exists but which is already disposed raises an exception
                // rather than returning quietly like the no-handle case.
                if (uiElement.IsDisposed)
                {
                    throw new ObjectDisposedException("Control " + uiElementName + " is already disposed.");
                }

                updater();
            }
        }
        #endregion
    }
}
