/*
 * Most calls pair a registration key with a serial number, run type or data type; SavePDLS,
 * SendCalendarData, SendContactData and SendTopologyData3 take only their payload, and SendRimData
 * takes a serial number and payload with no key.
 */
using TELLERA.Datacenter.Legacy.DirectoryService;

namespace TELLERA.Datacenter.Services.Directory
{
	/// <summary>
	/// Directory, contact, calendar and schedule sync calls. Reordering arguments at call sites
	/// silently changes what the server receives.
	/// </summary>
	public interface IDirectoryService : ITelleraWebService
	{
		#region Methods
		/// <summary>
		/// serialNumber and lastSerialNumber, and dataType and runType, are adjacent ints, so
		/// swapping either pair still compiles.
		/// </summary>
		BeginSyncResult BeginSync(string registrationKey, int serialNumber, int lastSerialNumber, string source, int dataType, int runType, bool isDiff);
		bool CanSyncContactData(string registrationKey, int runType);
		bool CanSyncDirectoryData(string registrationKey, int runType);
		void EndSync(string registrationKey, int serialNumber, string source, int dataType, string message);
		/// <summary>
		/// Unlike EndSync, serialNumber comes first here and registrationKey fourth.
		/// </summary>
		void FinishDataSend2(int serialNumber, string source, int dataType, string registrationKey, System.DateTime finishTime, string message);
		string FinishedDistributionListData2(string registrationKey, int serialNumber, int runType, string sourceName);
		ChunkResults FinishedRimChunks(string registrationKey, string sourceName, int serialNumber, int runType, ScheduleData scheduleData);
		ServerInfoResponse GetServerInfoForOrgByKey(string registrationKey, string orgName);
		AttributeData[] GetSyncronizationAttributes(string registrationKey);
		SyncResult GetSyncStatus(string registrationKey, int serialNumber, int dataType);
		/// <summary>
		/// registrationKey is the fourth argument here, after sourceName, startTime and runType.
		/// </summary>
		string LogScheduleChange(string sourceName, System.DateTime startTime, int runType, string registrationKey, ScheduleData scheduleData, string statusMessage);
		PersonalDListResultWrapper SavePDLS(PersonalDListWrapper[] personalDLists);
		void SendAvailableAttributes(string registrationKey, AttributeData[] attributes);
		DiffSavedResultSet SendCalendarData(CalendarData[] calendarData);
		string SendContactData(TELLERA.Datacenter.Legacy.DirectoryService.ContactData contactData);
		ChunkResults SendRimData(int serialNumber, RimData rimData);
		string SendTopologyData3(TopologyData3 topologyData);
		int SyncScheduleData(string registrationKey, int serialNumber, string sourceName, ScheduleData scheduleData);
		/// <summary>
		/// At call sites that go through this interface, the defaults of 3 retries and 15 minutes
		/// come from these declarations, whatever defaults an implementation declares.
		/// </summary>
		bool UploadFile(string url, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15);
		bool UploadFile(System.Uri uri, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15);

		#endregion
	}
}
