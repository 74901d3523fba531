/*
 * Defines a registration control: a boolean validation check, plus an organisation name and a
 * primary flag.
 */
using System;
using System.IO.Pipes;

using TELLERA.SyncManager.Core;
using TELLERA.SyncManager.Core.Client;

namespace TELLERA.SyncManager.Console.SetupWizard
{
    public interface RegistrationControl
    {
        bool ValidateRegistration();
        string OrgName { get; }
        bool IsPrimary { get; }
    }
}
