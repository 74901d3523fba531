/*
 * Copies one parsed mail message into a new Exchange Web Services email message and saves it in a
 * target mail folder. The public ImportMessage gets a blank message from the folder helper. The
 * private overload then fills it in a fixed order: subject and bodies, MAPI flags, times,
 * addresses, headers, importance, attachments, sensitivity, and finally calendar and inline-image
 * parts. After that the folder saves it. The folder type stored in the instance decides whether
 * sender fields, the unsent flag and received-by properties are written. Embedded rfc822 messages
 * go through the same steps recursively as item attachments.
 */
using System;
using System.IO;
using System.Text;
using TELLERA.Components;
using TELLERA.Components.IO;
using TELLERA.Components.Mail;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using TELLERA.EWS.Common;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using Attachment = Microsoft.Exchange.WebServices.Data.Attachment;
using FolderType = TELLERA.Components.Synchronization.Mailbox.FolderType;
using Importance = TELLERA.Components.Synchronization.Importance;
using Sensitivity = TELLERA.Components.Synchronization.Sensitivity;

namespace TELLERA.EWS.Synchronization
{
	/// <summary>
	/// Importer of IMail message to Exchange message
	/// </summary>
	public class EWSMessageImporter : IDisposable
	{
		private static readonly ILog logger = LogManager.GetLogger (typeof (EWSMessageImporter));

		/// <summary>
		/// Message class written when the source message is S/MIME.
		/// </summary>
		private const string SMIME_NOTE_MESSAGE_CLASS = "IPM.Note.SMIME";
		/// <summary>
		/// Content type given to every file attachment of an S/MIME message.
		/// </summary>
		private const string SMIME_TAG = "application/x-pkcs7-mime";
		/// <summary>
		/// Address type written to the received-by properties and used as the prefix of their
		/// search key.
		/// </summary>
		private const string EXCHANGE_ADDDRESS_TYPE_PREFIX = "EX";

	    private readonly IFolderHelper _folderHelper;
		private readonly MailFolder _importFolder;
		private readonly UserAccount _user;
		/// <summary>
		/// Set by the first Dispose call so later calls return early; Dispose releases nothing
		/// else.
		/// </summary>
		private bool _isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="EWSMessageImporter"/> class.
        /// </summary>
        /// <param name="importFolder">The import folder.</param>
        /// <param name="user">The user account.</param>
        public EWSMessageImporter(MailFolder importFolder,UserAccount user, IFolderHelper folderHelper)
		{
			this._importFolder = importFolder;
			this._user = user;
		    this._folderHelper = folderHelper;
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public void Dispose()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			if (_isDisposed)
				return;

			_isDisposed = true;
		}

		~EWSMessageImporter()
		{
			Dispose (false);
		}

        /// <summary>
        /// Imports the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="recoveringMessage">if set to <c>true</c> [recovering message].</param>
        public void ImportMessage(IMailMessage message, bool recoveringMessage)
		{
			// The blank message is filled completely before the folder saves it, so an exception
			// while filling means SaveMessage is never reached.
			var ewsMessage = _folderHelper.CreateNewEmailMessage();

			try
			{
				this.ImportMessage (message, ewsMessage, recoveringMessage);

				_importFolder.SaveMessage (ewsMessage);
			}
			catch (ServiceLocalException exception)
			{
				// A ServiceLocalException from filling or saving is only logged as a warning and
				// not rethrown, so the caller sees no error for this message.
				logger.WarnFormat("There was some minor problem during importing mail with subject '{0}' to the mailbox {1}: {2}", ewsMessage.Subject, _user.MailboxID, exception.Message);
			}
			catch (Exception exception)
			{
                // Any other failure is logged with the message details and rethrown with "throw;",
                // which keeps the original stack trace.
                logger.Error(String.Format("Error during saving message: [{0}]", ewsMessage.ToDetailString()), exception);
				throw;
			}
		}

		private void ImportMessage(IMailMessage msg, EmailMessage ewsMsg, bool recoveringMessage)
		{
			ImportCommonProperties (msg, ewsMsg);
			this.ImportHtmlText (msg, ewsMsg);
			this.ImportMessageFlags (msg, ewsMsg);
			ImportReplyForwardStatus (msg, ewsMsg);
			ImportTimeStamps (msg, ewsMsg);

			// Messages imported into Drafts get no From or Sender.
			if (_importFolder.FolderType != FolderType.Drafts)
			{
				ImportFromAndSender (msg, ewsMsg);
			}

			ImportRecipients (msg, ewsMsg);
			this.ImportReplyTo (msg, ewsMsg);
			ImportInternetHeaders (msg, ewsMsg);
			ImportImportance (msg, ewsMsg);
			// Calendar parts skipped by ImportAttachments are picked up afterwards by
			// ProcessMessageParts.
			this.ImportAttachments (msg, ewsMsg, recoveringMessage);
			ImportSensitivity (msg, ewsMsg);
			this.ProcessMessageParts (msg, ewsMsg, recoveringMessage);

			// Received-by properties are written only for recovered messages outside Drafts and
			// Outbox.
			if (_importFolder.FolderType != FolderType.Drafts && _importFolder.FolderType != FolderType.Outbox)
			{
				if (recoveringMessage)
				{
					this.ImportReceivedByProps (ewsMsg);
				}
			}
		}

