/*
 * Defines the callbacks a user enumerator uses to walk servers, stores and users, and keeps the
 * current server and store context that those callbacks share between calls.
 */
using System.DirectoryServices;
using System.Collections;

using TELLERA.Components.ActiveDirectory;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
    internal abstract class UserSearchStrategy
    {
        /// <summary>
        /// Null means not yet known; true marks a server older than Exchange 2013.
        /// </summary>
        protected bool? m_curServerPreExchange2013Server;
        protected string m_curServerDisplayName;
        protected string m_curServerDistinguishedName;
        protected string m_curMsgStoreDistinguishedName;
        protected string m_curMsgStoreLegacyExchangeDN;

	    public abstract IEnumerator GetServerSearcher();

        public abstract void OnServerResult(SearchResult serverResult);

        public abstract IEnumerator GetStoreSearcher();

        public abstract void OnMessageStoreResult(SearchResult storeResult);

        public abstract DirectorySearcher GetUserSearcher();

        public abstract UserAccount OnUserResult(SearchResult userResult);

        public abstract ExchangeDirectoryProviderConfig Config { get; }

        /// <summary>
        /// Clears the context so values from a previous server or store cannot carry into the next
        /// search.
        /// </summary>
        public virtual void Reset()
        {
            m_curServerDisplayName = null;
            m_curServerDistinguishedName = null;
            m_curMsgStoreDistinguishedName = null;
            m_curMsgStoreLegacyExchangeDN = null;
            m_curServerPreExchange2013Server = null;
        }

        /// <summary>
        /// Loads a fixed server as the current context so the store search can run without a server
        /// search. Store fields are left as they are, which is why UserEnumerator calls Reset
        /// before this. Servers for which isE2k, isE2k7 or isE2k10 holds count as pre-2013; all
        /// others do not.
        /// </summary>
        public virtual void RestrictToServer(Server server)
        {
            m_curServerDisplayName = server.displayName;
            m_curServerDistinguishedName = server.distinguishedName;
			if (server.isE2k() || server.isE2k7() || server.isE2k10())
	        {
                m_curServerPreExchange2013Server = true;
	        }
            else
            {
                m_curServerPreExchange2013Server = false;
            }
        }
    }
}
