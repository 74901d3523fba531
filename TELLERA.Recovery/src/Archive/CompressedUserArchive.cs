using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using log4net;

namespace TELLERA.Recovery.Archive
{
	/// <summary>
	/// A user's archive (or one chunk of it) as downloaded: a zip holding each message as
	/// "&lt;folder&gt;/&lt;message file&gt;" (folders inbox, sent-items, drafts, trash; maildir file
	/// names, whose part after "2," holds the flags), the id of the user's next chunk in the entry
	/// "next-chunk" when more follow, and the entry "errors" when the archive was written with errors.
	/// </summary>
	public class CompressedUserArchive : IUserArchive
	{
		protected static readonly ILog s_logger = LogManager.GetLogger( typeof( CompressedUserArchive ) );

		private const string NEXT_CHUNK_ENTRY = "next-chunk";
		private const string ERRORS_ENTRY = "errors";

		private readonly string m_fileName;
		private readonly ZipArchive m_zip;
		private int m_extracted;

		protected RemoteArchiveImage Image { get; private set; }
		public int UserId { get; private set; }
		public string ChunkId { get; private set; }

		public CompressedUserArchive( int userId, string fileName, RemoteArchiveImage image ) : this( userId, null, fileName, image )
		{
		}

		public CompressedUserArchive( int userId, string chunkId, string fileName, RemoteArchiveImage image )
		{
			UserId = userId;
			ChunkId = chunkId;
			Image = image;
			m_fileName = fileName;
			try
			{
				m_zip = ZipFile.OpenRead( fileName );
			}
			catch ( Exception e )
			{
				s_logger.Error( "Unable to read the user archive " + fileName, e );
			}
		}

		public bool HasErrors
		{
			get { return m_zip == null || m_zip.GetEntry( ERRORS_ENTRY ) != null; }
		}

		public IList<string> GetMessages( string folderName )
		{
			List<string> messages = new List<string>();
			if ( m_zip != null )
			{
				foreach ( ZipArchiveEntry entry in m_zip.Entries )
				{
					if ( IsMessage( entry.FullName ) && entry.FullName.StartsWith( folderName + "/", StringComparison.OrdinalIgnoreCase ) )
						messages.Add( entry.FullName );
				}
			}
			return messages;
		}

		protected virtual bool IsMessage( string entryName )
		{
			return !entryName.EndsWith( "/" ) && entryName.IndexOf( '/' ) > 0;
		}

		public string ExtractMessage( string message )
		{
			string file = m_fileName + ".msg" + ( ++m_extracted );
			using ( Stream source = OpenMessage( m_zip.GetEntry( message ) ) )
			using ( FileStream target = File.Create( file ) )
			{
				source.CopyTo( target );
			}
			return file;
		}

		/// <summary>The message's MIME.</summary>
		protected virtual Stream OpenMessage( ZipArchiveEntry entry )
		{
			return entry.Open();
		}

		protected ZipArchiveEntry GetEntry( string name )
		{
			return m_zip.GetEntry( name );
		}

		public void RemoveExtractedMessage( string fileName )
		{
			File.Delete( fileName );
		}

		public string NextChunkId()
		{
			ZipArchiveEntry entry = m_zip == null ? null : m_zip.GetEntry( NEXT_CHUNK_ENTRY );
			if ( entry == null )
				return null;
			using ( StreamReader reader = new StreamReader( entry.Open() ) )
			{
				string id = reader.ReadToEnd().Trim();
				return id.Length == 0 ? null : id;
			}
		}

		public void Dispose()
		{
			if ( m_zip != null )
				m_zip.Dispose();
		}
	}
}
