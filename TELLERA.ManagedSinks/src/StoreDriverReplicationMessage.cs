/*
 * Wraps a mail message from the store driver as a ReplicationMessage, giving the replication base
 * class its sender, From address, subject, recipients, dates and raw content. Address, subject and
 * ID values come from the wrapped Message and are unfolded. The Date, webmail-originated and
 * journal-report headers are parsed from the message stream on first use and cached in m_headers.
 * Recipients carrying the __m1at__ or __m1from__ markers become replication principals with a
 * rebuilt address. Vault box lookups and diagnostics go to the owning TELLERAStoreDriver, and
 * disposal writes the outcome back to the message before releasing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Exchange.Transport.EventInterop;
using Microsoft.Exchange.Transport.EventWrappers;

using log4net;

using TELLERA.Components.Replication;
using TELLERA.Components.Valdera;
using TELLERA.Components.Utils;
using CUST_CAPTURE_MODE = TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE;
using TELLERA.Utils.Mail;

namespace TELLERA.ManagedSinks
{
    public class StoreDriverReplicationMessage : ReplicationMessage
    {        
        /// <summary>
        /// Returned as-is by GetSourceName and GetExtractorName.
        /// </summary>
        private const string MailSourceName = "IISSmtpDriver";
        private const string MailExtractorName = "VaultBox";

        /// <summary>
        /// Markers inside a recipient's local part; CreateReplicationPrincipal rebuilds the address
        /// around them, passing false for the at marker and true for the from marker.
        /// </summary>
        private const string REPLICATION_REPLACEMENT_AT = "__m1at__";
        private const string REPLICATION_REPLACEMENT_FROM = "__m1from__";

        /// <summary>
        /// Buffer size for every StreamReader opened over the message content.
        /// </summary>
        private const int MESSAGE_BUFFER_SIZE = 2048;

        private const string HEADER_CONTENT_IDENTIFIER = "Content-Identifier";
        /// <summary>
        /// Second spelling of the content-identifier header name; IsJournalReportMessage reads both
        /// and accepts either.
        /// </summary>
        private const string HEADER_CONTENT_IDENTIFER = "Content-Identifer";
        private const string MICROSOFT_EXCH2003_JOURNAL_REPORT_CONTENT_IDENTIFIER_VALUE = "ExJournalReport";        

        private const string MICROSOFT_EXCH2007_JOURNAL_REPORT_HEADER = "X-MS-Journal-Report";

        private const string HEADER_TELLERA_ORIGINATED = "x-tellera-webmail-originated";
        private const string HEADER_TELLERA_KEEP_SENDER = "x-tellera-svb-keepsender";

        private const string HEADER_DATE = "date";

        /// <summary>
        /// Declared with new, so it hides the inherited m_logger; it is named after the
        /// ReplicationMessage type.
        /// </summary>
        private static new readonly ILog m_logger = LogManager.GetLogger(typeof(ReplicationMessage));

        /// <summary>
        /// Header names that ParseHeaders keeps; headers not listed here are not stored in
        /// m_headers.
        /// </summary>
        private static readonly IDictionary s_interestedHeaderNames;

        private Message m_msg;
        private string m_connectionAddress;

        private bool m_processedSuccessfully = false;
        private IDictionary m_headers;
        private TELLERAStoreDriver m_storeDriver;
        private bool m_isDisposed = false;

        static StoreDriverReplicationMessage()
        {
            // Case-insensitive invariant comparer, so "Date" and "date" find the same entry; each
            // key maps to itself.
            s_interestedHeaderNames = new ListDictionary(CaseInsensitiveComparer.DefaultInvariant);
            s_interestedHeaderNames[HEADER_TELLERA_ORIGINATED] = HEADER_TELLERA_ORIGINATED;
            s_interestedHeaderNames[HEADER_TELLERA_KEEP_SENDER] = HEADER_TELLERA_KEEP_SENDER;
            s_interestedHeaderNames[HEADER_DATE] = HEADER_DATE;
            s_interestedHeaderNames[MICROSOFT_EXCH2007_JOURNAL_REPORT_HEADER] = MICROSOFT_EXCH2007_JOURNAL_REPORT_HEADER;
        }

        /// <summary>
        /// The raw MailMsg is wrapped in a Message; the capture mode later decides
        /// IsJournalReportMessage before any header is read.
        /// </summary>
        public StoreDriverReplicationMessage(MailMsg msg, TELLERAStoreDriver storeDriver, CUST_CAPTURE_MODE customerCaptureMode)
        {
            m_msg = new Message(msg);
            m_storeDriver = storeDriver;
            CustomerCaptureMode = customerCaptureMode;
        }

        private CUST_CAPTURE_MODE CustomerCaptureMode { get; set; }

        /// <summary>
        /// Must be set before disposal, since Dispose uses it to choose between delivered and retry
        /// status.
        /// </summary>
        public bool ProcessedSuccessfully
        {
            get
            {
                return m_processedSuccessfully;
            }
            set
            {
                m_processedSuccessfully = value;
            }
        }

        public string ConnectionAddress
        {
            get
            {
                // A null result is not cached as a value, so a missing property is looked up again
                // on each get.
                if ( m_connectionAddress == null )
                {
                    // Reads property id 4105 as a null-terminated string.
                    m_connectionAddress = GetStringA( 4105u );                    
                }

                return m_connectionAddress;
            }
        }

        /// <summary>
        /// True when the webmail-originated header is present, whatever its value; the first call
        /// parses and caches the headers.
        /// </summary>
        private bool IsTELLERAOriginated
        {
            get
            {
                ParseHeaders();
                return m_headers.Contains( HEADER_TELLERA_ORIGINATED );
            }
        }

        public override DateTime OriginalArrivalTime
        {
            get
            {
                // If GetOriginalArrivalTime fails it returns local current time, which is then
                // converted to UTC as well.
                return GetOriginalArrivalTime().ToUniversalTime();
            }
        }

        public override DateTime SentDate
        {
            get
            {
                ParseHeaders();
                // A message without a Date header passes null to ParseDate.
                return Rfc822HeaderParser.ParseDate( (string)m_headers[HEADER_DATE] );
            }
        }

        public override string EnvelopeSender
        {
            get
            {
                m_logger.Debug( "Rfc822 Sender smtp address: " + m_msg.SenderAddressSMTP );                                

                return Rfc822HeaderParser.UnfoldHeaderValue( m_msg.SenderAddressSMTP );
            }
        }

        public override string HeaderSender
        {
            get
            {
                m_logger.Debug( "Rfc822 From smtp address: " + m_msg.Rfc822FromAddress );

                return Rfc822HeaderParser.UnfoldHeaderValue( m_msg.Rfc822FromAddress );
            }
        }

        /// <summary>
        /// Yields lazily and walks m_msg.Recips again on each enumeration; recipients with no
        /// marker yield null from CreateReplicationPrincipal, so callers can see null entries.
        /// </summary>
        public override IEnumerable<ReplicationPrincipal> ReplicationPrincipals
        {
            get
            {
                foreach ( Recip recip in m_msg.Recips )
                {
                    m_logger.Debug( "CreateReplicationPrincipal-Rfc822 recipient smtp address: " + recip.SMTPAddress );

                    yield return CreateReplicationPrincipal( Rfc822HeaderParser.UnfoldHeaderValue( recip.SMTPAddress ) );
                }
            }
        }

        public override IEnumerable<string> Recipients
        {
            get 
            {
                foreach ( Recip recip in m_msg.Recips )
                {
                    m_logger.Debug( "Rfc822 recipient smtp address: " + recip.SMTPAddress );

                    yield return Rfc822HeaderParser.UnfoldHeaderValue(recip.SMTPAddress);
                }
            }
        }

        /// <summary>
        /// The at marker is checked first, so an address holding both markers is treated as an at
        /// address; the original address is kept next to the normalized one.
        /// </summary>
        private ReplicationPrincipal CreateReplicationPrincipal( string recipient )
        {            
            m_logger.Debug( "Going to normalize recipient: " + recipient );

            int index = recipient.IndexOf( REPLICATION_REPLACEMENT_AT );

            if ( index >= 0  )
            {
                string normalizedRecipient = NormalizeRecipient( recipient, index, REPLICATION_REPLACEMENT_AT );
                
                m_logger.Debug( "Normalized at recipient: " + normalizedRecipient );

                return new ReplicationPrincipal( normalizedRecipient, recipient, normalizedRecipient, false );
            }

            index = recipient.IndexOf( REPLICATION_REPLACEMENT_FROM );

            if ( index >= 0  )
            {
                string normalizedRecipient = NormalizeRecipient( recipient, index, REPLICATION_REPLACEMENT_FROM );
                
                m_logger.Debug( "Normalized from recipient: " + normalizedRecipient );

                return new ReplicationPrincipal( normalizedRecipient, recipient, normalizedRecipient, true );
            }
            
            return null;
        }

        private string NormalizeRecipient( string emailAddress, int atPosition, string atStr )
        {
            StringBuilder recipientStr = new StringBuilder( emailAddress.Length );

            recipientStr.Append( emailAddress.Substring( 0, atPosition ) );
            int endPosition = emailAddress.IndexOf( '@', atPosition );
            recipientStr.Append( '@' );
            // recipientStr holds atPosition + 1 characters here, so the length reduces to
            // endPosition - (atPosition + atStr.Length): 21 - (2 + 8) = 11 in the example above.
            recipientStr.Append( emailAddress.Substring( atPosition + atStr.Length, endPosition - atStr.Length - recipientStr.Length + 1 ) );
            return recipientStr.ToString();
        }

        public int Size
        {
            get
            {
                // The uint content size is cast to int.
                return (int)m_msg.GetContentSize();
            }
        }        

        public override string Subject
        {
            get 
            {
                // Unfolded and then trimmed of surrounding whitespace.
                return Rfc822HeaderParser.UnfoldHeaderValue(m_msg.Rfc822MsgSubject).Trim();
            }
        }

        /// <summary>
        /// Returns null for a missing or zero-length property; otherwise decodes all but the last
        /// byte with the system default code page.
        /// </summary>
        private string GetStringA( uint dwPropertyId )
        {
            byte[] data = GetProperty( m_msg.MailMsg, dwPropertyId );

            if ( data == null || data.Length < 1 )
            {
                return null;
            }

            //  This is a null terminated ascii string, so ignore the null character
            return new string( Encoding.Default.GetChars( data, 0, data.Length - 1 ) );
        }

        /// <summary>
        /// Uses a two-call pattern: the first call with a zero length is expected to report
        /// insufficient buffer and set dwPropertyLength, then a buffer of that size is allocated
        /// and filled.
        /// </summary>
        private byte[] GetProperty( IMailMsgProperties mailMsgProperties, uint dwPropertyId )
        {
            IntPtr ppvData = IntPtr.Zero;

            try
            {
                IntPtr ppvDataIn = (IntPtr)1;
                uint dwPropertyLength = 0;

                int hr = 0;

                if ( mailMsgProperties != null ) 
                {
                    hr = mailMsgProperties.GetProperty( dwPropertyId, 0, ref dwPropertyLength, ppvDataIn );
                }

                // A missing property is not an error and yields null.
                if ( hr == Constants.MAILMSG_E_PROPNOTFOUND )
                {
                    return null;
                }

                // Any other result from the sizing call, success included, is treated as an error.
                if ( hr != Constants.HRFW32_ERROR_INSUFFICIENT_BUFFER )
                {
                    throw new COMException( "unexpected error from mailmsg", hr );
                }

                // Allocated from the COM task allocator; the finally block frees it even if the
                // second call or the copy throws.
                ppvData = Marshal.AllocCoTaskMem( (int)dwPropertyLength );

                if ( mailMsgProperties != null ) 
                {
                    hr = mailMsgProperties.GetProperty( dwPropertyId, dwPropertyLength, ref dwPropertyLength, ppvData );
                }

                // Only negative HRESULTs count as failure, so success codes other than zero are
                // accepted.
                if ( hr < 0 )
                {
                    throw new COMException( "unexpected error from mailmsg", hr );
                }

                // Sized from dwPropertyLength as updated by the second call, not the first.
                byte[] data = new byte[dwPropertyLength];
                Marshal.Copy( ppvData, data, 0, (int)dwPropertyLength );

                return data;
            }
            finally
            {
                if ( ppvData != IntPtr.Zero )
                {
                    Marshal.FreeCoTaskMem( ppvData );
                }
            }
        }

        /// <summary>
        /// Reads property id 4143, drops everything from "FILETIME" onward, turns "(UTC)" into
        /// "GMT" and parses the rest. Any failure, a missing property included, is logged and
        /// returns local current time.
        /// </summary>
        private DateTime GetOriginalArrivalTime()
        {
            string dateStr = null;
            try
            {
                dateStr = GetStringA( 4143u );
                string parsedDateStr = dateStr;

                int i = parsedDateStr.IndexOf( "FILETIME" );
                
                // i > 0, so a string that starts with "FILETIME" is parsed whole.
                if ( i > 0 )
                {
                    parsedDateStr = parsedDateStr.Substring( 0, i );
                }

                parsedDateStr = parsedDateStr.Replace("(UTC)", "GMT");

                return DateTime.Parse( parsedDateStr );
            }
            catch ( Exception ex )
            {
                m_logger.Debug( "Exception occurred parsing date '" + dateStr + "' for message " + base.ID, ex );                

                return DateTime.Now;
            }
        }

        /// <summary>
        /// Runs once per instance; later calls reuse m_headers. Content is read as ASCII with byte
        /// order mark detection off.
        /// </summary>
        private void ParseHeaders()
        {
            if ( m_headers == null )
            {
                using ( StreamReader reader = new StreamReader( new MessageStream( m_msg ), Encoding.ASCII, false, MESSAGE_BUFFER_SIZE ) )
                {
                    // size of stream reader is the buffer size
                    m_headers = Rfc822HeaderParser.ParseHeaders( reader, s_interestedHeaderNames );
                }
            }
        }

        /// <summary>
        /// m_isDisposed makes the status write happen once. On success the message gets NoError and
        /// every recipient RP_DELIVERED; otherwise RetryPersist and RP_DSN_NOTIFY_NEVER.
        /// </summary>
        protected override void Dispose( bool isDisposing )
        {
            if ( m_isDisposed )
            {
                return;
            }

            m_isDisposed = true;

            try
            {
                if ( m_processedSuccessfully )
                {
                    m_msg.MessageStatus = Message.MessageStatusEnum.NoError;

                    foreach ( Recip recip in m_msg.Recips )
                    {
                        recip.RecipientFlags = Recip.RP_DELIVERED;
                    }
                }
                else
                {
                    m_msg.MessageStatus = Message.MessageStatusEnum.RetryPersist;

                    foreach ( Recip recip in m_msg.Recips )
                    {
                        recip.RecipientFlags = Recip.RP_DSN_NOTIFY_NEVER;
                    }
                }
            }
            finally
            {
                // Inside finally so the message and base resources are released even if setting
                // status or flags throws.
                m_msg.Dispose();
                base.Dispose();
            }

            base.Dispose( isDisposing );
        }

        /// <summary>
        /// Both overloads pass through to the store driver.
        /// </summary>
        public override CustomerVaultBoxInformation GetCustomerVaultBoxInformation( string smtpAddress )
        {
            return m_storeDriver.GetCustomerVaultBoxInformation( smtpAddress );
        }

        public override CustomerVaultBoxInformation GetCustomerVaultBoxInformation()
        {
            return m_storeDriver.GetCustomerVaultBoxInformation();
        }
        protected override bool CanReplicateSender()
        {
            // Messages marked as webmail-originated are not replicated for their sender.
            if (IsTELLERAOriginated)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Capture mode HEADER always counts as a journal report and MESSAGE never does; any other
        /// mode inspects the headers.
        /// </summary>
        protected override bool IsJournalReportMessage()
        {
            if (CustomerCaptureMode == CUST_CAPTURE_MODE.HEADER)
            {
                return true;
            }
            else if (CustomerCaptureMode == CUST_CAPTURE_MODE.MESSAGE)
            {
                return false;
            }

            ParseHeaders();

            // The journal report header counts by presence alone.
            if (m_headers.Contains(MICROSOFT_EXCH2007_JOURNAL_REPORT_HEADER))
            {
                return true;
            }

            string contentIdentifier;
            string contentIdentifer;

            // A fresh stream over the message is opened for each header lookup.
            using (StreamReader reader = new StreamReader(new MessageStream(m_msg), Encoding.ASCII, false, MESSAGE_BUFFER_SIZE))
            {
                // size of stream reader is the buffer size
                contentIdentifier = Rfc822HeaderParser.GetHeaderValue(reader, HEADER_CONTENT_IDENTIFIER );
            }

            using (StreamReader reader = new StreamReader(new MessageStream(m_msg), Encoding.ASCII, false, MESSAGE_BUFFER_SIZE))
            {
                // Both spellings of the header name are accepted. Each value is read from its
                // own reader, one after the other.
                contentIdentifer = Rfc822HeaderParser.GetHeaderValue(reader, HEADER_CONTENT_IDENTIFER );
            }
          
            // Case-insensitive match against ExJournalReport on either spelling; a missing header
            // gives null, which never compares equal.
            return String.Compare( contentIdentifier, MICROSOFT_EXCH2003_JOURNAL_REPORT_CONTENT_IDENTIFIER_VALUE, StringComparison.CurrentCultureIgnoreCase ) == 0 
            || String.Compare( contentIdentifer, MICROSOFT_EXCH2003_JOURNAL_REPORT_CONTENT_IDENTIFIER_VALUE, StringComparison.CurrentCultureIgnoreCase ) == 0;
        }

        protected override void ReportDiagnosticMessage( CustomerVaultBoxInformation cvbi, string address, string msgTag )
        {
            m_storeDriver.ReportDiagnosticMessage(cvbi, address, msgTag);
        }

        protected override string SMTPID
        {
            get
            {
                return Rfc822HeaderParser.UnfoldHeaderValue( m_msg.Rfc822MsgId );
            }
        }

        /// <summary>
        /// Copies content in chunks at offsets 0, bufferSize, 2·bufferSize… below the total.
        /// Example: 5000 bytes with bufferSize 2048 reads at 0, 2048 and 4096. bufferSize must be
        /// non-zero or the offset never advances.
        /// </summary>
        protected override void WriteContentStream( Stream stream, uint bufferSize )
        {
            if ( stream == null )
            {
                throw new ArgumentNullException( "stream" ) ;
            }

            uint totalBytes = m_msg.GetContentSize();

            for ( uint i = 0; i < totalBytes; i += bufferSize )
            {
                byte[] buffer = m_msg.ReadContent( i, bufferSize );

                // Writes buffer.Length bytes, so a shorter last chunk is written at the length
                // returned.
                stream.Write( buffer, 0, buffer.Length );
            }
        }
        
        protected override string ReplicationFormat
        {
            get
            {
                return "primaryemail";
            }
        }

        public override string GetSourceName()
        {
            return MailSourceName;
        }

        public override string GetExtractorName()
        {
            return MailExtractorName;
        }

        public override string GetSourceVersion()
        {
            // Version reported for the running application.
            return ApplicationVersion.GetExecutionVersion();
        }
    }
}
