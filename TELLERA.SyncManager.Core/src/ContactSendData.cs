using System.Collections;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using System;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	/// Contact data of a single user to be sent, either in full or as differences.
	/// </summary>
	public class ContactSendData : MailboxSendData
	{
		private readonly IList		m_fullContacts;
		private readonly IList		m_newContacts;
		private readonly IList		m_modifiedContacts;
		private readonly UserAccount	m_user;
		private readonly RunType	m_runType;
		/// <summary>
		/// Starts as NO_TYPE, but each constructor sets FULLS or DIFFS, so a built object never
		/// keeps NO_TYPE.
		/// </summary>
		private readonly SEND_TYPE	m_type	= SEND_TYPE.NO_TYPE;

		/// <summary>
		/// Create a contact send data object for full sends
		/// </summary>
		/// <param name="user">User that owns the account.</param>
		/// <param name="fullContacts"></param>
		/// <param name="runType">Type of a run: "manual", "test", "scheduled".</param>
		public ContactSendData(UserAccount user, IList fullContacts, RunType runType)
		{
			// Full sends set only the full list; the new and modified lists stay null.
			m_type			= SEND_TYPE.FULLS;
			m_user			= user;
			m_fullContacts	= fullContacts;
			m_runType		= runType;
		}

		/// <summary>
		/// Create a contact send data object for differential sends
		/// </summary>
		/// <param name="user">User that owns the account.</param>
		/// <param name="newContacts"></param>
		/// <param name="modifiedContacts"></param>
		/// <param name="runType">Type of a run: "manual", "test", "scheduled".</param>
		public ContactSendData(UserAccount user, IList newContacts, IList modifiedContacts, RunType runType)
		{
			// Diff sends set only the new and modified lists; FullContacts stays null.
			m_type				= SEND_TYPE.DIFFS;
			m_user				= user;
			m_newContacts		= newContacts;
			m_modifiedContacts	= modifiedContacts;
			m_runType			= runType;
		}

		/// <summary>
		/// Translate the contact data held by this object for sending
		/// </summary>
		/// <param name="sourceName">name of the calling task</param>
		/// <param name="syncComponent">the sync component object</param>
		/// <param name="status"></param>
		/// <param name="serialNumber"></param>
		/// <returns></returns>
		public object TranslateContactData(string sourceName, SynchronizationComponent syncComponent, SyncStatusData status, int serialNumber)
		{
			// Any type other than DIFFS goes to the full translation, which reads m_fullContacts.
			if (m_type == SEND_TYPE.DIFFS)
				return syncComponent.TranslateChangedAndNewContactData(sourceName, m_user, m_modifiedContacts, m_newContacts, m_runType, status, serialNumber);
			else
				return syncComponent.TranslateFullContactData(sourceName, m_user, m_fullContacts, m_runType, status, serialNumber);
		}

		/// <summary>
		/// Translate the personal distribution lists of a user for sending
		/// </summary>
		/// <param name="pdlData"></param>
		/// <param name="user"></param>
		/// <param name="sourceName"></param>
		/// <param name="syncComponent"></param>
		/// <param name="status"></param>
		/// <param name="serialNumber"></param>
		/// <param name="runType"></param>
		public static object TranslatePDLS(ArrayList pdlData, UserAccount user, string sourceName, SynchronizationComponent syncComponent, SyncStatusData status, int serialNumber, RunType runType)
		{
			ProviderDistributionList[] list = null;
			// A null list gives null with no call to the sync component; an empty list is still
			// translated as an empty array.
			if (pdlData != null)
			{
				list = new ProviderDistributionList[pdlData.Count];
				// CopyTo throws if any element is not a ProviderDistributionList.
				pdlData.CopyTo(list);
				return syncComponent.TranslatePersonalDistributionLists(user, list, sourceName, serialNumber, runType);
			}
			return null;
		}

		public override int GetCount()
		{
			return ContactCount;
		}

		#region public properties
		public int ContactCount
		{
			get
			{
				// For diffs the count is the sum of both lists, so both must be non-null or the
				// getter throws.
				if (Type == SEND_TYPE.FULLS)
					return FullContacts.Count;
				else if (Type == SEND_TYPE.DIFFS)
					return ModifiedContacts.Count + NewContacts.Count;
				// -1 is returned only for NO_TYPE, which neither constructor leaves in place.
				return -1;
			}
		}

		public SEND_TYPE Type
		{
			get { return m_type; }
		}

		public override UserAccount User
		{
			get { return m_user; }
		}

		public IList FullContacts
		{
			get { return m_fullContacts; }
		}

		public IList NewContacts
		{
			get { return m_newContacts; }
		}

		public IList ModifiedContacts
		{
			get { return m_modifiedContacts; }
		}

		public RunType RunType
		{
			get { return m_runType; }
		}
		#endregion
	}
}
