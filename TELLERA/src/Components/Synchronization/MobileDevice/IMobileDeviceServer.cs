namespace TELLERA.Components.Synchronization.MobileDevice
{
    /// <summary>
    /// A mobile device (push) server that a mobile device provider reports.
    /// </summary>
    public interface IMobileDeviceServer
    {
    }
}
