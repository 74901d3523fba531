/*
 * Keeps mailbox connection data per email address in a FileBasedCache, which hashes each email
 * into a file name under the base directory and locks that file with a named mutex.
 */
namespace TELLERA.EWS.Synchronization
{
    public class FileBasedEWSMailboxConnectionDataCache : IEWSMailboxConnectionDataCache
    {
        private readonly FileBasedCache _cache;

        public FileBasedEWSMailboxConnectionDataCache(string baseDirectory)
        {
            _cache = new FileBasedCache(baseDirectory);
        }

        public EWSMailboxConnectionData GetByEmail(string email)
        {
            var connectionData = _cache.GetObject<EWSMailboxConnectionData>(email);
            // Different emails can map to the same file, since the key is hashed and non-ASCII
            // characters are encoded lossily, so a record whose Email differs from the one asked
            // for is treated as a miss.
            return (connectionData != null && connectionData.Email != email) ? null : connectionData;
        }

        public void SaveOrUpdate(string email, EWSMailboxConnectionData ewsMailboxConnectionData)
        {
            // Passing null deletes the stored file instead of writing one.
            _cache.SaveOrUpdateObject(email, ewsMailboxConnectionData);
        }
    }
}
