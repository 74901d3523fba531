/*
 * Loads the capture policy report and answers per-address lookups from it. The constructor fetches
 * the search parameters and falls back to defaults if none are found. ReadCapturePolicyData then
 * takes the newest report file in the output directory whose first two lines are valid, and either
 * sets the all-users flag or fills a set of normalized addresses. IsUserEmailInCapturePolicy
 * checks the flag first and the set second, so lookups only give useful answers after a read. The
 * set persists across reads until ClearCapturePolicyData empties it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;


namespace TELLERA.Components.Synchronization
{
    public class CapturePolicyReport
    {
        /// <summary>
        /// Matched only at the top level of the output directory, for example
        /// CapturePolicyEmailAddresses_1.txt.
        /// </summary>
        private const string CAPTURE_POLICY_FILE_SEARCH_PATTERN = "CapturePolicyEmailAddresses_*.txt";
        /// <summary>
        /// These are the required prefixes of the first and second lines, compared ignoring case.
        /// Each ends in '=', so the value starts right after the first '=' on the line.
        /// </summary>
        private const string CAPTURE_POLICY_DATA_LINE1 = "Environment=";
        private const string CAPTURE_POLICY_DATA_LINE2 = "EnvelopeJournalingForAllUsers=";

        private readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(CapturePolicyReport));
        /// <summary>
        /// Holds trimmed, lowercased addresses. Reads only add to it, so addresses from earlier
        /// reads stay until ClearCapturePolicyData runs.
        /// </summary>
        private HashSet<string> m_capturePolicySet = new HashSet<string>();
        /// <summary>
        /// When true, every non-empty address counts as in the policy and the set is not consulted.
        /// </summary>
        private bool m_isCapturePolicyEnabledForAllUsers = false;

        public CapturePolicyReport()
        {
            // Runs before any read, so Parameters is never null afterwards.
            this.GetConfiguration();
        }

        #region Properties

        private HashSet<string> CapturePolicySet
        {
            get { return m_capturePolicySet; }
        }

        private TELLERA.Utils.Registry.CapturePolicySearchParameters Parameters { get; set; }

        public bool IsCapturePolicyEnabledForAllUsers
        {
            get { return m_isCapturePolicyEnabledForAllUsers; }
        }

        #endregion

        private void GetConfiguration()
        {
            m_logger.Debug("Going to retrieve CapturePolicy configuration from the registry");

            TELLERA.Utils.Registry.CapturePolicySearchParameters param =
                TELLERA.Utils.Registry.CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData();

            if (param == null)
            {
                m_logger.Error("Unable to retrieve CapturePolicy configuration from the registry, going to use default values");
                // Defaults keep the object usable; the output directory is then whatever the
                // parameters type supplies by default.
                param = new TELLERA.Utils.Registry.CapturePolicySearchParameters();
            }

            this.Parameters = param;

            m_logger.Debug("Completed retrieving CapturePolicy configuration from the registry");
        }

        public bool ReadCapturePolicyData()
        {
            try
            {
                // A missing directory returns false before any file is opened, leaving the flag
                // and the set unchanged.
                if (!System.IO.Directory.Exists(Parameters.OutputDirectory))
                {
                    m_logger.Error("OutputDirectory does not exist, unable to read the CapturePolicy report");
                    return false;
                }

                DirectoryInfo dirInfo = new DirectoryInfo(Parameters.OutputDirectory);

                // Files are sorted oldest first by UTC write time, so the loop below walks from
                // the end to try the newest file first.
                List<FileInfo> files = dirInfo.GetFiles(CAPTURE_POLICY_FILE_SEARCH_PATTERN, SearchOption.TopDirectoryOnly).OrderBy(t => t.LastWriteTimeUtc).ToList();

                if (files.Count < 1)
                {
                    m_logger.Warn("There is no Capture Policy report files to process. Please check " +
                        Parameters.OutputDirectory +
                        " for CapturePolicyEmailAddresses_*.txt. Please also make sure that the CapturePolicy service is running properly.");
                    return false;
                }

                // Loop from the newest to the oldest file
                // One by one until we find the first valid file.
                for (int i = files.Count - 1; i >= 0; i--)
                {
                    // Declared outside the try so that the catch can name the file in its log
                    // entry.
                    FileInfo file = null;

                    try
                    {
                        file = files[i];

                        m_logger.Debug("Starting reading file: " + file.Name +
                            ", last write time in UTC: " + file.LastWriteTimeUtc.ToString());

                        using (StreamReader sr = file.OpenText())
                        {
                            string s;

                            // First line has to start with the environment entry.
                            s = sr.ReadLine();
                            // An empty file gives a null line here, which throws. The catch below
                            // logs it and the next older file is tried.
                            if (!s.StartsWith(CAPTURE_POLICY_DATA_LINE1, StringComparison.CurrentCultureIgnoreCase))
                            {
                                m_logger.Error("Unknown format. Reason: The first line must start with: \"" +
                                    CAPTURE_POLICY_DATA_LINE1 + "\"");
                                continue;
                            }

                            // The first '=' is the one that ends the prefix, so a value exists
                            // only if characters follow it. For example, "Environment=" has length
                            // 12 and index 11 and is rejected, while "Environment=X" yields "X".
                            int firstEqualSignIndex = s.IndexOf('=');
                            if (s.Length <= firstEqualSignIndex + 1)
                            {
                                m_logger.Error("Unknown format. Reason: The first line that starts with: \"" +
                                    CAPTURE_POLICY_DATA_LINE1 + "\" is missing a value.");
                                continue;
                            }

                            string environment = s.Substring(firstEqualSignIndex + 1);

                            m_logger.Info("Customer environment in the CapturePolicy file: " + environment);

                            // Still checking the second line format
                            s = sr.ReadLine();
                            // A missing second line also throws and falls to the catch below.
                            if (!s.StartsWith(CAPTURE_POLICY_DATA_LINE2, StringComparison.CurrentCultureIgnoreCase))
                            {
                                m_logger.Error("Unknown format. Reason: The second line must start with: \"" +
                                    CAPTURE_POLICY_DATA_LINE2 + "\"");
                                continue;
                            }

                            int secondEqualSignIndex = s.IndexOf('=');
                            if (s.Length <= secondEqualSignIndex + 1)
                            {
                                m_logger.Error("Unknown format. Reason: The second line that starts with: \"" +
                                    CAPTURE_POLICY_DATA_LINE2 + "\" must have a value.");
                                continue;
                            }

                            // Only the exact value "true", ignoring case, sets the all-users flag.
                            // Any other value, such as "yes", leads to reading addresses.
                            if (s.Substring(secondEqualSignIndex + 1).Equals("true", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // This is valid, and they're all journal enabled, go ahead and log this and
                                // exit the loop and return
                                m_isCapturePolicyEnabledForAllUsers = true;
                                // The addresses in the file are not read, and the set keeps any
                                // earlier contents.
                                m_logger.Info("CapturePolicy is enabled for all users since there is a journal rule that doesn't specify any users, all users will be marked as journal enabled.");
                                
                                // All good, return
                                return true;
                            }
                            else
                            {
                                // This is valid, continue to parse the file
                                m_isCapturePolicyEnabledForAllUsers = false;
                                m_logger.Info("CapturePolicy is NOT enabled for all users, user's primary email addresses will be parsed and stored in memory.");
                            }

                            // Read the rest of the file
                            while ((s = sr.ReadLine()) != null)
                            {
                                // Lines are trimmed and lowercased, as lookups trim and
                                // lowercase the query.
                                CapturePolicySet.Add(s.Trim().ToLower());
                            }
                        } // using

                        // An empty address list still counts as a valid file and returns true.
                        // Lookups then match nobody unless the flag is set.
                        if (CapturePolicySet.Count <= 0)
                        {
                            m_logger.Warn("Unable to find any user in the CapturePolicy file. None of the users will be marked as journal enabled.");
                        }
                        else
                        {
                            m_logger.Info("Finished reading file: " + file.Name + ". There are " +
                                CapturePolicySet.Count + " users in the file");
                        }

                        // The first valid file ends the search, so older files are never read.
                        return true;
                    }
                    catch (Exception e)
                    {
                        // Any failure while reading one file, including missing lines, is logged
                        // and the loop moves on to the next older file.
                        m_logger.Error("Unable to read file: " + file.Name, e);
                    }
                } // for

                // If we get here it means none of the files are valid
                m_logger.Error("None of the files is a valid CapturePolicy report..");
            }
            catch (Exception e)
            {
                // Covers failures outside the per-file loop, such as listing the directory.
                m_logger.Error("Unable to load CapturePolicy data", e);
            }

            return false;
        }

        public bool IsUserEmailInCapturePolicy(String primaryEmailAddress)
        {
            // Null or empty input is rejected before the all-users flag is checked.
            if (String.IsNullOrEmpty(primaryEmailAddress))
            {
                return false;
            }

            if (IsCapturePolicyEnabledForAllUsers)
            {
                return true;
            }

            // The query is normalized the same way stored lines are; for example, " AB@CD " is
            // looked up as "ab@cd".
            return CapturePolicySet.Contains(primaryEmailAddress.Trim().ToLower());
        }

        public void PrintCapturePolicyContentToLogFile()
        {
            // Writes at Debug level only, with one entry per stored address.
            m_logger.Debug("CapturePolicy HashSet content dump. User count: " + CapturePolicySet.Count);
            foreach (string userEmailAddress in CapturePolicySet)
            {
                m_logger.Debug("\t" + userEmailAddress);
            }
        }

        public void ClearCapturePolicyData()
        {
            CapturePolicySet.Clear();
            // TrimExcess releases the emptied set's storage; the all-users flag is left as it is.
            CapturePolicySet.TrimExcess();
            m_logger.Debug("Completed clearing CapturePolicy data in memory");
        }

    }
}
