using System.ServiceProcess;

namespace ZALMEZO.WindowsService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[]
            {
                new ServiceEntry()
            };
            // Hands a single ServiceEntry to the service control manager. This call is meant for
            // running as a Windows service.
            ServiceBase.Run(servicesToRun);
        }
    }
}
