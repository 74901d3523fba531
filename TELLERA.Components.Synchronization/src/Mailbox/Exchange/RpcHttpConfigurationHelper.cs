using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Principal;

using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.EWS;
using log4net;
using AutodiscoverResponseXml = TELLERA.EWS.AutodiscoverPOX.AutodiscoverResponseXml;
using ProtocolXml = TELLERA.EWS.AutodiscoverPOX.ProtocolXml;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// This class starts the process of performing end to end AutoDiscover to Exchange and write
    /// MAPI CDO EXCH authentication package, Exhttp server name, Exhttp authentication data to user's registry
    /// in order to connect to Exchange via MAPI CDO Rpc Over HTTP protocol (ROH).In addition, the program will retrieve MAPIProfileROHConfigurationData
    /// which is used to construct MAPI Profile for CDO Rpc Over HTTP.
    /// </summary>
    public class RpcHttpConfigurationHelper
    {
        #region Fields

        private static ILog m_logger = LogManager.GetLogger(typeof(RpcHttpConfigurationHelper));

        private HashSet<string> m_domains = new HashSet<string>();
        private const int MAX_HOPS = 10;
        private int m_maxHops = MAX_HOPS;
        private Boolean m_allowSelfSignedCerts = false;

        #endregion 

        //
        // Properties
        //
        #region Properties

        /// <summary>
        /// Total redirections to try
        /// </summary>
        public int MaxHops
        {
            get { return m_maxHops; }
            set { m_maxHops = value; }
        }

        /// <summary>
        /// Specify whether application accepts self-signed certificate.
        /// </summary>
        public bool AllowSelfSignedCerts
        {
            get { return m_allowSelfSignedCerts; }
            set { m_allowSelfSignedCerts = value; }
        }

        /// <summary>
        /// Current user's primary smtp address
        /// </summary>
        public String PrimarySMTPAddress { get; set; }

        /// <summary>
        /// Current user's network credential object in .NET
        /// </summary>
        public NetworkCredential Credential { get; set; }

        /// <summary>
        /// This property is read only, and returns the set of domains that will be
        /// configured to use the returned autodiscover url.
        /// </summary>
        public HashSet<String> Domains
        {
            get { return m_domains; }
        }

        /// <summary>
        /// The AutoDiscover response
        /// </summary>
        public AutodiscoverResponseXml AutoDiscoverResponse { get; private set; }

        #endregion

        //
        // Methods
        //
        #region Methods

        /// <summary>
        /// Read the current user application primary smtp address and also save it to 
        /// member variable PrimarySMTPAddress if it's successfully read.
        /// </summary>
        /// <returns></returns>
        public Boolean ResolveCurrentApplicationUser()
        {
            try
            {
                ICredentials cred = CredentialCache.DefaultNetworkCredentials;
                Credential = cred.GetCredential(new Uri("http://tempuri.org/"), "Basic");
                m_logger.Info(
                    "Using the Network credential of the current security context " +
                    "in which the application is running to perform Exchange AutoDiscover");

                // At this point we have current windows credentials and it is time to find 
                // and remember the user primary email address

                UserAccount account = UserFinder.GetUserPrimaryEmailAddress(WindowsIdentity.GetCurrent().User);
                if (account == null) return false;
                var primaryEmail = account.EmailAddresses[0].ToString();

                if (string.IsNullOrEmpty(primaryEmail))
                {
                    m_logger.Info(
                        "Unable to resolve primary email address based on the current account this application is running under.");
                    return false;
                }

                PrimarySMTPAddress = primaryEmail;
                m_logger.Info(
                    "Current account's primary smtp address this application is running under: " + PrimarySMTPAddress);
                return true;

            }
            catch (Exception e)
            {
                m_logger.Error(
                    "Unable to resolve primary email address based on the current account this application is running under. Error: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Return Exchange MAPI CDO RPC over HTTP Configuration which contanins all the information 
        /// to set user's registry with in order to connect Exchange via RPC Over HTTP.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public MAPIProfileROHConfigurationData GetMAPICDORpcHTTPConfiguration(ref String errorMessage)
        {
            m_maxHops = MAX_HOPS;

            //PrimarySMTPAddress must be set before performing AutoDiscover
            if (String.IsNullOrEmpty(PrimarySMTPAddress))
            {
                errorMessage = "PrimarySMTPAddress is null or empty";
                m_logger.Error(errorMessage);

                return null;
            }

            //determine the domain name
            String[] splitAtSign = PrimarySMTPAddress.Split('@');
            //Modification to handle email addresses without the '@' sign - SP1723322
            if (splitAtSign.Length < 2)
            {
                errorMessage = "Unable to find '@' in the primary smtp address. Please provide valid primary smtp address";
                m_logger.Error(errorMessage);
                return null;
            }
            Domains.Add(splitAtSign[1].Trim());
            

            //NetworkCredential object cannot be empty
            if (Credential == null)
            {
                errorMessage = "The user NetworkCredential object is null, this object is required in order to perform AutoDiscover against Exchange. NetworkCredential object is a .NET object of the current application user.";
                m_logger.Error(errorMessage);
                return null;
            }

            //At this stage, we have all the input data leading to perfom AutoDiscover request against Exchange
            //Main API call to query Exchange 'EXCH' authentication package, 'EXHTTP' server and authentication data.
            AutoDiscoverResponse = AutodiscoverPOX.Discover(PrimarySMTPAddress, Credential, ref m_maxHops, AllowSelfSignedCerts);
            if (AutoDiscoverResponse == null)
            {
                errorMessage = "Unable to perform AutoDiscover to query Exchange protocols. Received a null response from Exchange server.";
                m_logger.Error(errorMessage);
                return null;
            }

            if (AutoDiscoverResponse.OutlookData == null)
            {
                errorMessage = "Unable to perform AutoDiscover to query Exchange protocols. OutlookData object returned from Exchange server is null.";
                m_logger.Error(errorMessage);
                return null;
            }

            if (AutoDiscoverResponse.OutlookData.Account == null)
            {
                errorMessage = "Unable to perform AutoDiscover to query Exchange protocols. OutlookData.Account object returned from Exchange server is null.";
                m_logger.Error(errorMessage);
                return null;
            }

            if (AutoDiscoverResponse.OutlookData.Account.Protocol == null)
            {
                errorMessage = "Unable to perform AutoDiscover to query Exchange protocols. Account.Protocol object returned from Exchange server is null.";
                m_logger.Error(errorMessage);
                return null;
            }

            m_logger.Info("Completed performing AutoDiscover against Exchange, received a response.");

            //Print all found Exchange protocol configuration to the log
            AutodiscoverPOX.WriteExchangeProtocolsToLog(AutoDiscoverResponse);

            //Now get MAPI CDO RPC over HTTP configuration
            return this.GetMAPICDORpcHTTPConfiguration(AutoDiscoverResponse, ref errorMessage);
        }

        /// <summary>
        /// This method parses AutoDiscover response from Exchange to retrieve
        /// MAPI CDO RPC over HTTP configuration
        /// </summary>
        /// <param name="response"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private MAPIProfileROHConfigurationData GetMAPICDORpcHTTPConfiguration(AutodiscoverResponseXml response, ref String errorMessage)
        {
            //Only NTLM and BASIC is supported
            String exchAuthPackage = "NTLM";
            String exhAuthPackage = "NTLM";

            try
            {
                MAPIProfileROHConfigurationData mapiProfileROHData = new MAPIProfileROHConfigurationData();
                mapiProfileROHData.MailboxName = PrimarySMTPAddress;

                Boolean isSSLEnabled = false;
                Boolean isExchProtocolSet = false;
                Boolean isExhttpProtocolSet = false;

                //Reterive authentication package, and exhttp server
                foreach (ProtocolXml protocol in response.OutlookData.Account.Protocol)
                {
                    if (protocol.Type.ToUpper().Equals("EXCH") && !isExchProtocolSet)
                    {
                        isExchProtocolSet = true;

                        if (String.IsNullOrEmpty(protocol.Server))
                        {
                            errorMessage = @"Server field in EXCH protocol is null or empty, this is required field. Please make sure that Exchange autodiscover is configured correctly.";
                            m_logger.Error(errorMessage);
                            return null;
                        }
                        else
                        {
                            mapiProfileROHData.ExchangeServerName = protocol.Server;
                        }

                        if (!String.IsNullOrEmpty(protocol.AuthPackage))
                        {
                            exchAuthPackage = protocol.AuthPackage;
                        }
                        mapiProfileROHData.RpcTcpAuthenticationScheme = exchAuthPackage;
                        mapiProfileROHData.RpcTcpAuthenticationSchemeMAPIVersion = MAPIProfileROHConfigurationData.ConvertRpcOverTcpAuthenticationSchemeToUInt(exchAuthPackage);

                    }
                    else if (protocol.Type.ToUpper().Equals("EXHTTP") && !isExhttpProtocolSet)
                    {
                        isExhttpProtocolSet = true;

                        if (String.IsNullOrEmpty(protocol.Server))
                        {
                            errorMessage = @"Server field in Internal EXHTTP protocol is null or empty, this is required field. Please make sure that the TELLERA service account resides on Exchange server that supports EXHTTP protocol (e.g. Exchange 2013 server), Exchange autodiscover is configured correctly";
                            m_logger.Error(errorMessage);
                            return null;
                        }
                        else
                        {
                            mapiProfileROHData.ExchangeRpcHttpProxyServerName = protocol.Server;
                        }

                        //
                        // Determine for setting ExchangeSSLEnabled (which sets MAPI CDO profile RpcVersion8_ProxyHostFlags with value of RpocSSLProtocol)
                        //
                        var ssl = protocol.SSL;
                        if (!String.IsNullOrEmpty(ssl) && ssl.Equals("On", StringComparison.InvariantCultureIgnoreCase))
                        {
                            isSSLEnabled = true;
                        }

                        mapiProfileROHData.ExchangeSSLEnabled = isSSLEnabled;

                        if (!String.IsNullOrEmpty(protocol.AuthPackage))
                        {
                            if (protocol.AuthPackage.Equals("NTLM", StringComparison.InvariantCultureIgnoreCase))
                            {
                                exhAuthPackage = protocol.AuthPackage.ToUpper();
                            } else
                            {
                                exhAuthPackage = protocol.AuthPackage;
                            }
                        }

                        mapiProfileROHData.RpcHttpAuthenticationScheme = exhAuthPackage;
                        mapiProfileROHData.RpcHttpAuthenticationSchemeMAPIVersion = MAPIProfileROHConfigurationData.ConvertRpcOverHttpAuthenticationSchemeToUInt(exhAuthPackage);
                    }
                }//end of for loop

                //
                // Check if the user specifies 'EXCH' but either one is not present
                //
                if (!isExchProtocolSet)
                {
                    errorMessage = @"EXCH protocol cannot be found";
                    m_logger.Error(errorMessage);
                    return null;
                }

                if (!isExhttpProtocolSet)
                {
                    errorMessage = @"Internal EXHTTP protocol cannot be found. Please make sure that the TELLERA service account resides on Exchange server that supports EXHTTP protocol (e.g. Exchange 2013 server)";
                    m_logger.Error(errorMessage);
                    return null;
                }

                return mapiProfileROHData;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                m_logger.Error("There is an issue while parsing the AutoDiscover response", e);
            }

            return null;
        }

        /// <summary>
        /// Write each Exchange protocol retrieved from AutoDiscover in its own file in the specified directory.
        /// </summary>
        /// <param name="outputDir"></param>
        public Boolean WriteExchangeProtocolsToFile(String outputDir)
        {
            if (AutoDiscoverResponse == null)
            {
                m_logger.Error("AutoDiscover response is null. Unable to write Exchange protocols to file");
                return false;
            }

            if (!System.IO.Directory.Exists(outputDir))
            {
                m_logger.Error("Output directory specified: '" + outputDir + "' does not exist.");
                return false;
            }

            return AutodiscoverPOX.WriteExchangeProtocolsToFile(AutoDiscoverResponse, outputDir);
        }


        #endregion
        
    }
}
