/*
 * Sends synchronization data to the directory service. It checks whether a run may proceed, opens
 * and closes sync sessions, converts local user, contact, calendar, distribution-list and
 * BlackBerry mapping objects into the service's transport types, and then either calls the service
 * directly or writes XML chunk files through a SyncFileManager. The chunked paths run in a fixed
 * order: each Send call appends one file to the manager, and the matching Finish call zips all of
 * those files and uploads the archive to a URL built from the local registration's web-services
 * address. Nearly every method reads the registration key from the RegistrationComponent given to
 * the constructor, so LocalRegistration must be set before use. Most service calls are wrapped so
 * that any exception first disconnects the IDirectoryService and is then rethrown unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TELLERA.Components.Registration;
using TELLERA.Components.Serialization.Sync;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.DirectoryService;
using TELLERA.Datacenter.Services.Directory;
using log4net;
using CalendarEntry = TELLERA.Datacenter.Legacy.DirectoryService.CalendarEntry;
using ContactAccount = TELLERA.Datacenter.Legacy.DirectoryService.ContactAccount;
using UserAccount = TELLERA.Components.Synchronization.Directory.UserAccount;
using TopologyData = TELLERA.Components.Synchronization.Directory.TopologyData;

namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Keeps no per-run state beyond the service and registration references; the SyncFileManager
    /// passed into each chunk method is what carries files from the Send calls to the Finish call.
    /// </summary>
    public class SynchronizationComponent
    {
        /// <summary>
        /// Public integer codes that nothing inside this class references, so their meaning is
        /// settled between callers and the service.
        /// </summary>
        public const int DATA_TYPE_DIRECTORY = 0;
        public const int DATA_TYPE_CONTACTS = 1;
        public const int DATA_TYPE_CALENDAR = 2;
        public const int DATA_TYPE_PERSONAL_DISTRIBUTION_LISTS = 3;
        public const int DATA_TYPE_RIM  = 4;
        public const int DATA_TYPE_DIRECTORY_MAILING_LIST = 5;

        public const int BEGIN_SYNC_SUCCESS = 0;
        public const int BEGIN_SYNC_FAILURE = 1;
        public const int BEGIN_SYNC_DO_FULL = 2;

        public const int STATUS_RESULT_QUEUED = 0;
        public const int STATUS_RESULT_RUNNING = 1;
        public const int STATUS_RESULT_COMPLETED = 2;
        public const int STATUS_RESULT_FAILED = 3;

        /// <summary>
        /// One shared StringUtils instance backs every CleanString call below. Each call passes a
        /// descriptive label first and the value to clean second.
        /// </summary>
        public static StringUtils StringUtils = StringUtils.getInstance();
        private readonly ILog _logger = LogManager.GetLogger(typeof(SynchronizationComponent));

        private readonly RegistrationComponent _regComponent;
        /// <summary>
        /// Stays null until ProviderManager is first read.
        /// </summary>
        private ProviderManager _providerManager;

        public SynchronizationComponent(RegistrationComponent regComponent,
                                        IDirectoryService directoryService)
        {
            _regComponent = regComponent;
            Service = directoryService;
        }

        /// <summary>
        /// Set once in the constructor; every remote call in this class goes through it.
        /// </summary>
        public IDirectoryService Service { get; private set; }

        public IProviderManager ProviderManager
        {
            // The null-coalescing assignment creates the manager on the first read only, so later
            // reads return that same instance.
            get { return _providerManager ?? (_providerManager = new ProviderManager()); }
        }

        /// <summary>
        /// Sends the run type as its integer value. On any failure it disconnects and then uses a
        /// bare throw, so the caller still sees the original exception and stack trace. The other
        /// wrapped methods follow the same pattern.
        /// </summary>
        public bool CanSyncDirectory(RunType runType)
        {
            try
            {
                return Service.CanSyncDirectoryData(_regComponent.LocalRegistration.Key, (int) runType);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Same pattern as CanSyncDirectory, but asks about contact data for this registration key
        /// and run type.
        /// </summary>
        public bool CanSyncContacts(RunType runType)
        {
            try
            {
                return Service.CanSyncContactData(_regComponent.LocalRegistration.Key, (int) runType);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        public bool CanSyncCalendar(RunType runType)
        {
            try
            {
                return (Service.CanSyncContactData(_regComponent.LocalRegistration.Key, (int) runType));
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        public bool CanSyncRim(RunType runType)
        {
            try
            {
                return true;
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }


        /// <summary>
        /// Opens a sync session on the service for this serial number, source and data type. The
        /// service's BeginSyncResult is returned unchanged, so the caller decides how to act on it.
        /// </summary>
        public BeginSyncResult BeginDataSend(int serialNumber, int lastSerialNumber, String source, int dataType,
                                             RunType runType, bool isDiff)
        {
            try
            {
                return Service.BeginSync(_regComponent.LocalRegistration.Key, serialNumber,
                                         lastSerialNumber, source, dataType, (int) runType, isDiff);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Closes the session opened by BeginDataSend for the same serial, source and data type,
        /// and passes message along to the service.
        /// </summary>
        public void FinishDataSend(int serialNumber, String source, int dataType, RunType runType, String message)
        {
            try
            {
                Service.EndSync(_regComponent.LocalRegistration.Key, serialNumber, source, dataType, message);
            }
            catch
            {
                Service.Disconnect();

                throw;
            }
        }

        /// <summary>
        /// Alternative closing call with a different argument order. It also sends the current
        /// time, taken as UTC and converted to the machine's local time zone.
        /// </summary>
        public void OldFinishDataSend(int serialNumber, String source, int dataType, RunType runType, String message)
        {
            try
            {
                Service.FinishDataSend2(serialNumber, source, dataType, _regComponent.LocalRegistration.Key,
                                        DateTime.UtcNow.ToLocalTime(), message);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Returns the service's status for one serial number and data type, with no local
        /// interpretation.
        /// </summary>
        public SyncResult GetSyncStatus(int serialNumber, int dataType)
        {
            try
            {
                return Service.GetSyncStatus(_regComponent.LocalRegistration.Key, serialNumber, dataType);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Builds the upload target for the chunk archives. Example: with WebServicesUrl
        /// "&lt;host&gt;/ws/endpoint", serial 42, data type "users" and RunType.SCHEDULED, the
        /// result is "&lt;host&gt;/ws/xfile/sync/&lt;key&gt;/42/users/scheduled".
        /// </summary>
        private string BuildUrl(int serial, RunType runType, String dataType)
        {
            string registrationKey = _regComponent.LocalRegistration.Key;
            string wsUrl = _regComponent.LocalRegistration.WebServicesUrl;
            // Keeps everything before the last '/'. A WebServicesUrl that contains no '/' makes
            // LastIndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
            string host = wsUrl.Substring(0, wsUrl.LastIndexOf('/'));

            string url = string.Format("{0}/xfile/sync/{1}/{2}/{3}/{4}",
                                       host, registrationKey, serial, dataType, GetRunType(runType));
            return url;
        }

        /// <summary>
        /// Final step of the contact upload: it zips every file that SendContactData wrote into
        /// this manager and uploads the zip, with the given retry count and timeout.
        /// </summary>
        public void FinishContactData(int serial, String source, RunType runType, SyncFileManager syncFileManager, int maxNumUploadRetry, int uploadTimeOutInMinute )
        {
            try
            {
                // When the manager holds no files yet, it writes a file with only the opening and
                // closing contact wrapper. The archive is therefore never empty, even when the run
                // produced no contact data.
                if (syncFileManager.Count() < 1)
                {
                    FileStream fstream = syncFileManager.GetNextFile();
                    ContactDataWriter dataWriter = new ContactDataWriter(fstream);
                    dataWriter.beginWrite(XmlDataWriter.TAG_CONTACT, _regComponent.LocalRegistration.CustomerID, source);
                    dataWriter.endWrite();
                }
                // The zip file name passed here is the one the manager builds; the returned path
                // is what gets uploaded.
                string filename = syncFileManager.GenerateZip("contacts.zip");
                string url = BuildUrl(serial, runType, "contacts");
                _logger.Info("url "+ url);
                Service.UploadFile(url, filename, maxNumUploadRetry, uploadTimeOutInMinute);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Writes one contact chunk file and returns counts computed locally from the data, not a
        /// reply from the service.
        /// </summary>
        public DiffSavedResultSet SendContactData(ArrayList list, SyncFileManager syncFileManager)
        {
            try
            {

                // A null or empty list writes no file and falls through to the null return at the
                // end.
                if (list!= null &&
                    list.Count > 0 )
{
                    // ArrayList.CopyTo into a typed array throws InvalidCastException if any
                    // element is not a ContactData. That error is caught below, so it also
                    // triggers a disconnect.
                    ContactData[] data = new ContactData[list.Count];
                    list.CopyTo(data);

                    FileStream fstream = syncFileManager.GetNextFile();
                    ContactDataWriter dataWriter = new ContactDataWriter(fstream);
                    // The source name for the whole file comes from the first element only.
                    dataWriter.beginWrite(XmlDataWriter.TAG_CONTACT, _regComponent.LocalRegistration.CustomerID, data[0].sourceName);
                    dataWriter.write(data);
                    dataWriter.endWrite();

                    // One result per ContactData, with null arrays counted as zero. Example: 10
                    // full contacts, newContacts null and 2 updated give fullCount 10, newCount 0
                    // and updatedCount 2.
                    DiffSavedResultSet resultSet = new DiffSavedResultSet
                    {
                        results = data.Select(delegate(ContactData contactData) { return new DiffSavedResult(){fullCount = contactData.contacts==null? 0: contactData.contacts.Length, newCount = contactData.newContacts==null? 0 : contactData.newContacts.Length, updatedCount = contactData.updatedContacts==null? 0: contactData.updatedContacts.Length }; }).ToArray()
                    };
                    return resultSet;
                }
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
            return null;
        }

        /// <summary>
        /// Sends personal distribution lists directly to the service rather than through chunk
        /// files. A null list fails on list.Count inside the try, so it disconnects and rethrows.
        /// </summary>
        public PersonalDListResultWrapper SendPersonalDistributionLists(ArrayList list)
        {
            try
            {
                PersonalDListWrapper[] dListsData = new PersonalDListWrapper[list.Count];
                list.CopyTo(dListsData);
                return Service.SavePDLS(dListsData);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Sends calendar data directly and returns the service's own DiffSavedResultSet.
        /// SendContactData, by contrast, computes its counts locally.
        /// </summary>
        public DiffSavedResultSet SendCalendarData(ArrayList list)
        {
            try
            {
                CalendarData[] calData = new CalendarData[list.Count];
                list.CopyTo(calData);
                return Service.SendCalendarData(calData);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }


        /// <summary>
        /// Sends one chunk of BlackBerry user mappings for this serial number and wraps the
        /// service's reply in a ChunkResults.
        /// </summary>
        public ChunkResults SendRimData(List<RimUserMapping> list, RunType runType, int serial)
        {
            try
            {
                RimUserMapping[] data = null;

                data = new RimUserMapping[list.Count];
                // The log count is read before the copy, so it matches the array length.
                _logger.Debug("Sending " + list.Count + " BlackBerry items to tellera");
                list.CopyTo(data);

                RimData rimData = new RimData
                    {
                        key = _regComponent.LocalRegistration.Key,
                        userMappings = data,
                        scheduleData = null,
                        runType=(int)runType
                    };

                // Sends this chunk of mappings with no schedule data. The schedule is sent on its
                // own by SendRimScheduleToTELLERA.
                var results = Service.SendRimData(serial, rimData);

                return new ChunkResults(results);
            }
            catch 
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Closes the BlackBerry chunk sequence for this source and serial number. The schedule
        /// converted from status travels with the finish call, and the service's reply comes back
        /// as a ChunkResults.
        /// </summary>
        public ChunkResults FinishRimChunks(String sourceName, int serial, RunType runType, SyncStatusData status)
        {
            try
            {
                ScheduleData syncScheduleData = status.toTransportScheduleData();
                string key = _regComponent.LocalRegistration.Key;

                var results = Service.FinishedRimChunks(key, sourceName, serial, (int)runType, syncScheduleData);

                return new ChunkResults(results);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// The RimData object is built before the try block. A failure inside
        /// toTransportScheduleData therefore propagates without the error log and without a
        /// disconnect; only a failure of the send itself gets both.
        /// </summary>
        public void SendRimScheduleToTELLERA(string sourceName, RunType runType, SyncStatusData status, int serial)
        {
            var scheduleData = new RimData
            {
                    sourceName = sourceName,
                    key = _regComponent.LocalRegistration.Key,
                    scheduleData = status.toTransportScheduleData(),
                    runType = (int) runType,
                    userMappings = null
            };

            try
            {
                Service.SendRimData(serial, scheduleData);
            }
            catch (Exception e)
            {
                _logger.Error("Failed to send BlackBerry schedule", e);
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Sends the attribute list available for this registration key.
        /// </summary>
        public void SendUserAttributes(AttributeData[] attributes)
        {
            try
            {
                Service.SendAvailableAttributes(_regComponent.LocalRegistration.Key, attributes);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Returns only the name of each configured attribute, in the order the service returned
        /// them. A null reply fails on attributes.Length inside the try, so it disconnects and
        /// rethrows.
        /// </summary>
        public String[] GetUserAttributes()
        {
            try
            {
                AttributeData[] attributes = Service.GetSyncronizationAttributes(_regComponent.LocalRegistration.Key);
                String[] attributeNames = new string[attributes.Length];

                for(int i=0; i<attributes.Length ; i++)
                {
                    attributeNames[i] =   attributes[i].name;    
                }

                return attributeNames;
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Checks the user email address against the CPReport.
        ///     If the user is captured, then the user's envelope capture is set to "true", "false" otherwise.
        /// </summary>
        /// <param name="userAccounts">IList&lt;UserACcount&gt;</param>
        /// <param name="cpReport">CapturePolicyReport</param>
        private void CheckUsersAgainstCapturePolicy(IList userAccounts, CapturePolicyReport cpReport)
        {
            // A null report leaves the users without the TELLERAEnvelopeJournal attribute at all,
            // rather than setting it to "false".
            if (cpReport != null)
            {
                int userCount = userAccounts.Count;

                _logger.Debug("There are " + userCount + " users in this chunk that we are going to check against the CapturePolicy");

                for (int i = 0; i < userCount; i++)
                {
                    // Each element must be a UserAccount, otherwise the cast throws
                    // InvalidCastException. Nothing here catches that.
                    UserAccount user = (UserAccount)userAccounts[i];

                    // Only the first email address is checked against the capture policy. A user
                    // with no email address is not covered.
                    user.AddAttribute("TELLERAEnvelopeJournal", (user.EmailAddresses.Count > 0 && cpReport.IsUserEmailInCapturePolicy(user.EmailAddresses[0]) ? "true" : "false"));
                }
            }
        }

        /// <summary>
        /// Writes one directory chunk file. Nothing is uploaded until FinishUserAccountChunks zips
        /// the files. This method has no try block, so a failure here propagates without
        /// disconnecting the service.
        /// </summary>
        public void SendUserAccountChunkToTELLERA(String sourceName, int serial, RunType runType, IList userAccounts, SyncStatusData status, SyncFileManager syncFileManager, CapturePolicyReport cpReport)
        {
            // A null or empty chunk is only logged; no file is written for it.
            if (userAccounts == null || userAccounts.Count==0)
            {
                _logger.Warn(string.Format("Got {0} user account list.", userAccounts == null ? "null" : "zero-length"));
                return;
            }

            // check user accounts against the capture policy
            CheckUsersAgainstCapturePolicy(userAccounts, cpReport);


            int count = userAccounts.Count;
            // The capture-policy attribute is added before this conversion, so it is already on
            // each user when toTransportUserAccount runs.
            UserAccount2[] accounts = new UserAccount2[count];
            for (int i = 0; i < count; ++i)
            {
                accounts[i] = ((UserAccount)userAccounts[i]).toTransportUserAccount();
            }

            // Chunk files carry only accounts; schedule and configuration data stay null here.
            DirectoryData2 data = new DirectoryData2
            {
                sourceName = sourceName,
                accounts = accounts,
                key = _regComponent.LocalRegistration.Key,
                directoryConfigData = null,
                scheduleData = null,
                runType = (int)runType
            };

            // Each call takes a new file from the manager, so chunk N becomes file N in the
            // archive.
            FileStream fstream = syncFileManager.GetNextFile();
            DirectoryDataWriter dataWriter = new DirectoryDataWriter(fstream);
            dataWriter.beginWrite(XmlDataWriter.TAG_DIRECTORY, _regComponent.LocalRegistration.CustomerID, sourceName);
            dataWriter.Write(data);
            dataWriter.endWrite();
        }

        /// <summary>
        /// The first email address is the owner's primary email, so the user needs at least one
        /// address; otherwise indexing EmailAddresses[0] throws.
        /// </summary>
        public PersonalDListWrapper TranslatePersonalDistributionLists(UserAccount user, ProviderDistributionList[] sendDlists, String source, int serial, RunType runType)
        {
            var pdl = new PersonalDListWrapper
            {
                ownerPrimaryEmail = StringUtils.CleanString("pdlist email", user.EmailAddresses[0]),
                registrationKey = _regComponent.LocalRegistration.Key,
                runType=(int)runType,
                serialNumber=serial,
                pdls = TranslateDistributionLists(sendDlists, source, serial, runType)
            };
            // pdls is null when sendDlists is an empty array, so this loop is skipped. A null
            // sendDlists instead yields an empty array.
            if (pdl.pdls != null)
            {
                foreach(WSDistributionListData dl in pdl.pdls)
                {                    
                    //redundant with outer wrapper
                    dl.key    = "";
                    dl.source = "";                            
                }
            }

            return pdl;
        }

        /// <summary>
        /// Return rules: a null input gives an empty array, an empty array gives null, and any
        /// other input gives one translated entry per list, in input order.
        /// </summary>
        public WSDistributionListData[] TranslateDistributionLists(ProviderDistributionList[] sendDlists, String source, int serial, RunType runType)
        {
            if (sendDlists == null)
            {
                return new WSDistributionListData[0];
            }

            // translation
            WSDistributionListData[] dlData = new WSDistributionListData[sendDlists.Length];
            int index = 0;
            foreach (ProviderDistributionList item in sendDlists)
            {
                WSDistributionListData wsdl = new WSDistributionListData();
                dlData[index] = wsdl;

                wsdl.key = _regComponent.LocalRegistration.Key;
                wsdl.serialNumber = serial;
                wsdl.runType = (int)runType;
                wsdl.source = source;

                // Each member set is translated on its own; a null set becomes an empty member
                // array, not null.
                wsdl.deleteMembers = TranslateDistributionListMembers(item.DeletedMembers);
                wsdl.addMembers    = TranslateDistributionListMembers(item.AddMembers);
                wsdl.fullMembers   = TranslateDistributionListMembers(item.FullMembers);

                // ToLocalTime treats an Unspecified kind as UTC and leaves a value whose kind is
                // already Local unchanged.
                wsdl.createTime = item.DList.CreatedTime.ToLocalTime();
                wsdl.description = StringUtils.CleanString("pdlist description", item.DList.Description);
                wsdl.owner = StringUtils.CleanString("pdlist owner", item.DList.Owner);
                wsdl.diff = item.isDiff;
                wsdl.display = item.DList.DisplayList;
                wsdl.displayName = StringUtils.CleanString("pdlist displayName", item.DList.DisplayName);
                wsdl.distinguishedName = StringUtils.CleanString("pdlist distName", item.DList.DistinguishedName);
                wsdl.dlistType = (int)item.DList.Type;

                // The array is sized to the address count, so a list with no addresses gets an
                // empty array rather than null.
                wsdl.emailAddresses = new string[item.DList.EmailAddresses.Count];
                if (item.DList.EmailAddresses.Count > 0)
                {
                    for (int v = 0; v < wsdl.emailAddresses.Length; v++)
                    {
                        wsdl.emailAddresses[v] = StringUtils.CleanString("pdlist emailAddress", (String)item.DList.EmailAddresses[v]);
                    }
                }

                wsdl.lastModifiedTime = item.DList.LastModifiedTime.ToLocalTime();

                index++;
            }

            // Checked after the loop, which did nothing for an empty input, so the empty dlData is
            // dropped in favor of null.
            if (sendDlists.Length == 0) 
            {
                return null;
            }

            return dlData;
        }

        /// <summary>
        /// Writes one distribution-list chunk file for later upload by FinishDistributionListData.
        /// The method returns null whether or not a file is written.
        /// </summary>
        public SaveResultSet SendDistributionListData(WSDistributionListData[] wsdlData, SyncFileManager syncFileManager)
        {
            try
            {
                // Null input writes no file.
                if (wsdlData == null)
                {
                    return null;
                }

                FileStream fstream = syncFileManager.GetNextFile();
                DListDataWriter dataWriter = new DListDataWriter(fstream);
                // The source name for the file is read from the first entry. An empty array
                // therefore throws IndexOutOfRangeException here, which leads to a disconnect and
                // a rethrow.
                dataWriter.beginWrite(XmlDataWriter.TAG_DL, _regComponent.LocalRegistration.CustomerID, wsdlData[0].source);
                dataWriter.write(wsdlData);
                dataWriter.endWrite();
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
            return null;
        }


        /// <summary>
        /// In case all the members are deleted, the dl chunking algorithm will have no data chunk file to upload.
        /// To upload the drop changes, we will still need to upload an Empty File.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="syncFileManager"></param>
        public void SendEmptyDistributionListData(String source, SyncFileManager syncFileManager)
        {
            // Writes only the opening and closing wrapper, with no list elements.
            FileStream fstream = syncFileManager.GetNextFile();
            DListDataWriter dataWriter = new DListDataWriter(fstream);
            dataWriter.beginWrite(XmlDataWriter.TAG_DL, _regComponent.LocalRegistration.CustomerID, source);
            dataWriter.endWrite();
        }

        /// <summary>
        /// Maps the run type to the last path segment of the upload URL. For example,
        /// MANUAL_NOCOMMIT becomes "test", and any value not listed becomes "unknown".
        /// </summary>
        private static String GetRunType(RunType runType)
        {
            switch (runType)
            {
                case RunType.MANUAL:
                    return "manual";
                case RunType.MANUAL_FORCED:
                    return "forced";
                case RunType.MANUAL_NOCOMMIT:
                    return "test";
                case RunType.SCHEDULED:
                    return "scheduled";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Finishes a distribution-list run in one of two ways. With no file manager it makes a
        /// direct finish call and returns the service's string. Otherwise it zips and uploads the
        /// chunk files and returns an empty string.
        /// </summary>
        public String FinishDistributionListData(int serial, RunType runType, String sourceName, 
                                                 SyncFileManager syncFileManager, int maxNumUploadRetry, int uploadTimeOutInMinute)
        {
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Show the source for finishDistributionListData" + sourceName);
            }
            try
            {
                // A null manager means no chunk files exist, so the service is told directly that
                // the lists are finished.
                if (syncFileManager == null)
                {
                    return Service.FinishedDistributionListData2(
                        _regComponent.LocalRegistration.Key,
                        serial,
                        (int)runType,
                        sourceName);
                }

                string filename = syncFileManager.GenerateZip("dlist.zip");
                // "dlists" is the data-type segment, so the archive lands at
                // .../<serial>/dlists/<runType>.
                string url = BuildUrl(serial, runType, "dlists");
                _logger.Info("url " + url);
                Service.UploadFile(url, filename, maxNumUploadRetry, uploadTimeOutInMinute);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }

            return "";
        }

        /// <summary>
        /// Turns a member map into a transport array. A null map gives an empty array, never null.
        /// </summary>
        public WSDistributionListMember[] TranslateDistributionListMembers(SortedStringMap sortedMembers)
        {
            if (sortedMembers == null)
            {
                return new WSDistributionListMember[0];
            }

            WSDistributionListMember[] result = new WSDistributionListMember[sortedMembers.Count];
            int i = 0;
            // Members come out in the order the map's Values enumerate them. The index i keeps the
            // array in that same order.
            foreach (DistributionListMember m in sortedMembers.Values)
            {
                DistributionListMember member = m;
                result[i] = new WSDistributionListMember();
                result[i].displayName = StringUtils.CleanString("dlistmember displayName", member.DisplayName);
                result[i].distinguishedName = StringUtils.CleanString("dlistmember distName", member.DistinguishedName);
                result[i].emailAddress = StringUtils.CleanString("dlistmember emailAddress", member.EmailAddress);
                result[i].memberType = (int)member.MemberType;
                i++;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string once the upload call completes. Any failure while zipping or
        /// uploading disconnects and rethrows.
        /// </summary>
        public String FinishUserAccountChunks(String sourceName, int serial, RunType runType, SyncStatusData status, SyncFileManager syncFileManager, int maxNumUploadRetry, int uploadTimeOutInMinute )
        {
            try
            {
                // Zips every user chunk written by SendUserAccountChunkToTELLERA and uploads them
                // as one archive.
                string filename = syncFileManager.GenerateZip("directory.zip");
                // "users" is the data-type segment for directory archives, for example
                // .../<key>/<serial>/users/manual for a manual run.
                string url = BuildUrl(serial, runType, "users");
                _logger.Info("url " + url);
                Service.UploadFile(url, filename, maxNumUploadRetry, uploadTimeOutInMinute);
                return "";
            }
            catch
            {
                Service.Disconnect();
                throw;
            }

        }



        /// <summary>
        /// Sends the directory schedule for this serial number in its own call. The key is read
        /// outside the try, so a registration failure there does not disconnect the service.
        /// </summary>
        public void SendDirectoryScheduleToTELLERA(string sourceName, int serial, SyncStatusData status)
        {
            string key = _regComponent.LocalRegistration.Key;
            try
            {
                Service.SyncScheduleData(key, serial, sourceName, status.toTransportScheduleData());
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Builds a diff calendar payload with separate arrays for changed and new entries. The
        /// full-entry array is left empty. The user's first email address is required.
        /// </summary>
        public CalendarData TranslateChangedAndNewCalendarData(string sourceName, UserAccount user,
                                                               IList changedCalendarEntries, IList newCalendarEntries,
                                                               RunType runType, int serialNumber)
        {
            // diff and fullCalendarEntries set here are overwritten at the end; the final values
            // are diff true and an empty, non-null full array.
            var dataResult = new CalendarData
             {
                 diff = true,
                 fullCalendarEntries = null,
                 registrationKey = _regComponent.LocalRegistration.Key,
                 runType = (int)runType,
                 sourceName = sourceName,
                 userPrimaryEmail = StringUtils.CleanString("calendardata emailAddress", user.EmailAddresses[0]),
                 serialNumber=serialNumber            
             };

            // changed calendar entries
            ArrayList modEntList = new ArrayList(changedCalendarEntries.Count);
            // Null entries are skipped by TranslateCalendarEntry. For example, 5 changed entries
            // that include one null produce 4 modified entries.
            foreach (Mailbox.CalendarEntry entry in changedCalendarEntries)
            {
                TranslateCalendarEntry(entry, modEntList);
            }


            CalendarEntry[] modEntries = new CalendarEntry[modEntList.Count];
            modEntList.CopyTo(modEntries);

            // new calendar entries
            var newEntList = new ArrayList(newCalendarEntries.Count);
            foreach (Mailbox.CalendarEntry entry in newCalendarEntries)
            {
                TranslateCalendarEntry(entry, newEntList);
            }

            CalendarEntry[] newEntries = new CalendarEntry[newEntList.Count];
            newEntList.CopyTo(newEntries);

            dataResult.modifiedCalendarEntries = modEntries;
            dataResult.newCalendarEntries = newEntries;
            dataResult.fullCalendarEntries = new CalendarEntry[0];
            dataResult.diff = true;
            return dataResult;
        }

        /// <summary>
        /// Builds a full calendar payload: all entries go into fullCalendarEntries, and the
        /// modified and new arrays are empty, not null.
        /// </summary>
        public CalendarData TranslateFullCalendarData(string sourceName, UserAccount user, IList calendarEntries, RunType runType, int serialNumber)
        {
            var dataResult = new CalendarData
            {
                diff = true,
                fullCalendarEntries = null,
                registrationKey = _regComponent.LocalRegistration.Key,
                runType = (int)runType,
                sourceName = sourceName,
                userPrimaryEmail = StringUtils.CleanString("calendardata emailAddress", user.EmailAddresses[0]),
                serialNumber = serialNumber    
            };

            ArrayList modEntList = new ArrayList();
            foreach (Mailbox.CalendarEntry entry in calendarEntries)
            {
                TranslateCalendarEntry(entry, modEntList);
            }

            CalendarEntry[] entries = new CalendarEntry[modEntList.Count];
            modEntList.CopyTo(entries);

            dataResult.modifiedCalendarEntries = new CalendarEntry[0];
            dataResult.newCalendarEntries = new CalendarEntry[0];
            dataResult.fullCalendarEntries = entries;
            // Overrides the diff = true from the initializer, so the service reads this payload as
            // a complete set.
            dataResult.diff = false;
            return dataResult;

        }



        /// <summary>
        /// Appends one transport entry to calList. A null entry or a null list adds nothing, so the
        /// output can be shorter than the input.
        /// </summary>
        private void TranslateCalendarEntry(Mailbox.CalendarEntry entry, ArrayList calList)
        {
            if (calList == null ||
                entry == null)
            {
                return;
            }

            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("\n" + entry);
            }

            var calEntry = new CalendarEntry
            {
                calendarEntryID = StringUtils.CleanString("calendardata entryID", entry.EntryID),
                eventAlarm = entry.ReminderMinutesBeforeStart,
                eventDescription = GetRecurranceDescription(entry)
            };


            // Recurrence fields are filled only for recurring events, with dates converted to
            // local time and the recurrence type sent as its numeric value in text form.
            if (entry.IsRecurringEvent)
            {
                calEntry.eventExceptions = StringUtils.CleanString("calendardata exceptionString", GetExceptionString(entry.RecurrencePattern.Exceptions));
                calEntry.eventRecurDays = StringUtils.CleanString("calendardata entry.RecurrencePattern.RecurranceDays", entry.RecurrencePattern.GetRecurranceDays());
                calEntry.eventRecurEndDate = entry.RecurrencePattern.PatternEndDate.ToLocalTime();
                calEntry.eventRecurInterval = entry.RecurrencePattern.Interval.ToString();
                calEntry.eventRecurType = ((int)entry.RecurrencePattern.RecurrenceType).ToString();
            }
            else
            {
                // Non-recurring events get DateTime.MaxValue as the recurrence end date and an
                // empty string for recurrence days. Exceptions, interval and type stay unset.
                calEntry.eventRecurEndDate = DateTime.MaxValue;
                calEntry.eventRecurDays = "";
            }

            // For all-day events, start and end are cut to local midnight and keep their
            // DateTimeKind. For example, a start of 14:30 local becomes 00:00 on the same day.
            if (entry.IsAllDayEvent)
            {
                DateTime sTime = entry.StartTime;
                sTime = sTime.ToLocalTime();
                DateTime eTime = entry.EndTime;
                eTime = eTime.ToLocalTime();

                calEntry.eventStart = new DateTime(sTime.Year, sTime.Month, sTime.Day, 0, 0, 0, 0, sTime.Kind);
                calEntry.eventEnd = new DateTime(eTime.Year, eTime.Month, eTime.Day, 0, 0, 0, 0, eTime.Kind);
            }
            else
                {
                    calEntry.eventStart =  entry.StartTime.ToLocalTime();
                    calEntry.eventEnd = entry.EndTime.ToLocalTime();
                }

            calEntry.eventTitle = StringUtils.CleanString("calendardata subject", entry.Subject);
            calEntry.eventLocation = StringUtils.CleanString("calendardata location", entry.Location);
            calEntry.eventModified = entry.LastModifiedTime.ToLocalTime();
            calList.Add(calEntry);
        }

        /// <summary>
        /// Builds a text block with one "Organized By:" line and one "Attendees:" line, each added
        /// only when non-empty, followed by the notes. Notes, Organizer and AllAttendees must be
        /// non-null, because their Length is read to size the builder.
        /// </summary>
        private string GetRecurranceDescription(Mailbox.CalendarEntry entry)
        {
            var notes = new StringBuilder(entry.Notes.Length+entry.Organizer.Length+entry.AllAttendees.Length);
            
            if (entry.Organizer.Length > 0)
            {
                notes.Append("Organized By: ");
                notes.Append(StringUtils.CleanString("calendardata organizer", entry.Organizer));
                notes.Append("\n");
            }

            if (entry.AllAttendees.Length > 0)
            {
                notes.Append("Attendees: ");
                notes.Append(StringUtils.CleanString("calendardata allAttendees", entry.AllAttendees));
                notes.Append("\n");
            }

            if (entry.Notes.Length > 0)
            {                
                // Notes longer than 1024 characters are cut to the first 1024 before cleaning. For
                // example, a 3000-character note contributes only its first 1024 characters.
                notes.Append( (entry.Notes.Length > 1024) 
                           ? StringUtils.CleanString("calendardata notes", entry.Notes.Substring(0, 1024)) 
                           : StringUtils.CleanString("calendardata notes", entry.Notes));
            }

            return notes.ToString();
        }

        /// <summary>
        /// Joins exception dates as yyyyMMdd values in local time, separated by commas with no
        /// trailing comma. A null or empty list gives an empty string.
        /// </summary>
        private String GetExceptionString(IList exceptions)
        {
            if (exceptions == null || exceptions.Count == 0)
            {
                return "";
            }

            var exceptionBuf = new StringBuilder(exceptions.Count * 10);
            int len = exceptions.Count;
            for (int count = 0; count < len; count++)
            {
                // Each element must be a RecurrenceException; any other type makes this cast
                // throw.
                var ex = (RecurrenceException)exceptions[count];

                DateTime d = ex.ExceptionTime.ToLocalTime();
                exceptionBuf.Append(d.Year);

                // Pads the month and day to two digits. For example, month 3 and day 7 append
                // "0307" after the four-digit year.
                if (d.Month < 10)
                {
                    exceptionBuf.Append("0");
                }
                exceptionBuf.Append(d.Month);

                if (d.Day < 10)
                {
                    exceptionBuf.Append("0");
                }
                exceptionBuf.Append(d.Day);
                if (count < len -1)
                {
                    exceptionBuf.Append(",");
                }
            }

            return exceptionBuf.ToString().Trim();
        }

        /// <summary>
        /// Copies each text field through CleanString. The email address list must be non-null,
        /// because its Count sizes the array.
        /// </summary>
        internal ContactAccount TranslateContactAccount(Mailbox.ContactAccount account)
        {
            var ca = new ContactAccount
            {
                contactID = StringUtils.CleanString("contactAccount contactID", account.contactID),
                cellPhone = StringUtils.CleanString("contactAccount cellPhone", account.cellPhone),
                company = StringUtils.CleanString("contactAccount company", account.company),
                fax = StringUtils.CleanString("contactAccount fax", account.fax),
                homeAddress = StringUtils.CleanString("contactAccount homeAddress", account.homeAddress),
                homeCity = StringUtils.CleanString("contactAccount homeCity", account.homeCity),
                homeState = StringUtils.CleanString("contactAccount homeState", account.homeState),
                homePostalCode = StringUtils.CleanString("contactAccount homePostalCode", account.homePostalCode),
                homePhone = StringUtils.CleanString("contactAccount homePhone", account.homePhone),
                name = StringUtils.CleanString("contactAccount name", account.name),
                notes = StringUtils.CleanString("contactAccount notes", account.notes),
                title = StringUtils.CleanString("contactAccount title", account.title),
                workAddress = StringUtils.CleanString("contactAccount workAddress", account.workAddress),
                workCity = StringUtils.CleanString("contactAccount workCity", account.workCity),
                workState = StringUtils.CleanString("contactAccount workState", account.workState),
                workPostalCode = StringUtils.CleanString("contactAccount workPostalCode", account.workPostalCode),
                workPhone = StringUtils.CleanString("contactAccount workPhone", account.workPhone),
                emailAddresses = new string[account.emailAddresses.Count]
            };

            int i = 0;
            foreach (string emailAddress in account.emailAddresses)
            {
                // i++ in the index runs before the label is built, so the labels are one-based.
                // The first address is stored at index 0 with the label "contactAccount address1".
                ca.emailAddresses[i++] = StringUtils.CleanString("contactAccount address" + i, emailAddress);
            }

            return ca;
        }

        /// <summary>
        /// Builds a diff contact payload with updated and new arrays, filled in list order. The
        /// full contacts array is empty, not null.
        /// </summary>
        public ContactData TranslateChangedAndNewContactData(string sourceName, UserAccount user, IList changedContacts, IList newContacts,
                                        RunType runType, SyncStatusData status, int serialNumber)
        {
            var data = new ContactData
                {
                    sourceName = sourceName, 
                    key = _regComponent.LocalRegistration.Key, 
                    scheduleData = null,
                    userPrimaryEmail = StringUtils.CleanString("contactdata emailAddress", user.EmailAddresses[0]),
                    runType = (int) runType,
                    serialNumber = serialNumber
                };

            int i = 0;
            var updatedContacts = new ContactAccount[changedContacts.Count];
            foreach (Mailbox.ContactAccount account in changedContacts)
            {
                updatedContacts[i] = TranslateContactAccount(account);
                ++i;
            }

            i = 0;
            var addedContacts = new ContactAccount[newContacts.Count];
            foreach (Mailbox.ContactAccount account in newContacts)
            {
                addedContacts[i] = TranslateContactAccount(account);
                ++i;
            }

            data.newContacts = addedContacts;
            data.updatedContacts = updatedContacts;
            data.contacts = new ContactAccount[0];
            data.isDiff = true;

            return data;
        }

        /// <summary>
        /// Builds a full contact payload: every contact goes into the contacts array, the new and
        /// updated arrays are empty, and isDiff is false.
        /// </summary>
        public  ContactData TranslateFullContactData(string sourceName, UserAccount user, IList contacts, RunType runType, SyncStatusData status, int serialNumber)
        {
            int i = 0;
            var ce = new ContactAccount[contacts.Count];
            foreach (Mailbox.ContactAccount account in contacts)
            {
                ce[i] = TranslateContactAccount(account);
                ++i;
            }

                var data = new ContactData
                {
                    sourceName = sourceName,
                    key = _regComponent.LocalRegistration.Key,
                    contacts = ce, //the full contacts list
                    scheduleData = null,
                    userPrimaryEmail = StringUtils.CleanString("calendar data emailAddress", user.EmailAddresses[0]),
                    newContacts = new ContactAccount[0],
                    updatedContacts = new ContactAccount[0],
                    isDiff = false,
                    runType = (int)runType,
                    serialNumber = serialNumber
                };
           return data;
        }

        /// <summary>
        /// Sends only the schedule for a contact source; contacts is null and no user data is
        /// included.
        /// </summary>
        public void SendContactsScheduleToTELLERA(string sourceName, SyncStatusData status)
        {
            var data = new ContactData
            {
                    sourceName = sourceName, 
                    key = _regComponent.LocalRegistration.Key, 
                    contacts = null,
                    scheduleData = status.toTransportScheduleData(), 
                    runType = 1
                };
            try
            {
                Service.SendContactData(data);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Records a schedule change for this source and start time, and returns the service's
        /// reply string unchanged.
        /// </summary>
        public String SendScheduleToTELLERA(string sourceName, DateTime startTime, RunType runType, SyncStatusData status,
                                        String statusMessage)
        {
            try
            {
                return Service.LogScheduleChange(sourceName, startTime, (int)runType,
                                                 _regComponent.LocalRegistration.Key,
                                                 status.toTransportScheduleData(), statusMessage);
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Adds the registration key, source name and run type to the converted topology data. The
        /// conversion runs before the try, so a failure there does not disconnect the service.
        /// </summary>
        public void SendTopologyDataToTELLERA(string sourceName, TopologyData td, RunType runType)
        {
            TopologyData3 topoData = td.toTransportTopologyData();
            topoData.clientKey = _regComponent.LocalRegistration.Key;
            topoData.sourceName = sourceName;
            topoData.runType = (int)runType;

            try
            {
                // The service's response string is only written to the log; the method returns
                // nothing.
                String hexKey = Service.SendTopologyData3(topoData);
                _logger.Info(string.Format("sendTopologyDataToTELLERA(): Got response from TELLERA backend: {0}", hexKey));
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Looks up server info for one organization under this registration key and logs the
        /// lookup after it succeeds.
        /// </summary>
        public ServerInfoResponse GetServerInfoForOrg(string orgName)
        {
            ServerInfoResponse serverInfoResponse;
            try
            {
                serverInfoResponse = Service.GetServerInfoForOrgByKey(_regComponent.LocalRegistration.Key,
                                                                      orgName);
                _logger.Info(String.Format("Got server info for org, {0}", orgName));
            }
            catch
            {
                Service.Disconnect();
                throw;
            }

            return serverInfoResponse;
        }

        /// <summary>
        /// Converts the Uri to its string form and delegates to the string overload. By default it
        /// allows 3 retries and a 15-minute timeout.
        /// </summary>
        public bool UploadFile(Uri url, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15)
        {
            return UploadFile(url.ToString(), file, maxNumUploadRetry, uploadTimeOutInMinute);
        }
        /// <summary>
        /// Passes the call straight to the service with no try block, so failures here do not
        /// disconnect; the service's boolean result is returned unchanged.
        /// </summary>
        public bool UploadFile(String url, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15)
        {
            return Service.UploadFile(url, file, maxNumUploadRetry, uploadTimeOutInMinute);
        }

    }
}
