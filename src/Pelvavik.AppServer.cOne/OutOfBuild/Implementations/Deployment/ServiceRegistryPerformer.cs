/*
 * Service that, once its base start succeeds, registers every entry of LocalServices with
 * ServiceRegistry under the service's own Name rather than its dictionary key.
 */
using System.Collections.Generic;

using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

using log4net;

namespace Pelvavik.AppServer.cOne.Deployment
{
	public class ServiceRegistryPerformer: AbstractService, ILifecycleAware
	{
		private static ILog logger = LogManager.GetLogger(typeof(ServiceRegistryPerformer));
		
		public IDictionary<string, IService> LocalServices { get; set; }
		
		/// <summary>
		/// LocalServices must be set before this runs, or the loop throws on null.
		/// </summary>
		public void RegisterServices()
		{
			foreach (var item in LocalServices)
			{
				ServiceRegistry.RegisterService(item.Value.Name, item.Value);	
			}
		}
		
		#region Overrides of AbstractService

		public override bool Start()
		{
			// Registration happens only after the base start succeeds; otherwise Start returns
			// false and nothing is registered.
			if (base.Start())
			{
				logger.DebugFormat("ServiceRegistryPerformer starting");

				RegisterServices();

				return true;
			}

			return false;
		}

		#endregion
	}
}
