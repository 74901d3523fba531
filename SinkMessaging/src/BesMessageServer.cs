using System;
using System.Collections.Generic;
using System.Threading;

using log4net;

namespace SinkMessaging
{
    /// <summary>
    /// Queues push messages and sends them one at a time on a background thread. Queue and push
    /// sets are guarded by the object's own lock.
    /// </summary>
    public class BesMessageServer
    {
        private readonly RimPushMessageQueue m_pushPins = new RimPushMessageQueue();

        private readonly IBesMessageServerTarget m_target;
        private readonly IBesMessageServerConfig m_config;
        private Thread m_sendRimPushesThread = null;

        private bool m_requestStop = false;

        // Next attributes synchronized by 'this'

        // The pushes we got from the most recent backend update.
        private HashSet<RimPushMessage> m_currentPushes = null;

        // The pushes from the update before the most recent one.
        private HashSet<RimPushMessage> m_priorPushes = null;

        // Track consecutive failures, resetting on any success.  Used to
        // control quiet time.
        private int m_consecutiveFailures = 0;

        // Quiet time in ms.  Doubles with each consecutive failure, reset to
        // base on any successful send.
        private int m_quietTime;

        private static readonly int MAX_QUEUE_SIZE = 1000000;
        private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(BesMessageServer));

        public BesMessageServer(IBesMessageServerConfig config, IBesMessageServerTarget target)
        {
            if (target == null || config == null) {
                throw new NullReferenceException("Target and config are required.");
            }

            m_config = config;
            m_target = target;
            s_logger.Debug("Creating a new BES Message Server.");
        }

        /// <summary>
        /// Can run only once: a second call, or a call after Stop, throws. The sender thread is a
        /// background thread, so it does not keep the process alive.
        /// </summary>
        public void Start()
        {
            lock (this) {
                if (m_sendRimPushesThread != null || m_requestStop) {
                    throw new InvalidOperationException("Already started or request to shut down.");
                }

                s_logger.Debug("Starting the BES Message Server");
                m_sendRimPushesThread = new Thread(SendRimPushesThread);
                m_sendRimPushesThread.IsBackground = true;
                m_sendRimPushesThread.Name = "BES push message generation";
                m_sendRimPushesThread.Start();
            }
        }

        /**
         * Called from another thread.  Stops the target, then stops the
         * publishing thread.
         **/
        public void Stop()
        {
            // The target is stopped before the lock is taken, so an HTTP request in progress is
            // aborted and the sender thread gets back to its loop quickly.
            m_target.Stop();

            lock (this) {
                if (m_requestStop) {
                    return;
                }

                m_requestStop = true;
                s_logger.Debug("Stopping the BES Message Server");

                if (m_sendRimPushesThread != null) {
                    // Interrupt wakes the sender from its quiet-time sleep; the pulse below wakes
                    // it if it waits on an empty queue.
                    m_sendRimPushesThread.Interrupt();
                }

                Monitor.Pulse(this); // In case they're waiting for next backend update.
                m_sendRimPushesThread = null;
            }
        }

        /// <summary>
        /// Monitor locks are reentrant, so this is also called from inside the sender's own lock.
        /// </summary>
        private bool IsRequestStop()
        {
            bool res;
            lock (this) {
                res = m_requestStop;
            }
            return res;
        }

        /// <summary>
        /// Drops every queued push and forgets both update sets, so the next AddPushes marks
        /// nothing as preexisting.
        /// </summary>
        public void ResetState()
        {
            lock (this) {
                m_pushPins.Clear();
                m_currentPushes = null;
                m_priorPushes = null;
            }
        }

        /// <summary>
        /// Each call replaces the current set. A push missing from the latest update is later
        /// dropped from the queue by the sender without being sent. A null or empty array clears
        /// the current set, so every queued push is discarded.
        /// </summary>
        public void AddPushes(RimPushMessage[] allRpms)
        {
            bool anyNew = false;
            int ct = (allRpms == null) ? 0 : allRpms.Length;

            lock (this) {

                // The previous set is kept so a push repeated from the last update can be flagged
                // as preexisting.
                m_priorPushes = m_currentPushes;
                m_currentPushes = null;

                if (ct == 0) {
                    s_logger.Debug("No pushes from backend.");
                    return;
                }

                m_currentPushes = new HashSet<RimPushMessage>();

                if (!m_pushPins.IsEmpty) {
                    s_logger.Info("Queue has pushes from prior backend contact.  ct " + m_pushPins.Count);
                }

                foreach (RimPushMessage msg in allRpms) {
                    if (msg == null) {
                        continue;
                    }

                    // Once the queue holds a million entries, the remaining pushes are left out of
                    // the current set as well, and any copy of them already queued will be
                    // discarded.
                    if (m_pushPins.Count >= MAX_QUEUE_SIZE) {
                        s_logger.Warn("BesMessageServer queue overflow");
                        break;
                    }

                    m_currentPushes.Add(msg);

                    bool isPreexisting = false;
                    if (m_priorPushes != null && m_priorPushes.Contains(msg)) {
                        isPreexisting = true;
                    }

                    OrderedPushMessage op = new OrderedPushMessage(msg, isPreexisting);
                    // Enqueue returns false when an equal entry is already queued; only new
                    // entries wake the sender.
                    bool enqueued = m_pushPins.Enqueue(op);

                    if (enqueued) {
                        anyNew = true;
                    }

                    if (s_logger.IsDebugEnabled) {
                        if (enqueued) {
                            s_logger.Debug("Enqueued:  " + op.ShowInfo(false) + "; new ct " + m_pushPins.Count);
                        } else {
                            s_logger.Debug("Already enqueued:  " + op.ShowInfo(false));
                        }
                    }
                }

                if (anyNew) {
                    Monitor.Pulse(this); // Waking the sender
                }
            }
        }

