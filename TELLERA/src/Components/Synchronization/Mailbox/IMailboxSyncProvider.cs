namespace TELLERA.Components.Synchronization.Mailbox
{
    using System.Security.Cryptography;
    using System.Xml.Serialization;

    /// <summary>
    /// This contract models the required services to provide access to email message data.
    /// </summary>
    public interface IMailboxSyncProvider : ISyncProvider
    {
        IMailboxSyncSession ConnectToMailbox(TELLERA.Components.Synchronization.Directory.UserAccount user);
        /// <summary>
        /// ThreadInitialize and ThreadUninitialize are paired calls for each thread that uses the
        /// provider.
        /// </summary>
        void ThreadInitialize();
        void ThreadUninitialize();
        /// <summary>
        /// message is passed by ref so the check can return an explanation along with the bool.
        /// </summary>
        bool CheckUserAgainstConfiguredMAPIProfile(TELLERA.Components.Synchronization.Directory.UserAccount user, ref string message);
    }
}
