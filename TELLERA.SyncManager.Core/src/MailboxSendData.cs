/*
 * Holds one user's calendar data ready for queuing. MailboxSendData fixes the count and user that
 * every package must report. CalendarSendData carries either a full entry list or separate new and
 * modified lists. The constructor used sets the send type, and TranslateObjects and CalendarCount
 * branch on it, reading only the lists that constructor filled.
 */
namespace TELLERA.SyncManager.Core
{
    using System;
    using TELLERA.Components.Synchronization.Directory;
    using TELLERA.Components.Synchronization;
    using System.Collections;

    public abstract class MailboxSendData
    {
        public abstract int GetCount();

        public abstract UserAccount User { get; }

        protected MailboxSendData()
        {
        }
    }

    public class CalendarSendData : MailboxSendData
    {
        private readonly SEND_TYPE m_type = SEND_TYPE.NO_TYPE;
        private readonly IList m_fullCalendarEntries;
        private readonly IList m_newCalendarEntries;
        private readonly IList m_modifiedCalendarEntries;
        private readonly UserAccount m_user;
        private readonly RunType m_runType;

        /// <summary>
        /// Full package, whose new and modified lists stay null.
        /// </summary>
        public CalendarSendData(UserAccount user, IList fullCalendarEntries, RunType runType)
        {
            this.m_type = SEND_TYPE.FULLS;
            this.m_user = user;
            this.m_fullCalendarEntries = fullCalendarEntries;
            this.m_runType = runType;
        }

        /// <summary>
        /// Diff package, whose full list stays null.
        /// </summary>
        public CalendarSendData(UserAccount user, IList newCalendarEntries, IList modifiedCalendarEntries, RunType runType)
        {
            this.m_type = SEND_TYPE.DIFFS;
            this.m_user = user;
            this.m_newCalendarEntries = newCalendarEntries;
            this.m_modifiedCalendarEntries = modifiedCalendarEntries;
            this.m_runType = runType;
        }

        /// <summary>
        /// Converts the package into the back end's form through the sync component. Diffs pass the
        /// modified list before the new one, and any other type goes as a full set; serial is
        /// passed through unchanged.
        /// </summary>
        public object TranslateObjects(string sourceName, SynchronizationComponent syncComponent, SyncStatusData status, int serial)
        {
            if (this.m_type == SEND_TYPE.DIFFS)
            {
                return syncComponent.TranslateChangedAndNewCalendarData(sourceName, this.m_user, this.m_modifiedCalendarEntries, this.m_newCalendarEntries, this.m_runType, serial);
            }

            return syncComponent.TranslateFullCalendarData(sourceName, this.m_user, this.m_fullCalendarEntries, this.m_runType, serial);
        }

        public override int GetCount()
        {
            return this.CalendarCount;
        }

        /// <summary>
        /// A full package counts its list and a diff sums both lists, so 3 modified and 2 new give
        /// 5. Any other type gives -1, and neither constructor sets one.
        /// </summary>
        public int CalendarCount
        {
            get
            {
                if (this.Type == SEND_TYPE.FULLS)
                {
                    return this.FullCalendarEntries.Count;
                }

                if (this.Type == SEND_TYPE.DIFFS)
                {
                    return this.ModifiedCalendarEntries.Count + this.NewCalendarEntries.Count;
                }

                return -1;
            }
        }

        public SEND_TYPE Type
        {
            get
            {
                return this.m_type;
            }
        }

        public override UserAccount User
        {
            get
            {
                return this.m_user;
            }
        }

        public IList FullCalendarEntries
        {
            get
            {
                return this.m_fullCalendarEntries;
            }
        }

        public IList NewCalendarEntries
        {
            get
            {
                return this.m_newCalendarEntries;
            }
        }

        public IList ModifiedCalendarEntries
        {
            get
            {
                return this.m_modifiedCalendarEntries;
            }
        }

        public RunType RunType
        {
            get
            {
                return this.m_runType;
            }
        }
    }
}
