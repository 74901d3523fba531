/*
 * Holds a serializable recurring schedule (daily, weekly on a weekday, or monthly on a day of the
 * month) at a start hour plus an offset in seconds. It turns that schedule into the next run time,
 * a readable phrase, and equality and hash values. GetNextTransition reads the clock and anchors
 * the start on today, moves it to the target weekday or day of the month, then rolls it one period
 * forward if that moment has already passed. Copies are made field by field through the copy
 * constructor, clone or CopyTo. AddOneHourToStartTime shifts the start while keeping Day inside
 * its period's range.
 */
using System;
using System.Text;
using TELLERA.Components;
using TaskPeriod = TELLERA.Components.Synchronization.Period;

namespace TELLERA.SyncManager.Core  {

    [Serializable]
    public class ScheduleData : ISchedule
    {
        private TaskPeriod m_period;
        /// <summary>
        /// Hour of day from 0 to 23 for the start; new instances start at 4.
        /// </summary>
        private int m_startHour = 4;

        /// <summary>
        /// Seconds added to the start hour, since GetNextTransition passes this value to
        /// AddSeconds.
        /// </summary>
        private int m_startOffset;
        /// <summary>
        /// For WEEKS this is a weekday number compared with DayOfWeek, where 0 is Sunday; for
        /// MONTHS it is a day of the month; DAYS ignores it.
        /// </summary>
        private int m_day;
        /// <summary>
        /// When false, GetNextTransition returns DateTime.MinValue, ToString says Not scheduled,
        /// and Equals ignores the other fields.
        /// </summary>
        private bool m_isScheduled;

        public ScheduleData()
        {
        }

        public ScheduleData(ScheduleData copyFrom)
        {
            m_day = copyFrom.m_day;
            m_isScheduled = copyFrom.m_isScheduled;
            m_period = copyFrom.m_period;
            m_startHour = copyFrom.m_startHour;
            m_startOffset = copyFrom.m_startOffset;
        }


        /// <summary>
        /// Returns an independent copy through the copy constructor, so changing the copy does not
        /// touch this instance.
        /// </summary>
        public ISchedule clone()
        {
            return new ScheduleData(this);
        }

        public TaskPeriod Period
        {
            get
            {
                return m_period;
            }
            set
            {
                m_period = value;
            }
        }

        public int StartHour
        {
            get
            {
                return m_startHour;
            }
            set
            {
                m_startHour = value;
            }
        }

        public int StartOffset
        {
            get
            {
                return m_startOffset;
            }
            set
            {
                m_startOffset = value;
            }
        }

        public int Day
        {
            get
            {
                return m_day;
            }
            set
            {
                m_day = value;
            }
        }

