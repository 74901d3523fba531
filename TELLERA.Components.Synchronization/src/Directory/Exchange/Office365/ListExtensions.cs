using System.Collections;

namespace TELLERA.Components.Synchronization.Directory.Exchange.Office365
{
	/// <summary>
	/// Collection helpers for the non-generic lists the topology keeps.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>Adds every item of the collection to the end of the list.</summary>
		public static void AddRange(this IList list, ICollection items)
		{
			foreach (object item in items)
			{
				list.Add(item);
			}
		}
	}
}
