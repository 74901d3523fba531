using System;
using System.Collections;

using log4net;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	/// <summary>
	/// The <see cref="ContactsFolder"/> class provides functionality for
	/// querying information from the contacts folder and its subfolders.
	/// </summary>
	public class ContactsFolder : SyncFolder
	{
		private static readonly ILog logger =
			LogManager.GetLogger(typeof (ContactsFolder));

		private const string CONTACT_MESSAGE_CLASS = "IPM.Contact";

		// Property tag returned for a named property that couldn't be mapped.
		private const uint UNMAPPED_PROP_TAG = 0x0000000A;

		// Property tag queried in place of an unmapped named property.
		private const uint EMPTY_PROP_TAG = 0x0000001F;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ContactsFolder class for accessing
		/// information in the contacts folders.
		/// </summary>
		/// <param name="mailbox"> A reference to a mailbox server.</param>
		public ContactsFolder(IMailbox mailbox) : 
			base(mailbox, MapiPropTags.PR_IPM_CONTACT_ENTRYID) {}
		#endregion

		#region GetAllContacts
		/// <summary>
		/// Get all contacts in the contact folder and its subfolders.
		/// </summary>
		public IList GetAllContacts()
		{
			// The flag is set before every query or count, so all of them skip the same folder and
			// stay consistent with each other.
			SkipRecipientCacheFolder = true;
			return GetAllObjects();
		}

		/// <summary>
		/// Get all contacts in the contact folder and its subfolders that have
		/// been created or modified since the given DateTime.
		/// </summary>
		public IList GetModifiedContacts(DateTime modifiedSince)
		{
			SkipRecipientCacheFolder = true;
			return GetModifiedObjects(modifiedSince);
		}
		#endregion

		#region GetEntryCount
		/// <summary>
		/// Return the total number of contacts in the contacts folder and its
		/// subfolders.
		/// </summary>
		public int GetCountOfContacts()
		{
			SkipRecipientCacheFolder = true;
			return GetCount();
		}
		#endregion

		private static readonly MapiPropTags[] contactsProps = new MapiPropTags[]
			{
			    MapiPropTags.PR_RECORD_KEY,
			    MapiPropTags.PR_ENTRYID,
			    MapiPropTags.PR_LAST_MODIFICATION_TIME,
			    MapiPropTags.PR_CREATION_TIME,
			    MapiPropTags.PR_DISPLAY_NAME_W,
			    MapiPropTags.PR_TITLE_W,
			    MapiPropTags.PR_COMPANY_NAME_W,
			    MapiPropTags.PR_STREET_ADDRESS_W,
			    MapiPropTags.PR_LOCALITY_W,
			    MapiPropTags.PR_STATE_OR_PROVINCE_W,
			    MapiPropTags.PR_POSTAL_CODE_W,
			    MapiPropTags.PR_HOME_ADDRESS_STREET_W,
			    MapiPropTags.PR_HOME_ADDRESS_CITY_W,
			    MapiPropTags.PR_HOME_ADDRESS_POSTAL_CODE_W,
			    MapiPropTags.PR_HOME_ADDRESS_STATE_OR_PROVINCE_W,
			    MapiPropTags.PR_HOME_TELEPHONE_NUMBER_W,
			    MapiPropTags.PR_BUSINESS_TELEPHONE_NUMBER_W,
			    MapiPropTags.PR_MOBILE_TELEPHONE_NUMBER_W,
			    MapiPropTags.PR_BUSINESS_FAX_NUMBER_W,
			    MapiPropTags.PR_BODY_W
			};

		private static readonly OutlookContactProps[] outlookProps = new OutlookContactProps[]
			{
			    OutlookContactProps.EMAIL1_ADDRESS,
			    OutlookContactProps.EMAIL2_ADDRESS,
			    OutlookContactProps.EMAIL3_ADDRESS,
			    OutlookContactProps.WORK_ADDRESS_STREET,
			    OutlookContactProps.WORK_ADDRESS_CITY,
			    OutlookContactProps.WORK_ADDRESS_POSTAL_CODE,
			    OutlookContactProps.WORK_ADDRESS_STATE_OR_PROVINCE
			};

		/// <summary>
		/// The order must follow contactsProps and then outlookProps, because slots are filled in
		/// that sequence. Reordering either array or this enum reads the wrong fields.
		/// </summary>
		internal enum ContactsPropIndex
		{
			RECORD_KEY,
			ENTRYID,
			LAST_MODIFICATION_TIME,
			CREATION_TIME,
			DISPLAY_NAME,
			TITLE,
			COMPANY_NAME,
			BUSINESS_ADDRESS_STREET,
			BUSINESS_ADDRESS_CITY,
			BUSINESS_ADDRESS_STATE_OR_PROVINCE,
			BUSINESS_ADDRESS_POSTAL_CODE,
			HOME_ADDRESS_STREET,
			HOME_ADDRESS_CITY,
			HOME_ADDRESS_POSTAL_CODE,
			HOME_ADDRESS_STATE_OR_PROVINCE,
			HOME_TELEPHONE_NUMBER,
			BUSINESS_TELEPHONE_NUMBER,
			MOBILE_TELEPHONE_NUMBER,
			BUSINESS_FAX_NUMBER,
			BODY,
			CONTACT_EMAIL1_ADDRESS,
			CONTACT_EMAIL2_ADDRESS,
			CONTACT_EMAIL3_ADDRESS,
			WORK_ADDRESS_STREET,
			WORK_ADDRESS_CITY,
			WORK_ADDRESS_POSTAL_CODE,
			WORK_ADDRESS_STATE_OR_PROVINCE,
			NUM_PROPS
		}

		#region SyncFolder Abstract methods overrides
		/// <summary>
		/// GetPropertiesToQuery returns an array of properties to use when
		/// retrieving contacts.
		/// </summary>
		protected override uint[] GetPropertiesToQuery()
		{
			// The 27 slots are the 20 plain tags followed by the 7 named properties. The array
			// must stay as long as ContactsPropIndex.NUM_PROPS.
			uint[] props = new uint[27];
			Array.Copy(contactsProps, 0, props, 0, contactsProps.Length);

			Array outlookProperties = Folder.MapNamedProps(OutlookPropSets.Contacts, outlookProps, false);
			for (int i = 0; i < outlookProperties.Length; i++)
			{
				uint prop = (uint)outlookProperties.GetValue(i);
				if (prop == UNMAPPED_PROP_TAG)
				{
					logger.Debug(string.Format("Couldn't map named property {0:x}", outlookProps[i]));
					// An unmapped property keeps its slot, so the indexes of the e-mail and
					// work-address fields don't shift.
					props[contactsProps.Length + i] = EMPTY_PROP_TAG;
				}
				else
				{
					// Every named contact property is requested as a Unicode string, so only
					// string-typed properties belong in outlookProps.
					props[contactsProps.Length + i] = prop | (uint)MapiPropTagTypes.PT_UNICODE;
				}
			}

			return props;
		}

		/// <summary>
		/// Restrict the query to messages that are contacts.
		/// </summary>
		protected override void SetRestrictions(IFolder folder)
		{
			folder.RestrictIpmClass(CONTACT_MESSAGE_CLASS);
		}

		/// <summary>
		/// SetAlternativeRestrictions call SetRestrictions.
		/// </summary>
		protected override void SetAlternativeRestrictions(IFolder folder)
		{
			// Both restriction passes apply the same contact filter.
			SetRestrictions(folder);
		}

		/// <summary>
		/// Convert the given row, typically obtained from querying a table 
		/// in the contacts folder, into a ContactAccount object.
		/// </summary>
		protected override object ConvertObject(IRow row)
		{
			string ContactDisplayName = "Unknown";

			try
			{
				// The display name is read first, so the warning in the catch can name the contact
				// that failed.
				using (ResultRowAdapter rowAdapter = new ResultRowAdapter(row, Folder, 1))
				{
					ContactAccount ca = new ContactAccount();
					ContactDisplayName = rowAdapter.GetString((int)ContactsPropIndex.DISPLAY_NAME);
					ca.name = ContactDisplayName;
					ca.notes = rowAdapter.GetString((int)ContactsPropIndex.BODY);

					// A body of exactly 255 characters is taken as cut off in the row, so it is
					// read in full from the message.
					if (ca.notes.Length == 255)
					{
						// notes length is more than 255 chars. let's get it from MapiMessage
						ca.notes = rowAdapter.MapiMessage.GetProperty((uint)MapiPropTags.PR_BODY_W).ToString();
					}

					ca.contactID = rowAdapter.GetString((int)ContactsPropIndex.RECORD_KEY);
					ca.title = rowAdapter.GetString((int)ContactsPropIndex.TITLE);
					ca.company = rowAdapter.GetString((int)ContactsPropIndex.COMPANY_NAME);
					ca.workAddress = rowAdapter.GetString((int)ContactsPropIndex.BUSINESS_ADDRESS_STREET);
					// If the formal business address is empty, then fall back to the work address
					if (String.IsNullOrEmpty(ca.workAddress))
					{
						ca.workAddress = rowAdapter.GetString((int)ContactsPropIndex.WORK_ADDRESS_STREET);
					}

					ca.workCity = rowAdapter.GetString((int)ContactsPropIndex.BUSINESS_ADDRESS_CITY);
					// If the formal business address is empty, then fall back to the work address
					if (String.IsNullOrEmpty(ca.workCity))
					{
						ca.workCity = rowAdapter.GetString((int)ContactsPropIndex.WORK_ADDRESS_CITY);
					}

					ca.workState = rowAdapter.GetString((int)ContactsPropIndex.BUSINESS_ADDRESS_STATE_OR_PROVINCE);
					// If the formal business address is empty, then fall back to the work address
					if (String.IsNullOrEmpty(ca.workState))
					{
						ca.workState = rowAdapter.GetString((int)ContactsPropIndex.WORK_ADDRESS_STATE_OR_PROVINCE);
					}

					ca.workPostalCode = rowAdapter.GetString((int)ContactsPropIndex.BUSINESS_ADDRESS_POSTAL_CODE);
					// If the formal business address is empty, then fall back to the work address
					if (String.IsNullOrEmpty(ca.workPostalCode))
					{
						ca.workPostalCode = rowAdapter.GetString((int)ContactsPropIndex.WORK_ADDRESS_POSTAL_CODE);
					}

					ca.homeAddress = rowAdapter.GetString((int)ContactsPropIndex.HOME_ADDRESS_STREET);
					ca.homeCity = rowAdapter.GetString((int)ContactsPropIndex.HOME_ADDRESS_CITY);
					ca.homeState = rowAdapter.GetString((int)ContactsPropIndex.HOME_ADDRESS_STATE_OR_PROVINCE);
					ca.homePostalCode = rowAdapter.GetString((int)ContactsPropIndex.HOME_ADDRESS_POSTAL_CODE);
					ca.homePhone = rowAdapter.GetString((int)ContactsPropIndex.HOME_TELEPHONE_NUMBER);
					ca.workPhone = rowAdapter.GetString((int)ContactsPropIndex.BUSINESS_TELEPHONE_NUMBER);
					ca.cellPhone = rowAdapter.GetString((int)ContactsPropIndex.MOBILE_TELEPHONE_NUMBER);
					ca.fax = rowAdapter.GetString((int)ContactsPropIndex.BUSINESS_FAX_NUMBER);
					// All three e-mail slots are always added, even when empty, so each address
					// keeps its position.
					ca.emailAddresses.Add(rowAdapter.GetString((int)ContactsPropIndex.CONTACT_EMAIL1_ADDRESS));
					ca.emailAddresses.Add(rowAdapter.GetString((int)ContactsPropIndex.CONTACT_EMAIL2_ADDRESS));
					ca.emailAddresses.Add(rowAdapter.GetString((int)ContactsPropIndex.CONTACT_EMAIL3_ADDRESS));

					ca.CreatedTime = rowAdapter.GetDateTime((int)ContactsPropIndex.CREATION_TIME);
					ca.LastModifiedTime = rowAdapter.GetDateTime((int)ContactsPropIndex.LAST_MODIFICATION_TIME);

					return ca;
				}
			}
			catch (Exception exception)
			{
				logger.Warn("Unable to parse contact '" + ContactDisplayName +
				            "'", exception);
				return null;
			}
		}

		/// <summary>
		/// Return all Personal Distribution Lists.
		/// </summary>
		public IList GetAllPersonalDistributionLists()
		{
			SkipRecipientCacheFolder = true;
			// The distribution-list container is built on the same folder after the skip flag is
			// set.
			DistListContainer cont = new DistListContainer(Folder);
			return cont.GetAllDistLists();
		}

		/// <summary>
		/// Return count of Personal Distribution Lists.
		/// </summary>
		public int GetPersonalDistributionListCount()
		{
			SkipRecipientCacheFolder = true;
			DistListContainer cont = new DistListContainer(Folder);
			return cont.GetDistListCount();
		}
		#endregion
	}
}
