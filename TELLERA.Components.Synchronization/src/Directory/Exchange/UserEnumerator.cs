using System;
using System.Collections;
using System.DirectoryServices;

using log4net;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Walks servers, then the stores on each server, then the users in each store. It keeps only
	/// one position per level and cannot be rewound.
	/// </summary>
	internal class UserEnumerator : IEnumerator, IDisposable
	{
		public static readonly AuthenticationTypes DEFAULT_AUTH_TYPE = AuthenticationTypes.Secure | 
																	  AuthenticationTypes.Delegation | 
																	  AuthenticationTypes.ServerBind;

		private readonly ILog m_logger = LogManager.GetLogger(typeof(UserEnumerator));
		
		private IEnumerator m_userResultsEnumerator;
		private SearchResultCollection m_userCollection = null;
		private IEnumerator m_msgStoreResultsEnumerator;
		private SearchResultCollection m_storeCollection = null;
		private IEnumerator m_serverResultsEnumerator;
		private SearchResultCollection m_serverCollection = null;
		private UserSearchStrategy m_strategy;
		private UserEnumRestriction m_restriction;
		private UserAccount m_currentUserAccount;

		/// <summary>
		/// Resets the strategy so no server or store from an earlier walk leaks into this one.
		/// </summary>
		internal UserEnumerator(UserSearchStrategy strategy)
		{
			m_strategy = strategy;
			initialize();
		}

        internal UserEnumerator(UserSearchStrategy strategy, Server server)
        {
            m_strategy = strategy;
            initialize();
            // Must run after initialize(), because Reset() would otherwise clear the server set
            // here.
            m_strategy.RestrictToServer(server);
            // With this restriction the server enumerator is never used, and only the stores of
            // the given server are walked.
            m_restriction = UserEnumRestriction.Server;
        }

		private void initialize()
		{
			m_userResultsEnumerator = null;
			m_msgStoreResultsEnumerator = null;
			m_serverResultsEnumerator = null;
			m_currentUserAccount = null;
			m_strategy.Reset();
		}

		public object Current
		{
			get
			{
				return m_currentUserAccount;
			}
		}
		
		public bool MoveNext()
		{
			m_currentUserAccount = getNextUserAccount();
			return (m_currentUserAccount != null);
		}

		// Not supported
		public void Reset()
		{
			throw new ApplicationException("Reset is not supported.");
		}

		private UserAccount getNextUserAccount()
		{
			UserAccount userAccount;
			// Null and special-mailbox results are skipped. Null is returned only after every
			// user, store and server has been exhausted.
			while(this.userAccountEnumeratorMoveNext())
			{
				userAccount = m_strategy.OnUserResult((SearchResult)m_userResultsEnumerator.Current);
				if(userAccount == null)
				{
					if (m_logger.IsDebugEnabled)
					{
						m_logger.Debug("Got null user account, continuing...");
					}
				}
				else if( userAccount.SpecialMailbox )
				{
					// Continue until we find a non-special mailbox, or we don't have any more
					continue;
				}
				else
				{
					if (m_logger.IsDebugEnabled)
					{
						m_logger.Debug(
							       string.Format("Returning account with display name {0}.",
													userAccount.DisplayName));
					}
					return userAccount;
				}
			}

			return null;
		}

		private bool serverEnumeratorMoveNext()
		{
			// Fetch initial set of results
			if (m_serverResultsEnumerator == null) 
			{
				m_serverResultsEnumerator = m_strategy.GetServerSearcher();
				if (m_serverResultsEnumerator == null) 
				{
					return false;
				}
			}

			// Fetch the next row
			if(m_serverResultsEnumerator.MoveNext())
			{
				SearchResult serverResult = (SearchResult)m_serverResultsEnumerator.Current;

				//Get the server values
				m_strategy.OnServerResult(serverResult);

				return true;
			}

			// Reset all pointers since we're going to move on the the next set of users
			m_strategy.Reset();

			// We're out of servers - make sure we clean up all the remaining collections
			Dispose();


			return false;
		}

		private bool msgStoreEnumeratorMoveNext()
		{
			/* 
			 * Move through the collection of msg stores on each server
			 * For each message store, for each server
			 */
			while (true) 
			{	
				// If it's the first run through or we've run out of message stores on this server
				if(m_msgStoreResultsEnumerator != null && m_msgStoreResultsEnumerator.MoveNext())
				{
					break;	// Do not fetch more stores.
				}

				// On a restricted walk, a non-null store enumerator means the single server's
				// stores are used up.
				if ((m_restriction == UserEnumRestriction.Server)
					&& (m_msgStoreResultsEnumerator != null))
				{
					return false;	// Return false to prevent moving to another server.
				}

				if ((m_restriction == UserEnumRestriction.All)
					&& !serverEnumeratorMoveNext())
				{
					return false;
				}

				// Fetch the message store collection for this new server
				m_msgStoreResultsEnumerator = m_strategy.GetStoreSearcher();
				if (m_msgStoreResultsEnumerator == null)
				{
					if (m_restriction == UserEnumRestriction.Server)
					{
						return false;  // Return false to prevent moving to another server.
					}
					continue;	// Continue to get next server (if any).
				}

				// Get the first message store
				bool hasNext = m_msgStoreResultsEnumerator.MoveNext();
				if (!hasNext)
				{
					if (m_restriction == UserEnumRestriction.Server)
					{
						return false;  // Return false to prevent moving to another server.
					}
					continue;	// Continue to get next server (if any).
				}

				// Found next message store
				break;
			}


			// Get the msgstore values
			SearchResult msgStoreResult = (SearchResult) m_msgStoreResultsEnumerator.Current;
			// Records the current store so the user search and OnUserResult use it.
			m_strategy.OnMessageStoreResult(msgStoreResult);

			return true;
		}

		private bool userAccountEnumeratorMoveNext()
		{

			/* 
			 * Move through the collection of users on each message store on each server
			 * For each user account, for each message store, for each server
			 */
			while (true) 
			{	
				// If it's the first run through or we've run out of message stores on this server
				if(m_userResultsEnumerator != null && m_userResultsEnumerator.MoveNext())
				{
					// Continue to move to next user account.
					break;
				}

				// Move to the next message store on the current server.
				if (!this.msgStoreEnumeratorMoveNext())
				{
					// No more message stores on current or any server... return false.
					return false;
				}

				//Setup the var messageStoreDN
                DirectorySearcher searcher = m_strategy.GetUserSearcher();

				//At a maximum we'll return max results at a time and we want to iterate through all possible results
				searcher.PageSize = m_strategy.Config.MaxResults;

				// Cleanup from previous results
				if (m_userCollection != null)
				{
					m_userCollection.Dispose();
					m_userCollection = null;
				}

				//Fetch the rows
				m_userCollection = searcher.FindAll();
				
				if(m_userCollection != null)
				{
					m_userResultsEnumerator = m_userCollection.GetEnumerator();

					// If the user is able to move to the first user account, continue.. else loop again.
					if (m_userResultsEnumerator.MoveNext())
					{
						break;
					}
				}
			}

			// Continue to get the next user account.
			return true;
		}

		public void Dispose()
		{
			if(m_storeCollection != null)
			{
				m_storeCollection.Dispose();
				m_storeCollection = null;
			}

			if(m_serverCollection != null)
			{
				m_serverCollection.Dispose();
				m_serverCollection = null;
			}

			if(m_userCollection != null)
			{
				m_userCollection.Dispose();
				m_userCollection=null;
			}

			// If the strategy is disposeable then dispose it
			if( m_strategy != null &&
				m_strategy is IDisposable )
			{
				((IDisposable)m_strategy).Dispose();
			}
		}
	}
}
