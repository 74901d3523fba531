/*
 * Exposes minimum and maximum quiet times and a connection timeout, each in milliseconds.
 */
namespace SinkMessaging
{
    public interface IBesMessageServerConfig
    {
        int GetMinQuietTimeMs();
        int GetMaxQuietTimeMs();
        int GetConnectionTimeoutMs();
    }
}
