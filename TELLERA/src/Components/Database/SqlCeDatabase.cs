/*
 * Base for a SQL Server Compact database described by a DatabaseSetting. Every read of Connection
 * makes a new wrapper after PreOpen has made sure the database file exists, creating it if needed,
 * and PostOpen then runs table preparation on that wrapper. DatabaseCreated carries the fact that
 * the file was just created from EnsureDatabaseExistance to the table preparer for one
 * preparation, and is then cleared.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using log4net;
using TELLERA.Components.Utils;
namespace TELLERA.Components.Database
{
    public abstract class SqlCeDatabase
    {
        private readonly ILog m_logger = LogManager.GetLogger(typeof (SqlCeDatabase));

        protected ILog Logger
        {
            get { return m_logger; }
        }

        public bool DatabaseCreated { get; private set; }
        public DatabaseSetting DatabaseSetting { get; private set; }

        public string DatabasePath
        {
            get { return DatabaseSetting.DatabaseFullPath; }
        }

        public bool IsEnabled
        {
            get { return DatabaseSetting.IsEnabled; }
        }

        public ITablePreparer TablesPreparer { get; private set; }

        /// <summary>
        /// Leaves DatabaseSetting and TablesPreparer unset.
        /// </summary>
        protected SqlCeDatabase()
        {
        }

        protected SqlCeDatabase(DatabaseSetting setting)
        {
            DatabaseSetting = setting;
            Logger.Debug("SqlCeDatabase called with this database path:" + DatabaseSetting.DatabaseFullPath);
            InitTablePreparer();
        }

        /// <summary>
        /// Gets the database connection for this database instance.
        /// </summary>
        public virtual SqlCeConnectionWrapper Connection
        {
            get
            {
                // A missing file that cannot be created is only logged, so the connection is still
                // created and returned.
                PreOpen();
                var connection = SqlCeConnectionWrapper.CreateConnection(DatabaseSetting);
                PostOpen(connection);
                return connection;
            }
        }

        private void InitTablePreparer()
        {
            TablesPreparer = CreateTablePreparer();
        }

        protected virtual ITablePreparer CreateTablePreparer()
        {
            return new TablesPreparer(DatabaseSetting);
        }

        protected virtual void PreOpen()
        {
            if (!EnsureDatabaseExistance())
            {
                Logger.Error("SqlCeDatabase.PreOpen Database Does not exist" + DatabasePath);
            }
        }

        protected virtual void PostOpen(SqlCeConnectionWrapper connection)
        {
            OnPrepareTables(connection);
        }

        protected virtual void OnPrepareTables(SqlCeConnectionWrapper connection)
        {
            // The lambda given to AutoResetObject clears DatabaseCreated when the using block
            // ends, so only the preparation right after a file creation receives true.
            using (new AutoResetObject(null, () => { DatabaseCreated = false; }))
            {
                TablesPreparer.PrepareTables(connection, DatabaseCreated);
            }
        }

        protected string ConnectionString
        {
            // For example, a DatabasePath of C:\db\dir.sdf gives Data Source =C:\db\dir.sdf.
            get { return string.Format("Data Source ={0}", DatabasePath); }
        }

        public bool TestDatabase()
        {
            var result = false;
            try
            {
                // A missing file returns false without trying to connect; unlike Connection, this
                // never creates the database or prepares tables.
                if (File.Exists(DatabasePath))
                {
                    using (var tempCon = SqlCeConnectionWrapper.CreateConnection(DatabaseSetting))
                    {
                        tempCon.Open();
                        tempCon.Close();
                    }
                    result = true;
                }
            }
            catch (SqlCeException ex)
            {
                Logger.Error("SqlCeDatabase.TestDatabase encountered an exception:\r\n", ex);
            }
            catch (Exception ex)
            {
                Logger.Error("SqlCeDatabase.TestDatabase encountered an exception:\r\n", ex);
            }
            return result;
        }

        public bool EnsureDatabaseExistance()
        {
            var result = false;
            // Any result other than Exists or DatabaseCreated leaves the result false; only
            // DatabaseCreated sets the flag that OnPrepareTables reads later.
            var insurance = SqlHelpers.EnsureDatabaseExistance(ConnectionString, DatabaseSetting);
            switch (insurance)
            {
                case SqlHelpers.DatabaseExistanceInsurance.Exists:
                    result = true;
                    break;
                case SqlHelpers.DatabaseExistanceInsurance.DatabaseCreated:
                    result = true;
                    DatabaseCreated = true;
                    break;
            }
            return result;
        }
    }
}
