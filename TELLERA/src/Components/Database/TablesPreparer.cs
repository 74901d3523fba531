namespace TELLERA.Components.Database
{
    /// <summary>
    /// Runs the setting's create scripts and then its init scripts, each as its WhenToExecute allows.
    /// </summary>
    public class TablesPreparer : ITablePreparer, ITableCreator, ITableInitializer
    {
        private DatabaseSetting Setting { get; set; }

        public TablesPreparer(DatabaseSetting setting)
        {
            Setting = setting;
        }

        public void PrepareTables(SqlCeConnectionWrapper connection, bool databaseCreated)
        {
            InitializeTable(connection, CreateTable(connection, databaseCreated));
        }

        /// <summary>
        /// Returns true when a create script ran in full.
        /// </summary>
        public bool CreateTable(SqlCeConnectionWrapper connection, bool dbCreated)
        {
            bool created = false;
            foreach (TableCreateScript script in Setting.TableCreatorScripts ?? new TableCreateScript[0])
            {
                if (script != null && !string.IsNullOrEmpty(script.SQL) && ShouldRun(script.WhenToExecute, dbCreated, () => SqlHelpers.EnsureDoesNotExist(connection, script.TableName)))
                {
                    created |= Run(connection, script);
                }
            }
            return created;
        }

        /// <summary>
        /// WhenObjectDoesNotExist here means the table was made in this run.
        /// </summary>
        public bool InitializeTable(SqlCeConnectionWrapper connection, bool tableCreated)
        {
            bool initialized = false;
            foreach (TableInitScript script in Setting.TableInitScripts ?? new TableInitScript[0])
            {
                if (script != null && ShouldRun(script.WhenToExecute, tableCreated, () => tableCreated))
                {
                    initialized |= Run(connection, script);
                }
            }
            return initialized;
        }

        private static bool ShouldRun(ExecuteCondition condition, bool created, System.Func<bool> doesNotExist)
        {
            switch (condition)
            {
                case ExecuteCondition.AlwaysExecute:
                    return true;
                case ExecuteCondition.WhenCreatingDatabase:
                    return created;
                case ExecuteCondition.WhenObjectDoesNotExist:
                    return doesNotExist();
                default:
                    return false;
            }
        }

        private static bool Run(SqlCeConnectionWrapper connection, TableScript script)
        {
            using (TransactedNonQueryCommand command = new TransactedNonQueryCommand(connection))
            {
                return command.Execute(script.SQL);
            }
        }
    }
}
