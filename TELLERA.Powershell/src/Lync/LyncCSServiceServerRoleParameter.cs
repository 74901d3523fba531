/*
 * Lists the server roles that can be named when filtering topology services, with All first as a
 * catch-all entry.
 */
namespace TELLERA.Powershell.Lync
{
    public enum LyncCSServiceServerRoleParameter
    {
        /// <summary>
        /// All is the first member, so it has value zero and is what an unset field of this enum
        /// holds.
        /// </summary>
        All,
        ApplicationDatabase,
        ApplicationServer,
        ArchivingDatabase,
        BackupServer,
        CentralManagement,
        CentralManagementDatabase,
        ConferencingServer,
        Director,
        EdgeServer,
        FileStore,
        LegalInterceptServer,
        ManagementServer,
        MediationServer,
        MonitoringDatabase,
        MonitoringServer,
        PersistentChatComplianceDatabase,
        PersistentChatDatabase,
        PersistentChatServer,
        PoolFqdn,
        PstnGateway,
        Registrar,
        TrustedApplicationPool,
        UserDatabase,
        UserServer,
        WacServer,
        WebServer
    }
}
