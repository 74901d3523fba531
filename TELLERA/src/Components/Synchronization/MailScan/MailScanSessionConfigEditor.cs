using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// Base class for mail scan session configuration editors.
    /// </summary>
    public class MailScanSessionConfigEditor : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Default control size of 425 by 200 pixels, returned through DefaultSize.
        /// </summary>
        private const int DEFAULT_WIDTH = 425;
        private const int DEFAULT_HEIGHT = 200;

        /// <summary>
        /// These stay null when the parameterless constructor is used, which is what the designer
        /// needs; the accessors then throw.
        /// </summary>
        private IProviderManager m_providerManager;
        private MailScanSessionConfigEditorMode m_mode;
        private object m_config;
        #endregion

        /// <summary>
        /// Initializes an instance of the <see cref="MailScanSessionConfigEditor"/> class.
        /// </summary>
        public MailScanSessionConfigEditor()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="MailScanSessionConfigEditor"/> class.
        /// </summary>
        /// <param name="providerManager">The synchronization provider manager.</param>
        /// <param name="mode">The creation mode of the configuration editor.</param>
        /// <param name="config">The configuration being edited.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="providerManager" /> or <paramref name="config" /> is <c>null</c>.</exception>
        protected MailScanSessionConfigEditor(IProviderManager providerManager, MailScanSessionConfigEditorMode mode, object config)
        {
            // Both the provider manager and the config are required by this constructor, so a
            // derived editor created through it is always usable.
            if (providerManager == null)
            {
                throw new ArgumentNullException("providerManager");
            }

            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            m_providerManager = providerManager;
            m_mode = mode;
            m_config = config;
        }

        #region "UserControl Implementation"

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override Size DefaultSize
        {
            get { return new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT); }
        }

        #endregion

        #region "Protected Properties"

        /// <summary>
        /// Gets the synchronization provider manager.
        /// </summary>
        protected IProviderManager ProviderManager
        {
            get
            {
                // Reached only when the parameterless constructor was used.
                if (m_providerManager == null)
                {
                    ThrowInvalidStateException();
                }
                return m_providerManager;
            }
        }

        /// <summary>
        /// Gets the mode used to configure the configuration object.
        /// </summary>
        protected MailScanSessionConfigEditorMode Mode
        {
            get { return m_mode; }
        }

        #endregion

        /// <summary>
        /// Updates the existing configuration object passed to the constructor with any new values specified in
        /// the configuration editor UI control.
        /// </summary>
        /// <returns>A session config object.</returns>
        public object GetUpdatedConfig()
        {
            // Editors built with the parameterless constructor cannot return a config.
            if (m_config == null)
            {
                ThrowInvalidStateException();
            }

            // Updates the original object in place, so the caller receives the same instance that
            // was passed to the constructor.
            ApplyConfigUpdates(m_config);

            return m_config;
        }

        /// <summary>
        /// Applies updated configuration data to the configuration object passed in.
        /// </summary>
        /// <param name="config">Configuration data object to update.</param>
        protected virtual void ApplyConfigUpdates(object config)
        {
        }

        #region "Private Methods"

        private static void ThrowInvalidStateException()
        {
            throw new InvalidOperationException("The editor is not properly configured.  Initialize the manager with a valid provider manager and session configuration.");
        }

        #endregion
    }
}
