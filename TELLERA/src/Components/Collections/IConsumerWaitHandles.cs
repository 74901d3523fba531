using System;
using System.Threading;

namespace TELLERA.Components.Collections
{
    
    /// <summary>
    /// Provides <see cref="WaitHandle" />s to be used in the WaitHandle.WaitAny() functionality.
    /// </summary>
    /// <seealso cref="IRequestHandler{TQueuedItem}.IdleTimeTimeout" />
    public interface IConsumerWaitHandles
    {
        /// <summary>
        /// Gets a collection of event and/or timout wait handles.
        /// </summary>
        WaitHandle[] WaitHandles { get; }
        
        /// <summary>
        /// Notification that a WaitHandle was signaled.  This notification takes place after the
        /// call to WaitHandle.WaitAny() has returned.
        /// </summary>
        /// <param name="index">Index of <see cref="WaitHandle" /> signaled.</param>
        void OnNotifyWaitSet(int index);
    }
}
