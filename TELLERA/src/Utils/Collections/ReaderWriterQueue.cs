using System;
using System.Collections;
using System.Threading;

namespace TELLERA.Utils.Collections
{
	/// <summary>
	/// The <see cref="ReaderWriterQueue"/> class represents a queue.
	/// </summary>
	public class ReaderWriterQueue
	{
#region Constructors

	    public const int DEFAULT_QUEUE_SIZE = 10;

		/// <summary>
		/// Default constructor which initializes an empty queue.
		/// </summary>
		public ReaderWriterQueue()
		{
			this.m_queue = new Queue ();
		}
		
		/// <summary>
		/// constructor which initializes an empty queue.
		/// </summary>
		public ReaderWriterQueue( int maxSize ) : this ()
		{
			m_maxQueueSize = maxSize;
		}

#endregion // Constructors

#region Public Methods
		
		/// <summary>
		/// Gets the queue max size.
		/// </summary>
		public int MaxSize
		{
			get { return m_maxQueueSize; }
			set { m_maxQueueSize = value; }
		}
		
		/// <summary>
		/// Gets the queue size.
		/// </summary>
		public int QueueSize
		{
			get {  return m_queue.Count; }
		}

		/// <summary>
		/// Gets the queue enabled stated.
		/// </summary>
		public bool Enabled
		{
			get { return m_isEnabled; }
		}

		/// <summary>
		/// Cancels any routines waiting on the queue
		/// </summary>
		public void CancelWait()
		{
			lock ( m_queue )
			{
				m_isEnabled = false;

				Monitor.PulseAll( m_queue );
			}
		}
		
		/// <summary>
		/// Restarts the Queue for sending and receiving
		/// </summary>
		public void Restart()
		{
			m_isEnabled = true;
		}
		
		/// <summary>
		/// Enqueues a data item to the end of the queue.
		/// </summary>
		/// <param name="data">queue item</param>
		public void Enqueue(object data)
		{
			if ( !m_isEnabled )
			{
				// Enqueue is refused outright after CancelWait until Restart is called.
				throw new Exception( "Queueing is not enabled" );
			}

			lock ( m_queue )
			{
				// Blocks while full; a full queue stays blocked even after CancelWait, since only
				// Dequeue checks the enabled flag while waiting.
				while ( m_queue.Count >= m_maxQueueSize )
				{
					// queue is full, wait until an item is dequeued
					try 
					{
						// Exceptions from the wait, such as an interrupt, are ignored and the
						// capacity check repeats.
						System.Threading.Monitor.Wait(m_queue);
					}
					catch
					{}
				}

				m_queue.Enqueue( data );
				// PulseAll wakes every waiter, since producers and consumers both wait on
				// the same monitor.
				System.Threading.Monitor.PulseAll(m_queue);
			}
		}

		/// <summary>
		/// Dequeues an item from the queue.
		/// </summary>
		/// <returns>the item dequeued.</returns>
		public object Dequeue()
		{
			lock (m_queue)    
			{
				while (m_queue.Count == 0)
				{
					// Only an empty, disabled queue returns null; items left after CancelWait are
					// still drained.
					if ( !m_isEnabled )
					{
						return null;
					}

					// queue is empty, wait until an item is enqueue
					try 
					{
						System.Threading.Monitor.Wait(m_queue);
					}
					catch
					{}
				}

				object	queueItem = m_queue.Dequeue();

				// Frees a slot for a producer blocked on a full queue.
				System.Threading.Monitor.PulseAll(m_queue);

				return queueItem;
			}
		}
#endregion // Public Methods

#region Private Members

		private Queue m_queue;
		private int m_maxQueueSize = DEFAULT_QUEUE_SIZE;
		private bool m_isEnabled = true;

#endregion
	}
}
