/*
 * Enumerates the group documents of a view as DistributionList objects, building each one only
 * when it is asked for. The class is its own enumerator. MoveNext advances a single current
 * document and skips groups whose resolved member list is empty, while Current builds a
 * DistributionList from that document on each read. Members come from the semicolon-separated
 * Members item. Each token is looked up in the database given to the constructor, either as a
 * group, a plain e-mail address or a person.
 */
using System;
using System.Collections;
using log4net;
using Domino;
using System.IO;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// Implements an enumerable collection that does not need to do all of the work before returning
	/// </summary>
	public class NotesGroupsAsynch : IDListEnumerable, IEnumerator
	{
		private static readonly ILog logger = LogManager.GetLogger(typeof(NotesGroupsAsynch));

		private NotesDatabase _db;
		private NotesView _view;
		/// <summary>
		/// Null means before the first document or past the last one, and both MoveNext and Reset
		/// depend on this.
		/// </summary>
		private NotesDocument _currentDoc = null;

		#region Constructor

		public NotesGroupsAsynch()
		{
		}

		public NotesGroupsAsynch( NotesDatabase db, NotesView view)
		{
			_db = db;
			_view = view;
		}

		#endregion

		/// <summary>
		/// Returns this, so every enumeration of one instance shares a single position, and two
		/// loops over the same instance interfere.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this;
		}

		#region IDisposable Members

		private bool _isDisposed = false;

		void IDisposable.Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose( bool isDisposing )
		{
			if ( _isDisposed )
			{
				return;
			}

			if ( isDisposing )
			{
				this._currentDoc = null;
				this._view = null;
				this._db = null;
			}

			_isDisposed = true;
		}

		public void Dispose()
		{
			((IDisposable)this).Dispose();
		}

		~NotesGroupsAsynch()        
		{
			Dispose(false);
		}

		#endregion


		#region IDListEnumerable Members

		/// <summary>
		/// Each read rebuilds the group, including every member lookup, so two reads give two
		/// separate objects.
		/// </summary>
		public object Current
		{
			get { return GetCurrentGroup(); }
		}

		/// <summary>
		/// To test for members, both branches build each candidate group in full and skip it when
		/// none resolved. When the view runs out, the method returns false and _currentDoc is null
		/// again, so a further call starts over at the first document. For example, with groups A
		/// (no resolvable members) and B, the first call skips A and stops on B, and the second
		/// returns false.
		/// </summary>
		public bool MoveNext()
		{
			bool result = true;
			if (_currentDoc == null)
			{
				_currentDoc = _view.GetFirstDocument();

                while (_currentDoc != null && GetCurrentGroup().Members.Length == 0)
                {
                    _currentDoc = _view.GetNextDocument(_currentDoc);
                }

                if (_currentDoc == null)
				{
					result = false;
				}

			}
			else
			{
				_currentDoc = _view.GetNextDocument(_currentDoc);

                while (_currentDoc != null && GetCurrentGroup().Members.Length == 0)
                {
                    _currentDoc = _view.GetNextDocument(_currentDoc);
                }

                if (_currentDoc == null)
				{
					result = false;
				}
			}
			return result;
		}

		public void Reset()
		{
			_currentDoc = null;
		}

		private DistributionList GetCurrentGroup()
		{
			if (_currentDoc == null)
				return null;
			
			DistributionList group = new DistributionList();
            string displayName = NotesUtil.GetItemValue(_currentDoc, "Listname");
			group.DisplayName = displayName;
			group.Description = NotesUtil.GetItemValue(_currentDoc, "ListDescription");
			group.DistinguishedName = _currentDoc.UniversalID.ToLower();
            group.AddEmailAddress(NotesUtil.GetItemValue(_currentDoc, "InternetAddress"));
			// DateTime.Parse uses the current culture and throws FormatException on text it cannot
			// read.
			group.LastModifiedTime = DateTime.Parse(_currentDoc.LastModified.ToString());
			group.CreatedTime = DateTime.Parse(_currentDoc.Created.ToString());

			// The members of the group are delimited by semi-colons.
			// A member may be a group, an e-mail address or a user's distinguished name.
			string groupMembers = NotesUtil.GetItemValue(_currentDoc, "Members");

			// Split keeps empty entries, so "A;;B" gives three tokens, and each one still goes
			// through the checks below.
			string[] processArray = groupMembers.Split(";".ToCharArray());

			foreach (string myString in processArray)
			{
                // Tokens that pass IsWordsAndSpaces are tried only as group names, and one with no
                // matching group is dropped without a log entry.
                if (NotesUtil.IsWordsAndSpaces(myString))
				{
					NotesDocument doc = NotesUtil.GetGroup(_db, myString);

					if (doc != null)
					{
                        string memDisplayName = NotesUtil.GetItemValue(doc, "Listname");
                        string memDn = doc.UniversalID.ToLower();
                        string memPrimaryAddress = NotesUtil.GetItemValue(doc, "InternetAddress");

						DistributionListMember dlMember = new DistributionListMember(memDn, memDisplayName, memPrimaryAddress, DListDataType.GROUP);
						group.AddMember(dlMember);
					}
				}
				else
				{
                    string address = NotesUtil.IsValidEmailAddress(myString);
					if (address != null)
					{
						// we got an e-mail address, not a user or group
						string memDisplayName = myString;
						// No document backs a bare address, so its lowercased text also serves as
						// the member's distinguished name.
						string memDn = myString.ToLower();
						string memPrimaryAddress = myString;

						DistributionListMember dlMember = new DistributionListMember(memDn, memDisplayName, memPrimaryAddress, DListDataType.UNKNOWN);
						group.AddMember(dlMember);
					}
					else
					{
                        string s = NotesUtil.IsDistinguishedName(myString);
						if (s != null)
						{
							// we have to first try and match the distinguished match, then as a back up the display name.
						    NotesDocument foundDoc = NotesUtil.GetPerson(_db, s, myString) ?? NotesUtil.GetPerson(_db, NotesUtil.GetUserDisplayName(myString));

							if (foundDoc != null)
							{
                                string memDisplayName = NotesUtil.GetFirstItemValue(foundDoc, "Fullname");
                                string memDn = foundDoc.UniversalID.ToLower();
                                string memPrimaryAddress = NotesUtil.GetItemValue(foundDoc, "InternetAddress");

								DistributionListMember dlMember = new DistributionListMember(memDn, memDisplayName, memPrimaryAddress, DListDataType.USER);
								group.AddMember(dlMember);
							}
							else
							{
								logger.Error("Unable to add the following user: "+myString+" to distribution list: "+displayName+". Reason: Unable to find the NotesDocument for user.");
							}
						}
					}
				}
			}
			return group;
		
		}

		#endregion
	}
}
