/*
 * Three states that VersionDetail derives from the service's numeric status.
 */
namespace TELLERA.Components.Registration
{
    public enum VersionStatus
    {
        Current,
        Supported,
        OutOfDate
    }
}
