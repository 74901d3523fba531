using TELLERA.Components.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;


namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
    /// <summary>
    /// Implements a mail scan session configuration with a MAPI data source.
    /// </summary>
    [Serializable]
    public class MapiMailScanSessionConfig : IStubbingScanSessionConfig
    {
        // Scan start time (default is now in UTC).
        private DateTime m_startTimeUtc;

        // How long does a single iteration take?
        private TimeSpan m_iterationInterval;

        // Maximum number of iterations allowed.
        private int m_maxIterations = int.MaxValue;

        // Scan retention (default unlimited).
        private TimeSpan m_retentionInterval;

        // List of users.
        private List<MailScanUser> m_users;

        // setup allowed parm filters
        private bool m_searchOnlyMailWithAttachments;

        /// <summary>
        /// -1 turns the minimum size check off.
        /// </summary>
        private int m_minimumMessageSize = -1;

        /// <summary>
        /// -1 turns the maximum size check off.
        /// </summary>
        private int m_maximumMessageSize = -1;
        private bool m_searchOnlyStandardMessageClass;
        private bool m_searchModifiedTime;

        /// <summary>
        /// Off by default, so the Deleted Items folder is left out unless asked for.
        /// </summary>
        private bool m_includeDeletedItemsFolder;
        private DateTime m_modifiedTime;
        private TimeSpan m_modifiedInterval;

        /// <summary>
        /// Starts empty rather than null so callers can add to it directly. Not persisted, so it
        /// must be filled again after the config is read back.
        /// </summary>
        private List<string> m_createFolders = new List<string>();

        // Folder decision making.
        private Predicate<string> m_acceptFolder;

        /// <summary>
        /// One week per iteration unless set otherwise.
        /// </summary>
        private static readonly TimeSpan DefaultIterationInterval = TimeSpan.FromDays(7.0);

        /// <summary>
        /// TimeSpan.MaxValue stands for unlimited retention; adding it to a date overflows, so it
        /// should be tested for before use in date arithmetic.
        /// </summary>
        private static readonly TimeSpan DefaultRetentionInterval = TimeSpan.MaxValue;

        /// <summary>
        /// Converts the start time to and from strings in a form that survives a round trip without
        /// losing the UTC kind.
        /// </summary>
        private class StartTimeTypeConverter : DateTimeConverter
        {
            public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return (destinationType == typeof(String))
                    ? true
                    : base.CanConvertTo(context, destinationType);
            }

            public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                Object value, Type destinationType)
            {
                // The "o" round-trip format keeps full precision and the kind marker, so the
                // setter can restore the same instant after a write and read.
                return (value is DateTime && destinationType == typeof(String))
                    ? ((DateTime) value).ToString("o")
                    : base.ConvertTo(context, culture, value, destinationType);
            }

            public override Boolean CanConvertFrom(ITypeDescriptorContext context,
                Type sourceType)
            {
                return (sourceType == typeof(String))
                    ? true
                    : base.CanConvertFrom(context, sourceType);
            }

            public override Object ConvertFrom(ITypeDescriptorContext context,
                CultureInfo culture, Object value)
            {
                if (value is string)
                {
                    string     s = (string)value;
                    DateTime t;

                    // RoundtripKind keeps the kind written by the "o" format, so a value written
                    // as UTC reads back as UTC rather than being shifted to local time. Parsing
                    // uses the current culture, not the culture argument.
                    if (DateTime.TryParse(s, DateTimeFormatInfo.CurrentInfo,
                            DateTimeStyles.RoundtripKind, out t))
                    {
                        return t;
                    }
                    else
                    {
                        // Strings that TryParse rejects fall through to the base converter, which
                        // applies its own parsing and may throw.
                        return base.ConvertFrom(context, culture, value);
                    }
                }
                else
                {
                    return base.ConvertFrom(context, culture, value);
                }
            }            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapiMailScanSessionConfig"/> class.
        /// </summary>
        public MapiMailScanSessionConfig()
        {
            // The default start is the moment of construction, so a config built well before use
            // starts at that earlier time.
            m_startTimeUtc = DateTime.UtcNow;
            m_iterationInterval = DefaultIterationInterval;
            m_retentionInterval = DefaultRetentionInterval;
            m_users = new List<MailScanUser>();
        }

        /// <summary>
        /// Sets the set of users that are to be accepted for this scan session.
        /// </summary>
        /// <param name="users">The set of users.</param>
        public void SetUsers(IEnumerable<MailScanUser> users)
        {
            // The list is copied, so later changes to the caller's collection do not reach this
            // session; a null argument throws. Sorting relies on the ordering MailScanUser
            // defines.
            m_users = new List<MailScanUser>(users);
            m_users.Sort();
        }

        /// <summary>
        /// Gets or sets the iteration start point.
        /// </summary>
        /// <value>The point in time at which the first iteration starts.</value>
        /// <remarks>
        /// <para>The scan is by default applied to all mail recevied <i>after</i>
        /// the scan session start.</para><para>The start time should be less than
        /// the current time by several minutes to ensure that no mail is missed
        /// due to small differences in clock times.</para>
        /// </remarks>
        [TypeConverter(typeof(StartTimeTypeConverter))]
        public DateTime StartTimeUtc
        {
            get
            {
                return m_startTimeUtc;
            }
            set
            {
                // An Unspecified kind is taken as already UTC and only relabelled, so no offset is
                // applied; a Local value is shifted, e.g. 10:00 local at UTC+2 is stored as 08:00
                // UTC. This keeps the field always holding a UTC kind.
                m_startTimeUtc = (value.Kind == DateTimeKind.Unspecified)
                    ? DateTime.SpecifyKind(value, DateTimeKind.Utc)
                    : value.ToUniversalTime();
            }
        }

        /// <summary>
        /// Gets or sets the iteration interval.
        /// </summary>
        /// <value>Defines how long a single iteration is to take.</value>
        public TimeSpan IterationInterval
        {
            get
            {
                return m_iterationInterval;
            }
            set
            {
                m_iterationInterval = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the maximum number of iterations.
        /// </summary>
        /// <value>After this number of iterations the scan is automatically stopped.</value>
        public Int32 MaxIterations
        {
            get
            {
                return m_maxIterations;
            }
            // The default of int.MaxValue means the scan is in effect never stopped by count.
            set
            {
                m_maxIterations = value;
            }
        }

        /// <summary>
        /// Gets or sets the retention interval.
        /// </summary>
        /// <value>Defines for how long data is to be retained in the ScanHistory database.</value>
        public TimeSpan RetentionInterval
        {
            get
            {
                return m_retentionInterval;
            }
            set
            {
                m_retentionInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the list of users.
        /// </summary>
        [SerializerPersistence(SerializerPersistenceMode.Content)]
        public List<MailScanUser> Users
        {
            get
            {
                return m_users;
            }
            // Unlike SetUsers, this keeps the caller's list as is, unsorted and shared, and
            // accepts null.
            set
            {
                m_users = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user stubbing is to occur only on mail with attachments.
        /// </summary>
        public Boolean SearchOnlyMailWithAttachments
        {
            get
            {
                return m_searchOnlyMailWithAttachments;
            }
            set
            {
                m_searchOnlyMailWithAttachments = value;
            }
        }

        /// <summary>
        /// Gets or sets Minimum message size. May be set to -1 to disable this check.
        /// </summary>
        public int MinimumMessageSize
        {
            get
            {
                return m_minimumMessageSize;
            }
            set
            {
                m_minimumMessageSize = value;
            }

        }

        /// <summary>
        /// Gets or sets Maximum message size. May be set to -1 to disable this check.
        /// </summary>
        public int MaximumMessageSize
        {
            get
            {
                return m_maximumMessageSize;
            }
            set
            {
                m_maximumMessageSize = value;
            }

        }

        /// <summary>
        /// When true, only messages of the standard class are considered.
        /// </summary>
        public bool SearchOnlyStandardMessageClass
        {
            get
            {
                return m_searchOnlyStandardMessageClass;
            }
            set
            {
                m_searchOnlyStandardMessageClass = value;
            }
        }

        /// <summary>
        /// Turns on the filter that uses ModifiedTime and ModifiedInterval.
        /// </summary>
        public bool SearchModifiedTime
        {
            get
            {
                return m_searchModifiedTime;
            }
            set
            {
                m_searchModifiedTime = value;
            }
        }
        /// <summary>
        /// Unlike StartTimeUtc, no kind conversion is applied here, so the value is stored exactly
        /// as given.
        /// </summary>
        public DateTime ModifiedTime
        {
            get
            {
                return m_modifiedTime;
            }
            set
            {
                m_modifiedTime = value;
            }

        }
        public TimeSpan ModifiedInterval
        {
            get
            {
                return m_modifiedInterval;
            }
            set
            {
                m_modifiedInterval = value;
            }
        }
        /// <summary>
        /// Process Deleted Items Folder
        /// </summary>
        public bool IncludeDeletedItemsFolder
        {
            get
            {
                return m_includeDeletedItemsFolder;
            }
            set
            {
                m_includeDeletedItemsFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets the set of paths to the folders that are to be created.
        /// </summary>
        /// <value>The create folders.</value>
        /// <remarks>Folders should be created before mail is stubbed into them. This can
        /// be used to pre-create folders.</remarks>
        [SerializerPersistence(SerializerPersistenceMode.Hidden)]
        public List<string> CreateFolders
        {
            get
            {
                return m_createFolders;
            }
            set
            {
                m_createFolders = value;
            }
        }

        /// <summary>
        /// Gets or sets a folder decision-making delegate.
        /// </summary>
        /// <value>If <b>null</b> then every folder is considered, otherwise if the delegate
        /// returns <b>True</b> then the folder is accepted for consideration.</value>
        [SerializerPersistence(SerializerPersistenceMode.Hidden)]
        public Predicate<String> AcceptFolder
        {
            // A delegate cannot be persisted, so this is null after the config is read back and
            // every folder is then considered.
            get
            {
                return m_acceptFolder;
            }
            set
            {
                m_acceptFolder = value;
            }
        }
    }
}
