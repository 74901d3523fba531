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
        /// Enumerates COM objects, releasing each one once the caller has moved past it.
        /// </summary>
        public static IEnumerable<T> NewEnum<T>(IEnumerator enumerator)
        {
            while (enumerator.MoveNext())
            {
                using (Create(enumerator.Current))
                {
                    yield return (T)enumerator.Current;
                }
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
