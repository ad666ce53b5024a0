using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Service
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();

            // Event Handler
            AfterInstall += ServiceInstaller_AfterInstall;
        }

        // This method is executed after the service is installed by installutil.exe
        void ServiceInstaller_AfterInstall(Object sender, InstallEventArgs e)
        {
            // sender is this installer, so the name comes from serviceInstaller1. It must match
            // the ServiceName set in IxnotroService.
            ProjectInstaller projInstaller = (ProjectInstaller)sender;
            using (ServiceController sc = new ServiceController(projInstaller.serviceInstaller1.ServiceName))
            {
                // Starts at once instead of waiting for the Automatic start type to take effect at
                // the next boot.
                sc.Start();
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose(e => Console.WriteLine(e.ToString()));
            }
            base.Dispose(disposing);
        }
    }
}
