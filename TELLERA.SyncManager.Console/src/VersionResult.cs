/*
 * Enumerates three outcomes; Upgrade is explicitly zero and is therefore the default value.
 */
namespace TELLERA.SyncManager.Console
{
    internal enum VersionResult
    {
        Upgrade = 0,
        Continue,
        Exit
    }
}
