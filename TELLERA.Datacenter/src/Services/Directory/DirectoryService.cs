using System;
using System.IO;
using System.Net;
using log4net;
using RestSharp;
using TELLERA.Datacenter.Legacy.DirectoryService;

namespace TELLERA.Datacenter.Services.Directory
{
    /// <summary>
    /// Pass-through to the SOAP directory service proxy, plus the upload of sync data files.
    /// </summary>
    public class DirectoryService : BaseWebService<TELLERA.Datacenter.Legacy.DirectoryService.DirectoryService>, IDirectoryService
    {
        private readonly ILog _logger = LogManager.GetLogger(typeof(DirectoryService));

        internal DirectoryService(IServicesConfiguration config) : base(new TELLERA.Datacenter.Legacy.DirectoryService.DirectoryService("https://datacenter.example/tellera"), "/directory", config)
        {
        }

        public BeginSyncResult BeginSync(string registrationKey, int serialNumber, int lastSerialNumber, string source, int dataType, int runType, bool isDiff) { return WebServiceObject.beginSync(registrationKey, serialNumber, lastSerialNumber, source, dataType, runType, isDiff); }

        public bool CanSyncContactData(string registrationKey, int runType) { return WebServiceObject.canSyncContactData(registrationKey, runType); }

        public bool CanSyncDirectoryData(string registrationKey, int runType) { return WebServiceObject.canSyncDirectoryData(registrationKey, runType); }

        public void EndSync(string registrationKey, int serialNumber, string source, int dataType, string message) { WebServiceObject.endSync(registrationKey, serialNumber, source, dataType, message); }

        public void FinishDataSend2(int serialNumber, string source, int dataType, string registrationKey, DateTime finishTime, string message) { WebServiceObject.finishDataSend2(serialNumber, source, dataType, registrationKey, finishTime, message); }

        public string FinishedDistributionListData2(string registrationKey, int serialNumber, int runType, string sourceName) { return WebServiceObject.finishedDistributionListData2(registrationKey, serialNumber, runType, sourceName); }

        public ChunkResults FinishedRimChunks(string registrationKey, string sourceName, int serialNumber, int runType, ScheduleData scheduleData) { return WebServiceObject.finishedRimChunks(registrationKey, sourceName, serialNumber, runType, scheduleData); }

        public ServerInfoResponse GetServerInfoForOrgByKey(string registrationKey, string orgName) { return WebServiceObject.getServerInfoForOrgByKey(registrationKey, orgName); }

        public AttributeData[] GetSyncronizationAttributes(string registrationKey) { return WebServiceObject.getSyncronizationAttributes(registrationKey); }

        public SyncResult GetSyncStatus(string registrationKey, int serialNumber, int dataType) { return WebServiceObject.getSyncStatus(registrationKey, serialNumber, dataType); }

        public string LogScheduleChange(string sourceName, DateTime startTime, int runType, string registrationKey, ScheduleData scheduleData, string statusMessage) { return WebServiceObject.logScheduleChange(sourceName, startTime, runType, registrationKey, scheduleData, statusMessage); }

        public PersonalDListResultWrapper SavePDLS(PersonalDListWrapper[] personalDLists) { return WebServiceObject.savePDLS(personalDLists); }

        public void SendAvailableAttributes(string registrationKey, AttributeData[] attributes) { WebServiceObject.sendAvailableAttributes(registrationKey, attributes); }

        public DiffSavedResultSet SendCalendarData(CalendarData[] calendarData) { return WebServiceObject.sendCalendarData(calendarData); }

        public string SendContactData(ContactData contactData) { return WebServiceObject.sendContactData(contactData); }

        public ChunkResults SendRimData(int serialNumber, RimData rimData) { return WebServiceObject.sendRimData(serialNumber, rimData); }

        public string SendTopologyData3(TopologyData3 topologyData) { return WebServiceObject.sendTopologyData3(topologyData); }

        public int SyncScheduleData(string registrationKey, int serialNumber, string sourceName, ScheduleData scheduleData) { return WebServiceObject.syncScheduleData(registrationKey, serialNumber, sourceName, scheduleData); }

        public bool UploadFile(string url, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15)
        {
            return UploadFile(new Uri(url), file, maxNumUploadRetry, uploadTimeOutInMinute);
        }

        /// <summary>
        /// Posts the file as a form upload, trying up to maxNumUploadRetry times; true once the
        /// server answers 200.
        /// </summary>
        public bool UploadFile(Uri uri, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15)
        {
            var request = new RestRequest(Method.POST) { Timeout = uploadTimeOutInMinute * 60000 };
            request.AddFile(Path.GetFileName(file), file);
            for (int attempt = 1; attempt <= maxNumUploadRetry; attempt++)
            {
                IRestResponse response = new RestClient(uri).Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                    return true;
                _logger.Error("Upload of " + file + " to " + uri + " failed on attempt " + attempt + ": " + response.StatusCode + " " + response.ErrorMessage);
            }
            return false;
        }
    }
}