        public bool IsScheduled
        {
            get
            {
                return m_isScheduled;
            }
            set
            {
                m_isScheduled = value;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when unscheduled or for a period outside the three handled
        /// cases; otherwise it returns the next local start at or after now, and an exact match
        /// with now is not advanced.
        /// </summary>
        public DateTime GetNextTransition()
        {
            if (IsScheduled == false)
            {
                return DateTime.MinValue;
            }
            DateTime now = DateTime.Now;

            DateTime nextTransition;
            switch (m_period)
            {
                case TaskPeriod.DAYS:
                    // Anchors on today at the start hour, keeping the clock's Kind, then adds the
                    // offset; with hour 4 and offset 1800 this gives 04:30, and at 10:00 that time
                    // has passed, so the result is 04:30 tomorrow.
                    nextTransition = new DateTime(now.Year, now.Month, now.Day, m_startHour, 0, 0, 0, now.Kind);
                    nextTransition = nextTransition.AddSeconds(StartOffset);
                    if (now > nextTransition)
                    {
                        // behind schedule, schedule for tomorrow
                        nextTransition = nextTransition.AddDays(1);
                    }
                    break;

                case TaskPeriod.WEEKS:
                    nextTransition = new DateTime(now.Year, now.Month, now.Day, m_startHour, 0, 0, 0, now.Kind);
                    nextTransition = nextTransition.AddSeconds(StartOffset);
                    // This can be negative: Day 1 (Monday) on a Wednesday gives -2, which lands on
                    // this week's Monday; that day has passed, so the next step adds 7 to reach
                    // next Monday.
                    int daysUntilNext = m_day - (int)now.DayOfWeek; // number of days we need to move by to get to the day we are supposed to be scheduled on
                    nextTransition = nextTransition.AddDays(daysUntilNext);
                    if (now > nextTransition)
                    {
                        // behind schedule, wait until next week
                        nextTransition = nextTransition.AddDays(7);
                    }
                    break;

                case TaskPeriod.MONTHS:
                    // Day must exist in the current month, or the DateTime constructor throws;
                    // AddOneHourToStartTime keeps Day at 28 or below when it moves it.
                    nextTransition = new DateTime(now.Year, now.Month, m_day, m_startHour, 0, 0, 0, now.Kind);
                    nextTransition = nextTransition.AddSeconds(StartOffset);
                    if (now > nextTransition)
                    {
                        // Moves to the same day next month; AddMonths would clamp to the last day
                        // if the next month were shorter.
                        nextTransition = nextTransition.AddMonths(1);
                    }
                    break;


                default:
                    nextTransition = DateTime.MinValue;
                    break;
            }

            return nextTransition;
        }

        /// <summary>
        /// Used only by ToString for monthly schedules.
        /// </summary>
        private string getSuffix(int i)
        {
            switch (i)
            {
                case 1:
                case 21:
                    return "st";
                case 2:
                case 22:
                    return "nd";
                case 3:
                case 23:
                    return "rd";
                default:
                    return "th";
            }
        }

        /// <summary>
        /// Writes an hour from 0 to 23 in 12-hour form: 0 is midnight, 12 is noon, 9 is 9 AM and 15
        /// is 3 PM.
        /// </summary>
        private void formatHour(StringBuilder sb, int startTime)
        {
            if (startTime == 0)
            {
                sb.Append("midnight");
                return;
            }

            if (startTime == 12)
            {
                sb.Append("noon");
                return;
            }

            if (startTime < 12)
            {
                sb.Append(startTime).Append(" AM");
                return;
            }

            sb.Append(startTime - 12).Append(" PM");
        }

        public override string ToString()
        {
            if (IsScheduled)
            {
                StringBuilder sb = new StringBuilder(30);
                switch (Period)
                {
                    case TaskPeriod.DAYS:
                        sb.Append("daily");
                        break;
                    case TaskPeriod.WEEKS:
                        // Casting Day to DayOfWeek prints the weekday name, so Day 1 reads
                        // Mondays.
                        sb.Append((DayOfWeek) Day).Append("s");
                        break;
                    case TaskPeriod.MONTHS:
                        // For example, Day 22 gives 22nd of every month.
                        sb.Append(Day).Append(getSuffix(Day)).Append(" of every month");
                        break;
                }

                // A period outside the three cases adds nothing, so the text then begins with
                // between.
                sb.Append(" between ");
                formatHour(sb, StartHour);
                sb.Append(" and ");
                // The window ends one hour later and wraps 23 to 0, so hour 23 reads between 11 PM
                // and midnight.
                formatHour(sb, (StartHour + 1)%24);
                return sb.ToString();
            }
            return "Not scheduled";
        }

        public override bool Equals(Object obj)
        {
            ScheduleData sd = obj as ScheduleData;
            if (sd == null)
            {
                return false;
            }

            // An unscheduled object equals any other unscheduled object whatever their remaining
            // fields hold, which matches the constant hash below.
            if (!IsScheduled)
            {
                //dates are equal because this is not scheduled
                return sd.IsScheduled == false;
            }
            return sd.IsScheduled && sd.Period == Period
                   && sd.StartHour == StartHour
                   && sd.StartOffset == StartOffset
                   && sd.Day == Day;
        }

        public override int GetHashCode()
        {
            if (IsScheduled == false)
            {
                return 122402; //Not scheduled, gets hashed to this :)
            }
            // Objects that are Equal share StartHour, Period and Day, so they get the same product
            // and the hash stays consistent with Equals; StartOffset does not take part.
            return StartHour*(int) Period*Day;
        }

        public DateTime GetCurrentRunStopTime()
        {
            // not implemented
            return DateTime.MinValue;
        }

        /// <summary>
        /// Overwrites all five fields of the destination with this instance's values, the same set
        /// that the copy constructor copies.
        /// </summary>
        public void CopyTo(ScheduleData destinationScheduleData)
        {
            destinationScheduleData.m_day = m_day;
            destinationScheduleData.m_startHour = m_startHour;
            destinationScheduleData.m_startOffset = m_startOffset;
            destinationScheduleData.m_isScheduled = m_isScheduled;
            destinationScheduleData.m_period = m_period;
        }

        /// <summary>
        /// Moves the start one hour later; at 23 it wraps to 0 and, for weekly and monthly periods,
        /// also moves Day forward by one.
        /// </summary>
        public void AddOneHourToStartTime()
        {
            if (!IsScheduled)
            {
                return;
            }

            StartHour++;
            if (StartHour > 23)
            {
                StartHour = 0;
                if (Period != TaskPeriod.DAYS)
                {
                    Day++;

                    // Saturday (6) wraps to Sunday (0), which is the next day of the week.
                    if (Period == TaskPeriod.WEEKS && Day > 6)
                    {
                        Day = 0;
                    }

                    // After a day move, Day is at most 28, a day that every month has; for
                    // example, Day 28 at hour 23 becomes Day 1 at hour 0.
                    if (Period == TaskPeriod.MONTHS && Day > 28)
                    {
                        Day = 1;
                    }
                }
            }
        }
    }
}
