using System;

namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// Implementers are disposable, so callers dispose the search after Run returns.
    /// </summary>
    public interface ICapturePolicySearch : IDisposable
    {
        /// <returns>
        /// True: the search is done normally, false: An unexpected error has occurred and it has been canceled.
        /// </returns>
        bool Run(WorkCanceler canceler);
    }
}
