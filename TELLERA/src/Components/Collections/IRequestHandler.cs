using System;
using System.Collections.Generic;

namespace TELLERA.Components.Collections
{
    /// <summary>
    /// Handler for the queued <see cref="IQueueRequestItem" /> objects.
    /// </summary>
    /// <typeparam name="TQueuedItem">Gets the <see cref="IQueueRequestItem" /> type handled.</typeparam>
    public interface IRequestHandler<TQueuedItem> where TQueuedItem : IQueueRequestItem
    {
        /// <summary>
        /// Set this property to the amount of time in between idle calls of this object's <see cref="OnIdleTimeHanlder" />.
        /// If <see cref="OnIdleTimeHanlder" /> is not required, set the value to <see cref="TimeSpan.Zero" />.
        /// </summary>
        TimeSpan IdleTimeTimeout { get; }

        /// <summary>
        /// Indicates the number of times the property <see cref="IdleTimeTimeout" /> has occurred.
        /// A value of zero indicates that it has not occurred at all.
        /// </summary>
        int CountRequestAtAnyTime { get; }
        
        /// <summary>
        /// Processes the collection of <see cref="IQueueRequestItem" /> objects currently awaiting processing.
        /// </summary>
        /// <param name="request">Pass each <see cref="IQueueRequestItem" /> to this handler.</param>
        void OnHandleRequest(ICollection<TQueuedItem> request);

        /// <summary>
        /// Called after period of time since last request has elapsed.
        /// The time is defined in property <see cref="IdleTimeTimeout" />.
        /// </summary>
        /// <remarks>Must be in combination with a non-zero value for <see cref="IdleTimeTimeout" />.</remarks>
        void OnIdleTimeHanlder();

        /// <summary>
        /// Called before thread processing queue is terminated.
        /// </summary>

        void OnExit();
    }
}
