/*
 * Serializable holder for a mailbox address, its EWS endpoint and an optional Exchange version.
 */
using System;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    [Serializable]
    public class EWSMailboxConnectionData
    {
        public string Email { get; set; }
        public Uri EwsUri { get; set; }
        public ExchangeVersion? ExchangeVersion { get; set; }
    }
}
