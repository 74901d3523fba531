/*
 * Imports messages into one target user's journal mailbox. The mailbox connection is opened on the
 * first message and reused for later ones. Any failure to validate, connect or import clears
 * Valid. After that, every later call returns false without using the provider. Import errors are
 * also rethrown once the connection has been released.
 */
using System;
using log4net;
using System.Collections;

using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
	public class JournalMailboxSession: IDisposable
	{
		private static readonly ILog logger = LogManager.GetLogger(typeof(JournalMailboxSession));
		private readonly MailUser _targetUser;
		private IMailboxSyncSession _session;
		private readonly IMailboxSyncProvider _provider;
		private IList _journaledBccAddresses;
		/// <summary>
		/// Guards Dispose(bool), so a second Dispose, or the finalizer running after Dispose, does
		/// nothing.
		/// </summary>
		private bool _isDisposed = false;

		public JournalMailboxSession(IMailboxSyncProvider provider, MailUser targetUser)
		{
			Valid = true;
			this._provider = provider;
			this._targetUser = targetUser;
		}

		public IList JournaledBccAddresses
		{
			get
			{
				return _journaledBccAddresses;
			}

			set
			{
				_journaledBccAddresses = value;
			}
		}

		public bool Valid { get; private set; }

		public bool JournalMessage(IMailMessageModifiable msg)
		{
			// Locking the instance serialises callers, so a single connection is opened and
			// imports never overlap on the shared session.
			lock (this)
			{
				if (!Valid)
					return false;

				if (_journaledBccAddresses != null)
				{
					// The existing BCC list is copied, extended and set back, so the journal
					// addresses are added to the recipients the message already has.
					ArrayList bcc = new ArrayList(msg.BCC);
					bcc.AddRange(_journaledBccAddresses);
					msg.setBCC(bcc);
				}

				try
				{
					// The profile check and the connection happen only while no session exists;
					// later messages reuse _session.
					if (_session == null)
					{
						UserAccount account = _targetUser.ToUserAccount();

						string errMsg = string.Empty;
						bool isValid = _provider.CheckUserAgainstConfiguredMAPIProfile(account, ref errMsg);

						if (isValid == false)
						{
							logger.Error(string.Format("Skipping {0}, the journal mailbox is not processed. Reason: " + errMsg, _targetUser.AccountDisplayName));
							Valid = false;
							return false;
						}
						_session = _provider.ConnectToMailbox(account);
						if (_session == null)
						{
							logger.Error("Can't connect to journal mailbox " + _targetUser.AccountDisplayName);
							Valid = false;
							return false;
						}
					}

					try
					{
						_session.ImportMessage(Folder.Inbox, msg, false);
					}
					catch (Exception e)
					{
						logger.Error("Unable to import message to Journal mailbox " + _targetUser.AccountDisplayName, e);
						throw;
					}

					return true;
				}
				catch (Exception)
				{
					Valid = false;
					DisposeSession();
					throw;
				}
			}
		}

		private void DisposeSession()
		{
			if (_session != null)
			{
				try
				{
					_session.Dispose();
				}
				catch (Exception e)
				{
					// Errors from closing are logged and swallowed, so _session is still cleared.
					logger.Error(string.Empty, e);
				}
				_session = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			if (_isDisposed)
				return;

			// Only the explicit Dispose path closes the mailbox session; the finalizer path just
			// marks the object disposed.
			if (isDisposing)
			{
				DisposeSession();
			}

			_isDisposed = true;
		}

		~JournalMailboxSession()
		{
			Dispose(false);
		}

	}
}
