namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Connection data of mailboxes, by e-mail address (FileBasedEWSMailboxConnectionDataCache).
    /// </summary>
    public interface IEWSMailboxConnectionDataCache
    {
        EWSMailboxConnectionData GetByEmail(string email);
        void SaveOrUpdate(string email, EWSMailboxConnectionData ewsMailboxConnectionData);
    }
}
