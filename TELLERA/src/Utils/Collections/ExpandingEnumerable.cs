using System.Collections;
using TELLERA.Utils.Collections;

namespace TELLERA.Utils.Collections
{
  /// <summary>
  /// Enumerable wrapper over any IEnumerator.
  /// </summary>
  public class ExpandingEnumerable : GenericEnumerable
  {
    /// <summary>
    /// Passes the enumerator to GenericEnumerable unchanged, so enumerating this object walks that
    /// same enumerator.
    /// </summary>
    public ExpandingEnumerable( IEnumerator enumerator ):base(enumerator)
		{
    }
	}
}
