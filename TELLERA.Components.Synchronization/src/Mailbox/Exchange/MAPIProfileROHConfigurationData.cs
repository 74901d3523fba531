using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Settings of the MAPI profile that reaches Exchange over Rpc over Http/s, kept in the registry
    /// by MapiProfileRegistryData. The authentication schemes come as Autodiscover names ("NTLM",
    /// "Basic", "Negotiate"); their MAPI versions are the RPC constants the profile takes.
    /// </summary>
    [Serializable]
    public class MAPIProfileROHConfigurationData : MAPIProfileROTConfigurationData
    {
        public string ExchangeRpcHttpProxyServerName { get; set; }
        public bool ProfileSSLEnabled { get; set; }
        public bool? ExchangeSSLEnabled { get; set; }
        public string RpcHttpAuthenticationScheme { get; set; }
        public uint RpcHttpAuthenticationSchemeMAPIVersion { get; set; }
        public string RpcTcpAuthenticationScheme { get; set; }
        public uint RpcTcpAuthenticationSchemeMAPIVersion { get; set; }

        /// <summary>RPC_C_HTTP_AUTHN_SCHEME_*: Basic 1, NTLM 2, Negotiate 16; anything else NTLM.</summary>
        public static uint ConvertRpcOverHttpAuthenticationSchemeToUInt(string scheme)
        {
            switch ((scheme ?? string.Empty).ToLowerInvariant())
            {
                case "basic": return 1;
                case "negotiate": return 16;
                default: return 2;
            }
        }

        /// <summary>RPC_C_AUTHN_*: Negotiate 9, Kerberos 16, NTLM (WinNT) 10; anything else NTLM.</summary>
        public static uint ConvertRpcOverTcpAuthenticationSchemeToUInt(string scheme)
        {
            switch ((scheme ?? string.Empty).ToLowerInvariant())
            {
                case "negotiate": return 9;
                case "kerberos": return 16;
                default: return 10;
            }
        }
    }
}
