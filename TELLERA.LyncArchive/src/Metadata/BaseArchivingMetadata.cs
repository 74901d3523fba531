/*
 * Holds the start and end of an archive time slice, with the rules for sizing it, moving it
 * forward and deciding whether it is due. UpdateEndDateTime, MoveArchiveTimeSlice and
 * IsOKToRunExport all measure against the same limit: local Now minus a trailing number of hours.
 */
using System;
using TELLERA.Components.Utils;

namespace TELLERA.LyncArchive.Metadata
{
    [Serializable]
    public class BaseArchivingMetadata
    {
        /// <summary>
        /// Both accessors of each date pass the value through TruncateMilliseconds, so writes and
        /// reads share the same normalisation.
        /// </summary>
        public DateTime StartDateTime
        {
            get { return DateTimeUtils.TruncateMilliseconds(_startDateTime); }
            set { _startDateTime = DateTimeUtils.TruncateMilliseconds(value); }
        }

        public DateTime EndDateTime
        {
            get { return DateTimeUtils.TruncateMilliseconds(_endDateTime); }
            set { _endDateTime = DateTimeUtils.TruncateMilliseconds(value); }
        }

        /// <summary>
        /// The end becomes the earlier of start plus archiveDaysRange days and the trailing limit.
        /// If that gap is shorter than minTimeSpan hours, the end is widened, possibly past the
        /// limit. Example: start 08:00, limit 09:30, range 1, minTimeSpan 2 first gives 09:30, a
        /// gap of 1 whole hour, so the end becomes 10:00.
        /// </summary>
        public void UpdateEndDateTime(int minTimeSpan, int archiveDaysRange, int trailingExportInHours)
        {
            DateTime limitDateTime =
                GetDateTimeNowMinusTrailingExportInHours(trailingExportInHours);
            DateTime archiveDateTime = StartDateTime.AddDays(archiveDaysRange);
            EndDateTime = archiveDateTime < limitDateTime ?
                          archiveDateTime : limitDateTime;

            TimeSpan ts = EndDateTime - StartDateTime;
            // Minutes and seconds are dropped, so 1h30 counts as 1 hour. A start past the limit
            // gives a negative count, which is always below a non-negative minTimeSpan.
            int totalHour = (ts.Days)*24 + ts.Hours;
            if (totalHour < minTimeSpan)
            {
                EndDateTime = StartDateTime.AddHours(minTimeSpan);
            }
        }

        public void MoveArchiveTimeSlice(int minTimeSpan, int archiveDaysRange, int trailingExportInHours)
        {
            // The start must be moved first, because UpdateEndDateTime builds the new end from
            // StartDateTime.
            StartDateTime = EndDateTime;
            UpdateEndDateTime(minTimeSpan, archiveDaysRange, trailingExportInHours);
        }

        public bool IsOKToRunExport(int trailingExportInHours)
        {
            DateTime limitDateTime =
               GetDateTimeNowMinusTrailingExportInHours(trailingExportInHours);
            if (EndDateTime > limitDateTime)
            {
                return false;
            }

            return true;
        }

        public DateTime GetDateTimeNowMinusTrailingExportInHours(int trailingExportInHours)
        {
            return DateTimeUtils.TruncateMilliseconds(DateTime.Now.AddHours(-(trailingExportInHours)));
        }
        #region FIELDS

        private DateTime _startDateTime;
        private DateTime _endDateTime;

        #endregion
    }
}
