/*
 * Installer for the IreneAnnual Windows service, picked up by install tools through RunInstaller.
 * It registers the service to start automatically under the LocalSystem account.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;

namespace Taumas
{
    [RunInstaller(true)]
    public class IreneAnnualInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Never assigned here, so Dispose skips it while it is null.
        /// </summary>
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        /// <summary>
        /// The named mutex is created owned and kept for the process; installers are only built
        /// when it is new, so a later instance in a session adds none again.
        /// </summary>
        public IreneAnnualInstaller()
        {
            bool createdNew;
            Mutex mutex = new Mutex(true, "IreneAnnualInstaller", out createdNew);
            if (createdNew)
            {
                InitializeInstallers();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeInstallers()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();
            // LocalSystem needs no credentials, so the username and password are left null.
            serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.Description = "Mensajera de Datos";
            serviceInstaller.DisplayName = "Aplicaciones de Terceros: IreneAnnual";
            // ServiceName is the key Windows uses to identify the service; DisplayName is the
            // label shown in service lists.
            serviceInstaller.ServiceName = "IreneAnnual";
            // The process installer is added before the service installer.
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});

        }
    }
}
