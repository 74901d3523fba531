/*
 * Reads one database's settings from an XML settings file. The constructor records the file path,
 * the database's element name and the table names. Load builds a DatabaseSettingXPath by filling
 * the path templates with those names, then LoadSettings evaluates each path against the loaded
 * document and converts the text through Helper into a DatabaseSetting. Nothing is cached: each
 * Load rebuilds the paths and rereads the file, and failures at any stage are logged and turned
 * into DatabaseSetting.Empty instead of an exception.
 */
namespace TELLERA.Components.Database
{
    using System;

    using log4net;

    using TELLERA.Components.Utils;

    public class DatabaseSettingLoader
    {
        #region Const

        /// <summary>
        /// In these path templates, {0} is the database's element name and {1} a table name. For
        /// example, database "Sync" and table "Contacts" give
        /// "/DatabaseSettings/Sync/SQL/tablescripts/Contacts".
        /// </summary>
        private const string DatabaseFileNameElement = "/DatabaseSettings/{0}/Database/DatabaseName";

        private const string DatabaseFileLocationElement = "/DatabaseSettings/{0}/Database/DatabaseLocation";

        private const string DatabaseEnabledElement = "/DatabaseSettings/{0}/Database/Enabled";

        private const string DatabaseMaxSizeElement = "/DatabaseSettings/{0}/Database/MaxSize";

        private const string ConnectionInPoolsElement = "/DatabaseSettings/{0}/Database/ConnectionsInPool";

        /// <summary>
        /// Reads the Enabled attribute of the same ConnectionsInPool element whose text gives the
        /// pool size.
        /// </summary>
        private const string ConnectionPoolsEnabledElement = "/DatabaseSettings/{0}/Database/ConnectionsInPool/@Enabled";

        private const string ConnectionIdleLifeCycleElement = "/DatabaseSettings/{0}/Database/ConnectionIdleLifeCycle";

        private const string UseTransactionAttribute = "/DatabaseSettings/{0}/Database/Transaction/@UseTransaction";

        private const string UseDeferredTransactionAttribute = "/DatabaseSettings/{0}/Database/Transaction/DeferredTransaction/@UseDeferred";
            
        /// <summary>
        /// The flush interval is the text of the DeferredTransaction element, while UseDeferred is
        /// an attribute on it; the lock timeout element below works the same way.
        /// </summary>
        private const string TransactionFlushIntervalElement = "/DatabaseSettings/{0}/Database/Transaction/DeferredTransaction";

        private const string UseTransactionLockTimeoutAttribute = "/DatabaseSettings/{0}/Database/Transaction/TransactionDefultLockTimeout/@UseLockTimeout";

        private const string TransactionLockTimeoutElement = "/DatabaseSettings/{0}/Database/Transaction/TransactionDefultLockTimeout";
            
        private const string TableCreatorScriptElement = "/DatabaseSettings/{0}/SQL/tablescripts/{1}";

        /// <summary>
        /// These address the script element and its WhenToExecute attribute. The last segment of
        /// the element path also serves as the table name, through TableScriptXpath.TableName.
        /// </summary>
        private const string TableCreatorScriptConditionAttribute = "/DatabaseSettings/{0}/SQL/tablescripts/{1}/@WhenToExecute";

        private const string TableInitScriptElement = "/DatabaseSettings/{0}/SQL/tableInitscripts/{1}";

        private const string TableInitScriptConditionAttribute = "/DatabaseSettings/{0}/SQL/tableInitscripts/{1}/@WhenToExecute";

        #endregion

        /// <summary>
        /// A shared logger; every failure path in this class reports through it.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(DatabaseSettingLoader));

        #region Properties

        /// <summary>
        /// refers to the fullname of file that contains the schema
        /// </summary>
        private string FilePath { get; set; }

        /// <summary>
        /// The element name under DatabaseSettings that every template is filled with.
        /// </summary>
        private string DatabaseName { get; set; }

        /// <summary>
        /// Each name selects one script element under tablescripts and tableInitscripts. Because of
        /// params, this is an empty array when no names are passed.
        /// </summary>
        private string[] TableNames { get; set; }

        #endregion

        #region Methods
        
        private static ILog Logger
        {
            get { return logger; }
        }

        /// <summary>
        /// Only stores the arguments; no file access happens until Load.
        /// </summary>
        public DatabaseSettingLoader(string filepath, string databasename, params string[] tablenames)
        {
            this.FilePath = filepath;
            this.DatabaseName = databasename;
            this.TableNames = tablenames;
        }

