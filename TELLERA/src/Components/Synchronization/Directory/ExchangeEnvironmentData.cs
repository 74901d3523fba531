using System;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Config;

namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// Records which Exchange generations are present; the flags are kept in registry configuration
    /// under SYNC_MANAGER_COMPONENT.
    /// </summary>
    [Serializable]
    public class ExchangeEnvironmentData
    {
        private bool m_preExchange2013Found;
        private bool m_exchange2013Found;

        public ExchangeEnvironmentData()
        {
        }

        /// <summary>
        /// Pre Exchange 2013 environment includes Exchange 2000/2003,2007,2010
        /// </summary>
        [TELLERA.Utils.Registry.Serialization.RegistryElement("PreExchange2013Found")]
        public bool PreExchange2013Found
        {
            get { return m_preExchange2013Found; }
            set { m_preExchange2013Found = value; }
        }

        [TELLERA.Utils.Registry.Serialization.RegistryElement("Exchange2013Found")]
        public bool Exchange2013Found
        {
            get { return m_exchange2013Found; }
            set { m_exchange2013Found = value; }
        }

        public bool NoExchangeServerFound()
        {
            return !PreExchange2013Found && !Exchange2013Found;
        }

        /// <summary>
        /// Detection runs only when nothing is stored or the stored data shows no server, and the
        /// result is saved. Returns null when detection still finds no Exchange server.
        /// </summary>
        public static ExchangeEnvironmentData LoadExchangeEnvironmentData()
        {
            ExchangeEnvironmentData exchangeData =
                ConfigManager.Instance.LoadObject<ExchangeEnvironmentData>(
                    "SYNC_MANAGER_COMPONENT",
                    typeof(ExchangeEnvironmentData));

            if (exchangeData == null || exchangeData.NoExchangeServerFound())
            {
                if (exchangeData == null)
                {
                    exchangeData = new ExchangeEnvironmentData();
                }
                
                // Any of the 2003, 2007 or 2010 checks counts as a pre-2013 environment.
                if (ExchangeEnvironmentFinder.Exchange2003Exists() ||
                    ExchangeEnvironmentFinder.Exchange2007Exists() ||
                    ExchangeEnvironmentFinder.Exchange2010Exists())
                {
                    exchangeData.PreExchange2013Found = true;
                }
                else
                {
                    exchangeData.PreExchange2013Found = false;
                }

                // Keep in mind we can retrieve a list of CAS servers from AD
                // but there is no guarantee that it contains the CAS servers
                // we wish to have. Using EWS call is a much better approach
                // in the future. It can identify both Organizational level
                // and Mailbox database level
                exchangeData.Exchange2013Found = ExchangeEnvironmentFinder.Exchange2013Exists();

                // Save these 2 data so we are sure we aren't checking task for Exchange 2000/2003/2007/2010
                SaveExchangeEnvironmentData(exchangeData);

                if (exchangeData.NoExchangeServerFound())
                {
                    return null;
                }
            }
            return exchangeData;
        }

        public static void SaveExchangeEnvironmentData(ExchangeEnvironmentData exchangeEnvironmentData)
        {
            ConfigManager.Instance.SaveObject(
                "SYNC_MANAGER_COMPONENT",
                exchangeEnvironmentData,
                typeof(ExchangeEnvironmentData));
        }
    }
}
