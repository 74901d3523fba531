using System;
using System.Collections;
using System.Text;

using log4net;
using MapiWrapper;

using TELLERA.Components.Synchronization;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	/// <summary>
	/// The <see cref="CalendarFolder"/> class provides functionality for
	/// querying information from the calendar folder and its subfolders.
	/// </summary>
	public class CalendarFolder : SyncFolder
	{
		private static readonly ILog logger =
			LogManager.GetLogger(typeof (CalendarFolder));

		private const string CALENDAR_MESSAGE_CLASS = "IPM.Appointment";

		// Property tag returned for a named property that couldn't be mapped.
		private const uint UNMAPPED_PROP_TAG = 0x0000000A;

		// Property tag queried in place of an unmapped named property.
		private const uint EMPTY_PROP_TAG = 0x0000001F;

		/// <summary>
		/// At MinValue, the end-time restrictions and the exception filters let every item through.
		/// </summary>
		private System.DateTime _baseDate = DateTime.MinValue;

		/// <summary>
		/// Initializes a new instance of the CalendarFolder class for accessing
		/// information in the calendar folders.
		/// </summary>
		/// <param name="mailbox"> A reference to a mailbox server.</param>
		public CalendarFolder(IMailbox mailbox) :
		base(mailbox, MapiPropTags.PR_IPM_APPOINTMENT_ENTRYID)
		{}

		/// <summary>
		/// Set the earliest value for the StartTime of a calendar item
		/// to be synced.
		/// </summary>
		public DateTime BaseDate { set { _baseDate = value; } }

		/// <summary>
		/// Get all calendar items from the calendar folder and its 
		/// subfolders.
		/// </summary>
		public IList GetAllCalendarEntries()
		{
			ArrayList list = new ArrayList(GetCount());
			list.AddRange(GetAllRecurringCalendarEntries(DateTime.MinValue));
			list.AddRange(GetAllNonRecurringCalendarEntries(DateTime.MinValue));
			return list;
		}

		/// <summary>
		/// Get all calendar items from the calendar folder and its subfolders
		/// that have been modified since the given time.
		/// </summary>
		public IList GetModifiedCalendarEntries(DateTime modifiedSince)
		{
			ArrayList list = new ArrayList(5);
			list.AddRange(GetAllRecurringCalendarEntries(modifiedSince));
			list.AddRange(GetAllNonRecurringCalendarEntries(modifiedSince));
			return list;
		}

		/// <summary>
		/// Retrieves all recurring calendar entries in the calendar folder and its
		/// subfolders.
		/// </summary>
		/// <param name="modTime"> If this value is not DateTime.MinValue, only
		/// retrieve calendar items created or modified since this time. </param>
		/// <returns> An ArrayList containing all calendar entries in the calendar 
		/// and its subfolders </returns>
		private ArrayList GetAllRecurringCalendarEntries(DateTime modTime)
		{
			// This flag picks which restriction set RecursiveGetObjects applies, so it must be set
			// before each query. It stays set after the call returns.
			UseAlternativeRestrictions = false;  // get the recurring calendar items
			// whose series ends after base date.
			ArrayList list = new ArrayList(GetCount());
			// With modTime at DateTime.MinValue, the recurring and non-recurring passes together
			// cover every entry, because the two IsRecurring restrictions don't overlap.
			RecursiveGetObjects(Folder, modTime, list);
			return list;
		}

		/// <summary>
		/// Retrieves all non recurring calendar entries in the calendar folder and 
		/// its subfolders.
		/// </summary>
		/// <param name="modTime"> If this value is not DateTime.MinValue, only
		/// retrieve calendar items created or modified since this time. </param>
		/// <returns> An ArrayList containing all calendar entries in the 
		/// calendar and its subfolders </returns>
		private ArrayList GetAllNonRecurringCalendarEntries(DateTime modTime)
		{
			UseAlternativeRestrictions = true; // Get the non recurring calendar items
			// that end after base date.
			ArrayList list = new ArrayList(GetCount());
			RecursiveGetObjects(Folder, modTime, list);
			return list;
		}

		#region GetEntryCount
		/// <summary>
		/// Return the total number of calendar entries in the calendar folder and its
		/// subfolders.
		/// </summary>
		public int GetCountOfCalendarEntries()
		{
			// The total is the sum of both restriction passes, matching what GetAllCalendarEntries
			// collects.
			UseAlternativeRestrictions = false;
			int count1 = RecursiveCount(Folder);
			UseAlternativeRestrictions = true;
			int count2 = RecursiveCount(Folder);
			return count1 + count2;
		}
		#endregion

		private static readonly uint[] calendarProps = new uint[]
			{
			    (uint)MapiPropTags.PR_RECORD_KEY,
			    (uint)MapiPropTags.PR_ENTRYID,
			    (uint)MapiPropTags.PR_LAST_MODIFICATION_TIME,
			    (uint)MapiPropTags.PR_CREATION_TIME,
			    (uint)MapiPropTags.PR_SUBJECT_W,
			    (uint)MapiPropTags.PR_DISPLAY_TO_W,
			    (uint)MapiPropTags.PR_DISPLAY_CC_W,
			    (uint)MapiPropTags.PR_SENDER_NAME_W,
			    (uint)MapiPropTags.PR_SENT_REPRESENTING_NAME_W,
			    (uint)MapiPropTags.PR_BODY_W
			};

		/// <summary>
		/// CalendarPropIndex enumerates the possible indexes
		/// of the properties corresponding to a calendar entry.
		/// </summary>
		private enum CalendarPropIndex
		{
			RecordKey,
			EntryID,
			LastModificationTime,
			CreationTime,
			Subject,
			DisplayTo,
			DisplayCc,
			SenderName,
			SentRepresentingName,
			Body,
			Location,
			SeriesEndTime,
			AllDayEvent,
			IsRecurring,
			RecurrenceType,
			RecurrenceStateData,
			Start,
			End,
			TimeZone,
			OriginalStart,
			ReminderMinutesBeforeStart,
			ReminderSet,

			NumProps
		}

		// outlookProps holds the named Outlook calendar properties, which are
		// mapped to numeric property tags when the properties are queried.
		private static readonly uint[] outlookProps = new uint[]
			{
			    0x8208, // Location
			    0x8236, // SeriesEndTime
			    0x8215, // AllDayEvent
			    0x8223, // IsRecurring
			    0x8231, // RecurType
			    0x8216, // RecurPatternStreamBlob
			    0x820d, // Start
			    0x820e, // End
			    0x8234, // TZ
			    0x8228, // OriginalStart
			};

		/// <summary>
		/// Each entry is OR-ed into the mapped tag at the same position in outlookProps. Both
		/// arrays must keep the same length and order.
		/// </summary>
		private static readonly uint[] outlookPropTypes = new uint[]
			{
			    (uint)MapiPropTagTypes.PT_UNICODE,
			    (uint)MapiPropTagTypes.PT_SYSTIME,
			    (uint)MapiPropTagTypes.PT_BOOLEAN,
			    (uint)MapiPropTagTypes.PT_BOOLEAN,
			    (uint)MapiPropTagTypes.PT_LONG,
			    (uint)MapiPropTagTypes.PT_BINARY,
			    (uint)MapiPropTagTypes.PT_SYSTIME,
			    (uint)MapiPropTagTypes.PT_SYSTIME,
			    (uint)MapiPropTagTypes.PT_UNICODE,
			    (uint)MapiPropTagTypes.PT_SYSTIME,
			};

		// Reminder properties come from the common property set
		private static readonly uint[] outlookProps2 = new uint[]
			{
			    0x8501, // ReminderMinutesBeforeStart
			    0x8503, // ReminderSet
			};

		private static readonly uint[] outlookPropTypes2 = new uint[]
			{
			    (uint)MapiPropTagTypes.PT_LONG,
			    (uint)MapiPropTagTypes.PT_BOOLEAN,
			};

		/// <summary>
		/// Returns the properties to query for calendar entries, with the named
		/// Outlook properties mapped to property tags.
		/// </summary>
		protected override uint[] GetPropertiesToQuery()
		{
			// The 22 slots are the 10 plain tags, the 10 calendar named properties and the 2
			// reminder properties, in that order. The array must stay as long as
			// CalendarPropIndex.NumProps, and its order must match that enum, because every later
			// read indexes by the enum.
			uint[] props = new uint[22];
			Array.Copy(calendarProps, 0, props, 0, calendarProps.Length);

			Array outlookProperties = Folder.MapNamedProps(OutlookPropSets.Calendar, outlookProps, false);
			// index carries on from calendarProps.Length through both loops. The second loop
			// relies on it ending at 20 after the first.
			int index = calendarProps.Length;
			for (int i = 0; i < outlookProperties.Length; i++)
			{
				uint prop = (uint)outlookProperties.GetValue(i);
				if (prop == UNMAPPED_PROP_TAG)
				{
					// For OriginalStart only, a plain tag stands in when the named property can't
					// be mapped. This keeps exception lookups in DecodeExceptions working on
					// servers without it.
					if (index == (int)CalendarPropIndex.OriginalStart)
					{
						logger.Debug("Using PR_START_DATE instead of ORIGINAL_START");
						props[index] = (uint)MapiPropTags.PR_START_DATE;
					}
					else
					{
						logger.Debug(string.Format("Couldn't map named property {0:x}", outlookProps[i]));
						// An unmapped property still takes its slot, so the indexes of the
						// properties after it don't shift.
						props[index] = EMPTY_PROP_TAG;
					}
				}
				else
				{
					props[index] = prop | outlookPropTypes[i];
				}

				++index;
			}

			outlookProperties = Folder.MapNamedProps(OutlookPropSets.Common, outlookProps2, false);
			for (int i = 0; i < outlookProperties.Length; i++)
			{
				uint prop = (uint)outlookProperties.GetValue(i);
				if (prop == UNMAPPED_PROP_TAG)
				{
					logger.Debug(string.Format("Couldn't map named property {0:x}", outlookProps2[i]));
					props[index] = EMPTY_PROP_TAG;
				}
				else
				{
					props[index] = prop | outlookPropTypes2[i];
				}

				++index;
			}

			return props;
		}

		/// <summary>
		/// Get recurring calendar items whose series ends after
		/// the BaseDate.
		/// </summary>
		protected override void SetRestrictions(IFolder folder)
		{
			folder.RestrictIpmClass(CALENDAR_MESSAGE_CLASS);
			// SeriesEndTime and IsRecurring are read from Properties, so GetPropertiesToQuery must
			// have mapped them first.
			folder.AddRestriction(Properties[(int)CalendarPropIndex.SeriesEndTime],
			                      (uint) MapiRelOp.GT,
			                      _baseDate);
			folder.AddRestriction(Properties[(int)CalendarPropIndex.IsRecurring],
			                      (uint) MapiRelOp.EQ,
			                      true);
		}

		/// <summary>
		/// Get non recurring calendar items that end after
		/// the BaseDate.
		/// </summary>
		protected override void SetAlternativeRestrictions(IFolder folder)
		{
			folder.RestrictIpmClass(CALENDAR_MESSAGE_CLASS);
			folder.AddRestriction(Properties[(int) CalendarPropIndex.End],
			                      (uint) MapiRelOp.GT,
			                      _baseDate);
			folder.AddRestriction(Properties[(int) CalendarPropIndex.IsRecurring],
			                      (uint) MapiRelOp.EQ,
			                      false);
		}

		private void AppendNames(StringBuilder sb, string separator, string names)
		{
			// The separator goes in only when both sides are non-empty, so there is no leading or
			// trailing "; ".
			if (names.Length > 0 && sb.Length > 0)
			{
				sb.Append(separator);
			}
			sb.Append(names);
		}

		/// <summary>
		/// Convert the given row, typically obtained from querying a table 
		/// in the calendar folder, into a CalendarEntry object.
		/// </summary>
		protected override object ConvertObject(IRow row)
		{
			string subject = "Unknown";
			try
			{
				using (ResultRowAdapter rowAdapter = new ResultRowAdapter(row, Folder, 1))
				{
					subject = rowAdapter.GetString((int)CalendarPropIndex.Subject);

					CalendarEntry calendarEntry = new CalendarEntry();
					// The calendarEntry's allAttendees string is comprised of the
					// concatenation of all of these fields.
					// PR_DISPLAY_TO :: PR_DISPLAY_CC
					StringBuilder allAttendees = new StringBuilder();
					allAttendees.Append(rowAdapter.GetString((int)CalendarPropIndex.DisplayTo));
					AppendNames(allAttendees, "; ", rowAdapter.GetString((int)CalendarPropIndex.DisplayCc));
					calendarEntry.AllAttendees = allAttendees.ToString();

					calendarEntry.CreatedTime = rowAdapter.GetDateTime((int)CalendarPropIndex.CreationTime);
					calendarEntry.EndTime = rowAdapter.GetDateTime((int)CalendarPropIndex.End);
					calendarEntry.EntryID = rowAdapter.GetString((int)CalendarPropIndex.RecordKey);
					calendarEntry.IsAllDayEvent = rowAdapter.GetBool((int)CalendarPropIndex.AllDayEvent);
					calendarEntry.LastModifiedTime = rowAdapter.GetDateTime((int)CalendarPropIndex.LastModificationTime);
					calendarEntry.Location = rowAdapter.GetString((int)CalendarPropIndex.Location);
					calendarEntry.Notes = rowAdapter.GetString((int)CalendarPropIndex.Body);

					// A body of exactly 255 characters is taken as cut off in the row, so it is
					// read in full from the message.
					if (calendarEntry.Notes.Length == 255)
					{
						// notes length is more than 255 chars. let's get it from MapiMessage
						calendarEntry.Notes = rowAdapter.MapiMessage.GetProperty((uint)MapiPropTags.PR_BODY_W).ToString();
					}

					calendarEntry.Organizer = rowAdapter.GetString((int)CalendarPropIndex.SentRepresentingName);
					// The organizer falls back to the sender name only when the sent-representing
					// name is empty.
					if (calendarEntry.Organizer.Length == 0)
					{
						calendarEntry.Organizer = rowAdapter.GetString((int)CalendarPropIndex.SenderName);
					}
					if (rowAdapter.GetBool((int)CalendarPropIndex.ReminderSet))
					{
						calendarEntry.ReminderMinutesBeforeStart = (int)rowAdapter[(int)CalendarPropIndex.ReminderMinutesBeforeStart];
					}
					else
					{
						// A value of −1 marks "no reminder", so 0 can still mean a reminder at the
						// start time.
						calendarEntry.ReminderMinutesBeforeStart = -1;
					}

					calendarEntry.StartTime = rowAdapter.GetDateTime((int)CalendarPropIndex.Start);
					calendarEntry.Subject = subject;

					// get recurring calendar entry info
					bool isRecurring = (bool)rowAdapter[(int)CalendarPropIndex.IsRecurring];
					int recurrenceType = 0;

					try
					{
						recurrenceType = (int)rowAdapter[(int)CalendarPropIndex.RecurrenceType];
					}
					catch
					{
						// Exchange 2003 doesn't like the PR_RECURRENCE_TYPE.
						// Try to parse it from the blob data instead
						try
						{
							byte[] recurData = rowAdapter.GetByteArray((int)CalendarPropIndex.RecurrenceStateData);
							if (recurData != null && recurData.Length >= 5)
							{
								// The byte at offset 4 is mapped to the type codes used by
								// DecodeRecurrence. Any other value leaves the entry
								// non-recurring.
								switch (recurData[4])
								{
									case 0x0a: recurrenceType = 1;  break;
									case 0x0b: recurrenceType = 2;  break;
									case 0x0c: recurrenceType = 3;  break;
									case 0x0d: recurrenceType = 4;  break;
									default: recurrenceType = 0; break;
								}
							}
						}
						catch
						{
							logger.Warn("Failed to parse both Recurrence Type and Recurrence State.." +
								"default the calendar entry '" + subject +
								"' to non recurrence");
							recurrenceType = (int)RecurrenceType.None;
						}
					}

					// Both the flag and a known type are required. A failure inside
					// DecodeRecurrence reaches the outer catch, and the whole entry is then
					// dropped as null.
					if (isRecurring && recurrenceType != (int)RecurrenceType.None)
					{
						calendarEntry.IsRecurringEvent = true;
						calendarEntry.RecurrencePattern =
							DecodeRecurrence(calendarEntry, rowAdapter, recurrenceType);
						// The series end overwrites any end date set by the type-specific
						// decoders.
						calendarEntry.RecurrencePattern.PatternEndDate =
							rowAdapter.GetDateTime((int)CalendarPropIndex.SeriesEndTime);
					}
					else
					{
						calendarEntry.IsRecurringEvent = false;
					}

					return calendarEntry;
				}
			}
			catch (Exception exception)
			{
				logger.Warn("Unable to parse calendar entry '" + subject +
				            "'", exception);
				return null;
			}
		}

		/// <summary>
		/// Decode a recurrence structure encoded using an undocumented Exchange ME 
		/// compression algorithm.
		/// </summary>
		private RecurrencePattern DecodeRecurrence(CalendarEntry entry, ResultRowAdapter adapter, int iRecurrenceType)
		{
			RecurrencePattern pattern =
				new RecurrencePattern(entry);

			// It's the undocumented format of 'mystery data'!
			byte[] sbMysteryData =
				adapter.GetByteArray((int)CalendarPropIndex.RecurrenceStateData);

			try
			{
				switch (iRecurrenceType)
				{
					// Unreachable from ConvertObject, which only calls with a type other than
					// None.
					case (int)RecurrenceType.None:  //no recurrence type
						return null;
					case (int)RecurrenceType.Daily:  //has recurrence type
						pattern.RecurrenceType = RecurrenceType.Daily;
						DecodeDailyRecurrence(sbMysteryData, adapter, pattern);
						break;
					case (int)RecurrenceType.Weekly:  //has recurrence type
						pattern.RecurrenceType = RecurrenceType.Weekly;
						DecodeWeeklyRecurrence(sbMysteryData, adapter, pattern);
						break;
					case (int)RecurrenceType.MonthlyFixed:  //has recurrence type
						DecodeMonthlyRecurrence(sbMysteryData, adapter, pattern);
						break;
					case 4:  //has yearly recurrence type
						DecodeYearlyRecurrence(sbMysteryData, adapter, pattern);
						break;
					default:
						throw new ApplicationException("Unknown recurrence type." + iRecurrenceType);
				}

				return pattern;
			}
			catch (Exception exception)
			{
				// The raw blob goes into the log as Base64 so that unparsed data can be examined
				// later.
				string sbString = System.Convert.ToBase64String(sbMysteryData);
				logger.Error("Can't parse recurrence data of type " + iRecurrenceType + " in '" + entry.Subject + "'\n" + sbString);
				throw new ApplicationException("Unable to decode recurrence of type " + iRecurrenceType +
					" in entry '" + entry.Subject + "'", exception);
			}
		}

		/// <summary>
		/// Decode recurrence data of type Daily.
		/// </summary>
		private void DecodeDailyRecurrence(byte[] sbMysteryData, ResultRowAdapter adapter, RecurrencePattern pattern)
		{
			// The interval in minutes is stored at byte 14; a value of 1
			// means every workday. The exception data follows.

			int kiByteWorkdayFreq = 14;
			int kiByteMysteryData = 26;

			// The daily interval is stored in minutes. For example, 2880 / 1440 gives every 2
			// days. The value 1 is the workday case: it is turned into a weekly pattern, and its
			// block is 4 bytes longer.
			uint interval = BitConverter.ToUInt32(sbMysteryData, kiByteWorkdayFreq);

			if (interval == 0x01)   //Check for workday type
			{
				pattern.RecurrenceType = RecurrenceType.Weekly;
				pattern.DayOfWeekMask = 0x3e;
				pattern.Interval = 0x01;
				kiByteMysteryData += 4;
			}
			else
			{
				pattern.Interval = (int)(interval / (1440));	//# of minutes in a day
			}

			// The +8 skips past the fixed fields to the exception count, which is read as a UInt32
			// at that offset.
			DecodeExceptions(sbMysteryData, kiByteMysteryData + 8, adapter, pattern);
		}

		/// <summary>
		/// Decode recurrence data of type Weekly.
		/// </summary>
		private void DecodeWeeklyRecurrence(byte[] sbMysteryData, ResultRowAdapter adapter, RecurrencePattern pattern)
		{
			// The interval is stored at byte 14 and the day of the week
			// mask at byte 22. The exception data follows.

			int kiByteDayOfWeekMask = 22;
			int kiByteInterval = 14;
			int kiByteMysteryData = 30;

			pattern.DayOfWeekMask = sbMysteryData[kiByteDayOfWeekMask];
			pattern.Interval = (int)BitConverter.ToUInt32(sbMysteryData, kiByteInterval);
			DecodeExceptions(sbMysteryData, kiByteMysteryData + 8, adapter, pattern);
		}

		/// <summary>
		/// Decode recurrence data of type Monthly.
		/// </summary>
		private void DecodeMonthlyRecurrence(byte[] sbMysteryData, ResultRowAdapter adapter, RecurrencePattern pattern)
		{
			// The interval is stored at byte 14, the day of the month (or the
			// day of the week mask) at byte 22 and the occurrence at byte 26.
			// Occurrence values from 0x2021 on mean a specific day of the month.

			int kiByteInterval = 14;
			int kiByteDayOfMonth = 22;
			int kiByteOccur = 26;
			int kiByteDayOfWeek = kiByteDayOfMonth;

			int kiByteMysteryData = 30;

			uint occur = BitConverter.ToUInt32(sbMysteryData, kiByteOccur);

			pattern.Interval = (int)BitConverter.ToUInt32(sbMysteryData, kiByteInterval);

			// At or above this value, a fixed day of the month is read from byte 22. Below it, the
			// value is an ordinal, byte 22 is a day-of-week mask, and the block is 4 bytes longer.
			if (occur >= 0x2021)  // occurs on a specific day (monthly)
			{
				pattern.RecurrenceType = RecurrenceType.MonthlyFixed;
				pattern.DayOfMonth = (int)BitConverter.ToUInt32(sbMysteryData, kiByteDayOfMonth);
			}
			else  // occurs on a day of the week or a ordinal day of the month (day->month)
			{
				pattern.RecurrenceType = RecurrenceType.MonthlyDayOfWeek;
				pattern.DayOrdinal = (int)occur;
				pattern.DayOfWeekMask = (int)BitConverter.ToUInt32(sbMysteryData, kiByteDayOfWeek);
				kiByteMysteryData += 4;
			}

			DecodeExceptions(sbMysteryData, kiByteMysteryData + 8, adapter, pattern);
		}

		/// <summary>
		/// Decode recurrence data of type Yearly.
		/// </summary>
		private void DecodeYearlyRecurrence(byte[] sbMysteryData, ResultRowAdapter adapter, RecurrencePattern pattern)
		{
			// The month's start (minutes since the beginning of the year) is
			// stored at byte 10, the day of the month (or the day of the week
			// mask) at byte 22 and the occurrence at byte 26.

			int kiByteMonthStartDays = 10;
			uint[] kiDaysInMonthOfYear =
				new uint[] {31,28,31,30,31,30,31,31,30,31,30,31};	// leap years are not supported

			int kiByteDayOfMonth = 22;
			int kiByteOccur = 30;
			int kiByteMysteryData = kiByteOccur;

			// The month is found by matching whole-month sums of a non-leap year. For example,
			// 44640 (31 × 1440) gives index 1, and 0 gives index 0. A value that matches no month
			// start falls back to 0 below.
			uint minutesSinceYearStart = BitConverter.ToUInt32(sbMysteryData, kiByteMonthStartDays);

			uint monthsSumOfDays = 0;
			uint kiMonthOfYear = 0xffffffff;

			for (uint iMonth = 0; iMonth < 12; iMonth++)
			{
				if (minutesSinceYearStart == monthsSumOfDays)
				{
					kiMonthOfYear = iMonth;
					break;
				}
				monthsSumOfDays += kiDaysInMonthOfYear[iMonth] * 24 * 60;
			}

			// this happens with leap years
			if (kiMonthOfYear == 0xffffffff)
			{
				kiMonthOfYear = 0;
			}

			pattern.MonthOfYear = (int)kiMonthOfYear;

			int kiByteDayOfWeek = 26;

			// The occurrence is read at byte 26, while kiByteOccur (30) only sets where the
			// exception data begins.
			uint occur = BitConverter.ToUInt32(sbMysteryData, kiByteDayOfWeek);

			if (occur >= 0x2021)	// occurs on a specific day (yearly)
			{
				pattern.RecurrenceType = RecurrenceType.YearlyFixed;
				pattern.DayOfMonth = (int)BitConverter.ToUInt32(sbMysteryData, kiByteDayOfMonth);
			}
			else  // occurs on day->month (monthly) OR day->year (yearly)
			{
				pattern.RecurrenceType = RecurrenceType.YearlyDayOfWeek;
				pattern.DayOrdinal = (int)occur;
				pattern.DayOfWeekMask = (int)BitConverter.ToUInt32(sbMysteryData, kiByteDayOfMonth);
				kiByteMysteryData += 4;
			}

			DecodeExceptions(sbMysteryData, kiByteMysteryData + 8, adapter, pattern);
		}

		/// <summary>
		/// Decode exceptions to recurrence, excluding date modifications.
		/// </summary>
		private void DecodeExceptions(byte[] sbMysteryData, int offset, ResultRowAdapter adapter, RecurrencePattern pattern)
		{
			try
			{
				// A blob that ends at or before the offset means there is no exception block. The
				// pattern is returned without exceptions.
				if (offset >= sbMysteryData.Length)
				{
					return;
				}

				System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(sbMysteryData));
				reader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);

				int copyCount = (int)reader.ReadUInt32();
				if (copyCount == 0)
				{
					return;
				}

				// SortedList to contain all of the calendar recurrance exceptions
				// The DateTime will be the start of the *original* date of the exception
				SortedList changes = new SortedList(copyCount + 1);

				// We get the patterns start DateTime from Exchange in local time.
				// To get its time of day we:
				//  1) Add the timeZone Offset to the value; this will get us faux-UTC (not really utc, because it
				//     won't be adjusted for daylight savings time
				//  2) Chop it down to HH:mm:ss, to extract the *time* -- not the date
				//  3) Subtract the time-zone offset to put it back into local time


				// Compute the recurrance patterns start time of day
				TimeSpan tzOffSet = ParseTimeZone(adapter.GetString((int)CalendarPropIndex.TimeZone));
				// Worked example: start 09:00 with tzOffSet +08:00 gives 17:00, so baseTime is
				// 17:00 − 8:00 = 09:00. With −05:00, a 22:00 start becomes 03:00 the next day, and
				// baseTime is 03:00 − 5:00 = −02:00. The span can be negative, and DateTime.Add
				// accepts that.
				DateTime startTime = pattern.Owner.StartTime.Add(tzOffSet);		// Increment by tz offset
				TimeSpan baseTime = new TimeSpan(startTime.Hour, startTime.Minute, startTime.Second);	// get time
				baseTime = baseTime.Subtract(tzOffSet);							// decrement into *local* time

				// Every original occurrence date after _baseDate becomes a key with a null value.
				// Duplicate dates collapse into one key. Occurrences that no override fills in
				// keep a null entry.
				for (int i = 0; i < copyCount; i++)
				{
					// Low endian:  The Mystery bytes are 'minutes since January 1, 1601'. 
					DateTime baseDate = DecodeMysteryTime(reader.ReadUInt32());
					DateTime exceptionStart = baseDate.Add(baseTime);

					// Exceptions that start on or before _baseDate are dropped. Their overrides
					// are then skipped as well, because the ContainsKey check fails.
					if (exceptionStart.CompareTo(_baseDate) > 0)
					{
						changes[exceptionStart] = null;
					}
				}

				changes.TrimToSize();

				// Get overrides
				MapiPropTags[] kaattachOverrideCols =
					new MapiPropTags[] { MapiPropTags.PR_ATTACH_NUM, MapiPropTags.PR_EXCEPTION_STARTTIME };

				MapiWrapper.IResultSet embeddedCalendarItems = adapter.MapiMessage.QueryAttachments(kaattachOverrideCols);

				try
				{
					while (embeddedCalendarItems.MoveNext())
					{
						int attachment = (int)embeddedCalendarItems.Current().Item(0);
						DateTime exceptionDate = (DateTime)ResultRowAdapter.SafeCast(
							embeddedCalendarItems.Current().Item(1), typeof(DateTime), DateTime.MaxValue);

						// skip attachments without a valid exception start time
						if (exceptionDate.Year <= 4500)
						{
							IMessageAttachment messageAttachment = adapter.MapiMessage.OpenAttachment((uint)attachment);
							IMapiMessage attachmentMessage = messageAttachment.OpenEmbeddedMessage();
							try
							{
								using (ResultRowAdapter exceptionAdapter = new ResultRowAdapter(attachmentMessage.GetProperties(Properties), Folder, -1))
								{
									DateTime overrideTime = exceptionAdapter.GetDateTime((int)CalendarPropIndex.OriginalStart);
									DateTime overrideEndTime = exceptionAdapter.GetDateTime((int)CalendarPropIndex.End);

									// An override is applied only if its original start matches a
									// key exactly, to the tick, and it still ends after _baseDate.
									if (!changes.ContainsKey(overrideTime) ||
										overrideEndTime.CompareTo(_baseDate) <= 0)
									{
										continue;
									}

									CalendarEntry overrideEntry = (CalendarEntry)pattern.Owner.Clone();
									// The EntryID suffix uses the original start's ticks, so each
									// override gets an ID that is distinct per occurrence and
									// stable across reads.
									overrideEntry.EntryID = pattern.Owner.EntryID + "." + overrideTime.Ticks;
									overrideEntry.LastModifiedTime = (DateTime)messageAttachment.GetProperty((uint)MapiPropTags.PR_LAST_MODIFICATION_TIME);
									overrideEntry.CreatedTime = (DateTime)messageAttachment.GetProperty((uint)MapiPropTags.PR_CREATION_TIME);

									changes[overrideTime] = OverrideEntry(exceptionAdapter, overrideEntry);
								}
							}
							finally
							{
								// Both the message and the attachment are closed on every path,
								// including the continue above.
								attachmentMessage.Close();
								messageAttachment.Close();
							}
						}
					}
				}
				finally
				{
					embeddedCalendarItems.Close();
				}

				ArrayList exceptions = new ArrayList(changes.Count);
				foreach (DictionaryEntry entry in changes)
				{
					exceptions.Add(new RecurrenceException((DateTime)entry.Key, (CalendarEntry)entry.Value));
				}
				pattern.Exceptions = exceptions;
			}
			catch (Exception e)
			{
				logger.Warn("Unable to decode exceptions for entry '" + pattern.Owner.Subject + "'. Exception list dropped.", e);
			}
		}

		/// <summary>
		/// Update the given CalendarEntry with properties in the given ResultRowAdapter.
		/// </summary>
		private CalendarEntry OverrideEntry(ResultRowAdapter propVals, CalendarEntry entry)
		{
			// Overrides can't change IsRecurring or RecurrenceType, so don't bother redecoding them.
			entry.StartTime = propVals.GetDateTime((int)CalendarPropIndex.Start);
			entry.EndTime = propVals.GetDateTime((int)CalendarPropIndex.End);

			StringBuilder allAttendees = new StringBuilder();
			allAttendees.Append(propVals.GetString((int)CalendarPropIndex.DisplayTo));
			AppendNames(allAttendees, "; ", propVals.GetString((int)CalendarPropIndex.DisplayCc));
			// When the exception's attendees are empty, the attendees copied from the series are
			// kept.
			if (allAttendees.Length > 0)
			{
				entry.AllAttendees = allAttendees.ToString();
			}

			object val = propVals[(int)CalendarPropIndex.AllDayEvent];
			// Each field is overwritten only when the exception row holds a value of the expected
			// type. Otherwise the value cloned from the series stays.
			if (val is bool)
			{
				entry.IsAllDayEvent = (bool)val;
			}

			val = propVals[(int)CalendarPropIndex.Location];
			if (val is string)
			{
				entry.Location = (string)val;
			}

			val = propVals[(int)CalendarPropIndex.Body];
			if (val is string)
			{
				entry.Notes = (string)val;
			}

			val = propVals[(int)CalendarPropIndex.ReminderSet];
			if (val is bool)
			{
				if ((bool)val)
				{
					// This is set to 0 only as a "reminder on" marker. The minutes read next
					// replace it when present.
					entry.ReminderMinutesBeforeStart = 0;
				}
				else
				{
					entry.ReminderMinutesBeforeStart = -1;
				}
			}

			val = propVals[(int)CalendarPropIndex.ReminderMinutesBeforeStart];
			if (entry.ReminderMinutesBeforeStart >= 0 && val is int)
			{
				entry.ReminderMinutesBeforeStart = (int)val;
			}

			val = propVals[(int)CalendarPropIndex.Subject];
			if (val is string)
			{
				entry.Subject = (string)val;
			}

			return entry;
		}

		/// <summary>
		/// Decode Undocumented "mystery time" which is stored as minutes since January 1, 1601
		/// </summary>
		private DateTime DecodeMysteryTime(uint minutes)
		{
			long newticks = minutes;

			// we have minutes, convert to file time ticks
			newticks *= 60;   // minutes -> seconds
			newticks *= 1000 * 10000;   // seconds -> 100-nanosecond intervals
			return DateTime.FromFileTimeUtc(newticks);
		}

		/// <summary>
		/// Parse an Exchange Time Zone string into a TimeSpan suitable for use
		/// with a DateTime.
		/// </summary>
		/// <param name="tzStr"> A Time zone string usually extracted from a 
		/// calendar entry</param>
		private TimeSpan ParseTimeZone(string tzStr)
		{
			if (tzStr.StartsWith("(GMT+") || tzStr.StartsWith("(GMT-"))
			{
				// parse (GMT+08:00)..ignore details
				int hours = int.Parse(tzStr.Substring(5, 2));
				int minutes = int.Parse(tzStr.Substring(8, 2));
				TimeSpan tspan = new TimeSpan(hours, minutes, 0);
				if (tzStr[4] != '+')
				{
					tspan = tspan.Negate();
				}
				return tspan;
			}
			return new TimeSpan(0);
		}
	}
}
