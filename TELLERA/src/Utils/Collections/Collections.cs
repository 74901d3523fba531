using System;

namespace TELLERA.Utils.Collections 
{
    /* NOTE: Any utility classes or additional delegates defined in TELLERA.Utils.Collections
     * should be placed in this file.
     */
    public delegate R BinaryFunction<A, B, R>(A a, B b);

    /// <summary>
    /// The handler receives the exception together with the item it concerns.
    /// </summary>
    public delegate void CleanupHandler<State>(Exception ex, State item);

    internal delegate void RBTreeModifiedHandler();
}
