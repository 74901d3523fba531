/*
 * Table-initialization script type, shaped like TableCreateScript, so callers can tell the two
 * script kinds apart by type.
 */
using System;

namespace TELLERA.Components.Database
{
    public class TableInitScript : TableScript, ICloneable
    {
        public TableInitScript()
            : base()
        {
        }

        public TableInitScript(string tablesql, ExecuteCondition whentoExecute, string tablename)
            : base(tablesql, whentoExecute, tablename)
        {
        }

        public TableInitScript(string tablesql, string whentoExecute, string tablename)
            : base(tablesql, whentoExecute, tablename)
        {
        }

        public object Clone()
        {
            // Clone passes a new empty TableInitScript to the inherited Clone overload and returns
            // that result.
            return this.Clone(new TableInitScript());
        }
    }
}
