/*
 * Result codes for one push send: success, a backed-up BES queue, or failure.
 */
namespace SinkMessaging
{
    public class BesSupport
    {
        public enum eSendBesPushResult
        {
            OK                 = 0,
            BES_QUEUE_OVERFLOW = 1,
            FAILED             = 2,
        }
    }
}
