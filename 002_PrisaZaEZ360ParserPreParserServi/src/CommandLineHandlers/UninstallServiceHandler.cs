/*
 * Removes the named service registration, but only if a service with that name is present;
 * otherwise it logs a warning. It does this by running the executing assembly's installers in
 * uninstall mode.
 */
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class UninstallServiceHandler : ICommandLineHandler
    {
        internal UninstallServiceHandler(string serviceName)
        {
            ServiceName = serviceName;
        }


        internal string ServiceName { get; }


        public void Execute()
        {
            if (ServiceController.GetServices().Any(s => s.ServiceName == ServiceName))
            {
                Log.Info($"Service {ServiceName} uninstalling...");
                // The "/u" switch makes InstallHelper uninstall instead of install.
                ManagedInstallerClass.InstallHelper(new[] {"/u", Assembly.GetExecutingAssembly().Location});
                Log.Info($"Service {ServiceName} removed.");
            }
            else
            {
                Log.Warn($"Service {ServiceName} is not installed.");
            }
        }
    }
}
