/*
 * Builds SQL text fragments: a quoted, comma-separated list for IN clauses, and the table name
 * taken from a CREATE TABLE statement. Both methods log exceptions and return a fallback value,
 * "''" and an empty string respectively.
 */
namespace TELLERA.Components.Database
{
    using System;
    using System.Text;

    using log4net;

    public class QueryBuilder
    {
        #region Properties

        private static ILog Logger
        {
            get { return QueryBuilder.s_logger; }
        }

        #endregion

        #region Methods

        public static string BuildInClauseParameter(string[] primarkeys)
        {
            // A null or empty array yields "''", a single empty literal, so an IN clause built
            // from it still has one element.
            var clause = "''";
            try
            {
                if (null != primarkeys && primarkeys.Length > 0)
                {
                    // The first pass only sizes the StringBuilder: key lengths plus two quotes
                    // each plus one comma between keys. For example, ["ab","c"] gives 3 + 4 + 1 =
                    // 8, the length of 'ab','c'; doubled quotes can exceed this and the builder
                    // grows.
                    int sumofcharacters = 0;
                    int i;
                    for (i = 0; i < primarkeys.Length; i++)
                    {
                        if (null != primarkeys[i])
                        {
                            sumofcharacters += primarkeys[i].Length;
                        }
                    }

                    int sizeofperimes = primarkeys.Length * 2;
                    int sizeofcomma = primarkeys.Length - 1;
                    sumofcharacters += sizeofperimes;
                    sumofcharacters += sizeofcomma;
                    var bldr = new StringBuilder(sumofcharacters);
                    for (int j = 0; j < primarkeys.Length; j++)
                    {
                        string id = primarkeys[j];
                        // Null entries add nothing to the output.
                        if (null != id)
                        {
                            // Each single quote is doubled, so it's becomes 'it''s' inside the
                            // list.
                            id = id.Replace("'", "''"); //make a safe replacement to avoid formatting issue in the insert statement
                            if (j + 1 == primarkeys.Length)
                            {
                                bldr.AppendFormat("'{0}'", id);
                            }
                            else
                            {
                                bldr.AppendFormat("'{0}',", id);
                            }
                        }
                    }

                    clause = bldr.ToString();
                }
            }
            catch (Exception e)
            {
                QueryBuilder.Logger.Error("SyncDBBase.BuildInClauseParameter failed", e);
            }
            return clause;
        }

        /// <summary>
        /// Searches an uppercased copy for CREATE, then for TABLE after it, then for the first "("
        /// after that. It cuts the name from the original text between TABLE and the parenthesis
        /// and trims brackets and spaces, so "create table [Contacts] (id int)" gives "Contacts".
        /// Any missing keyword or parenthesis leaves the result empty.
        /// </summary>
        public static string GetTargetTableName(string sql)
        {
            var table = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(sql))
                {
                    // Uppercasing makes the keyword search case-insensitive, while the name keeps
                    // its original case because it is cut from sql.
                    string build = sql.ToUpper();
                    string createkey = "CREATE";
                    string tablekey = "TABLE";
                    int posofcreate = build.IndexOf(createkey, 0);
                    if (-1 != posofcreate && build.Length > posofcreate + createkey.Length)
                    {
                        int posoftable = build.IndexOf(tablekey, posofcreate + createkey.Length);
                        if (posoftable != -1 && (null != build && build.Length > posoftable + tablekey.Length))
                        {
                            int posofparen = build.IndexOf("(", posoftable + tablekey.Length);
                            if (-1 != posofparen)
                            {
                                string extract = sql.Substring(posoftable + tablekey.Length, (posofparen - (posoftable + tablekey.Length)));
                                table = extract.Trim("[] ".ToCharArray());
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                QueryBuilder.Logger.Error("QueryBuilder.BuildInClauseParameter failed", error);
            }
            return table;
        }
        #endregion

        static readonly ILog s_logger = LogManager.GetLogger(typeof(QueryBuilder));
    }
}
