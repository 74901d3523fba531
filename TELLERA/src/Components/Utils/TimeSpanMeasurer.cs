using System;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Used to measure framing time spans using the "Using()" keyword.
    /// For example:
    /// 
    ///     using (new TimeSpanMeasurer(m_callTime))
    ///     {
    ///         // code that you would like to measure
    ///     }
    /// 
    /// </summary>
    public class TimeSpanMeasurer : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Gets or sets the start time of this tracker.
        /// </summary>
        DateTime StartTime { get; set; }
        /// <summary>
        /// Gets or sets the time span that we can add the local timespan to upon disposal of this class
        /// </summary>
        MutableTimeSpan TimeSpan { get; set; }

        bool Disposed { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Intializes a newly created instance of this class with a given start time.
        /// </summary>
        /// <param name="startTime">The time at which the tracker bagan.</param>
        public TimeSpanMeasurer(MutableTimeSpan span, DateTime startTime)
        {
            TimeSpan = span;
            StartTime = startTime;
        }

        /// <summary>
        /// Initializes a newly created instance of this class using the current system time.
        /// </summary>
        public TimeSpanMeasurer(MutableTimeSpan span) : this(span, DateTime.Now) { }

        #endregion

        #region Private Members

        void Calculate()
        {
            // The elapsed wall-clock time is added to the shared span; a change to the clock
            // meanwhile can skew or even negate it.
            TimeSpan.Add(DateTime.Now - StartTime);
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Reachable only through IDisposable, as a using block does. Each call adds the time
        /// again, since Disposed is set but never checked.
        /// </summary>
        void IDisposable.Dispose()
        {
            Calculate();
            Disposed = true;
        }

        #endregion
    }

    /// <summary>
    /// A mutable wrapper class for the TimeSpan*
    /// </summary>
    public class MutableTimeSpan
    {
        /// <summary>
        /// Initializes a new time span wrapper class instance with a default (empty) timespan object
        /// </summary>
        public MutableTimeSpan()
        {
            Span = new TimeSpan();
        }

        /// <summary>
        /// Our true time span object
        /// </summary>
        public TimeSpan Span { get; private set; }

        /// <summary>
        /// Adds a given timespan value to ourself
        /// </summary>
        public TimeSpan Add(TimeSpan span)
        {
            // TimeSpan is immutable, so the sum is stored back; it throws OverflowException past
            // TimeSpan.MaxValue.
            Span = Span.Add(span);
            return Span;
        }

        /// <summary>
        /// Returns the internal timespan millisecond value
        /// </summary>
        public int Milliseconds
        {
            // This is only the 0 to 999 millisecond part, not the total: 1.5 seconds gives 500.
            get { return Span.Milliseconds; }
        }        
    }
}
