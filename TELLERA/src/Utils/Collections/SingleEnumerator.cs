/*
 * Enumerates exactly one object: the first MoveNext returns true, and later calls return false
 * until Reset. Current throws before that first MoveNext and afterwards keeps returning the
 * object, even once MoveNext has returned false.
 */
using System;
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class SingleEnumerator : IEnumerator
    {
        private Object m_obj;
        private bool m_haveNext = true;

        public SingleEnumerator(object obj)
        {
            m_obj = obj;
        }

        public void Reset()
        {
            m_haveNext = true;
        }

        public Object Current
        {
            get
            {
                if (!m_haveNext)
                    return m_obj;
                else
                    throw new InvalidOperationException();
            }
        }

        public bool MoveNext()
        {
            if (m_haveNext)
            {
                m_haveNext = false;
                return true;
            }
            return false;
        }
    }
}
