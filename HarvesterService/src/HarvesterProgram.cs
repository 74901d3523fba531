using System.ServiceProcess;

namespace TELLERA.Harvester.HarvesterService
{
    static class HarvesterProgram
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new HarvesterService() 
			};
            // Blocks until the service stops; it works only when started by the Service Control
            // Manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
