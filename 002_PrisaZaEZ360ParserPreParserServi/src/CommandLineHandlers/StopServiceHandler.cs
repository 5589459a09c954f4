/*
 * Stops the named installed service and waits until it reports Stopped. A service that is already
 * stopped or stopping is only logged, and any other status gets a Stop request. A name that is not
 * installed only logs a warning.
 */
using System.Linq;
using System.ServiceProcess;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class StopServiceHandler : ICommandLineHandler
    {
        internal StopServiceHandler( string serviceName)
        {
            ServiceName = serviceName;
        }

        internal string ServiceName { get; }
        

        public void Execute()
        {
            if (ServiceController.GetServices().Any(s => s.ServiceName == ServiceName))
            {
                using (var sc = new ServiceController(ServiceName))
                {
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Stopped:
                        case ServiceControllerStatus.StopPending:
                            Log.Info(string.Format("Service status {0}", sc.Status.ToString()));
                            break;
                        default:
                            sc.Stop();
                            break;
                    }

                    // This wait has no timeout, so the command returns only once the status is
                    // Stopped; for a service that is already stopped it returns at once.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);

                    Log.Info(string.Format("Service status (after WaitForStatus): {0}", sc.Status.ToString()));
                }
            }
            else
            {
                Log.Warn($"Service {ServiceName} is not installed.");
            }
        }
    }
}
