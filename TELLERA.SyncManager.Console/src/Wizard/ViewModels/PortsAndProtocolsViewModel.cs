/*
 * Holds the connection settings edited on the ports and protocols pane: port, result limit, domain
 * text, a loading flag and error text, each raising a change notification when set. Two static
 * helpers convert between the multi-line domain text shown in the pane and the semicolon-separated
 * form that MainWindow stores in the configuration.
 */
using System;
using System.IO;
using System.Text;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for ports and protocols pane
    /// </summary>
    public class PortsAndProtocolsViewModel : BaseViewModel
    {
        /// <summary>
        /// Standard LDAP and LDAP-over-TLS ports; Port starts at the plain one.
        /// </summary>
        public const int LdapPort = 389;
        public const int LdapsPort = 636;

        private string errorText = "";
        public string ErrorText
        {
            get { return errorText; }
            set
            {
                errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        private int port = LdapPort;
        public int Port 
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
                OnPropertyChanged("Port");
            }

        }

        /// <summary>
        /// Result limit is 1000 until it is changed.
        /// </summary>
        private int maxResults = 1000;
        public int MaxResults
        {
            get
            {
                return maxResults;
            }
            set
            {
                maxResults = value;
                OnPropertyChanged("MaxResults");
            }

        }

        private bool loadingDomains;
        public bool LoadingDomains
        {
            get { return loadingDomains; }
            set
            {
                loadingDomains = value;
                OnPropertyChanged("LoadingDomains");
            }
        }

        private string treeDomains;
        public string TreeDomains
        {
            get { return treeDomains; }
            set
            {
                treeDomains = value;
                OnPropertyChanged("TreeDomains");
            }
        }

        /// <summary>
        /// Joins lines into one semicolon-separated string, stopping at the first empty line.
        /// Example: "a.local\nb.local\n" builds "a.local;b.local;", and the trailing semicolon is
        /// then removed. "a\n\nb" gives "a", and an empty string gives "".
        /// </summary>
        public static string ParseDomains(string domains)
        {
            var reader = new StringReader(domains);
            var builder = new StringBuilder();
            var line = reader.ReadLine();
            while (!String.IsNullOrEmpty(line))
            {
                builder.Append(line);
                builder.Append(";");
                line = reader.ReadLine();
            }
            var result = builder.ToString();
            // Only a non-empty result ends with a separator, so this trims the one appended after
            // the last line.
            if (result.EndsWith(";"))
                return result.Remove(result.Length - 1, 1).ToString();

            return result;
        }

        /// <summary>
        /// Reverse of ParseDomains: each non-empty item becomes its own line and empty items are
        /// dropped. Example: "a;;b" gives "a" and "b", each followed by a newline.
        /// </summary>
        public static string SplitDomainsToMultiline(string domains)
        {
            var builder = new StringBuilder();
            foreach (var item in domains.Split(';'))
            {
                if (!String.IsNullOrEmpty(item))
                    builder.AppendLine(item);
            }
            return builder.ToString();
        }
    }
}
