/*
 * Enumerates registration validation outcomes; UnknownFailure is zero and is therefore the default
 * value.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public enum RegistrationValidationResult
    {
        UnknownFailure = 0,
        BadCredentials,
        OK,
        AnotherMachineIsRegistered
    }
}
