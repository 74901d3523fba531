using System.Collections;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// A sorted collection of key-values pairs, where the key is a non-case-sensistive string
	/// </summary>
	public class SortedStringMap : SortedList
	{
		public SortedStringMap() : base(new CaseInsensitiveComparer())
		{
		}
	}
}