		private static void ImportCommonProperties(IMailMessage msg, EmailMessage ewsMsg)
		{
			ewsMsg.Subject = msg.Subject;

			// The subject is always copied; the plain body only when it is non-empty.
			if (!string.IsNullOrEmpty (msg.BodyText))
			{
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_BODY, msg.BodyText);
			}

			// UTF-8 is the fallback whenever GetEncoding throws, for example on a null or unknown
			// charset name. The chosen encoding's code page is stored, so the fallback stores
			// 65001.
			var bodyEncoding = Encoding.UTF8;

			try
			{
				bodyEncoding = Encoding.GetEncoding (msg.BodyCharset);
			}
			catch (Exception exception)
			{
				logger.Debug (exception);
			}

			ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_INTERNET_CPID, bodyEncoding.CodePage);

			if (msg.IsSMIMEMessage)
			{
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_MESSAGE_CLASS, SMIME_NOTE_MESSAGE_CLASS);
			}
		}

		/// <summary>
		/// Stores the HTML body as bytes rather than a string, using the same charset lookup and
		/// UTF-8 fallback as ImportCommonProperties.
		/// </summary>
		private void ImportHtmlText(IMailMessage msg, EmailMessage ewsMsg)
		{
			var htmlString = msg.HTMLBodyText;

			if (!string.IsNullOrEmpty (htmlString))
			{
				try
				{
					var messageEncoding = Encoding.UTF8;

					try
					{
						messageEncoding = Encoding.GetEncoding (msg.BodyCharset);
					}
					catch (Exception exception)
					{
						logger.Debug (exception);
					}

					// The bytes are in messageEncoding, so they are UTF-8 only when the charset is
					// UTF-8 or the fallback was used.
					byte[] utf8Bytes = messageEncoding.GetBytes (htmlString);

					ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_HTML, utf8Bytes);
				}
				catch (Exception exception)
				{
					// Failures are logged and swallowed, so the message is still imported, just
					// without an HTML body.
					logger.Error ("Unable to save HTML content for message: " + msg.Subject, exception);
				}
			}
		}

		private void ImportMessageFlags(IMailMessage msg, EmailMessage ewsMsg)
		{
			// Read state picks READ or UNREAD; a Drafts target also ORs in UNSENT.
			var flags = msg.IsRead ? MapiMessageFlags.READ : MapiMessageFlags.UNREAD;

			if (_importFolder.FolderType == FolderType.Drafts)
			{
				flags |= MapiMessageFlags.UNSENT;
			}

			ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_MESSAGE_FLAGS, flags);

			if (msg.IsFlagged)
			{
				// A flagged message gets both a flag status and the follow-up text.
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_FLAG_STATUS, 2);
				ewsMsg.SafelySetExtendedProperty (OutlookCommonExtendedProps.FLAG_TEXT, "Follow up");
			}
		}

		private static void ImportReplyForwardStatus(IMailMessage msg, EmailMessage ewsMsg)
		{
			// Replied is checked first, so a message that was both replied to and forwarded gets
			// only the reply icon and verb.
			if (msg.IsRepliedTo)
			{
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_ICON_INDEX, 261);
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_LAST_VERB_EXECUTED, 102);
			}
			else if (msg.IsForwarded)
			{
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_ICON_INDEX, 262);
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_LAST_VERB_EXECUTED, 104);
			}
		}

		private static void ImportTimeStamps(IMailMessage msg, EmailMessage ewsMsg)
		{
			var receivedTime = msg.TimeReceived;
			var sentTime = msg.TimeSent;

			// A missing time (DateTime.MinValue) is filled from the other one. For example,
			// received MinValue and sent 10:00 gives 10:00 for both; if both are MinValue, both
			// stay MinValue.
			if (receivedTime == DateTime.MinValue)
			{
				receivedTime = sentTime;
			}
			else if (sentTime == DateTime.MinValue)
			{
				sentTime = receivedTime;
			}

			// Each time is set in its own try block, so a failure on the delivery time does not
			// stop the submit time from being written.
			try
			{
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_MESSAGE_DELIVERY_TIME, receivedTime);
			}
			catch (Exception exception)
			{
				logger.Error ("Can't set receive time", exception);
			}

			try
			{
				ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_CLIENT_SUBMIT_TIME, sentTime);
			}
			catch (Exception exception)
			{
				logger.Error ("Can't set send time", exception);
			}
		}

		private static void ImportFromAndSender(IMailMessage msg, EmailMessage ewsMsg)
		{
			var from = msg.From;

			// From and Sender are copied only when non-null, each built from the name and SMTP
			// address.
			if (from != null)
			{
				ewsMsg.From = new EmailAddress (from.Name, from.SMTPAddress);
			}

			var sender = msg.Sender;

			if (sender != null)
			{
				ewsMsg.Sender = new EmailAddress (sender.Name, sender.SMTPAddress);
			}
		}

		private static void ImportRecipients(IMailMessage msg, EmailMessage ewsMsg)
		{
			// To, CC and BCC must be non-null collections, because foreach over null throws.
			foreach (Address recipient in msg.To)
			{
				ewsMsg.ToRecipients.Add (new EmailAddress (recipient.Name, recipient.SMTPAddress));
			}

			foreach (Address recipient in msg.CC)
			{
				ewsMsg.CcRecipients.Add (new EmailAddress (recipient.Name, recipient.SMTPAddress));
			}

			foreach (Address recipient in msg.BCC)
			{
				ewsMsg.BccRecipients.Add (new EmailAddress (recipient.Name, recipient.SMTPAddress));
			}
		}

		private void ImportReplyTo(IMailMessage msg, EmailMessage ewsMsg)
		{
			var replyTo = msg.ReplyTo;

			// Only the single ReplyTo address of the source is copied.
			if (replyTo != null)
			{
				ewsMsg.ReplyTo.Add(replyTo.Name, replyTo.SMTPAddress);
			}
		}

		private void ImportReceivedByProps(EmailMessage ewsMsg)
		{
			// Both MailboxID and DisplayName are required; if either is empty, a warning is logged
			// and nothing is written.
			if (string.IsNullOrEmpty (_user.MailboxID))
			{
				logger.Warn ("MailboxId is empty, so the ReceivedBy props can't be filled");
				return;
			}

			if (string.IsNullOrEmpty (_user.DisplayName))
			{
				logger.Warn ("DisplayName is empty, so the ReceivedBy props can't be filled");
				return;
			}

			var receivedByName = _user.DisplayName;
			var receivedByEmail = _user.MailboxID.ToUpper();
			// The mailbox ID is upper-cased before use. For example, MailboxID "abc" gives the
			// email "ABC" and a search key made of the ASCII bytes of "EX:ABC".
			var receivedByKey = Encoding.ASCII.GetBytes (EXCHANGE_ADDDRESS_TYPE_PREFIX + ":" + receivedByEmail);

			ewsMsg.SafelySetExtendedProperty (new ExtendedPropertyDefinition (MapiPropertyTags.PR_RECEIVED_BY_ADDRTYPE, MapiPropertyType.String), EXCHANGE_ADDDRESS_TYPE_PREFIX);
			ewsMsg.SafelySetExtendedProperty (new ExtendedPropertyDefinition (MapiPropertyTags.PR_RECEIVED_BY_EMAIL_ADDRESS, MapiPropertyType.String), receivedByEmail);
			ewsMsg.SafelySetExtendedProperty (new ExtendedPropertyDefinition (MapiPropertyTags.PR_RECEIVED_BY_NAME, MapiPropertyType.String), receivedByName);
			ewsMsg.SafelySetExtendedProperty (new ExtendedPropertyDefinition (MapiPropertyTags.PR_RECEIVED_BY_SEARCH_KEY, MapiPropertyType.Binary), receivedByKey);
		}

		private static void ImportInternetHeaders(IMailMessage msg, EmailMessage ewsMsg)
		{
			// All raw internet headers are stored as the transport headers in one property.
			ewsMsg.SafelySetExtendedProperty (ExtendedProperties.PR_TRANSPORT_MESSAGE_HEADERS, msg.AllHeaders);
		}

		private static void ImportImportance(IMailMessage msg, EmailMessage ewsMsg)
		{
			// Importance values other than the three cases leave the EWS message's importance
			// unchanged.
			switch (msg.Importance)
			{
				case Importance.High:
					ewsMsg.Importance = Microsoft.Exchange.WebServices.Data.Importance.High;
					break;

				case Importance.Normal:
					ewsMsg.Importance = Microsoft.Exchange.WebServices.Data.Importance.Normal;
					break;

				case Importance.Low:
					ewsMsg.Importance = Microsoft.Exchange.WebServices.Data.Importance.Low;
					break;
			}
		}

		private static void ImportSensitivity(IMailMessage msg, EmailMessage ewsMsg)
		{
			// Sensitivity values other than the four cases leave the EWS message's sensitivity
			// unchanged.
			switch (msg.Sensitivity)
			{
				case Sensitivity.NONE:
					ewsMsg.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Normal;
					break;

				case Sensitivity.COMPANY_CONFIDENTIAL:
					ewsMsg.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Confidential;
					break;

				case Sensitivity.PERSONAL:
					ewsMsg.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Personal;
					break;

				case Sensitivity.PRIVATE:
					ewsMsg.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Private;
					break;
			}
		}

		private void ImportAttachments(IMailMessage msg, EmailMessage ewsMsg, bool recoveringMessage)
		{
			// Each attachment becomes either a nested item attachment or a file attachment;
			// calendar attachments are left for ProcessMessageParts.
			foreach (var attachment in msg.Attachments)
			{
				// If the attachment is a calendar item, then
				// we ignore it here. It will be processed 
				// later, as a sub-message part
				if (MimeUtility.HasMimeType (attachment, "text/calendar"))
					continue;

				// is this attachment an embedded message?

				if (MimeUtility.HasMimeType (attachment, "message/rfc822"))
				{
					// The embedded message is parsed and imported recursively with the same
					// recoveringMessage value. Because it runs on this instance, the outer
					// folder's Drafts and Outbox rules also apply to the embedded message.
					IMailMessage attachedMessage = attachment.GetAsMessage ();

					var itemAttachment = ewsMsg.Attachments.AddItemAttachment<EmailMessage>();
					itemAttachment.Name = attachedMessage.Subject != "" ? attachedMessage.Subject : "Untitled";

					ImportMessage (attachedMessage, itemAttachment.Item, recoveringMessage);
				}
				else
				{
					// Other attachments pass through a temp file: saved, read back into memory,
					// and deleted in finally even if saving or reading throws.
					var attachmentPath = Path.GetTempFileName ();

					try
					{
						attachment.SaveToFile (attachmentPath);

						var attachmentName = attachment.Name;
						if (string.IsNullOrEmpty (attachmentName))
						{
							attachmentName = "Untitled";
						}

						var fileAttachment = ewsMsg.Attachments.AddFileAttachment (attachmentName, File.ReadAllBytes (attachmentPath));

						if (msg.IsSMIMEMessage)
						{
							// For S/MIME sources every file attachment gets the pkcs7 content
							// type, not only the signature or envelope part.
							fileAttachment.ContentType = SMIME_TAG;
						}
					}
					finally
					{
						File.Delete (attachmentPath);
					}
				}
			}
		}

		private void ProcessMessageParts(IMailMessage msg, EmailMessage ewsMsg, bool recoveringMessage)
		{
			// The appointment part found in the MIME tree is streamed to AppointmentImporter,
			// which writes into this same EWS message; the stream is disposed once the import
			// returns.
			var calendarItem = MimeUtility.FindAppointmentPart (msg.RootPart);

			if (calendarItem != null)
			{
				using (var calendarStream = calendarItem.GetContentStream ())
				{
					AppointmentImporter.Import (calendarStream, ewsMsg, recoveringMessage);
				}
			}

			var imageParts = MimeUtility.FindImageParts (msg.RootPart);

			// Image parts without a Content-ID are skipped. Those with one are added as inline
			// attachments that keep their Content-ID, so cid references in the HTML body can
			// resolve.
			if (imageParts != null)
			{
				foreach (var part in imageParts)
				{
					// We only add image parts if the part has a Content-ID.
					// These are the images that we need to display inline in
					// the message. If the MIME message contains other images
					// that are not attachments, then we don't include them
					// here, although in theory we could - in HTML they would
					// be resolved using a URI of the form:
					//
					// cid://file/blah.jpg

					if (part.ContentId != null)
					{
						// Starts as null so the finally block can tell whether GetTempFileName
						// ever returned a path.
						string tempFilename = null;

						try
						{
							tempFilename = Path.GetTempFileName ();

							using (var inputStream = part.GetContentStream ())
							using (var outputStream = File.Open (tempFilename, FileMode.Create, FileAccess.Write))
							{
								var copier = new StreamCopier ();

								// The part content goes to a temp file first and is then read back
								// whole as the attachment bytes.
								copier.Copy (inputStream, outputStream);
							}

							var attachmentName = part.FileName;
							if (string.IsNullOrEmpty (attachmentName))
							{
								attachmentName = "untitled-image";
							}

							var attachment = ewsMsg.Attachments.AddFileAttachment (attachmentName, File.ReadAllBytes (tempFilename));

							attachment.ContentId = part.ContentId;
							attachment.IsInline = true;
						}
						finally
						{
							// The null and existence checks keep the cleanup from throwing when
							// temp-file creation failed before a path was assigned.
							if ((tempFilename != null) && File.Exists (tempFilename))
							{
								File.Delete (tempFilename);
							}
						}
					}
				}
			}
		}
	}
}
