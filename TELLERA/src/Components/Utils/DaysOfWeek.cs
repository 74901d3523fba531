namespace TELLERA.Components.Utils
{
    using System;

    /// <summary>
    /// Enumaration of valid days of the week for backup and synchronization operations.
    /// </summary>
    [Flags]
    public enum DaysOfWeek
    {
        /// <summary>
        /// Specifies no days of the week.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies the day of Sunday.
        /// </summary>
        Sunday = 1 << 0,

        /// <summary>
        /// Specifies the day of Monday.
        /// </summary>
        Monday = 1 << 1,

        /// <summary>
        /// Specifies the day of Tuesday.
        /// </summary>
        Tuesday = 1 << 2,

        /// <summary>
        /// Specifies the day of Wednesday.
        /// </summary>
        Wednesday = 1 << 3,
        
        /// <summary>
        /// Specifies the day of Thursday.
        /// </summary>
        Thursday = 1 << 4,

        /// <summary>
        /// Specifies the day of Friday.
        /// </summary>
        Friday = 1 << 5,

        /// <summary>
        /// Specifies the day of Saturday.
        /// </summary>
        Saturday = 1 << 6,

        //  Convenience combination of weekdays
        WeekDays = Monday | Tuesday | Wednesday | Thursday | Friday,

        //  Convenience combination of week ends
        WeekEnds = Sunday | Saturday,

        /// <summary>
        /// Specifies the all days of the week.
        /// </summary>
        AllDays = WeekDays | WeekEnds,
    }
}
