using System;
using System.Collections;
using System.Threading;

using Timer = System.Timers.Timer;

using log4net;

namespace TELLERA.Components.Utils
{
	/// <summary>
	/// This class represents a task with a schedule. 
	/// </summary>
	public class ScheduleBasedTimer
	{
		private static readonly ILog s_logger = LogManager.GetLogger(typeof(ScheduleBasedTimer));
		private static readonly long CLOCK_CHANGE_WAKEUP_INTERVAL = 1000;
		/// <summary>
		/// Interval used when the computed wait is too long for the timer; the tick handler then
		/// wakes early and waits again for the remainder.
		/// </summary>
		private static readonly int SAFE_INTERVAL = 0x70000000;  // use this if the actual value is too big for the timer

		private static IList s_activeTimers = new ArrayList(10);
		private static Timer s_clockChangeTimer;
		private static DateTime s_lastClockTickWakeupTime = DateTime.MinValue;

		static ScheduleBasedTimer()
		{
			s_clockChangeTimer = new Timer(CLOCK_CHANGE_WAKEUP_INTERVAL);
			s_clockChangeTimer.AutoReset = false;
			s_clockChangeTimer.Elapsed += new System.Timers.ElapsedEventHandler(ClockChangeTimer_Tick);
		}

		private static void ClockChangeTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
		{
			// check to see if the clock changed since our last tick
			if (s_lastClockTickWakeupTime != DateTime.MinValue)
			{
				// Negative when the clock ran forward, positive when it was set back; only the
				// absolute size matters, so either direction triggers rescheduling.
				TimeSpan delta = s_lastClockTickWakeupTime - DateTime.Now;
				// A tick is due every 1000 ms, so a gap of more than 2000 ms either way is treated
				// as a clock change rather than scheduling jitter.
				if (Math.Abs(delta.TotalMilliseconds) > (2 * CLOCK_CHANGE_WAKEUP_INTERVAL))
				{
					DateTime lastClockTick = new DateTime(s_lastClockTickWakeupTime.Ticks);
					DateTime nextClockTick = lastClockTick.AddMilliseconds(CLOCK_CHANGE_WAKEUP_INTERVAL);
					s_logger.Info(String.Format("Time change detected: "
						+ "Last wokeup at {0}, expected to wakeup at {1}, but it is now {2}.", 
						s_lastClockTickWakeupTime, nextClockTick, DateTime.Now));

					// Held while walking the list so timers cannot be added or removed
					// mid-iteration; each timer then takes its own lock in OnClockChanged.
					lock (typeof(ScheduleBasedTimer))
					{
						foreach (ScheduleBasedTimer timer in s_activeTimers)
						{
							timer.OnClockChanged();
						}
					}
				}
			}

			// The watcher is one-shot and restarts itself here, so it goes quiet once the last
			// timer has been removed.
			lock (typeof(ScheduleBasedTimer))
			{
				s_lastClockTickWakeupTime = DateTime.Now;
				if (s_activeTimers.Count > 0)
				{
					s_clockChangeTimer.Start();
				}
				else if (s_logger.IsDebugEnabled)
				{
					s_logger.Debug("ClickChangeTimer_Tick: Not restarting timer because there are no active timers.");
				}
			}
		}

		private static void addActiveTimer(ScheduleBasedTimer timer)
		{
			lock (typeof(ScheduleBasedTimer))
			{
				// The watcher only runs while at least one timer is registered, so the first
				// registration starts it.
				if (s_activeTimers.Count == 0)
				{
					s_clockChangeTimer.Start();
				}

				if (!s_activeTimers.Contains(timer))
				{
					s_activeTimers.Add(timer);
				}
			}
		}

		private static void removeDisabledTimer(ScheduleBasedTimer timer)
		{
			lock (typeof(ScheduleBasedTimer))
			{
				s_activeTimers.Remove(timer);
				if (s_activeTimers.Count == 0)
				{
					s_clockChangeTimer.Stop();
				}
			}
		}

		private string m_name;
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Event handler delegate for the scheduled event. Consumers of this class
		/// can provide pass an event handler when constructing the object that will
		/// be called back when the schedule's timer goes off.
		/// </summary>
		public delegate void ScheduledEventHandler(ScheduleBasedTimer sender);


