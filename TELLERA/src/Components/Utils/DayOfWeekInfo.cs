using System;
using System.Collections.Generic;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// This class represent a structure that contains information about a day of the week.
    /// This structure is split from the standard DayOfWeek enumeration structure so that the
    /// the added rfc2445Abbreviation is provided as well as the bitmask flags representation.
    /// </summary>
    public class DayOfWeekInfo
    {
        /// <summary>
        /// Defines the separator value as per the rfc 2445 standard.
        /// </summary>
        private const char RFC2445_SEPARATOR = ',';

        /// <summary>
        /// Returns a DayOfWeekInfo instance that represent Sunday.
        /// The rfc0-2445 abbreviation is "SU"
        /// The bitmask flag is DaysOfWeek.Sunday
        /// </summary>
        public static readonly DayOfWeekInfo Sunday =
            new DayOfWeekInfo("SU", DayOfWeek.Sunday, DaysOfWeek.Sunday);

        /// <summary>
        /// Returns a DayOfWeekInfo instance that represent Monday.
        /// The rfc0-2445 abbreviation is "MO"
        /// The bitmask flag is DaysOfWeek.Monday
        /// </summary>
        public static readonly DayOfWeekInfo Monday =
            new DayOfWeekInfo("MO", DayOfWeek.Monday, DaysOfWeek.Monday);

        public static readonly DayOfWeekInfo Tuesday =
            new DayOfWeekInfo("TU", DayOfWeek.Tuesday, DaysOfWeek.Tuesday);

        public static readonly DayOfWeekInfo Wednesday =
            new DayOfWeekInfo("WE", DayOfWeek.Wednesday, DaysOfWeek.Wednesday);

        public static readonly DayOfWeekInfo Thursday =
            new DayOfWeekInfo("TH", DayOfWeek.Thursday, DaysOfWeek.Thursday);

        public static readonly DayOfWeekInfo Friday =
            new DayOfWeekInfo("FR", DayOfWeek.Friday, DaysOfWeek.Friday);

        public static readonly DayOfWeekInfo Saturday =
            new DayOfWeekInfo("SA", DayOfWeek.Saturday, DaysOfWeek.Saturday);

        /// <summary>
        /// Array of all definitions. 
        /// </summary>
        private static readonly DayOfWeekInfo[] s_allDays = new DayOfWeekInfo[]{ Sunday, Monday, Tuesday, Wednesday,
                                                                    Thursday, Friday, Saturday };

        #region Private Constructors

        /// <summary>
        /// Initialize the day of week info. All parameters are readonly.
        /// </summary>
        private DayOfWeekInfo(string rfc2445abbreviation,
                              DayOfWeek dayOfWeek,
                              DaysOfWeek bitmaskFlag)
        {
            m_rfc2445abbreviation = rfc2445abbreviation;
            m_dayOfWeek = dayOfWeek;
            m_bitmaskFlag = bitmaskFlag;
        }

        #endregion // End Constructors

        #region Public Static Conversion Methods

        /// <summary>
        /// Returns the first entry whose abbreviation matches under the current culture ignoring
        /// case, or null when nothing matches, including for a null input.
        /// </summary>
        public static DayOfWeekInfo ParseRfc2445Day(string abbreviation)
        {
            DayOfWeekInfo result = null;
            foreach (DayOfWeekInfo dayOfWeek in s_allDays)
            {
                if (string.Compare(abbreviation, dayOfWeek.Rfc2445Abbreviation, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    result = dayOfWeek;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Splits only on commas with no trimming, so " MO" or "mo " fail to match and are dropped
        /// silently; unknown codes are skipped rather than rejected.
        /// </summary>
        public static DayOfWeekInfo[] ParseRfc2445Days(string abbreviations)
        {
            List<DayOfWeekInfo> results = new List<DayOfWeekInfo>();

            // A null or empty input yields an empty array, never null.
            if (abbreviations != null && abbreviations != string.Empty)
            {
                string[] parts = abbreviations.Split(RFC2445_SEPARATOR);
                if (parts != null && parts.Length > 0)
                {
                    foreach (string part in parts)
                    {
                        DayOfWeekInfo dayOfWeek = ParseRfc2445Day(part);
                        if (dayOfWeek != null)
                        {
                            results.Add(dayOfWeek);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// ORs the flags of every recognised code together; duplicates such as "MO,MO" fold into
        /// one flag, and no recognised code gives DaysOfWeek.None.
        /// </summary>
        public static DaysOfWeek ConvertRfc2445ToDaysOfWeek(string abbreviations)
        {
            DaysOfWeek daysOfWeek = DaysOfWeek.None;

            foreach(DayOfWeekInfo dayOfWeek in ParseRfc2445Days(abbreviations))
            {
                daysOfWeek |= dayOfWeek.BitmaskFlag;
            }
            return daysOfWeek;
        }

        #endregion // End Public Static Conversion Methods

        /// <summary>
        /// Returns a System.DayDayOfWeek representation for the first corresponding days in the DaysOfWeek bitmask.
        /// </summary>
        public static DayOfWeek ToDayOfWeek(DaysOfWeek days)
        {
            int result = 0;
            int daysFlag = (int)days;
            for (int idx = 0; idx <= 6; ++idx)
            {
                // Bit idx is taken to stand for DayOfWeek value idx, so the DaysOfWeek flags must
                // keep that bit order for this to agree with the static instances.
                int flag = 1 << idx;
                if ((flag & daysFlag) > 0)
                {
                    result = idx;
                    break;
                }
            }
            return ((DayOfWeek)result);
        }

        #region Public Properties

        /// <summary>
        /// Defines the RFC 2445 standard day abbreviation.
        /// </summary>
        public string Rfc2445Abbreviation
        {
            get { return m_rfc2445abbreviation; }
        }
        private string m_rfc2445abbreviation;

        /// <summary>
        /// Defines the standard .net enumeration value for the day.
        /// </summary>
        public DayOfWeek DayOfWeek
        {
            get { return m_dayOfWeek; }
        }
        private DayOfWeek m_dayOfWeek;

        /// <summary>
        /// Defines the bitmask representation of a day in the week as defined in the DayOfWeek
        /// enumeratio structure.
        /// </summary>
        public DaysOfWeek BitmaskFlag
        {
            get { return m_bitmaskFlag; }
        }
        private DaysOfWeek m_bitmaskFlag;

        #endregion // End Public Properties
    }
}
