/*
 * Lets a caller stop a BES push target or hand it one push message.
 */
namespace SinkMessaging
{
    public interface IBesMessageServerTarget
    {
        void Stop();

        BesSupport.eSendBesPushResult SendBesPush(RimPushMessage rpm);
    }
}
