/*
 * Runs one pass of a mail import and decides whether the task is finished, must resume later, or
 * has failed. Run gets the mail scan provider named in the task parameters and opens a session
 * with the saved config. It restores any saved session state, then calls ScanMail with batches of
 * MESSAGE_BATCH_SIZE. ProcessBatch splits each batch by the locally cached import status. Messages
 * that still need importing get a full hash and are resolved with StoreAlways. Messages already
 * sent get only their keys hashed and are resolved with StoreUpdateOnly. SendMessages then copies
 * every message the data center still lacks to the VaultBox, and CurrentStats is shared across all
 * these steps until DumpStats writes and clears it.
 */
using System;
using System.Collections.Generic;

using TELLERA.Components.Serialization;
using TELLERA.Components.Utils;
using Algorithms = TELLERA.Utils.Collections.Algorithms;

using TELLERA.Harvester.HarvesterCore.MessageMatch;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Datacenter.Legacy.MessageService;

namespace TELLERA.Harvester.HarvesterCore
{
	/// <summary> Class that handles the import task behaviors. </summary>
	public class ImportTask : MailScanTask< ImportTaskParameters, MailScanItem, ImportStats >
	{
		/// <summary>
		/// Passed to ScanMail as the number of messages per batch.
		/// </summary>
		private const int MESSAGE_BATCH_SIZE = 100;

		///<summary> Constructor.</summary>
        public ImportTask( TaskDesc desc, TaskContext context, ITaskStatus status )
            : base( desc, context, status )
        {
            
        }

