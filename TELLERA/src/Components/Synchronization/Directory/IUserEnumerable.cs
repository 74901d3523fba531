using System;
using System.Collections;

namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// The user accounts a directory provider enumerates; disposing it releases the directory search.
    /// </summary>
    public interface IUserEnumerable : IEnumerable, IDisposable
    {
    }
}
