/*
 * Enumerates the person documents of a view as UserAccount objects, building each one only when it
 * is asked for. The class is its own enumerator. MoveNext advances a single current document and
 * skips those IsMailboxAccount rejects, while Current turns that document into a UserAccount via
 * NotesUtil.GetNotesResult. Addresses come first from InternetAddress, whose first valid entry
 * fixes the mail domain. FullName and ShortName aliases follow, and AddEmailAddress filters out
 * repeats.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using log4net;
using Domino;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// Implements an enumerable collection that does not need to do all of the work before returning
	/// </summary>
	public class NotesUsersAsynch : IUserEnumerable, IEnumerator
	{
		private readonly ILog _logger = LogManager.GetLogger(typeof(NotesUsersAsynch));

        /// <summary>
        /// These are the separators within one InternetAddress value, so a single entry may hold
        /// several addresses.
        /// </summary>
        private static readonly char[] delimiters = new char[] { ' ', '\r', '\n', '\t', ',', ';' };

		private NotesView _view;
		private NotesDocument _currentDoc =null;

		#region Constructor

		public NotesUsersAsynch()
		{
		}

		public NotesUsersAsynch( NotesView view)
		{
			_view = view;
		}

		#endregion

		/// <summary>
		/// Returns this, so all enumerations of an instance share one position.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this;
		}

		#region IDisposable Members

		private bool _isDisposed = false;

		void IDisposable.Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose( bool isDisposing )
		{
			if ( _isDisposed )
			{
				return;
			}

			if ( isDisposing )
			{
				this._currentDoc = null;
				this._view = null;
			}

			_isDisposed = true;
		}

		public void Dispose()
		{
			((IDisposable)this).Dispose();

		}

		~NotesUsersAsynch()        
		{
			Dispose(false);
		}

		#endregion


		#region IUserEnumerable Members

		/// <summary>
		/// Each read rebuilds the account from the document, so two reads give two separate
		/// objects.
		/// </summary>
		public object Current
		{
			get { return GetCurrentUser(); }
		}

		/// <summary>
		/// Both branches skip documents that are not mailbox accounts. When the view runs out,
		/// _currentDoc is null again, so a further call restarts at the first document, just as
		/// after Reset.
		/// </summary>
		public bool MoveNext()
		{
			bool result = true;
			if (_currentDoc == null)
			{
				_currentDoc = _view.GetFirstDocument();

				while (_currentDoc != null && !IsMailboxAccount(_currentDoc))
				{
					_currentDoc = _view.GetNextDocument(_currentDoc);
				}

                if (_currentDoc == null)
				{
					result = false;
				}

			}
			else
			{
				_currentDoc = _view.GetNextDocument(_currentDoc);

				while (_currentDoc != null && !IsMailboxAccount(_currentDoc))
				{
					_currentDoc = _view.GetNextDocument(_currentDoc);
				}

				if (_currentDoc == null)
				{
					result = false;
				}
			}
			return result;
		}

		public void Reset()
		{
			_currentDoc = null;
		}

		private TELLERA.Components.Synchronization.Directory.UserAccount GetCurrentUser()
		{
			if (_currentDoc == null)
				return null;
			
			TELLERA.Components.Synchronization.Directory.UserAccount user = new TELLERA.Components.Synchronization.Directory.UserAccount();
			NotesResult result = NotesUtil.GetNotesResult(_currentDoc);
			
			// The universal ID serves as both the system ID and the distinguished name.
			user.SystemID = result.GetProperty(NotesResult.UNIQUE_ID);
			user.DistinguishedName = result.GetProperty(NotesResult.UNIQUE_ID);
            // The ToLower calls here and on MailServer need GetProperty to return non-null values.
            user.MailboxID = result.GetProperty("MailFile").ToLower();

			// additional attributes - Mandatory only
			user.MobileNumber = result.GetProperty("CellPhoneNumber");
			user.City = result.GetProperty("OfficeCity");
			user.Company = result.GetProperty("CompanyName");
			user.DisplayName = NotesUtil.GetUserDisplayName(result.GetProperty("FullName"));
			user.UserName = result.GetProperty("FullName");

			string mailDomain = null;

			// add Org first, then we'll process the other lists for a list of addresses
			StringCollection NameList = (StringCollection) result.Result["InternetAddress"];
			foreach (string str in NameList)
			{
                string[] strSingles = str.Split(delimiters);
				foreach (string strSingle in strSingles)
				{
                    if (NotesUtil.IsValidEmailAddress(strSingle) != null)
					{
						// this is our primary, so we will use this for doing all mail domain attachments
						// don't count on it just being the First since Lotus doesn't automatically assign addresses
						if (mailDomain == null)
						{
							mailDomain = NotesUtil.GetMailDomain(strSingle);
						}
						AddEmailAddress(user,strSingle.ToLower());
					}
				}
			}

			// this will be the loop for each attribute with potential alias list that should have no spaces
			StringCollection aliasList = (StringCollection) result.Result["FullName"];
			ParseField(aliasList, user, mailDomain);

			// this will be the loop for each attribute with potential alias list that should have no spaces and might contain a full list of the users names
			aliasList = (StringCollection) result.Result["ShortName"];
			ParseField(aliasList, user, mailDomain);


			// additional attributes - Full only
			user.FaxNumber = result.GetProperty("OfficeFAXPhoneNumber");
			user.HomePhone = result.GetProperty("PhoneNumber");
            user.HomeServerDistinguishedName = result.GetProperty("MailServer").ToLower();
			user.MailboxLocation = user.HomeServerDistinguishedName;
            user.HomeServerDisplayName = NotesUtil.GetServerDisplayName(user.HomeServerDistinguishedName);
            user.HomeStoreDistinguishedName = NotesServers.GetDefaultStoreName(user.HomeServerDistinguishedName).ToLower();
			user.Notes = result.GetProperty("Comment");
			user.PostalCode = result.GetProperty("OfficeZIP");
			user.State = result.GetProperty("OfficeState");
			user.Title = result.GetProperty("JobTitle");
			user.UserID = result.GetProperty("FullName");
			user.WorkAddress = result.GetProperty("OfficeStreetAddress");
			user.WorkPhone = result.GetProperty("OfficePhoneNumber");

			// The loop runs only with debug logging on, so no log strings are built otherwise.
			if (_logger.IsDebugEnabled)
			{
				foreach (string emailAddress in user.EmailAddresses)
				{
					_logger.Debug("For user " + user.DisplayName + "(" + user.DistinguishedName + ") email address '" + emailAddress + "'");
				}
			}
			return user;
		}

		/// <summary>
		/// Nothing is added when the alias list or the mail domain is null, so without a valid
		/// InternetAddress no aliases appear. Aliases that are valid addresses are added as they
		/// are. Single-word aliases get "@" and the domain appended, so "jdoe" with domain d
		/// becomes "jdoe@d". Null, blank and multi-word values are skipped. Unlike InternetAddress
		/// entries, these are not lowercased.
		/// </summary>
		private void ParseField(StringCollection aliases, UserAccount user, string mailDomain)
		{
			if (aliases == null || mailDomain == null)
			{
				return;
			}
			foreach (string strAlias in aliases)
			{
				if (strAlias != null && strAlias.Trim().Length > 0)
				{
					if (NotesUtil.IsValidEmailAddress(strAlias) != null)
					{
						AddEmailAddress(user, strAlias);
					}
					else if (strAlias.IndexOf(" ", StringComparison.Ordinal) == -1)
					{
						AddEmailAddress(user, strAlias + "@" + mailDomain);
					}
				}
			}
		}

		/// <summary>
		/// Adds the address only when the collection's Contains does not already find it, so
		/// repeated aliases appear once.
		/// </summary>
		private void AddEmailAddress(UserAccount user,string address)
		{
			if (!user.EmailAddresses.Contains(address))
			{
				user.EmailAddresses.Add(address);
			}
		}

	
		#endregion
		#region Helper Methods

		/// <summary>
		/// A document counts only when its first MailSystem value is exactly "1" or "6" and it has
		/// an InternetAddress item. Any other value, or a missing item, rejects it.
		/// </summary>
		public bool IsMailboxAccount(NotesDocument doc)
		{
            string val = NotesUtil.GetFirstItemValue(doc, "MailSystem");
            return ( val == "1" || val == "6")
				&& NotesUtil.HasProperty(doc, "InternetAddress");
		}

		#endregion
	}
}
