/*
 * Starts the named installed service through ServiceController and waits until it reports Running.
 * The current status decides the step: a running or starting service is only logged, a paused one
 * is continued, and a stopping one is awaited and then started. Any other status leads to Start. A
 * name that is not installed only logs a warning.
 */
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
                    // Running, StartPending or ContinuePending are left alone so Start is never called twice;
                    // paused services are continued, stopping services are started once stopped.
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Running:
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.ContinuePending:
                            Log.Info(string.Format("Service status: {0}", sc.Status.ToString()));
                            break;
                        case ServiceControllerStatus.PausePending:
                        case ServiceControllerStatus.Paused:
                            Log.Info(string.Format("Continuing Service {0}", ServiceName));
                            // Continue only works once the pause has finished, so a PausePending
                            // service is awaited first; for Paused this returns at once.
                            sc.WaitForStatus(ServiceControllerStatus.Paused);
                            sc.Continue();
                            break;
                        case ServiceControllerStatus.StopPending:
                            // Start is accepted only from Stopped, so the wait comes before
                            // falling into default.
                            sc.WaitForStatus(ServiceControllerStatus.Stopped);
                            goto default;
                        default:
                            Log.Info(string.Format("Starting Service {0}", ServiceName));
                            sc.Start();
                            break;
                    }

                    // Every branch reaches this wait, which has no timeout, so the command returns
                    // only once the service reports Running.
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
