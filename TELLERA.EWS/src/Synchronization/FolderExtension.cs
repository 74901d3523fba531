/*
 * Adds a Folder helper that returns an extended property's value, whatever TryGetProperty reports.
 */
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    public static class FolderExtension
    {
        public static object TryGetLoadedProperty(this Folder item, ExtendedPropertyDefinition prop)
        {
            object retval;
            item.TryGetProperty(prop, out retval);
            return retval;
        }
    }
}
