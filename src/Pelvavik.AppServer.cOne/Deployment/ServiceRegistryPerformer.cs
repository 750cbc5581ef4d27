/*
 * Registers a component's local services with the registry when it starts. Start defers to the
 * base class and, only if that succeeds, registers each entry of LocalServices. Each entry is
 * registered under the service's own Name, so the dictionary key is not used.
 */
using System.Collections.Generic;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Deployment
{
    public class ServiceRegistryPerformer : AbstractService
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ServiceRegistryPerformer));
        private IDictionary<string, IService> localServices;

        public IDictionary<string, IService> LocalServices
        {
          get { return this.localServices; }
          set { this.localServices = value; }
        }

        public void RegisterServices()
        {
            // LocalServices must be set before Start. If it is null, the foreach throws.
            foreach (KeyValuePair<string, IService> pair in LocalServices)
            {
                ServiceRegistry.RegisterService(pair.Value.Name, pair.Value);
            }
        }

        public override bool Start()
        {
            if (base.Start())
            {
                logger.Debug("ServiceRegistryPerformer starting");

                RegisterServices();

                return true;
            }
            return false;
        }
    }
}
