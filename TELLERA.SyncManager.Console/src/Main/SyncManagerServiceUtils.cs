using System.Linq;
using System.ServiceProcess;

namespace TELLERA.SyncManager.Console.Main
{
	/// <summary>
	/// Finds the SyncManager service (Syncmgrsvc) on this machine.
	/// </summary>
	public static class SyncManagerServiceUtils
	{
		public const string SERVICE_NAME = "Syncmgrsvc";

		/// <summary>The service's controller, or null when it is not installed.</summary>
		public static ServiceController GetService()
		{
			return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == SERVICE_NAME);
		}
	}
}
