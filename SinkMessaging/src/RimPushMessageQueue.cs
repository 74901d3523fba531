using System;
using System.Collections.Generic;

using log4net;

namespace SinkMessaging
{
	/// <summary>
	/// Queue of messages we need to push.
	/// 
	/// This class isn't very generic: it's really built to implement unique queueing
	/// semantics for RimPushMessages.
	/// </summary>
	public class RimPushMessageQueue : IEnumerable<OrderedPushMessage>
    {
	    /// <summary>
	    /// Duplicates are rejected by equality through the hash set. The sorted dictionary orders
	    /// keys by OrderedPushMessage's comparison, and its Add throws if that ordering finds an
	    /// equal key that the set does not.
	    /// </summary>
	    public bool Enqueue(OrderedPushMessage pm)
	    {
	        if (m_queuedPushes.Contains(pm))
	        {
	            return false;
	        }

            m_dict.Add(pm, null);
	        m_queuedPushes.Add(pm);
	        return true;
	    }
	    
	     public void Clear()
	    {
	        m_dict.Clear();
	        m_queuedPushes.Clear();
	    }

		/// <summary>
		/// Returns the first message in sort order without removing it, or null when the queue is
		/// empty.
		/// </summary>
		public OrderedPushMessage Peek()
        {
            OrderedPushMessage pm = null;
            var enumerator = m_dict.Keys.GetEnumerator();
            if (enumerator.MoveNext())
            {
                pm = enumerator.Current;
            }
            return pm;
        }

        /// <summary>
        /// Attempts to locate the particular instance of the specified RimPushMessage in
        /// the RimPushMessageQueue (which may NOT be the same object). If the object is
        /// found, it is removed. If not found, this method does nothing.
        /// </summary>
        /// <param name="pm">Message to look for</param>
        /// <returns>True, if the Message was found. Note that if the Message was not found,
        /// this method has just waisted some CPU cycles</returns>
        public bool Remove(OrderedPushMessage pm)
        {
            bool result = false;
            // Both collections are updated so they keep holding the same messages.
            result = m_dict.Remove(pm);
            m_queuedPushes.Remove(pm);
            return result;
        }

        public OrderedPushMessage Dequeue()
        {
            OrderedPushMessage ret = Peek();
            if (ret != null)
            {
                m_dict.Remove(ret);
                m_queuedPushes.Remove(ret);
            }
            return ret;
        }

        public int Count
        {
            get { return m_dict.Count; }
        }

        public bool IsEmpty
        {
            get { return m_dict.Count == 0; }
        }

		#region IEnumberable implementation

        public IEnumerator<OrderedPushMessage> GetEnumerator()
        {
            return m_dict.Keys.GetEnumerator();
        }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

        /// <summary>
        /// The values are unused; the dictionary only serves as an ordered set.
        /// </summary>
        private readonly SortedDictionary<OrderedPushMessage, Object> m_dict = new SortedDictionary<OrderedPushMessage, Object>();
        private readonly HashSet<OrderedPushMessage> m_queuedPushes = new HashSet<OrderedPushMessage>();
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(RimPushMessageQueue));
    }
}
