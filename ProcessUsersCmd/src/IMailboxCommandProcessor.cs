/*
 * Contract the controller drives: Init, then one processing method, then Dispose, with each bool
 * reporting success.
 */
using System;

namespace ProcessUsersCommandLine
{
    public interface IMailboxCommandProcessor : IDisposable
    {
        void Init();
        bool ProcessAllUsers();
        bool ProcessUserBySystemID(string userSystemId);
        bool ProcessUserBySMTPAddress(string userPrimarySmtpEmailAddress);
    }
}
