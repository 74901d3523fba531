using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TELLERA.Components.Interop
{
    /// <summary>
    /// Releases COM objects when a scope ends, so that MAPI objects are freed on the thread that
    /// used them. Objects that are not COM objects are left to the garbage collector.
    /// </summary>
    public sealed class ComScope : IDisposable
    {
        private object m_comObject;

        private ComScope(object comObject)
        {
            m_comObject = comObject;
        }

        public static IDisposable Create(object comObject)
        {
            return new ComScope(comObject);
        }

        /// <summary>
        /// Enumerates a COM enumeration and releases the enumerator at its end; the caller releases
        /// each item it is given.
        /// </summary>
        public static IEnumerable<T> NewEnum<T>(IEnumerator enumerator)
        {
            using (Create(enumerator))
            {
                while (enumerator.MoveNext())
                    yield return (T)enumerator.Current;
            }
        }

        public void Dispose()
        {
            if (m_comObject != null && Marshal.IsComObject(m_comObject))
                Marshal.ReleaseComObject(m_comObject);
            m_comObject = null;
        }
    }
}
