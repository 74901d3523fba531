namespace TELLERA.Harvester.HarvesterCore {
	using System;
	using System.Collections;
	using System.Collections.Specialized;

	using log4net;

	using TELLERA.Components;
	using TELLERA.Components.Synchronization;


	/// <summary>
	/// Remotable facade that forwards every call to the static ProviderManager, logging arguments
	/// at debug level. Because it derives from MarshalByRefObject, remote clients get a proxy and
	/// calls run in the hosting process.
	/// </summary>
	public class ProviderManagerWrapper:MarshalByRefObject, IProviderManager {
		static readonly ILog s_log = LogManager.GetLogger(typeof(ProviderManagerWrapper));

		/// <summary>
		/// Appended to the channel URI by ServerObjectConfig.ProviderManagerUri, so server
		/// registration and client lookup must use this same value.
		/// </summary>
		public static readonly string OBJECT_URI = "TELLERA/Harvester/ProviderManager";
		/// <summary>
		/// Static so that instances created by the remoting infrastructure through the
		/// parameterless constructor all share the manager set at startup.
		/// </summary>
		static IProviderManager s_pm;

		public static IProviderManager ProviderManager {
			get { 
                return s_pm; 
            }
			set {
                s_pm = value; 
            }
		}

		/// <summary>
		/// The ProviderManager setter must be called before any instance is created; otherwise
		/// construction logs an error and throws.
		/// </summary>
		public ProviderManagerWrapper() {
            if (s_pm == null){ 
                s_log.Error("Attempt to use unitinialized instance fo provider manager");
                throw new System.ApplicationException("ProviderManagerWrapper not initialized");
            }             
        }

        public bool SaveProviderConfig(string providerId, ProviderConfig config) {
            // config.GetType() throws on a null config, but only when debug logging is on.
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("SaveProviderConfig( '{0}', {1} )",
                    providerId, config.GetType()));
            }
            return (s_pm.SaveProviderConfig(providerId, config));
        }
        public IEnumerable EnumSyncProviders(string systemType, string classType) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("EnumSyncProviders( '{0} {1}' )",
                    systemType, classType));
            }
            return (s_pm.EnumSyncProviders(systemType, classType));
        }
        public ProviderDesc GetProviderDesc(string providerID) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("GetProviderDesc( '{0}' )",
                    providerID));
            }
            return (s_pm.GetProviderDesc(providerID));
        }
        public ISyncProvider GetProvider(string providerID) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("GetProvider( '{0}' )",
                    providerID));
            }
            return (s_pm.GetProvider(providerID));
        }
        public StringCollection EnumSystemTypes() {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("EnumSystemTypes()"));
            }
            return (s_pm.EnumSystemTypes());
        }
        public StringCollection EnumSystemTypes(string classType) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("EnumSystemTypes(clasType)"));
            }
            return (s_pm.EnumSystemTypes(classType));
        }
        public StringCollection EnumClassTypes() {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("EnumClassTypes()"));
            }
            return (s_pm.EnumClassTypes());
        }
        public IList EnumConfiguredProviders() {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("EnumConfiguredProviders()"));
            }
            return (s_pm.EnumConfiguredProviders());
        }
        public ISyncProvider GetCompatibleProvider(string providerId, SyncType syncType) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("GetCompatibleProvider({0}, {1})",
                    providerId, syncType));
            }
            return (s_pm.GetCompatibleProvider(providerId, syncType));
        }
        public ProviderDesc GetCompatibleProviderDesc(string providerId, SyncType syncType) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("GetCompatibleProviderDesc({0}, {1})",
                    providerId, syncType));
            }
            return (s_pm.GetCompatibleProviderDesc(providerId, syncType));
        }
        public ProviderConfig LoadProviderConfig(string providerId) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("LoadProviderConfig( '{0}' )",
                    providerId));
            }
            return (s_pm.LoadProviderConfig(providerId));
        }
        public ProviderConfig CreateProviderConfig(string providerId) {
            if(s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("CreateProviderConfig( '{0}' )",
                    providerId));
            }
            return (s_pm.CreateProviderConfig(providerId));
        }
        public string ValidateProviderConfig(string providerId, ProviderConfig config) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("ValidateProviderConfig( '{0}' )",
                    providerId));
            }
            return (s_pm.ValidateProviderConfig(providerId, config));
        }
        public void DeleteProviderConfig(string providerId) {
            if (s_log.IsDebugEnabled) {
                s_log.Debug(String.Format("DeleteProviderConfig( '{0}' )",
                    providerId));
            }
            s_pm.DeleteProviderConfig(providerId);
        }
	}

	/// <summary>
	/// Weekly schedule: one 24-bit hour mask per day, indexed by DayOfWeek with Sunday as 0. Bit n
	/// set means hour n is active.
	/// </summary>
	[Serializable]
	public class Schedule : ISchedule {
        /** Number of days in a week.  Theoretically, from the persistance standpoint, this can vary from week to week.  But in practice, it might be 7. */
		private const int DAYS_PER_WEEK = 7;
		/// <summary>
		/// Six hex digits hold 24 bits, so 0xFFFFFF is written as "FFFFFF" and 0x1 as "000001".
		/// </summary>
		private const int DAY_STRING_LEN = 6; // hex digits per day
        /** Character used to separate individual days in a string representation of a Schedule. */
        private const char SEPARATOR = ',';
        /** A schedule for one day is represented by a 32-bit integer.  The bottom 24 bits are used to represent whether the hour is enabled, top 8 should all be 0. */
        private const uint DAY_MASK = 0xFFFFFF;
		/// <summary>
		/// All zeros means no hour is active on any day.
		/// </summary>
		private static readonly uint[] DEFAULT_SCHEDULE = new uint[DAYS_PER_WEEK];
        /** @deprecated use IsScheduled flag instead. */
		private const bool DEFAULT_SCHEDULED = false;

		private uint[] m_timesOfDay;
		private bool m_isScheduled;
        private DateTime m_notBefore = DateTime.MinValue;

        public Schedule() : this(DEFAULT_SCHEDULED, DEFAULT_SCHEDULE) {}
		
		/// <summary>
		/// The array is copied, so later changes to the caller's array do not affect this schedule.
		/// Any length other than seven is rejected.
		/// </summary>
		public Schedule(bool active, params uint[] schedule) {
			if(schedule.Length != DAYS_PER_WEEK) {
				throw new System.ArgumentException("Invalid schedule.");
			}
			m_timesOfDay = new uint[schedule.Length];
			System.Array.Copy(schedule, m_timesOfDay, schedule.Length);
			m_isScheduled = active;
		}

        /**
         * Create a schedule with a start date.  Running of tasks under this schedule
         * will not be considered until after this date.
         */
        private Schedule(bool active, DateTime notBefore, params uint[] schedule):this(active, schedule) {
            m_notBefore = notBefore;
        }

        /**
         * Determine whether the schedule is active during the specified moment.
         */
		public bool IsActive(DateTime moment) {
			// DayOfWeek maps to 0 for Sunday through 6 for Saturday, matching the m_timesOfDay
			// index.
			int day = (int)moment.DayOfWeek;
			int hour = moment.Hour;
            bool active = IsActiveHour(day, hour);
            // not considered active unless we are after the not-before date
            return active && (moment >= m_notBefore);
		}

		/** Get whether a single hour is marked as active. */
		private bool IsActiveHour(int dayOfWeek, int hour) {
			// Example: a mask of 0x000100 is active only from 08:00 to 08:59.
			return (m_timesOfDay[dayOfWeek] & (1 << hour)) != 0;
		}

        /// <summary>
        /// Get the time of the next schedule transition, either from ACTIVE to INACTIVE, or vice versa.
        /// </summary>
        /// <param name="targetTransition">TO_ACTIVE if want transitions from INACTIVE to ACTIVE, TO_INACTIVE for visa versa, and TO_ANY for either direction.</param>
        /// <returns>
        /// DateTime.MinValue if no transition was found (inactive schedule, or one that is static all week).  
        /// Otherwise a DateTime for the next transition.
        /// </returns>
		public DateTime GetNextTransitionTime(DateTime moment, TransitionType targetTranstition) {
            TransitionType transition = targetTranstition;
            bool target;  // the state the being searched for (active or inactive)
            switch (transition) {
                case TransitionType.TO_ACTIVE:
                    target = true;
                    break;
                case TransitionType.TO_INACTIVE:
                    target = false;
                    break;
                case TransitionType.TO_ANY:
                    // TO_ANY searches for the opposite of the state at moment.
                    target = !IsActive(moment);
                    break;
                default: throw new System.ApplicationException("Enum not set to one of its legal values.");
            }

            int originalHour = moment.Hour;
            int hour = originalHour;
            int originalDay = (int)moment.DayOfWeek;
            int day = originalDay;
            int offset = 0;
            // We can't make this a while loop on the day because we need to wrap around.  The second part of the condition will abort the search.
            do {
                // advance hour or day until we've wrapped back around to the original day and time, or 
                // we've found a state change
                offset++;
                // Checking starts at the next whole hour, so the hour containing moment is never
                // returned.
                hour++; 
                if (hour > 23) {
                    hour = 0;

                    // advance to next day
                    day = (day + 1)%DAYS_PER_WEEK;
                    // optimization: fast forward to next schedule change if just searching the day of week
                    for (; day != originalDay; day = (day + 1) % DAYS_PER_WEEK) {
                        uint slot = m_timesOfDay[day];
                        // A whole day can be skipped only if none of its hours can match: all-zero
                        // when searching for active, all 24 bits set when searching for inactive.
                        // Each skipped day adds 24 to offset.
                        if ((target && (slot != 0)) || (!target && (slot != DAY_MASK))) {
                            break;
                        }
                        offset += 24;
                    }
                }

                // Check if any any switches in the state
                if (IsActiveHour(day, hour) == target) {
                    // Found a match
                    // date = original with minutes and seconds set to 0
                    DateTime date = new DateTime(moment.Year, moment.Month, moment.Day, moment.Hour, 0, 0, 0, moment.Kind);
                    // Example: at Monday 10:37 with offset 3 the result is Monday 13:00. Adding
                    // hours to the truncated moment crosses midnight and month ends correctly.
                    date = date.AddHours(offset);
                    if (target) {
                        // if target state is active, then a step of 0 means we didn't make it to the first schedule date
                        if (NotBefore > date) {
                            // A transition to active before NotBefore is moved to NotBefore
                            // itself.
                            return NotBefore;
                        }

                        // NotBefore could be less than an hour from the schedule
                        if ((date - moment) < TimeSpan.FromHours(1) && IsActiveHour(originalDay, originalHour) && (moment < NotBefore) && (NotBefore < date)) {
                            return NotBefore;
                        }
                    }
                    return date;
                }

            } while (hour != originalHour || day != originalDay);

            // If we are active and did not find an inactive state after looping completely through the week
            if (target && (moment < NotBefore)) {
                return NotBefore;
            }

            // We never found a state transition.  MinValue == 0, which will reflect in (now - nextStart) > timeout, so the task will
            // quickly shut itself down.
            return DateTime.MinValue;
		}

        public enum TransitionType {TO_ACTIVE, TO_INACTIVE, TO_ANY};

		public ISchedule clone() {
			// The copy keeps NotBefore; the constructor copies the mask array, so the clone does
			// not share it.
			return new Schedule(m_isScheduled, m_notBefore, m_timesOfDay);
		}

        /// <summary>
        /// Get the next time the schedule transitions active, or inactive. 
        /// </summary>
        /// <returns></returns>
        public DateTime GetNextTransition() {
            return GetNextTransitionTime(DateTime.Now, TransitionType.TO_ANY);
        }

        /// <summary>
        /// Same as <code>GetNextTransition()</code>, except that this method assumes that if we are active,
        /// that we are looking for the next transition TO_INACTIVE
        /// </summary>
        /// <returns></returns>
        public DateTime GetCurrentRunStopTime() {
            // While active this gives the end of the current run; while inactive it gives the end
            // of the next active run.
            return GetNextTransitionTime(DateTime.Now, TransitionType.TO_INACTIVE);
        }

		public bool IsScheduled {
			get { return m_isScheduled; }
			set { m_isScheduled = value; }
		}
	
		/**
		 * Encapsulates a range for a day of the week.  Each day is represented by a
		 * bitmask of 24 bits.  It is assumed that if a bit is on, then you should perform the corresponding task
		 * during that hour.
		 */
		private class TimesOfDayConverter : System.ComponentModel.TypeConverter {
			public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType) {
				bool isOk;

				if(destinationType == typeof(string)) {
					isOk = true;
				}
				else {
					isOk = base.CanConvertTo(context, destinationType);
				}

				return isOk;
			}

			public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
				object val;

				if(value is uint[] && destinationType == typeof(string)) {
					uint[] sched = (uint[])value;
					string[] strings = new string[DAYS_PER_WEEK];
					for(int i = 0; i < DAYS_PER_WEEK; i++) {
						// Each day becomes six upper-case hex digits, and the days are joined with
						// commas. Example: "000000,FFFFFF,00FF00,000000,000000,000000,000000".
						strings[i] = sched[i].ToString("X" + DAY_STRING_LEN);
					}
					val = String.Join(SEPARATOR.ToString(), strings);
				}
				else {
					val = base.ConvertTo(context, culture, value, destinationType);
				}

				return val;
			}

			public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) {
				bool isOk;

				if(sourceType == typeof(string)) {
					isOk = true;
				}
				else {
					isOk = base.CanConvertFrom(context, sourceType);
				}

				return isOk;
			}

			public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
				object val;

				if(value is string) {
					string strArray = (string)value;
					uint[] vals = new uint[DAYS_PER_WEEK];
					string[] s = strArray.Split(SEPARATOR);
					// Input must hold exactly seven comma-separated entries; each entry is parsed
					// as hex, and a bad digit raises FormatException.
					if(s.Length != DAYS_PER_WEEK) {
						throw new System.NotSupportedException();
					}
					for(int i = 0; i < DAYS_PER_WEEK; i++) {
						vals[i] = System.Convert.ToUInt32(s[i], 16);
					}
					val = vals;
				}
				else {
					val = base.ConvertFrom(context, culture, value);
				}

				return val;
			}
		}

		[System.ComponentModel.TypeConverter(typeof(TimesOfDayConverter))]
		public uint[] TimesOfDay {
			get {
				return m_timesOfDay;
			}
			set {
				if(value == null) {
					throw new System.ArgumentNullException("value");
				}
				if(value.Length != DAYS_PER_WEEK) {
					throw new System.ArgumentOutOfRangeException("value");
				}
				// The array is stored without copying, so the caller keeps a live reference.
				// Unlike the constructor, this setter does not copy.
				m_timesOfDay = value;
			}
		}

        [TELLERA.Components.Serialization.SerializerPersistence(TELLERA.Components.Serialization.SerializerPersistenceMode.Visible)]
        public DateTime NotBefore {
            get { return m_notBefore; }
            set { m_notBefore = value; }
        }


	}
}
