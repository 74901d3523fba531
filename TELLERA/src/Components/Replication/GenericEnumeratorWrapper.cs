using System.Collections;
using System.Collections.Generic;

namespace TELLERA.Components.Replication
{
    /// <summary>
    /// An enumerator over the collection set in InternalEnumeratorProvider, taken from it on the
    /// first move; Reset starts over from the collection.
    /// </summary>
    public class GenericEnumeratorWrapper<T> : IEnumerator<T>
    {
        private IEnumerator<T> m_enumerator;

        public IEnumerable<T> InternalEnumeratorProvider { get; set; }

        public T Current
        {
            get { return m_enumerator.Current; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (m_enumerator == null)
            {
                m_enumerator = InternalEnumeratorProvider.GetEnumerator();
            }
            return m_enumerator.MoveNext();
        }

        public void Reset()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (m_enumerator != null)
            {
                m_enumerator.Dispose();
                m_enumerator = null;
            }
        }
    }
}
