/*
 * Hosts the container: the constructor records the deployment folder and loads the Spring context
 * from spring.config into the static RootContext, which the whole process shares. On start it gets
 * the registry from that context and registers the infrastructure component. It then registers,
 * initializes and starts each ICoreService object in turn, pairing each with a companion name
 * object. On stop it calls Stop on every ICoreService found by the same lookup. ManualStart and
 * ManualStop let console mode take the same path as the service control manager.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;

using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

using Spring.Context;
using Spring.Context.Support;
using Spring.Objects.Factory;

namespace Pelvavik.AppServer.cOne
{
    class COneService : ServiceBase
    {
        public static string DeploymentPath { get; set; }
        public static IApplicationContext RootContext { get; private set; }

        private IContainer components = null;

        public COneService()
        {
            DeploymentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            InitializeComponent();

            // Set after InitializeComponent so that "COne" replaces the "COneService" set there;
            // it matches the name the installer registers.
            ServiceName = "COne";
            EventLog.Log = "Application";

            // These Flags set whether or not to handle that specific type of event. Set to true if you need it, false otherwise.
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
            CanPauseAndContinue = true;
            CanShutdown = true;
            CanStop = true;

            // The relative file name resolves against the working directory set in Main; each new
            // instance replaces the static context.
            RootContext = new XmlApplicationContext("spring.config");
        }

        public void ManualStart()
        {
            // Passes null because OnStart never reads its arguments.
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            // Register the infrastructure component with the registry
            IRegistry registry = RootContext["Registry"] as IRegistry;

            ComponentInformation info = RootContext["Infrastructure"] as ComponentInformation;
            registry.RegisterComponent(info);
            
            // Starting core services
            string[] coreServices = RootContext.GetObjectNamesForType(typeof(ICoreService));
            foreach (string serviceName in coreServices)
            {
                ICoreService service = RootContext[serviceName] as ICoreService;
                // By convention a service object named X needs an object named "XName" of type
                // ServiceName; the as-cast yields null if it is missing or of another type.
                ServiceName serviceQName = RootContext[serviceName + "Name"] as ServiceName;
                registry.RegisterService(serviceQName, service);

                // Init runs before Start, and each service is fully started before the next one is
                // registered.
                service.Init();
                service.Start();
            }


        }

        public void ManualStop()
        {
            OnStop();
        }

        protected override void OnStop()
        {
            // Stop lifecycle aware components
            string[] coreServices = RootContext.GetObjectNamesForType(typeof(ICoreService));
            foreach (string serviceName in coreServices)
            {
                ICoreService service = RootContext[serviceName] as ICoreService;

                service.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "COneService";
        }

        #endregion
    }
}
