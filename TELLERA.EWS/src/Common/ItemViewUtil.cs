using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Common
{
    public static class ItemViewUtil
    {
        /// <summary>
        /// Create ItemView for Lync Archive Exporter
        /// </summary>
        public static ItemView CreateItemViewForLyncArchive(int pageSize, int offset, ItemTraversal it = ItemTraversal.Shallow)
        {
            ItemView itemView = new ItemView(pageSize, offset);

            itemView.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, ItemSchema.DateTimeReceived);

            // sort them by date received in descending order
            itemView.OrderBy.Add(ItemSchema.DateTimeReceived, SortDirection.Descending);

            itemView.Traversal = it;

            return itemView;
        }
    }
}
