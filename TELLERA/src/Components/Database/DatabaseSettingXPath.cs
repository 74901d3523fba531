/*
 * Holds the fully formatted XPath expressions for one database's settings and its per-table
 * scripts, as built by DatabaseSettingLoader and read by its LoadSettings.
 */
namespace TELLERA.Components.Database
{
    internal struct DatabaseSettingXPath
    {
        #region Properties

        /// <summary>
        /// Parallel to the init script paths: one entry per configured table, in the same order.
        /// </summary>
        public TableCreatorScriptXpath[] XPathForTableCreateScripts { get; set; }

        public TableInitScriptXpath[] XPathForTableInitializerScripts { get; set; }

        public string XPathForDatabaseName { get; set; }

        public string XPathForDatabaseLocation { get; set; }

        public string XPathForEnabled { get; set; }

        public string XPathForMaxSize { get; set; }

        public string XPathConnectionsInPool { get; set; }

        public string XPathConnectionPoolEnabled { get; set; }

        public string XPathConnectionIdleLifeCycle { get; set; }

        public string XPathTransactionFlushInterval { get; set; }

        public string XPathUseTransaction { get; set; }

        public string XPathDeferredTransaction { get; set; }

        public string XPathUseTransactionLockTimeout { get; set; }

        public string XPathTransactionLockTimeout { get; set; }

        /// <summary>
        /// Set only through Empty; a value built with an initializer, or the default value, has it
        /// false.
        /// </summary>
        public bool IsEmpty { get; private set; }

        /// <summary>
        /// Returns a value with IsEmpty true and every path and both script arrays null.
        /// </summary>
        public static DatabaseSettingXPath Empty
        {
            get
            {
                DatabaseSettingXPath empty = new DatabaseSettingXPath()
                                                 {
                                                     IsEmpty = true
                                                 };
                    
                return empty;
            }
        }

        #endregion
    }
}
