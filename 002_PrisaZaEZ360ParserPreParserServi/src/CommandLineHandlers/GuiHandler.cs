/*
 * Opens the configuration dialog for the service. It loads the pre-parser configuration first; if
 * loading throws, it logs the message as fatal and returns without showing a window. Otherwise it
 * shows a modal ConfigDialog holding that configuration and the service name.
 */
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Objects.Configurations;
using System;
using System.Windows.Forms;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class GuiHandler : ICommandLineHandler
    {
        internal GuiHandler(string serviceName)
        {
            ServiceName = serviceName;   
        }

        internal string ServiceName { get; }

        public void Execute()
        {
            Log.Info($"GUI for {ServiceName} has been opened.");

            PreParserConfiguration configuration = null;

            try
            {
                configuration = ConfigManager.GetPreParserConfiguration();   
            }
            catch(Exception ex)
            {
                Log.Fatal(ex.Message);
                return;
            }

            // Visual style and text rendering defaults have to be set before the first form is
            // created, so they come before the dialog is constructed.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ConfigDialog configDialog = new ConfigDialog()
            {
                Configuration = configuration,
                ServiceName = ServiceName,
                Text = $"Service {ServiceName} GUI"
            };

            configDialog.ShowDialog();
        }
    }
}
