using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.EWS.Synchronization.CalendarSync;
using TELLERA.Utils.Collections;
using MailboxFolder = TELLERA.Components.Synchronization.Mailbox.Folder;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// One user's mailbox opened through EWS (<see cref="EWSMailboxProvider.ConnectToMailbox"/>):
    /// its contacts, calendar entries, personal distribution lists and messages, and the services
    /// IMapiMailboxService and IAuthTokenStore.
    /// </summary>
    public class EWSMailboxSyncSession : IMailboxSyncSession
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(EWSMailboxSyncSession));

        private static readonly PropertySet ContactProperties = new PropertySet(
            ExtendedProperties.PR_RECORD_KEY, ExtendedProperties.PR_LAST_MODIFICATION_TIME, ExtendedProperties.PR_CREATION_TIME,
            ExtendedProperties.PR_DISPLAY_NAME, ExtendedProperties.PR_BODY, OutlookContactExtendedProps.TITLE, OutlookContactExtendedProps.COMPANY_NAME,
            OutlookContactExtendedProps.BUSINESS_ADDRESS_STREET, OutlookContactExtendedProps.BUSINESS_ADDRESS_CITY,
            OutlookContactExtendedProps.BUSINESS_ADDRESS_STATE_OR_PROVINCE, OutlookContactExtendedProps.BUSINESS_ADDRESS_POSTAL_CODE,
            OutlookContactExtendedProps.HOME_ADDRESS_STREET, OutlookContactExtendedProps.HOME_ADDRESS_CITY,
            OutlookContactExtendedProps.HOME_ADDRESS_STATE_OR_PROVINCE, OutlookContactExtendedProps.HOME_ADDRESS_POSTAL_CODE,
            OutlookContactExtendedProps.HOME_TELEPHONE_NUMBER, OutlookContactExtendedProps.BUSINESS_TELEPHONE_NUMBER,
            OutlookContactExtendedProps.MOBILE_TELEPHONE_NUMBER, OutlookContactExtendedProps.BUSINESS_FAX_NUMBER,
            OutlookContactExtendedProps.EMAIL1_ADDRESS, OutlookContactExtendedProps.EMAIL2_ADDRESS, OutlookContactExtendedProps.EMAIL3_ADDRESS,
            OutlookContactExtendedProps.WORK_ADDRESS_STREET, OutlookContactExtendedProps.WORK_ADDRESS_CITY,
            OutlookContactExtendedProps.WORK_ADDRESS_STATE_OR_PROVINCE, OutlookContactExtendedProps.WORK_ADDRESS_POSTAL_CODE);

        private readonly IFolderHelper _folderHelper;
        private readonly UserAccount _user;
        private ServiceContainer _services = new ServiceContainer();

        public EWSMailboxSyncSession(ExchangeService service, IFolderHelper folderHelper, UserAccount user)
        {
            _folderHelper = folderHelper;
            _user = user;
            // The services are made when first asked for; the container disposes them with the session.
            _services.AddService(typeof(IMapiMailboxService), (container, type) => new EwsMailboxService(_folderHelper));
            _services.AddService(typeof(IAuthTokenStore), (container, type) => new EWSAuthTokenStore(service));
        }

        public object GetService(Type serviceType)
        {
            return _services.GetService(serviceType);
        }

        public void Dispose()
        {
            if (_services != null)
            {
                _services.Dispose();
                _services = null;
            }
        }

        #region Contacts

        public int GetCountOfContacts()
        {
            return _folderHelper.RecursiveGetFolderItemsCount(ContactsFolderId, SearchFilters.Contacts);
        }

        public IList GetAllContacts()
        {
            return GetContacts(SearchFilters.Contacts);
        }

        public IList GetModifiedContacts(DateTime modifiedSince)
        {
            return GetContacts(new SearchFilter.SearchFilterCollection(LogicalOperator.And, SearchFilters.Contacts,
                new SearchFilter.IsGreaterThanOrEqualTo(ExtendedProperties.PR_LAST_MODIFICATION_TIME, modifiedSince)));
        }

        private FolderId ContactsFolderId
        {
            get { return _folderHelper.BindToWellKnownFolder(WellKnownFolderName.Contacts).Id; }
        }

        private IList GetContacts(SearchFilter filter)
        {
            return _folderHelper.RecursiveGetFolderItems<Item>(ContactsFolderId, filter).Select(ConvertContact).Where(c => c != null).ToList();
        }

        /// <summary>
        /// The contact as the contacts sync reads it; the work address stands in for an empty
        /// business address, field by field. A contact that can't be read is left out.
        /// </summary>
        private static ContactAccount ConvertContact(Item item)
        {
            try
            {
                item.Load(ContactProperties);
                Func<ExtendedPropertyDefinition, string> text = p => item.TryGetLoadedProperty(p, string.Empty);
                Func<ExtendedPropertyDefinition, ExtendedPropertyDefinition, string> either = (p, q) => string.IsNullOrEmpty(text(p)) ? text(q) : text(p);
                var contact = new ContactAccount
                {
                    name = text(ExtendedProperties.PR_DISPLAY_NAME),
                    notes = text(ExtendedProperties.PR_BODY),
                    contactID = ConvertHelper.ByteArrayToString(item.TryGetLoadedProperty<byte[]>(ExtendedProperties.PR_RECORD_KEY, null)),
                    title = text(OutlookContactExtendedProps.TITLE),
                    company = text(OutlookContactExtendedProps.COMPANY_NAME),
                    workAddress = either(OutlookContactExtendedProps.BUSINESS_ADDRESS_STREET, OutlookContactExtendedProps.WORK_ADDRESS_STREET),
                    workCity = either(OutlookContactExtendedProps.BUSINESS_ADDRESS_CITY, OutlookContactExtendedProps.WORK_ADDRESS_CITY),
                    workState = either(OutlookContactExtendedProps.BUSINESS_ADDRESS_STATE_OR_PROVINCE, OutlookContactExtendedProps.WORK_ADDRESS_STATE_OR_PROVINCE),
                    workPostalCode = either(OutlookContactExtendedProps.BUSINESS_ADDRESS_POSTAL_CODE, OutlookContactExtendedProps.WORK_ADDRESS_POSTAL_CODE),
                    homeAddress = text(OutlookContactExtendedProps.HOME_ADDRESS_STREET),
                    homeCity = text(OutlookContactExtendedProps.HOME_ADDRESS_CITY),
                    homeState = text(OutlookContactExtendedProps.HOME_ADDRESS_STATE_OR_PROVINCE),
                    homePostalCode = text(OutlookContactExtendedProps.HOME_ADDRESS_POSTAL_CODE),
                    homePhone = text(OutlookContactExtendedProps.HOME_TELEPHONE_NUMBER),
                    workPhone = text(OutlookContactExtendedProps.BUSINESS_TELEPHONE_NUMBER),
                    cellPhone = text(OutlookContactExtendedProps.MOBILE_TELEPHONE_NUMBER),
                    fax = text(OutlookContactExtendedProps.BUSINESS_FAX_NUMBER),
                    CreatedTime = item.TryGetLoadedProperty(ExtendedProperties.PR_CREATION_TIME, DateTime.MinValue),
                    LastModifiedTime = item.TryGetLoadedProperty(ExtendedProperties.PR_LAST_MODIFICATION_TIME, DateTime.MinValue),
                };
                // The three slots are added even when empty, so each address keeps its place.
                contact.emailAddresses.Add(text(OutlookContactExtendedProps.EMAIL1_ADDRESS));
                contact.emailAddresses.Add(text(OutlookContactExtendedProps.EMAIL2_ADDRESS));
                contact.emailAddresses.Add(text(OutlookContactExtendedProps.EMAIL3_ADDRESS));
                return contact;
            }
            catch (Exception exception)
            {
                logger.Warn("Unable to read contact " + item.Id, exception);
                return null;
            }
        }

        #endregion

        #region Calendar

        /// <summary>
        /// The appointments of the calendar and its subfolders still to come after the base date:
        /// recurring ones whose series ends after it, single ones that end after it.
        /// </summary>
        private static SearchFilter CalendarFilter(DateTime baseDate)
        {
            return new SearchFilter.SearchFilterCollection(LogicalOperator.Or,
                new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                    new SearchFilter.IsEqualTo(OutlookCalendarExtendedProps.IS_RECURRING, true),
                    new SearchFilter.IsGreaterThan(OutlookCalendarExtendedProps.SERIES_END_TIME, baseDate)),
                new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                    new SearchFilter.IsEqualTo(OutlookCalendarExtendedProps.IS_RECURRING, false),
                    new SearchFilter.IsGreaterThan(OutlookCalendarExtendedProps.END, baseDate)));
        }

        public int GetCountOfCalendarEntries(DateTime baseDate)
        {
            return _folderHelper.RecursiveGetFolderItemsCount(_folderHelper.GetCalendarFolder().Id, CalendarFilter(baseDate));
        }

        public IList GetAllCalendarEntries(DateTime baseDate)
        {
            return GetCalendarEntries(baseDate, CalendarFilter(baseDate));
        }

        public IList GetModifiedCalendarEntries(DateTime baseDate, DateTime modifiedSince)
        {
            return GetCalendarEntries(baseDate, new SearchFilter.SearchFilterCollection(LogicalOperator.And, CalendarFilter(baseDate),
                new SearchFilter.IsGreaterThanOrEqualTo(ExtendedProperties.PR_LAST_MODIFICATION_TIME, modifiedSince)));
        }

        private IList GetCalendarEntries(DateTime baseDate, SearchFilter filter)
        {
            CalendarFolder calendar = _folderHelper.GetCalendarFolder();
            // An appointment that can't be converted (null) is left out.
            return _folderHelper.RecursiveGetFolderItems<Appointment>(calendar.Id, filter)
                .Select(a => AppointmentConverter.ConvertAppointment(a, baseDate, calendar)).Where(e => e != null).ToList();
        }

        #endregion

        #region Personal distribution lists

        public IList GetAllPersonalDistributionLists()
        {
            return new EWSPDLSyncSession(_folderHelper).GetAllPersonalDistributionLists();
        }

        public int GetCountOfPersonalDistributionLists()
        {
            return new EWSPDLSyncSession(_folderHelper).GetCountOfPersonalDistributionLists();
        }

        #endregion

        #region Messages

        public IEnumerable<IMailMessage> GetMessages(MailboxFolder sourceFolder, MailMessageFilter filter)
        {
            return GetModifiedMessages(sourceFolder, filter, DateTime.MinValue);
        }

        /// <summary>
        /// A folder that can't be read gives no messages; the failure is logged.
        /// </summary>
        public IEnumerable<IMailMessage> GetModifiedMessages(MailboxFolder sourceFolder, MailMessageFilter filter, DateTime modifiedSince)
        {
            if (sourceFolder == null)
                throw new ArgumentNullException("sourceFolder");
            if (filter == null)
                throw new ArgumentNullException("filter");

            try
            {
                return MailFolder.GetMailFolder(sourceFolder, _folderHelper).GetModifiedMessages(filter, modifiedSince);
            }
            catch (Exception exception)
            {
                logger.Info("Failed to get the messages of the folder " + sourceFolder.Name + " for " + _user.DisplayName, exception);
                return Algorithms.Empty<IMailMessage>();
            }
        }

        public void ImportMessage(MailboxFolder destFolder, IMailMessage message, bool recoveringMessage)
        {
            try
            {
                using (var importer = new EWSMessageImporter(MailFolder.GetMailFolder(destFolder, _folderHelper), _user, _folderHelper))
                {
                    importer.ImportMessage(message, recoveringMessage);
                }
            }
            catch (Exception exception)
            {
                logger.Error("ImportMessage() failed for " + _user.DisplayName, exception);
                throw new ApplicationException("ImportMessage() failed for " + _user.DisplayName, exception);
            }
        }

        public void CreateFolder(string path)
        {
            MailFolder.CreateFolder(path, _folderHelper);
        }

        #endregion
    }
}
