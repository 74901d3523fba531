/*
 * Sorted list that orders and looks up keys ignoring case.
 */
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class CaseInsensitiveSortedList : SortedList
    {
        public CaseInsensitiveSortedList() : base(new CaseInsensitiveComparer())
        {
        }
    }
}
