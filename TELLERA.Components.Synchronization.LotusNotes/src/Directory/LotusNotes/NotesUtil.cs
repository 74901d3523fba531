using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using log4net;
using Domino;
using TELLERA.Components.Synchronization.Mailbox;

using TELLERA.Utils.Mail;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{

	/// <summary>
	/// Utility methods for Notes directory data.
	/// </summary>
	public class NotesUtil
	{

		/// <summary>
		/// Log output goes under the NotesUsersAsynch logger name.
		/// </summary>
		static private readonly ILog s_logger = LogManager.GetLogger(typeof(NotesUsersAsynch));

		// ***************
		#region -- Debugging Methods --

		/// <summary>
		/// Print out Notes search result of users
		/// </summary>
		/// <param name="results"></param>
		public static void Print(NotesResults results)
		{
			for (int cntRslt=0; cntRslt<results.Count; cntRslt++) 
			{

				Console.WriteLine("result({0}) = ",cntRslt);

				Print(results[cntRslt]);

				Console.WriteLine();
			}

		}

		/// <summary>
		/// Print out a Notes search result
		/// </summary>
		/// <param name="result"></param>
		public static void Print(NotesResult result)
		{
			IDictionaryEnumerator fieldEnum = result.GetEnumerator();

			while (fieldEnum.MoveNext()) 
			{
				string fieldname = (string)fieldEnum.Key;

				StringCollection values = (StringCollection)fieldEnum.Value;

				Console.Write(fieldname +" = ");        

				foreach (string val in values)
				{
					Console.Write(val +"  ");        

				}

				Console.WriteLine();        
			}
			Console.WriteLine();        

		}


		/// <summary>
		/// Print out Notes users found
		/// </summary>
		/// <param name="users"></param>
		public static void Print(IUserEnumerable users)
		{
			// Every element must be a UserAccount, or the cast throws.
			foreach (UserAccount user in (IEnumerable)users) 
			{
				Print(user);

				Console.WriteLine();
			}

		}

		/// <summary>
		/// Print out one Notes user
		/// </summary>
		/// <param name="user"></param>
		public static void Print(UserAccount user)
		{
			Console.WriteLine("systemID = " +user.SystemID);        
			Console.WriteLine("mailboxID = " +user.MailboxID);        
			Console.WriteLine("cellPhone = " +user.MobileNumber);        
			Console.WriteLine("city = " +user.City);        
			Console.WriteLine("company = " +user.Company);        
			Console.WriteLine("displayName = " +user.DisplayName);        

			Console.Write("email addressess = ");        
			foreach (string email in user.EmailAddresses) 
			{
				Console.Write(email +"  ");        
			}
			Console.WriteLine();        

			Console.WriteLine("fax = " +user.FaxNumber);        
			Console.WriteLine("homePhone = " +user.HomePhone);        
			Console.WriteLine("homeServerDistinguishedName = " +user.HomeServerDistinguishedName);        
			Console.WriteLine("homeServerDisplayName = " +user.HomeServerDisplayName);        
			Console.WriteLine("homeStoreDistinguishedName = " +user.HomeStoreDistinguishedName);        

			Console.WriteLine("notes = " +user.Notes);        
			Console.WriteLine("postalCode = " +user.PostalCode);        
			Console.WriteLine("state = " +user.State);        
			Console.WriteLine("title = " +user.Title);        
			Console.WriteLine("userID = " +user.UserID);        

			Console.WriteLine("workAddress = " +user.WorkAddress);        
			Console.WriteLine("workPhone = " +user.WorkPhone);        
		}

		/// <summary>
		/// Print out a contact
		/// </summary>
		/// <param name="contact"></param>
		public static void Print(ContactAccount contact)
		{
			Console.WriteLine("Unique ID = " +contact.contactID);        
			Console.WriteLine("Creation Time = " +contact.CreatedTime);        
			Console.WriteLine("Modified Time = " +contact.LastModifiedTime);        

			Console.WriteLine("name = " +contact.name);        
			Console.WriteLine("company = " +contact.company);        
			Console.WriteLine("cellPhone = " +contact.cellPhone);        
			Console.WriteLine("homePhone = " +contact.homePhone);        
			Console.WriteLine("homeAddress = " +contact.homeAddress);        
			Console.WriteLine("homeCity = " +contact.homeCity);        
			Console.WriteLine("homeState = " +contact.homeState);        
			Console.WriteLine("homePostalCode = " +contact.homePostalCode);        
			Console.WriteLine("workPhone = " +contact.workPhone);        
			Console.WriteLine("workAddress = " +contact.workAddress);        
			Console.WriteLine("workCity = " +contact.workCity);        
			Console.WriteLine("workState = " +contact.workState);        
			Console.WriteLine("workPostalCode = " +contact.workPostalCode);        

			Console.Write("email addressess = ");        
			foreach (string email in contact.emailAddresses) 
			{
				Console.Write(email +"  ");        
			}
			Console.WriteLine();        

			Console.WriteLine("fax = " +contact.fax);        
			Console.WriteLine("notes = " +contact.notes);        
			Console.WriteLine("title = " +contact.title);        
		}


		/// <summary>
		/// Print out Notes groups found
		/// </summary>
		/// <param name="groups"></param>
		public static void Print(NotesGroupsAsynch groups)
		{
			IEnumerator enums = groups.GetEnumerator();

			while ( enums.MoveNext() )
			{
				// Every element must be a DistributionList, or the cast throws.
				Print((DistributionList)enums.Current);

				Console.WriteLine();
			}

			Console.WriteLine();
		}

		/// <summary>
		/// Print out one Notes group
		/// </summary>
		/// <param name="dlist"></param>
		public static void Print(DistributionList dlist)
		{
			dlist.Print();
		}

		/// <summary>
		/// Print out one DistributionListMember of a distribution list
		/// </summary>
		/// <param name="dlmember"></param>
		public static void Print(DistributionListMember dlmember)
		{
			Console.WriteLine("Type = {0}", dlmember.MemberType);        
			Console.WriteLine("Distinguished Name = {0}", dlmember.DistinguishedName);        
			Console.WriteLine("Display Name = {0}", dlmember.DisplayName);        
			Console.WriteLine("Email = {0}", dlmember.EmailAddress);        
		}

		#endregion

		// *************
		// Write out to XML forms
		#region -- XML Serialization --

		/// <summary>
		/// Write Notes Results
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="users"></param>
		public static void Write(XmlWriter writer, IUserEnumerable users)
		{
			// All users go inside one <chunk> element, each as a <user> with attributes and one
			// <email> child per address.
			writer.WriteStartElement("chunk");

			// write users
			IEnumerator enums = ((IEnumerable) users).GetEnumerator();

			while (enums.MoveNext())
			{
				UserAccount user = (UserAccount) enums.Current;

				// write user
				Write(writer, user);
			}

			writer.WriteEndElement(); //</chunk>

		}

		/// <summary>
		/// Write out a NotesUserAccount
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="user"></param>
		public static void Write(XmlWriter writer, UserAccount user)
		{
			writer.WriteStartElement("user");

			writer.WriteAttributeString("systemID", user.SystemID);
			writer.WriteAttributeString("store", user.HomeStoreDistinguishedName);
			writer.WriteAttributeString("displayName", user.DisplayName);

			writer.WriteAttributeString("workAddress", user.WorkAddress);
			writer.WriteAttributeString("city", user.City);
			writer.WriteAttributeString("state", user.State);
			writer.WriteAttributeString("postalCode", user.PostalCode);
			writer.WriteAttributeString("homePhone", user.HomePhone);
			writer.WriteAttributeString("workPhone", user.WorkPhone);
			writer.WriteAttributeString("cellPhone", user.MobileNumber);
			writer.WriteAttributeString("fax", user.FaxNumber);
			writer.WriteAttributeString("title", user.Title);
			writer.WriteAttributeString("company", user.Company);
			writer.WriteAttributeString("notes", user.Notes);

			// write mail address
			foreach (string email in user.EmailAddresses) 
			{
				writer.WriteStartElement("email");
				writer.WriteAttributeString("address", email);
				writer.WriteEndElement();  // </email>
			}

			writer.WriteEndElement();  // </user>
		}

		/// <summary>
		/// Write out the customer element with topology and users
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="topoData"></param>
		/// <param name="users"></param>
		public static void Write(XmlWriter writer, TopologyData topoData, IUserEnumerable users)
		{
			writer.WriteStartElement("customer");
			// The credential attributes are always written empty. Only the source name comes from
			// topoData.
			writer.WriteAttributeString("username", "");
			writer.WriteAttributeString("password", "");
			writer.WriteAttributeString("source", topoData.sourceName);

			// Output order is admin groups, then routing groups, then the user chunk, so topology
			// comes before users in the document.
			WriteAdminGroups(writer, topoData.adminGroups);

			WriteRoutingGroups(writer, topoData.routingGroups);

			// write users
			Write(writer, users);

			writer.WriteEndElement();  // <customer...
		}

		/// <summary>
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="adminGroups"></param>
		public static void WriteAdminGroups(XmlWriter writer, IList adminGroups)
		{
			// Nested as adminGroup > server > store, each level with internal and display names.
			foreach (Site adminGroup in adminGroups)
			{
				writer.WriteStartElement("adminGroup");
				writer.WriteAttributeString("internalName", adminGroup.internalName);
				writer.WriteAttributeString("displayName", adminGroup.displayName);

				foreach (Server server in adminGroup.servers)
				{
					writer.WriteStartElement("server");
					writer.WriteAttributeString("internalName", server.internalName);
					writer.WriteAttributeString("displayName", server.displayName);

					foreach (Store store in server.stores)
					{
						writer.WriteStartElement("store");
						writer.WriteAttributeString("internalName", store.internalName);
						writer.WriteAttributeString("displayName", store.displayName);

						writer.WriteEndElement();
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="routingGroups"></param>
		public static void WriteRoutingGroups(XmlWriter writer, IList routingGroups)
		{
			foreach (Site routingGroup in routingGroups)
			{
				writer.WriteStartElement("routingGroup");
				writer.WriteAttributeString("internalName", routingGroup.internalName);       
				writer.WriteAttributeString("displayName", routingGroup.displayName);       

				// Routing groups list only server internal names, as <rgServer>, with no stores.
				foreach (Server server in routingGroup.servers)
				{
					writer.WriteStartElement("rgServer");
					writer.WriteAttributeString("internalName", server.internalName);       
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		#endregion


		// ********** STATIC Utility METHODS

		//******
		// Parsing methods
		#region -- XML Tag Construction --

		/// <summary>
		/// Get the server displayName from the server full name.
		/// </summary>
		/// <param name="mailServer"></param>
		/// <returns></returns>
		static public string GetServerDisplayName(string mailServer)
		{
			StringBuilder name = new StringBuilder();   

			// Splits on both '/' and ',' and keeps the text after the first '=' of each part, so
			// "CN=Mail01/O=Acme" and "CN=Mail01,O=Acme" both give "Mail01/Acme". Empty parts, as
			// from a trailing '/', still add a '/'.
			string[] parts = mailServer.Split("/,".ToCharArray());

			foreach (string part in parts) 
			{
				if (name.Length > 0)
					name.Append('/');

				int pos = part.IndexOf('=');

				// pos > 0 keeps a part with no '=', or one that starts with '=', exactly as it is.
				if (pos > 0)
					name.Append(part.Substring(pos+1));
				else
					name.Append(part);
			}

			return name.ToString();
		}


		/// <summary>
		/// Only get the user name from the Notes full name in the Domino Directory, e.g. 
		/// CN=Joe Test/OU=Test/O=Example
		/// </summary>
		/// <param name="fullname"></param>
		/// <returns></returns>
		static public string GetUserDisplayName(string fullname)
		{
			string displayName = "";

			if (fullname != "")
			{
				// Case-insensitive. Takes the text after the first CN= up to the next '/': "CN=Joe
				// Test/OU=Test/O=Example" gives "Joe Test". Input without CN= comes back
				// unchanged, and "" gives "".
				Regex regex = 
					new Regex("CN=(?<displayName>[^/]*)",RegexOptions.IgnoreCase);

				Match m = regex.Match(fullname);
				if (m.Success) {
					displayName = m.Result("${displayName}");
				}
				else {
					displayName = fullname;
				}

			}
			return displayName;
		}

		/// <summary>
		/// Only get the mail domain from the asaddress@domain.com
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		static public string GetMailDomain(string email)
		{
			string maildomain = "";

			if (email != "")
			{
				Regex regex = 
					new Regex("@(?<maildomain>.*)",RegexOptions.IgnoreCase);

				Match m = regex.Match(email);
				if (m.Success) {
					maildomain = m.Result("${maildomain}");
				}
			}
			return maildomain;
		}

		/// <summary>
		/// determine if the string is a distinguishedName format
		/// </summary>
		/// <param name="str"></param>
		/// <returns>the first letter of the last part of the displayName (lastname) ; null if not in distinguishedName format</returns>
		static public string IsDistinguishedName(string str)
		{
			string lastname = null;

			if (str != null && str.Length > 0) 
			{
				// Case-sensitive, unlike GetUserDisplayName, so "cn=Joe Test" gives null. The
				// result is one character: the first letter of the last space-separated word.
				// "CN=Joe Q Test/O=Example" gives "T", the lastInitial key GetPerson expects.
				Regex regex = 
					new Regex("CN=(?<displayName>[^/]*)");
				Match m = regex.Match(str);
				if (m.Success) {
					string displayName = m.Result("${displayName}");
					// there may be a middle initial/name, pick up the last name only.
					string[] displaynames = displayName.Split(" ".ToCharArray());
					if (displaynames.Length > 0) {
						string last = displaynames[displaynames.Length-1];
						lastname = new String(last[0],1);
					}
				}
			}

			return lastname;
		}

		/// <summary>
		/// return the mailbox e-mail address for the string.  return null for invalid address
		/// </summary>
		/// <param name="str"></param>
		/// <returns>the mailbox; Null for invalid address</returns>
		static public string IsValidEmailAddress(string str)
		{
			string mailbox = null;
			if (str != null && str.Length > 0) 
			{

				// Returns the parser's Mailbox, not the input string. Null, empty or rejected
				// input gives null.
				Rfc822AddressParser parser = new Rfc822AddressParser();
				parser.Parse(str);
				if (parser.IsValid) {
					mailbox = parser.Mailbox;
				}
			}

			return mailbox;
		}

		/// <summary>
		/// Return true if the string is made up of words and spaces in any combinations
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		static public bool IsWordsAndSpaces(string str)
		{
			bool valid = false;
			if (str != null && str.Length > 0) 
			{
				// The pattern is not anchored, so the string is valid only when the first match
				// covers all of it. "Joe Test " is true. " Joe" is false because the match starts
				// at 'J', and "Joe-Test" is false because the match stops at '-'.
				Regex regex = new Regex(@"(\w+\s*)+");
				Match m = regex.Match(str);
				if (m.Success) {
					valid = str.Equals(m.Value);
				}
			}
			return valid;
		}

		/// <summary>
		/// Get a Notes Person document of the name
		/// </summary>
		/// <param name="namesDb"></param>
		/// <param name="lastInitial"></param>
		/// <param name="distinguishedName"></param>
		/// <returns></returns>
		static public NotesDocument GetPerson(NotesDatabase namesDb, 
			string lastInitial,
			string distinguishedName)
		{
			// The keys are matched in this order against the first two sorted columns of
			// ($People): last initial, then the distinguished name. The true argument asks for an
			// exact match.
			object[] keys = { lastInitial, distinguishedName };

			// Look up the person in the People view
			NotesView view = namesDb.GetView("($People)");

			return view.GetDocumentByKey(keys, true);
		}

		/// <summary>
		/// Get a Notes Person document of the name
		/// </summary>
		/// <param name="namesDb"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		static public NotesDocument GetPerson(NotesDatabase namesDb, string name)
		{
			// A full-text search filters the ($People) view down to the hits. Only the first hit
			// is returned.
			string fullQuery = string.Format("field Fullname contains \"{0}\"", name);

			NotesView view = namesDb.GetView("($People)");

			view.FTSearch(fullQuery, 0);

			// Read the first document before Clear(). Clear() removes the search filter, so later
			// lookups on this view see every document again.
			NotesDocument userDoc = view.GetFirstDocument();

			view.Clear();

			return userDoc;
		}

		/// <summary>
		/// Get a Notes Group document of the name
		/// </summary>
		/// <param name="namesDb"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		static public NotesDocument GetGroup(NotesDatabase namesDb, string name)
		{
			// Get the only one 
			NotesView view = namesDb.GetView("Groups");
			// Exact match on the first sorted column of the Groups view.
			return view.GetDocumentByKey(name, true);
		}

		/// <summary>
		/// Get a Notes search text for the distingushed name
		/// </summary>
		/// <param name="distinguishedName"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		static public string GetSearchString(string distinguishedName, string fieldName)
		{
			// One "contains" clause per '/'-separated part, joined with '&'. "CN=Joe
			// Test/O=Example" with field FullName gives: field FullName contains "Joe Test" &
			// field FullName contains "Example". A part without '=' is used whole, since IndexOf
			// returns -1 and the substring starts at 0.
			string[] keys = distinguishedName.Split("/".ToCharArray());

			for (int i = 0; i < keys.Length; i++) 
			{
				int pos = keys[i].IndexOf("=");
				keys[i] = keys[i].Substring(pos+1);
			}

			StringBuilder builder = new StringBuilder();  

			for (int i = 0; i < keys.Length; i++) 
			{
				if (i != 0) {
					builder.Append(" & ");
				}
				builder.Append("field ");
				builder.Append(fieldName);
				builder.Append(" contains \"");
				builder.Append(keys[i]);
				builder.Append("\"");
			}


			return builder.ToString();
		}



		/// <summary>
		/// Read all items of a Notes document into a NotesResult
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		static public NotesResult GetNotesResult(NotesDocument doc)
		{
			NotesResult result = new NotesResult();

			// The universal ID is stored in lower case. Compare it only with IDs in the same case.
			string uniqID = doc.UniversalID.ToLower();
			result.Add(NotesResult.UNIQUE_ID, uniqID);
			result.Add(NotesResult.CREATION_TIME, doc.Created.ToString());
			result.Add(NotesResult.MODIFIED_TIME,doc.LastModified.ToString());

			// Every item is read. An item with a null name, or one that throws while being read,
			// is logged and skipped, and the others are still added.
			object[] items = (object[])doc.Items;

			for (int i = 0; i < items.Length; i++) 
			{
				string key = "<unknown>";
				StringCollection fvalues = new StringCollection();

				NotesItem item = (NotesItem)items[i];
				try
				{
					key = item.Name;

					if (key == null) 
					{
						s_logger.Debug("Skipping null doc item for " + uniqID);
						continue;
					}

					// Text joins multi-valued items with ';', so it is split back into separate
					// values. A single value that itself contains ';' is split too. A null Text
					// becomes one empty value.
					string val = item.Text;
					if (val == null) 
					{
						fvalues.Add("");
					}
					else if (val.IndexOf(";") == -1) 
					{
						fvalues.Add(val);
					}
					else 
					{
						string[] parts = val.Split(";".ToCharArray());
						foreach (string part in parts)
							fvalues.Add(part);
					}

					result.Add(key, fvalues);
				}
				catch (Exception ex)
				{
					s_logger.Debug("Can't read doc item '" + key + "' for " + uniqID + ", skipping ...", ex); 
				}

			}

			return result;
		}

		/// <summary>
		/// Turn mail Address List to SMTP address string
		/// </summary>
		/// <returns></returns>
		static public string GetSMTPAddresses(IList AddressList)
		{
			StringBuilder addrStr = new StringBuilder();   

			bool comma = false;
			addrStr.Append("");

			foreach (TELLERA.Components.Synchronization.Mailbox.Address addr in AddressList) 
			{
				if (comma) {
					addrStr.Append(", ");
				}

				addrStr.Append(addr.SMTPAddress);

				comma = true;
			}

			return addrStr.ToString();
		}

		/// <summary>
		/// Write the contents to a file
		/// </summary>
		/// <param name="contents"></param>
		/// <param name="filename"></param>
		static public void WriteToFile(string contents, string filename)
		{
			// An existing file is overwritten.
			using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(filename))
			{
				outfile.Write(contents);
			}

		}

		/// <summary>
		/// Get all values of a document item, joined by ';'
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		static public string GetItemValue(NotesDocument doc, string fieldName)
		{
			StringBuilder builder = new StringBuilder();

			// Values are joined with ';': ["a","b"] gives "a;b". Only text items work, because
			// other value types fail the string cast.
			object[] itemVaue = (object[])doc.GetItemValue(fieldName);

			for (int i = 0; i < itemVaue.Length; i++) 
			{
				if (i !=0) {
					builder.Append(";");
				}
				builder.Append((string)itemVaue[i]);        
			}

			return builder.ToString();
		}

		/// <summary>
		/// Get the first value of a document item
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		static public string GetFirstItemValue(NotesDocument doc, string fieldName)
		{
			object[] itemVaue = (object[])doc.GetItemValue(fieldName);

			// An empty value array gives "".
			if (itemVaue.Length > 0) {
				return (string)itemVaue[0];
			}

			return "";
		}

		/// <summary>
		/// Return true if the document item has a non-empty first value
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		static public bool HasProperty(NotesDocument doc, string fieldName)
		{
			// True only when the first value is non-empty. Later values are ignored.
			string value = GetFirstItemValue(doc, fieldName);
			return (value != null && value.Length > 0);

		}

		#endregion


	}
}
