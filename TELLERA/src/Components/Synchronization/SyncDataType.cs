namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Data type numbers of the Datacenter's sync calls that are passed as plain ints.
    /// </summary>
    public static class SyncDataType
    {
        public const int RimUserData = 3;
    }
}
