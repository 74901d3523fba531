using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Search filters the EWS sync sessions share.
    /// </summary>
    public static class SearchFilters
    {
        private const string PDL_MESSAGE_CLASS = "IPM.DistList";
        private const string CONTACT_MESSAGE_CLASS = "IPM.Contact";

        /// <summary>Personal distribution lists (Outlook contact groups).</summary>
        public static readonly SearchFilter PersonalDistributionLists = new SearchFilter.IsEqualTo(ItemSchema.ItemClass, PDL_MESSAGE_CLASS);

        /// <summary>Contacts.</summary>
        public static readonly SearchFilter Contacts = new SearchFilter.IsEqualTo(ItemSchema.ItemClass, CONTACT_MESSAGE_CLASS);
    }
}
