/*
 * Wraps a SqlCe connection so that a pool can hand it out and take it back. Close and cleanup only
 * release the taken mark, and the real connection is closed only by CloseIdleConnection. Releasing
 * stamps UnMarkedTime and clears OmitForCleanup, while CloseIdleConnection sets OmitForCleanup
 * back to true, so the pair records when a connection went idle and whether it has been closed
 * since.
 */
using System;
using System.Threading;
using System.Data.SqlServerCe;

namespace TELLERA.Components.Database
{
    public class PoolOwnedConnection : SqlCeConnectionWrapper
    {
        private bool m_OmitForCleanup = true;
        private bool m_markedtaken;
        internal DateTimeWrapper m_unmarktime;

        public bool OmitForCleanup
        {
            get { return m_OmitForCleanup; }
            set { m_OmitForCleanup = value; }
        }

        public bool IsMarkedTaken
        {
            get { return m_markedtaken; }
        }

        internal DateTimeWrapper UnMarkedTime
        {
            get
            {
                // CompareExchange with null for both values never changes the field; it serves as
                // an atomic, fenced read that pairs with the Interlocked.Exchange in the setter.
                return Interlocked.CompareExchange(ref m_unmarktime, null, null);
            }
            set
            {
                Interlocked.Exchange(ref m_unmarktime, value);
            }
        }
        internal PoolOwnedConnection()
        {
        }

        #region Overrides
        public override void Close()
        {
            MarkAsUnTaken();
        }

        public void CloseIdleConnection()
        {
            lock (this)
            {
                // Runs under the same lock as Mark, so closing cannot interleave with a change to
                // the taken state.
                base.Close();
                OmitForCleanup = true;
            }
        }

        protected override void OnCleanUp()
        {
            MarkAsUnTaken();
        }

        #endregion 
        /// <summary>
        /// Changes state only when the new state differs from the current one, and returns whether
        /// it did. Under the lock, a second MarkTaken on a taken connection returns false, so only
        /// one caller can claim it.
        /// </summary>
        private bool Mark(bool mark)
        {
            var result = false;
            lock (this)
            {
                if (m_markedtaken != mark)
                {
                    m_markedtaken = mark;
                    if (!mark)
                    {
                        OmitForCleanup = false;
                        UnMarkedTime = DateTimeWrapper.Now;
                    }
                    result = true;
                }
            }
            return result;
        }

        public bool MarkTaken()
        {
            return Mark(true);
        }

        public bool MarkAsUnTaken()
        {
            return Mark(false);
        }

        public bool IsConnectionCreated
        {
            get { return (null != Connection); }
        }

        public bool Create(DatabaseSetting setting)
        {
            var result = false;
            DatabaseSetting = setting;
            result = Create();
            return result;
        }

        internal class DateTimeWrapper
        {
            private DateTimeWrapper(DateTime dt)
            {
                m_time = dt;
            }

            public static DateTimeWrapper Empty
            {
                // Each access returns a new instance holding DateTime.MinValue.
                get { return new DateTimeWrapper(DateTime.MinValue); }
            }

            public static DateTimeWrapper Now
            {
                get { return new DateTimeWrapper(DateTime.Now); }
            }

            private DateTime m_time;

            public DateTime Time
            {
                get { return m_time; }
            }
        }
    }
}
