/*
 * Returns the address from GeneralADHelper.GetCurrentUserEmail for the EWS connection validation
 * in SyncTasksSetup.
 */
using System;
using TELLERA.Components.ActiveDirectory;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class UserEmailRetriever : IUserEmailRetriever
    {
        public string Retrieve()
        {
            return GeneralADHelper.GetCurrentUserEmail();
        }
    }
}
