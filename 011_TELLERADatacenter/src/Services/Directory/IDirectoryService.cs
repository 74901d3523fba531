using TELLERA.Datacenter.Legacy.DirectoryService;

namespace TELLERA.Datacenter.Services.Directory
{
	/// <summary>
	/// Directory, contact, calendar and schedule sync calls. Parameter names follow the generated
	/// service proxy, so their meaning comes from argument position only. Reordering arguments at
	/// call sites silently changes what the server receives.
	/// </summary>
	public interface IDirectoryService : ITelleraWebService
	{
		#region Methods
		BeginSyncResult BeginSync(string String_1, int int_2, int int_3, string String_4, int int_5, int int_6, bool boolean_7);
		bool CanSyncContactData(string String_1, int int_2);
		bool CanSyncDirectoryData(string String_1, int int_2);
		void EndSync(string String_1, int int_2, string String_3, int int_4, string String_5);
		void FinishDataSend2(int int_1, string String_2, int int_3, string String_4, System.DateTime Date_5, string String_6);
		string FinishedDistributionListData2(string String_1, int int_2, int int_3, string String_4);
		ChunkResults FinishedRimChunks(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5);
		ServerInfoResponse GetServerInfoForOrgByKey(string String_1, string String_2);
		AttributeData[] GetSyncronizationAttributes(string String_1);
		SyncResult GetSyncStatus(string String_1, int int_2, int int_3);
		string LogScheduleChange(string String_1, System.DateTime Date_2, int int_3, string String_4, ScheduleData ScheduleData_5, string String_6);
		PersonalDListResultWrapper SavePDLS(PersonalDListWrapper[] arrayOfPersonalDListWrapper_1);
		void SendAvailableAttributes(string String_1, AttributeData[] arrayOfAttributeData_2);
		DiffSavedResultSet SendCalendarData(CalendarData[] arrayOfCalendarData_1);
		string SendContactData(TELLERA.Datacenter.Legacy.DirectoryService.ContactData ContactData_1);
		ChunkResults SendRimData(int int_1, RimData RimData_2);
		string SendTopologyData3(TopologyData3 TopologyData3_1);
		int SyncScheduleData(string String_1, int int_2, string String_3, ScheduleData ScheduleData_4);
		/// <summary>
		/// Default values declared on an interface member bind at compile time. Callers using this
		/// interface get 3 retries and a 15 minute timeout whatever defaults an implementation
		/// declares.
		/// </summary>
		bool UploadFile(string url, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15);
		/// <summary>
		/// Overload taking a Uri. Its defaults must stay in step with the string overload, or the
		/// two paths behave differently.
		/// </summary>
		bool UploadFile(System.Uri uri, string file, int maxNumUploadRetry = 3, int uploadTimeOutInMinute = 15);

		#endregion
	}
}
