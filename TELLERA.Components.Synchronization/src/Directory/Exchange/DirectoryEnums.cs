/*
 * Defines the cloud hosting kinds and the user enumeration restriction values.
 */
namespace TELLERA.Components.Synchronization.Directory.Exchange
{
    public enum TELLERACloudType
    {
        None = 0,
        Office365 = 1
    }

    internal enum UserEnumRestriction
    {
        All = 0,
        Server = 1
    }
}
