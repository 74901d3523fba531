/*
 * Table-creation script type adding only its own type and ICloneable to TableScript; every
 * constructor passes the SQL text, execution condition and table name to the base unchanged.
 */
using System;

namespace TELLERA.Components.Database
{
    /// <summary>
    /// Defines the DB create if not exist 
    /// </summary>
    public class TableCreateScript : TableScript, ICloneable
    {
        public TableCreateScript()
            : base()
        {
        }

        public TableCreateScript(string tablesql, ExecuteCondition whentoExecute, string tablename)
            : base(tablesql, whentoExecute, tablename)
        {
        }

        public TableCreateScript(string tablesql, string whentoExecute, string tablename)
            : base(tablesql, whentoExecute, tablename)
        {
        }

        public object Clone()
        {
            // A new empty instance goes to the inherited Clone overload, whose result is returned
            // as object.
            return this.Clone(new TableCreateScript());
        }
    }
}
