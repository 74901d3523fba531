/*
 * Enumerates sync states; NotStarted comes first and is therefore the default value.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard
{
    public enum SyncStatus
    {
        NotStarted,
        EWSValidationFailed,
        SyncFailed,
        SyncSuccess
    }
}
