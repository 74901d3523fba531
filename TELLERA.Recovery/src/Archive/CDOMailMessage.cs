using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

using TELLERA.Components.IO;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Recovery.Archive
{
	/// <summary>
	/// A message of a user archive: its MIME file read through CDO, with the archive's flags for
	/// it (maildir letters: S read, R replied, F flagged, P forwarded). The file is read at once,
	/// so it may be removed after the message is made.
	/// </summary>
	public class CDOMailMessage : IMailMessageModifiable
	{
		private readonly byte[] m_mime;
		private readonly string m_flags;
		private CDO.Message m_message = new CDO.Message();
		private IList m_bcc;

		public CDOMailMessage( string fileName, string flags )
		{
			m_mime = File.ReadAllBytes( fileName );
			m_flags = flags ?? "";
			m_message.DataSource.OpenObject( new MemoryStream( m_mime ), "_Stream" );
		}

		private string Header( string name )
		{
			return (string) m_message.Fields["urn:schemas:mailheader:" + name].Value;
		}

		private static IList Addresses( string list )
		{
			ArrayList ret = new ArrayList();
			if ( !string.IsNullOrEmpty( list ) )
			{
				MailAddressCollection addresses = new MailAddressCollection();
				addresses.Add( list );
				foreach ( MailAddress a in addresses )
					ret.Add( new Address( a.DisplayName, a.Address ) );
			}
			return ret;
		}

		private static Address FirstAddress( string list )
		{
			IList addresses = Addresses( list );
			return addresses.Count > 0 ? (Address) addresses[0] : new Address( "", "" );
		}

		public IList To { get { return Addresses( m_message.To ); } }
		public IList CC { get { return Addresses( m_message.CC ); } }
		public IList BCC { get { return m_bcc ?? Addresses( m_message.BCC ); } }

		/// <summary>The Bcc recipients to write in place of the message's own (journaling).</summary>
		public void setBCC( IList bccList )
		{
			m_bcc = bccList;
		}
		public Address From { get { return FirstAddress( m_message.From ); } }
		public string FromUserName { get { return From.Name; } }
		public Address Sender { get { return FirstAddress( m_message.Sender ); } }
		public Address ReplyTo { get { return FirstAddress( m_message.ReplyTo ); } }

		public Importance Importance
		{
			get
			{
				string importance = ( Header( "importance" ) ?? "" ).Trim().ToLowerInvariant();
				return importance == "high" ? Importance.High : importance == "low" ? Importance.Low : Importance.Normal;
			}
		}

		public Sensitivity Sensitivity
		{
			get
			{
				switch ( ( Header( "sensitivity" ) ?? "" ).Trim().ToLowerInvariant() )
				{
					case "personal": return Sensitivity.PERSONAL;
					case "private": return Sensitivity.PRIVATE;
					case "company-confidential": return Sensitivity.COMPANY_CONFIDENTIAL;
					default: return Sensitivity.NONE;
				}
			}
		}

		public string Subject { get { return m_message.Subject; } }
		public string BodyText { get { return m_message.TextBody; } }
		public string HTMLBodyText { get { return m_message.HTMLBody; } }
		public string BodyCharset { get { return m_message.TextBodyPart != null ? m_message.TextBodyPart.Charset : null; } }
		public DateTime TimeSent { get { return m_message.SentOn; } }
		public DateTime TimeReceived { get { return m_message.ReceivedTime; } }

		public string AllHeaders
		{
			get
			{
				string mime = System.Text.Encoding.ASCII.GetString( m_mime );
				int end = mime.IndexOf( "\r\n\r\n" );
				if ( end < 0 ) end = mime.IndexOf( "\n\n" );
				return end < 0 ? mime : mime.Substring( 0, end );
			}
		}

		public bool IsRead { get { return m_flags.IndexOf( 'S' ) >= 0; } }
		public bool IsRepliedTo { get { return m_flags.IndexOf( 'R' ) >= 0; } }
		public bool IsFlagged { get { return m_flags.IndexOf( 'F' ) >= 0; } }
		public bool IsForwarded { get { return m_flags.IndexOf( 'P' ) >= 0; } }

		public bool IsSMIMEMessage
		{
			get { return ( Header( "content-type" ) ?? "" ).IndexOf( "pkcs7", StringComparison.OrdinalIgnoreCase ) >= 0; }
		}

		/// <summary>The message's MIME part tree, as CDO reads it.</summary>
		public IMailMessagePart RootPart { get { return new CDOMailMessagePart( m_message.BodyPart ); } }

		public IEnumerable<IAttachment> Attachments
		{
			get
			{
				foreach ( CDO.IBodyPart part in m_message.Attachments )
					yield return new CDOAttachment( part );
			}
		}

		public void WriteMimeMessage( Stream stream )
		{
			if ( m_bcc != null )
			{
				string[] bcc = new string[m_bcc.Count];
				for ( int i = 0; i < bcc.Length; i++ )
					bcc[i] = m_bcc[i].ToString();
				byte[] header = System.Text.Encoding.UTF8.GetBytes( "Bcc: " + string.Join( ", ", bcc ) + "\r\n" );
				stream.Write( header, 0, header.Length );
			}
			stream.Write( m_mime, 0, m_mime.Length );
		}

		public string UniqueID { get { return SMTPID; } }
		public string SMTPID { get { return Header( "message-id" ); } }

		public MessageHashCriteria CalculateHash()
		{
			MessageHashCriteria criteria = new ImportableMessageHashCriteria();
			AddKeysToHash( criteria );
			return criteria;
		}

		public void AddKeysToHash( MessageHashCriteria hash )
		{
			hash.MailServerKey = UniqueID;
			hash.SmtpKey = SMTPID != null ? PathUtils.FilterFileName( SMTPID ).Trim().ToLower() : null;
			hash.SentDate = TimeSent;
			hash.Sender = Sender.SMTPAddress;
			hash.Subject = Subject;
		}

		public object GetService( Type serviceType )
		{
			return null;
		}

		public void Dispose()
		{
			m_message = null;
		}
	}
}
