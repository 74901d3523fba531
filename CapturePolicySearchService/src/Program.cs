using System.ServiceProcess;

namespace TELLERA.CapturePolicySearch
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new CapturePolicySearchService() 
            };
            // Blocks until the service control manager stops the service.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
