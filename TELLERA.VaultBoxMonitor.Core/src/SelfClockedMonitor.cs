/*
 * Base for monitors that sample on their own timer and cache the result. A subclass calls
 * StartTimer, each tick stores ReadCurrentValue's result and the time, and CurrentValue and
 * LastSample return those cached values without sampling. An exception from a read goes to the
 * server rather than escaping on the timer thread.
 */
using System;
using System.Threading;

namespace TELLERA.VaultBoxMonitor.Core
{
    internal abstract class SelfClockedMonitor : IMonitor
    {
        private readonly String m_name;
        private readonly VaultBoxMonitorServer m_server;
        private bool m_currentValue;
        /// <summary>
        /// MinValue marks a monitor that has never completed a sample.
        /// </summary>
        private DateTime m_lastSample = DateTime.MinValue;
        private Timer m_timer;

        protected abstract bool ReadCurrentValue();

        protected SelfClockedMonitor(String name, VaultBoxMonitorServer server)
        {
            m_name = name;
            m_server = server;
        }
        /// <summary>
        /// Nothing is sampled until a subclass calls this.
        /// </summary>
        protected void StartTimer(int initialDelaySec, int periodSec)
        {
            m_timer = new Timer(TimerCallback, null, TimeSpan.FromSeconds(initialDelaySec), TimeSpan.FromSeconds(periodSec));
        }

        private void TimerCallback(Object context)
        {
            try
            {
                // If the read throws, the previous value and timestamp are kept.
                m_currentValue = ReadCurrentValue();
                m_lastSample = DateTime.Now;
            }
            catch (Exception ex)
            {
                m_server.ReportUnhandledException("Unhandled exception in " + m_name + " monitor", ex);
            }
        }

        public DateTime LastSample
        {
            get
            {
                return m_lastSample;
            }
        }

        public bool CurrentValue
        {
            get
            {
                return m_currentValue;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public virtual void Dispose()
        {
            // Disposing stops future ticks, but a callback already running may still finish.
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
        }
    }
}
