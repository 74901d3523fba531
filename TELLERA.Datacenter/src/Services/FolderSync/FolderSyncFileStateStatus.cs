namespace TELLERA.Datacenter.Services.FolderSync
{
	/// <summary>
	/// FolderSync File State Status
	/// </summary>
	public enum FolderSyncFileStateStatus
	{
		/// <summary>
		/// Error: Unable to get file state
		/// </summary>
		Error = -1,
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// TELLERA has received zip file and added it to queue for processing
		/// </summary>
		Received = 1,
		/// <summary>
		/// TELLERA is processing zip file
		/// </summary>
		InProcess = 2,
		/// <summary>
		/// TELLERA has processed zip file. Clients will then need to take read only archive for this user
		/// </summary>
		Finished = 3,
		/// <summary>
		/// Received, as the folder sync state names it
		/// </summary>
		UploadForProcessing = Received,
		/// <summary>
		/// InProcess, as the folder sync state names it
		/// </summary>
		Processing = InProcess,
		/// <summary>
		/// Finished, as the uploader names it: the file was archived (or purged since)
		/// </summary>
		ArchivedOrPurged = Finished
	}
}
