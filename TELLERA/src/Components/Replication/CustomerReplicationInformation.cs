/*
 * Holds the result of a customer replication registration: a numeric status, an error message
 * derived from that status, and the SFTP drop and SSH key settings the caller sets through
 * properties. Only the status constructor derives the message. The parameterless constructor
 * leaves the status at -1 and every string null until the properties are assigned.
 */
using System;
using System.Xml.Serialization;

namespace TELLERA.Components.Replication
{
	public class CustomerReplicationInformation
	{
		/// <summary>
		/// Status codes for the status constructor. Each non-OK value chooses one error message
		/// there, and any value not listed here gets the generic message.
		/// </summary>
		public const int STATUS_UNKNOWN	            = 0;
		public const int STATUS_OK					= 1;
		public const int STATUS_BAD_LOGIN			= 2;
		public const int STATUS_DUPLICATE_NAME       = 3;
		public const int STATUS_DUPLICATE_ADDRESS    = 4;
		public const int STATUS_NO_INFORMATION		= 5;
		public const int STATUS_ACTIVE_KEY			= 6;
		public const int STATUS_NON_EXISTENT_KEY	= 7;
		
		/// <summary>
		/// Set only by the status constructor or the ErrorString setter. It stays null for
		/// STATUS_OK and after the parameterless constructor.
		/// </summary>
		private String			m_errorString;

		private String			m_sftpDropDirectory;     
		private String			m_sftpLogin;            	
		private String			m_sftpPassword;          
		private String			m_receivingServer;  
		private String			m_registrationKey;			/* This is the registration key */
		private String			m_publicKeyXML;				/* The customer's public key */
		private String			m_sshHostPublicKey;         /* The sender's host public key */
		private String			m_sshUserPrivateKey;        /* The sender's private key for authentication */
		/// <summary>
		/// -1 matches none of the STATUS_ constants, so a default-built object is distinguishable
		/// from one built with STATUS_UNKNOWN (0).
		/// </summary>
		private int				m_status = -1;
		
		public CustomerReplicationInformation()
		{
		}


		public  CustomerReplicationInformation( int status )
		{
			// The code is stored as given, even for values with no constant, such as 99.
			m_status = status;
			if ( status != STATUS_OK )
			{
				switch ( status )
				{
					case STATUS_BAD_LOGIN:
						// The field is still null here, and appending to null in C# yields just
						// the message, so the result is exactly one sentence.
						m_errorString += "Registration failed: could not login.";
						break;
					case STATUS_DUPLICATE_NAME:
						m_errorString += "There is already a registered TELLERA Vault Box with that name.";
						break;
					case STATUS_DUPLICATE_ADDRESS:
						m_errorString += "There is already a registered TELLERA Vault Box with that address & port.";
						break;
					case STATUS_NO_INFORMATION:
						m_errorString += "There is no information for the registration of this component.";
						break;
					case STATUS_ACTIVE_KEY:
						m_errorString += "Trying to re-register for a registration that is currently active";
						break;
					case STATUS_NON_EXISTENT_KEY:
						m_errorString += "Trying to re-register for a registration that never existed";
						break;
					// Reached for STATUS_UNKNOWN (0) and for any unlisted value; for example, -1
					// or 99 both produce this message.
					default:
						m_errorString += "Unknown error and registration did not succeed.";
						break;
				}
			}
		}

		
		public String RegistrationKey
		{
			get { return m_registrationKey; }
			set { m_registrationKey = value; }
		}

		public String ErrorString
		{
			get { return m_errorString; }
			set { m_errorString = value; }
		}

		public String SFTPDirectory
		{
			get { return m_sftpDropDirectory; }
			set { m_sftpDropDirectory = value; }
		}
		public String SFTPLogin
		{
			get { return m_sftpLogin; }
			set { m_sftpLogin = value; }
		}
		public String SFTPPassword
		{
			get { return m_sftpPassword; }
			set { m_sftpPassword = value; }
		}
		public String ReceivingServer
		{
			get { return m_receivingServer; }
			set { m_receivingServer = value; }
		}
		public String PublicKeyXML
		{
			get { return m_publicKeyXML; }
			set { m_publicKeyXML = value; }
		}
		public String SshHostPublicKey
		{
			get { return m_sshHostPublicKey; }
			set { m_sshHostPublicKey = value; }
		}

		public String SshUserPrivateKey
		{
			get { return m_sshUserPrivateKey; }
			set { m_sshUserPrivateKey = value; }
		}
	}
}
