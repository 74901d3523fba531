using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using log4net;
using TELLERA.Utils;
using TELLERA.Components.IO;
using TELLERA.Components.Valdera;
using TELLERA.Components.Logging;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Replication
{
    /// <summary>
    /// A ReplicationMessage is an encrypted compressed message prepared for transmital to a ReplicationRecipient such as an Arbor
    /// Replication takes place from this message to a ReplicationRecipient over the Darena
    /// </summary>
    public abstract class ReplicationMessage : IDisposable
    {
        public const string REGISTRATION_KEY_UNKNOWN = "UnknownRegistrationKey";
        /// <summary>
        /// This is the required length of the part before '@' in a journaling recipient address.
        /// </summary>
        private const int TELLERA_JOURNALING_ADDRESS_GUID_LENGTH = 64;
        private ILog m_logger = LogManager.GetLogger(typeof(ReplicationMessage));
        private string m_id = null;
        private SecureRandomWrapper m_rng = new SecureRandomWrapper(new RNGCryptoServiceProvider());
        private MessageInfo m_persistedMessageInfo = null;
        private bool m_isDiposed = false;

        /// <summary>
        /// Creates the replication message and set the variables that need to be initialized
        /// </summary>
        protected ReplicationMessage() 
        {
            CompressionTimeSpan = new MutableTimeSpan();
            // Deletion is on by default. EnableWorkingFileDeletion(false) makes persisted files be
            // copied instead of moved, and keeps them.
            AllowPersistedFileDeletion = true;
        }
        #region Dispose Patter for ReplicationMessage's Child classes.

        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDiposing) 
        {
            // Repeated calls return early; the finalizer calls Dispose(false).
            if (m_isDiposed) 
            {
                return;
            }
            m_isDiposed = true;
        }

        /// <summary>
        /// Finalizer for replication message and its child classes
        /// </summary>
        ~ReplicationMessage() 
        {
            Dispose(false);
        }
        #endregion

        #region ReplicationMessage Abstract Methods and Properties

        public abstract string EnvelopeSender { get; }
        public abstract string HeaderSender { get; }
        public abstract System.Collections.Generic.IEnumerable<ReplicationPrincipal> ReplicationPrincipals { get; }
        public abstract DateTime SentDate { get; }
        public abstract DateTime OriginalArrivalTime { get; }
        public abstract string Subject { get; }

        public abstract CustomerVaultBoxInformation GetCustomerVaultBoxInformation(string replicationPrincipal);
        public abstract CustomerVaultBoxInformation GetCustomerVaultBoxInformation();
        /// <summary>
        /// Determines whether the Replication Message can do reverse lookup of sender
        /// </summary>
        /// <returns></returns>
        protected abstract bool CanReplicateSender();
        /// <summary>
        /// Determines whether replication message is from journal reporting
        /// </summary>
        /// <returns></returns>
        protected abstract bool IsJournalReportMessage();
        /// <summary>
        /// Property for an Id supplied by the SMTP engine a previous version of 
        /// Store Driver could rely on this not being null. It now cannot nor can
        /// anyother component.
        /// </summary>
        protected abstract string SMTPID { get; }

        protected abstract void ReportDiagnosticMessage(CustomerVaultBoxInformation cvbi, string address, string msgTag);
        /// <summary>
        /// Allows the child class to write its content out to the bytestream
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="bufferSize"></param>
        protected abstract void WriteContentStream(Stream stream, uint bufferSize);
        protected abstract string ReplicationFormat { get; }
        /// <summary>
        /// Gets the recipients of the message.
        /// </summary>
        public abstract System.Collections.Generic.IEnumerable<string> Recipients { get; }
        /// <summary>
        /// Gets the content source name of the message
        /// </summary>
        /// <returns></returns>
        public abstract string GetSourceName();
        /// <summary>
        /// Gets the extractor name of the message
        /// </summary>
        /// <returns></returns>
        public abstract string GetExtractorName();
        /// <summary>
        /// Gets the content source version of the message
        /// </summary>
        /// <returns></returns>
        public abstract string GetSourceVersion();
        #endregion

        #region ReplicationMessage Protected Access Methods and Properties

        /// <summary>
        /// Gets the logger instance for logging
        /// </summary>
        protected ILog Logger
        {
            get
            {
                return m_logger;
            }
        }

        /// <summary>
        /// Gets or sets the name of the persisted zip file 
        /// </summary>
        protected string PersistedZipFileName { get; set; }
        /// <summary>
        /// Gets or sets the name of the persisted index file
        /// </summary>
        protected string PersistedIndexFileName { get; set; }
        /// <summary>
        /// Gets or sets the mutable time span instance for used by the replication rule
        /// </summary>
        protected MutableTimeSpan CompressionTimeSpan { get; set; }
        /// <summary>
        /// Gets or sets the current vault box information
        /// </summary>
        protected CustomerVaultBoxInformation VaultBoxInformation { get; set; }
        /// <summary>
        /// Gets or sets value indicating where to use the persisted data from delivery
        /// </summary>
        protected bool UsePersistedDataFromDelivery { get; set; }
        /// <summary>
        /// Gets or sets value indicating where to allow persisted file deletion
        /// </summary>
        protected bool AllowPersistedFileDeletion { get; private set; }

        /// <summary>
        /// Gets value indicating the mail server key (id) of teh message.
        /// Returns null if the message has no such key.
        /// </summary>
        protected virtual string MailServerKey { get { return null; } }
        /// <summary>
        /// Gets value indicating the policy tag of teh message.
        /// Returns 0 if the message has no such policy tag.
        /// </summary>
        protected virtual int PolicyTag { get { return 0; } }


        /// <summary>
        /// Retrieves the VaultBoxInformation for the specified address.
        /// </summary>
        protected virtual void SetCustomerVaultBox(ReplicationPrincipal replicant)
        {
            // Only the first principal that reaches this point sets the vault box; later
            // principals leave it unchanged. With recipients A then B, the message goes to A's
            // vault box.
            if (VaultBoxInformation == null)
            {
                SetCurrentVaultBoxInfo(GetCustomerVaultBoxInformation(replicant.ID));
            }
        }

        /// <summary>
        /// Sets the current vault box information instance
        /// </summary>
        /// <param name="vaultboxinfo"></param>
        protected void SetCurrentVaultBoxInfo (CustomerVaultBoxInformation vaultboxinfo)
        {
            this.VaultBoxInformation = vaultboxinfo;
        }

        #endregion

        /// <summary>
        /// Gets the id of this replication message (if non has been created, it is generated)
        /// </summary>
        public string ID 
        {
            get 
            {
                // The ID is generated once and cached, so logs and file contents for this message
                // all use the same value.
                if (m_id==null) 
                {
                    m_id=GenerateUniqueID();
                }

                return m_id;
            }
        }

        /// <summary>
        /// Generates a unique messaged id using the SMTPID and filtering file names out that might come from SMTP
        /// </summary>
        /// <returns></returns>
        private string GenerateUniqueID()
        {
            string smtpKey = this.SMTPID;

            // A null SMTPID, or one shorter than 3 characters, is replaced by a new GUID.
            if (smtpKey == null || smtpKey.Length < 3)
            {
                smtpKey = Guid.NewGuid().ToString();
            }

            // Trim and ToLower run after filtering, so IDs that differ only in case or surrounding
            // spaces become equal.
            return PathUtils.FilterFileName(smtpKey).Trim().ToLower();
        }


        /// <summary>
        /// Processes the replication message. This starts the compression process.
        /// </summary>
        /// <param name="sdParams"></param>
        /// <returns></returns>
        public virtual bool ProcessMessage(StoreDriverParameters sdParams)
        {
            // Any exception, including "already processed", is logged here and turned into false.
            try
            {
                ReplicationFileNamePair rfnp = this.GetReplicationFileNamePairs(sdParams);
                return this.DoProcessMessage(sdParams, rfnp);
            }
            catch (Exception ex)
            {
                this.Logger.Error(string.Format("Unable to Digest and process message:{0}", ID), ex);
            }
            return false;
        }

        /// <summary>
        /// Processes the replication message. This starts the compression process.
        /// </summary>
        /// <param name="sdParams"></param>
        /// <param name="rfnp"></param>
        /// <returns></returns>
        public virtual bool DoProcessMessage(StoreDriverParameters sdParams, ReplicationFileNamePair rfnp)
        {
            bool isJournalReport = this.IsJournalReportMessage();
            // This is set before FinalPairFileExists reads any name from rfnp.
            rfnp.UseJournalReportFileName = isJournalReport;

            bool success = false;

            if (this.FinalPairFileExists(rfnp))
            {
                // This throws before the try block, so the cleanup in the catch never runs and the
                // existing files are left untouched. ProcessMessage catches the exception and
                // returns false.
                throw new ApplicationException("Message " + this.ID +
                    " has already been processed. Abandoning processing of this message.");
            }

            try
            {
                MessageInfo info = ConstructMessageInfo(sdParams, rfnp);

                if (isJournalReport)
                {
                    this.ProcessJournalReportMessage(sdParams, rfnp, info);
                }
                else
                {
                    this.ProcessRegularMessage(sdParams, rfnp, info);
                }

                success = true;
            }
            catch (Exception ex)
            {
                this.Logger.Error("Error digesting Message", ex);
                Logger.Error("Error delivering Message " + ID + " to transfer service");

                // If we were stuck with in memory information due to bad stores and we persisted the message to our working directory 
                // duplicate the files, store the right name and ignore the working ones.
                if (this.UsePersistedDataFromDelivery)
                {
                    this.UseWorkFilesAsDone(rfnp.FinalCompressedFileSignalName, this.PersistedZipFileName, rfnp.FinalCompressedFileName);
                    this.UseWorkFilesAsDone(rfnp.FinalIndexFileSignalName, this.PersistedIndexFileName, rfnp.FinalIndexFileName);
                }

                this.DeleteUnRenamedPair(rfnp);
                // The exception is rethrown after cleanup, so this method either returns true or
                // throws. ProcessMessage turns the throw into false.
                throw;
            }

            return success;
        }

        /// <summary>
        /// Processes a regular message putting together all required information and info about 
        /// message principals as well as constructing the final compressed message and info
        /// files.
        /// </summary>
        /// <param name="sdParams"></param>
        /// <param name="rfnp"></param>
        /// <param name="info"></param>
        private void ProcessRegularMessage(StoreDriverParameters sdParams, ReplicationFileNamePair rfnp, MessageInfo info)
        {
            // Order matters here. PopulateInfoPrincipals sets VaultBoxInformation from the
            // principals, and FillInCustomerIdentification reads it afterwards.
            FillPrimaryInfo(info);

            PopulateInfoPrincipals(info, rfnp);

            FillInCustomerIdentification(info);

            // The elapsed time is read from CompressionTimeSpan only after the measured block has
            // closed.
            using (new TimeSpanMeasurer(CompressionTimeSpan))
            {
                CreateCompressedMsgFile(sdParams, info, rfnp);
            }

            info.CompressEncryptTimeMS = CompressionTimeSpan.Milliseconds;

            string check; // This will be null if the message info object is valid for writing

            // Validation runs after the compressed file exists. If it fails, the catch in
            // DoProcessMessage removes the unrenamed pair.
            check = info.CheckForWriting();

            if (check != null)
            {
                throw new ApplicationException("Not enough information to write message information object.  Error : " + check);
            }

            // Source identification is filled only after validation, so CheckForWriting never sees
            // these fields.
            FillMessageSourceIdentification(info);

            info.Write(rfnp.IndexFileName); // Write the final MessageInfo file to work

            if (this.UsePersistedDataFromDelivery)
            {
                // When deletion is allowed, this also clears UsePersistedDataFromDelivery. A
                // failure in the renames below then no longer triggers the work-file fallback in
                // DoProcessMessage.
                this.DeletePersistedMessagePair();
            }

            // The renames to the signal names come last, after both files are fully written, and
            // the zip file is renamed before the index.
            System.IO.File.Move(rfnp.FinalCompressedFileName, rfnp.FinalCompressedFileSignalName); // Rename final zip file
            System.IO.File.Move(rfnp.FinalIndexFileName, rfnp.FinalIndexFileSignalName); // Rename final info file
        }

        /// <summary>
        /// Processes a journal reporting message putting together all required information and creating the 
        /// final compressed message and info files.
        /// </summary>
        /// <param name="sdParams"></param>
        /// <param name="rfnp"></param>
        /// <param name="info"></param>
        private void ProcessJournalReportMessage(StoreDriverParameters sdParams, ReplicationFileNamePair rfnp, MessageInfo info)
        {
            // Extract the customer registration key from
            // the TELLERA Journaling address specified on the Exchange side
            // in the journal email recipient address field
            // format: GUID@host

            string guidEmailID = string.Empty;

            // The first recipient whose part before '@' is exactly 64 characters wins. If none
            // matches, guidEmailID keeps the last recipient's local part, or stays empty when
            // there are no recipients, and the check below throws. For example, "abc@host" yields
            // "abc", which is 3 characters and so is skipped.
            foreach (string address in Recipients)
            {
                Logger.Debug("Journaling address to be processed: " + address);
                guidEmailID = address.Substring(0, address.IndexOf('@'));
                if (guidEmailID.Length == TELLERA_JOURNALING_ADDRESS_GUID_LENGTH)
                {
                    // If it has already met criteria, then exit loop
                    // at least till we find the first valid journal email address
                    break;
                }
            }

            // If there was no valid email address, then raise an exception
            if (guidEmailID.Length != TELLERA_JOURNALING_ADDRESS_GUID_LENGTH)
            {
                throw new ApplicationException("Not enough information to write journal report index file. Error: Unable to " +
                     "find TELLERA Journaling 64 char GUID on any of the RFC822 recipients. Please make sure that " +
                     "the journal email address in Exchange is configured to point " +
                     "to TELLERA Journaling address with 64 char GUID format.");
            }

            info.JournalGUID = guidEmailID;

            // Since we will be adding the message to the vault registered to the customer
            // based on the TELLERA Journaling account we extracted, we need to set this
            // So we can fill in the registration key
            this.SetCurrentVaultBoxInfo(this.GetCustomerVaultBoxInformation());
            
            // Users exception not logic to handle whether Journaling Address is valid and is registered or not.
            // If registration key is null, then let us assume that it is still an correct message for a vault but 
            // lets set a new registration key that represents that there is something wrong with the key.
            info.RegistrationKey = string.IsNullOrEmpty(this.VaultBoxInformation.RegistrationKey) ? REGISTRATION_KEY_UNKNOWN : this.VaultBoxInformation.RegistrationKey;

            // Unlike the regular path, this path skips FillPrimaryInfo, the principals and
            // CheckForWriting, and it does not delete the persisted pair.
            using (new TimeSpanMeasurer(CompressionTimeSpan))
            {
                CreateCompressedMsgFile(sdParams, info, rfnp);
            }
            info.CompressEncryptTimeMS = CompressionTimeSpan.Milliseconds;

            this.FillMessageSourceIdentification(info);

            // For now the Journal Report Does not take part in the encryption scheme,
            // Since the Journal Info is tiny we always use the decrypted version, witch is so far implemented in 
            // the info.Format method when the size is 0
            info.WriteJournalIndex(rfnp.FinalIndexFileName); // Write the final MessageInfo file to work

            System.IO.File.Move(rfnp.FinalCompressedFileName, rfnp.FinalCompressedFileSignalName); // Rename final zip file
            System.IO.File.Move(rfnp.FinalIndexFileName, rfnp.FinalIndexFileSignalName); // Rename final info file
        }
        
        /// <summary>
        /// Constructed the infromation objec that will appear on the control channel to the reciver (usually an Arbor)
        /// </summary>
        /// <param name="sdParams"></param>
        /// <returns></returns>
        private MessageInfo ConstructMessageInfo(StoreDriverParameters sdParams, ReplicationFileNamePair rfnp)
        {
            MessageInfo info = null;

            bool sentThroughPresensorExchange = CanReplicateSender();

            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("Zipping file " + rfnp.CompressedFileName);
            }

            info = new MessageInfo(this.ID, sentThroughPresensorExchange);
            return info;
        }

        /// <summary>
        /// Fills the important primary infomration about the message to replicate
        /// </summary>
        /// <param name="info"></param>
        private void FillPrimaryInfo(MessageInfo info)
        {
            info.Sender = this.EnvelopeSender;
            info.HeaderBasedSender = this.HeaderSender;
            info.SentDate = this.SentDate;
            info.ReceivedDate = this.OriginalArrivalTime;
            info.Subject = this.Subject;
            info.ReplicationFormat = this.ReplicationFormat;
            info.MailServerKey = MailServerKey;
            info.PolicyTag = PolicyTag;
        }

        /// <summary>
        /// Fills the information about the source identification such as content source and extractor names
        /// </summary>
        /// <param name="info"></param>
        private void FillMessageSourceIdentification(MessageInfo info)
        {
            info.SourceName = this.GetSourceName();
            info.SourceVersion = this.GetSourceVersion();
            info.ExtractorName = this.GetExtractorName();
            info.ExtractorVersion = this.GetExtractorVersion();
        }

        /// <summary>
        /// Gets extractor version name
        /// </summary>
        /// <returns></returns>
        public virtual string GetExtractorVersion()
        {
            return ApplicationVersion.GetActiveMailboxVersion();
        }

        /// <summary>
        /// Populates all of the principals from the original message into the infomation. (ie the recipients/from/etc) 
        /// (primary way to do this)
        /// </summary>
        /// <param name="info"></param>
        /// <param name="rfnp"></param>
        protected virtual void PopulateInfoPrincipals(MessageInfo info, ReplicationFileNamePair rfnp)
        {
            foreach (ReplicationPrincipal principal in this.ReplicationPrincipals)
            {
                PopulatePrincipal(info, principal, rfnp);
            }
        }

        /// <summary>
        /// Populates the principal in to the MessageInfo object.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="replicant"></param>
        /// <param name="rfnp"></param>
        /// <returns></returns>
        protected virtual bool PopulatePrincipal(MessageInfo info, ReplicationPrincipal replicant, ReplicationFileNamePair rfnp)
        {
            bool didPopulate = false;

            if (replicant == null)
            {
                this.Logger.Debug("Message included an address that is not formatted for replication.");
            }
            else
            {
                // The principal is added before the diagnostic check, so diagnostic principals are
                // still recorded in the info.
                info.AddPrincipal(replicant);

                this.SetCustomerVaultBox(replicant);

                String msgTag;

                // A null SMTPAddress skips the diagnostic check. IsDiagnosticMessage also requires
                // a non-empty NormalizedAddress.
                if (replicant.SMTPAddress != null && this.IsDiagnosticMessage(replicant, rfnp, out msgTag))
                {
                    this.ReportDiagnosticMessage(replicant, msgTag);
                    // This runs once for each diagnostic principal that is found. It switches the
                    // output to the diagnostic file names.
                    this.RenamePairToDiagnostic(rfnp);
                }

                didPopulate = true;
            }

            return didPopulate;
        } 

        /// <summary>
        /// Determine whether replicant is a diagnostic msg (and extract the associated msgTag, if present)
        /// </summary>
        /// <param name="replicant"></param>
        /// <param name="rfnp"></param>
        /// <param name="rMsgTag"></param>
        /// <returns></returns>
        protected bool IsDiagnosticMessage(ReplicationPrincipal replicant, ReplicationFileNamePair rfnp, out String rMsgTag)
        {
            bool retVal = false;
            rMsgTag = null;

            if (replicant != null && (!String.IsNullOrEmpty(replicant.NormalizedAddress)) && (!String.IsNullOrEmpty(replicant.SMTPAddress)))
            {
                // 36 is only an initial capacity; the builder grows if the tag is longer.
                StringBuilder sb = new StringBuilder(36);

                if (DiagnosticMessageStatus.IsDiagnosticMessage(replicant.NormalizedAddress, sb))
                {
                    rMsgTag = sb.ToString();
                    Logger.Info("Received Diagnostic Message: " + replicant.SMTPAddress);
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Report principal diagnostic message to the ArborMaintainer
        /// </summary>
        /// <param name="replicant"></param>
        /// <param name="msgTag"></param>
        private void ReportDiagnosticMessage(ReplicationPrincipal replicant, String msgTag)
        {
            ReportDiagnosticMessage(this.VaultBoxInformation, replicant.SMTPAddress, msgTag);
        }

        /// <summary>
        /// Rename a ReplicationMessage's final output files to the diagnostic receiver's final input file names - 
        /// so that they can be dropped into the diagnostic receiver's input directory for subsquent pickup and processing.
        /// </summary>
        /// <param name="rfnp"></param>
        protected void RenamePairToDiagnostic(ReplicationFileNamePair rfnp)
        {
            rfnp.SetFileNameAsDiagnostic();
        }

        /// <summary>
        /// Fills in the registration key for the message, or the unknown key if no vault box information is available.
        /// </summary>
        /// <param name="info"></param>
        protected virtual void FillInCustomerIdentification(MessageInfo info)
        {
            // A missing vault box gives the unknown key and logs an error, but processing
            // continues.
            if (this.VaultBoxInformation == null)
            {
                info.RegistrationKey = REGISTRATION_KEY_UNKNOWN;
                this.Logger.Error("Could not find a valid CustomerVaultBoxInformation for message " + this.ID);
            }
            else
            {

                info.RegistrationKey = this.VaultBoxInformation.RegistrationKey;
            }
        }
        
        /// <summary>
        /// Creates the compressed file on the replicant side
        /// </summary>
        /// <param name="sdParams"></param>
        /// <param name="info"></param>
        /// <param name="rfnp"></param>
        protected virtual void CreateCompressedMsgFile(StoreDriverParameters sdParams, MessageInfo info, ReplicationFileNamePair rfnp)
        {
            // CompressedSize is the on-disk length, including when the file was moved or copied
            // from the persisted work file.
            this.WriteCompressedMessage(rfnp.FinalCompressedFileName, info, sdParams.BufferSize);
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(rfnp.FinalCompressedFileName); // Get the length of the compressed file
            info.CompressedSize = fileInfo.Length;

            if (this.Logger.IsDebugEnabled)
            {
                this.Logger.Debug("Done zipping file " + rfnp.FinalCompressedFileName);
            }            
        }

        /// <summary>
        /// Gets the replication file names by calling the built in gfetreplication file name paris
        /// </summary>
        /// <param name="sdParams"></param>
        /// <returns></returns>
        protected virtual ReplicationFileNamePair GetReplicationFileNamePairs(StoreDriverParameters sdParams)
        {
            // Each call creates a new GUID, so the normal and diagnostic names do not share one. A
            // name looks like "<CompressionDirectory>\\" + prefix + "<36-char guid>-" +
            // MachineName.
            string fileName = GetMessageFileName(sdParams, null, false);
            string diagFileName = GetMessageFileName(sdParams, DiagnosticMessageStatus.PREFIX, false);
            return ReplicationFileNameBuilder.Create(fileName, diagFileName);
        }

        /// <summary>
        /// Check if the final message pair is already on disk...
        /// </summary>
        /// <param name="rfnp"></param>
        /// <returns></returns>
        private bool FinalPairFileExists(ReplicationFileNamePair rfnp)
        {
            // Any one of the four files being present counts as already processed.
            if (System.IO.File.Exists(rfnp.CompressedFileName) ||
                System.IO.File.Exists(rfnp.IndexFileName) ||
                System.IO.File.Exists(rfnp.CompressedFileDiagnosticName) ||
                System.IO.File.Exists(rfnp.IndexFileDiagnosticName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the unrenamed prefix file pair
        /// </summary>
        /// <param name="rfnp"></param>
        private void DeleteUnRenamedPair(ReplicationFileNamePair rfnp)
        {
            // Delete errors are logged and not thrown, so the original exception is what
            // DoProcessMessage rethrows.
            try
            {
                if (System.IO.File.Exists(rfnp.FinalCompressedFileName))
                {
                    System.IO.File.Delete(rfnp.FinalCompressedFileName);
                }

                if (System.IO.File.Exists(rfnp.FinalIndexFileName))
                {
                    System.IO.File.Delete(rfnp.FinalIndexFileName);
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(String.Format("Deleting Unrenamed file pair. file1:{0} file2:{1}",
                    rfnp.FinalCompressedFileName, rfnp.FinalIndexFileName), ex);
            }
        }

        /// <summary>
        /// Checks if the finalFileName exists if not tries to duplicate or rename either the
        /// persistedFileName or the unrenamedFileName to the finalFileName in this order
        /// </summary>
        /// <param name="finalFileName"></param>
        /// <param name="persistedFileName"></param>
        /// <param name="unrenamedFileName"></param>
        protected void UseWorkFilesAsDone(string finalFileName, string persistedFileName, string unrenamedFileName)
        {
            // If the final file already exists, nothing is done. Otherwise the persisted copy is
            // preferred over the unrenamed file. If neither exists, nothing happens and nothing is
            // logged.
            if (!System.IO.File.Exists(finalFileName))
            {
                if (System.IO.File.Exists(persistedFileName))
                {
                    this.DuplicatePersistedMessage(persistedFileName, finalFileName);
                    this.Logger.Error("Using saved content for message content.");
                }
                else if (System.IO.File.Exists(unrenamedFileName))
                {
                    System.IO.File.Move(unrenamedFileName, finalFileName);
                    this.Logger.Error("Using possibly incomplete file for message content.");
                }
            }
        }

        /// <summary>
        /// Persists the message to work
        /// </summary>
        /// <param name="sdParams"></param>
        protected void PersistMessageInWork(StoreDriverParameters sdParams)
        {
            string persistedIndexFileName;
            string persistedZipFileName;
            MessageInfo persistedMsgInfo;

            try
            {
                string msgFileName = this.GetMessageFileName(sdParams, null, true);
                persistedZipFileName = msgFileName + StoreDriverParameters.ZIP_FILE_NAME_SUFFIX;
                persistedIndexFileName = msgFileName + StoreDriverParameters.INDEX_FILE_NAME_SUFFIX;
                persistedMsgInfo = new MessageInfo(this.ID, true);

                persistedMsgInfo.RegistrationKey = REGISTRATION_KEY_UNKNOWN;
                persistedMsgInfo.ReceivedDate = this.OriginalArrivalTime;
                persistedMsgInfo.Sender = this.EnvelopeSender;
                foreach (string recipient in this.Recipients)
                {
                    persistedMsgInfo.Recipients.Add(recipient);
                }
                persistedMsgInfo.ReplicationFormat = this.ReplicationFormat;

                // UsePersistedDataFromDelivery is still false at this point, so the content is
                // compressed from the message and not copied from a persisted file.
                this.WriteCompressedMessage(persistedZipFileName, persistedMsgInfo, sdParams.BufferSize);
                
                // A failed index write is only logged; the persisted state below is still adopted.
                if(!persistedMsgInfo.WriteMinimumInfo(persistedIndexFileName))
                {
                    Logger.Error("Unable to write index file for message " + this.ID);
                }
            }
            catch (Exception ex)
            {
                // On any exception the persisted fields stay unset and processing continues from
                // in-memory data.
                Logger.Error("Unable to persist message from IIS to work directory. Attempting to proceed with in memory data.", ex);
                return;
            }

            // These are assigned only after the block above completed, so the flag is never set
            // for a half-persisted message.
            this.m_persistedMessageInfo = persistedMsgInfo;
            this.PersistedZipFileName = persistedZipFileName;
            this.PersistedIndexFileName = persistedIndexFileName;
            this.UsePersistedDataFromDelivery = true;
        }

        /// <summary>
        /// Gets the filename for the message including compression directory, guid and machine name
        /// </summary>
        /// <param name="sdParams"></param>
        /// <returns></returns>
        protected string GetMessageFileName(StoreDriverParameters sdParams, string prefix, bool usePersistSubdirectory)
        {
            StringBuilder sbMsgFileName = new StringBuilder(100);
            sbMsgFileName.Append(sdParams.CompressionDirectory).Append("\\");
            // The persist subdirectory goes between the directory and the prefix.
            if (usePersistSubdirectory) sbMsgFileName.Append(StoreDriverParameters.PERSIST_SUBDIRECTORY).Append("\\");
            sbMsgFileName.Append(prefix);
            sbMsgFileName.Append(Guid.NewGuid().ToString("D")).Append("-"); // make a guid for the filename
            sbMsgFileName.Append(System.Environment.MachineName);
            return (sbMsgFileName.ToString());
        }

        /// <summary>
        /// Writes the message to the GzipStream
        /// </summary>
        /// <param name="gzs"></param>
        /// <param name="info"></param>
        /// <param name="bufferSize"></param>
        private void WriteMessageToGZipStream(GZipStream gzs, MessageInfo info, int bufferSize)
        {
            // closeBaseStream is false, so disposing the counter leaves the gzip stream open. The
            // caller's dispose of the GZipStream is what writes the gzip trailer.
            using (CountingOutputStream cos = new CountingOutputStream(gzs, false))
            {
                WriteContentStream(cos, (uint)bufferSize);  // Compress the original Message 
                // Size counts uncompressed bytes, while CompressedSize is read later from the file
                // on disk. A 10,000-byte message that compresses to 2,000 bytes gets Size 10000
                // and CompressedSize 2000.
                info.Size = cos.BytesWritten; // THe size is the "original size" 
                gzs.Flush();
            }
        }

        /// <summary>
        /// Duplicates or moves the persisted message from source to destination file
        /// </summary>
        /// <param name="SrcFile"></param>
        /// <param name="DstName"></param>
        protected bool DuplicatePersistedMessage(string SrcFile, string DstName)
        {
            bool retVal = false;
            // When deletion is allowed, the persisted file is moved and is gone from its old path.
            // Otherwise it is copied and stays. Either call fails if DstName exists; that is
            // logged and false is returned.
            if (this.AllowPersistedFileDeletion)
            {
                try { File.Move(SrcFile, DstName); retVal = true; }
                catch (Exception e) { this.Logger.Error(String.Format("Error moving presisted file {0} in to destination file {1}", SrcFile, DstName), e); };
            }
            else
            {
                try { File.Copy(SrcFile, DstName); retVal = true; }
                catch (Exception e) { this.Logger.Error(String.Format("Error copying presisted file {0} in to destination file {1}", SrcFile, DstName), e); };

            }
            return retVal;
        }

        /// <summary>
        /// Deletes the persisted application message if it was never sent
        /// </summary>
        protected void DeletePersistedMessage()
        {
            // Only the zip is deleted here, not the index. Both the success and the failure branch
            // clear UsePersistedDataFromDelivery. When deletion is disabled, the flag stays true.
            if (this.AllowPersistedFileDeletion)
            {
                try
                {
                    File.Delete(this.PersistedZipFileName);
                    this.UsePersistedDataFromDelivery = false;
                }
                catch (Exception e)
                {
                    this.UsePersistedDataFromDelivery = false;
                    this.Logger.Error(String.Format("Error Deleting presisted file {0}", this.PersistedZipFileName), e);
                    this.PersistedZipFileName = string.Empty;
                };
            }
        }

        /// <summary>
        /// Deletes whichever of the persisted zip and index exist, then clears
        /// UsePersistedDataFromDelivery. When deletion is disabled, nothing changes and the flag
        /// stays true.
        /// </summary>
        protected void DeletePersistedMessagePair()
        {
            if (this.AllowPersistedFileDeletion)
            {
                try
                {
                    if (File.Exists(this.PersistedZipFileName))
                    {
                        File.Delete(this.PersistedZipFileName);
                    }

                    if (File.Exists(this.PersistedIndexFileName))
                    {
                        File.Delete(this.PersistedIndexFileName);
                    }

                    this.UsePersistedDataFromDelivery = false;
                }
                catch (Exception e)
                {
                    this.UsePersistedDataFromDelivery = false;
                    this.Logger.Error(String.Format("Error Deleting presisted file {0}", this.PersistedZipFileName), e);
                    this.PersistedZipFileName = string.Empty;
                };
            }
        }

        /// <summary>
        /// Allows the calling class to disable the deletion of persisted work files
        /// This can be usefull in tools where persisting the file is not a concern
        /// </summary>
        /// <param name="enable"></param>
        protected void EnableWorkingFileDeletion(bool enable)
        {
            this.AllowPersistedFileDeletion = enable;
        }

        /// <summary>
        /// Writes the compressesd message to the zipfilename
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="info"></param>
        /// <param name="bufferSize"></param>
        protected void WriteCompressedMessage(string zipFileName, MessageInfo info, int bufferSize)
        {
            // The plain path carries no key; only WriteCompressedEncryptedMessage sets one.
            info.Key = null;

            if (!UsePersistedDataFromDelivery)
            {
                // FileMode.CreateNew throws if the file already exists, so an earlier output is
                // never overwritten. The GZipStream is disposed before the FileStream.
                using (FileStream destinationStream = new FileStream(zipFileName, FileMode.CreateNew, FileAccess.Write, FileShare.None, bufferSize))
                using (GZipStream gzs = new GZipStream(destinationStream, CompressionMode.Compress, true))
                {
                    WriteMessageToGZipStream(gzs, info, bufferSize);
                }
            }
            else
            {
                this.DuplicatePersistedMessage(this.PersistedZipFileName, zipFileName);
                // No bytes are counted on this path, so Size is taken from the persisted info.
                // PersistMessageInWork sets that info together with the flag.
                info.Size = this.m_persistedMessageInfo.Size;
            }
        }

        /// <summary>
        /// Writes the compressed and encrypted message
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="info"></param>
        /// <param name="cvbi"></param>
        /// <param name="bufferSize"></param>
        protected void WriteCompressedEncryptedMessage(string zipFileName, MessageInfo info, CustomerVaultBoxInformation cvbi,
            int bufferSize)
        {
            // A 16-byte key gives AES-128, and the 16-byte IV matches the 128-bit block size.
            // GetNonZeroBytes means neither array contains a zero byte.
            byte[] keyBytes = new byte[16];
            m_rng.GetNonZeroBytes(keyBytes);

            byte[] initVector = new byte[16];
            m_rng.GetNonZeroBytes(initVector);

            // First we need to encrypt the key with the RSA parameters in the CustomerVaultBoxInformation, then
            // encode it and put it into the message result.
            byte[] encryptedKeyBytes = cvbi.RSA.Encrypt(keyBytes, false); // Do not do OAEP
            info.Key = Convert.ToBase64String(encryptedKeyBytes);

            RijndaelManaged aes = new RijndaelManaged();
            aes.BlockSize = 128; // Set the block size to the AES block size.  (I.e., That's what this algo does)  we vend aes.IV to be shared
            aes.Mode = CipherMode.CBC; // We use the Cipher Block Chaining mode of AES - we vend aes.Key to be secret.
            aes.Padding = PaddingMode.PKCS7; // This is a standard

            using (FileStream destinationStream = new FileStream(zipFileName, FileMode.CreateNew,
                      FileAccess.Write, FileShare.None, bufferSize))
            {
                // The IV is written in clear ahead of the ciphertext, so the file is laid out as
                // 16 bytes of IV followed by AES-CBC data. A reader takes the first 16 bytes as
                // the IV. For example, 2,000 bytes of gzip output (125 full blocks) gain a whole
                // 16-byte PKCS7 padding block, giving 2,016 bytes of ciphertext and 2,032 bytes on
                // disk.
                destinationStream.Write(initVector, 0, initVector.Length);
                using (ICryptoTransform encryptor = aes.CreateEncryptor(keyBytes, initVector))
                using (CryptoStream cryptoStream = new CryptoStream(destinationStream, encryptor,
                    CryptoStreamMode.Write))
                {
                    // Persisted data is already gzip-compressed, so it is copied into the cipher
                    // stream as it is and not compressed a second time. Afterwards only the
                    // persisted zip is removed, and only if deletion is allowed.
                    if (this.UsePersistedDataFromDelivery)
                    {
                        using (System.IO.FileStream persistedFileStream = new System.IO.FileStream(this.PersistedZipFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None, bufferSize))
                        {
                            StreamCopier copier = new StreamCopier(bufferSize);
                            copier.Copy(persistedFileStream, cryptoStream);
                            cryptoStream.Flush();
                        }

                        info.Size = this.m_persistedMessageInfo.Size;
                        this.DeletePersistedMessage();

                    }
                    else
                    {
                        // The gzip stream is disposed inside the CryptoStream's using block, so
                        // the gzip trailer is encrypted before the CryptoStream's dispose writes
                        // the final padded block. leaveOpen is true so that disposing the gzip
                        // stream leaves the CryptoStream open for that step.
                        using (GZipStream gzs = new GZipStream(cryptoStream, CompressionMode.Compress, true))
                        {
                            WriteMessageToGZipStream(gzs, info, bufferSize);

                        }
                    }
                }
            }
        }


        #region Private Class implementation of a "BytesWritten Counter" that we use to track the size of the message
        /// <summary>
        /// A stream that counts the bytes written.  The reason for this is that it can be
        /// layered over the GZipStream to track the file size of the compressed file.  (Since)
        /// </summary>
        private class CountingOutputStream : FilterStream
        {
            private int m_bytesWritten;

            public CountingOutputStream(Stream baseStream, bool closeBaseStream)
                : base(baseStream, closeBaseStream)
            {
                m_bytesWritten = 0;
            }

            public int BytesWritten
            {
                get { return m_bytesWritten; }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
                //Don't implement this... not our job
            }

            public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, Object state)
            {
                throw new NotSupportedException();
                //Don't implement this... not our job
            }

            /// <summary>
            /// The count argument is added before it is passed on. Read and BeginRead throw, so
            /// this stream is write-only.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                m_bytesWritten += count;
                base.Write(buffer, offset, count);
            }

            public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, Object state)
            {
                // The count is added when the write starts, before it completes.
                m_bytesWritten += count;
                return (base.BeginWrite(buffer, offset, count, callback, state));
            }
        }
        #endregion
    }
}
