using System.Collections.Generic;
using System.Threading;

namespace TELLERA.Datacenter.Services.FolderSync
{
	/// <summary>
	/// Folder sync flow. First call GetUsersEnabledForFolderSync, or its JSON form, to get the
	/// users. Pass that list to GetFolderSyncFileProcessingStates, which returns a dictionary keyed
	/// by string. UploadFile sends one zip payload and hands back an upload token through its out
	/// parameter; the token must be kept to query that file's state later. A state of Finished
	/// means processing is complete, and the client then takes a read only archive for that user.
	/// Error (-1) means the state could not be read, which is different from Unknown (0). With the
	/// default arguments, an upload is tried up to 3 more times, with 3 minutes between attempts
	/// and a 15 minute request timeout. These defaults bind at compile time to calls made through
	/// this interface. The CancellationToken lets a caller stop the upload during those waits.
	/// Payload file names come from GetFolderSyncPayloadZipFilename using the user id and sequence
	/// id.
	/// </summary>
	public interface IFolderSyncWebService
	{
		#region client registration GUID
		/// <summary>
		/// Returns client registration GUID for ClientRegistration construction
		/// </summary>
		string ClientRegistration { get; }
		#endregion

		#region customer id
		/// <summary>
		/// Returns customer id
		/// </summary>
		int CustomerId { get; }
		#endregion

		#region Url to upload zip payload with folder sync data xml
		/// <summary>
		/// Url to upload zip payload with folder sync data xml
		/// </summary>
		string UrlFolderSyncUploadFile { get; }
		#endregion

		#region Url to retrieve list of TELLERA users enabled for folder sync client app
		/// <summary>
		/// Url to retrieve list of TELLERA users enabled for folder sync client app
		/// </summary>
		string UrlListOfFolderSyncEnabledUsers { get; }
		#endregion

		#region Gets the folder_sync file processing states
		/// <summary>
		/// Gets the file processing states for the given folder sync users
		/// </summary>
		/// <param name="listOfTELLERAFolderSyncUsers">List of TELLERAFolderSyncUsers</param>
		/// <returns>Dictionary of file states</returns>
		Dictionary<string, TELLERASyncFileState> GetFolderSyncFileProcessingStates(List<TELLERAFolderSyncUser> listOfTELLERAFolderSyncUsers);

		#endregion

		#region Gets user folder sync states

		/// <summary>
		/// Gets user folder states.
		/// </summary>
		/// <param name="telleraUserId">TELLERA user id.</param>
		/// <param name="primarySmtpEmailAddress">Primary SMTP email address.</param>
		/// <param name="foldersInErrorOnly">flag indicating only folders with errors should be returned.</param>
		/// <returns>Results of the call.</returns>
		TELLERAFolderSyncStates GetUserFolderSyncStates(int telleraUserId, string primarySmtpEmailAddress, bool foldersInErrorOnly = false);
		#endregion

		#region Gets a list of folder_sync enabled users
		/// <summary>
		/// Gets list of TELLERA users that enabled for folder sync
		/// Use response value for the following methods
		/// <see cref="GetFolderSyncFileProcessingStates"/>
		/// </summary>
		/// <returns> List of folder_sync enabled users </returns>
		List<TELLERAFolderSyncUser> GetUsersEnabledForFolderSync();
		#endregion

		#region GetListofUsersForFolderSyncInJson
		/// <summary>
		/// Gets list of TELLERA users that enabled for folder sync in json format
		/// Use response value for the following methods
		/// <see cref="GetFolderSyncFileProcessingStates"/>
		/// </summary>
		/// <returns>List of folder_sync enabled users in Json format</returns>
		string GetUsersEnabledForFolderSyncInJson();
		#endregion


		#region Upload File
		/// <summary>
		/// Uploads zip payload of folder sync to TELLERA for processing
		/// </summary>
		/// <param name="fileToUpload">file to upload</param>
		/// <param name="ct">The ct.</param>
		/// <param name="uploadTokenInfo">Upload token to pass to client to return when getting file status</param>
		/// <param name="maxNumUploadRetry">maximum number of retries on file upload to TELLERA</param>
		/// <param name="retrySleepInMinute">retry sleep</param>
		/// <param name="uploadTimeoutInMinute">request timeoutMinutes</param>
		/// <returns></returns>
		bool UploadFile(string fileToUpload, CancellationToken ct, out TELLERAUploadTokenInfo uploadTokenInfo,
			int maxNumUploadRetry = 3, int retrySleepInMinute = 3, int uploadTimeoutInMinute = 15);

		#endregion

		#region GetFolderSyncPayloadZipFilename
		/// <summary>
		/// Gets the zip payload file name.
		/// </summary>
		/// <param name="telleraUserId">TELLERA user id</param>
		/// <param name="sequenceId">sequence id</param>
		/// <returns></returns>
		string GetFolderSyncPayloadZipFilename(int telleraUserId, int sequenceId);
		#endregion
	}

}
