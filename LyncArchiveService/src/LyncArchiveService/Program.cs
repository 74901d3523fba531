/*
 * Entry point that hands one LyncArchiveService to the Windows service control manager, which then
 * calls its OnStart and OnStop.
 */
using System.ServiceProcess;

namespace LyncArchiveService
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[] 
			{ 
				new LyncArchiveService() 
			};
            ServiceBase.Run(servicesToRun);
        }
    }
}
