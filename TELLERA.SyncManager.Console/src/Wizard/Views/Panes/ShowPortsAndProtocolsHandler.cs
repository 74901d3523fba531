/*
 * Declares the standard event signature used by UserAccountsRetrievalPane's ShowPortsAndProtocols
 * event.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    public delegate void ShowPortsAndProtocolsHandler(object sender, EventArgs e);
}
