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

        public BeginSyncResult BeginSync(string String_1, int int_2, int int_3, string String_4, int int_5, int int_6, bool boolean_7) { return WebServiceObject.beginSync(String_1, int_2, int_3, String_4, int_5, int_6, boolean_7); }

        public bool CanSyncContactData(string String_1, int int_2) { return WebServiceObject.canSyncContactData(String_1, int_2); }

        public bool CanSyncDirectoryData(string String_1, int int_2) { return WebServiceObject.canSyncDirectoryData(String_1, int_2); }

        public void EndSync(string String_1, int int_2, string String_3, int int_4, string String_5) { WebServiceObject.endSync(String_1, int_2, String_3, int_4, String_5); }

        public void FinishDataSend2(int int_1, string String_2, int int_3, string String_4, DateTime Date_5, string String_6) { WebServiceObject.finishDataSend2(int_1, String_2, int_3, String_4, Date_5, String_6); }

        public string FinishedDistributionListData2(string String_1, int int_2, int int_3, string String_4) { return WebServiceObject.finishedDistributionListData2(String_1, int_2, int_3, String_4); }

        public ChunkResults FinishedRimChunks(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5) { return WebServiceObject.finishedRimChunks(String_1, String_2, int_3, int_4, ScheduleData_5); }

        public ServerInfoResponse GetServerInfoForOrgByKey(string String_1, string String_2) { return WebServiceObject.getServerInfoForOrgByKey(String_1, String_2); }

        public AttributeData[] GetSyncronizationAttributes(string String_1) { return WebServiceObject.getSyncronizationAttributes(String_1); }

        public SyncResult GetSyncStatus(string String_1, int int_2, int int_3) { return WebServiceObject.getSyncStatus(String_1, int_2, int_3); }

        public string LogScheduleChange(string String_1, DateTime Date_2, int int_3, string String_4, ScheduleData ScheduleData_5, string String_6) { return WebServiceObject.logScheduleChange(String_1, Date_2, int_3, String_4, ScheduleData_5, String_6); }

        public PersonalDListResultWrapper SavePDLS(PersonalDListWrapper[] arrayOfPersonalDListWrapper_1) { return WebServiceObject.savePDLS(arrayOfPersonalDListWrapper_1); }

        public void SendAvailableAttributes(string String_1, AttributeData[] arrayOfAttributeData_2) { WebServiceObject.sendAvailableAttributes(String_1, arrayOfAttributeData_2); }

        public DiffSavedResultSet SendCalendarData(CalendarData[] arrayOfCalendarData_1) { return WebServiceObject.sendCalendarData(arrayOfCalendarData_1); }

        public string SendContactData(ContactData ContactData_1) { return WebServiceObject.sendContactData(ContactData_1); }

        public ChunkResults SendRimData(int int_1, RimData RimData_2) { return WebServiceObject.sendRimData(int_1, RimData_2); }

        public string SendTopologyData3(TopologyData3 TopologyData3_1) { return WebServiceObject.sendTopologyData3(TopologyData3_1); }

        public int SyncScheduleData(string String_1, int int_2, string String_3, ScheduleData ScheduleData_4) { return WebServiceObject.syncScheduleData(String_1, int_2, String_3, ScheduleData_4); }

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
