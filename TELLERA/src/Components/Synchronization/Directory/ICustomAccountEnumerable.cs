using System;
using System.Collections;

namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// The custom accounts a directory provider enumerates; disposing it releases the directory search.
    /// </summary>
    public interface ICustomAccountEnumerable : IEnumerable, IDisposable
    {
    }
}