		// The ScheduledEventHandler that will be called in the wakeup thread routine
		private ScheduledEventHandler m_handler;

		// object representing the schedule for this thread
		private ISchedule m_schedule;
		public ISchedule Schedule
		{
			get { return m_schedule; }
			set
			{
				// The schedule is cloned so later changes to the caller's object cannot shift this
				// timer without going through this setter.
				lock (this)
				{
					m_schedule = value.clone();
					if (m_isStarted)
					{
						// recompute the nextScheduledRun
						ScheduleNextRun();
					}
				}
			}
		}


		private Timer m_taskTimer;
		private bool m_isRunning;

		private bool m_isClosed;
		private bool m_isStarted;

		/// <summary>
		/// This DateTime value corresponds to the cached result of Schedule.NextScheduledRun.
		/// It's purpose is to handle the case of when someone changes the local clock, we need
		/// to recompute the next scheduled run time to account for schedules not aligned on day 
		/// boundaries (e.g. every 90 minutes).
		/// </summary>
		private DateTime m_cachedNextScheduledRun = DateTime.MinValue;

		/// <summary>
		/// Creates a new instance of ScheduleBasedTimer.
		/// </summary>
		/// <param name="sched"></param>
		public ScheduleBasedTimer(string name, ScheduledEventHandler handler, ISchedule sched)
		{
			if (name == null)
			{
				throw new ApplicationException("name is null");
			}

			if (handler == null)
			{
				throw new ApplicationException("handler is null");
			}

			if (sched == null)
			{
				throw new ApplicationException("sched is null");
			}

			m_name = name;

			m_handler = handler;
			m_schedule = sched.clone();

			m_taskTimer = new Timer();
			m_taskTimer.AutoReset = false;			// don't automatically restart on elapsed time
			m_taskTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.TaskTimer_Tick);

			// Registration happens at construction, not at Start, so a timer that is never closed
			// keeps the clock watcher running.
			addActiveTimer(this);
		}

		/// <summary>
		/// Starts the scheduled timer. Events will not be fired
		/// until Start is called.
		/// </summary>
		public void Start()
		{
			lock (this)
			{
				if (m_isClosed)
				{
					throw new ApplicationException("Timer has already been closed.");
				}

				if (!m_isStarted)
				{
					m_isStarted = true;
					ScheduleNextRun();
				}
			}
		}





