/*
 * Carries what describes one stub: a file name, attachment content info, a sequence of named
 * property values and a size.
 */
#region Imports

using System.Collections.Generic;

#endregion

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	internal class StubInfo
	{
		private string m_filename;
		private string m_attachContentInfo;
		private IEnumerable<TelleraNamedPropValue> m_props;
		private long m_size;

		public string Filename
		{
			get { return m_filename; }
			set { m_filename = value; }
		}

		public string AttachContentInfo
		{
			get { return m_attachContentInfo; }
			set { m_attachContentInfo = value; }
		}

		public IEnumerable<TelleraNamedPropValue> Props
		{
			get { return m_props; }
			set { m_props = value; }
		}

		/// <summary>
		/// Size has no setter, so it keeps the value given to the constructor; the other three can
		/// be replaced later.
		/// </summary>
		public long Size
		{
			get { return m_size; }
		}

		/// <summary>
		/// Initializes a new instance of the StubInfo class.
		/// </summary>
		public StubInfo(string filename, string attachContentInfo, IEnumerable<TelleraNamedPropValue> props, long size)
		{
			m_filename = filename;
			m_attachContentInfo = attachContentInfo;
			// Stores the sequence reference as given.
			m_props = props;
			m_size = size;
		}
	}
}
