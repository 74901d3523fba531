/*
 * Wrappers that run a caller-supplied validator on each item before it enters an inner collection
 * or list, so a validator that throws blocks the change. Reads, removal and clearing pass straight
 * through; only Add, Insert and the indexer setter validate. The list wrapper keeps its own typed
 * reference to the same inner list to reach the index-based members the collection base lacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TELLERA.Utils.Collections
{
	public static partial class Algorithms
	{
		[Serializable]
        class ValidatingCollection<TItem> : ICollection<TItem>
		{
			private ICollection<TItem> m_innerCollection;
			private Action<TItem> m_validator;

			public ValidatingCollection(ICollection<TItem> innerCollection, Action<TItem> validator)
			{
				m_innerCollection = innerCollection;
				m_validator = validator;
			}

			public int Count
			{
				get { return m_innerCollection.Count; }
			}

			public bool IsReadOnly
			{
				get { return m_innerCollection.IsReadOnly; }
			}

			public void Add(TItem item)
			{
				// Validation runs first, so a throwing validator leaves the inner collection
				// unchanged.
				ValidateItem(item);
				m_innerCollection.Add(item);
			}

			public void Clear()
			{
				m_innerCollection.Clear();
			}

			public bool Contains(TItem item)
			{
				return m_innerCollection.Contains(item);
			}

			public void CopyTo(TItem[] array, int arrayIndex)
			{
				m_innerCollection.CopyTo(array, arrayIndex);
			}

			public bool Remove(TItem item)
			{
				return m_innerCollection.Remove(item);
			}

			public IEnumerator<TItem> GetEnumerator()
			{
				return m_innerCollection.GetEnumerator();
			}

            IEnumerator IEnumerable.GetEnumerator()
			{
                return ((IEnumerable)m_innerCollection).GetEnumerator();
			}

            /// <summary>
            /// Protected so the list subclass can validate its own insert and set paths.
            /// </summary>
            protected void ValidateItem(TItem item)
			{
				m_validator(item);
			}
		}

        [Serializable]
        class ValidatingList<TItem> : ValidatingCollection<TItem>, IList<TItem>
		{
			private IList<TItem> m_innerList;

			public ValidatingList(IList<TItem> innerList, Action<TItem> validator)
				: base(innerList, validator)
			{
				// Runs after the base constructor has already stored the list, which itself does
				// no null check.
				if (innerList == null)
					throw new ArgumentNullException("innerList");

				m_innerList = innerList;
			}

            public TItem this[int index]
			{
				get { return m_innerList[index];  }

				set
				{ 
					ValidateItem(value);
					m_innerList[index] = value;
				}
			}

			public int IndexOf(TItem item)
			{
				return m_innerList.IndexOf(item);
			}

			public void Insert(int index, TItem item)
			{
				ValidateItem(item);
				m_innerList.Insert(index, item);
			}

			public void RemoveAt(int index)
			{
				m_innerList.RemoveAt(index);
			}
		}
	}
}
