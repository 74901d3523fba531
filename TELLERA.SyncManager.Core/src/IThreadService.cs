namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// The waits of a sync task between polls of the Datacenter.
	/// </summary>
	public interface IThreadService {
		void Sleep(int millisecondsTimeout);
	}
}
