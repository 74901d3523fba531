using System;
using System.Collections.Generic;
using System.Threading;

using log4net;

namespace TELLERA.Components.Collections
{
  /// <summary>
  /// Queue Processor implementation of QueueProcessController
  /// </summary>
  /// <typeparam name="TQueuedItem">The type of the items added to the queue</typeparam>
  public class QueueProcessor<TQueuedItem>:QueueProcessorController  where TQueuedItem:IQueueRequestItem
  {
    #region public properties
    /// <summary>
    /// the actual queue for the processor
    /// </summary>
    private LockFreeQueue<TQueuedItem> Queue { get; set; }
    /// <summary>
    /// the various handlers to call for each request
    /// </summary>
    private List<IRequestHandler<TQueuedItem>> ListRequestHandlers { get; set; }
    /// <summary>
    /// the logger for this class
    /// </summary>
    private ILog Logger { get; set; }
    #endregion
    #region Methods
    /// <summary>
    /// Construcotr
    /// </summary>
    public QueueProcessor()
    {
      Logger = LogManager.GetLogger (typeof(QueueProcessor<TQueuedItem>));
      Queue = new LockFreeQueue<TQueuedItem> ();
    }
    /// <summary>
    /// should normally be called after the constructor to supply all the pieces
    /// the execute thier tasks
    /// </summary>
    /// <param name="requestHandlers">the list of objects implementing IRequestHandler</param>
    public void SetHandlers(ICollection<IRequestHandler<TQueuedItem>> requestHandlers)
    {
      ListRequestHandlers = new List<IRequestHandler<TQueuedItem>> (requestHandlers);
    }
    /// <summary>
    /// use implementaion to drive which state each thread gets initially, in this case a request handler is passed in for
    /// each thread created.
    /// </summary>
    /// <param name="iThread">the thread state being asked for</param>
    /// <param name="rRequestHandler">the request handler to be returned to the caller</param>
    /// <returns>true when more request handlers exist</returns>
    protected override bool GetThreadInitialStateValue (int iThread, out object rRequestHandler)
    {
      bool rbMoreRequestHandler = false;
      rRequestHandler = null;
      // One handler per thread: indices beyond the handler list end thread creation, and no
      // handlers means no threads start.
      if(ListRequestHandlers != null && ListRequestHandlers.Count > 0 && ListRequestHandlers.Count > iThread)
      {
        rRequestHandler = ListRequestHandlers[iThread];
        // this causes it to continue to interate thru this method
        rbMoreRequestHandler = true;
      }

      return rbMoreRequestHandler;
    }
    /// <summary>
    /// this method allows thread safe delivery of asynchronous work via the queue
    /// </summary>
    /// <param name="item">item to add to the queue</param>
    /// <returns>true if successfully added (VERY rarely ever returns false with the lock
    /// free queue</returns>
    public bool Enqueue (TQueuedItem item)
    {
      return Queue.Enqueue (item);
    }
    /// <summary>
    /// Dequeue an item from the queue.  used by the processor
    /// </summary>
    /// <param name="nItemsToDeque"></param>
    /// <returns>the requested items from the queue, or null when none were dequeued</returns>
    protected List<TQueuedItem> DequeueMulti (int nItemsToDeque)
    {
      List<TQueuedItem> rany = null;
      try
      {
        // Capacity is the batch limit; a non-positive limit gives an empty batch and the method
        // returns null.
        rany = new List<TQueuedItem> (nItemsToDeque);
        for (int i = 1; i <= nItemsToDeque; i++)
        {
          TQueuedItem dequeueItem = Queue.Dequeue();

          // A null item is taken as an empty queue, so a queued null or default value ends the
          // batch early.
          if (dequeueItem == null)
          {
            break;
          }

          rany.Add (dequeueItem);
        }
        if (Logger.IsDebugEnabled)
        {
          int iCount = rany != null ? rany.Count : 0;
          Logger.DebugFormat ("QueueProcessor.DequeueMulti ThreadID:{0} dequeued {1} maximum was {2}",
            Thread.CurrentThread.ManagedThreadId, iCount, nItemsToDeque);
        }
        // An empty batch is returned as null, and callers check for both null and zero count.
        if (rany.Count <= 0)
        {
          return null;
        }
      }
      catch (Exception ex)
      {
        Logger.Error ("QueueProcessor.DequeueMulti", ex);
      }

      return rany;
    }
    #endregion
    #region Private Methods
    protected override void OnThreadStarted (object state)
    {
      try
      {
        // The thread state is the handler chosen by GetThreadInitialStateValue for this thread's
        // index.
        IRequestHandler<TQueuedItem> requestHandler = ( IRequestHandler<TQueuedItem>)state;

        if (requestHandler != null && OnPreStart (requestHandler) )
        {
          bool bDoneProcessing = false;
          do
          {
            // OnStart returns true only after an exception, so an error restarts the loop while a
            // normal exit falls through to OnPreExit.
            bDoneProcessing = OnStart (requestHandler);

          } while (bDoneProcessing);

          OnPreExit (requestHandler);
        }
      }catch(Exception ex)
      {
        String strError = String.Format("QueueProcessor.OnThreadProc ManagedThreadId:{0}", Thread.CurrentThread.ManagedThreadId);
        Logger.Error (strError, ex);
      }
    }
    /// <summary>
    /// the meat of the queue process it waits for some type of work to arrive for ever loop exit
    /// </summary>
    /// <param name="requestHandler"></param>
    protected virtual bool OnStart (IRequestHandler<TQueuedItem> requestHandler)
    {
      bool rbIsError = false;
      try
      {
        bool bContinue = true;
        while (bContinue)
        {
          bool bGotItems = false;
          bool bTimeout = false;
          // do not wait with no timeout as the Exception will be thrown and this thread will die
          MultiSubscriberEvent.WaitOnMultipleEvent waitResult = Queue.WaitForItems(this, requestHandler.IdleTimeTimeout);

          switch (waitResult)
          {
            case MultiSubscriberEvent.WaitOnMultipleEvent.MoreDataAvailableEvent:
              bGotItems = true;
              break;
            case MultiSubscriberEvent.WaitOnMultipleEvent.Timeout:
              bTimeout = true;
              break;
            // ConsumerEvents means one of this controller's handles, the stop event, fired, so the
            // loop ends.
            case MultiSubscriberEvent.WaitOnMultipleEvent.ConsumerEvents:
              bContinue = false;
              break;
          }

          int iCount = 0;

          // this happens only when data arrives.
          while (bGotItems || bTimeout)
          {
            // dequeue as a block up but no more that the
            // indicated amount specified in the Request Handler
            List<TQueuedItem> listDequeued = DequeueMulti (requestHandler.CountRequestAtAnyTime);

            if (listDequeued == null || listDequeued.Count == 0)
            {
              // Idle is reported only when the very first pass after a timeout finds nothing,
              // never after a busy batch.
              if (bTimeout && iCount == 0)
              {
                // this allows us to let the handler know if we are truly idle for the time assign to IdleTimeTimeout
                ReportIdle (requestHandler);
              }

              // so we can exit this loop for new work
              bGotItems = false;
              bTimeout = false;
            }
            else
            {
              // this is where the work occurs
              HandleRequest (requestHandler, listDequeued);
            }

            // allow the caller to to let us exit, this is not for normal shutdown
            // as IConsumerWaitHandles is ued for normal shutdown
            if (IsStopSignaled())
            {
              bGotItems = false;
              bContinue = false;
              bTimeout = false;

              break;
            }
            // Counts passes so a queue that drains after work does not count as idle.
            ++iCount;
          } // end while (bGotItems || bTimeout) when no items to process go back to top of while loop
        } // end while
      }
      catch(Exception ex)
      {
        Logger.Error ("QueueProcessor.OnStart error occurred", ex);
        rbIsError = true;
      }

      return rbIsError;
    }
    /// <summary>
    /// Gets called to handle the request from the the the role
    /// </summary>
    /// <param name="requestHandler">the inplementation of the IRequestHandler</param>
    /// <param name="items">the collection of dequeued items</param>
    private void HandleRequest (IRequestHandler <TQueuedItem> requestHandler, ICollection<TQueuedItem> items)
    {
      try
      {
        requestHandler.OnHandleRequest (items);
      }catch(Exception ex)
      {
        Logger.Error ("QueueProcessor.HandleRequest", ex);
      }
    }
    /// <summary>
    /// Called to indicate an IdleTime
    /// </summary>
    /// <param name="requestHandler">the inplementation of the IRequestHandler</param>
    private void ReportIdle(IRequestHandler<TQueuedItem> requestHandler)
    {
      try
      {
        requestHandler.OnIdleTimeHanlder();
      }
      catch(Exception ex)
      {
        Logger.Error ("QueueProcessor.HandleRequest", ex);
      }
    }
    /// <summary>
    /// Called when this Queue Processor is about to initiate the Start
    /// </summary>
    /// <param name="requestHandler">the inplementation of the IRequestHandler</param>
    /// <returns>true when successful</returns>
    protected bool OnPreStart (IRequestHandler<TQueuedItem> requestHandler)
    {
      bool rbCompleateOk = false;
      try
      {
        // Registers this thread as a waiter on the queue before any WaitForItems call.
        Queue.AssociateSubscriber();

        rbCompleateOk = true;
      }
      catch (Exception ex)
      {
        Logger.Error ("QueueProcessor.OnPreStart", ex);
      }

      return rbCompleateOk;
    }
    /// <summary>
    /// Called when this Queue Processor is about to exit, each thread running the OnThreadProc function
    /// calls this method.
    /// </summary>
    /// <param name="requestHandler">the implementation of the IRequestHandler</param>
    protected virtual void OnPreExit (IRequestHandler<TQueuedItem> requestHandler)
    {
      requestHandler.OnExit();
      // allow the OnThreadProc thread to process items
      StopSignaled = false;
      Logger.Info ("OnPreExit" + Thread.CurrentThread.ManagedThreadId);
    }
    #endregion
  }
}
