using System.ServiceProcess;

namespace CydeLio
{
    static class Program
    {
        /// <summary>
        /// Service entry point: hosts the single CydeLio service through the service control
        /// manager.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new CydeLio()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
