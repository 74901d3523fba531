using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;


using log4net;

namespace TELLERA.Utils.Collections
{
	/// <summary>
	/// procides thread safe access to an red black binary tree, and optionally keeps 
	/// references to objects claimed for processing, even the claimed objects can be
	/// made unique within the tree.  Provides Synchronization (SyncRoot) which 
	/// allows callers to atomic manipulate the the queue.
	/// </summary>
	public class ReaderWriterTree
	{
    #region Constructors

	  public const int DEFAULT_QUEUE_SIZE = 10;

    private ILog Logger { get; set; }

		/// <summary>
		/// Default constructor which initializes an empty queue.
		/// </summary>
    /// <param name="maxSize">value to add items to the queue until 
    /// AddToSize call automatically dequeue an item, so the size will never
    /// exceede the value of maxsize</param>
    /// <param name="comparer">optional comparer for for the underlying tree, helpfull
    /// when the type being queued is primitive.  maxsize should be at least 2 when in use</param>
		public ReaderWriterTree( int maxSize, IComparer comparer )
		{
      Logger = LogManager.GetLogger (typeof (ReaderWriterTree));
			m_maxQueueSize = maxSize;
			m_queue = new RBTree (comparer );
      // The claimed-item lookup uses the same comparer, so Contains agrees with the tree on
      // equality.
      m_claimedItems = new ListDictionary (comparer);
		}

#endregion // Constructors

#region Public Methods
		
    /// <summary>
    /// for internal synchronization 
    /// </summary>
    public object SyncRoot
    {
      get { return m_queue; }
    }
		/// <summary>
    /// Gets or sets the queue's maximum size.  the value is used in the 
    /// AddToSize call
		/// </summary>
		public int MaxSize
		{
			get { return m_maxQueueSize; }
			set { m_maxQueueSize = value; }
		}
		
		/// <summary>
		/// Gets the tree size.
		/// </summary>
		public int Count
		{
      get { return m_queue.Count; }
		}

		/// <summary>
		/// Gets the queue enabled stated.
		/// </summary>
		public bool Enabled
		{
			get { return m_isEnabled; }
		}

    /// <summary>
    /// disables the queue and wakes any blocked Remove calls, which then
    /// return null.  Restart is needed before making the Remove calls again
    /// </summary>
    public void CancelWait()
    {
      lock (m_queue)
      {
        m_isEnabled = false;

        Monitor.PulseAll (m_queue);
      }
    }

		/// <summary>
    /// Makes the queue active for the Remove calls.
		/// </summary>
		public void Restart()
		{
			m_isEnabled = true;
		}

    /// <summary>
    /// clears all data from the queue
    /// </summary>
    public void Clear()
    {
      lock (m_queue)
      {
        this.m_queue.Clear ();
      }
    }
		/// <summary>
    /// determine if the data exitst in the queue or the claimed items
    /// </summary>
    /// <param name="data">the obejct to test</param>
    /// <returns>true is the item exist in the queue or the claimed items</returns>
    public bool Contains(object data)
    {
      bool rbIsContained = false;
      lock (m_queue)
      {
        // Claimed items are out of the tree but still count as present, so a producer can skip
        // re-adding work in progress.
        rbIsContained =  m_claimedItems.Contains (data) || m_queue.Contains (data);
      }

      return rbIsContained;
    }
    /// <summary>
    /// The automecanism of the queue.  As long as the queue is enabled this will add an item to the queue. 
    /// Should only be called by the producer.  When the max size is reach it removes the head of the queue
    /// per the compare criteria.
    /// </summary>
		/// <param name="data">queue item should implement IComparable or the comparer param of the </param>
    /// <returns>the removed item if the queue was at max, or null</returns>
		public object AddToSize(object data)
    {
			if ( !m_isEnabled )
			{
				return null;
			}

      object luPushedOut = null;
			lock ( m_queue )
			{
        // add to the queue
        m_queue.Add (data);

        // The bound is inclusive: with maxSize 10 the tenth add pushes the largest out, so the
        // tree holds at most 9 after the call.
        if (m_queue.Count >= m_maxQueueSize)
        {
          luPushedOut = m_queue.RemoveMax;
        }
				// PulseAll wakes every blocked RemoveMax or RemoveMin, since they compete for the
				// same items.
				Monitor.PulseAll( m_queue );
			}

