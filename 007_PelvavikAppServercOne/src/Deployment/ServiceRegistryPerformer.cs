using System.Collections.Generic;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Deployment
{
    public class ServiceRegistryPerformer : AbstractService
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ServiceRegistryPerformer));
        private IDictionary<string, IService> s;

        public IDictionary<string, IService> LocalServices
        {
          get { return this.s; }
          set { this.s = value; }
        }

        public void RegisterServices()
        {
            foreach (KeyValuePair<string, IService> pair in LocalServices)
            {
                ServiceRegistry.RegisterService(pair.Value.Name, pair.Value);
            }
        }

        public override bool Start()
        {
            if (base.Start())
            {
                logger.DebugFormat(string.Format("ServiceRegistryPerformer starting"));

                RegisterServices();

                return true;
            }
            return false;
        }
    }
}
