using System;
using System.Collections;
using TELLERA.Datacenter.Legacy.DirectoryService;
using TELLERA.Datacenter.Services.Directory;
using TELLERA.Datacenter.Utils;

namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Status of a Chunk replication
    /// </summary>
    public class ChunkResults
    {
        private int _additions;
        private int _changes;
        private int _deletions;
        private int _errors;
        private int _totalAccounts;
        private string _errorText;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ChunkResults() {}

        /// <summary>
        /// Copies a Chunk result from the Legacy service layer
        /// </summary>
        /// <param name="chunkResults">The result being copied</param>
        public ChunkResults(TELLERA.Datacenter.Legacy.DirectoryService.ChunkResults chunkResults)
        {
            // Reads the legacy object's fields directly, so a null chunkResults throws
            // NullReferenceException.
            _additions = chunkResults.additions;
            _changes = chunkResults.changes;
            _deletions = chunkResults.deletions;
            _errors = chunkResults.errors;
            _totalAccounts = chunkResults.totalAccounts;
            _errorText = chunkResults.errorText;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="additions">The number of updates that have been added</param>
        /// <param name="changes">The number of updates that have been changed</param>
        /// <param name="deletions">The  number of updates that have been deleted</param>
        /// <param name="errors">The number of errors that have occurred during replication</param>
        /// <param name="totalAccounts">The total accounts that were part of this chunk</param>
        /// <param name="errorText">Errors that occurred related to a DiffUpdate</param>
        public ChunkResults(int additions, int changes, int deletions, int errors, int totalAccounts, string errorText)
        {
            _additions     = additions;
            _changes       = changes;
            _deletions     = deletions;
            _errors        = errors;
            _totalAccounts = totalAccounts;
            _errorText     = errorText;
        }

        /// <summary>
        /// Gets the number of updates that have been added
        /// </summary>
        /// <returns>The number of updates that have been added</returns>
        public int GetAdditions()
        {
            return _additions;
        }

        /// <summary>
        /// Sets the number of updates that have been added
        /// </summary>
        /// <param name="additions">The number of updates that have been added</param>
        public void SetAdditions(int additions)
        {
            _additions = additions;
        }

        /// <summary>
        /// Gets the number of updates that have been changed
        /// </summary>
        /// <returns>The number of updates that have been changed</returns>
        public int GetChanges()
        {
            return _changes;
        }

        /// <summary>
        /// Sets the number of updates that have been changed
        /// </summary>
        /// <param name="changes">The number of updates that have been changed</param>
        public void SetChanges(int changes)
        {
            _changes = changes;
        }

        /// <summary>
        /// Gets the number of updates that have been deleted
        /// </summary>
        /// <returns>The number of updates that have been deleted</returns>
        public int GetDeletions()
        {
            return _deletions;
        }

        /// <summary>
        /// Sets the number of updates that have been deleted
        /// </summary>
        /// <param name="deletions">The number of updates that have been deleted</param>
        public void SetDeletions(int deletions)
        {
            _deletions = deletions;
        }

        /// <summary>
        /// Gets the number of errors that have occurred during replication
        /// </summary>
        /// <returns>The number of errors in this chunk</returns>
        public int GetErrors()
        {
            return _errors;
        }

        /// <summary>
        /// Sets the number of errors that have occurred during replication
        /// </summary>
        /// <param name="errors">The number of errors in this chunk</param>
        public void SetErrors(int errors)
        {
            _errors = errors;
        }

        /// <summary>
        /// Gets the total accounts that were part of this chunk
        /// </summary>
        /// <returns>The total accounts in this chunk</returns>
        public int GetTotalAccounts()
        {
            return _totalAccounts;
        }

        /// <summary>
        /// Sets the total accounts that were part of this chunk
        /// </summary>
        /// <param name="totalAccounts">The total accounts in this chunk</param>
        public void SetTotalAccounts(int totalAccounts)
        {
            _totalAccounts = totalAccounts;
        }

        /// <summary>
        /// Gets the error text that is set by the service
        /// </summary>
        /// <returns>Errors that occurred related to a DiffUpdate</returns>
        public string GetErrorText()
        {
            return _errorText;
        }

        /// <summary>
        /// Sets the error text that is set by the service
        /// </summary>
        /// <param name="errorText">Errors that occurred related to a DiffUpdate</param>
        public void SetErrorText(string errorText)
        {
            _errorText = errorText;
        }
    }

    /// <summary>
    /// Collection of sync status results from various sync updates 
    /// </summary>
    public class SaveResultSet
    {
        /// <summary>
        /// List of results including errors and the accounts in which they occurred for.
        /// </summary>
        private readonly DiffSavedResult[] _results;

        /// <summary>
        /// Stays null when the one-argument constructor is used.
        /// </summary>
        private readonly Hashtable _emailToUsermap;

        /// <summary>
        /// Create the wrapper with an array of results
        /// </summary>
        /// <param name="resultSet">The results of the save operation</param>
        public SaveResultSet(DiffSavedResultSet resultSet)
        {
            // A null resultSet leaves _results null, so callers of Results must expect null as
            // well as an empty array.
            if(resultSet != null)
                _results = resultSet.results;
        }

        /// <summary>
        /// The map is stored by reference, so later changes the caller makes to it show through
        /// EmailToUserMap.
        /// </summary>
        public SaveResultSet(DiffSavedResultSet resultSet, Hashtable emailToUserMap)
        {
            if (resultSet != null)
                _results = resultSet.results;
            _emailToUsermap = emailToUserMap;
        }

        /// <summary>
        /// The DiffSavedResults for this save operation
        /// </summary>
        public DiffSavedResult[] Results
        {
            get { return _results; }
        }

        public Hashtable EmailToUserMap
        {
            get { return _emailToUsermap; }
        }
    }

    /// <summary>
    /// Directory sync schedule and last-run state, as it is passed to and from the directory
    /// service.
    /// </summary>
    public class SyncStatusData
    {
        private DateTime m_lastRun;
        private DateTime m_lastScheduledRun;
        private DateTime m_nextScheduledRun;
        private Period m_period;
        private RunType m_lastRunType;
        /// <summary>
        /// A new instance defaults to scheduled, with a start hour of 4 and day 0, until these are
        /// set.
        /// </summary>
        private int m_startHour = 4;
        private int m_day;
        private bool m_isScheduled = true;

        public DateTime lastRun
        {
            get { return m_lastRun; }
            set { m_lastRun = value; }
        }

        public DateTime lastScheduledRun 
        {
            get { return m_lastScheduledRun; }
            set { m_lastScheduledRun = value; }
        }

        public DateTime nextScheduledRun
        {
            get { return m_nextScheduledRun; }
            set { m_nextScheduledRun = value; }
        }

        public Period period
        {
            get { return m_period; }
            set { m_period = value; }
        }

        public RunType lastRunType
        {
            get { return m_lastRunType; }
            set { m_lastRunType = value; }
        }

        public int startHour
        {
            get { return m_startHour; }
            set { m_startHour = value; }
        }

        public int day
        {
            get { return m_day; }
            set { m_day = value; }
        }

        public bool isScheduled
        {
            get { return m_isScheduled; }
            set { m_isScheduled = value; }
        }

        /// <summary>
        /// Copies this schedule into the legacy transport type. startHour is sent as hour and
        /// isScheduled as scheduled. The DateTime values are copied as values.
        /// </summary>
        internal TELLERA.Datacenter.Legacy.DirectoryService.ScheduleData toTransportScheduleData()
        {
            TELLERA.Datacenter.Legacy.DirectoryService.ScheduleData data = new TELLERA.Datacenter.Legacy.DirectoryService.ScheduleData()
                                    {
                                        day = m_day, 
                                        hour = m_startHour,
                                        lastRun = m_lastRun,
                                        lastScheduledRun = m_lastScheduledRun,
                                        nextScheduledRun = m_nextScheduledRun,
                                        scheduled = m_isScheduled
                                    };

            // The service expects an integer period code: DAYS goes out as 0, WEEKS as 1, and
            // every other Period value as 2. Changing these numbers changes what the service
            // receives.
            switch (m_period)
            {
                case Period.DAYS:
                    data.period = 0;
                    break;
                case Period.WEEKS:
                    data.period = 1;
                    break;
                default:
                    data.period = 2;
                    break;
            }

            return data;
        }

    }
}
