using System;
using System.Collections.Generic;

using TELLERA.Components.Synchronization.Mailbox.Exchange;
using log4net;
using Microsoft.Win32;
using ProtocolXml = TELLERA.EWS.AutodiscoverPOX.ProtocolXml;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// A class which represents the current Exchange AutoDiscover configuration string
    /// on this machine.There can only be one instance of this configuration list.
    /// </summary>
    public class MapiCDORpcHttpRegistry
    {
        #region Fields

        private static ILog m_logger = LogManager.GetLogger(typeof(MapiCDORpcHttpRegistry));

        private static String MAPICDORegistryPath = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem";
        private static String MAPICDORegistryEntry = @"RPCHTTPProxyMap_TELLERADalroNex";
        
        #endregion //defines

        //
        // Static
        //
        /// <summary>
        /// Read MAPI CDO rpc over http registry value from disk, and parse it to an array of domain strings 
        /// </summary>
        /// <returns></returns>
        public static String[] GetMAPICDORpcHttpDomainsInRegistry()
        {
            // Parse the domain list string to a string[], e.g. "firstdomain.com,seconddomain.com,thirddomain.com
            String[] domains = new String[] { };
            String mapiCDORpcHttpString = GetMAPICDORpcHttpConfigInRegistry();
            if (String.IsNullOrEmpty(mapiCDORpcHttpString)) return domains;

            String domainListString = mapiCDORpcHttpString.Substring(0, mapiCDORpcHttpString.IndexOf('='));
            domains = domainListString.Split(',');

            return domains;
        }

        /// <summary>
        /// Read MAPI CDO rpc over http registry value as a string
        /// </summary>
        /// <returns></returns>
        public static String GetMAPICDORpcHttpConfigInRegistry()
        {
            String mapiCDORpcHttpString = String.Empty;
            try
            {
                using (RegistryKey currentUserKey = Registry.CurrentUser)
                {
                    RegistryKey registrySubKey = currentUserKey.OpenSubKey(MAPICDORegistryPath, true);
                    if(registrySubKey == null) return mapiCDORpcHttpString;
                    mapiCDORpcHttpString = registrySubKey.GetValue(MAPICDORegistryEntry).ToString();

                    m_logger.Info(MAPICDORegistryEntry + " value: " + mapiCDORpcHttpString);
                }
            }
            catch(Exception e)
            {
                m_logger.Error(e);
            }

            return mapiCDORpcHttpString;
        }

        /// <summary>
        /// Create proper string format for MAPI CDO rpchttp registry value, then write it to the registry
        /// Format: String.Format(@"{0}={1},{2},{3},{4}", domainlist, exHttpServer, exHttpAuthPackage, exhAuthPackage, ignoreSSLCert);
        /// Example: "example.com,example.org,example.it=https://testServer.example.com,NTLM,NTLM,False"
        /// </summary>
        public static Boolean WriteMAPICDORpcHttpConfigToRegistry(ProtocolXml[] exchangeProtocols, HashSet<String> domains, ref String errorMessage)
        {
            if (domains.Count <= 0)
            {
                errorMessage = "Need to specify domains";
                m_logger.Error("Missing argument, the domains is empty");
                return false;
            }

            String exchAuthPackage = "NTLM";
            String exhttpServer = String.Empty;
            String exhttpAuthPackage = "NTLM";
            String ignoreSSLCert = "False";

            try
            {
                Boolean isExchProtocolSet = false;
                Boolean isExhttpProtocolSet = false;

                //
                // Go through the protocol one by one,
                //reterive authentication package, exhttp server, and ssl setting
                //
                foreach (ProtocolXml protocol in exchangeProtocols)
                {
                    //
                    // EXCH
                    // Authentication Method         : NTLM
                    //
                    if (protocol.Type.ToUpper().Equals("EXCH") && !isExchProtocolSet)
                    {
                        isExchProtocolSet = true;

                        if (!String.IsNullOrEmpty(protocol.AuthPackage))
                        {
                            exchAuthPackage = protocol.AuthPackage;
                        }
                    }

                    //
                    // EXHTTP
                    //    
                    // RPC/HTTP endpoint-proxy server: mailbox1.example.com
                    // RPC/HTTP Authentication Method: NTLM
                    // IgnoreSSLCert                 : False
                    //
                    else if (protocol.Type.ToUpper().Equals("EXHTTP") && !isExhttpProtocolSet)
                    {
                        isExhttpProtocolSet = true;

                        if (String.IsNullOrEmpty(protocol.Server))
                        {
                            errorMessage = @"Server field in Internal EXHTTP protocol is null or empty, this is required field";
                            m_logger.Error(errorMessage);
                            return false;
                        }
                        else
                        {
                            exhttpServer = protocol.Server;
                        }

                        if (!String.IsNullOrEmpty(protocol.AuthPackage))
                        {
                            if (protocol.AuthPackage.Equals("NTLM", StringComparison.InvariantCultureIgnoreCase))
                            {
                                exhttpAuthPackage = protocol.AuthPackage.ToUpper();
                            }
                            else
                            {
                                exhttpAuthPackage = protocol.AuthPackage;
                            }
                        }

                        if (!String.IsNullOrEmpty(protocol.SSL))
                        {
                            if (protocol.SSL.ToUpper().Equals("ON"))
                            {
                                exhttpServer = "https://" + exhttpServer;

                                m_logger.Debug(@"SSL is set to 'ON', configure Exchange http server with 'https://' prefix");
                            } else {
                                exhttpServer = "http://" + exhttpServer;
                                m_logger.Warn(@"SSL is not set to 'ON', configure Exchange http server with 'http://' prefix");
                            }                            
                        }
                        else
                        {
                            exhttpServer = "http://" + exhttpServer;
                            m_logger.Warn(@"SSL [in EXHTTP protocol] is null or empty', configure Exchange http server with 'http://' prefix");
                        }
                    }
                }//end of for loop

                //
                // Check if the user specifies 'EXCH' but either one is not present
                //
                if (!isExchProtocolSet)
                {
                    errorMessage = @"EXCH protocol cannot be found";
                    m_logger.Error(errorMessage);
                    return false;
                }

                if (!isExhttpProtocolSet)
                {
                    errorMessage = @"Internal EXHTTP protocol cannot be found. Please make sure that the TELLERA service account resides on Exchange server that supports EXHTTP protocol (e.g. Exchange 2013 server)";
                    m_logger.Error(errorMessage);
                    return false;
                }

                //now write all the retrived and present values to the registry
                WriteToRegistry(domains, exhttpServer, exhttpAuthPackage, exchAuthPackage, ignoreSSLCert);

                return true;
            }
            catch(Exception e)
            {
                errorMessage = e.Message;
                m_logger.Error("Unable to write to registry", e);
            }

            return false;
        }
       
        /// <summary>
        /// Create proper string format for MAPI CDO rpchttp registry value, then write it to the registry
        /// Format: String.Format(@"{0}={1},{2},{3},{4}", domainlist, exHttpServer, exHttpAuthPackage, exhAuthPackage, ignoreSSLCert);
        /// Example: "example.com,example.org,example.it=https://testserver.example.com,NTLM,NTLM,False"
        /// </summary>
        /// <param name="domains">Required</param>
        /// <param name="exhttpServer">Required</param>
        /// <param name="exhttpAuthPackage">Default value is NTLM.</param>
        /// <param name="exchAuthPackage">Default value in the caller is NTLM.</param>
        /// <param name="ignoreSSLCert">Default value in the caller is False.</param>
        static private void WriteToRegistry(HashSet<String> domains, String exhttpServer, String exhttpAuthPackage, String exchAuthPackage, String ignoreSSLCert)
        {
            //
            // First concatenate domains by ',' separator
            //
            String domainlist = String.Empty;
            Boolean isFirstDomain = true;

            foreach (String name in domains)
            {
                if (isFirstDomain == false)
                {
                    domainlist = domainlist + ',';
                }
                else
                {
                    isFirstDomain = false;
                }
                domainlist = domainlist + name;
            }

            String rpcHttpConfigString = @"{0}={1},{2},{3},{4}";
            rpcHttpConfigString = String.Format(rpcHttpConfigString, domainlist, exhttpServer, exhttpAuthPackage, exchAuthPackage, ignoreSSLCert);

            m_logger.Info(String.Format(" Print out the configuration information before writing it to the registry \r\n" +
                "  Domains                       : {0}\r\n" +
                "  RPC/HTTP endpoint-proxy server: {1}\r\n" +
                "  RPC/HTTP Authentication Method: {2}\r\n" +
                "  RPC/TCP Authentication Method : {3}\r\n" +
                "  IgnoreSSLCert                 : {4}", domainlist, exhttpServer, exhttpAuthPackage, exchAuthPackage, ignoreSSLCert));
            
            //
            // Then write to registry
            //
            // double check if 'Windows Messaging Subsystem' path existed inside currentUser registry.
            // if not, need to create the path

            m_logger.Info("Going to write registry subkey: " + MAPICDORegistryPath + ", value: " + rpcHttpConfigString);
            using (RegistryKey currentUserKey = Registry.CurrentUser)
            {
                RegistryKey existingSubkey = currentUserKey.OpenSubKey(MAPICDORegistryPath, true);
                if (existingSubkey == null)
                {
                    existingSubkey = currentUserKey.CreateSubKey(MAPICDORegistryPath);
                }

                existingSubkey.SetValue(MAPICDORegistryEntry, rpcHttpConfigString, RegistryValueKind.String);
            }
            m_logger.Info("Done writing the MAPI CDO RPC over HTTP configuration to the registry");
        }
    }
}
