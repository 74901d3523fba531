using System.Collections;
using System.DirectoryServices;

using log4net;

using TELLERA.Utils.Collections;
using TELLERA.Components.Collections;


namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	///  IEnumerable implementation for UserAccounts.
	///  Note: This provider integrates with the AD's MsgStore hierarchy,
	///		so it performs a messy series of nested searches to fetch users
	///		by their mailbox stores etc.
	/// </summary>
	internal class UserEnumerable : GenericEnumerable, IUserEnumerable
	{
		/// <summary>
		/// Walks every server under every configured tree.
		/// </summary>
		public UserEnumerable(UserSearchStrategy strategy) : 
			base(new UserEnumerator(strategy)) { }

        /// <summary>
        /// Walks only the stores of the given server.
        /// </summary>
        public UserEnumerable(UserSearchStrategy strategy, Server server) :
            base(new UserEnumerator(strategy, server)) { }

        /// <summary>
        /// Enumerates an already prepared expanding enumerable.
        /// </summary>
        public UserEnumerable(ExpandingEnumerable expand) :
			base(new ExpandingEnumerator(expand)) { }
	}
}
