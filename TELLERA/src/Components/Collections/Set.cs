/*
 * Provides a mutable set of unique items, backed by a dictionary whose keys are the members.
 * Adding, removing and lookup go straight to the dictionary. Enumeration and copying read its key
 * collection, and the predicate searches scan the keys in the dictionary's own order. The equality
 * comparer given at construction decides which items count as duplicates, and FindAll passes it on
 * to the subset it builds.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TELLERA.Components.Collections
{
    public class Set<T> : ICollection<T>, IEnumerable<T>, IEnumerable
    {
        /// <summary>
        /// Each member is stored as both key and value, and only the keys are ever read.
        /// </summary>
        private Dictionary<T, T> m_dict;

        public Set()
        {
            m_dict = new Dictionary<T, T>();
        }

        public Set(int capacity, IEqualityComparer<T> comparer)
        {
            m_dict = new Dictionary<T, T>(capacity, comparer);
        }

        public Set(IEqualityComparer<T> comparer)
        {
            m_dict = new Dictionary<T, T>(comparer);
        }

        public void Add(T item)
        {
            // The indexer overwrites rather than throws, so adding an item that is already present
            // leaves Count unchanged; a null item throws ArgumentNullException from the
            // dictionary.
            m_dict[item] = item;
        }

        public void Clear()
        {
            m_dict.Clear();
        }

        public bool Contains(T item)
        {
            return m_dict.ContainsKey(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_dict.Keys.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            return m_dict.Remove(item);
        }

        #region ICollection<T> Members


        public int Count
        {
            get { return m_dict.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion
        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return m_dict.Keys.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return m_dict.Keys.GetEnumerator();
        }
        #endregion
        public override string ToString()
        {
            return m_dict.Keys.ToString();
        }
        public bool Exist(Predicate<T> predicate)
        {
            foreach (T item in m_dict.Keys)
            {
                if (predicate(item))
                    return true;
            }
            return false;
        }
        public bool Exist(T item)
        {
            return m_dict.ContainsKey(item);
        }
        public T Find(Predicate<T> predicate)
        {
            foreach (T item in m_dict.Keys)
            {
                if (predicate(item))
                    return item;
            }
            // Returned when nothing matches, which cannot be told apart from a member equal to
            // default(T), such as 0 or null.
            return default(T);
        }
        public Set<T> FindAll(Predicate<T> predicate)
        {
            Set<T> newList = new Set<T>(m_dict.Comparer);
            foreach (T item in m_dict.Keys)
            {
                if (predicate(item))
                    newList.Add(item);
            }
            return newList;
        }
    }
}