        // This method sends the queued push messages until a stop is requested.
        private void SendRimPushesThread()
        {
            s_logger.Debug("SendRimPushesThread starting");

            // This loop removes pins that shouldn't be sent (no longer current)
            // and waits when queue is empty.  It breaks out of the wait-loop with
            // an entry in the queue ready to send.  It then attempts to send that
            // message and, if a failure is found, waits before trying to send the
            // next message.
            try {
            while (true) {

                OrderedPushMessage pinMsg;

                lock (this) {
                    if (IsRequestStop()) {
                        break;
                    }

                    // A single wait, not a loop: after waking, the Peek null check below sends the
                    // thread back to the top if the queue is still empty.
                    if (m_pushPins.IsEmpty) {
                        s_logger.Info("Queue empty.");
                        WaitForPulse();
                    }

                    if (IsRequestStop()) {
                        break;
                    }

                    pinMsg = m_pushPins.Peek();

                    // The queue may still be empty; go back to the top of the loop.
                    if (pinMsg == null) {
                        continue;
                    }

                    // Remove messages that are no longer on our list.
                    if (m_currentPushes == null || !m_currentPushes.Contains(pinMsg.PushMsg)) {

                        m_pushPins.Remove(pinMsg);
                        if (s_logger.IsDebugEnabled) {
                            s_logger.Debug("No longer current; thrown out:  " + pinMsg.ShowInfo(false)
                                + "; new ct " + m_pushPins.Count);
                        }

                        continue;
                    }
                } // End of synchronized block

                bool     removeFromQueue = false;
                bool    wait             = false;

                // The queue is non-empty and the message is valid.  Peek at but
                // do not dequeue the message until it's been sent, to avoid emptying
                // the queue due to a server outage.
                BesSupport.eSendBesPushResult result = SendPush(pinMsg);
                switch (result) {

                    // Only a success resets the failure count, so the next quiet time starts again
                    // from the minimum.
                    case BesSupport.eSendBesPushResult.OK :
                        removeFromQueue = true;
                        m_consecutiveFailures = 0;
                        break;

                    // On overflow the push stays queued and is retried after the quiet time.
                    case BesSupport.eSendBesPushResult.BES_QUEUE_OVERFLOW :
                        ++m_consecutiveFailures;
                        wait = true;
                        break;

                    // A failed push is dropped but still starts a quiet time, so a dead server is
                    // not hammered.
                    case BesSupport.eSendBesPushResult.FAILED :
                        ++m_consecutiveFailures;
                        removeFromQueue = true;
                        wait = true;
                        break;
                }

                if (removeFromQueue) {
                    lock (this) {
                        m_pushPins.Remove(pinMsg);
                        if (s_logger.IsDebugEnabled) {
                            s_logger.Debug("Dequeued; New size " + m_pushPins.Count);
                        }
                    }
                }

                if (wait) {
                    DoQuietTime();
                }
            }
            } catch (ThreadInterruptedException) {
                // Only Stop interrupts this thread, and it sets the stop flag first.
            }

            s_logger.Debug("SendRimPushesThread ended.");
        }


        // Caller must own the lock.
        private void WaitForPulse()
        {
            try {
                Monitor.Wait(this);
            } catch (ThreadInterruptedException) {
                // The caller goes back to the top of its loop.
            }
        }

        // On the first quiet cycle we only sleep for the minimum quiet time.
        // With subsequent quiet cycles, the delay continues to double until
        // we reach the max.  Any successful send sets consecutiveFailures back
        // to 0 and results in the quiet time being set back to the min.
        // Not called from the object lock.
        private void DoQuietTime()
        {
            // With a minimum of 3000 and a maximum of 60000, successive failures sleep 3000, 6000,
            // 12000, 24000, 48000, then 60000 ms. The count is bumped before this call, so the
            // first failure sees 1.
            if (m_consecutiveFailures <= 1) {
                m_quietTime = m_config.GetMinQuietTimeMs();
            } else {
                m_quietTime *= 2;
            }

            int maxTime = m_config.GetMaxQuietTimeMs();
            if (m_quietTime > maxTime) {
                m_quietTime = maxTime;
            }

            // The lock is held only while logging the queue size, never during the sleep.
            lock (this) {
                s_logger.Info("Entering quiet time for " + m_quietTime + "ms.  Queue size " + m_pushPins.Count);
            }

            try {
                Thread.Sleep(m_quietTime);
            } catch (ThreadInterruptedException) {
                // Something changed before we finished quiet time.  The next
                // attempt may succeed!
            }

            s_logger.Debug("Waking from quiet time.");
        }


        /// Sends one queued push message to the target and returns the result.
        /// Messages that are not for a BlackBerry are reported as failed.
        private BesSupport.eSendBesPushResult SendPush(OrderedPushMessage pinMsg)
        {
            try {
                RimPushMessage pm = pinMsg.PushMsg;

                if (s_logger.IsDebugEnabled) {
                    s_logger.Debug("Attempting push:  " + pinMsg);
                }

                // Non-BlackBerry pushes and any exception count as FAILED, so the message is
                // dropped and a quiet time follows.
                if (pm.IsBlackberry) {
                    return m_target.SendBesPush(pm);
                } else {
                    s_logger.Debug("Unknown push message; throwing out:  " + pinMsg);
                }

            } catch (Exception e) {
                s_logger.Warn("Exception caught in SendPush " + pinMsg + ":  " + e.Message, e);
            }

            return BesSupport.eSendBesPushResult.FAILED;
        } // End of SendPush
    }
}
