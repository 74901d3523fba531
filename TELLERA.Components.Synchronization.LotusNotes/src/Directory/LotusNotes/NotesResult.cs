using System;
using System.Collections;
using System.Collections.Specialized;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// The items of one Notes document: each name (without case, as Notes names items) with its
	/// values, beside the document's unique id and times.
	/// </summary>
	public class NotesResult
	{
		public const string UNIQUE_ID = "$UniversalID";
		public const string CREATION_TIME = "$Created";
		public const string MODIFIED_TIME = "$LastModified";

		private readonly Hashtable m_result = new Hashtable(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Item name to its StringCollection of values.
		/// </summary>
		public Hashtable Result
		{
			get { return m_result; }
		}

		public void Add(string name, string value)
		{
			StringCollection values = new StringCollection();
			values.Add(value);
			Add(name, values);
		}

		public void Add(string name, StringCollection values)
		{
			m_result[name] = values;
		}

		/// <summary>
		/// The first value of the item, or "" when the document has none.
		/// </summary>
		public string GetProperty(string name)
		{
			StringCollection values = (StringCollection) m_result[name];
			return values == null || values.Count == 0 ? "" : values[0];
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return m_result.GetEnumerator();
		}
	}
}
