using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TELLERA.Harvester.HarvesterCore.Database;
using NHibernate;

namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Data access for one task's statistics rows of entity type T; every query and save is scoped
    /// to the task id given at construction.
    /// </summary>
    public class StatsDAO<T> : IDisposable where T : MailScanStats, new()
    {
        private string m_name;
        private string m_taskId;

        private bool Disposed { get; set; }
        private StatTrackerDatabase Database { get; set; }
        public static ILog Logger { get; set; }

        /// <summary>
        /// The constructor for the StatsDAO
        /// </summary>
        /// <param name="database">the statistics tracking database</param>
        /// <param name="taskId">the taskId of the stat trakcer task</param>
        internal StatsDAO(StatTrackerDatabase database, string taskId)
        {
            Database = database;
            m_taskId = taskId;

            //get the name of T
            m_name = typeof(T).Name;
            // Logger is static, so it is shared by every instance with the same T, and each
            // constructor call assigns it again.
            Logger = LogManager.GetLogger(typeof(StatsDAO<T>));
        }

        /// <summary>
        /// The method for saving the stats to the statistics
        /// tracking database
        /// </summary>
        /// <param name="stats"></param>
        public void SaveStats(T stats)
        {
            try
            {
                // A new session is opened for each call and disposed at the end, so returned
                // entities are detached from it.
                using (ISession session = Database.OpenSession())
                {
                    // Both branches do the same work; the setting only decides whether it runs
                    // inside a transaction that is committed before the session closes.
                    if (Database.Setting.TransactionProperties.UseTransaction)
                    {
                        using (ITransaction transaction = session.BeginTransaction())
                        {
                            //save the object 
                            stats.TaskId = m_taskId;
                            // Overwrites any TaskId already on the object, so a stats object
                            // always ends up saved under this DAO's task.
                            session.SaveOrUpdate(stats);

                            //commit the transaction
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        //save the object
                        stats.TaskId = m_taskId;
                        session.SaveOrUpdate(stats);
                        session.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed save is invisible to the
                // caller.
                Logger.Error("StatsDAO.SaveStats has encountered errors", ex);
            }
        }

        /// <summary>
        /// Method for formatting the query object by setting the type name
        /// </summary>
        /// <param name="query"></param>
        private string Format(string query)
        {
            // Puts the simple class name of T into the HQL as the entity name, so T must be mapped
            // under that name; for example, T named UserStats gives "from UserStats as stat where
            // stat.TaskId = :taskId".
            return string.Format(query, m_name);
        }

        /// <summary>
        /// Method for retrieving the stats by name in this task
        /// </summary>
        /// <returns></returns>
        public T GetUserStats(string name)
        {
            // Returns null when no row matches, when more than one row matches, or when the query
            // throws, so callers cannot tell these cases apart.
            T stats = null;

            try
            {
                using (ISession session = Database.OpenSession())
                {
                    // Same query in both branches; keep the two copies in step when changing the
                    // HQL or its parameters.
                    if (Database.Setting.TransactionProperties.UseTransaction)
                    {
                        using (ITransaction transaction = session.BeginTransaction())
                        {
                            //get the object
                            IList<T> result = session
                                .CreateQuery(Format(
                                "from {0} as stat " +
                                "where stat.TaskId = :taskId " +
                                "and stat.Name = :name"))
                                .SetString("taskId", m_taskId)
                                .SetString("name", name)
                                .List<T>();

                            //commit the task
                            transaction.Commit();

                            //set the result
                            stats = result.Count == 1 ? result[0] : default(T);
                        }
                    }
                    else
                    {
                        //get the object
                        IList<T> result = session
                            .CreateQuery(Format(
                            "from {0} as stat " +
                            "where stat.TaskId = :taskId " +
                            "and stat.Name = :name"))
                            .SetString("taskId", m_taskId)
                            .SetString("name", name)
                            .List<T>();

                        //set the result
                        stats = result.Count == 1 ? result[0] : default(T);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("StatsDAO.GetUserStats has encountered errors", ex);
            }

            //Return the results
            return stats;
        }

        /// <summary>
        /// Method for retrieving all of the user statistics in this task
        /// </summary>
        /// <returns></returns>
        public IList<T> GetTaskStats()
        {
            // Stays null if the query throws; when the task simply has no rows, the result is an
            // empty list instead.
            IList<T> stats = null;

            try
            {
                using (ISession session = Database.OpenSession())
                {
                    if (Database.Setting.TransactionProperties.UseTransaction)
                    {
                        using (ITransaction transaction = session.BeginTransaction())
                        {
                            //get the object
                            stats = session
                                .CreateQuery(Format("from {0} as stat where stat.TaskId = :taskId"))
                                .SetString("taskId", m_taskId)
                                .List<T>();

                            //commit the task
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        //get the object
                        stats = session
                            .CreateQuery(Format("from {0} as stat where stat.TaskId = :taskId"))
                            .SetString("taskId", m_taskId)
                            .List<T>();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("StatsDAO.GetTaskStats has encountered errors", ex);
            }

            //Return the results
            return stats;
        }

        /// <summary>
        /// The method for clearing all the user stats for this task
        /// </summary>
        /// <returns>returns the number of entries removed</returns>
        public int ClearTaskStats()
        {
            //Initialize the return value to error
            int returnval = -1;

            try
            {
                using (ISession session = Database.OpenSession())
                {
                    if (Database.Setting.TransactionProperties.UseTransaction)
                    {
                        // Delete with an HQL string loads each matching row and removes it,
                        // returning the count; with transactions on, the removal becomes permanent
                        // at the commit below.
                        using (ITransaction transaction = session.BeginTransaction())
                        {
                            //delete all in task
                            returnval = session.Delete(Format(
                                "from {0} as stat where stat.TaskId = ?"), m_taskId, NHibernateUtil.String);

                            //commit the task
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        //delete all in task
                        returnval = session.Delete(Format(
                            "from {0} as stat where stat.TaskId = ?"), m_taskId, NHibernateUtil.String);
                        session.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("StatsDAO.ClearTaskStats has encountered errors", ex);
            }

            // -1 means the delete threw; otherwise this is the number of rows removed, which is 0
            // when the task had none.
            return returnval;
        }
        #region IDisposable
        /// <summary>
        /// Called when the user calls Dispose
        /// </summary>
        public void Dispose()
        {
            // After disposal Database is null, so any further data call fails inside its try block
            // and returns the error value.
            Dispose(true);

            //Supress the finalizer
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method that determines if disposing is true then will
        /// Dispose the managed resources
        /// </summary>
        /// <param name="isDisposing"></param>
        protected virtual void Dispose(bool isDisposing)
        {
            //Check if disposed
            if (Disposed)
            {
                // Repeat calls to Dispose do nothing.
                return;
            }

            //Dispose the managed resources
            if (isDisposing)
            {
                //release the database
                Database = null;
            }

            //flag to Disposed
            Disposed = true;
        }

        /// <summary>
        /// Finalizer that calls the Dispose() method
        /// </summary>
        ~StatsDAO()
        {
            // Passes false so the finalizer does not touch the Database reference, which may
            // already have been finalized.
            Dispose(false);
        }

        #endregion
    }
}
