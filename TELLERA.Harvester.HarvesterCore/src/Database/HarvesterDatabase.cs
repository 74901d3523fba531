using System;
using System.Data.Common;
using NHibernate;
using NHibernate.Cfg;
using TELLERA.Components.Database;

namespace TELLERA.Harvester.HarvesterCore.Database
{
    /// <summary>
    /// A local Harvester database: the SQL Server Compact file its DatabaseSetting names, kept by
    /// NHibernate with the tables of the mapping resource, which are created with the file.
    /// </summary>
    public abstract class HarvesterDatabase : IDisposable
    {
        private ISessionFactory m_sessionFactory;

        protected HarvesterDatabase(DatabaseSetting setting, string mappingResource)
        {
            Setting = setting;
            string connectionString = SqlHelpers.GetConnectionString(setting);
            bool created = SqlHelpers.EnsureDatabaseExistance(connectionString, setting) == SqlHelpers.DatabaseExistanceInsurance.DatabaseCreated;
            Configuration cfg = new Configuration();
            cfg.SetProperty(NHibernate.Cfg.Environment.Dialect, typeof(NHibernate.Dialect.MsSqlCe40Dialect).AssemblyQualifiedName);
            cfg.SetProperty(NHibernate.Cfg.Environment.ConnectionDriver, typeof(NHibernate.Driver.SqlServerCeDriver).AssemblyQualifiedName);
            cfg.SetProperty(NHibernate.Cfg.Environment.ConnectionString, connectionString);
            // SQL CE's connection has no schema collections (GetSchema) to read keywords from.
            cfg.SetProperty(NHibernate.Cfg.Environment.Hbm2ddlKeyWords, "none");
            cfg.AddResource("TELLERA.Harvester.HarvesterCore.Database." + mappingResource, GetType().Assembly);
            m_sessionFactory = cfg.BuildSessionFactory();
            if (created)
            {
                using (ISession session = m_sessionFactory.OpenSession())
                {
                    foreach (string sql in cfg.GenerateSchemaCreationScript(NHibernate.Dialect.Dialect.GetDialect(cfg.Properties)))
                    {
                        DbCommand command = session.Connection.CreateCommand();
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public DatabaseSetting Setting { get; private set; }

        public ISession OpenSession()
        {
            return m_sessionFactory.OpenSession();
        }

        public void Dispose()
        {
            if (m_sessionFactory != null)
            {
                m_sessionFactory.Dispose();
                m_sessionFactory = null;
            }
        }
    }

    /// <summary>
    /// The cache of the data center's answers per message (MessageCacheDB in HarvesterDatabaseSettings.xml).
    /// </summary>
    public class MessageCacheDatabase : HarvesterDatabase
    {
        public MessageCacheDatabase(MessageCacheDatabaseSetting setting) : base(setting, "MessageCache.hbm.xml")
        {
            Setting = setting;
        }

        public new MessageCacheDatabaseSetting Setting { get; private set; }
    }

    /// <summary>
    /// The message cache's settings and the row count it is trimmed to (HARVESTER_DATABASE_COMPONENT's
    /// MsgCountLimit).
    /// </summary>
    public class MessageCacheDatabaseSetting : DatabaseSetting
    {
        public MessageCacheDatabaseSetting(DatabaseSetting src)
        {
            Copy(src, this);
        }

        public int LimitMessageCount
        {
            get { return Settings.HarvesterDatabaseConfigLoader.GetMessageLimitCount(); }
        }
    }

    /// <summary>
    /// The per-mailbox statistics of each task (StatTrackerDB in HarvesterDatabaseSettings.xml).
    /// </summary>
    public class StatTrackerDatabase : HarvesterDatabase
    {
        public StatTrackerDatabase(DatabaseSetting setting) : base(setting, "StatTracker.hbm.xml")
        {
        }
    }

    /// <summary>
    /// The settings of the Harvester's databases, read from HarvesterDatabaseSettings.xml in the
    /// application folder.
    /// </summary>
    public sealed class MessageCacheDatabaseSettingInstancer
    {
        private const string SettingsFile = "HarvesterDatabaseSettings.xml";
        private static readonly Lazy<MessageCacheDatabaseSettingInstancer> s_instance = new Lazy<MessageCacheDatabaseSettingInstancer>(() => new MessageCacheDatabaseSettingInstancer());

        public static MessageCacheDatabaseSettingInstancer Instance { get { return s_instance.Value; } }

        public MessageCacheDatabaseSetting Setting { get; private set; }
        public DatabaseSetting StatTrackerSetting { get; private set; }

        private MessageCacheDatabaseSettingInstancer()
        {
            string file = TELLERA.Components.Utils.FileUtils.GetFileFullPathInAppDirectory(SettingsFile);
            Setting = new MessageCacheDatabaseSetting(new DatabaseSettingLoader(file, "MessageCacheDB", "MessageCache").Load());
            StatTrackerSetting = new DatabaseSettingLoader(file, "StatTrackerDB", "ImportStats").Load();
        }
    }

    /// <summary>
    /// The process's message cache database, opened on first use.
    /// </summary>
    public sealed class MessageCacheDatabaseInstancer
    {
        private static readonly Lazy<MessageCacheDatabaseInstancer> s_instance = new Lazy<MessageCacheDatabaseInstancer>(() => new MessageCacheDatabaseInstancer());

        public static MessageCacheDatabaseInstancer Instance { get { return s_instance.Value; } }

        public MessageCacheDatabase Database { get; private set; }

        private MessageCacheDatabaseInstancer()
        {
            Database = new MessageCacheDatabase(MessageCacheDatabaseSettingInstancer.Instance.Setting);
        }
    }

    /// <summary>
    /// The process's statistics database, opened on first use.
    /// </summary>
    public sealed class StatTrackerDatabaseInstancer
    {
        private static readonly Lazy<StatTrackerDatabaseInstancer> s_instance = new Lazy<StatTrackerDatabaseInstancer>(() => new StatTrackerDatabaseInstancer());

        public static StatTrackerDatabaseInstancer Instance { get { return s_instance.Value; } }

        public StatTrackerDatabase Database { get; private set; }

        private StatTrackerDatabaseInstancer()
        {
            Database = new StatTrackerDatabase(MessageCacheDatabaseSettingInstancer.Instance.StatTrackerSetting);
        }
    }
}
