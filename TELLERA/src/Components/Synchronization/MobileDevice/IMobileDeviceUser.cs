namespace TELLERA.Components.Synchronization.MobileDevice
{
    /// <summary>
    /// A mobile device user that a mobile device provider reports.
    /// </summary>
    public interface IMobileDeviceUser
    {
    }
}
