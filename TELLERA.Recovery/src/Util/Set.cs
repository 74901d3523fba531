using System.Collections;

namespace TELLERA.Recovery.Util
{
    /// <summary>
    /// An unordered collection that holds each object once.
    /// </summary>
    public class Set : IEnumerable
    {
        private readonly Hashtable m_items = new Hashtable();

        public int Count
        {
            get { return m_items.Count; }
        }

        public void Add(object item)
        {
            m_items[item] = item;
        }

        public void Remove(object item)
        {
            m_items.Remove(item);
        }

        public bool Contains(object item)
        {
            return m_items.ContainsKey(item);
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.Keys.GetEnumerator();
        }
    }
}
