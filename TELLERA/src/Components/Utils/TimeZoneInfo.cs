using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Registry-backed time zone record; instances are only built from the registry, so callers
    /// look zones up through the static members.
    /// </summary>
    public class TimeZoneInfo
    {
        private const string TIME_ZONE_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones";
        private const string VALUE_NAME_DISPLAY = "Display";
        private const string VALUE_NAME_DLT = "Dlt";
        private const string VALUE_NAME_STD = "Std";
        private const string VALUE_NAME_TZI = "TZI";
        /// <summary>
        /// TZI layout is three Int32 biases (12 bytes) followed by two 16-byte SYSTEMTIME blocks:
        /// 12 + 16 + 16 = 44.
        /// </summary>
        private const int TZI_SIZE = 44;
        /// <summary>
        /// Eight Int16 fields at 2 bytes each.
        /// </summary>
        private const int SYSTEMTIME_SIZE = 16;

        /// <summary>
        /// Loaded once when the type is first used; zones added to the registry later are not seen
        /// until the process restarts.
        /// </summary>
        static readonly List<TimeZoneInfo> s_timeZones = GetTimeZonesFromRegistry();
        
        private TimeZoneInfo()
        {
        }

        /// <summary>
        /// Field order and sizes must match the 16-byte block read from TZI, because GetSystemTime
        /// maps those bytes straight onto this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public Int16 wYear;
            public Int16 wMonth;
            public Int16 wDayOfWeek;
            public Int16 wDay;
            public Int16 wHour;
            public Int16 wMinute;
            public Int16 wSecond;
            public Int16 wMilliseconds;
        }

        /// <summary>
        /// Gets the first time zone that has the specified display name.
        /// </summary>
        /// <param name="displayName">Display name of the time zone.</param>
        /// <returns>
        /// The first time zone that has the specified display name, or null.
        /// </returns>
        public static TimeZoneInfo FromDisplayName(string displayName)
        {
            return s_timeZones.Find(delegate(TimeZoneInfo info)
            {
                // Comparison uses the current culture and ignores case, so the same name can match
                // differently under different UI cultures.
                return String.Compare(displayName, info.DisplayName, StringComparison.CurrentCultureIgnoreCase) == 0;
            });
        }

        /// <summary>
        /// Returns a new list; an empty list when no zone has this bias.
        /// </summary>
        private static List<TimeZoneInfo> FilterByBias(List<TimeZoneInfo> zones, int bias) 
        {
            return zones.FindAll(delegate(TimeZoneInfo info)
                {
                    return info.Bias == bias;
                });
        }

        private static List<TimeZoneInfo> FilterByTime(
            List<TimeZoneInfo> zones,
            Int16 daylightMonth,
            Int16 daylightDay,
            Int16 standardMonth,
            Int16 standardDay)
        {
            return zones.FindAll(delegate(TimeZoneInfo info)
                {
                    // Each value is compared with the argument of the same kind: daylight data
                    // with the daylight arguments, standard data with the standard arguments.
                    SYSTEMTIME std = info.GetDaylightSystemTime();
                    SYSTEMTIME dlt = info.GetStandardSystemTime();
                    // Only month and day are compared, so zones that share them but differ in hour
                    // or week rule are not told apart.
                    return std.wMonth == daylightMonth
                            && std.wDay == daylightDay
                            && dlt.wMonth == standardMonth
                            && dlt.wDay == standardDay;
                });
        }

        /// <summary>
        /// Finds the first time zone that has the specified bias and transition dates.
        /// </summary>
        /// <param name="bias">Time bias of the time zone.</param>
        /// <param name="daylightMonth">Daylight transition month of the time zone.</param>
        /// <param name="daylightDay">Daylight transition day of the time zone.</param>
        /// <param name="standardMonth">Standard transition month of the time zone.</param>
        /// <param name="standardDay">Standatd transition day of the time zone.</param>
        /// <returns>
        /// The first time zone that has the specified bias and transition dates, or null.
        /// </returns>
        public static TimeZoneInfo Find(
            int bias,
            Int16 daylightMonth,
            Int16 daylightDay,
            Int16 standardMonth,
            Int16 standardDay)
        {
            TimeZoneInfo result = null;

            List<TimeZoneInfo> zones = TimeZoneInfo.FilterByBias(s_timeZones, bias);
            // A single zone with this bias is returned without checking transition dates, so the
            // date arguments are ignored in that case.
            if (zones.Count == 1)
            {
                result = zones[0];
            }
            else
            {
                // Zero or several bias matches fall through to the date filter; with zero it stays
                // empty and null is returned.
                zones = TimeZoneInfo.FilterByTime(zones, daylightMonth, daylightDay,
                    standardMonth, standardDay);
                if (zones.Count > 0)
                {
                    // Several matches are resolved by registry enumeration order.
                    result = zones[0];
                }
            }

            return result;
        }

        /// <summary>
        /// The list of time zones in the Windows registry.
        /// </summary>
        public static IList<TimeZoneInfo> TimeZones
        {
            // Wraps the shared list so callers cannot add or remove zones.
            get { return new ReadOnlyCollection<TimeZoneInfo>(s_timeZones); }
        }

        private string m_displayName = string.Empty;

        /// <summary>
        /// The full name of the time zone within Windows' list.
        /// </summary>
        public string DisplayName
        {
            get { return m_displayName; }
            private set { m_displayName = value; }
        }

        private string m_daylightName = string.Empty;

        /// <summary>
        /// The daylight savings name of the time zone.
        /// </summary>
        public string DaylightName
        {
            get { return m_daylightName; }
            private set { m_daylightName = value; }
        }

        private string m_standardName = string.Empty;

        /// <summary>
        /// The standard name of the time zone.
        /// </summary>
        public string StandardName
        {
            get { return m_standardName; }
            private set { m_standardName = value; }
        }

        private int m_bias;

        /// <summary>
        /// The time difference, in minutes, between the time zone and UTC.
        /// </summary>
        public int Bias
        {
            get { return m_bias; }
            private set { m_bias = value; }
        }

        private int m_standardBias;

        /// <summary>
        /// The additional time difference, in minutes, from the Bias
        /// property used during standard time.
        /// </summary>
        public int StandardBias
        {
            get { return m_standardBias; }
            private set { m_standardBias = value; }
        }

        private int m_daylightBias;

        /// <summary>
        /// The additional time difference, in minutes, from the Bias
        /// property used for daylight savings time.
        /// </summary>
        public int DaylightBias
        {
            get { return m_daylightBias; }
            private set { m_daylightBias = value; }
        }

        /// <summary>
        /// Returns the display name of the time zone,
        /// i.e. the value of the DisplayName property.
        /// </summary>
        /// <returns>Display name of the time zone.</returns>
        public override string ToString()
        {
            return DisplayName;
        }

        byte[] m_standardDate;

        /// <summary>
        /// Returns the time zone's standard transition date
        /// encoded as a SYSTEMTIME structure.
        /// </summary>
        public byte[] GetStandardDate()
        {
            return m_standardDate;
        }
        
        private void SetStandardDate(byte[] value)
        {
            m_standardDate = value;
        }

        byte[] m_daylightDate;

        /// <summary>
        /// Returns the time zone's daylight transition date
        /// encoded as a SYSTEMTIME structure.
        /// </summary>
        public byte[] GetDaylightDate()
        {
            return m_daylightDate;
        }
        
        private void SetDaylightDate(byte[] value)
        {
            m_daylightDate = value;
        }

        private SYSTEMTIME GetDaylightSystemTime()
        {
            return GetSystemTime(m_daylightDate);
        }

        private SYSTEMTIME GetStandardSystemTime()
        {
            return GetSystemTime(m_standardDate);
        }

        /// <summary>
        /// The array is pinned so its address stays fixed while Marshal copies the bytes out.
        /// </summary>
        private static SYSTEMTIME GetSystemTime(byte[] data)
        {
            SYSTEMTIME result;
            // Data always holds 16 bytes here, because FromRegistryKey keeps a zone only when TZI
            // is exactly 44 bytes long.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                result = (SYSTEMTIME) Marshal.PtrToStructure(
                    handle.AddrOfPinnedObject(), typeof(SYSTEMTIME));
            }
            finally
            {
                if (handle.IsAllocated)
                {
                    handle.Free();
                }
            }

            return result;
        }

        private static List<TimeZoneInfo> GetTimeZonesFromRegistry()
        {
            List<TimeZoneInfo> result = new List<TimeZoneInfo>();

            using (RegistryKey rkTimeZones = Registry.LocalMachine.OpenSubKey(TIME_ZONE_KEY))
            {
                // OpenSubKey returns null when the key is absent, so this line would throw and the
                // static initializer fails with it.
                foreach (String zoneKeyName in rkTimeZones.GetSubKeyNames())
                {
                    RegistryKey zoneKey = rkTimeZones.OpenSubKey(zoneKeyName);
                    try
                    {
                        TimeZoneInfo zoneInfo = FromRegistryKey(zoneKey);
                        if (zoneInfo != null)
                        {
                            result.Add(zoneInfo);
                        }
                    }
                    finally
                    {
                        // OpenSubKey may return null for a subkey that disappeared or cannot be
                        // read.
                        if (zoneKey != null)
                        {
                            zoneKey.Dispose();
                        }
                    }
                }
            }

            return result;
        }

        private static TimeZoneInfo FromRegistryKey(RegistryKey zoneKey)
        {
            TimeZoneInfo result = new TimeZoneInfo();
            // Missing or non-string values become empty strings rather than null.
            result.DisplayName = zoneKey.GetValue(VALUE_NAME_DISPLAY) as String ?? string.Empty;
            result.DaylightName = zoneKey.GetValue(VALUE_NAME_DLT) as String ?? string.Empty;
            result.StandardName = zoneKey.GetValue(VALUE_NAME_STD) as String ?? string.Empty;

            byte[] buffer = zoneKey.GetValue(VALUE_NAME_TZI) as byte[];
            // A zone with a missing or wrongly sized TZI value is dropped entirely rather than
            // kept with zero biases.
            if (buffer != null && buffer.Length == TZI_SIZE)
            {
                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    using (BinaryReader reader = new BinaryReader(ms))
                    {
                        result.Bias = reader.ReadInt32();
                        result.StandardBias = reader.ReadInt32();
                        result.DaylightBias = reader.ReadInt32();
                        result.SetStandardDate(reader.ReadBytes(SYSTEMTIME_SIZE));
                        result.SetDaylightDate(reader.ReadBytes(SYSTEMTIME_SIZE));
                    }
                }
            }
            else
            {
                result = null;
            }

            return result;
        }
    }
}
