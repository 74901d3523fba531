/*
 * Exports each Exchange user's Lync conversation items through EWS into a per-user folder under an
 * ExchangeLyncArchive subfolder of the working directory. User selection combines two filters. One
 * is the set of users enabled for Lync archiving. The other is the set of users whose mailbox
 * stores are on Lync-integrated Exchange servers not named in an exclude file. When both filters
 * apply, the result is their intersection. The constructor validates the working directory and
 * creates the subfolder that every per-user export writes under. Users are exported one at a time,
 * each through its own impersonating EWS service.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using log4net;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components;
using TELLERA.Components.Synchronization.Directory.Exchange;
using TELLERA.EWS;
using TELLERA.LyncArchive.Common;
using TELLERA.Components.Logging;
using TELLERA.EWS.Lync;

namespace TELLERA.LyncArchive
{
    public class LyncArchiveOnExchangeMailbox
    {
        static readonly ILog _logger = LogManager.GetLogger(typeof(LyncArchiveOnExchangeMailbox));
        const string DIRECTORY_PROVIDER = "E2K.Directory";

        /// <summary>
        /// Throws DirectoryNotFoundException rather than creating a missing working directory, but
        /// does create the ExchangeLyncArchive subfolder when it is absent.
        /// </summary>
        public LyncArchiveOnExchangeMailbox(string workingDirectory)
        {
            if (!Directory.Exists(workingDirectory))
            {
                throw new DirectoryNotFoundException(workingDirectory);
            }

            WorkingDirectory = workingDirectory;

            ExchangeArchiveWorkingDirectory = Path.Combine(WorkingDirectory, "ExchangeLyncArchive");
            if (!Directory.Exists(ExchangeArchiveWorkingDirectory))
            {
                Directory.CreateDirectory(ExchangeArchiveWorkingDirectory);
            }
        }

        public string WorkingDirectory { get; set; }
        /// <summary>
        /// Computed once in the constructor; assigning WorkingDirectory later does not change where
        /// exports are written.
        /// </summary>
        string ExchangeArchiveWorkingDirectory { get; set; }

        /// <summary>
        /// With identification disabled, returns every user on non-excluded Lync-integrated
        /// servers. Otherwise it starts from the Lync-enabled users: if there are none it returns
        /// an empty list, and if no servers are excluded it returns them all. Only when both sets
        /// are non-empty are they intersected with the users on non-excluded servers, which is the
        /// only path that reads the topology while identification is on.
        /// </summary>
        public List<string> GetOnPremiseExchangeUsersToProcess(bool disableExchangeLyncEnabledUsersIdentification, string excludeExchangeServersFileName)
        {
            _logger.Info("Going to find Exchange user(s) that will be archived.");

            HashSet<string> listOfLyncEnabedExchangeUsers = new HashSet<string>();

            List<string> lstOfExchangeServersToBeExcluded = new List<string>();
            // A missing file, or a null name, for which File.Exists returns false, just means no
            // servers are excluded; names are trimmed and lower-cased to line up with the
            // lower-cased server names they are compared against later.
            if (File.Exists(excludeExchangeServersFileName))
            {
                foreach (string exchangeServer in File.ReadLines(excludeExchangeServersFileName))
                {
                    lstOfExchangeServersToBeExcluded.Add(exchangeServer.Trim().ToLower());
                }
            }
            else
            {
                _logger.Debug("File containing list of Exchange servers to be excluded:" + excludeExchangeServersFileName + " does not exist.");
            }

            // On this path listOfLyncEnabedExchangeUsers stays empty, and control falls through to
            // the server-based lookup.
            if (disableExchangeLyncEnabledUsersIdentification)
            {
                _logger.Debug("DisableExchangeLyncEnabledUsersIdentification is true, thus the client does not query Exchange users that are enabled for Lync archiving");
            }
            else
            {
                var lyncArchivingUsers = new ExchangeLyncArchivingUsers();
                listOfLyncEnabedExchangeUsers = lyncArchivingUsers.GetExchangeUsersEnabledForLyncArchiving();
                if (listOfLyncEnabedExchangeUsers.Count <= 0)
                {
                    _logger.Info("After identifying Exchange Lync enabled users, Exchange Lync enabled is not found. This means no Exchange users will be archived.");
                    return listOfLyncEnabedExchangeUsers.ToList(); ;
                }
                else if (lstOfExchangeServersToBeExcluded.Count <= 0)
                {
                    _logger.Info("After identifying Exchange Lync enabled users, there is no excluded Exchange servers. This means all Exchange Lync enabled user(s) found in the query will be processed, none of them will be excluded.");
                    return listOfLyncEnabedExchangeUsers.ToList(); ;
                }
            }

            var lstOfUsersInNotExcludedExchangeServers = GetExchangeUsersInIncludedServers(lstOfExchangeServersToBeExcluded);

            if (disableExchangeLyncEnabledUsersIdentification)
            {
                _logger.Info("DisableExchangeLyncEnabledUsersIdentification is set to true. Exchange users not in Excluded servers: " + lstOfUsersInNotExcludedExchangeServers.Count);
                return lstOfUsersInNotExcludedExchangeServers.ToList();
            }

            _logger.Info("Exchange Lync enabled users: " + listOfLyncEnabedExchangeUsers.Count + " vs. Users that are not in Excluded Exchange servers: " + lstOfUsersInNotExcludedExchangeServers.Count + ". Going to find users that are on both sets.");

            // IntersectWith keeps only users present in both sets and changes the Lync-enabled set
            // in place; HashSet<string> compares ordinally by default, so the user strings must
            // match exactly, including case.
            listOfLyncEnabedExchangeUsers.IntersectWith(lstOfUsersInNotExcludedExchangeServers);
            _logger.Info("Total users that are both identified as Exchange Lync enabled and are not in Excluded Exchange servers: " + listOfLyncEnabedExchangeUsers.Count);

            return listOfLyncEnabedExchangeUsers.ToList();
        }

        /// <summary>
        /// Gets the Exchange topology from the directory provider, keeps the Lync-integrated
        /// servers minus the excluded ones, then gathers the users of every mailbox store on the
        /// servers that remain. Throws ApplicationException when there is no provider manager or no
        /// topology.
        /// </summary>
        HashSet<string> GetExchangeUsersInIncludedServers(List<string> excludedExchangeServers)
        {
            _logger.Info("Going to find users that are on Exchange servers that are not on the exclude file. ");

            ComponentContext context = ComponentContext.newInstance();

            TELLERA.Components.Synchronization.IProviderManager sync = context.synchronizationComponent.ProviderManager;
            if (sync == null)
            {
                throw new ApplicationException("ProviderManager is null, unable to continue..");
            }

            // get topology data
            TopologyData data = null;
            // The provider is disposed as soon as the topology has been read; only the returned
            // TopologyData is used afterwards.
            using (IDirectorySyncProvider directory = (IDirectorySyncProvider)sync.GetProvider(DIRECTORY_PROVIDER))
            {
                data = directory.GetTopology();
            }

            if (data == null)
            {
                throw new ApplicationException("Unable to get the topology data, unable to continue");
            }

            var lstOfExchangeServersSupportingLyncIntegration = ExchangeServerADHelper.GetExchangeServersThatSupportLyncIntegration(data);

            foreach (var excludedExchangeServer in excludedExchangeServers)
            {
                // The candidate list is matched on lower-cased names, which is why exclude entries
                // and network addresses are lower-cased before comparison.
                if (lstOfExchangeServersSupportingLyncIntegration.Contains(excludedExchangeServer.ToLower()))
                {
                    lstOfExchangeServersSupportingLyncIntegration.Remove(excludedExchangeServer);
                    _logger.Debug("Exchange server: " + excludedExchangeServer + " is in the excluded list. The users on this server will not be processed.");
                }
            }

            HashSet<string> userSet = new HashSet<string>();
            int numOfExchangeServers = 0;

            // Servers are walked from the topology rather than from the filtered list, because
            // only the topology's Server objects carry their stores; the filtered list decides
            // which servers count, matched on the lower-cased network address.
            foreach (Server server in data.Servers)
            {
                if (lstOfExchangeServersSupportingLyncIntegration.Contains(server.networkAddress.ToLower()))
                {
                    numOfExchangeServers++;
                    _logger.Debug("Going to find users in mailbox store(s) in Exchange server: " + server.networkAddress);

                    foreach (Store store in server.stores)
                    {
                        // userSet is passed by ref to the helper for every store, so users from
                        // all stores end up in one set, where each user appears only once.
                        ExchangeServerADHelper.GetUsersInExchangeStore(store.distinguishedName, ref userSet, true);
                    }
                }
            }

            _logger.Info("Found " + userSet.Count + " Exchange user(s) from " + numOfExchangeServers + " Exchange server(s) that support Lync integration and it is not in the excluded list.");

            return userSet;
        }

        /// <summary>
        /// Calls ExportUserLyncArchive for each address in list order; an empty list logs a warning
        /// and returns at once. exportReport is set to an empty string because an out parameter
        /// must be assigned before the method returns.
        /// </summary>
        public void ExportAllUsersLyncArchiveOnExchangeOnPremise(CancellationToken ct, IList<string> listOfOnPremiseExchangeUsers, 
            int pageSize, DateTime startDate, DateTime endDate, out string exportReport)
        {
            exportReport = string.Empty;
            if (listOfOnPremiseExchangeUsers.Count <= 0)
            {
                _logger.Warn("The list of Exchange users is empty, exit exporting Lync archive on Exchange on premise");
                return;
            }

            _logger.Info("Going to process " + listOfOnPremiseExchangeUsers.Count + " user(s)");

            foreach (string primaryEmailAddress in listOfOnPremiseExchangeUsers)
            {
                // A new connection and service are created for each user, so every EWS call runs
                // while impersonating that user's primary address.
                EwsMailboxConnection exWrapper = new EwsMailboxConnection();

                ExchangeService service = exWrapper.CreateExchangeServiceToImpersonateUser(primaryEmailAddress);
                // Failures other than cancellation are caught inside ExportUserLyncArchive, so one
                // user's error does not stop the loop; cancellation propagates out and ends it.
                ExportUserLyncArchive(service, ct, pageSize, primaryEmailAddress, startDate, endDate);
            }

            _logger.Info("Completed exporting Lync archive on Exchange OnPremise");
        }

        /// <summary>
        /// Exports one user's Lync items into a folder named after the address and reports the
        /// counts. Cancellation is logged and rethrown, so the caller gets no report. Any other
        /// exception is written to log4net and the application event log, and a report with
        /// ExportSuccessful false and zero counts is returned.
        /// </summary>
        public LyncArchivingReport ExportUserLyncArchive(ExchangeService service, CancellationToken ct, int pageSize
            , string userPrimaryEmailAddress, DateTime startDate, DateTime endDate)
        {
            string summaryReport = string.Empty;
            string paramSummary = "For user: " + userPrimaryEmailAddress + " with start date: " +
                startDate.ToString(CultureInfo.InvariantCulture) + ", end date: " + endDate.ToString(CultureInfo.InvariantCulture) + ", PageSize: " + pageSize;

            LyncArchivingReport archivingReport = new LyncArchivingReport();
            archivingReport.ArchivingSource = userPrimaryEmailAddress;
            archivingReport.StartDateTime = startDate;
            archivingReport.EndDateTime = endDate;

            try
            {
                _logger.Info(paramSummary + ", going to start exporting Lync archive from OnPremise Exchange");

                string perEmailDirectory = Path.Combine(ExchangeArchiveWorkingDirectory, userPrimaryEmailAddress);
                if (!Directory.Exists(perEmailDirectory))
                {
                    Directory.CreateDirectory(perEmailDirectory);
                }

                int numOfExportedMessages;
                Dictionary<string, string> itemNotExported;

                UserLyncArchive userLyncArchive = new UserLyncArchive();
                userLyncArchive.ExportUserLyncArchive(service, ct, pageSize, startDate, endDate, perEmailDirectory
                    ,out numOfExportedMessages, out itemNotExported, userPrimaryEmailAddress);

                // Success means only that the export call returned; items that failed appear in
                // NumOfFailedMessages and FailedMessages, and the dictionary's Count gives the
                // failure count.
                archivingReport.ExportSuccessful = true;
                archivingReport.NumOfExportedMessages = numOfExportedMessages;
                archivingReport.NumOfFailedMessages = itemNotExported.Count;
                archivingReport.FailedMessages = itemNotExported;

                archivingReport.SummaryReport = paramSummary +
                    ", completed exporting Lync archive from OnPremise Exchange. Number of successfully exported messages: "
                    + archivingReport.NumOfExportedMessages + ", number of failed messages: " + archivingReport.NumOfFailedMessages;

                _logger.Info(paramSummary + ", completed exporting Lync archive from OnPremise Exchange");

                return archivingReport;
            }
            catch (OperationCanceledException)
            {
                summaryReport = paramSummary + ", cancellation was requested when performing Lync archiving from OnPremise Exchange.";
                _logger.Warn(summaryReport);

                archivingReport.SummaryReport = summaryReport;
                archivingReport.ExportSuccessful = false;
                throw;
            }
            catch (Exception ex)
            {
                summaryReport = paramSummary + ", error while exporting Lync archive from Exchange mailbox";
                _logger.Error(summaryReport, ex);

                archivingReport.SummaryReport = summaryReport;
                archivingReport.ExportSuccessful = false; 
                ApplicationEventLogger.Error("LyncArchiveService", summaryReport, ex);
            }

            return archivingReport;
        }
    }
}
