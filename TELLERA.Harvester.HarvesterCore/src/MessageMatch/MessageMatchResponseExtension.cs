/*
 * Converts between the integer matchType on a service response and MessageImportStatus by plain
 * casts, with no range check, so an unknown integer becomes an undefined enum value.
 */
using TELLERA.Datacenter.Legacy.MessageService;

namespace TELLERA.Harvester.HarvesterCore.MessageMatch
{
    public static class MessageMatchResponseExtension
    {
        public static MessageImportStatus MatchStatusGet(this MessageMatchResponse obj)
        {
            return (MessageImportStatus)obj.matchType;
        }

        public static void MatchStatusSet(this MessageMatchResponse obj, MessageImportStatus value)
        {
            obj.matchType = (int) value;
        }
    }
}
