/*
 * Base for monitors sampled on demand. Each read of CurrentValue calls the subclass's
 * ReadCurrentValue synchronously and then records the time.
 */
using System;

namespace TELLERA.VaultBoxMonitor.Core
{
    internal abstract class SampledMonitor : IMonitor
    {
        protected SampledMonitor(String name)
        {
            this.m_name = name;
        }

        public bool CurrentValue
        {
            get
            {
                bool b = ReadCurrentValue();
                // The stamp comes after the read. A false result still updates it, while an
                // exception skips it, and before the first read it stays at DateTime's default.
                m_lastSample = DateTime.Now;
                return b;
            }
        }

        public DateTime LastSample
        {
            get
            {
                return m_lastSample;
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
            // Base does nothing
        }

        protected abstract bool ReadCurrentValue();

        private readonly String m_name;
        private DateTime m_lastSample;
    }
}
