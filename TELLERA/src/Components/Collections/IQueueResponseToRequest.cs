using System;


namespace TELLERA.Components.Collections
{
    /// <summary>
    /// Use to indicate a response for the <see cref="IQueueRequestItem" />.
    /// </summary>
    /// <seealso cref="IQueueRequestItem" />
    /// <seealso cref="IRequestHandler{TQueuedItem}" />
    public interface IQueueResponseToRequest : IDisposable
    {
        /// <summary>
        /// Set this property to true if the <see cref="IQueueRequestItem" /> is processed.  Otherwise,
        /// the property value should be set to false.
        /// </summary>
        bool WasSuccessful { get; }
    }
}