		/// <summary>
		/// Stops the scheduled timer. 
		/// </summary>
		public void Stop()
		{
			lock (this)
			{
				if (m_isClosed)
				{
					throw new ApplicationException("Timer has already been closed.");
				}

				if (m_isStarted)
				{
					s_logger.Info("Stopped timer " + m_name + ".");
					m_isStarted = false;
					m_taskTimer.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Closes this ScheduledTimer. A ScheduledTimer object cannot be
		/// used after it has been closed. 
		/// </summary>
		public void Close()
		{
			lock (this)
			{
				// Stop throws once the timer is closed, so a second Close call throws instead of
				// doing nothing.
				Stop();
				m_isClosed = true;
			}
			removeDisabledTimer(this);
		}

		/// <summary>
		/// This method is called when we've detected the clock has changed to
		/// re-compute our scheduling information
		/// </summary>
		private void OnClockChanged()
		{
			lock (this)
			{
				if (m_isStarted)
				{
					if (m_isRunning)
					{
						s_logger.Info(String.Format("Timer {0} ignoring rescheduling request because it is currently running.", m_name));
					}
					else
					{
						// restart the timer to the next wakeup
						if (m_cachedNextScheduledRun < DateTime.Now)
						{
							// We TickTime has already happened, so set a timer to go off immediately
							m_taskTimer.Stop();
							m_taskTimer.Interval = 1;
							m_taskTimer.Start();
						}
						else
						{
							ScheduleNextRun();
						}

					}

				}

			}
		}

		// schedule the next run of the wakeup routine
		private void ScheduleNextRun()
		{
			// Every path through this method leaves at most one wakeup pending, because any
			// earlier one is cancelled first.
			if (m_taskTimer.Enabled)
			{
				m_taskTimer.Enabled = false;
			}

			if (m_schedule.IsScheduled)
			{
				m_cachedNextScheduledRun = m_schedule.GetNextTransition();

				TimeSpan interval = m_cachedNextScheduledRun - DateTime.Now;
				try
				{
					// The wait is at least 1 ms, so a transition that is already past fires almost
					// at once; for example 3.5 h gives 12600000 ms.
					m_taskTimer.Interval = Math.Max(1, interval.TotalMilliseconds);
					s_logger.Info(String.Format("Timer {0} scheduled to wake up in {1}" +
						" at {2}.", m_name, interval, m_cachedNextScheduledRun));
					m_taskTimer.Enabled = true;
				}
				catch (ArgumentOutOfRangeException e)
				{
					s_logger.Info(e);
					s_logger.Info(String.Format("Timer {0} would not accept interval of {1} ms."
						+ " Scheduling for {2} ms instead.", m_name, 
						interval.TotalMilliseconds, SAFE_INTERVAL));
					m_taskTimer.Interval = SAFE_INTERVAL;
					m_taskTimer.Enabled = true;

				}
			}
			else
			{
				s_logger.Info(String.Format("Timer {0} disabled.", m_name));
				m_cachedNextScheduledRun = DateTime.MinValue;	// no schedule
				// timer already disabled
			}
		}

		/// <summary>
		/// This method is called when the timer task has elapsed
		/// </summary>
		private void TaskTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
		{
			lock (this)
			{
				if ( ! Schedule.IsScheduled )
				{
					s_logger.Error(
						String.Format("Timer {0} woke up, but it's not scheduled, ignoring.", m_name));
					return;
				}

				if (m_isRunning)
				{
					// don't need to do anything...or schedule next wakeup, since our thread
					// isn't done.  The thread will handle scheduling the next wakeup time.
					s_logger.Info(String.Format("Timer {0} ignoring wakeup because task is already running.", m_name));
					return;
				}
				
				// An early wakeup after the clock was set back, or after SAFE_INTERVAL capped the
				// wait, recomputes the remaining time against the cached run time.
				if (DateTime.Now < m_cachedNextScheduledRun)
				{
					// it's not time to run, due to clock change. Re-evaluate.
					s_logger.Info(String.Format("Timer {0} woke up at {1} before scheduled time {2}, rescheduling",
						m_name, DateTime.Now, m_cachedNextScheduledRun));
					TimeSpan interval = m_cachedNextScheduledRun - DateTime.Now;
					m_taskTimer.Stop();
					try
					{
						m_taskTimer.Interval = Math.Max(1, interval.TotalMilliseconds);
						m_taskTimer.Start();
					}
					catch (ArgumentOutOfRangeException ex)
					{
						s_logger.Info(ex);
						s_logger.Info(String.Format("Timer {0} would not accept interval of {1} ms."
							+ " Scheduling for {2} ms instead.", m_name, 
							interval.TotalMilliseconds, SAFE_INTERVAL));
						m_taskTimer.Interval = SAFE_INTERVAL;
						m_taskTimer.Start();		// try again
					}
					return;
				}


				// Set inside the lock so overlapping wakeups and clock-change reschedules skip
				// rather than run the handler twice.
				m_isRunning = true;
				s_logger.Info(
					String.Format("Timer {0} woke up at {1} [scheduled for {2}]", m_name, DateTime.Now, m_cachedNextScheduledRun));
			}

			try
			{
				// call the callback function...we do this outside the lock.
				m_handler(this);
			}
			catch (Exception ex)
			{
				s_logger.Warn(String.Format("Exception in wakeup for timer {0}", m_name), ex);
			}
			finally
			{
				// Always clears the running flag, even when the handler throws, so later wakeups
				// are not skipped forever.
				lock (this)
				{
					// done running, so mark, and schedule the next wakeup time
					m_isRunning = false;
					if (m_isStarted)
					{
						// The next run is computed after the handler finishes, so runs never
						// overlap and a slow handler delays later ones.
						ScheduleNextRun();
					}
				}
			}

		}
	}

}
