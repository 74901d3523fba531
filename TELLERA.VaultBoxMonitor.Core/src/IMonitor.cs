/*
 * Contract for a named, disposable pass/fail check and the time of its last sample.
 */
namespace TELLERA.VaultBoxMonitor.Core
{
    using System;

    internal interface IMonitor : IDisposable
    {
        bool CurrentValue { get; }
        string Name { get; }
        DateTime LastSample { get; }
    }
}
