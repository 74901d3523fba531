using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Contexts;


using TELLERA.Components;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;

using TELLERA.Datacenter.Services;

using log4net;
using log4net.Config;

namespace TELLERA.Harvester.HarvesterCore.Client
{
    public class HarvesterClient : IDisposable
    {
        #region Fields - private
        private readonly ILog _logger = LogManager.GetLogger(typeof(HarvesterClient));
        private IChannel _channel = null;
        private ITaskManager _taskManager = null;
        private IProviderManager _providerManager = null;
        private bool _isDisposed = false;
        #endregion

        #region Properties
        /// <summary>
        /// Null until Initialize succeeds.
        /// </summary>
        public ITaskManager TaskManager
        {
            get { return _taskManager; }
        }
        public IProviderManager ProviderManager
        {
            get { return _providerManager; }
        }
        #endregion Properties

        #region Initialization

        /// <summary>
        /// Returns false when the "HARVESTER_SERVER_COMPONENT" config cannot be loaded or any step
        /// throws. Errors are logged, not rethrown, so callers must check the result before using
        /// the managers.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                ServerObjectConfig serverObjectConfig = ConfigManager.Instance.LoadObject<ServerObjectConfig>("HARVESTER_SERVER_COMPONENT", typeof(ServerObjectConfig));
                if (null == serverObjectConfig)
                    return false;

                if (null == _channel)
                {
                    IChannel channel = new TcpClientChannel(Guid.NewGuid().ToString(), null);
                    // Registration is process-wide and lasts until Dispose unregisters this channel.
                    ChannelServices.RegisterChannel(channel, false);
                    _channel = channel;
                }

                // Activator.GetObject only builds a proxy and makes no network call, so an
                // unreachable server shows up on the first remote call, not here.
                _taskManager = (ITaskManager)Activator.GetObject(typeof(TaskManagerWrapper), serverObjectConfig.TaskManagerUri);
                _providerManager = (IProviderManager)Activator.GetObject(typeof(ProviderManagerWrapper), serverObjectConfig.ProviderManagerUri);
            }
            catch (Exception e)
            {
                _logger.Error("Error connecting to remove objects", e);
                return false;
            }
            return true;
        }

        #endregion Initialization

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            //Typically, this method is invoked with the disposing parameter set to true.
            //There are two distinct scenarios.

            //1.  The consumer explicitly called Dispose().
            //In this case, the cleanup code in the disposing portion of the body has 
            //access to all managed objects referenced by the current object.

            //2.  The method has been called by the runtime from inside the finalizer, 
            //and you should not reference other objects. Only unmanaged resources can be disposed.
            
            // Take yourself off of Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer path also unregisters the channel. The flag makes repeated calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
                return;

            if (null != _channel)
                ChannelServices.UnregisterChannel(_channel);
            _channel = null;
            _isDisposed = true;
        }
        ~HarvesterClient()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal for readability and maintainability.
            Dispose(false);
        }
        #endregion
    }
}
