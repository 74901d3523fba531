// Part of the SQL Server Compact stand-in: turns the T-SQL that the callers send into SQLite's
// dialect where the two differ; all other text passes unchanged.
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    internal static class TSql
    {
        private static readonly Regex s_deleteWithoutFrom = new Regex(@"^\s*DELETE\s+(?!FROM\b)", RegexOptions.IgnoreCase);

        private static readonly Regex s_createTable = new Regex(@"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase);

        private static readonly Regex s_top = new Regex(@"\bSELECT\s+TOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);

        private static readonly Regex s_textColumn = new Regex(@"\b(n?varchar|n?char|ntext)\b(?>(\s*\(\s*\d+\s*\))?)(?!\s+COLLATE\b)", RegexOptions.IgnoreCase);

        public static string Translate(string sql)
        {
            // SQL CE lists its tables in INFORMATION_SCHEMA.TABLES, SQLite in sqlite_master.
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.TABLES\b",
                "(SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table')", RegexOptions.IgnoreCase);
            // T-SQL lets DELETE go without FROM.
            sql = s_deleteWithoutFrom.Replace(sql, "DELETE FROM ");
            // SQL CE compares text without regard to case; SQLite's text columns do so only with NOCASE.
            if (s_createTable.IsMatch(sql))
            {
                sql = s_textColumn.Replace(sql, "$0 COLLATE NOCASE");
            }
            // SELECT TOP (n) ... is SELECT ... LIMIT n, the LIMIT closing the (sub)query TOP stands in.
            for (Match top = s_top.Match(sql); top.Success; top = s_top.Match(sql))
            {
                int end = top.Index + top.Length, depth = 0;
                for (; end < sql.Length && (depth > 0 || sql[end] != ')'); end++)
                {
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                }
                sql = sql.Substring(0, top.Index) + "SELECT" + sql.Substring(top.Index + top.Length, end - top.Index - top.Length) +
                    " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
            return sql;
        }
    }
}
