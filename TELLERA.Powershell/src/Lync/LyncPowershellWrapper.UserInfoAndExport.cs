using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TELLERA.Components.Utils;
using TELLERA.Powershell.Lync;

namespace TELLERA.Powershell.Lync
{
    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncPowershellWrapper));

        /// <summary>
        /// Gets the AD information of a Lync user, to support the archiving IM callback workflow.
        /// </summary>
        /// <param name="runspacePool">Runspace Pool that houses the Powershell Run space.</param>
        /// <param name="identity">Lync User identity</param>
        /// <returns></returns>
        public LyncADUserInfo GetLyncADUserInfo(RunspacePool runspacePool, string identity)
        {
            var paramDictionary = new Dictionary<string, object>();
            paramDictionary.Add("Identity", identity);

            //Seek User         
            dynamic inputObj = ExecuteCmdlet(runspacePool, "Get-CsADUser", paramDictionary, null, true);

            // A null result means the user was not found, and the method then returns null instead
            // of throwing.
            if (inputObj != null)
            {
                // Only the first returned object is used; further matches for the identity are
                // ignored.
                var adUser = inputObj[0];
                string pAddress = string.Empty;
                foreach (string colAddress in adUser.ProxyAddresses)
                {
                    // Proxy addresses are matched case-insensitively, so both the primary "SMTP:"
                    // entry and secondary "smtp:" entries qualify; the first one in list order
                    // wins, which need not be the primary address.
                    if (colAddress.ToLower().StartsWith("smtp:"))
                    {
                        pAddress = colAddress.Substring(5);
                        break;
                    }
                }
                return new LyncADUserInfo
                {
                    DisplayName = adUser.DisplayName,
                    DistinguishedName = adUser.DistinguishedName,
                    PrimarySmtpEmailAddress = pAddress,
                    DynamicResult = adUser,
                    Sid = adUser.Sid != null ? adUser.Sid.ToString() : null,
                };
            }

            return null;
        }


        public PSDataCollection<PSObject> ExportCsArchivingDataByIdentity(RunspacePool runspacePool, string identity, DateTime startDate, DateTime endDate, bool markToBePurged, string outputDirectory, Uri userUri)
        {
            // Converts the URI to its string form and delegates; a null userUri throws here,
            // unlike the string overload, which treats null as "no user filter".
            return ExportCsArchivingDataByIdentity(runspacePool, identity, startDate, endDate, markToBePurged, outputDirectory, userUri.ToString());
        }
        /// <summary>
        /// Export archiving data of a user to an XML file.
        /// </summary>
        /// <param name="runspacePool">a <see cref="RunspacePool"/> that created by <see cref="LyncPowershellWrapper.CreateRunspacePool"/></param>
        /// <param name="userUri">the SIP address of the user</param>
        /// <param name="startDate">the <see cref="DateTime"/> that message has been received</param>
        /// <param name="endDate">the <see cref="DateTime"/> that message has been sent</param>
        /// <param name="markToBePurged">true to mark the file as purged</param>
        /// <param name="outputDirectory">the output directory that store the message files. This cannot be equal to the database path that SQL server can access.</param>
        /// <returns></returns>
        public PSDataCollection<PSObject> ExportCsArchivingDataByIdentity(RunspacePool runspacePool, string identity, DateTime startDate, DateTime endDate, bool markToBePurged, string outputDirectory, string userUri = null)
        {
            var paramDictionary = new Dictionary<string, object>();
            // An empty identity is rejected as well as null, since the cmdlet would otherwise
            // export for no specific user.
            if (String.IsNullOrEmpty(identity)) throw new ArgumentNullException("identity");
            paramDictionary.Add("Identity", identity);

            // The existence check comes before any parameter that depends on the folder, so a
            // missing root fails fast without running the cmdlet.
            if (!Directory.Exists(outputDirectory))
                throw new DirectoryNotFoundException(outputDirectory);

            var userOutputDirectory = outputDirectory;
            if (!String.IsNullOrEmpty(userUri))
            {
                paramDictionary.Add("UserUri", userUri);
                userOutputDirectory = Path.Combine(outputDirectory, FileUtils.CreateValidFileName(userUri));
            }


            paramDictionary.Add("StartDate", startDate);
            paramDictionary.Add("EndDate", endDate);
            paramDictionary.Add("OutputFolder", userOutputDirectory);

            // Purge is passed only when requested, so omitting it leaves the archived data in
            // place after export.
            if (markToBePurged)
                paramDictionary.Add("Purge", true);

            //output type: VoipPresenceLogEntry, PersistentChatMessageEntry, VoipModalityLogEntry
            return ExecuteCmdlet(runspacePool, "Export-CsArchivingData", paramDictionary, null, true);
        }

        public PSDataCollection<PSObject> ExportCsArchivingDataByDBInstance(RunspacePool runspacePool, string dbInstance, DateTime startDate, DateTime endDate, bool markToBePurged, string outputDirectory, Uri userUri)
        {
            // Same delegation as the identity overload; a null userUri throws before any
            // validation runs.
            return ExportCsArchivingDataByDBInstance(runspacePool, dbInstance, startDate, endDate, markToBePurged, outputDirectory, userUri.ToString());
        }

        /// <summary>
        /// Export archiving data of a database instance to an XML file.
        /// </summary>
        /// <param name="runspacePool">a <see cref="RunspacePool"/> that created by <see cref="LyncPowershellWrapper.CreateRunspacePool"/></param>
        /// <param name="userUri">the SIP address of the user</param>
        /// <param name="startDate">the <see cref="DateTime"/> that message has been received</param>
        /// <param name="endDate">the <see cref="DateTime"/> that message has been sent</param>
        /// <param name="markToBePurged">true to mark the file as purged</param>
        /// <param name="outputDirectory">the output directory that store the message files. This cannot be equal to the database path that SQL server can access.</param>
        /// <returns></returns>
        public PSDataCollection<PSObject> ExportCsArchivingDataByDBInstance(RunspacePool runspacePool, string dbInstance, DateTime startDate, DateTime endDate, bool markToBePurged, string outputDirectory, string userUri = null)
        {
            var paramDictionary = new Dictionary<string, object>();
            // The database instance is required; null or empty input throws before the output
            // folder is checked.
            if (String.IsNullOrEmpty(dbInstance)) throw new ArgumentNullException("dbInstance");
            paramDictionary.Add("DBInstance", dbInstance);

            if (!Directory.Exists(outputDirectory))
                throw new DirectoryNotFoundException(outputDirectory);

            var userOutputDirectory = outputDirectory;
            if (!String.IsNullOrEmpty(userUri))
            {
                paramDictionary.Add("UserUri", userUri);
                // Per-user subfolder under the output root, built the same way as in the identity
                // export.
                userOutputDirectory = Path.Combine(outputDirectory, FileUtils.CreateValidFileName(userUri));
            }


            paramDictionary.Add("StartDate", startDate);
            paramDictionary.Add("EndDate", endDate);
            paramDictionary.Add("OutputFolder", userOutputDirectory);

            if (markToBePurged)
                paramDictionary.Add("Purge", true);

            //output type: VoipPresenceLogEntry, PersistentChatMessageEntry, VoipModalityLogEntry
            return ExecuteCmdlet(runspacePool, "Export-CsArchivingData", paramDictionary, null, true);
        }

        /// <summary>
        /// Exports persistent chat data from the given database instance, starting at startDate, to
        /// the named file. Only the instance name is validated; zipFileName is passed to the cmdlet
        /// unchecked.
        /// </summary>
        public PSDataCollection<PSObject> ExportCsPersistentChatData(RunspacePool runspacePool, string pChatDBInstance, string zipFileName, DateTime startDate)
        {
            var paramDictionary = new Dictionary<string, object>();
            if (String.IsNullOrEmpty(pChatDBInstance)) throw new ArgumentNullException("pChatDBInstance");
            paramDictionary.Add("DBInstance", pChatDBInstance);
            paramDictionary.Add("FileName", zipFileName);
            paramDictionary.Add("StartDate", startDate);
            return ExecuteCmdlet(runspacePool, "Export-CsPersistentChatData", paramDictionary, null, true);
        }
    }
}
