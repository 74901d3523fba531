/*
 * Finds the Exchange server and mailbox details needed to set up a MAPI CDO RPC-over-HTTP profile
 * for the account the tool runs under. Main starts log4net, then ParseArgs turns the switches into
 * properties. Run then works through them in order: resolve the user's identity, build the domain
 * list, fetch the configuration, optionally write it to the registry (-w) and optionally write
 * protocol files (-o). ResolveDomains compares the new domain list with the one already in the
 * registry and asks for a Y keypress before any registered domain is dropped. Argument errors
 * print their message followed by the usage text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security;
using System.Net;
using System.Net.Security;

using MAPICDORpcHttpConfig.Properties;

using log4net;
using log4net.Core;

using TELLERA.Components.Logging;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using TELLERA.Components.Utils;

namespace MAPICDORpcHttpConfig.CmdLine
{
    class Program
    {
        private static readonly string MAPICDO_RPCHTTP_CONFIG_LOG_FILENAME = @"MAPICDORpcHttpConfig.log4net.config";
        private static readonly string MAPICDO_RPCHTTP_CONFIG_LOGGING_ENTRY = @"MAPICDORpcHttpConfig";        
        private static readonly ILog m_logger = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Holds the domains from every -d switch plus the domain of the primary address; the
        /// default comparer removes only exact, case-sensitive duplicates.
        /// </summary>
        HashSet<string> m_domains = new HashSet<string>();

        /// <summary>
        /// Only AllowSelfSignedCerts and MaxHops are read from these settings, in Run.
        /// </summary>
        MAPICDORpcHttpConfig.Properties.Settings m_cmdLineSettings = new MAPICDORpcHttpConfig.Properties.Settings(); // for just reading

        static void Main(string[] args)
        {
            Console.WriteLine("Configuration Setup for Microsoft MAPI CDO via RPC over HTTP.");
            Console.WriteLine(Brander.GetBrandCopyrightAnsi());
            Console.WriteLine("Warning: you must run this tool as {0} service account, otherwise the MAPI profile will not be configured correctly.", Brander.GetBrandProductName());
            Console.WriteLine();


            // This call sits outside the try below, so an exception from logging setup is not
            // caught by the handler that logs errors.
            InitializeLog4Net.InitializeFromRegistry(MAPICDO_RPCHTTP_CONFIG_LOGGING_ENTRY, MAPICDO_RPCHTTP_CONFIG_LOG_FILENAME);
            try
            {
                Program program = new Program();
                bool parseOK = false;
                try
                {
                    // ParseArgs reports bad input by throwing ArgumentException; the message is
                    // printed and parseOK stays false, so the usage text follows it.
                    parseOK = program.ParseArgs(args);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine();
                }

                // Parsing returns false both for -h and after a caught argument error, so both
                // cases end in PrintUsage.
                if (parseOK)
                    program.Run();
                else
                    program.PrintUsage();
            }
            catch (Exception e)
            {
                // Reached by exceptions other than ArgumentException from parsing, for example a
                // non-UnauthorizedAccessException from the -o directory check, or anything thrown
                // outside Run's own catch.
                Console.WriteLine("Unexpected error: " + e.Message);
                                
                m_logger.Error(e);
            }
        }

        string PrimarySMTPAddressProvidedByUser { get; set; }

        HashSet<string> Domains { get { return m_domains; } }

        bool LogVerbose { get; set; }

        bool WriteToRegistry { get; set; }

        string OutputDir { get; set; }

        /// <summary>
        /// Each option must start with '-' or '/'. Its name matches when it is a case-insensitive
        /// prefix of the full name, so "-dom", "/D" and "-domains" all select domains. Branches are
        /// tested in order, so the first matching name wins. Options that take a value consume the
        /// next argument. Repeated -d switches add to the set, while a repeated -p or -o keeps the
        /// last value.
        /// </summary>
        private bool ParseArgs(string[] args)
        {
            for (int n=0; n<args.Length; n++)
            {
                if ( (args[n][0] != '-') && (args[n][0] != '/') )
                    throw new ArgumentException("Unexpected command line argument '" + args[n] + "'");

                string option = args[n].Substring(1);
                if ("domains".StartsWith(option, StringComparison.OrdinalIgnoreCase))
                {
                    n++;
                    if (n == args.Length)
                        throw new ArgumentException("-d requires a parameter");

                    // For example, "x.com, *.y.com" adds "x.com" and "*.y.com", because each piece
                    // is trimmed.
                    string[] domains = args[n].Split(',');
                    foreach (var domain in domains)
                        Domains.Add(domain.Trim());
                }
                else if ("primarySMTPAddress".StartsWith(option, StringComparison.OrdinalIgnoreCase) || ("p".Equals(option, StringComparison.OrdinalIgnoreCase)))
                {
                    n++;
                    if (n == args.Length)
                        throw new ArgumentException("ERROR: -p requires a parameter");

                    PrimarySMTPAddressProvidedByUser = args[n];
                    // This only checks that at least one '@' is present; "a@b@c" passes, and
                    // ResolveDomains later takes "b" as its domain.
                    string[] parts = PrimarySMTPAddressProvidedByUser.Split('@');
                    if (parts.Length < 2)
                        throw new ArgumentException("ERROR: -p parameter is invalid, unable to find '@'. Please provide valid primary smtp address");

                }
                else if ("outputDir".StartsWith(option, StringComparison.OrdinalIgnoreCase) || ("o".Equals(option, StringComparison.OrdinalIgnoreCase)))
                {
                    n++;
                    if (n == args.Length)
                        throw new ArgumentException("ERROR: -o requires a parameter");

                    OutputDir = args[n];

                    // A missing directory is created now, so that a bad path is reported as an
                    // argument error with usage before any network work.
                    if (!Directory.Exists(OutputDir))
                    {
                        try
                        {
                            Directory.CreateDirectory(OutputDir);
                        }
                        catch (Exception e)
                        {
                            // The creation failure is wrapped so that Main treats it like any
                            // other argument error.
                            throw new ArgumentException("ERROR:Please make sure that the directory: " + OutputDir + " is valid and the application has write access to it. Error: " + e.Message);                            
                        }
                    }
                    else
                    {
                        try
                        {
                            // For an existing directory, reading its access control list is the
                            // access check. Only UnauthorizedAccessException becomes an argument
                            // error; other exceptions go to Main's outer handler.
                            var acl = Directory.GetAccessControl(OutputDir);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            throw new ArgumentException("ERROR:Please make sure that the application has write access to folder: " + OutputDir);
                        }
                    }
                }
                else if ("verbose".StartsWith(option, StringComparison.OrdinalIgnoreCase) || ("v".Equals(option, StringComparison.OrdinalIgnoreCase)))
                {                    
                    LogVerbose = true;
                }
                else if ("w".Equals(option, StringComparison.OrdinalIgnoreCase))
                {
                    WriteToRegistry = true;
                }
                else if ("help".StartsWith(option, StringComparison.OrdinalIgnoreCase) || ("h".Equals(option, StringComparison.OrdinalIgnoreCase)))
                {
                    // Help stops parsing at once, so any arguments after it are not examined.
                    return false;
                }
                else
                {
                    throw new ArgumentException("ERROR: Unknown command line argument '" + option + "'");
                }

            }

            return true;
        }

        private void PrintUsage()
        {
            const string usageMsg =
                "----------------------------------------\n" +
                "       MAPICDORpcHttpConfig - Help      \n" +
                "----------------------------------------\n\n" +
                "Usage:\n" +
                ">MAPICDORpcHttpConfig -p [primarysmtpaddress] -d [additional domains separated by comma] -o [output directory]\n\n" +
                "Where:\n" +
                " -p: [conditional] the primary SMTP address of the account this application is running under. You may pass it if the application is unable to query the primary email address from AD.\n" +
                " -d: [optional] additional domains that you would like to add to the MAPI CDO RPC over HTTP configuration, separated by comma\n" +
                " -o: [optional] output directory where the application will write the Exchange protocols to\n\n\n" +
                "Examples:\n" +
                ">MAPICDORpcHttpConfig\n" +
                ">MAPICDORpcHttpConfig -p administrator@lab.example\n" +
                ">MAPICDORpcHttpConfig -p administrator@lab.example -d x.com,*.y.com\n";
            Console.WriteLine(usageMsg);
        }

        /// <summary>
        /// Verbose logging is switched on before any helper call so that the whole run is covered.
        /// </summary>
        private void Run()
        {
            InitializeLog4Net.Verbose = LogVerbose;
            try
            {
                var config = new RpcHttpConfigurationHelper();
                config.AllowSelfSignedCerts = m_cmdLineSettings.AllowSelfSignedCerts;
                config.MaxHops = (int)m_cmdLineSettings.MaxHops;

                // A false result has two cases. With no credential the run stops. With a
                // credential but no address from AD, the -p address is used instead, and the run
                // stops if -p was not given. If the call fails but both values are present, the
                // run goes on without a message.
                if (!config.ResolveCurrentApplicationUser())
                {
                    if (config.Credential == null)
                    {
                        Console.WriteLine("Unable to configure MAPI CDO - RPC over HTTP.\r\nError: Unable to get NetworkCredential object of the current application user");
                        return;                        
                    }

                    if (String.IsNullOrEmpty(config.PrimarySMTPAddress))
                    {
                        Console.WriteLine("Info: Unable to query current application user's primary email address from AD.");
                        if (String.IsNullOrEmpty(PrimarySMTPAddressProvidedByUser))
                        {
                            Console.WriteLine("Please provide current application user's primary email address via -p switch");
                            return;
                        }
                        config.PrimarySMTPAddress = PrimarySMTPAddressProvidedByUser;

                        Console.WriteLine("Primary email address provided by user will be used instead. Primary email address: " + PrimarySMTPAddressProvidedByUser);
                    }                    
                }
                else
                {
                    // When AD supplies the address it always takes precedence; a different -p
                    // value is only reported as unused.
                    Console.WriteLine("Using current application credential with primary email address: " + config.PrimarySMTPAddress);

                    if (!String.IsNullOrEmpty(PrimarySMTPAddressProvidedByUser) && 
                        !config.PrimarySMTPAddress.Equals(PrimarySMTPAddressProvidedByUser, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Console.WriteLine("Note: " + PrimarySMTPAddressProvidedByUser + " will not be used.");
                    }
                }

                // This must run after the primary address is final, because ResolveDomains adds
                // that address's domain to the list.
                if (!ResolveDomains(config))
                    return;                

                string msg = String.Empty;
                msg = string.Empty;

                // The method signals failure by returning null and passes its error text back
                // through msg.
                var mapiData = config.GetMAPICDORpcHTTPConfiguration(ref msg);

                if (mapiData == null)
                {
                    Console.WriteLine("Unable to get MAPI CDO - RPC over HTTP configuration. Error while getting the MAPI CDO configuration from the Autodiscover response: " + msg);
                    return;
                }

                if (WriteToRegistry)
                {
                    // The protocol data written here is read from the Autodiscover response held
                    // by config, together with the domain list built by ResolveDomains. A failure
                    // stops the run before file output and the summary.
                    if (!MapiCDORpcHttpRegistry.WriteMAPICDORpcHttpConfigToRegistry(config.AutoDiscoverResponse.OutlookData.Account.Protocol, config.Domains, ref msg))
                    {
                        Console.WriteLine("Unable to write MAPI CDO - RPC over HTTP configuration to the registry. Error: " + msg);
                        return;
                    }
                    Console.WriteLine("Completed writing MAPI CDO - RPC over HTTP configuring to the registry");
                }

                // if not null or empty, write data to output directory                
                if (!String.IsNullOrEmpty(OutputDir))
                {
                    // A file-writing failure is only reported; the profile summary below is still
                    // printed.
                    if (config.WriteExchangeProtocolsToFile(OutputDir))
                    {
                        Console.WriteLine("Done writing Exchange protocols");                        
                    }
                    else
                    {
                        Console.WriteLine("Error: Unable to write Exchange protocols");
                    }
                }

                Console.WriteLine();
                Console.WriteLine("Information can be used to configure MAPI profile:");
                Console.WriteLine("\tExchange Server Name: " + mapiData.ExchangeServerName);
                Console.WriteLine("\tMailbox Name        : " + config.PrimarySMTPAddress);                
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, goes to the console as well
                // as to the log.
                Console.WriteLine(e.ToString());
                m_logger.Error(e);
            }
        }

        bool ResolveDomains(RpcHttpConfigurationHelper config)
        {
            // We need to add the domain from the primary smtp address as well
            if (!String.IsNullOrEmpty(config.PrimarySMTPAddress))
            {                
                string[] parts = config.PrimarySMTPAddress.Split('@');
                if (parts.Length < 2)
                {
                    string msg = "ERROR: Unable to find '@' in the primary smtp address. Please provide valid primary smtp address" + '\n';                                        
                    Console.WriteLine(msg);
                    m_logger.Error(msg);
                    return false;
                }
                Domains.Add(parts[1].Trim());

            }

            // it looks at the older domains and match it with newly provided domains
            var OldDomains = MapiCDORpcHttpRegistry.GetMAPICDORpcHttpDomainsInRegistry();

            bool isFirst = true;

            string missingDomains = String.Empty;

            // Builds a quoted, comma-separated list, for example 'a.com','b.com', with no comma
            // before the first entry.
            foreach (var domain in OldDomains)
            {
                if (!Domains.Contains(domain))
                {
                    if (!isFirst)
                        missingDomains += ",";
                    else
                        isFirst = false;

                    missingDomains += "'" + domain + "'";
                }
            } // end-of-foreach

            if (!String.IsNullOrEmpty(missingDomains))
            {
                Console.WriteLine();
                Console.WriteLine("Warning: Some of the domains already configured in the registry: " + missingDomains + " are missing from the argument. If you continue, these domains will not be configured in the registry.");
                Console.WriteLine("Are you sure you want to overwrite the domains in the registry?");
                Console.WriteLine("Please press 'Y' to continue or any other key to cancel and pass the missing domains using -d switch.");

                // ConsoleKey.Y matches both y and Y; any other key cancels, and the user is asked
                // to pass the missing domains with -d.
                var key = Console.ReadKey();

                if (key.Key != ConsoleKey.Y)
                    return false;

                Console.WriteLine();
            }

            // add each domain to config object
            foreach (var domain in Domains)
            {
                // The domains are copied into the helper only after confirmation, so a cancelled
                // run leaves config.Domains unchanged.
                config.Domains.Add(domain);
            }

            // With no primary address and no -d, the count is zero, so "The domains are:" is
            // printed with an empty list.
            if (config.Domains.Count == 1)
                Console.WriteLine("The domain is: " + config.Domains.ElementAt(0));
            else
            {
                Console.WriteLine("The domains are:");
                foreach (var domain in config.Domains)
                {                    
                    Console.WriteLine("\t " + domain);
                }
            }
            
            return true;
        }
    }
}
