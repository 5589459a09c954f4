/*
 * Registers the running executable as a Windows service and replaces any existing service of the
 * same name. If a service named ServiceName is already present, it is stopped and then uninstalled
 * through the sibling handlers. The installers in the executing assembly are then run, and the
 * installed file version is logged.
 */
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class InstallServiceHandler : ICommandLineHandler
    {
        internal InstallServiceHandler(string serviceName)
        {
            ServiceName = serviceName;
        }

        internal string ServiceName { get; }


        public void Execute()
        {
            if (ServiceController.GetServices().Any(s => s.ServiceName == ServiceName))
            {
                new StopServiceHandler(ServiceName).Execute();
                new UninstallServiceHandler(ServiceName).Execute();
            }

            // If InstallHelper throws, the success log line below is skipped.
            ManagedInstallerClass.InstallHelper(new[] {Assembly.GetExecutingAssembly().Location});

            Log.Info($"Service {ServiceName} v.{FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion} has been installed.");
        }
    }
}
