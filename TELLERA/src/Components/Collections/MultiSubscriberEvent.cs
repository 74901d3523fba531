/*
 * Provides a manual-reset signal shared by a counted set of subscribers: producers call Set, and
 * each subscriber calls Wait, which blocks on that signal together with any extra handles the
 * consumer supplies. Wait builds one handle array with the consumer's handles first and the shared
 * event last, then maps the index WaitAny returns to a result. A wake on the shared event is
 * counted by ResetWaitObject, which resets the event only once as many wakes have been counted as
 * there are subscribers, so each subscriber gets to see the signal. Increment and Decrement
 * maintain that count.
 */
using System;
using System.Threading;

namespace TELLERA.Components.Collections
{
    public class MultiSubscriberEvent : IDisposable
    {
        /// <summary>
        /// Number of wakes needed before the shared event is reset; changed atomically by Increment
        /// and Decrement.
        /// </summary>
        private long m_SubscriberCount;
        /// <summary>
        /// Wakes counted since the last reset; set back to zero each time the event is reset.
        /// </summary>
        private long m_SubscribersCountNotified;
        private bool Disposed { get; set; }
        private ManualResetEvent Event { get; set; }
        public void Set() { Event.Set(); }

        public MultiSubscriberEvent(int count)
            : this()
        {
            Event = new ManualResetEvent(false);
            m_SubscriberCount = count;
        }

        public MultiSubscriberEvent()
        {
            Event = new ManualResetEvent(false);
        }

        public enum WaitOnMultipleEvent
        {
            Timeout = 0,
            ConsumerEvents = 1,
            MoreDataAvailableEvent = 2,
        }

        public MultiSubscriberEvent.WaitOnMultipleEvent Wait(IConsumerWaitHandles ExtraWaitObjects, TimeSpan span)
        {
            MultiSubscriberEvent.WaitOnMultipleEvent retVal = WaitOnMultipleEvent.Timeout;

            // Consumer handles take the low indexes and the shared event the last one, so an index
            // below the consumer array's length names a consumer handle; WaitAny reports the
            // lowest signalled index, so a consumer handle wins when both are set.
            int callResult = WaitOn((ExtraWaitObjects != null) ? ExtraWaitObjects.WaitHandles : null, span);
            if ((callResult >= 0) && (callResult != WaitHandle.WaitTimeout))
            {
                retVal = MultiSubscriberEvent.WaitOnMultipleEvent.MoreDataAvailableEvent;
                if ((ExtraWaitObjects != null) && (ExtraWaitObjects.WaitHandles != null) && (ExtraWaitObjects.WaitHandles.Length > 0) && (ExtraWaitObjects.WaitHandles.Length > callResult))
                {
                    // A consumer wake is passed back to the consumer by its index and does not
                    // count toward resetting the shared event.
                    retVal = MultiSubscriberEvent.WaitOnMultipleEvent.ConsumerEvents;
                    ExtraWaitObjects.OnNotifyWaitSet(callResult);
                }
                // Only a wake on the shared event counts toward the reset; a timeout leaves the
                // count unchanged.
                if (MultiSubscriberEvent.WaitOnMultipleEvent.MoreDataAvailableEvent == retVal)
                {
                    ResetWaitObject();
                }
            }
            return retVal;
        }
        private int WaitOn(WaitHandle[] handles, TimeSpan span)
        {
            int size = 0;
            if (handles != null && handles.Length > 0)
            {
                size = handles.Length;
            }

            // One extra slot holds the shared event; WaitHandle.WaitAny accepts at most 64
            // handles, so a consumer can add at most 63.
            int waitArraySize = 1 + size;
            WaitHandle[] waitOnHandles = new WaitHandle[waitArraySize];
            for (int Iter = 0; Iter < size; Iter++)
            {
                waitOnHandles[Iter] = handles[Iter];
            }
            waitOnHandles[waitArraySize - 1] = Event;
            return WaitForOneOrMore(waitOnHandles, span);
        }
        private int WaitForOneOrMore(WaitHandle[] handles, TimeSpan span)
        {
            int retVal = WaitHandle.WaitTimeout;
            retVal = WaitHandle.WaitAny(handles, span);

            return retVal;
        }
        public void ResetWaitObject()
        {
            // Example: with two subscribers the first wake makes the tally 1 and leaves the event
            // set, and the second makes it 2 and resets it; with zero subscribers the first wake
            // resets at once.
            long callCount = Interlocked.Increment(ref m_SubscribersCountNotified);
            if (callCount >= GetSubscriberCount())
            {
                Event.Reset();
                // Zeroing after Reset makes the next round of wakes count from 0 again.
                Interlocked.Exchange(ref m_SubscribersCountNotified, 0);
            }

        }
        public void Increment()
        {
            Interlocked.Increment(ref m_SubscriberCount);
        }
        public void Decrement()
        {
            Interlocked.Decrement(ref m_SubscriberCount);
        }
        public long GetSubscriberCount()
        {
            return Interlocked.Read(ref m_SubscriberCount);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Repeat calls return early; the finalizer path passes false and leaves the event
            // alone, since managed objects may already have been finalized.
            if (Disposed)
            {
                return;
            }

            if (isDisposing)
            {
                if (Event != null)
                {
                    Event.Close();
                    Event = null;
                }
            }
            Disposed = true;
        }
        ~MultiSubscriberEvent()
        {
            Dispose(false);
        }
    }
}
