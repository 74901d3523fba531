using System.Collections.Generic;
using System.Linq;

namespace LANDETRO.OneMail.Installation.UI.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Splits the items into lists of size items in order; the last one may be shorter.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this IEnumerable<T> source, int size)
        {
            return source.Select((item, index) => new { item, index })
                .GroupBy(x => x.index / size, x => x.item)
                .Select(g => g.ToList()).ToList();
        }
    }
}
