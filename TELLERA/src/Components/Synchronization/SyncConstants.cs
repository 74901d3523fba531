/*
 * Holds one shared domain string. The field is static but not readonly, so any assignment changes
 * it for every reader.
 */
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Mail;

namespace TELLERA.Components.Synchronization
{
    public static class SyncConstants
    {
        public static string DefaultDomainWhenOnlyHaveSid = "---SID---";
    }
}
