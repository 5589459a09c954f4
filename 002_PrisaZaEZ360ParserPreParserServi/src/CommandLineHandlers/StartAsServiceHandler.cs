/*
 * Hands the process to the service control manager as the named MainService, but only if a service
 * with that name is installed; otherwise it logs a warning. ServiceBase.Run blocks until the
 * service stops.
 */
using System.Linq;
using System.ServiceProcess;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class StartAsServiceHandler : ICommandLineHandler
    {
        internal StartAsServiceHandler(string serviceName)
        {
            ServiceName = serviceName;
        }

        internal string ServiceName { get; }


        public void Execute()
        {
            if (ServiceController.GetServices().Any(s => s.ServiceName == ServiceName))
            {
                Log.Info($"Running Service {ServiceName}");
                ServiceBase.Run(new MainService {ServiceName = ServiceName});
            }
            else
            {
                Log.Warn($"Service {ServiceName} is not installed.");
            }
        }
    }
}
