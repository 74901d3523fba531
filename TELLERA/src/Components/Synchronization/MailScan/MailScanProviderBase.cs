using System;
using System.Windows.Forms;

using TELLERA.Components.Synchronization;

namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// Base class for scanning providers.
    /// </summary>
    /// <typeparam name="TSessionConfig">The provider's scan session configuration type.</typeparam>
    public abstract class MailScanProviderBase<TSessionConfig> :
        SyncProviderBase,
        IMailScanProvider
        where TSessionConfig : class
    {
        /// <summary>
        /// Initializes an instance of the <see cref="MailScanProviderBase&lt;TSessionConfig&gt;"/> class.
        /// </summary>
        protected MailScanProviderBase() { }

        #region "IMailScanProvider Implementation"

        /// <summary>
        /// Gets the type of the mail scan session configuration object created by this provider.
        /// </summary>
        /// <returns>The mail scan session configuration object type.</returns>
        public System.Type SessionConfigType
        {
            get
            {
                return typeof(TSessionConfig);
            }
        }

        /// <summary>
        /// Starts a scanning iteration for this provider.
        /// </summary>
        /// <param name="config">Mail scan session configuration data for this scan iteration.</param>
        /// <returns>An iteration scanner used to step through the mailboxes.</returns>
        IMailScanSession<MailScanItem> IMailScanProvider.StartMailScan(object config)
        {
            // A null config is passed through as null to the typed overload, so derived providers
            // must accept a null session config.
            TSessionConfig sessionConfig = default(TSessionConfig);

            if (null != config)
            {
                // A non-null config of the wrong type is rejected rather than silently treated as
                // null.
                sessionConfig = config as TSessionConfig;
                if (sessionConfig == null)
                {
                    ThrowInvalidSessionConfigException();
                }
            }

            // Forwards the untyped interface call to the strongly typed abstract overload.
            return StartMailScan(sessionConfig);
        }

        /// <summary>
        /// Starts a scanning iteration for this provider.
        /// </summary>
        /// <param name="config">Mail scan session configuration data for this scan iteration.</param>
        /// <returns>An iteration scanner used to step through the mailboxes.</returns>
        IMailScanSession<StubbedMessageItem> IMailScanProvider.StartMarkedStubbedIdScan(object config)
        {
            // Same null-passes, wrong-type-throws rule as the mail scan entry point.
            TSessionConfig sessionConfig = default(TSessionConfig);

            if (null != config)
            {
                sessionConfig = config as TSessionConfig;
                if (sessionConfig == null)
                {
                    ThrowInvalidSessionConfigException();
                }
            }

            // Derived classes that do not override this overload throw NotImplementedException
            // here.
            return StartMarkedStubbedIdScan(sessionConfig);
        }

        /// <summary>
        /// Starts a scanning iteration for this provider.
        /// </summary>
        /// <param name="config">Mail scan session configuration data for this scan iteration.</param>
        /// <returns>An iteration scanner used to step through the mailboxes.</returns>
        IMailScanSession<StubbableMessageItem> IMailScanProvider.StartStubbedMessageScan(object config)
        {
            // Same null-passes, wrong-type-throws rule as the other scan entry points.
            TSessionConfig sessionConfig = default(TSessionConfig);

            if (null != config)
            {
                sessionConfig = config as TSessionConfig;
                if (sessionConfig == null)
                {
                    ThrowInvalidSessionConfigException();
                }
            }

            // Derived classes that do not override this overload throw NotImplementedException
            // here.
            return StartStubbedMessageScan(sessionConfig);
        }

        /// <summary>
        /// Creates an instance of the mail scan session configuration object for this provider.
        /// </summary>
        /// <returns>The default mail scan session configuration object.</returns>
        object IMailScanProvider.CreateSessionConfig()
        {
            return CreateSessionConfig();
        }

        /// <summary>
        /// Creates a UI control used to edit the mail scan session configuration object.
        /// </summary>
        /// <param name="providerManager">The synchronization provider manager.</param>
        /// <param name="mode">The creation mode of the configuration editor.</param>
        /// <param name="config">The session configuration object being edited.</param>
        /// <returns>The control used to edit the session configuration.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="config" /> is null.
        /// </exception>        
        MailScanSessionConfigEditor IMailScanProvider.CreateSessionConfigEditor(IProviderManager providerManager, MailScanSessionConfigEditorMode mode, object config)
        {
            // Unlike the scan entry points, a null config is not allowed here; null and wrong-type
            // both throw InvalidOperationException.
            TSessionConfig sessionConfig = config as TSessionConfig;
            if (sessionConfig == null)
            {
                ThrowInvalidSessionConfigException();
            }

            return CreateSessionConfigEditor(providerManager, mode, sessionConfig);
        }

        #endregion

        /// <summary>
        /// Creates an instance of the session configuration object for this provider.
        /// </summary>
        /// <returns>The default session configuration object.</returns>
        public abstract TSessionConfig CreateSessionConfig();

        /// <summary>
        /// Creates a UI control used to edit the session configuration object.
        /// </summary>
        /// <param name="providerManager">The synchronization provider manager.</param>
        /// <param name="mode">The creation mode of the configuration editor.</param>
        /// <param name="config">The session configuration object being edited.</param>
        /// <returns>The control used to edit the session configuration.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="config" /> is null.
        /// </exception>        
        public abstract MailScanSessionConfigEditor CreateSessionConfigEditor(IProviderManager providerManager, MailScanSessionConfigEditorMode mode, TSessionConfig config);

        /// <summary>
        /// Starts a scanning iteration for this provider.
        /// </summary>
        /// <param name="config">The configuration data for this scanning session.</param>
        /// <returns>An iteration scanner used to step through the mailboxes.</returns>
        public abstract IMailScanSession<MailScanItem> StartMailScan(TSessionConfig config);

        /// <summary>
        /// Optional scan; providers that do not support it inherit a NotImplementedException.
        /// </summary>
        public virtual IMailScanSession<StubbedMessageItem> StartMarkedStubbedIdScan(TSessionConfig config)
        {
            throw new NotImplementedException();
        }

        public virtual IMailScanSession<StubbableMessageItem> StartStubbedMessageScan(TSessionConfig config)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared by every entry point so a type mismatch always reports the same
        /// InvalidOperationException.
        /// </summary>
        private static void ThrowInvalidSessionConfigException()
        {
            throw new InvalidOperationException("Mail scan session configuration is not the expected type.");
        }
    }
}
