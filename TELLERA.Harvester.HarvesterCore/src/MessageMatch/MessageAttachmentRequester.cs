/*
 * Downloads message attachments over HTTP and saves each one to a temporary file. Each
 * MessageAttachmentIdentifier adds an "&keys=storage_partition_hash" fragment, and the requester
 * joins the fragments into one URL with the server authority and registration key. The response is
 * read as repeated records. Each record is a header line "Part <messageId> <hash> <size>" ending
 * in a line feed, followed by exactly size bytes of content and one more line feed. Each body is
 * written to a temp file while it is MD5-hashed, and the file is kept only if both the size and
 * the base64 hash match. The caller receives a map from hash to temp file path, or null after
 * deleting every file on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

using log4net;

using HttpUtility = System.Web.HttpUtility;

using TELLERA.Components.Logging;
using TELLERA.Components.IO;

namespace TELLERA.Harvester.HarvesterCore.MessageMatch
{
	/// <summary>
	/// 	Identifies a message attachment to be retrieved from the VBService.
	/// </summary>
	public class MessageAttachmentIdentifier
	{
		public MessageAttachmentIdentifier( int partitionId, long storageId, string hash )
		{
			m_partitionId = partitionId;
			m_storageId = storageId;
			m_hash = hash;
		}

	    public int PartitionId
	    {
	        get { return m_partitionId; }
	    }

	    public long StorageId
	    {
	        get { return m_storageId; }
	    }

	    public string Hash
	    {
	        get { return m_hash; }
	    }

	    public string RequesterString
	    {
	        // Example: storage 42, partition 7 and hash "a+b=" give "&keys=42_7_a%2bb%3d", because
	        // UrlEncode escapes the '+' and '=' characters of a base64 hash.
	        get { return string.Format( REQUEST_FORMAT, m_storageId, m_partitionId, HttpUtility.UrlEncode( m_hash ) ); }
	    }

	    private static readonly string REQUEST_FORMAT = "&keys={0}_{1}_{2}"; 

		private int m_partitionId;
		private long m_storageId;
		private string m_hash;
	}

	/// <summary>
	/// 	An object that encloses the details of retrieving one or more message attachments from the VBService.
	/// </summary>
	public class MessageAttachmentRequester
	{
		/// <summary>
		/// 900000 milliseconds, which is 15 minutes.
		/// </summary>
		private const int DEFAULT_TIMEOUT = 900000;

		public MessageAttachmentRequester( string serverAuthority, string registrationKey )
		{
			m_serverAuthority = serverAuthority;
			m_registrationKey = registrationKey;
		}

	    /// <summary>
	    /// Returns the live list, so callers add identifiers to it before calling
	    /// RequestAttachmentFiles.
	    /// </summary>
	    public ICollection<MessageAttachmentIdentifier> AttachmentIds
	    {
	        get { return m_attachmentIds; }
	    }

        public string RequesterString
        {
            get { return FormatRequest( m_registrationKey ); }
        }

        private string LoggableRequesterString
        {
            // Same URL as RequesterString, but with "***" in place of the registration key, so log
            // lines do not carry the key.
            get { return FormatRequest( "***" ); }
        }

        private string FormatRequest( string registrationKey )
        {
            var builder = new StringBuilder();
            // The fragments follow the collection's order. An empty collection gives a URL with no
            // keys parameter.
            foreach ( MessageAttachmentIdentifier attachmentId in AttachmentIds )
            {
                builder.Append( attachmentId.RequesterString );
            }
            return string.Format( REQUEST_FORMAT, m_serverAuthority, registrationKey, builder.ToString() );
        }

		/// <summary>
		/// 	Request the files for the attachments named in the Attachments collection.
		/// </summary>
		/// <param name="messageId">
		/// 	The ID of the message for which attachments are to be retrieved, if known;
		/// 	otherwise, -1 indicating that the message ID isn't known.
		/// </param>
		/// <returns>
		/// 	The attachment files retrieved from the VBService, or <c>null</c> if retrieval
		/// 	failed.
		/// </returns>
		public Dictionary<string, string> RequestAttachmentFiles( long messageId )
		{
			var attachmentFiles = new Dictionary<string, string>();

			try
			{
				var request = (HttpWebRequest)WebRequest.Create( this.RequesterString );
				request.Timeout = DEFAULT_TIMEOUT;

				using ( var response = (HttpWebResponse)request.GetResponse() )
				{
					// GetResponse already throws for many error statuses. This check also turns
					// any other non-OK status into an exception, which the catch below handles.
					if ( response.StatusCode != HttpStatusCode.OK )
					{
						throw new ApplicationException( response.StatusDescription );
					}

					Stream responseStream = response.GetResponseStream();
					ExtractAttachments( attachmentFiles, messageId, responseStream );
				}
			}
			catch ( Exception ex )
			{
				// Files saved before the failure are deleted here. A file whose own copy failed is
				// deleted inside ExtractAttachments.
				m_logger.Error( "Error while downloading attachments: " + this.LoggableRequesterString, ex );

				// Clean up any files that were downloaded.
				foreach ( string file in attachmentFiles.Values )
				{
					File.Delete( file );
				}

				return null;
			}

			return attachmentFiles;
		}

		/// <summary>
		/// The stream must be positioned at a header. The loop ends when ReadAttachmentHeader
		/// returns null, which happens at end of stream and also for any line not in the expected
		/// form, so a malformed header ends the extraction without an error.
		/// </summary>
		public void ExtractAttachments( Dictionary<string, String> attachmentFiles, long messageId, Stream responseStream )
		{
			AttachmentHeaderInfo headerInfo;
			var streamCopier = new StreamCopier();

			// NOTE: It's *very* important to avoid use of methods on StreamReader and any other
			// buffering classes.

			while ( ( headerInfo = ReadAttachmentHeader( responseStream ) ) != null )
			{
				// A messageId of -1 turns off the check that every record belongs to the expected
				// message.
				if ( messageId != -1 && messageId != headerInfo.MessageId )
				{
					string message = string.Format( "Expected data for messageid {0} but recieved messageid {1}.", messageId, headerInfo.MessageId );
					m_logger.Error( message );
					throw new ApplicationException( message );
				}
                                
				// GetTempFileName creates an empty file, and FileMode.Create then truncates and
				// reopens it for writing.
				string tempFile = Path.GetTempFileName();
				try
				{
					using ( FileStream fileStream = File.Open( tempFile, FileMode.Create, FileAccess.Write, FileShare.Read ) )
					{
						long bytesCopied;
						var hash = new MD5CryptoServiceProvider();

						// If fewer bytes than AttSize are copied, the record was cut short, and an
						// exception is thrown before the hash is checked.
						if ( ( bytesCopied = streamCopier.CopyAndHash( responseStream, fileStream, headerInfo.AttSize, hash ) ) != headerInfo.AttSize )
						{
							string message = string.Format( "Attachment {0} was not of expected size {1}. Size was {2}.", headerInfo.AttHash, headerInfo.AttSize, bytesCopied );
							m_logger.Error( message );
							throw new ApplicationException( message );
						}

						// The MD5 digest is base64-encoded and compared exactly, including case,
						// with the hash text from the header.
						string computedHash = Convert.ToBase64String( hash.Hash );
						if ( computedHash != headerInfo.AttHash )
						{
							string message = string.Format( "Attachment {0} hash did not match received content hash {1}.", headerInfo.AttHash, computedHash );
							m_logger.Error( message );
							throw new ApplicationException( message );
						}
					}
				}
				catch
				{
					// The temp file is not yet in the dictionary, so it has to be deleted here
					// before the exception is rethrown.
					File.Delete( tempFile );
					throw;
				}

				// Keyed by the header hash. A second record with the same hash makes Add throw
				// ArgumentException.
				attachmentFiles.Add( headerInfo.AttHash, tempFile );

				// Each body must be followed by exactly one line feed. Anything else means the
				// stream is out of step with the record layout.
				if ( responseStream.ReadByte() != LINE_FEED )
				{
					string message = string.Format( "Unexpected character in response to request {0}", this.LoggableRequesterString );
					m_logger.Error( message );
					throw new ApplicationException( message );
				}
			}
		}

		/// <summary>
		/// Reads one byte at a time, turning each byte directly into a char. Example: "Part 12 abc=
		/// 300" gives MessageId 12, AttHash "abc=" and AttSize 300. Reaching end of stream before a
		/// line feed returns null and drops the partial line. A non-numeric id or size makes
		/// long.Parse throw FormatException.
		/// </summary>
		private AttachmentHeaderInfo ReadAttachmentHeader( Stream stream )
		{
			var builder = new StringBuilder();
			// NOTE: this method intentionally doesn't use StreamReader since that would potentially
			// consume beyond the end of the header by buffering attachment content.
			int c;
			while ( ( c = stream.ReadByte() ) != LINE_FEED )
			{
				if ( c == -1 ) return null;
				builder.Append( (char)c );
			}

			// Splits on single spaces, so doubled spaces create empty parts and the line fails the
			// length check.
			string[] parts = builder.ToString().Split( ' ' );

			if ( parts.Length != 4 || parts[0] != "Part" )
				return null;

			return new AttachmentHeaderInfo(
				long.Parse( parts[1] ),
				parts[2],
				long.Parse( parts[3] ) );
		}

		private static readonly string REQUEST_FORMAT = "{0}/wfe/retrieveAttachmentInternal.do?registrationKey={1}{2}";

		private class AttachmentHeaderInfo
		{
			public long MessageId;
			public string AttHash;
			public long AttSize;

			public AttachmentHeaderInfo( long messageId, string attHash, long attSize )
			{
				MessageId = messageId;
				AttHash = attHash;
				AttSize = attSize;
			}
		}

		private string m_serverAuthority;
		private string m_registrationKey;

		private ILog m_logger = LogManager.GetLogger(typeof(MessageAttachmentRequester));
        private ICollection<MessageAttachmentIdentifier> m_attachmentIds = new List<MessageAttachmentIdentifier>();


		/// <summary>
		/// The byte value of the ASCII line feed character '\n'.
		/// </summary>
		private int LINE_FEED = 10;
	}
}
