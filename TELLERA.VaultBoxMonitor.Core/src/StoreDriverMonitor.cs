/*
 * Judges store-driver health from a heartbeat string kept in configuration. The string is parsed
 * and passes only when it is a store-driver heartbeat entered within the last five minutes. A
 * missing value, a parse failure or any exception yields false instead of propagating.
 */
namespace TELLERA.VaultBoxMonitor.Core
{
    using System;
    using log4net;
    using TELLERA.Components.Config;
    using TELLERA.Components.Logging;

    internal class StoreDriverMonitor : SampledMonitor
    {
        private const string name = "StoreDriverHeartBeat";
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(StoreDriverMonitor));

        public StoreDriverMonitor()
            : base("Store Driver")
        {
        }

        protected override bool ReadCurrentValue()
        {
            try
            {
                string sdPulse = ConfigManager.Instance.GetValue<string>("MEASUREMENT_COMPONENT", StoreDriverMonitor.name);
                if (string.IsNullOrEmpty(sdPulse))
                {
                    return false;
                }

                NameValue heartBeat = NameValue.Load(sdPulse);
                // A null result is treated as unparseable text and fails the check.
                if (heartBeat == null)
                {
                    s_logger.Debug("Unable to parse heart beat message.");
                    return false;
                }

                // Example: a heartbeat entered four minutes before the sample passes, and one
                // entered six minutes before fails; the comparison uses local time.
                bool heartBeatOk = heartBeat.Type == LoggingComponent.TYPE_HEART_BEAT_STORE_DRIVER
                    && heartBeat.EnteredDate > DateTime.Now.Subtract(TimeSpan.FromMinutes(5));
                return heartBeatOk;
            }
            catch (Exception e)
            {
                s_logger.Error("Unable to read store driver heartbeat", e);
                return false;
            }
        }
    }
}
