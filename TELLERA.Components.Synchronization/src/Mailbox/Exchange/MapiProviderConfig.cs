using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Configuration of the MAPI mailbox provider: the names of its two MAPI profiles, Rpc over Tcp
    /// (pre-Exchange 2013 mailboxes) and Rpc over Http/s (Exchange 2013 mailboxes).
    /// </summary>
    [Serializable]
    public class MapiProviderConfig : ProviderConfig
    {
        public string Profile { get; set; }

        public string ROHProfile { get; set; }
    }
}
