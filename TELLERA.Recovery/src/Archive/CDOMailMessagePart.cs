using System;
using System.Collections;
using System.IO;

using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Recovery.Archive
{
	/// <summary>
	/// A MIME part of an archive's message (<see cref="CDOMailMessage.RootPart"/>), read through
	/// CDO: a meeting's calendar part or an inline image, as the mailbox providers import them.
	/// </summary>
	public class CDOMailMessagePart : IMailMessagePart
	{
		private readonly CDO.IBodyPart m_part;

		public CDOMailMessagePart( CDO.IBodyPart part )
		{
			m_part = part;
		}

		public string MimeType { get { return m_part.ContentMediaType; } }

		public IList MessageParts
		{
			get
			{
				ArrayList parts = new ArrayList();
				foreach ( CDO.IBodyPart part in m_part.BodyParts )
					parts.Add( new CDOMailMessagePart( part ) );
				return parts;
			}
		}

		public string FileName { get { return m_part.FileName; } }

		public string ContentId { get { return (string) m_part.Fields["urn:schemas:mailheader:content-id"].Value; } }

		public Stream GetContentStream()
		{
			return m_part.GetDecodedContentStream();
		}

		public void Dispose()
		{
		}
	}
}
