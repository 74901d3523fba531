namespace TELLERA.Components.Synchronization.MailScan
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A running mail scan that yields the scanned items.
    /// </summary>
    /// <typeparam name="TItem">Type of the scanned item.</typeparam>
    public interface IMailScanSession<TItem> : IServiceProvider, IDisposable
    {
        Type SessionStateType { get; }
        IEnumerable<TItem> GetItems();
        /// <summary>
        /// SaveSessionState and LoadSessionState pair up so a scan can resume; SessionStateType
        /// names the state type used.
        /// </summary>
        IMailScanSessionState SaveSessionState();
        void LoadSessionState(IMailScanSessionState state);
        void ThreadInitialize();
        void ThreadUninitialize();
    }
}
