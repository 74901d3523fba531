/*
 * Imports archived messages from a user archive into a live mailbox through a sync provider, and
 * can also journal each one. Initialize must succeed first, because it sets the provider that
 * every other method uses and creates the temporary directory. ImportMailboxWithCacheSession
 * reuses mailbox sessions cached per address and journal sessions cached per store, in
 * lock-guarded Hashtables, until Close disposes them. ImportMailbox opens its own mailbox session
 * and disposes it on return. Both walk the fixed folder map, extracting, importing or journaling,
 * then removing each message, counting outcomes in MailboxImportStats, and finally turning those
 * counts into the mailbox status text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Text;

using log4net;

using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
	public class MailboxImportSession
	{
		/// <summary>
		/// These phrases are spliced between a count and a verb by SetOEStatusString; for example,
		/// 5 imported gives "5 messages not delivered via the Outlook Extension were imported".
		/// </summary>
		private const String MSGS_NOT_DELIVERED_VIA_OE = " messages not delivered via the Outlook Extension were";
		private const String MSGS_DELIVERED_VIA_OE = " messages delivered via the Outlook Extension were";

		private static readonly ILog s_logger = LogManager.GetLogger(typeof(MailboxImportSession));

		// IMAP MAPI folders
		private static readonly IDictionary s_folders;

		// Cached stuff
		private IMailboxSyncProvider m_provider;
		/// <summary>
		/// Keyed by mailbox.Store. A JournalMailboxSession here can be shared by every mailbox on
		/// that store and by several threads, so it is also locked around each use.
		/// </summary>
		private Hashtable m_journalSessions = new Hashtable();
		/// <summary>
		/// Keyed by the target account's PrimaryEmail. Only sessions that connected successfully
		/// are stored, so a failed connection is tried again on the next call.
		/// </summary>
		private Hashtable m_mailboxSessions = new Hashtable();
		/// <summary>
		/// Created by Initialize, and deleted along with its contents by Close.
		/// </summary>
		private String m_tempDir = Path.Combine(Path.GetTempPath(), "m1ems");

		public MailboxImportSession()
		{
		}

		/// <summary>
		/// ListDictionary keeps insertion order, so folders are imported as inbox, sent-items,
		/// drafts, trash. Keys are the archive folder names passed to GetMessages, and values are
		/// the destination folders.
		/// </summary>
		static MailboxImportSession()
		{
			s_folders = new ListDictionary();
			s_folders.Add("inbox", Folder.Inbox);
			s_folders.Add("sent-items", Folder.SentItems);
			s_folders.Add("drafts", Folder.Drafts);
			s_folders.Add("trash", Folder.Trash);
		}

		/// <summary>
		/// Returns false when the context yields no provider, leaving the temporary directory
		/// uncreated. Every later method dereferences m_provider, so they need this to have
		/// returned true.
		/// </summary>
		public bool Initialize()
		{
			// Create and initialize the provider
			m_provider = RecoveryContext.Instance.GetMailboxProvider();
			if(m_provider == null)
			{
				s_logger.Error("Unable to initialize mailbox provider " + RecoveryContext.Instance.MailboxProviderId);
				return false;
			}

			// Create our temporary directory
			if(!Directory.Exists(m_tempDir))
				Directory.CreateDirectory(m_tempDir);

			return true;
		}

		/// <summary>
		/// Forwards to the provider's per-thread setup; ThreadUninit forwards the matching
		/// teardown.
		/// </summary>
		public void ThreadInit()
		{
			m_provider.ThreadInitialize();
		}

		public void ThreadUninit()
		{
			m_provider.ThreadUninitialize();
		}

		/// <summary>
		/// Journal sessions and cached mailbox sessions are disposed before the provider that
		/// produced them, then the temporary directory is removed recursively.
		/// </summary>
		public void Close()
		{
			foreach(JournalMailboxSession j in m_journalSessions.Values)
			{
				j.Dispose();
			}

			foreach(IMailboxSyncSession s in m_mailboxSessions.Values)
			{
				s.Dispose();
			}
			m_provider.Dispose();

			Directory.Delete(m_tempDir, true);
		}

		/// <summary>
		/// On false, session is null and the mailbox status is already ImportFailed. A profile
		/// rejection puts the provider's error text in the status, while a failed connection goes
		/// through ImportFail.
		/// </summary>
		private bool CreateMailboxSession(MailboxDesc mailbox, MailUser targetAccount, out IMailboxSyncSession session)
		{
			session = null;

			// check the user agains configured MAPI profile
			String error = String.Empty;
			// Converted once and reused for both the profile check and the connection.
			UserAccount account = targetAccount.ToUserAccount();
			if (!m_provider.CheckUserAgainstConfiguredMAPIProfile(account, ref error))
			{
				String text = String.Format("Mailbox {0} is not being processed. Reason: " + error, targetAccount.DisplayName);
				s_logger.Error("Can't start import of " + mailbox + ". " + text);
				mailbox.Status.Update(ImportStatus.ImportFailed, text);
				return false;
			}

			// Connect to mailbox
			session = m_provider.ConnectToMailbox(account);
			if (session == null)
			{
				// The status gets ImportFail's fixed login text; the message passed here only
				// reaches the log.
				ImportFail("Unable to connect to mailbox", mailbox);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Return the cached mailbox session, connecting to the mailbox if it is not cached yet.
		/// </summary>
		private IMailboxSyncSession GetMailboxSession(MailboxDesc mailbox, MailUser targetAccount)
		{
			// The check, connection and insert all run under one lock, so two threads asking for
			// the same address cannot both connect; other callers wait while a connection is made.
			lock (m_mailboxSessions)
			{
				// A null location fails the mailbox before the cache is consulted, even when a
				// session for that address is already cached.
				if (targetAccount.MailboxLocation == null)
				{
					String text = String.Format("Mailbox {0} is not being processed. Reason: Mailbox location is null", targetAccount.DisplayName);
					s_logger.Error("Can't start import of " + mailbox + ". " + text);
					mailbox.Status.Update(ImportStatus.ImportFailed, text);
					return null;
				}

				if (m_mailboxSessions.Contains(targetAccount.PrimaryEmail))
				{
					s_logger.Debug("Use mailbox session stored in the cache to connect to : " + targetAccount.PrimaryEmail);
					return m_mailboxSessions[targetAccount.PrimaryEmail] as IMailboxSyncSession;
				}

				IMailboxSyncSession session = null;
				// A failed creation is not cached, and null is returned so the caller aborts this
				// mailbox.
				if (CreateMailboxSession(mailbox, targetAccount, out session))
				{
					m_mailboxSessions[targetAccount.PrimaryEmail] = session;
					s_logger.Debug("Stored the mailbox session to connect to : " + targetAccount.PrimaryEmail + " to the session cache");
				}

				return session;
			}
		}
		/// <summary>
		/// Return the cached journal session for the mailbox store, creating it if needed.
		/// </summary>
		private JournalMailboxSession GetJournalSession(MailboxDesc mailbox)
		{
			// Null means no journaling: either the mailbox has no MailStore or the directory has
			// no journal user for it. The null test uses MailStore while the cache key is Store.
			lock (m_journalSessions)
			{
				if (mailbox.MailStore == null)
					return null;

				if (m_journalSessions.Contains(mailbox.Store))
					return (JournalMailboxSession) m_journalSessions[mailbox.Store];

				MailUser useAccount = RecoveryContext.Instance.ArchiveDirectory.GetJournalMailUser(mailbox.MailStore);
				if (useAccount == null)
					return null;

				// Created once per store and reused by every later mailbox on that store until
				// Close.
				JournalMailboxSession s = new JournalMailboxSession(m_provider, useAccount);
				m_journalSessions[mailbox.Store] = s;
				return s;
			}
		}

		/// <summary>
		/// Returns the text after the last "2," in the archive file name. For "abc:2,RS" the match
		/// is at index 4, so Substring(6) gives "RS". No match, or a match at index 0, gives an
		/// empty string.
		/// </summary>
		private String GetMessageFlags(String fileName)
		{
			int ix = fileName.LastIndexOf("2,");
			if (ix > 0)
			{
				return fileName.Substring(ix + 2);
			}
			else
			{
				return String.Empty;
			}
		}
		/// <summary>
		/// Case-sensitive test for 'Y' among the flags: "SY" gives true, "RS" gives false.
		/// </summary>
		private bool RetrievedByOutlookClient(String filename)
		{
			String flags = GetMessageFlags(filename);
			return flags.IndexOf('Y') >= 0;
		}
		/// <summary>
		/// Without Outlook client support in the customer capabilities, every message may be
		/// recovered regardless of its flags.
		/// </summary>
		private bool OkToRecoverMessage(String filename)
		{
			if (RecoveryContext.Instance.Components.registrationComponent.CustomerCapabilities.HasOutlookClientSupport)
			{
				RecoverySession.RecoveryModes rm = RecoveryContext.Instance.Session.RecoveryMode;
				Boolean retrievedByClient = RetrievedByOutlookClient(filename);
				// ALL_MESSAGES accepts everything. RETRIEVED_BY_OUTLOOK_CLIENT accepts only
				// flagged messages, NOT_RETRIEVED_BY_OUTLOOK_CLIENT only unflagged ones, and any
				// other mode accepts none.
				if (rm == RecoverySession.RecoveryModes.ALL_MESSAGES)
					return true;
				else
					return retrievedByClient && rm == RecoverySession.RecoveryModes.RETRIEVED_BY_OUTLOOK_CLIENT || !retrievedByClient && rm == RecoverySession.RecoveryModes.NOT_RETRIEVED_BY_OUTLOOK_CLIENT;
			}
			else
				return true;
		}

		/// <summary>
		/// Logs the detailed message but always writes the same fixed text into the status.
		/// </summary>
		private void ImportFail(String message, MailboxDesc mailbox)
		{
			s_logger.Error("Can't start import of " + mailbox + ". " + message);
			mailbox.Status.Update(ImportStatus.ImportFailed, "Can't login to mailbox");
		}

		/// <summary>
		/// Returns true when at least one message was imported or skipped. The mailbox session
		/// stays in the cache and is not disposed here. Counters are added onto any stats passed
		/// in, so reusing one object across calls accumulates totals.
		/// </summary>
		public bool ImportMailboxWithCacheSession(MailboxDesc mailbox, IUserArchive userArchive, ref MailboxImportStats importStats)
		{
			if (importStats == null)
				importStats = new MailboxImportStats(mailbox);

			// A mailbox needs either its own user account or an explicit target user.
			if (!mailbox.HasUserAccount && mailbox.TargetUser == null)
			{
				ImportFail("No recovery mailbox selected for " + mailbox.DisplayName, mailbox);
				return false;
			}

			// Figure out where the mail should go to
			MailUser targetAccount = null;
			String targetMailboxInfo = String.Empty;
			// A target user overrides the mailbox's own user; only then is targetMailboxInfo
			// non-empty, and it is appended to every status text.
			if (mailbox.TargetUser != null)
			{
				targetAccount = mailbox.TargetUser;
				targetMailboxInfo = " to " + targetAccount.AccountDisplayName;
				s_logger.Info("Importing mail for " + mailbox + targetMailboxInfo);
			}
			else
				targetAccount = mailbox.User;
			// Passed negated as the last ImportMessage argument, so discovery archives import with
			// that option off.
			bool discoveryImport = (RecoveryContext.Instance.ArchiveDirectory.FormatType == ArchiveType.DISCOVERY);

			// Connect to mailbox
			IMailboxSyncSession session = this.GetMailboxSession(mailbox, targetAccount);
			if (session == null)
				return false;

			try
			{
				// Create the journal session
				JournalMailboxSession journalSession = this.GetJournalSession(mailbox);
				// The BCC list is set on the shared journal session, so it is set under a
				// lock on that session before each message is journaled.
				IList bccAddrs = null;
				// The BCC list names the original mailbox and, when it has a primary address, the
				// target account as well.
				if(journalSession != null && RecoveryContext.Instance.ArchiveDirectory.BccJournaling)
				{
					// Setup BCC list so that journal gets updated with the real mailbox even if NDR is sent
					bccAddrs = new ArrayList();
					bccAddrs.Add(new Address(mailbox.DisplayName, mailbox.PrimaryEmail));
					if(targetAccount.PrimaryEmail != null)
						bccAddrs.Add(new Address(targetAccount.DisplayName, targetAccount.PrimaryEmail));
				}

				// Import each folder
				foreach(DictionaryEntry re in s_folders)
				{
					// Figure out, where the message goes and get all messages in it
					String folderName = re.Key as string;
					Folder imapFolder = re.Value as Folder;

					String mapiFolderName = imapFolder.Name;
					StringBuilder sb = new StringBuilder();
					// The destination path is built from optional prefixes. For example,
					// AlternateRecoveryFolder "Recovered", a session target user, display name
					// "Smith/J" and folder "Inbox" give "Recovered/SmithJ/Inbox". Slashes are
					// stripped from the name because "/" separates levels here.
					if (!String.IsNullOrEmpty(RecoveryContext.Instance.Session.AlternateRecoveryFolder))
					{
						sb.AppendFormat("{0}/", RecoveryContext.Instance.Session.AlternateRecoveryFolder);
					}
					if (RecoveryContext.Instance.Session.TargetUser != null)
					{
						String da = mailbox.DisplayName.Replace("/", "");
						sb.AppendFormat("{0}/", da);
					}
					// With neither prefix set, the standard folder from the map is used unchanged.
					if (sb.Length > 0)
					{
						sb.Append(mapiFolderName);
						imapFolder = Folder.CreateUserDefinedFolder(sb.ToString(), imapFolder.FolderType);
					}

					// Get all messages in this folder
					IList<String> messages = userArchive.GetMessages(folderName);
					s_logger.Info(String.Format("Importing {0} messages into folder {1} for {2}", messages.Count, imapFolder, mailbox));
					if (messages.Count == 0)
						continue;
					// Total counts every listed message, including those later skipped, not
					// extracted or failing import.
					importStats.Total += messages.Count;

					foreach(String message in messages)
					{
						// Extract the message
						String flags = GetMessageFlags(message);
						String file = null;
						// A message excluded by recovery mode is still extracted when a journal
						// session exists, so it can be journaled without being imported. Without
						// journaling it is counted as skipped and never extracted.
						Boolean okToRecoverMessage = OkToRecoverMessage(message);
						if (okToRecoverMessage || journalSession != null)
							file = userArchive.ExtractMessage(message);
						else
						{
							importStats.Skipped++;
							continue;
						}
						// A failed extraction increments neither Imported nor Skipped, which makes
						// Imported + Skipped fall below Total and marks the mailbox as imported
						// with errors.
						if (file == null)
							continue;

						// Get the subject to be able to report problems
						String subject = message;
						// The outer finally removes the extracted file whether the import succeeds
						// or throws. The subject falls back to the archive name until the message
						// is parsed.
						try
						{
							// Import the message and then remove it
							try
							{
								// Create mail message from CDO
								CDOMailMessage mm = new CDOMailMessage(file, flags);
								subject = mm.Subject;

								// Import message
								if (okToRecoverMessage)
								{
									// If ImportMessage throws, Imported is not incremented and
									// journaling of this message is skipped. Messages extracted
									// only for journaling are counted as Skipped in the else
									// branch.
									session.ImportMessage(imapFolder, mm, !discoveryImport);
									importStats.Imported++;
								}
								else
									importStats.Skipped++;

								// Journal it, if we're doing that
								if (journalSession != null)
								{
									bool journaled;
									lock (journalSession)
									{
										if (bccAddrs != null)
											journalSession.JournaledBccAddresses = bccAddrs;
										// Valid is checked first, so an invalid session counts the
										// message as not journaled without calling JournalMessage.
										journaled = journalSession.Valid && journalSession.JournalMessage(mm);
									}
									if(!journaled)
									{
										importStats.NotJournaled++;
										s_logger.Warn(String.Format("Message \"{0}\" not journaled", subject));
									}
								}
							}
							catch(Exception e)
							{
								// Catching per message lets the loop continue with the next
								// message.
								s_logger.Error(String.Format("Can't import message \"{0}\"", subject), e);
							}
						}
						finally
						{
							// The extracted message is disposable
							userArchive.RemoveExtractedMessage(file);
						}
					}
				}

				// Set the status of the mailbox
				if (RecoveryContext.Instance.Components.registrationComponent.CustomerCapabilities.HasOutlookClientSupport)
					this.SetOEStatusString(mailbox, importStats, targetMailboxInfo);
				else
					this.SetStatusString(mailbox, importStats, targetMailboxInfo);

				s_logger.Info(String.Format("Done with {0}: {1}", mailbox, mailbox.Status.StatusText));
				// An exception outside the per-message catch, from listing, folder creation or
				// status, fails the whole mailbox below; the cached session stays open for later
				// calls.
				return importStats.Imported + importStats.Skipped > 0;
			}
			catch(Exception ec)
			{
				s_logger.Error("Exception importing " + mailbox, ec);
				mailbox.Status.Update(ImportStatus.ImportFailed, "Error during mailbox import");
				return false;
			}
		}

		/// <summary>
		/// Same flow as ImportMailboxWithCacheSession, except that it skips the MailboxLocation
		/// check, connects without the cache, and disposes the session when the import ends.
		/// </summary>
		public bool ImportMailbox(MailboxDesc mailbox, IUserArchive userArchive, ref MailboxImportStats importStats)
		{
			if (importStats == null)
				importStats = new MailboxImportStats(mailbox);

			IMailboxSyncSession session = null;

			// Figure out where mail should be imported to
			MailUser targetAccount = null;
			String targetMailboxInfo = String.Empty;
			if(!mailbox.HasUserAccount && mailbox.TargetUser == null)
			{
				ImportFail("No recovery mailbox selected for " + mailbox.DisplayName, mailbox);
				return false;
			}
			if (mailbox.TargetUser != null)
			{
				targetAccount = mailbox.TargetUser;
				targetMailboxInfo = " to " + targetAccount.AccountDisplayName;
				s_logger.Info("Importing mail for " + mailbox + targetMailboxInfo);
			}
			else
				targetAccount = mailbox.User;
			
			// Check permissions
			String error = String.Empty;
			// Unlike the cached path, no MailboxLocation check precedes the connection.
			if (!m_provider.CheckUserAgainstConfiguredMAPIProfile(targetAccount.ToUserAccount(), ref error))
			{
				String text = String.Format("Mailbox {0} is not being processed. Reason: " + error, targetAccount.DisplayName);
				s_logger.Error("Can't start import of " + mailbox + ". " + text);
				mailbox.Status.Update(ImportStatus.ImportFailed, text);
				return false;
			}

			// Connect to mailbox
			session = m_provider.ConnectToMailbox(targetAccount.ToUserAccount());
			if (session == null)
			{
				ImportFail("Unable to connect to mailbox", mailbox);
				return false;
			}
			bool discoveryImport = (RecoveryContext.Instance.ArchiveDirectory.FormatType == ArchiveType.DISCOVERY);

			try
			{
				// Create the journal session
				JournalMailboxSession journalSession = this.GetJournalSession(mailbox);
				IList bccAddrs = null;
				if (journalSession != null && RecoveryContext.Instance.ArchiveDirectory.BccJournaling)
				{
					// Setup BCC list so that journal gets updated with the real mailbox even if NDR is sent
					bccAddrs = new ArrayList();
					bccAddrs.Add(new Address(mailbox.DisplayName, mailbox.PrimaryEmail));
					if (targetAccount.PrimaryEmail != null)
						bccAddrs.Add(new Address(targetAccount.DisplayName, targetAccount.PrimaryEmail));
				}

				// Import each folder
				foreach (DictionaryEntry re in s_folders)
				{
					// Figure out, where the message goes and get all messages in it
					String folderName = re.Key as string;
					Folder imapFolder = re.Value as Folder;

					String mapiFolderName = imapFolder.Name;
					StringBuilder sb = new StringBuilder();
					if (!String.IsNullOrEmpty(RecoveryContext.Instance.Session.AlternateRecoveryFolder))
					{
						sb.AppendFormat("{0}/", RecoveryContext.Instance.Session.AlternateRecoveryFolder);
					}
					if (RecoveryContext.Instance.Session.TargetUser != null)
					{
						String da = mailbox.DisplayName.Replace("/", "");
						sb.AppendFormat("{0}/", da);
					}
					if (sb.Length > 0)
					{
						sb.Append(mapiFolderName);
						imapFolder = Folder.CreateUserDefinedFolder(sb.ToString(), imapFolder.FolderType);
					}

					// Get all messages in this folder
					IList<String> messages = userArchive.GetMessages(folderName);
					s_logger.Info(String.Format("Importing {0} messages into folder {1} for {2}", messages.Count, imapFolder, mailbox));
					if (messages.Count == 0)
						continue;
					importStats.Total += messages.Count;

					foreach (String message in messages)
					{
						// Extract the message
						String flags = GetMessageFlags(message);
						String file = null;
						Boolean okToRecoverMessage = OkToRecoverMessage(message);
						if (okToRecoverMessage || journalSession != null)
							file = userArchive.ExtractMessage(message);
						else
						{
							importStats.Skipped++;
							continue;
						}
						if (file == null)
							continue;

						// Get the subject to be able to report problems
						String subject = message;
						try
						{
							// Import the message and then remove it
							try
							{
								// Create mail message from CDO
								CDOMailMessage mm = new CDOMailMessage(file, flags);
								subject = mm.Subject;

								// Import message
								if (okToRecoverMessage)
								{
									session.ImportMessage(imapFolder, mm, !discoveryImport);
									importStats.Imported++;
								}
								else
									importStats.Skipped++;

								// Journal it, if we're doing that
								if (journalSession != null)
								{
									bool journaled;
									lock (journalSession)
									{
										if (bccAddrs != null)
											journalSession.JournaledBccAddresses = bccAddrs;
										journaled = journalSession.Valid && journalSession.JournalMessage(mm);
									}
									if (!journaled)
									{
										importStats.NotJournaled++;
										s_logger.Warn(String.Format("Message \"{0}\" not journaled", subject));
									}
								}
							}
							catch (Exception e)
							{
								s_logger.Error(String.Format("Can't import message \"{0}\"", subject), e);
							}
						}
						finally
						{
							// The extracted message is disposable
							userArchive.RemoveExtractedMessage(file);
						}
					}
				}

				// Set the status of the mailbox
				if (RecoveryContext.Instance.Components.registrationComponent.CustomerCapabilities.HasOutlookClientSupport)
					this.SetOEStatusString(mailbox, importStats, targetMailboxInfo);
				else
					this.SetStatusString(mailbox, importStats, targetMailboxInfo);
				s_logger.Info(String.Format("Done with {0}: {1}", mailbox, mailbox.Status.StatusText));
				return importStats.Imported + importStats.Skipped > 0;
			}
			catch (Exception e)
			{
				s_logger.Error("Exception importing " + mailbox, e);
				mailbox.Status.Update(ImportStatus.ImportFailed, "Error during mailbox import");
				return false;
			}
			finally
			{
				// Returns before the try have no session, or have already failed, so disposal only
				// happens once a connection exists.
				if (session != null)
					session.Dispose();
			}
		}

		/// <summary>
		/// The wording of the counts depends on the recovery mode. ALL_MESSAGES labels imported as
		/// not delivered via the Outlook Extension and skipped as delivered,
		/// RETRIEVED_BY_OUTLOOK_CLIENT swaps the labels, and other modes use plain wording.
		/// </summary>
		private void SetOEStatusString(MailboxDesc mailbox, MailboxImportStats importStats, String targetMailboxInfo)
		{
			String importedString;
			String skippedString;
			if (RecoveryContext.Instance.Session.RecoveryMode == RecoverySession.RecoveryModes.ALL_MESSAGES)
			{
				importedString = String.Concat(importStats.Imported
								, MSGS_NOT_DELIVERED_VIA_OE
								, " imported");
				skippedString = String.Concat(importStats.Skipped
								, MSGS_DELIVERED_VIA_OE
								, " skipped");
			}
			else if (RecoveryContext.Instance.Session.RecoveryMode == RecoverySession.RecoveryModes.RETRIEVED_BY_OUTLOOK_CLIENT)
			{
				importedString = String.Concat(importStats.Imported
								, MSGS_DELIVERED_VIA_OE
								, " imported");
				skippedString = String.Concat(importStats.Skipped
								, MSGS_NOT_DELIVERED_VIA_OE
								, " skipped");
			}
			else
			{
				importedString = String.Concat(importStats.Imported
								, " messages"
								, " were imported");
				skippedString = String.Concat(importStats.Skipped
								, " messages"
								, " were skipped");
			}

			// For example, Total 10, Imported 6, Skipped 4 and NotJournaled 0 give Importing with
			// "6 … imported and 4 … skipped". No handled message gives ImportFailed, and a
			// shortfall or any journaling failure gives ImportedWithErrors.
			if (importStats.Imported + importStats.Skipped == importStats.Total && importStats.Imported + importStats.Skipped > 0 && importStats.NotJournaled == 0)
			{
				mailbox.Status.Update(ImportStatus.Importing, importedString
								+ " and "
								+ skippedString
								+ " " + targetMailboxInfo);
			}
			else if (importStats.Imported + importStats.Skipped == 0)
			{
				mailbox.Status.Update(ImportStatus.ImportFailed, "Unable to import messages" + targetMailboxInfo);
			}
			else if (importStats.Imported + importStats.Skipped < importStats.Total || importStats.NotJournaled > 0)
			{
				// For example, NotJournaled 2, Imported 5, Skipped 1 and Total 8 give "2 messages
				// were not journaled. 5 … imported and 1 … skipped of 8 messages".
				if (importStats.NotJournaled > 0)
					mailbox.Status.Update(ImportStatus.ImportedWithErrors, String.Concat(importStats.NotJournaled, " messages were not journaled. "
									, importedString
									, " and "
									, skippedString
									, " of "
									, importStats.Total
									, " messages "
									, targetMailboxInfo));
				else
					mailbox.Status.Update(ImportStatus.ImportedWithErrors, String.Concat(importedString
									, " and "
									, skippedString
									, " of "
									, importStats.Total
									, " messages "
									, targetMailboxInfo));
			}
		}
		/// <summary>
		/// Skipped is ignored here. All imported with no journaling failures gives Importing, none
		/// imported gives ImportFailed, and a shortfall gives "6 of 10 messages imported", which
		/// omits journaling failures. The final branch only reports journaling failures.
		/// </summary>
		private void SetStatusString(MailboxDesc mailbox, MailboxImportStats importStats, String targetMailboxInfo)
		{
			if (importStats.Imported == importStats.Total && importStats.Imported > 0 && importStats.NotJournaled == 0)
				mailbox.Status.Update(ImportStatus.Importing, String.Concat(importStats.Imported
								, " messages imported"
								, targetMailboxInfo));
			else if (importStats.Imported == 0)
				mailbox.Status.Update(ImportStatus.ImportFailed, "Unable to import messages" + targetMailboxInfo);
			else if (importStats.Imported < importStats.Total)
				mailbox.Status.Update(ImportStatus.ImportedWithErrors, String.Concat(importStats.Imported
								, " of "
								, importStats.Total
								, " messages imported"
								, targetMailboxInfo));
			else
			{
				if (importStats.NotJournaled > 0)
					mailbox.Status.Update(ImportStatus.ImportedWithErrors, String.Concat(importStats.NotJournaled
									, " of "
									, importStats.Total
									, " messages were imported, but not journaled."
									, targetMailboxInfo));
			}
		}
	}
	
	/// <summary>
	/// Mutable counters filled by the import methods. Total counts listed messages, Imported and
	/// Skipped count handled ones, and NotJournaled counts messages that journaling rejected,
	/// independent of import. The parameterless constructor leaves Mailbox null.
	/// </summary>
	public class MailboxImportStats
	{
		public MailboxImportStats()
		{
		}
		public MailboxImportStats(MailboxDesc mailbox)
		{
			this.m_mailbox = mailbox;
		}
		private MailboxDesc m_mailbox;
        public MailboxDesc Mailbox
        {
            get { return m_mailbox; }
            set { m_mailbox = value; }
        }
		private int m_total;
        public int Total
        {
            get { return m_total; }
            set { m_total = value; }
        }
		private int m_imported;
		public int Imported
        {
            get { return m_imported; }
            set { m_imported = value; }
        }
		private int m_notJournaled;
		public int NotJournaled
		{
			get { return m_notJournaled; }
			set { m_notJournaled = value; }
		}
        private int m_skipped;
        public int Skipped
        {
            get { return m_skipped; }
            set { m_skipped = value; }
        }
	}
}