      return luPushedOut;
    }
    /// <summary>
    /// Remove the largest item from the tree.  Type  must implment IComparable.  This
    /// method blocks until an item is added to the tree or the CancelWait has been call
    /// will cause a halt to any blocked call.  Useful for producers and consumers
    /// </summary>
    /// <returns>the removed item or null is the queue has been canceled</returns>
    public object RemoveMax()
    {
      return RemoveMax (false);
    }
    /// <summary>
    /// Remove the largest item from the tree.  Type  must implment IComparable.  This
    /// method blocks until an item is added to the tree or the CancelWait has been call
    /// will cause a halt to any blocked call.  Useful for producers and consumers.
    /// 
    /// This method also adds the unique item to the lookup.  
    /// NOTE: ReleaseClaim must be called after processing the item without knowing the
    /// item exist in the queue an attempted add of the object to the queue would succeed as it is not
    /// actaully in the tree.
    /// </summary>
    /// <returns>the removed item or null is the queue has been canceled</returns>
    public object ClaimMax()
    {
      return RemoveMax (true);
    }
    private object RemoveMax (bool addToClaimed)
    {
      lock (m_queue)
      {

        while (m_queue.Count == 0)
        {
          // Only an empty, disabled tree returns null; remaining items are still handed out after
          // CancelWait.
          if (!m_isEnabled)
          {
            return null;
          }

          // queue is empty, wait until an item is enqueue
          try
          {
            Monitor.Wait (m_queue);
          }
          catch (ThreadInterruptedException)
          { }
        }

        // The item is already out of the tree when the claim is recorded, so a failed claim
        // returns null and the item is lost from both.
        object luTop = m_queue.RemoveMax;
        if (addToClaimed)
        {
          // this preparint the caller to be make the noted item available via the Contains call
          if (!AddToClaimedSafe (m_claimedItems, luTop))
          {
            luTop = null;
          }
        }

        Monitor.PulseAll (m_queue);
        return luTop;
      }
    }
    /// <summary>
    /// Remove the smallest item from the tree, 
    /// Type  must implment IComparable.  This
    /// method blocks until an item is added to the tree or the CancelWait has been call
    /// will cause a halt to any blocked call.  Useful for producers and consumers
    /// </summary>
    /// <returns>the removed item or null is the queue has been canceled</returns>
    public object RemoveMin()
    {
      return RemoveMin (false);
    }
    /// <summary>
    /// Remove the smallest item from the tree.  Type  must implment IComparable.  This
    /// method blocks until an item is added to the tree or the CancelWait has been call
    /// will cause a halt to any blocked call.  Useful for producers and consumers.
    /// 
    /// This method also adds the unique item to the lookup.  
    /// NOTE: ReleaseClaim must be called after processing the item without knowing the
    /// item exist in the queue an attempted add of the object to the queue would succeed as it is not
    /// actaully in the tree.
    /// </summary>
    /// <returns>the removed item or null is the queue has been canceled</returns>
    public object ClaimMin()
    {
      return RemoveMin (true);
    }
    private object RemoveMin (bool addToClaimed)
    {
      lock (m_queue)
      {

        while (m_queue.Count == 0)
        {
          if (!m_isEnabled)
          {
            return null;
          }

          // queue is empty, wait until an item is enqueue
          try
          {
            Monitor.Wait (m_queue);
          }
          catch (ThreadInterruptedException)
          { }
        }

        object lbottom = m_queue.RemoveMin;
        if (addToClaimed)
        {
          // this preparint the caller to be make the noted item available via the Contains call
          if (!AddToClaimedSafe (m_claimedItems, lbottom))
          {
            lbottom = null;
          }
        }

        Monitor.PulseAll (m_queue);

        return lbottom;
      }
    }
    private bool AddToClaimedSafe (ListDictionary dictionary, object data)
    {
      bool rbIsAdded = false;
      try
      {
        // A duplicate claim is only logged and still counts as added, so the item is returned to
        // the caller.
        if (dictionary.Contains (data))
        {
          string treeData = string.Empty;
          if (data != null)
          {
            treeData = data.ToString();
          }

          Logger.WarnFormat ("AddToClaimedSafe We tried to reAdd a claimed Item. ClaimedItem:{0}", treeData);
        }
        else
        {
          dictionary.Add (data, data);
        }
        rbIsAdded = true;
      }catch(Exception ex)
      {
        Logger.Error("AddToClaimedSafe", ex);
      }

      return rbIsAdded;
    }

    /// <summary>
    /// call when you no longer want to monitor to claimed objects
    /// </summary>
    /// <param name="data">object you claimed</param>
    public void RemoveClaimed(object data)
    {
      lock (m_queue)
      {
        m_claimedItems.Remove (data);
      }
    }
    /// <summary>
    /// call when the claim is no longer being released
    /// </summary>
    /// <param name="data">the claimed item that has been dealt with</param>
    /// <returns>the removed/pushed out item that </returns>
    public object ReleaseClaim(object data)
    {
      object luData = null;
      lock (m_queue)
      {
        // Releasing goes back through AddToSize, which returns null without adding when the tree
        // is disabled.
        m_claimedItems.Remove (data);
        // The lock is re-entrant, so the nested lock in AddToSize makes removal and re-add one
        // atomic step.
        luData = AddToSize (data);
      }

      return luData;
    }
    /// <summary>
    /// So  you can get do many things with this object without locking it
    /// </summary>
    /// <returns>the enumerator</returns>
    public System.Collections.IEnumerator GetEnumerator ()
    {
      // The tree is enumerated without a lock, so callers must lock SyncRoot themselves if others
      // may modify it.
      return m_queue.GetEnumerator ();
    }
		#endregion // Public Methods

#region Private Members

    private RBTree m_queue;
    private ListDictionary m_claimedItems;

		private int m_maxQueueSize = DEFAULT_QUEUE_SIZE;
		private bool m_isEnabled = true;

#endregion // Private Members

  }
}
