using System;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// Settings of the Notes providers: the Domino server, the password of the Notes ID on the
	/// local client and the address book on that server.
	/// </summary>
	[Serializable]
	public class NotesProviderConfig : ProviderConfig
	{
		private string m_dominoServer;
		private string m_password;
		private string m_fileName = "names.nsf";

		public string DominoServer
		{
			get { return m_dominoServer; }
			set { m_dominoServer = value; }
		}

		public string Password
		{
			get { return m_password; }
			set { m_password = value; }
		}

		/// <summary>
		/// The Domino Directory's file on the server.
		/// </summary>
		public string FileName
		{
			get { return m_fileName; }
			set { m_fileName = value; }
		}
	}
}
