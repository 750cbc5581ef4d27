/*
 * Keeps a map from component name to ComponentInformation, through which components register
 * themselves, attach service objects and look those objects up by contract. The same single
 * instance is also exposed over WCF. The lifecycle must run Init, Start, Stop in that order. Init
 * builds the ServiceHost and a background thread, and Start runs that thread. The thread opens the
 * host and blocks on this object's monitor until Stop pulses it, then closes the host. Lookups by
 * an unknown component name throw.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Pelvavik.AppServer.cOne.Service;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace Pelvavik.AppServer.cOne.Registry
{
    /// <summary>
    /// Registry for services
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults=true, InstanceContextMode=InstanceContextMode.Single, ConcurrencyMode=ConcurrencyMode.Multiple)]
    public class Registry : AbstractService, IRegistry, ICoreService
    {
		private static readonly ILog logger = LogManager.GetLogger(typeof(Registry));
		
        private IDictionary<string, ComponentInformation> serviceRegistry = new Dictionary<string, ComponentInformation>();

        private Thread serviceHostThread;
        private ServiceHost serviceHost;

        // Local callers and remote clients reach the registry on their own threads, so every use of
        // serviceRegistry, and of the services of its components, holds a lock on it.
        public void RegisterComponent(ComponentInformation component)
        {
            lock (serviceRegistry)
            {
                if (serviceRegistry.ContainsKey(component.Name))
                {
                    throw new Exception("ComponentInformation already registered!");
                }
                // The component's Name becomes the key that RegisterService, GetService and
                // GetComponentForService later match against ServiceName.Component.
                serviceRegistry.Add(component.Name, component);
            }
			// Logging happens after the lock is released, so other registry callers are not held
			// while it writes.
			logger.Info(string.Format("Registered component {0}", component));
        }

        public void UnregisterComponent(string componentName)
        {
            lock (serviceRegistry)
            {
                if (!serviceRegistry.ContainsKey(componentName))
                {
                    throw new Exception("ComponentInformation is missing!");
                }
                serviceRegistry.Remove(componentName);
            }
			logger.Info(string.Format("Unregistered component {0}", componentName));
        }
        
        public ComponentInformation[] GetRegisteredComponents()
        {
	        // Copies the values into a new array while the lock is held, so the caller can
	        // enumerate the result while other threads keep registering.
	        lock (serviceRegistry) return serviceRegistry.Values.ToArray();
        }
        
        public ComponentInformation GetRegisteredComponentsForName(string componentName)
        {
	    	// Unlike the other lookups, an unknown name surfaces here as the dictionary's
	    	// KeyNotFoundException.
	    	lock (serviceRegistry) return serviceRegistry[componentName];
        }

        public void RegisterService(ServiceName service, object target)
        {
            ComponentInformation componentInfo;
            lock (serviceRegistry)
            {
                if (!serviceRegistry.ContainsKey(service.Component))
                {
                    throw new Exception("ComponentInformation is missing!");
                }
                componentInfo = serviceRegistry[service.Component];
                // AddService uses Dictionary.Add, so registering the same ServiceName twice in one
                // component throws. The call stays inside the lock because the component's
                // Services dictionary is reached from many threads too.
                componentInfo.AddService(service, target);
            }
			logger.Info(string.Format("Registered service {0} in component {1}", service, componentInfo));
        }

        public ComponentInformation GetComponentForService(ServiceName service)
        {
            lock (serviceRegistry)
            {
                if (!serviceRegistry.ContainsKey(service.Component))
                {
                    throw new Exception();
                }
                return serviceRegistry[service.Component];
            }
        }

        public object GetService(ServiceName service)
        {
            lock (serviceRegistry)
            {
                if (!serviceRegistry.ContainsKey(service.Component))
                {
                    throw new Exception();
                }
                ComponentInformation componentInfo = serviceRegistry[service.Component];
                // Matches on Contract only. First takes the first match in the dictionary's
                // enumeration order and throws InvalidOperationException when the component
                // registered no service with that contract.
                var neededServices =
                    from neededService in componentInfo.Services.Keys
                    where neededService.Contract.Equals(service.Contract)
                    select neededService;

                ServiceName foundService = neededServices.First();
                return componentInfo.Services[foundService];
            }
        }

        public string GetRegistryUri()
        {
            // Valid only after Init has created serviceHost, and only while the host has at least
            // one base address.
            return serviceHost.BaseAddresses[0].AbsoluteUri;
        }
        
        public override bool Init()
        {
	        if(!base.Init()) {
		        return false;
	        }
			 // Passing this as the service instance requires InstanceContextMode.Single, which the
			 // ServiceBehavior attribute sets. No base addresses are given here, so the logging
			 // below depends on the host's configuration supplying at least one.
			 serviceHost = new ServiceHost(this, new Uri[]{});
			serviceHostThread = new Thread(new ThreadStart(Run));
			serviceHostThread.Name = "Registry";
			// As a background thread it does not keep the process alive if Stop is never called.
			serviceHostThread.IsBackground = true;
							
			logger.InfoFormat("The registry service host url={0}", serviceHost.BaseAddresses[0].AbsoluteUri);
			
		    logger.Debug("Registry initialized");
	        return true;
        }
        
        public override  bool Start()
        {
	        if(!base.Start()) {
		        return false;
	        }
	        // Requires a successful Init first, because the thread is created there.
	        serviceHostThread.Start();
	        logger.Debug("Registry running");
	        return true;
        }
        
        public override  bool Stop()
        {
	        if(!base.Stop()) {
		        return false;
	        }
	        // Pulse may only be called while holding this object's lock, the same lock Run waits
	        // on.
	        lock(this) {
		        Monitor.Pulse(this);
	        }
	        logger.Debug("Registry stopped");
	        return true;
        }
        
        private void Run()
        {
	        try {
		        serviceHost.Open();
		        logger.Info("The registry service host is up and running.");
		        lock(this) {
			        // Stop may have come before this thread got here; its Pulse is then gone.
			        if (CurrentServiceState != ServiceState.Stopped) Monitor.Wait(this);
		        }
		        logger.Warn("The registry service host is closing...");
				serviceHost.Close();
				logger.Warn("The registry service host is closed!");
	        }
	        catch(CommunicationException ex) {
		        logger.Fatal(ex.Message, ex);
		        // Abort tears the host down at once, whereas Close could throw again on a host
		        // left faulted.
		        serviceHost.Abort();
	        }
        }
        
    }
}
