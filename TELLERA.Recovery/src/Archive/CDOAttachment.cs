/*
 * Wraps a CDO body part as an attachment, reading its MIME type and file name directly from the
 * COM object. A nested message is read by saving the part to a temporary file and parsing that
 * file. Disposal releases the COM reference.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using CDO;

using TELLERA.Components.Mail;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Recovery.Archive
{
	public class CDOAttachment : IAttachment, IDisposable
	{
		private IBodyPart m_att;
		private bool m_isDisposed = false;

		public CDOAttachment( IBodyPart att )
		{
			m_att = att;
		}

		#region IAttachment

		public string MimeType
		{
			get
			{
				return m_att.ContentMediaType;
			}
		}

		public bool IsMessage
		{
			get
			{
				return MimeUtility.HasMimeType( this, "message/rfc822" );
			}
		}

		public string Name
		{
			get
			{
				return m_att.FileName;
			}
		}

		public string StubbingHash
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The temporary file is removed in the finally block, whether saving or parsing succeeds
		/// or throws.
		/// </summary>
		public IMailMessage GetAsMessage()
		{
			string tempFile = Path.GetTempFileName();

			try
			{
				SaveToFile( tempFile );

				return new CDOMailMessage( tempFile, "S" );
			}
			finally
			{
				if ( File.Exists( tempFile ) )
				{
					File.Delete( tempFile );
				}
			}
		}

		public Stream GetStream()
		{
			throw new NotSupportedException();
		}

		public StubStatus StubbingStatus()
		{
			return StubStatus.NOT_STUBBED;
		}

		public void SaveToFile( string fileName )
		{
			m_att.SaveToFile( fileName );
		}
		#endregion


		#region IDisposable Members

		public void Dispose()
		{
			Dispose( true );

			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool isDisposing )
		{
			// Guard keeps the COM reference from being released twice when Dispose runs before the
			// finalizer.
			if ( m_isDisposed )
			{
				return;
			}

			if ( m_att != null )
			{
				Marshal.ReleaseComObject( m_att );
				m_att = null;
			}

			m_isDisposed = true;
		}
		#endregion

		~CDOAttachment()
		{
			// Still releases the COM object when Dispose was never called.
			Dispose( false );
		}
	}
}
