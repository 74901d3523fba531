/*
 * Gathers Lync cmdlet names as public string constants. They are grouped into user lookups,
 * archiving settings, topology queries and two export cmdlets. Unlike the internal Exchange list,
 * code outside this assembly can use these names.
 */
namespace TELLERA.Powershell.Lync
{
    public static class LyncCmdletName
    {
        public const string GetCsUser = @"Get-CsUser";
        public const string GetCsADUser = @"Get-CsADUser";
        public const string GetCsOnlineUser = @"Get-CsOnlineUser";

        // Lync Archiving
        public const string GetCsArchivingConfiguration = @"Get-CsArchivingConfiguration";
        public const string GetCsArchivingPolicy = @"Get-CsArchivingPolicy";

        // Lync Topology
        public const string GetCsSite = @"Get-CsSite";
        public const string GetCsPool = @"Get-CsPool";
        public const string GetCsService = @"Get-CsService";
        public const string GetCsComputer = @"Get-CsComputer";

        // Lync Archiver
        public const string ExportCsArchivingData = @"Export-CsArchivingData";

        // IM Archival
        public const string ExportCsPersistentChatData = @"Export-CsPersistentChatData";
    }
}
