using System.Linq;
using System.ServiceProcess;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class StartServiceHandler : ICommandLineHandler
    {
        internal StartServiceHandler(string serviceName)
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
                    // Running or StartPending are left alone so Start is never called twice; every
                    // other status, including paused or stopping, goes through Start.
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Running:
                        case ServiceControllerStatus.StartPending:
                            Log.Info(string.Format("Service status: {0}", sc.Status.ToString()));
                            break;
                        default:
                            Log.Info(string.Format("Starting Service {0}", ServiceName));
                            sc.Start();
                            break;
                    }

                    // Waits without a timeout, so this blocks for as long as the service never
                    // reaches Running.
                    sc.WaitForStatus(ServiceControllerStatus.Running);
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
