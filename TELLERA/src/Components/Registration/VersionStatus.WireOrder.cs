/*
 * Three states with implicit values: OutOfDate 0, Supported 1, Current 2.
 */
namespace TELLERA.Components.Registration
{
    public enum VersionStatus
    {
        OutOfDate, Supported, Current
    }
}
