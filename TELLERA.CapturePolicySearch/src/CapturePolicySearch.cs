namespace TELLERA.CapturePolicySearch
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using System.Linq;
    using log4net;
    using TELLERA.Utils.Registry;

    /// <summary>
    /// Searches for the capture policy users and manages the CapturePolicy data files.
    /// </summary>
    public abstract class CapturePolicySearch : ICapturePolicySearch, IDisposable
    {
        #region Variables

        /// <summary>
        /// ILog instance responsible for writing to the log file.
        /// </summary>
        private readonly ILog m_logger = LogManager.GetLogger(typeof(CapturePolicySearch));

        /// <summary>
        /// A list of the Capture Policy email addresses.
        /// </summary>
        private HashSet<string> m_capturePolicySet = new HashSet<string>();

        /// <summary>
        /// This is used to indicate whether the object is marked for destruction.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Matches names built from CAPTURE_POLICY_DATA_FILENAME but not
        /// CAPTURE_POLICY_DATA_FILENAME_TEMP, whose prefix and extension differ.
        /// </summary>
        protected const string CAPTURE_POLICY_FILE_SEARCH_PATTERN = "CapturePolicyEmailAddresses_*.txt";

        /// <summary>
        /// The format for the CapturePolicy data filename. This should have a single string tokens {0}.
        /// </summary>
        protected const string CAPTURE_POLICY_DATA_FILENAME = "CapturePolicyEmailAddresses_{0}.txt";

        /// <summary>
        /// The format for the temporary CapturePolicy data filename. This should have a single string tokens {0}.
        /// </summary>
        protected const string CAPTURE_POLICY_DATA_FILENAME_TEMP = "CapturePolicyEmailAddressesTemp_{0}.temp";

        #endregion

        #region Properties

        /// <summary>
        /// Contains the Capture Policy email addresses.
        /// </summary>
        protected HashSet<string> CapturePolicySet
        {
            get { return m_capturePolicySet; }
        }

        protected CapturePolicySearchParameters Parameters { get; set; }

        protected WorkCanceler WorkCanceler { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Run calls this after GetConfiguration, so Parameters is set. It is expected to fill
        /// CapturePolicySet, which is cleared once Run finishes.
        /// </summary>
        public abstract void SearchAllUsers();

        /// <summary>
        /// Returning true lets Run prune older data files; false leaves them all in place.
        /// </summary>
        public abstract bool WriteUsersToFile();

        public virtual bool Run(WorkCanceler canceler)
        {
            bool results = false;

            m_logger.Debug("Entering CapturePolicySearch.Run");

            // Locking the shared set serializes Run calls on one instance, because each run fills
            // the set and the finally block clears it.
            lock (CapturePolicySet)
            {
                this.WorkCanceler = canceler;

                // Creates a stopwatch instance to measure how long the process taken.
                var executionTimeClock = new Stopwatch();

                try
                {
                    executionTimeClock.Start();
                    m_logger.Info("Start searching all mailboxes that are considered as part of capture policy");

                    // Get configuration
                    GetConfiguration();

                    // Retrieve Capture Policy data
                    SearchAllUsers();

                    // The clock stops before the write, so the logged time covers configuration
                    // and search only.
                    executionTimeClock.Stop();

                    // Translates the ticks into a TimeSpan object for easy viewing.
                    TimeSpan timeSpan = executionTimeClock.Elapsed;

                    // Formats the time to an easy to read string. It used to write to the log file.
                    string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                                                        timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds,
                                                        timeSpan.Milliseconds / 10);

                    m_logger.Info("Completed the search, run time: " + elapsedTime);

                    // Writing data to file
                    results = WriteUsersToFile();

                    // Old files are pruned only after a successful write, so a failed run never
                    // removes the previous good files.
                    if (results)
                    {
                        // Delete older capture policy data files
                        DeleteOlderFiles();

                    }

                    m_logger.Debug("Completed CapturePolicySearch.Run");

                }
                catch (Exception exc)
                {
                    // Errors are logged and swallowed. If DeleteOlderFiles throws, results still
                    // holds true from WriteUsersToFile.
                    m_logger.Error("There is an error when it tries to query users that are part of the CapturePolicy", exc);
                    executionTimeClock.Stop();

                    // Translates the ticks into a TimeSpan object for easy viewing.
                    TimeSpan timeSpan = executionTimeClock.Elapsed;

                    // Formats the time to an easy to read string. It used to write to the log file.
                    string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                                                        timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds,
                                                        timeSpan.Milliseconds / 10);

                    m_logger.Error("Completed the search with error, run time: " + elapsedTime);
                }
                finally
                {
                    // Clear Capture Policy data from memory
                    ClearCapturePolicyData();
                }
            }

            return results;
        }

        /// <summary>
        /// Read capture policy configuration data from registry
        /// </summary>
        protected void GetConfiguration()
        {
            m_logger.Debug("Going to retrieve CapturePolicy configuration from the registry");

            CapturePolicySearchParameters parameters = CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData();

            // After this, Parameters is never null, so later steps can read OutputDirectory and
            // MaxNumReportFiles without checks.
            if (parameters == null)
            {
                m_logger.Error("Unable to retrieve CapturePolicy configuration from the registry, going to use default values");
                // Set default values
                parameters = new CapturePolicySearchParameters();
            }

            this.Parameters = parameters;

            m_logger.Debug("Completed retrieving CapturePolicy configuration from the registry");
        }

        /// <summary>
        /// Clear Capture Policy data from memory - To free up memory
        /// </summary>
        protected void ClearCapturePolicyData()
        {
            CapturePolicySet.Clear();
            // Clear keeps the set's capacity; TrimExcess releases it between runs.
            CapturePolicySet.TrimExcess();
            m_logger.Debug("Completed clearing CapturePolicy data in memory");
        }

        /// <summary>
        /// Delete Capture Policy older files based on the configuration value.
        /// The configurated MaxNumReportFiles determines the number of
        /// capture policy files that will be maintained. All other files
        /// will be deleted.
        /// </summary>
        protected void DeleteOlderFiles()
        {
            m_logger.Debug("Check to see if we need to delete CapturePolicy older files");

            DirectoryInfo directory = new DirectoryInfo(Parameters.OutputDirectory);

            // The pattern matches only final data files, never the .temp files, so pruning never
            // touches a write in progress.
            List<FileInfo> files = directory.GetFiles(CAPTURE_POLICY_FILE_SEARCH_PATTERN, SearchOption.TopDirectoryOnly)
                                            .OrderBy(t => t.LastWriteTimeUtc).ToList();

            if (files.Count <= Parameters.MaxNumReportFiles)
            {
                return;
            }

            // Files are sorted oldest first, so the first Count minus MaxNumReportFiles entries
            // go; with 7 files and a limit of 5, files[0] and files[1] are deleted.
            for (int i = 0; i < (files.Count - Parameters.MaxNumReportFiles); i++)
            {
                FileInfo f = null;

                // A failed delete is logged and the loop moves on to the next file.
                try
                {
                    f = files[i];
                    m_logger.Debug("Deleting file: " + f.Name);
                    f.Delete();
                    m_logger.Debug("Deleted file: " + f.Name);
                }
                catch (Exception e)
                {
                    m_logger.Error("Unable to delete file: " + f.Name, e);
                }
            }

            m_logger.Debug("Completed deleting CapturePolicy older files");
        }

        /// <summary>
        /// Destructor for this class.
        /// </summary>
        ~CapturePolicySearch()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implementation for Dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Child classes can override this method to perform
        /// clean-up logic.
        /// </summary>
        /// <param name="disposing">If true, the object has been
        /// explicitly requested to close. If false, the object
        /// was garbage collected without being explicitly closed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only marks the object as disposed; this class holds no resource to release.
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }
        #endregion
    }
}
