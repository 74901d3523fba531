using System;
using System.Collections;
using System.DirectoryServices;
using TELLERA.Components;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Utils.Collections;
using TELLERA.Utils;
using System.Xml.XPath;
using log4net;
using TELLERA.Components.Collections;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Abstract strategy for searhing for Cloud user accounts.
	/// </summary>
	internal abstract class CloudUserSearchStrategy
	{
		/// <summary>
		/// Gets a DirectorySearcher that will search for cloud user accounts in AD.
		/// </summary>
		/// <returns>Cloud user DirectorySearcher</returns>
		public abstract DirectorySearcher GetCloudUserSearcher();

		/// <summary>
		/// Strategy method called once a search result is found.
		/// This is responsible for converting the SearchResult to an UserAccount.
		/// Returning null from this method means the search result cannot be converted 
		/// into a valid user account.
		/// </summary>
		/// <param name="userResult"></param>
		/// <returns>A user account that was built out of the provided SearchResult.
		/// May be null</returns>
		public abstract UserAccount OnUserResult(SearchResult userResult);

		/// <summary>The directory provider config</summary>
		public abstract ExchangeDirectoryProviderConfig Config { get; }
	}


	/// <summary>
	/// Enumerator for the cloud user accounts
	/// </summary>
	internal class CloudUserEnumerator : IEnumerator, IDisposable
	{
		private readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(CloudUserEnumerator));
		private IEnumerator m_userResultsEnumerator;
		private SearchResultCollection m_userCollection;
		private CloudUserSearchStrategy m_strategy;
		private UserAccount m_currentUserAccount;
		private DirectorySearcher m_userSearcher;

		/// <summary>
		/// Initializes a new instance of the CloudUserEnumerator, with the given strategy.
		/// On the first enumeration step, the strategy method GetCloudUserSearcher() is called
		/// to obtain the searcher used for the actual search. Then
		/// the strategy's OnUserResult() method is called for each search result (user).
		/// By making this class generic, the use of which Search strategy used becomes
		/// transparent to the consumer. The latter only expects to get an enumeration of
		/// UserAccount objects back.
		/// </summary>
		/// <param name="strategy">Search stategy to be used.</param>
		internal
			CloudUserEnumerator(CloudUserSearchStrategy strategy)
		{
			m_strategy = strategy;
			Initialize();
		}

		public
			object
			Current
		{
			get { return m_currentUserAccount; }
		}

		public
			bool
			MoveNext()
		{
			// Current is null before the first MoveNext and after MoveNext returns false.
			m_currentUserAccount = GetNextUserAccount();
			return (m_currentUserAccount != null);
		}

		public
			void
			Reset()
		{
			// Reset is unsupported because the search runs once and its results are disposed when
			// enumeration ends, so it cannot be restarted.
			throw new ApplicationException("Reset is not supported.");
		}

		private void Initialize()
		{
			m_userResultsEnumerator = null;
			m_currentUserAccount = null;
			m_userSearcher = null;
		}

		/// <summary>
		/// Returns the next UserAccount from the enumerated list.
		/// </summary>
		/// <returns>The next UserAccount, or null if no more 
		/// accounts are available.</returns>
		private
			UserAccount
			GetNextUserAccount()
		{
			UserAccount userAccount;

			// Results the strategy rejects are skipped, so one MoveNext may consume several search
			// results before it returns an account.
			for (; ; )
			{
				if (!UserAccountEnumeratorMoveNext())
				{
					return null;
				}

				userAccount = m_strategy.OnUserResult((SearchResult)m_userResultsEnumerator.Current);
				if (userAccount != null)
				{
					break;
				}
				else
				{
					if (m_logger.IsDebugEnabled)
						m_logger.Debug("Got null user account, continuing...");
				}
			}

			if (m_logger.IsDebugEnabled)
				m_logger.Debug(string.Format(
					"Returning cloud account with display name {0}.",
					userAccount.DisplayName));

			return userAccount;
		}

		/// <summary>
		/// Called when MoveNext() is called and the underlying user enumerator's
		/// MoveNext() needs to be called.
		/// </summary>
		/// <returns></returns>
		private
			bool
			UserAccountEnumeratorMoveNext()
		{
			bool result;

			// The search runs lazily on the first MoveNext, not in the constructor, so building
			// the enumerator costs no directory round trip.
			if (m_userResultsEnumerator == null)
			{

				m_userSearcher = m_strategy.GetCloudUserSearcher();
				// A nonzero PageSize makes FindAll page through results, so the query is not cut
				// off at the server's size limit.
				m_userSearcher.PageSize = m_strategy.Config.MaxResults;

				// Any earlier collection is released before it is replaced, so its unmanaged
				// search handle is not leaked.
				if (m_userCollection != null)
				{
					m_userCollection.Dispose();
					m_userCollection = null;
				}
				m_userCollection = m_userSearcher.FindAll();

				// An empty result disposes everything at once and reports the end without asking
				// for an enumerator.
				if (m_userCollection == null ||
					m_userCollection.Count == 0)
				{
					Dispose();
					return false;
				}
				m_userResultsEnumerator = m_userCollection.GetEnumerator();
			}

			result = m_userResultsEnumerator.MoveNext();
			// When the results run out, the collection and the strategy are disposed at once, so
			// callers that stop at false need not call Dispose.
			if (!result)
			{
				Dispose();
			}
			return result;
		}

		#region #0 IDisposable Members
		public
			void
			Dispose()
		{
			// Dispose may run more than once (at end of results and again from the caller);
			// nulling the fields keeps the repeat harmless.
			if (m_userCollection != null)
			{
				m_userCollection.Dispose();
				m_userCollection = null;
			}

			// Disposing the enumerator also disposes the strategy it was given; the strategy must
			// not be reused afterwards.
			if (m_strategy != null && m_strategy is IDisposable)
			{
				((IDisposable)m_strategy).Dispose();
			}
		}
		#endregion
	}


	/// <summary>
	/// User enumaration object
	/// </summary>
	internal class CloudUserEnumerable : TELLERA.Utils.Collections.GenericEnumerable, IUserEnumerable
	{

		/// <summary>
		/// Create a new uesr enurerable.
		/// </summary>
		/// <param name="strategy">Search stategy to be used.</param>
		public
			CloudUserEnumerable(
			CloudUserSearchStrategy strategy
			)
			: base(new CloudUserEnumerator(strategy))
		{
		}
	}
}
