using System;
using System.Threading;

using log4net;

namespace TELLERA.Components.Collections
{
	/// <summary>
	/// Node used by a WaitableQueue.
	/// </summary>
	/// <typeparam name="T">type of items the node contains</typeparam>
	internal class SingleLinkNode<T>
	{
		/// <summary>
		/// the next node (link)
		/// </summary>
		public SingleLinkNode<T> Next;
		/// <summary>
		/// The item stored in this node.
		/// </summary>
		public T Item;
	}
	/// <summary>
	/// Provides thread-safe methods for compare and swapping, PSDK collection
	/// implementations are not thread safe
	/// </summary>
	public static class SyncMethods
	{
    #region Private Properties
    /// <summary>
    /// logger for this class
    /// </summary>
    private static ILog Logger { get; set; }
    #endregion
		#region public static methods
    /// <summary>
    /// Constructor
    /// </summary>
    static SyncMethods()
    {
      Logger = LogManager.GetLogger (typeof (SyncMethods));
    }
		/// <summary>
		/// Thread-safe Compare And Swap and returns if successful or not.  Should be
		/// used as opposed to helper methods where a test can fail 'newtovalue == comprand' 
		/// test because of dirty reads.
		/// </summary>
		/// <typeparam name="T">the type of the Compare and Swap</typeparam>
		/// <param name="location">location to evaluate</param>
		/// <param name="comparand">Value to compare with the reference</param>
		/// <param name="newValue">new value to swap</param>
		/// <returns></returns>
		public static bool CAS<T> (ref T location, T comparand, T newValue) where T : class
		{
      bool rIsCompleted = false;
      try
      {
        // CompareExchange returns the value that was at location before the call, so a match with
        // comparand is the only proof that this thread's swap happened.
        T comEx = Interlocked.CompareExchange (ref location, newValue, comparand);
        // Reference equality is used here because T is constrained to class types.
        rIsCompleted = (comEx == comparand);
      }
      catch (Exception ex)
      {
        // Any exception is logged and reported as a failed swap, so callers that loop will simply
        // retry.
        Logger.Error ("SyncMethods.CAS encountered an error", ex);
      }

      return rIsCompleted;
		}
		#endregion
	}

