using System.Collections;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// The documents found in a Notes view, in view order.
	/// </summary>
	public class NotesResults
	{
		private readonly ArrayList m_results = new ArrayList();

		public IList Results
		{
			get { return m_results; }
		}

		public int Count
		{
			get { return m_results.Count; }
		}

		public NotesResult this[int index]
		{
			get { return (NotesResult) m_results[index]; }
		}

		public void Add(NotesResult result)
		{
			m_results.Add(result);
		}
	}
}
