/*
 * Run by installation tools through the RunInstaller attribute, it registers the process as the
 * service COne. The service runs as LocalSystem and starts automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Pelvavik.AppServer.cOne
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller cOneProcessInstaller;
        private System.ServiceProcess.ServiceInstaller cOneInstaller;
        private IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cOneProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.cOneInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // cOneProcessInstaller
            // 
            this.cOneProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.cOneProcessInstaller.Password = null;
            this.cOneProcessInstaller.Username = null;
            // 
            // cOneInstaller
            // 
            this.cOneInstaller.Description = "Container One application server";
            this.cOneInstaller.DisplayName = "Container One application server";
            this.cOneInstaller.ServiceName = "COne";
            this.cOneInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.cOneProcessInstaller,
            this.cOneInstaller});
        }

        #endregion
    }
}
