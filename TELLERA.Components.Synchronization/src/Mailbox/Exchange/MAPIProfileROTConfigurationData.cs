using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Settings of the MAPI profile that reaches Exchange over Rpc over Tcp, kept in the registry by
    /// MapiProfileRegistryData.
    /// </summary>
    [Serializable]
    public class MAPIProfileROTConfigurationData
    {
        public string ProfileName { get; set; }
        public string ExchangeServerName { get; set; }
        public string MailboxName { get; set; }
        public bool DisableProfile { get; set; }
    }
}
