using System;
using System.Collections.Generic;
using System.Threading;

using log4net;

namespace TELLERA.Components.Collections
{
  /// <summary>
  /// base class for Queue processors
  /// </summary>
  public abstract class QueueProcessorController : IConsumerWaitHandles
  {
    #region Constants
    /// <summary>
    /// Upper bound on worker threads; StartProcessor stops asking for states after this many even
    /// if more handlers exist.
    /// </summary>
    private const int DefaultMaximumRequestHandlers = 64;
    /// <summary>
    /// StopEvent is placed first in ControlWaitObjects, so index 0 from a multi-handle wait means
    /// stop.
    /// </summary>
    private const int StopEventIndexInConsumerEvents = 0;
    #endregion
    #region Abstract Methods
    /// <summary>
    /// called when the thread has actually been created and started
    /// </summary>
    /// <param name="state">initial state when the thread started</param>
    protected abstract void OnThreadStarted (object state);
    /// <summary>
    /// called to get the InitialState of all the threads of this process
    /// </summary>
    /// <param name="iThread">the index for the call</param>
    /// <param name="rThreadState">filled in state for the thread</param>
    /// <returns>true means a ununused state is returned</returns>
    protected abstract bool GetThreadInitialStateValue (int iThread, out object rThreadState);
    #endregion
    #region Public Properties
    /// <summary>
    /// the logger for this class
    /// </summary>
    private ILog LoggerController { get; set; }
    /// <summary>
    /// number of consumer events required to be registered in any inheriting classes
    /// </summary>
    public int CountConsumerEvents { get; set; }
    #endregion
    #region Data Members
    /// <summary>
    /// collection of running threads monitored by the processor
    /// </summary>
    private List<Thread> ProcessorThreads { get; set;}
    /// <summary>
    /// state of whether of not the thread should exit
    /// </summary>
    protected bool StopSignaled { get; set; }
    /// <summary>
    /// event to signal a request to stop.
    /// </summary>
    private ManualResetEvent StopEvent { get; set; }
    /// <summary>
    /// events that the threads are waiting on
    /// </summary>
    private WaitHandle[] ControlWaitObjects { get; set; }
    #endregion
    #region Methods
    /// <summary>
    /// constructor
    /// </summary>
    protected QueueProcessorController ()
    {
      LoggerController = LogManager.GetLogger (typeof(QueueProcessorController));
      CountConsumerEvents = 1;
      StopEvent = new ManualResetEvent (false);
      ProcessorThreads = new List<Thread> (4);
      // Exposed through WaitHandles so the queue's wait also wakes when RequestStop sets this
      // event.
      ControlWaitObjects = new WaitHandle[]{StopEvent};
    }
    /// <summary>
    /// get the wait objection for this class
    /// </summary>
    public WaitHandle[] WaitHandles
    {
      get { return ControlWaitObjects; }
    }
    /// <summary>
    /// called when one of the wait handles has been set
    /// </summary>
    /// <param name="index">event index of the set event</param>
    public void OnNotifyWaitSet(int index)
    {
      try
      {
        // this is called when teh StopEvent is signaled.
        if(index == StopEventIndexInConsumerEvents)
        {
          // The flag lets IsStopSignaled answer without touching the event, and OnPreExit clears
          // it again.
          StopSignaled = true;
        }
        else
        {
          LoggerController.WarnFormat( "QueueProcessorController.OnNotifyWaitSet has been called with index value:{0}", index);
        }
      }
      catch(Exception ex)
      {
        LoggerController.Error ("QueueProcessorController.OnNotifyWaitSet", ex);
      }
    }
    /// <summary>
    /// called by threads to check to see if they should exit
    /// </summary>
    /// <returns>true means to exit</returns>
    protected bool IsStopSignaled()
    {
      bool rbIsStopSignaled = false;
      try
      {
        rbIsStopSignaled = StopSignaled;
        if(!rbIsStopSignaled)
        {
          // A zero timeout only polls the manual-reset event, which stays set after RequestStop
          // until reset.
          rbIsStopSignaled = StopEvent.WaitOne (0);
        }
      }
      catch (Exception ex)
      {
        LoggerController.Error ("QueueProcessorController.IsStopSignaled", ex);
      }

      return rbIsStopSignaled;
    }
    /// <summary>
    /// called from an external source to stop all threads
    /// </summary>
    public void RequestStop()
    {
      StopEvent.Set();
    }
    /// <summary>
    /// starts the processor
    /// </summary>
    /// <returns>true is successfully started</returns>
    public bool StartProcessor()
    {
      bool rbStarted = false;
      try
      {
        // get the initial states of every thread to be created
        List<object> initialStates = new List<object> ();
        // The derived class ends enumeration by returning false, so a state list of N handlers
        // creates N threads, capped at 64.
        for (int i = 0; i < DefaultMaximumRequestHandlers; i++)
        {
          object threadState;
          bool bMoreState = GetThreadInitialStateValue (i, out threadState);
          if (!bMoreState)
          {
            // this means stop
            break;
          }

          initialStates.Add (threadState);
        }

        if (initialStates != null && initialStates.Count > 0)
        {
          // create and start all threads.
          bool bCreated = CreateThreads (initialStates.Count);

          if (bCreated)
          {
            int iThread = 0;
            foreach (object threadState in initialStates)
            {
              Thread createdThread = ProcessorThreads[iThread];
              if (createdThread != null)
              {
                createdThread.Start (threadState);
              }

              ++iThread;
            }
            // Every state was walked, so this is true even when a slot held no thread.
            if (iThread == initialStates.Count)
            {
              rbStarted = true;
            }
          }
          else
          {
            LoggerController.ErrorFormat ("QueueProcessorController.StartProcessor Error Creating this many Threads:{0}"
          , initialStates.Count);
          }
        }
      }
      catch (Exception ex)
      {
        LoggerController.Error ("QueueProcessorController.StartProcessor", ex);
      }

      return rbStarted;
    }
    /// <summary>
    /// overloaded method so it can be changed in inheriting classes
    /// </summary>
    /// <param name="nThreads">the number of threads to create</param>
    /// <returns>true if successfully created</returns>
    protected bool CreateThreads (int nThreads)
    {
      bool rbIsCreated = false;
      try
      {
        for (int i = 0; i < nThreads; i++)
        {
          Thread createThread = new Thread (new ParameterizedThreadStart (OnThreadProc));
          ProcessorThreads.Add (createThread);
        }
        rbIsCreated = true;
      }
      catch (Exception ex)
      {
        LoggerController.Error ("QueueProcessorController.CreateThreads", ex);
      }

      return rbIsCreated;
    }
    /// <summary>
    /// helper to wait for all threads for that period.  This method can be called 
    /// multiple times for a total elapsed time of >= spanWait
    /// </summary>
    /// <param name="spanWait">amount of time to wait for the threads</param>
    /// <returns>the current number of threads still running</returns>
    public int WaitForExit (TimeSpan spanWait)
    {
      int nThreads = 0;
      try
      {
        // Each Join waits in 10 ms slices so the overall spanWait deadline is checked often.
        TimeSpan spanTotalWait = new TimeSpan (0,0, 0,0, 10);

        if (10 > spanWait.TotalMilliseconds)
        {
          // A requested wait under 10 ms is used as the slice itself, for example 5 ms gives a
          // single 5 ms join.
          spanTotalWait = new TimeSpan(spanWait.Days,spanWait.Hours,  spanWait.Minutes, spanWait.Seconds, spanWait.Milliseconds );
        }

        DateTime start = DateTime.Now;

        do
        {
          for (int i = 0; i < ProcessorThreads.Count; i++)
          {
            Thread joinThread = ProcessorThreads[i];

            if (joinThread != null && joinThread.IsAlive)
            {
              // A thread that finished is removed and the index stepped back so the next thread is
              // not skipped.
              if (joinThread.Join (spanTotalWait))
              {
                ++nThreads;
                ProcessorThreads.RemoveAt (i);
                --i;
              }
            }
            else
            {
              // A thread that is not alive is counted and removed so it is not counted again.
              ++nThreads;
              ProcessorThreads.RemoveAt (i);
              --i;
            }

            if (DateTime.Now - start >= spanWait)
            {
              break;
            }
          } // end for

          // The deadline is checked again outside the for loop so the do-while cannot spin past
          // spanWait.
          if (DateTime.Now - start >= spanWait)
          {
            break;
          }

        } while (ProcessorThreads.Count > 0); // end do
      }
      catch(Exception ex)
      {
        LoggerController.Error ("QueueProcessorController.WaitForExit", ex);
      }

      // The count is threads that have exited or were found not alive, despite the returns
      // description.
      return nThreads;
    }
    #endregion
    #region Private Methods
    private void OnThreadProc (object state)
    {
      OnThreadStarted (state);
    }
    #endregion
  }
}
