namespace TELLERA.Components
{
    using System;

    /// <summary>
    /// Schedule abstraction.  Any class the can determine scheduling information can inherit from this interface.
    /// </summary>
    public interface ISchedule
    {
        /// <summary>
        /// This is a schedule contract only; each implementation defines how IsScheduled and the
        /// two times relate.
        /// </summary>
        ISchedule clone();
        bool IsScheduled { get; }
        DateTime GetNextTransition();
        DateTime GetCurrentRunStopTime();
    }
}
