/*
 * Found by installation tools through RunInstaller(true). It registers the executable as an
 * automatically started Windows service named EZ360PreParser, running under the LocalService
 * account.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;


namespace PrisaZa.EZ360Parser.PreParserService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            serviceProcessInstaller1.Account = ServiceAccount.LocalService;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            serviceInstaller1.DisplayName = "EZ360PreParser";
            serviceInstaller1.ServiceName = "EZ360PreParser";
            serviceInstaller1.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[] {
            serviceProcessInstaller1,
            serviceInstaller1});
        }
    }
}
