/*
 * Limits transfers to a byte budget per fixed time slice. Callers report the bytes they send and
 * ask whether any budget remains, and the budget is refilled when a slice ends.
 */
using TELLERA.Components.Synchronization;

using System;

namespace TELLERA.Transfer
{
    public class BandwidthManager
    {
        private TimeSpan m_timeSlice;
        private DateTime m_nextTimeSliceStart;
        private object m_timeSliceLock = new object();
        private long m_transferBytesLimit;
        private long m_transferBytesRemaining;

        public BandwidthManager(TimeSpan timeSlice, long transferBytesLimit)
        {
            m_timeSlice = timeSlice;
            m_nextTimeSliceStart = DateTime.Now + timeSlice;
            m_transferBytesLimit = transferBytesLimit;
            m_transferBytesRemaining = transferBytesLimit;
        }

        public void ReportTransfer(long transferSize)
        {
            // The subtraction is atomic, so concurrent reports are not lost, and the remaining
            // count can go negative within a slice.
            System.Threading.Interlocked.Add(ref m_transferBytesRemaining, -transferSize);
        }

        private void AdvanceTimeSlice()
        {
            lock (m_timeSliceLock)
            {
                //Was another task already advanced the time slice?
                if (DateTime.Now < m_nextTimeSliceStart)
                {
                    // The time is checked again under the lock, so only one caller refills when
                    // several see an expired slice at once.
                    return;   // No need to advance
                }

                //normal advancement
                m_nextTimeSliceStart = m_nextTimeSliceStart + m_timeSlice;
                if (DateTime.Now > m_nextTimeSliceStart)
                {
                    // If more than one slice has passed, the next slice is timed from now: a 1 s
                    // slice due at 10:00:01 and checked at 10:00:03.5 moves to 10:00:04.5, not
                    // 10:00:02.
                    m_nextTimeSliceStart = DateTime.Now + m_timeSlice;
                }
                // The full limit is restored, so any overdraft from the previous slice is not
                // carried over.
                m_transferBytesRemaining = m_transferBytesLimit;
            }
        }

        public bool BandwidthAvailable()
        {
            // A zero or negative limit disables throttling.
            if (m_transferBytesLimit <= 0)
            {
                return true;
            }

            if (DateTime.Now >= m_nextTimeSliceStart)
            {
                AdvanceTimeSlice();
            }

            return m_transferBytesRemaining > 0;
        }
    }
}
