/*
 * Serializes directory, contact and distribution-list sync data as indented UTF-8 XML into a
 * FileStream given to the constructor. The base class owns the stream and the single
 * XmlTextWriter. beginWrite creates the writer, writes the XML declaration and opens a root
 * element tagged with the customer ID and optional source, and endWrite flushes and closes it.
 * Subclass write methods must run between those two calls, because getWriter returns null before
 * beginWrite and after endWrite. Each subclass appends child elements under that root, writing
 * present string fields as attributes and lists as wrapper elements around one child per item. The
 * schedule writer is public static so the contact writer can reuse it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using TELLERA.Datacenter.Legacy.DirectoryService;
using TELLERA.Components.Serialization.Sync;   // for TAG and ATTR constants
using TELLERA.Components.Utils;

namespace TELLERA.Components.Serialization.Sync
{
	/// <summary>
	/// This class includes static methods that convert various data
	/// structures into their XML form.
	/// </summary>
	public class XmlDataWriter
	{		
		/// <summary>
		/// Neither prefix is read by the methods below.
		/// </summary>
		public static String FILE_DIRECTORY_PREFIX = "Directory";
		public static String FILE_DLIST_PREFIX = "DList";
	

		/// <summary>
		/// Element names shared by every subclass; changing a value changes the XML produced for
		/// that element.
		/// </summary>
		public static String TAG_DIRECTORY			= "Directory";
		public static String TAG_DL					= "DistributionList";
		public static String TAG_CONTACT			= "Contact";
		public static String TAG_CALENDAR			= "Calendar";

		public static String TAG_USERACCOUNTS = "UserAccounts";
		public static String TAG_USERACCOUNT = "UserAccount";
		public static String TAG_EMAILADDRESSES = "EmailAddresses";
		public static String TAG_EMAIL = "Email";
		public static String TAG_ATTRIBUTES = "Attributes";
		public static String TAG_ATTRIBUTE = "Attribute";
		public static String TAG_SCHEDULE = "Schedule";			
		public static String TAG_DIRECTORYCONFIG = "DirectoryConfig";
		public static String TAG_CONTACTACCOUNT = "ContactAccount";
		public static String TAG_CALENDARENTRY = "CalendarEntry";
		public static String TAG_CALENDARDATA = "CalendarData";
		public static String TAG_CALENDARENTRIES = "CalendarEntries";
		public static String TAG_NEWCALENDARENTRIES = "NewCalendarEntries";
		public static String TAG_MODIFIEDCALENDARENTRIES = "ModifiedCalendarEntries";
		public static String TAG_CONTACTDATA = "ContactData";
		public static String TAG_CONTACTS = "Contacts";
		public static String TAG_NEWCONTACTS = "NewContacts";
		public static String TAG_UPDATEDCONTACTS = "UpdatedContacts";
		public static String TAG_DISTRIBUTIONLISTMEMBER = "DistributionListMember";
		public static String TAG_DISTRIBUTIONLISTDATA = "DistributionListData";
		public static String TAG_ADDMEMBERS = "AddMembers";
		public static String TAG_DELETEMEMBERS = "DeleteMembers";
		public static String TAG_FULLMEMBERS = "FullMembers";


		/// <summary>
		/// Attribute names; custID and source go only on the root element written by beginWrite.
		/// </summary>
		public static String ATTR_CUSTID			= "custID";
		public static String ATTR_SOURCE			= "source";

		
		public static String ATTR_SYSTEMID = "systemId";
		public static String ATTR_STOREINTERNALNAME = "storeInternalName";
		public static String ATTR_DISPLAYNAME = "displayName";
		public static String ATTR_WORKADDRESS = "workAddress";
		public static String ATTR_CITY = "city";
		public static String ATTR_STATE = "state";
		public static String ATTR_POSTALCODE = "postalCode";
		public static String ATTR_HOMEPHONE = "homePhone";
		public static String ATTR_WORKPHONE = "workPhone";
		public static String ATTR_CELLPHONE = "cellPhone";
		public static String ATTR_FAX = "fax";
		public static String ATTR_TITLE = "title";
		public static String ATTR_COMPANY = "company";
		public static String ATTR_NOTES = "notes";
		public static String ATTR_DOMAINNAME = "domainName";
		public static String ATTR_USERNAME = "userName";
		public static String ATTR_ADDRESS = "address";
		public static String ATTR_NAME = "name";		
		public static String ATTR_VALUE = "value";
		public static String ATTR_NEXTSCHEDULEDRUN = "nextScheduledRun";
		public static String ATTR_LASTSCHEDULEDRUN = "lastScheduledRun";
		public static String ATTR_LASTRUN = "lastRun";
		public static String ATTR_PERIOD = "period";
		public static String ATTR_DAY = "day";
		public static String ATTR_HOUR = "hour";
		public static String ATTR_ISSCHEDULED = "isScheduled";
		public static String ATTR_LDAPSERVER = "ldapServer";
		public static String ATTR_QUERYDOMAIN = "queryDomain";
		public static String ATTR_QUERYPLATFORM = "queryPlatform";
		public static String ATTR_PORT = "port";
		public static String ATTR_MAXRESULTS = "maxResults";
		public static String ATTR_HOMEADDRESS = "homeAddress";
		public static String ATTR_HOMECITY = "homeCity";
		public static String ATTR_HOMESTATE = "homeState";
		public static String ATTR_HOMEPOSTALCODE = "homePostalCode";
		public static String ATTR_WORKCITY = "workCity";
		public static String ATTR_WORKSTATE = "workState";
		public static String ATTR_WORKPOSTALCODE = "workPostalCode";
		public static String ATTR_CONTACTID = "contactID";
		public static String ATTR_CALENDARENTRYID = "calendarEntryID";
		public static String ATTR_EVENTDESCRIPTION = "eventDescription";
		public static String ATTR_EVENTLOCATION = "eventLocation";
		public static String ATTR_EVENTEXCEPTIONS = "eventExceptions";
		public static String ATTR_EVENTTITLE = "eventTitle";
		public static String ATTR_EVENTRECURTYPE = "eventRecurType";
		public static String ATTR_EVENTRECURINTERVAL = "eventRecurInterval";
		public static String ATTR_EVENTRECURDAYS = "eventRecurDays";
		public static String ATTR_EVENTRECURENDDATE = "eventRecurEndDate";
		public static String ATTR_EVENTSTART = "eventStart";
		public static String ATTR_EVENTEND = "eventEnd";
		public static String ATTR_EVENTMODIFIED = "eventModified";
		public static String ATTR_EVENTALARM = "eventAlarm";
		public static String ATTR_PRIMARYEMAIL = "primaryEmail";
		public static String ATTR_ISDIFF = "isDiff";
		public static String ATTR_DISTINGUISHEDNAME = "DistinguishedName";
		public static String ATTR_EMAILADDRESS = "EmailAddress";
		public static String ATTR_MEMBERTYPE = "MemberType";
		public static String ATTR_OWNER = "Owner";
		public static String ATTR_DESCRIPTION = "Description";
		public static String ATTR_LASTMODIFIED = "LastModified";
		public static String ATTR_CREATETIME = "CreateTime";
		public static String ATTR_DISPLAY = "Display";
		public static String ATTR_DLISTTYPE = "DListType";
		

		/// <summary>
		/// Supplied at construction and handed to the XmlTextWriter in beginWrite; closing that
		/// writer also closes this stream.
		/// </summary>
		private FileStream m_fs;
		/// <summary>
		/// Null until beginWrite, and null again after endWrite; all subclass writes go through it.
		/// </summary>
		private XmlTextWriter m_writer;


		/// <summary>
		/// Only stores the stream; no XML is produced until beginWrite runs.
		/// </summary>
		protected XmlDataWriter( FileStream file )
		{
			m_fs = file;
		}
		

		protected XmlTextWriter getWriter()
		{
			return m_writer;
		}

		/// <summary>
		/// Must be called once before any subclass write, since it creates the writer they all use.
		/// </summary>
		public void beginWrite( String tag, Int32 custID, String source )
		{
			// A new writer replaces any earlier one without closing it, so each beginWrite should
			// be paired with endWrite.
			m_writer = new XmlTextWriter( m_fs, Encoding.UTF8 );
			m_writer.Formatting = Formatting.Indented;

			//write out document
			m_writer.WriteStartDocument();
			m_writer.WriteStartElement( tag );
			// The customer ID is always written, as its decimal string; for example, custID 42
			// becomes custID="42".
			m_writer.WriteAttributeString( ATTR_CUSTID, custID.ToString() );
			// A null source omits the attribute entirely rather than writing an empty value.
			if ( source != null )
			{
				m_writer.WriteAttributeString( ATTR_SOURCE, source );
			}
			// Pushes the declaration and root start tag to the file before any data is added.
			m_writer.Flush();		
		}

		public void endWrite()
		{
			// The null check makes a repeated endWrite, or one without beginWrite, do nothing.
			if ( m_writer != null )
			{
				m_writer.Flush();
				// Closing the XmlTextWriter also closes the FileStream, so this writer object
				// cannot begin a second document on the same stream.
				m_writer.Close();
				m_writer = null;
			}
		}

	}

	//==========================================
	//==========================================
	//==========================================

	class ContactDataWriter : XmlDataWriter
	{
		public ContactDataWriter( FileStream fs ) : base( fs )
		{}
		
		public void write( ContactData[] data )
		{
			// Only the first element is checked for null. For example, [null, x] writes nothing,
			// while [x, null] writes x and writeContactData skips the null.
			if ( data == null || data.Length == 0 || data[0] == null )
			{
				return;
			}

			// Each ContactData becomes one ContactData element directly under the root element
			// opened by beginWrite.
			foreach ( ContactData datum in data )
			{
				writeContactData( getWriter(), datum );
			}
		}

		/// <summary>
		/// acct must be non-null. All attribute writes come before the EmailAddresses child,
		/// because XmlWriter cannot add attributes once element content has begun.
		/// </summary>
		private void writeContactAccount( XmlTextWriter writer, ContactAccount acct )
		{
			writer.WriteStartElement( TAG_CONTACTACCOUNT );
			// Unlike the directory writer, which checks only for null, empty strings are skipped
			// here too. An account whose name is "" therefore gets no name attribute.
			if ( !StringUtils.isEmptyOrNull( acct.name ) )
			{
				writer.WriteAttributeString( ATTR_NAME, acct.name );
			}
			if ( !StringUtils.isEmptyOrNull( acct.homeAddress ) )
			{
				writer.WriteAttributeString( ATTR_HOMEADDRESS, acct.homeAddress );
			}
			if ( !StringUtils.isEmptyOrNull( acct.homeCity ) )
			{
				writer.WriteAttributeString( ATTR_HOMECITY, acct.homeCity );
			}
			if ( !StringUtils.isEmptyOrNull( acct.homeState ) )
			{
				writer.WriteAttributeString( ATTR_HOMESTATE, acct.homeState );
			}
			if ( !StringUtils.isEmptyOrNull( acct.homePostalCode ) )
			{
				writer.WriteAttributeString( ATTR_HOMEPOSTALCODE, acct.homePostalCode );
			}
			if ( !StringUtils.isEmptyOrNull( acct.workAddress ) )
			{
				writer.WriteAttributeString( ATTR_WORKADDRESS, acct.workAddress );
			}
			if ( !StringUtils.isEmptyOrNull( acct.workCity ) )
			{
				writer.WriteAttributeString( ATTR_WORKCITY, acct.workCity );
			}
			if ( !StringUtils.isEmptyOrNull( acct.workState ) )
			{
				writer.WriteAttributeString( ATTR_WORKSTATE, acct.workState );
			}
			if ( !StringUtils.isEmptyOrNull( acct.workPostalCode ) )
			{
				writer.WriteAttributeString( ATTR_WORKPOSTALCODE, acct.workPostalCode );
			}
			if ( !StringUtils.isEmptyOrNull( acct.homePhone ) )
			{
				writer.WriteAttributeString( ATTR_HOMEPHONE, acct.homePhone );
			}
			if ( !StringUtils.isEmptyOrNull( acct.workPhone ) )
			{
				writer.WriteAttributeString( ATTR_WORKPHONE, acct.workPhone );
			}
			if ( !StringUtils.isEmptyOrNull( acct.cellPhone ) )
			{
				writer.WriteAttributeString( ATTR_CELLPHONE, acct.cellPhone );
			}
			if ( !StringUtils.isEmptyOrNull( acct.fax) )
			{
				writer.WriteAttributeString( ATTR_FAX, acct.fax );
			}
			if ( !StringUtils.isEmptyOrNull( acct.title ) )
			{
				writer.WriteAttributeString( ATTR_TITLE, acct.title );
			}
			if ( !StringUtils.isEmptyOrNull( acct.company ) )
			{
				writer.WriteAttributeString( ATTR_COMPANY, acct.company );
			}
			if ( !StringUtils.isEmptyOrNull( acct.notes ) )
			{
				writer.WriteAttributeString( ATTR_NOTES, acct.notes );
			}
			if ( !StringUtils.isEmptyOrNull( acct.contactID ) )
			{
				writer.WriteAttributeString( ATTR_CONTACTID, acct.contactID );
			}

			// A null list omits the wrapper. An empty list still writes an empty EmailAddresses
			// element, so readers can tell the two cases apart.
			if ( acct.emailAddresses != null )
			{
				writer.WriteStartElement( TAG_EMAILADDRESSES );
				foreach ( String email in acct.emailAddresses )
				{
					writer.WriteStartElement( TAG_EMAIL );
					writer.WriteAttributeString( ATTR_ADDRESS, email );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}


		/// <summary>
		/// Produces one ContactData element: its attributes, then an optional Schedule child, then
		/// up to three wrapped lists of ContactAccount elements.
		/// </summary>
		private void writeContactData( XmlTextWriter writer, ContactData data )
		{
			if ( data == null )
			{
				return;
			}
			

			writer.WriteStartElement( TAG_CONTACTDATA );

			if ( !StringUtils.isEmptyOrNull( data.userPrimaryEmail ) )
			{
				writer.WriteAttributeString( ATTR_PRIMARYEMAIL, data.userPrimaryEmail );
			}

			// Written unconditionally, using the value's ToString, so every ContactData element
			// carries isDiff.
			writer.WriteAttributeString( ATTR_ISDIFF, data.isDiff.ToString() );

			
			// Writes nothing when scheduleData is null; otherwise the Schedule element is the
			// first child, ahead of the contact lists.
			DirectoryDataWriter.WriteScheduleData( writer, data.scheduleData );
			
			// The three lists are written in a fixed order (Contacts, NewContacts,
			// UpdatedContacts), each only when its array is non-null.
			if ( data.contacts != null )
			{
				writer.WriteStartElement( TAG_CONTACTS );
				foreach( ContactAccount acct in data.contacts )
				{
					writeContactAccount( writer, acct );
				}
				writer.WriteEndElement();
			}

			if ( data.newContacts != null )
			{
				writer.WriteStartElement( TAG_NEWCONTACTS );
				foreach ( ContactAccount acct in data.newContacts )
				{
					writeContactAccount( writer, acct );
				}
				writer.WriteEndElement();
			}
			
			if ( data.updatedContacts != null )
			{
				writer.WriteStartElement( TAG_UPDATEDCONTACTS );
				foreach ( ContactAccount acct in data.updatedContacts )
				{
					writeContactAccount( writer, acct );
				}
				writer.WriteEndElement();
			}
			
			writer.WriteEndElement();
		} 

	}


	//==========================================
	//==========================================
	//==========================================

	public class DirectoryDataWriter : XmlDataWriter
	{
		public DirectoryDataWriter( FileStream fs ) : base( fs )
		{}

		/// <summary>
		/// Emits one DirectoryConfig element. String fields are skipped only when null, so empty
		/// strings appear as empty attributes.
		/// </summary>
		private void writeDirectoryConfigData( XmlTextWriter writer, DirectoryConfigData data )
		{
			if ( data == null )
			{
				return;
			}

			writer.WriteStartElement( TAG_DIRECTORYCONFIG );
			if ( data.ldapServer != null )
			{
				writer.WriteAttributeString( ATTR_LDAPSERVER, data.ldapServer );
			}
			if ( data.queryDomain != null )
			{
				writer.WriteAttributeString( ATTR_QUERYDOMAIN, data.queryDomain );
			}
			if ( data.queryPlatform != null )
			{
				writer.WriteAttributeString( ATTR_QUERYPLATFORM, data.queryPlatform );
			}
			// port and maxResults are written on every call, whatever their values.
			writer.WriteAttributeString( ATTR_PORT, 	data.port.ToString() );
			writer.WriteAttributeString( ATTR_MAXRESULTS, data.maxResults.ToString() );
			writer.WriteEndElement();
		}

		/// <summary>
		/// Static so ContactDataWriter can call it with its own writer. The writer must already
		/// have an element open for this Schedule element to nest under.
		/// </summary>
		public static void WriteScheduleData( XmlTextWriter writer, ScheduleData data )
		{
			if ( data == null ) 
			{
				return;
			}
			writer.WriteStartElement( TAG_SCHEDULE );
			// The three timestamps use InvariantCulture so the text does not depend on the locale
			// of the machine writing the file.
			writer.WriteAttributeString( ATTR_NEXTSCHEDULEDRUN, data.nextScheduledRun.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			writer.WriteAttributeString( ATTR_LASTSCHEDULEDRUN, data.lastScheduledRun.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			writer.WriteAttributeString( ATTR_LASTRUN, data.lastRun.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			// The remaining values use their default ToString.
			writer.WriteAttributeString( ATTR_PERIOD, data.period.ToString() );
			writer.WriteAttributeString( ATTR_DAY, data.day.ToString() );
			writer.WriteAttributeString( ATTR_HOUR, 	data.hour.ToString() );
			writer.WriteAttributeString( ATTR_ISSCHEDULED, data.scheduled.ToString() );

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one UserAccounts wrapper with a UserAccount element per account. Each element
		/// carries only its non-null string fields, followed by optional EmailAddresses and
		/// Attributes children.
		/// </summary>
		private void writeUserAccounts( XmlTextWriter writer, UserAccount2[] accounts )
		{
			if ( accounts == null )
			{
				return;
			}
			writer.WriteStartElement( TAG_USERACCOUNTS );
			
			// Reused on every loop iteration to hold the current attribute's name and value.
			String attrname, attrvalue;

			foreach ( UserAccount2 acct in accounts )
			{
				
				writer.WriteStartElement( TAG_USERACCOUNT );
				if ( acct.systemID != null )
				{
					writer.WriteAttributeString( ATTR_SYSTEMID, acct.systemID );
				}
				if ( acct.storeInternalName != null )
				{
					writer.WriteAttributeString( ATTR_STOREINTERNALNAME, acct.storeInternalName );
				}
				if ( acct.displayName != null )
				{
					writer.WriteAttributeString( ATTR_DISPLAYNAME, acct.displayName );
				}
				if ( acct.workAddress != null )
				{
					writer.WriteAttributeString( ATTR_WORKADDRESS, acct.workAddress );
				}
				if ( acct.city != null )
				{
					writer.WriteAttributeString( ATTR_CITY, acct.city );
				}
				if ( acct.state != null )
				{
					writer.WriteAttributeString( ATTR_STATE, acct.state );
				}
				if ( acct.postalCode != null )
				{
					writer.WriteAttributeString( ATTR_POSTALCODE, acct.postalCode );
				}

				if ( acct.homePhone != null )
				{
					writer.WriteAttributeString( ATTR_HOMEPHONE, acct.homePhone );
				}

				if ( acct.workPhone != null )
				{
					writer.WriteAttributeString( ATTR_WORKPHONE, acct.workPhone );
				}	
				if ( acct.cellPhone != null )
				{
					writer.WriteAttributeString( ATTR_CELLPHONE, acct.cellPhone );
				}	
				if ( acct.fax != null )
				{
					writer.WriteAttributeString( ATTR_FAX, acct.fax );
				}		
				if ( acct.title != null )
				{
					writer.WriteAttributeString( ATTR_TITLE, acct.title );
				}	
				if ( acct.company != null )
				{
					writer.WriteAttributeString( ATTR_COMPANY, acct.company );
				}
				if ( acct.notes != null )
				{
					writer.WriteAttributeString( ATTR_NOTES, acct.notes );
				}
				if ( acct.domainName != null )
				{
					writer.WriteAttributeString( ATTR_DOMAINNAME, acct.domainName );
				}		
				if ( acct.userName != null )
				{
					writer.WriteAttributeString( ATTR_USERNAME, acct.userName );
				}		
				// Child elements come after every attribute of UserAccount, because attributes
				// cannot be added once content has started.
				if ( acct.emailAddresses != null )
				{
					writer.WriteStartElement( TAG_EMAILADDRESSES );
					foreach ( String email in acct.emailAddresses )
					{
						writer.WriteStartElement( TAG_EMAIL );
						writer.WriteAttributeString( ATTR_ADDRESS, email );
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				if ( acct.attributes != null )
				{
					writer.WriteStartElement( TAG_ATTRIBUTES );
					foreach ( AttributeData datum in acct.attributes )
					{
						attrname = datum.name;
						attrvalue	= datum.value;
						writer.WriteStartElement( TAG_ATTRIBUTE );
						writer.WriteAttributeString( ATTR_NAME, attrname );
						// A null value is written as "", so every Attribute element has a value
						// attribute; for example, name="dept" with value null becomes value="".
						writer.WriteAttributeString( ATTR_VALUE, attrvalue == null ? "" : attrvalue );
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Writes the accounts, schedule and config sections in that order, directly under the root
		/// element, with no wrapper of its own. Null sections are skipped.
		/// </summary>
		public void WriteDirectoryData( DirectoryData2 data )
		{
			if ( data == null ) 
			{
				return;
			}
			
			if ( data.accounts != null )
			{
				writeUserAccounts( getWriter(), data.accounts );
			}
			if ( data.scheduleData != null )
			{
				WriteScheduleData( getWriter(), data.scheduleData );
			}
			if ( data.directoryConfigData != null )
			{
				writeDirectoryConfigData( getWriter(), data.directoryConfigData );
			}
			// Flushes so the sections reach the file even if endWrite is called much later.
			getWriter().Flush();
		}

		public void Write( ScheduleData data )
		{
			// Returns quietly when beginWrite has not been called, instead of dereferencing a null
			// writer.
			if ( data == null || getWriter() == null ) return;
			WriteScheduleData( getWriter(), data );
		}

		/// <summary>
		/// Only checks for null before delegating; beginWrite must already have run.
		/// </summary>
		public void Write( DirectoryData2 data )
		{
			if ( data == null ) 
			{
				return;
			}
			WriteDirectoryData( data );
		}

	}

	//==========================================
	//==========================================
	//==========================================

	/// <summary>
	/// This class serializes distribution list data
	/// </summary>
	public class DListDataWriter : XmlDataWriter
	{
		public DListDataWriter( FileStream fs ) : base( fs )
		{}
		
		
		/// <summary>
		/// Same guard as ContactDataWriter.write: only a null, empty or null-first array is
		/// rejected, and later null entries are skipped inside writeDLData.
		/// </summary>
		public void write( WSDistributionListData[] data )
		{
			if ( data == null || data.Length == 0 || data[0] == null )
			{
				return;
			}

			foreach ( WSDistributionListData datum in data )
			{
				writeDLData( getWriter(), datum );
			}

		}
		

		/// <summary>
		/// Writes a single empty DistributionListData element. beginWrite must have run, because
		/// the writer is used without a null check.
		/// </summary>
		public void writeEmptyData()
		{
			XmlTextWriter writer = getWriter();
			writer.WriteStartElement( TAG_DISTRIBUTIONLISTDATA );
			writer.WriteEndElement();
		}


		/// <summary>
		/// Produces one DistributionListData element: optional string attributes, fixed attributes
		/// that are always present, then the AddMembers, DeleteMembers, FullMembers and
		/// EmailAddresses children in that order, each only when non-null.
		/// </summary>
		private void writeDLData( XmlTextWriter writer, WSDistributionListData data )
		{
			if ( data == null )
			{
				return;
			}

			writer.WriteStartElement( TAG_DISTRIBUTIONLISTDATA );
			
			if ( data.distinguishedName != null )
			{
				writer.WriteAttributeString( ATTR_DISTINGUISHEDNAME, data.distinguishedName );
			}
			if ( data.owner != null )
			{
				writer.WriteAttributeString( ATTR_OWNER, data.owner );
			}
			if ( data.displayName != null )
			{	
				writer.WriteAttributeString( ATTR_DISPLAYNAME, data.displayName );
			}
			if ( data.description != null )
			{
				writer.WriteAttributeString( ATTR_DESCRIPTION, data.description );
			}

			// These five values are written on every call, formatted with the default ToString of
			// each value.
			writer.WriteAttributeString( ATTR_LASTMODIFIED, data.lastModifiedTime.ToString() );
			writer.WriteAttributeString( ATTR_CREATETIME, data.createTime.ToString() );

			writer.WriteAttributeString( ATTR_DISPLAY, data.display.ToString() );
			writer.WriteAttributeString( ATTR_DLISTTYPE, 		data.dlistType.ToString() );			
			writer.WriteAttributeString( ATTR_ISDIFF, data.diff.ToString() );

			// Each member list gets its own wrapper, so a reader can tell additions, removals and
			// a full membership snapshot apart.
			if ( data.addMembers != null )
			{
				writer.WriteStartElement( TAG_ADDMEMBERS );
				foreach ( WSDistributionListMember mbr in data.addMembers )
				{	
					writeDLMember( writer, mbr );
				}
				writer.WriteEndElement();
			}

			if ( data.deleteMembers != null )
			{
				writer.WriteStartElement( TAG_DELETEMEMBERS );
				foreach ( WSDistributionListMember mbr in data.deleteMembers )
				{
					writeDLMember( writer, mbr );
				}
				writer.WriteEndElement();
			}

			if ( data.fullMembers != null )
			{
				writer.WriteStartElement( TAG_FULLMEMBERS );
				foreach ( WSDistributionListMember mbr in data.fullMembers )
				{
					writeDLMember( writer, mbr );
				}
				writer.WriteEndElement();
			}

			// Written last, after the member lists. An empty array yields an empty EmailAddresses
			// element, and a null one yields none.
			if ( data.emailAddresses != null )
			{
				writer.WriteStartElement( TAG_EMAILADDRESSES );
				foreach ( String email in data.emailAddresses )
				{
					writer.WriteStartElement( TAG_EMAIL );
					writer.WriteAttributeString( ATTR_ADDRESS, email );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}



			writer.WriteEndElement();
		}

		/// <summary>
		/// member must be non-null. Only its string fields are optional; memberType is always
		/// written using its ToString.
		/// </summary>
		private void writeDLMember( XmlTextWriter writer, WSDistributionListMember member )
		{
			writer.WriteStartElement( TAG_DISTRIBUTIONLISTMEMBER );
			if ( member.displayName != null )
			{
				writer.WriteAttributeString( ATTR_DISPLAYNAME, member.displayName );
			}
			if ( member.distinguishedName != null )
			{	
				writer.WriteAttributeString( ATTR_DISTINGUISHEDNAME, member.distinguishedName );
			}
			if ( member.emailAddress != null )
			{
				writer.WriteAttributeString( ATTR_EMAILADDRESS, member.emailAddress );
			}
			writer.WriteAttributeString( ATTR_MEMBERTYPE, member.memberType.ToString() );
			writer.WriteEndElement();
		}

	}



}