	    /// <summary>
	    /// Returns Success only when the scan reports Finished. It returns Pending for any other
	    /// scan state, and Failed when no provider is found or any exception escapes.
	    /// </summary>
	    public override TaskStatus.CompletionStatus Run()
	    {
            var components = Context.Components;
            var syncComponent = components.synchronizationComponent;
            var providerMgr = syncComponent.ProviderManager;

            // Runs before the provider lookup, so it happens on every run, including runs that
            // then fail.
            MessageFinder.ReduceCacheDatabaseSize();

            try
            {
                // Establish a connection to proper provider
                using (var mailScan = (IMailScanProvider)providerMgr.GetProvider( Parameters.MailScanProviderID ))
                {
                    // A null provider is handled here. A provider of the wrong type throws
                    // InvalidCastException from the cast instead, and the outer catch turns that
                    // into Failed.
                    if (mailScan == null)
                    {
                        m_logger.Error( "Could not retrieve Mail Scan Provider for the task" );
                        // This early return skips DumpStats, so the gathered statistics are
                        // neither audited nor cleared.
                        return TaskStatus.CompletionStatus.Failed;
                    }

                    // Start/continue/restart the import 
                    object config = GetSessionConfig();
                    using (var session = mailScan.StartMailScan( config ))
                    {
                        SetMailServerAttribute( session );

                        // Status already holding state means an earlier run left saved progress.
                        // Both the {1:T} and {1:d} placeholders format the same timestamp, as a
                        // long time and a short date.
                        m_audit.Info( string.Format( "{0} import at {1:T} on {1:d}",
                            (Status.HasState() ? "Continuing" : "Starting"),
                            DateTime.Now ) );

                        // Must run before ScanMail so that the session resumes from the saved
                        // position and RetryCount is restored.
                        LoadState( session );
                        ScanState scanState = ScanMail( session, MESSAGE_BATCH_SIZE );

                        if (scanState == ScanState.Finished)
                        {
                            // DumpStats also clears the task statistics, so the next import starts
                            // counting from zero.
                            DumpStats( MailScanStatus.Completed );
                            return TaskStatus.CompletionStatus.Success;
                        }

                        // Keep the task in the executing state so it will resume
                        return TaskStatus.CompletionStatus.Pending;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the statistics are dumped with Failure status and then cleared.
                m_logger.Error( "ImportTask.Run failed.", ex );
                DumpStats( MailScanStatus.Failure );
                return TaskStatus.CompletionStatus.Failed;
            }
        }

	    /// <summary>
	    /// Writes a debug audit line for each closed mailbox: the text is "all" when scanType is
	    /// AllItems and "modified" otherwise, followed by the date range and the result of
	    /// FormatStats.
	    /// </summary>
	    protected override void OnMailboxClosed( MailScanUser user, MailScanType scanType, Range<DateTime> dateRange, ScanState scanState )
	    {
            m_audit.DebugFormat(
		        "Import of {0} messages from {1} to {2} for user {3} {4}", 
		            scanType == MailScanType.AllItems? "all" : "modified"
		            , dateRange.Minimum
                    , dateRange.Maximum
                    , user.SystemId, FormatStats( scanState, CurrentStats ), CurrentStats );
	    }

	    /// <summary>
	    /// The cached statuses are read by index i alongside messages, so the lookup must return
	    /// exactly one status per message, in the same order. A message whose hash fails is counted
	    /// as one error and left out of both groups, so it is never sent.
	    /// </summary>
	    protected override void ProcessBatch( IMailScanSession<MailScanItem> session, MailScanUser user, List<MailScanItem> messages )
		{
			try
			{
				// Counts every message in the batch, including those that later fail.
				CurrentStats.MessagesVisited += messages.Count;
				var cachedStatuses = MessageFinder.FindStatusByUniqueIDs( GetUniqueIDs( messages ) );

				// Each group keeps three lists that are filled together, so index i in the
				// constraints, the items and the cached statuses always refers to the same
				// message. SendMessages depends on this.
				var unknownMessages = new List<MessageMatchConstraints>(messages.Count);
                var unknownMessageItems = new List<MailScanItem>(messages.Count);
                IList<MessageImportStatus> unknownCachedStatuses = new List<MessageImportStatus>(messages.Count);

                var knownMessages = new List<MessageMatchConstraints>(messages.Count);
                var knownMessageItems = new List<MailScanItem>(messages.Count);
                IList<MessageImportStatus> knownCachedStatuses = new List<MessageImportStatus>(messages.Count);


                for ( int i=0; i < messages.Count; i++ )
				{
					MailScanItem item = messages[i];
				    IMailMessage msg = item.Message;

					try
					{
                        m_logger.Debug(string.Format("{0}: cached status {1}", MsgInfo(msg), cachedStatuses[i]));
                        MessageHashCriteria hashCriteria;

						// Example: a message whose cached status makes NeedToImport true gets a
						// full CalculateHash and goes to the StoreAlways group. Any other message
						// gets a keys-only hash and goes to the StoreUpdateOnly group.
						if (NeedToImport( cachedStatuses[i]))
                        {
                            // Compute hash of what needs to be sent over the web services.
                            hashCriteria = msg.CalculateHash();

                            unknownMessages.Add( CreateMessageConstraints( item, hashCriteria ) );
                            unknownMessageItems.Add(item);
						    unknownCachedStatuses.Add( cachedStatuses[i] );
						}
						else
						{
                            // When the message has send be sent, but its still unknown what needs to be there, 
                            //  don't compute the entire hash, pass an altered hashCriteria object where all the necessary
                            //  data members haven't been filled in.
						    hashCriteria = new ImportableMessageHashCriteria();
						    // Only the key fields are filled in, which is enough for the data
						    // center to identify a message that was already sent.
						    msg.AddKeysToHash( hashCriteria );

                            knownMessages.Add(CreateMessageConstraints(item, hashCriteria));
                            knownMessageItems.Add(item);
                            knownCachedStatuses.Add(cachedStatuses[i]);
						}

						m_logger.Debug( "Hash is " + hashCriteria );
					}
					catch ( Exception ex )
					{
						m_logger.Error( string.Format( "Failed to compute hash for message {0}. Continuing with next message.", MsgInfo( msg ) ), ex );
						CurrentStats.Errors += 1;
					}
				}

                // The two groups are resolved in two separate service calls. An empty group makes
                // no call at all.
                SendMessages(unknownCachedStatuses, unknownMessages, unknownMessageItems, MessageStoreMatches.StoreAlways);
                SendMessages(knownCachedStatuses, knownMessages, knownMessageItems, MessageStoreMatches.StoreUpdateOnly);
			}
			catch ( Exception ex )
			{
				m_logger.Error( "Unexpected error importing messages, skipping current batch", ex );
				// The whole batch count is added to Errors, whatever part of the batch had already
				// been handled when the exception was raised.
				CurrentStats.Errors += messages.Count;
			}
		}

	    /// <summary>
	    /// All three lists must be the same length and in the same order. Each message the data
	    /// center still needs is copied to the VaultBox, and each copy or re-check failure is
	    /// counted in CurrentStats.Errors without stopping the loop.
	    /// </summary>
	    private void SendMessages(IList<MessageImportStatus> messageBatchStatus, List<MessageMatchConstraints> messageConstraintsBatch, List<MailScanItem> messageBatch, MessageStoreMatches storeMatches)
	    {
	        if (m_logger.IsDebugEnabled)
	        {
	            m_logger.Debug("Sending Information to the data center: code " + storeMatches);
	        }

	        // An empty group returns here without contacting the data center.
	        if (messageConstraintsBatch.Count < 1)
	        {
	            m_logger.Debug("No Information send to the data center");
                return;
	        }

            MessageMatchResponse[] unknownResults = null;

            // Any exception leaves unknownResults null. Every message in the group then gets
            // MessageImportStatus.Error before the NeedToImport check.
            try
            {
                unknownResults = MessageFinder.ResolveMessages( messageConstraintsBatch, VaultBoxInfo, MessageSource.Import, storeMatches );
            }
            catch
            {
                // ignore result
            }

            for ( int i = 0; i < messageBatch.Count; i++ )
            {
                MailScanItem item = messageBatch[i];
                IMailMessage msg = item.Message;

                MessageImportStatus result;

                if (unknownResults == null)
                {
                    result = MessageImportStatus.Error;
                }
                else
                {
                    // Relies on the response array having the same length and order as the
                    // constraints sent.
                    result = unknownResults[i].MatchStatusGet();
                }

                m_logger.Debug(string.Format("{0}: resolve status {1}", MsgInfo(msg), result));

                if ( NeedToImport( result ) )
                {
                    // If we thought the message had been sent before, re-check to make sure that it was really sent.
                    if ( !NeedToImport( messageBatchStatus[i] ) )
                    {
                        m_logger.Debug( string.Format( "The message {0} was not found in the data center, but the local cache says it was sent. Re-checking message.", MsgInfo( msg ) ) );

                        try
                        {
                            result = ResolveSingleMessage( item );

                            m_logger.Debug( string.Format( "{0}: re-resolve status {1}", MsgInfo( msg ), result ) );
                        }
                        catch ( Exception ex )
                        {
                            m_logger.Error( string.Format( "Failed to compute hashes for message {0}. Continuing with next message.", MsgInfo( msg ) ), ex );
                            CurrentStats.Errors += 1;
                            // A failed re-check counts one error and skips the copy for this
                            // message.
                            continue;
                        }

                        // If the message is remotely known, don't bother sending it to the vault box.
                        if ( !NeedToImport( result ) )
                        {
                            continue;
                        }
                    }

                    // A new replication message is created and disposed for each item.
                    // MessagesImported grows only when ProcessMessage returns without throwing.
                    using ( var replMessage = new HarvesterReplicationMessage( item, VaultBoxInfo, MailServerAttribute ) )
                    {
                        try
                        {
                            replMessage.ProcessMessage( StoreDriverParms );
                            CurrentStats.MessagesImported += 1;
                        }
                        catch ( Exception ex )
                        {
                            m_logger.Error( string.Format( "Failed to copy message {0} to the VaultBox. Continuing with next message.", MsgInfo( msg ) ), ex );
                            CurrentStats.Errors += 1;
                        }
                    }
                }
            }
        }

	    /// <summary>
	    /// CalculateHash runs outside the try block, so hashing errors reach the caller, where they
	    /// are counted as errors. Errors from resolution are logged and returned as
	    /// MessageImportStatus.Error.
	    /// </summary>
	    private MessageImportStatus ResolveSingleMessage( MailScanItem item )
	    {
	        IMailMessage msg = item.Message;
	        MessageHashCriteria hashCriteria = msg.CalculateHash();

	        try
			{
                var constraints = CreateMessageConstraints( item, hashCriteria );
                MessageMatchConstraints[] constraintBatch = { constraints };
				// Always uses StoreAlways, whatever mode the original group used.
				MessageMatchResponse[] results = MessageFinder.ResolveMessages(constraintBatch, VaultBoxInfo, MessageSource.Import, MessageStoreMatches.StoreAlways);

				// Only one constraint is sent, so only the first response is read.
				return results[0].MatchStatusGet();
			}
			catch ( Exception ex )
			{
				m_logger.Debug( string.Format( "Error re-resolving {0}. Resending message.", MsgInfo( msg ) ), ex );
				return MessageImportStatus.Error;
			}
		}

		#region Serialization of Session State

		/// <summary>
		/// Returns null when no parameters are set. The value is passed unchanged to StartMailScan.
		/// </summary>
		private object GetSessionConfig()
		{
			object result = null;

			if ( Parameters != null )
				result = Parameters.MailScanSessionConfig;

			return result;
		}

		/// <summary>
		/// Restores state only when the saved state is an ImportTaskState. Any other saved type
		/// fails the as-cast and is ignored. A null ScanSessionState keeps the retry count but
		/// leaves the session at its default start.
		/// </summary>
		private void LoadState( IMailScanSession<MailScanItem> session )
		{
			if ( Status.HasState() )
			{
				// Get the previous state and configure the Mail Session	//
				ImportTaskState state = Status.GetState() as ImportTaskState;
				if ( state != null )
				{
					RetryCount = state.RetryCount;
					if ( state.ScanSessionState != null )
					{
						session.LoadSessionState( state.ScanSessionState );
					}
				}
			}
		}

		/// <summary>
		/// Pairs with LoadState: the scan position and the current RetryCount are saved together,
		/// so a resumed run restores both.
		/// </summary>
		protected override void SaveState( IMailScanSessionState scanState )
		{
			Status.SetState( new ImportTaskState( scanState, RetryCount ) );
		}

		/// <summary>
		/// Example: with 5 mailboxes where 3 are Completed, 1 is in another state and 1 is
		/// NotStarted, processed is 4, succeeded is 3 and failed is 5 − 3 = 2. Mailboxes that were
		/// never started therefore count as failed.
		/// </summary>
		private void DumpStats( MailScanStatus status )
		{
			IList<ImportStats> scanStats = GetTaskStats();
			int totalMailboxes = scanStats.Count;

			var processed = 0;
			var successes = 0;
			var totals = new ImportStats();
			Algorithms.ForEach( scanStats, s =>
			{
				if (s.Status == MailScanStatus.Completed)
				{
					successes++;
					processed++;
				}
				else if (s.Status != MailScanStatus.NotStarted)
				{
					processed++;
				}

				totals.Add( s );
			} );


            m_audit.Info( string.Format( "Import {0} at {1:T} on {1:d}"
                , MailScanStats.InterpretScanStatus( status )
                , DateTime.Now ) );

			m_audit.Info(
				string.Format( "Processed {0:N0} of {1:N0} mailboxes: {2:N0} succeeded, {3:N0} failed: {4:counts}"
					, processed
					, totalMailboxes
					, successes
					, totalMailboxes - successes
					, totals
				) );

			// Writes a CSV-style header and then one row per mailbox. The name is wrapped in
			// quotes, but quotes inside the name are not escaped.
			m_audit.Info( "User,Status,Messages Examined,Messages Imported,Errors" );

			foreach (var userStats in scanStats)
			{
				m_audit.Info( string.Format( "\"{0}\",{1},{2},{3},{4}",  userStats.Name, userStats.Status, userStats.MessagesVisited, userStats.MessagesImported, userStats.Errors ) );
			}

		    m_audit.Info( "----------------------------------------------" );

			// Clears the statistics only after they have been written, so each audit report covers
			// exactly the mailboxes gathered since the last clear.
			ClearTaskStats();
		}

		#endregion
	}

	/// <summary> Task parameters and saved state for SyncImport tasks. </summary>
	[ Serializable ]
	public class ImportTaskParameters : HarvesterTaskParameters
	{
		/// <summary>
		/// The setter rejects null, and the field starts as an empty string, so the property never
		/// returns null.
		/// </summary>
		public string ImportSystemType
		{
			get { return m_importSystemType; }
			set
			{
				if ( value == null ) throw new ArgumentNullException( "value" );
				m_importSystemType = value;
			}
		}
		private string m_importSystemType = string.Empty;
		/// <summary>
		/// The attribute names the MailScanSessionConfigType string property that goes with this
		/// untyped config value.
		/// </summary>
		[SerializerTypeProvider( "MailScanSessionConfigType" )]
		public object MailScanSessionConfig
		{
			get { return m_mailScanSessionConfig; }
			set { m_mailScanSessionConfig = value; }
		}
		private object m_mailScanSessionConfig = null;
		public string MailScanSessionConfigType
		{
			get { return m_mailScanSessionConfigType; }
			set
			{
				if ( value == null ) throw new ArgumentNullException( "value" );
				m_mailScanSessionConfigType = value;
			}
		}
		/// <summary>
		/// Starts as null, but once a value is assigned the setter never lets it become null again.
		/// </summary>
		private string m_mailScanSessionConfigType = null;
	}

	/// <summary>
	/// Holds a scan position for ManualRetentionTask: the current id, the count of partial scans,
	/// the last scan time and a flag that forces a full folder scan, on top of the base scan state
	/// and retry count.
	/// </summary>
	[Serializable]
	public class ManualRetentionTaskState : MailScanTaskState
	{
		public ManualRetentionTaskState( int currentId, int partialScanCount, DateTime lastScanTime, IMailScanSessionState scanState, int retryCount, bool forceFull )
			: base( scanState, retryCount )
		{
			m_currentId = currentId;
			m_partialScanCount = partialScanCount;
			m_lastScanTime = lastScanTime;
			m_forceFull = forceFull;
		}

		/// <summary>
		/// A fresh state: no scan session state, zero retries, CurrentId set to
		/// ManualRetentionTask.CURRENT_ID_NULL and LastScanTime set to DateTime.MinValue.
		/// </summary>
		public ManualRetentionTaskState()
			: base( null, 0 )
		{
			m_currentId = ManualRetentionTask.CURRENT_ID_NULL;
		}

		public int CurrentId
		{
			get { return m_currentId; }
			set { m_currentId = value; }
		}
		private int m_currentId;

		public int PartialScanCount
		{
			get { return m_partialScanCount; }
			set { m_partialScanCount = value; }
		}
		private int m_partialScanCount;

		public DateTime LastScanTime
		{
			get { return m_lastScanTime; }
			set { m_lastScanTime = value; }
		}
		private DateTime m_lastScanTime = DateTime.MinValue;

		public bool ForceFullFolderScan
		{
			get { return m_forceFull; }
			set { m_forceFull = value; }
		}
		private bool m_forceFull;

		/// <summary>
		/// Copies every field. The scan session state is copied through the base
		/// CloneScanSessionState rather than shared.
		/// </summary>
		public override object Clone()
		{
			return new ManualRetentionTaskState(
				CurrentId, PartialScanCount, LastScanTime, CloneScanSessionState(), RetryCount, ForceFullFolderScan );
		}
	}
}
