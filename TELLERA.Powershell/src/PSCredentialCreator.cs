/*
 * Builds PSCredential objects for remote PowerShell connections, either from a user name and
 * password or as a null value.
 */
namespace TELLERA.Powershell
{
    using System;
    using System.Management.Automation;
    using System.Security;

    public static class PSCredentialCreator
    {
        /// <summary>
        /// Always returns null, and the Negotiate and Kerberos pool builders pass this null on to
        /// WSManConnectionInfo.
        /// </summary>
        public static PSCredential CreatePSCredential()
        {
            return null;
        }

        public static PSCredential CreatePSCredential(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            // An empty password is rejected like a null one, and both cases raise
            // ArgumentNullException.
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            var passwordSecureString = new SecureString();
            // SecureString takes no plain string, so the password is copied into it one character
            // at a time.
            foreach (var c in password.ToCharArray())
            {
                passwordSecureString.AppendChar(c);
            }

            return new PSCredential(userName, passwordSecureString);
        }
    }
}