        /// <summary>
        /// Loads the xml header schema to retrieve the database schema
        /// </summary>
        /// <returns></returns>
        public DatabaseSetting Load()
        {
            try
            {
                // Both callees catch and log their own exceptions and return empty values, so the
                // result here is either a populated setting or DatabaseSetting.Empty.
                return this.LoadSettings(this.BuildXPathSettings());
            }
            catch (Exception ex)
            {
                DatabaseSettingLoader.Logger.Error("DatabaseSettingLoader.Load encountered an error", ex);
            }

            return DatabaseSetting.Empty;
        }

        private DatabaseSettingXPath BuildXPathSettings()
        {
            // Starting from Empty means a failure below returns a value with IsEmpty set and null
            // script arrays; LoadSettings then ends in its own catch and returns
            // DatabaseSetting.Empty.
            var xpathsetting = DatabaseSettingXPath.Empty;
            
            try
            {
                // This stays empty when no table names were given, so LoadSettings then builds
                // empty script arrays.
                TableCreatorScriptXpath[] xpathtablecreator = new TableCreatorScriptXpath[0];

                // There is one path pair per table name, in the order the names were given, so
                // create scripts keep that order.
                if (null != this.TableNames && this.TableNames.Length > 0)
                {
                    int i = 0;

                    xpathtablecreator = new TableCreatorScriptXpath[this.TableNames.Length];

                    foreach (var tablename in this.TableNames)
                    {
                        xpathtablecreator[i++] = new TableCreatorScriptXpath(string.Format(DatabaseSettingLoader.TableCreatorScriptElement, this.DatabaseName, tablename), string.Format(DatabaseSettingLoader.TableCreatorScriptConditionAttribute, this.DatabaseName, tablename));
                    }
                }

                // Built the same way from the init templates; outside the catch path, both arrays
                // have the same length.
                TableInitScriptXpath[] xpaththableinit = new TableInitScriptXpath[0];

                if (null != this.TableNames && this.TableNames.Length > 0)
                {
                    int i = 0;

                    xpaththableinit = new TableInitScriptXpath[this.TableNames.Length];

                    foreach (var tablename in this.TableNames)
                    {
                        xpaththableinit[i++] = new TableInitScriptXpath(string.Format(DatabaseSettingLoader.TableInitScriptElement, this.DatabaseName, tablename), string.Format(DatabaseSettingLoader.TableInitScriptConditionAttribute, this.DatabaseName, tablename));
                    }
                }
                
                // All paths other than the script paths are filled with the database name only.
                xpathsetting = new DatabaseSettingXPath() 
                                   {
                                       XPathForDatabaseName = string.Format(DatabaseSettingLoader.DatabaseFileNameElement, this.DatabaseName), 
                                       XPathForDatabaseLocation = string.Format(DatabaseSettingLoader.DatabaseFileLocationElement, this.DatabaseName), 
                                       XPathForEnabled = string.Format(DatabaseSettingLoader.DatabaseEnabledElement, this.DatabaseName), 
                                       XPathForMaxSize = string.Format(DatabaseSettingLoader.DatabaseMaxSizeElement, this.DatabaseName), 
                                       XPathConnectionsInPool = string.Format(DatabaseSettingLoader.ConnectionInPoolsElement, this.DatabaseName), 
                                       XPathConnectionPoolEnabled = string.Format(DatabaseSettingLoader.ConnectionPoolsEnabledElement, this.DatabaseName), 
                                       XPathConnectionIdleLifeCycle = string.Format(DatabaseSettingLoader.ConnectionIdleLifeCycleElement, this.DatabaseName), 
                                       XPathUseTransaction = string.Format(DatabaseSettingLoader.UseTransactionAttribute, this.DatabaseName), 
                                       XPathDeferredTransaction = string.Format(DatabaseSettingLoader.UseDeferredTransactionAttribute, this.DatabaseName), 
                                       XPathTransactionFlushInterval = string.Format(DatabaseSettingLoader.TransactionFlushIntervalElement, this.DatabaseName), 
                                       XPathUseTransactionLockTimeout = string.Format(DatabaseSettingLoader.UseTransactionLockTimeoutAttribute, this.DatabaseName), 
                                       XPathTransactionLockTimeout = string.Format(DatabaseSettingLoader.TransactionLockTimeoutElement, this.DatabaseName), 
                                       XPathForTableCreateScripts = xpathtablecreator, 
                                       XPathForTableInitializerScripts = xpaththableinit
                                   };
            }
            catch (Exception ex)
            {
                DatabaseSettingLoader.Logger.Error("DatabaseSettingLoader.Load encountered an error", ex);
            }

            return xpathsetting;
        }

