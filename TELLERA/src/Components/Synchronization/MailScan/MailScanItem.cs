using System;
using System.Collections.Generic;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// MailScanItem encapsulates an email message stored in a user's mailbox.
    /// </summary>
    public class MailScanItem : IDisposable
    {
        /// <summary>
        /// The wrapped innerMessage.
        /// </summary>
        private IMailMessage _message;

        /// <summary>
        /// The sender of the email message.
        /// </summary>
        private ReplicationPrincipal _sender;

        /// <summary>
        /// True if item object is disposed.
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// Construct a new MailScanItem object.
        /// </summary>
        /// <param name="message">
        /// The mail message.
        /// </param>
        /// <param name="session">
        /// The session object from which this mail scan item is spawned.
        /// </param>
        /// <param name="sender">
        /// The replication principal that represents sender of email.
        /// </param>
        /// <param name="recipient">
        /// The replication principals that represent recipients of email.
        /// </param>
        /// <param name="folder">
        /// The folder from which the email came.
        /// </param>
        public MailScanItem(IMailMessage message, IMailScanSession<MailScanItem> session, ReplicationPrincipal sender, ICollection<ReplicationPrincipal> recipient, string folder)
        {
            // Only message and session are required. Sender, recipients and folder may be null
            // here, even though the Sender setter rejects null.
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            // This item owns the message and disposes it in Dispose.
            _message = message;

            this.Session = session;
            this._sender = sender;
            // The collection reference is kept as passed in, so later changes by the caller show
            // through Recipients.
            this.Recipients = recipient;
            this.Folder = folder;
        }

        /// <summary>
        /// Access the session object from which this item is spawned.
        /// </summary>
        public IMailScanSession<MailScanItem> Session
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the sender of the email message encapsulated by this item.
        /// </summary>
        public ReplicationPrincipal Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _sender = value;
            }
        }

        /// <summary>
        /// Gets the recipients of the email message encapsulated by this item.
        /// </summary>
        public ICollection<ReplicationPrincipal> Recipients
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the email message encapsulated by this item.
        /// </summary>
        public IMailMessage Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// Get the folder from which the email came
        /// </summary>
        public string Folder
        {
            get;
            private set;
        }

        /// <summary>
        /// Disposes this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup is already done, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this object.
        /// </summary>
        /// <param name="isDisposing">Whether the object is being disposed.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // prevent multiple call
            if (_isDisposed == true)
            {
                // Calling Dispose again does nothing.
                return;
            }

            // Dispose encapsulated objects
            if (isDisposing)
            {
                // The message is released only on an explicit Dispose. Once disposed, Message
                // returns null.
                if (_message != null)
                {
                    _message.Dispose();
                    _message = null;
                }
            }

            // Set on the finalizer path too, so no later call tries to dispose again.
            _isDisposed = true;
        }

        /// <summary>
        /// Call the dispose method on destroying an object.
        /// </summary>
        ~MailScanItem()
        {
            // Passes false so the message is not touched, since during finalization it may already
            // have been finalized.
            Dispose(false);
        }
    }
}
