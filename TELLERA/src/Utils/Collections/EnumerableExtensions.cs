using System;
using System.Collections;
using System.Collections.Generic;

namespace TELLERA.Utils.Collections
{
    /// <summary>
    /// Extension methods over the non-generic and disposable collections the sync tasks walk.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Lets LINQ and typed foreach loops run over a non-generic enumerable.
        /// </summary>
        public static IEnumerable<object> Adapt(this IEnumerable items)
        {
            foreach (object item in items)
                yield return item;
        }

        /// <summary>
        /// Disposes every item; null items are skipped.
        /// </summary>
        public static void Dispose<T>(this IEnumerable<T> items) where T : IDisposable
        {
            foreach (T item in items)
            {
                if (item != null)
                    item.Dispose();
            }
        }
    }
}
