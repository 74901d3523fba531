/*
 * Builds RimPushMessage objects by pairing the backend's parallel arrays of message numbers, pins,
 * BES servers and push data index by index.
 */
using log4net;

namespace SinkMessaging
{
    public class RimConfig
    {
        public RimConfig(TELLERA.Datacenter.Legacy.ValderaService.RimConfig cfg)
        {
            m_logger = LogManager.GetLogger(typeof(RimConfig));

            // A missing or empty message or pin array leaves m_pushMessages null, so getMessages
            // returns null rather than an empty array.
            if (cfg.pushMessages == null || cfg.pushPins == null ||
                cfg.pushMessages.Length == 0 || cfg.pushPins.Length == 0)
            {
                return;
            }
            // On a length mismatch nothing is built and the array stays null; the problem is only
            // logged.
            if (cfg.pushMessages.Length != cfg.pushPins.Length)
            {
                m_logger.Error("The number of pushPins does not equal the number of pushMessages returned\n" +
                               "from the backend. They should be the same. \nMessages: " + cfg.pushMessages.Length +
                               " Pins: " + cfg.pushPins.Length);
            }
            else
            {
                m_pushMessages = new RimPushMessage[cfg.pushMessages.Length];
                for (int i = 0; i < cfg.pushMessages.Length; i++)
                {
                    // besServers and pushData are indexed with the same i, so they must be at
                    // least as long as pushMessages.
                    m_pushMessages[i] = new RimPushMessage(cfg.pushMessages[i], cfg.pushPins[i], cfg.besServers[i], cfg.pushData[i]);
                }
            }
        }

        public RimPushMessage[] getMessages()
        {
            return m_pushMessages;
        }

        private RimPushMessage[] m_pushMessages;
        private ILog m_logger;
    }
}
