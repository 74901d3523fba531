/*
 * Wraps a non-generic enumerator in a look-ahead reader: HasNext buffers one element and Next
 * hands it out and clears the buffer.
 */
using System;
using System.Collections;

namespace TELLERA.Utils.Collections
{
    public class Enumeration
  {
    private IEnumerator  m_e;
    private Object    m_nextObject;
    
    public Enumeration(IEnumerator e)
    {
      m_e = e;
      m_nextObject = null;
    }

    public bool HasNext
    {
      get
      {
        // A null element makes HasNext return false just as the end does.
        if (m_nextObject == null && m_e.MoveNext())
          m_nextObject = m_e.Current;
        return m_nextObject != null;
      }
    }
    
    public object Next()
    {
        if (!HasNext)
            throw new InvalidOperationException();

        Object result = m_nextObject;
        m_nextObject = null;
        return result;
    }
  }
}
