using System;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// The hours of a week that a schedule grid shows, as a schedule's TimesOfDay holds them: one
    /// 24-bit mask per day, Sunday first, bit n for hour n.
    /// </summary>
    public class ScheduleGridData
    {
        private const uint AllHours = 0x00FFFFFF;

        private readonly uint[] m_days = new uint[7];

        public event EventHandler<ScheduleGridDataChangedEventArgs> DataChanged;

        public static ScheduleGridData FromUInt32Array(uint[] timesOfDay)
        {
            ScheduleGridData data = new ScheduleGridData();
            for (int day = 0; timesOfDay != null && day < 7 && day < timesOfDay.Length; day++)
            {
                data.m_days[day] = timesOfDay[day] & AllHours;
            }
            return data;
        }

        public uint[] ToUInt32Array()
        {
            return (uint[])m_days.Clone();
        }

        public ScheduleGridData Clone()
        {
            return FromUInt32Array(m_days);
        }

        public void CopyFrom(ScheduleGridData data)
        {
            Array.Copy(data.m_days, m_days, 7);
            OnDataChanged(new ScheduleGridDataChangedEventArgs());
        }

        public bool GetData(DayOfWeek day, int hour)
        {
            return (m_days[(int)day] & (1u << hour)) != 0;
        }

        public void SetData(DayOfWeek day, int hour, bool value)
        {
            if (GetData(day, hour) != value)
            {
                Flip(day, hour);
            }
        }

        public void Flip(DayOfWeek day, int hour)
        {
            m_days[(int)day] ^= 1u << hour;
            OnDataChanged(new ScheduleGridDataChangedEventArgs(day, hour));
        }

        public bool GetAllHoursInDaySet(DayOfWeek day)
        {
            return m_days[(int)day] == AllHours;
        }

        public void SetAllHoursInDay(DayOfWeek day, bool value)
        {
            m_days[(int)day] = value ? AllHours : 0;
            OnDataChanged(new ScheduleGridDataChangedEventArgs());
        }

        public bool GetHourSetForAllDays(int hour)
        {
            return Array.TrueForAll(m_days, mask => (mask & (1u << hour)) != 0);
        }

        public void SetHourForAllDays(int hour, bool value)
        {
            for (int day = 0; day < 7; day++)
            {
                m_days[day] = value ? m_days[day] | (1u << hour) : m_days[day] & ~(1u << hour);
            }
            OnDataChanged(new ScheduleGridDataChangedEventArgs());
        }

        public bool GetAllHoursInWeekSet()
        {
            return Array.TrueForAll(m_days, mask => mask == AllHours);
        }

        public void SetAll(bool value)
        {
            for (int day = 0; day < 7; day++)
            {
                m_days[day] = value ? AllHours : 0;
            }
            OnDataChanged(new ScheduleGridDataChangedEventArgs());
        }

        public void Clear()
        {
            SetAll(false);
        }

        private void OnDataChanged(ScheduleGridDataChangedEventArgs e)
        {
            DataChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Names the one cell that changed, or tells that cells of several days did.
    /// </summary>
    public class ScheduleGridDataChangedEventArgs : EventArgs
    {
        public ScheduleGridDataChangedEventArgs()
        {
            MultipleDaysChanged = true;
        }

        public ScheduleGridDataChangedEventArgs(DayOfWeek day, int hour)
        {
            Day = day;
            Hour = hour;
        }

        public bool MultipleDaysChanged { get; }

        public DayOfWeek Day { get; }

        public int Hour { get; }
    }
}
