/*
 * ICollection of exactly one object, whose enumerator is a fresh SingleEnumerator on each call, so
 * separate enumerations never share position.
 */
using System;
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class Singleton : ICollection
    {
        private object m_obj;

        public Singleton(object obj)
        {
            m_obj = obj;

        }
        #region ICollection Members
        public bool IsSynchronized
        {
            get { return true; }
        }

        public int Count
        {
            get { return 1; }
        }

        public void CopyTo(System.Array array, int index)
        {
            // Writes the single object at index only; if the array cannot hold it there,
            // Array.SetValue throws.
            array.SetValue(m_obj, index);
        }

        #endregion

        #region ICollection Members


        public object SyncRoot
        {
            // The lock object handed out for synchronization is the stored object itself.
            get { return m_obj; }
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new SingleEnumerator(m_obj);
        }

        #endregion
    }
}