        private DatabaseSetting LoadSettings(DatabaseSettingXPath xPathToSettings)
        {
            try
            {
                var dbsetting = new DatabaseSetting();
                // The document is loaded on every call, so each Load rereads the file.
                var doc = XmlUtils.LoadXml(this.FilePath);
                // The file name is assigned before the directory because the DatabaseDirectory
                // setter builds the full path from it.
                dbsetting.DatabaseFileName = XmlUtils.GetXPathValue(doc, xPathToSettings.XPathForDatabaseName);
                // The location text goes through AdjustPath first, so tokens such as
                // "{SpecialFolder.CommonApplicationData}" are expanded before it is stored.
                dbsetting.DatabaseDirectory = DBSettingFileOperation.AdjustPath(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathForDatabaseLocation));
                // Recomputes the same full path the setter just produced; GetDatabaseFullPath
                // expands tokens again on the combined path.
                dbsetting.DatabaseFullPath = Database.Helper.GetDatabaseFullPath(dbsetting.DatabaseDirectory, dbsetting.DatabaseFileName);
                // Missing or unparsable text becomes false for flags and 0 for numbers, and Helper
                // logs the parse failures.
                dbsetting.IsEnabled = Database.Helper.ExtractBooleanFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathForEnabled));
                dbsetting.MaxSize = Database.Helper.ExtractIntFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathForMaxSize));

                ConnectionPropertiesExtended connectionProperties = new ConnectionPropertiesExtended() 
                                                                        {
                                                                            ConnectionsInPool = Database.Helper.ExtractIntFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathConnectionsInPool)), 
                                                                            ConnectionPoolEnabled = Database.Helper.ExtractBooleanFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathConnectionPoolEnabled)), 
                                                                            ConnectionIdleLifeCycle = Database.Helper.ExtractIntFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathConnectionIdleLifeCycle))
                                                                        };

                // Built by an initializer rather than from Empty, so IsEmpty stays false for a
                // loaded setting.
                TransactionProperties transactionProperties = new TransactionProperties() 
                                                                  {
                                                                      UseTransaction = Database.Helper.ExtractBooleanFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathUseTransaction)), 
                                                                      UseDeferredTransaction = Database.Helper.ExtractBooleanFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathDeferredTransaction)), 
                                                                      TransactionFlushInterval = Database.Helper.ExtractIntFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathTransactionFlushInterval)), 
                                                                      UseTransactionLockTimeout = Database.Helper.ExtractBooleanFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathUseTransactionLockTimeout)), 
                                                                      TransactionLockTimeout = Database.Helper.ExtractIntFromString(XmlUtils.GetXPathValue(doc, xPathToSettings.XPathTransactionLockTimeout)) 
                                                                  };
                // Both structs are assigned by value, so later changes to the local variables
                // would not reach dbsetting.
                dbsetting.ConnectionProperties = connectionProperties;
                dbsetting.TransactionProperties = transactionProperties;

                ///<summary>
                /// populate the Tablecreator scripts
                /// </summary>
                dbsetting.TableCreatorScripts = new TableCreateScript[xPathToSettings.XPathForTableCreateScripts.Length];
                // There is one entry per create path, even when the element text is empty;
                // TableName comes from the last segment of the path.
                int i = 0;
                foreach (var xpath in xPathToSettings.XPathForTableCreateScripts)
                {
                    var sql = XmlUtils.GetXPathValue(doc, xpath.XPathToTable);
                    string scriptConditionMask = XmlUtils.GetXPathValue(doc, xpath.XPathtoWhenToExecute);
                    dbsetting.TableCreatorScripts[i++] = new TableCreateScript(sql, scriptConditionMask, xpath.TableName);
                }

                ///<summary>
                /// populate the TableInit scripts
                /// </summary>
                dbsetting.TableInitScripts = new TableInitScript[xPathToSettings.XPathForTableInitializerScripts.Length];
                i = 0;
                foreach (var xpath in xPathToSettings.XPathForTableInitializerScripts)
                {
                    string sql = XmlUtils.GetXPathValue(doc, xpath.XPathToTable);
                    // Init scripts with empty SQL are skipped without advancing i, so each skipped
                    // table leaves an unfilled null at the end of the array. For example, three
                    // tables with one missing init script give two scripts followed by a null.
                    if (!string.IsNullOrEmpty(sql))
                    {
                        string scriptConditionMask = XmlUtils.GetXPathValue(doc, xpath.XPathtoWhenToExecute);
                        dbsetting.TableInitScripts[i++] = new TableInitScript(sql, scriptConditionMask, xpath.TableName);
                    }
                }

                return dbsetting;
            }
            catch (Exception exception)
            {
                // Any failure in reading or conversion discards the partially built setting.
                DatabaseSettingLoader.Logger.Error("DatabaseSettings.LoadSettings encounted an exception", exception);
            }

            return DatabaseSetting.Empty;
        }
        #endregion
    }
}
