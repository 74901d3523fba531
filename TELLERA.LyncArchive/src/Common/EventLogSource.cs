/*
 * Declares the event log source name as one shared string constant.
 */
namespace TELLERA.LyncArchive.Common
{
    public static class EventLogSource
    {
        public const string LyncArchiveService = "LyncArchiveService";
    }
}
