/*
 * Orders list view items by the text of one sub-item column, in either direction. Callers set
 * Column and SortDirection, or flip the direction with InvertSortOrder, before sorting. Compare
 * reads that state and multiplies its raw text comparison by the stored sign.
 */
using System.Collections;
using System.Windows.Forms;


namespace TELLERA.Recovery.UI.Util
{
	/// <summary>
	/// This class is an implementation of the 'IComparer' interface.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
        public enum Direction
        {
            Ascending = 1,
            Descending = -1
        }

        /// <summary>
        /// Kept as +1 or -1 so results can be multiplied by it, and casting either Direction value
        /// gives exactly these numbers.
        /// </summary>
        private int m_sortDirection = 1;
        public Direction SortDirection
        {
            get { return m_sortDirection == 1 ? Direction.Ascending : Direction.Descending; }
            set { m_sortDirection = (int)value; }
        }

        private int m_sortColumn;
	    public int Column
        {
            get { return m_sortColumn; }
            set { m_sortColumn = value;}
        }

        public void InvertSortOrder()
        {
            this.m_sortDirection = -this.m_sortDirection;
        }

        public int Compare(object x, object y)
        {
            ListViewItem lvi1 = (ListViewItem)x;
            ListViewItem lvi2 = (ListViewItem)y;

            // Items that lack the sort column are placed first when ascending.
            if (lvi1.SubItems.Count <= m_sortColumn)
            {
                if (lvi2.SubItems.Count <= m_sortColumn)
                    return 0;
                return -m_sortDirection;
            }

            string v1 = lvi1.SubItems.Count <= m_sortColumn ? null : lvi1.SubItems[m_sortColumn].Text;
            string v2 = lvi2.SubItems.Count <= m_sortColumn ? null : lvi2.SubItems[m_sortColumn].Text;

		    // A null v2 means y lacks the column, so x sorts after it before the direction is
		    // applied.
		    int compareResult = v1 == null 
                ? v2 == null ? 0 : -1
                : v2 == null 
                    ? 1 
                    : string.Compare(v1, v2);

		    return m_sortDirection * compareResult;
		}
	}
}
