/*
 * Describes one SQL script for a table: its text, the table it targets and an ExecuteCondition
 * value. RunAutoTableNameFetcher fills in any missing table name by parsing the script's CREATE
 * TABLE statement.
 */
namespace TELLERA.Components.Database
{
    using System;

    public class TableScript
    {
        #region Properties

        public string TableName { get; set; }

        public string SQL { get; set; }

        public ExecuteCondition WhenToExecute { get; set; }

        #endregion

        #region Methods

        public TableScript()
        {
        }

        public TableScript(string tablesql, ExecuteCondition whentoExecute, string tablename)
        {
            this.SQL = tablesql;
            this.WhenToExecute = whentoExecute;
            this.TableName = tablename;
        }

        public TableScript(string tablesql, string whentoExecute, string tablename)
        {
            this.SQL = tablesql;
            // Empty or non-numeric condition text falls back to WhenCreatingDatabase.
            this.WhenToExecute = Database.Helper.ExtractFlagFromString(whentoExecute, ExecuteCondition.WhenCreatingDatabase);
            this.TableName = tablename;
        }

        /// <summary>
        /// Writes this script's values into the given instance and returns that same instance.
        /// string.Copy throws when SQL or TableName is null.
        /// </summary>
        public object Clone(TableScript tblscript) 
        {
            tblscript.SQL = string.Copy(this.SQL);
            tblscript.WhenToExecute = this.WhenToExecute;
            tblscript.TableName = string.Copy(this.TableName); 
            return tblscript;
        }

        /// <summary>
        /// fixes the target table name for inline scripts
        /// </summary>
        /// <param name="tablescripts"></param>
        public static void RunAutoTableNameFetcher(params TableScript[] tablescripts)
        {
            // Entries that are null or already named are left as they are.
            Array.ForEach(tablescripts, OnTableNameFiller);
        }

        #endregion

        #region Helpers
        
        private static void OnTableNameFiller(TableScript script)
        {
            if (null != script && string.IsNullOrEmpty(script.TableName))
            {
                // An empty result from the parser leaves TableName empty.
                script.TableName = QueryBuilder.GetTargetTableName(script.SQL);
            }
        }

        #endregion
    }
}
