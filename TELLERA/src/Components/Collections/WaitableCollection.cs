/*
 * Wraps a MultiSubscriberEvent that starts with zero subscribers so that a collection can signal
 * item arrivals to waiting consumers. Producers call NotifyOfItemArrival, while consumers register
 * with AssociateSubscriber and then block in WaitForItems. The subscriber count decides how many
 * consumer wakes happen before the signal is reset.
 */
using System;

namespace TELLERA.Components.Collections
{
    public class WaitableCollection : IDisposable
    {
        private bool _disposed;
        private MultiSubscriberEvent Event { get; set; }

        public WaitableCollection()
        {
            Event = new MultiSubscriberEvent(0);
        }

        public MultiSubscriberEvent.WaitOnMultipleEvent WaitForItems(IConsumerWaitHandles ExtraWaitObjects)
        {
            // A TimeSpan of -1 milliseconds is the value WaitHandle.WaitAny treats as an infinite
            // wait.
            return WaitForItems(ExtraWaitObjects, new TimeSpan(0, 0, 0, 0, -1));
        }

        public MultiSubscriberEvent.WaitOnMultipleEvent WaitForItems(IConsumerWaitHandles ExtraWaitObjects, TimeSpan span)
        {
            return Event.Wait(ExtraWaitObjects, span);
        }

        public void NotifyOfItemArrival()
        {
            Event.Set();
        }

        /// <summary>
        /// Until a subscriber is associated the count is zero, so the first wake on the signal
        /// resets it.
        /// </summary>
        public void AssociateSubscriber()
        {
            Event.Increment();
        }

        public void DisAssociateSubscriber()
        {
            Event.Decrement();
        }

        private void DestroyEvent()
        {
            if (Event != null)
            {
                Event.Dispose();
                Event = null;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_disposed )
            {
                return;
            }

            if (isDisposing)
            {
                DestroyEvent();
            }

            _disposed = true;
        }

        ~WaitableCollection()
        {
            Dispose(false);
        }
    }
}
