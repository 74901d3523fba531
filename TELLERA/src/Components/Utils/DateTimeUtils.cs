using System;

namespace TELLERA.Components.Utils
{
    public static class DateTimeUtils
    {
        public const int HoursPerDay = 24;
        public const int MinutesPerHour = 60;
        public const int DaysPerWeek = 7;
        public const int MonthsPerYear = 12;

        /// <summary>
        /// Determines whether the specified year is leap year
        /// </summary>
        /// <param name="year">The year to check</param>
        /// <returns>True if leap year, false otherwise.</returns>
        public static bool IsLeapYear(int year)
        {
            // December 31 is day 366 only in a leap year. The year must be 1 to 9999, or the
            // DateTime constructor throws.
            DateTime date = new DateTime(year, MonthsPerYear, 31);
            return (date.DayOfYear == 366);
        }

        /// <summary>
        /// Converts day count to minutes
        /// </summary>
        /// <param name="dayCount">Day count</param>
        /// <returns>Minutes represented by day count</returns>
        public static int DaysToMinutes(int dayCount)
        {
            // checked makes overflow throw OverflowException instead of wrapping. For example, 2
            // days = 2880 minutes, and anything above 1,491,308 days throws.
            return checked(dayCount * HoursPerDay * MinutesPerHour);
        }

        /// <summary>
        /// Converts weeks to minutes
        /// </summary>
        /// <param name="weekCount">Week count</param>
        /// <returns>Minutes represented by week count</returns>
        public static int WeeksToMinutes(int weekCount)
        {
            // One week = 7 × 24 × 60 = 10080 minutes.
            return checked(weekCount * DaysPerWeek * HoursPerDay * MinutesPerHour);
        }

        /// <summary>
        /// Converts years to months
        /// </summary>
        /// <param name="yearCount">Year count</param>
        /// <returns>Month represented by year count</returns>
        public static int YearsToMonths(int yearCount)
        {
            return checked(yearCount * MonthsPerYear);
        }

        /// <summary>
        /// Gets a dateTime in a given month of a year
        /// </summary>
        /// <param name="date">The date to inherit month/year/time information from</param>
        /// <param name="newDay">New day to use for the DateTime.</param>
        /// <returns>A new DateTime with the given day</returns>
        public static DateTime CreateDateTime(DateTime date, int newDay)
        {
            // newDay must exist in that month, or the constructor throws. Kind is carried over.
            return new DateTime(date.Year, date.Month, newDay, date.Hour, date.Minute, date.Second, date.Millisecond, date.Kind);
        }

        public static int FindDayOfMonth(int year, int month, DayOfWeek day, int recurrence)
        {       
            // recurrence 1 means the first such weekday. For example, if the first Monday is the
            // 3rd, recurrence 3 gives 3 + 14 = 17. Recurrence 5 gives 31, which in a 30-day month
            // is stepped back one week to 24.
            int newDay = checked(FindFirstDayOfWeekInMonth(year, month, day) + (recurrence - 1) * DaysPerWeek);
            if (newDay > DateTime.DaysInMonth(year, month))
                newDay = checked(newDay - DaysPerWeek);
            return newDay;
        }

        private static int FindFirstDayOfWeekInMonth(int year, int month, DayOfWeek day)
        {
            int firstDay;
            DateTime date = GetFirstDayOfMonth(year, month);

            // The loop checks days 1 to 6. If none of them matches, it ends with firstDay = 7, and
            // day 7 must then be the requested weekday.
            for (firstDay=date.Day; firstDay < DaysPerWeek; firstDay++)
            {
                if (date.DayOfWeek == day)
                    break;
                date = date.AddDays(1);
            }

            return firstDay;
        }

        private static DateTime GetFirstDayOfMonth(int year, int month)
        {
            return new DateTime(year, month, 1);
        }

        public static DateTime TruncateMilliseconds(this DateTime dateTime)
        {
            // Drops milliseconds and smaller parts. The result's Kind is Unspecified whatever the
            // input's Kind was.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }
    }
}
