using System;
using System.Collections;

namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// The distribution lists a directory provider enumerates; disposing it releases the directory search.
    /// </summary>
    public interface IDListEnumerable : IEnumerable, IDisposable
    {
    }
}
