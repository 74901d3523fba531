/*
 * Declares a parameterless callback type with no return value.
 */
using System;
using TELLERA.SyncManager.Console.Wizard;

namespace TELLERA.SyncManager.Console.SetupWizard
{
    public delegate void NextPanelCall();
}