	/// <summary>
	/// LockFreeQueue is a thread safe non-locking queue
	/// </summary>
	/// <typeparam name="T">The the type of the queue</typeparam>
	public class LockFreeQueue<T> : WaitableCollection
	{
		#region Data Members
		/// <summary>
		/// head node
		/// </summary>
		private SingleLinkNode<T> _head;
		/// <summary>
		/// tail node
		/// </summary>
		private SingleLinkNode<T> _tail;
    /// <summary>
    /// number of items in the queue
    /// </summary>
    private long _count;
    /// <summary>
    /// if that queue has been shut down
    /// </summary>
    private bool _disposed;
		#endregion
    #region Private Properties
    /// <summary>
    /// logger for this class
    /// </summary>
    private ILog Logger { get; set; }
    #endregion
		#region Methods
    /// <summary>
    /// Constructor
    /// </summary>
		public LockFreeQueue()
		{
      Logger = LogManager.GetLogger (typeof (LockFreeQueue<T>));
      _count = 0;
			// A dummy sentinel node always sits at the head, so head and tail are never null and
			// an empty queue is head == tail with head.Next == null.
			_head = new SingleLinkNode<T> ();
			_tail = _head;
		}
    /// <summary>
    /// atomic increments the count of items in the queue
    /// </summary>
    public void IncrementCount()
    {
      try
      {
        long lValue = Interlocked.Increment (ref _count);

        // Arrival is signalled on every successful increment, waking waiters even when the queue
        // already held items.
        if(lValue > 0)
        {
          NotifyOfItemArrival();
        }
      }
      catch(Exception ex)
      {
        Logger.Error ("LockFreeQueue.IncrementCount encountered an error", ex);
      }
    }
    /// <summary>
    /// atomic decrements the count of items in the queue
    /// </summary>
    public void DecrementCount()
    {
      try
      {
        Interlocked.Decrement (ref _count);
      }
      catch(Exception ex)
      {
        Logger.Error ("LockFreeQueue.DecrementCount encountered an error", ex);
      }
    }
    /// <summary>
    /// get the current count of items in the queue in an atomic manner
    /// </summary>
    /// <returns>the current count of items in the queue</returns>
    public long GetCount()
    {
      long lCount = 0;
      try
      {
        lCount = Interlocked.Read (ref _count);
      }
      catch (Exception ex)
      {
        Logger.Error ("LockFreeQueue.GetCount encountered an error", ex);
      }
      return lCount;
    }
		/// <summary>
		/// Adds the item to the queue in a thread safe manner.
		/// </summary>
		/// <param name="item">item to queue</param>
    /// <returns>true is successfully queued</returns>
		public bool Enqueue (T item)
		{
      bool rbComplete = false;
      try
      {
        SingleLinkNode<T> oldTail = null;
        SingleLinkNode<T> node =
        new SingleLinkNode<T> ()
        {
          Item = item,

        };
        bool isComplete = false;

        while (!isComplete)
        {
          /* clone tail */
          oldTail = _tail;
          SingleLinkNode<T> localTailNext = oldTail.Next;
          // Re-reading _tail discards a snapshot that another thread changed between the two
          // reads.
          if (oldTail == _tail)
          {
            if (localTailNext == null)
            {

              // Linking onto Next only succeeds if no other producer appended first, and the count
              // is bumped only after the link is visible.
              isComplete = CAS (ref _tail.Next, null, node);
              if (isComplete)
              {
                IncrementCount();
              }

            }
            else
            {
              // Tail lags behind the real last node, so this producer helps advance it before
              // retrying.
              CAS (ref _tail, oldTail, localTailNext);
            }
          }
        }
        // Swinging the tail to the new node may fail if another thread already advanced it, which
        // is harmless.
        CAS (ref _tail, oldTail, node);

        rbComplete = true;
      }
      catch (Exception ex)
      {
        Logger.Error ("LockFreeQueue.Enqueue encountered an error", ex);
      }

      return rbComplete;
		}
    /// <summary>
    /// Dequeues an item in a thread-safe manner
    /// </summary>
    /// <returns>the dequeued item</returns>
		public T Dequeue()
		{
      T rItem = default (T);
      try
      {
        bool isComplete = false;
        while (!isComplete)
        {
          SingleLinkNode<T> head = _head;
          SingleLinkNode<T> tail = _tail;
          SingleLinkNode<T> next = head.Next;

          // Re-checking _head ensures head, tail and next were read as a consistent set.
          if (head == _head)
          {
            /* is queue empty or tail falling behind? */
            if (head == tail)
            {

              /* is queue empty? */
              if (next == null)
              {
                // Queue is empty, so default(T) is returned; for reference types this is null,
                // which DequeueMulti reads as "no more items".
                rItem = default (T);
                isComplete = true;
              }
              else
              {
                /* tail is behind, try to update */
                CAS (ref _tail, tail, next);
              }

            }
            else
            {
              // The item is read before the head moves, because once another dequeuer advances
              // past this node its Item may no longer be reachable.
              rItem = next.Item;

              /* try to swing head to next node */

              isComplete = DeCAS (ref _head, head, next);

              // The old head is dropped and next becomes the new sentinel, so its Item stays
              // referenced until a later dequeue.
              if (isComplete)
              {
                DecrementCount();
              }

            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Error ("LockFreeQueue.Dequeue encountered an error", ex);
      }

      return rItem;
		}
		#endregion
    #region Private Methods
    private bool CAS (ref SingleLinkNode<T> location, SingleLinkNode<T> comprand , SingleLinkNode<T> newvalue )
    {
      return SyncMethods.CAS<SingleLinkNode<T>> (ref location, comprand, newvalue);
    }
    private bool DeCAS (ref SingleLinkNode<T> location, SingleLinkNode<T> comprand, SingleLinkNode<T> newvalue)
    {
      return SyncMethods.CAS<SingleLinkNode<T>> (ref location, comprand, newvalue);
    }

    #endregion

    #region Destructors / Dispose etc.
    /// <summary>
    /// cleans up any class resources
    /// </summary>
    /// <param name="isDisposing">if the system is disposing, all references need
    /// to be releases such as memory etc.</param>
    protected override void Dispose (bool isDisposing)
    {
      // Makes Dispose idempotent so repeated calls do not reach the base class twice.
      if (_disposed)
      {
        // clean up already done
        return;
      }

      if (isDisposing)
      {
        if (_head != null && _tail != null)
        {
          _head = null;
          _tail = null;
        }
      }
      _disposed = true;

      base.Dispose (isDisposing);
    }
    #endregion
  }
}
