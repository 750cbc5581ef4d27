/*
 * Base service holding its lifecycle in a two-bit int. Init and Start each set one flag once and
 * return false with a warning when it is already set. Stop clears both and always returns true,
 * and CurrentServiceState maps the bits to a ServiceState.
 */
using System.ServiceModel;
using Pelvavik.AppServer.cOne.Registry;

using log4net;

namespace Pelvavik.AppServer.cOne.Service
{
	/// <summary>
	/// Description of AbstractService.
	/// </summary>
	public class AbstractService : IService, ILifecycleAware
	{
		private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private const int INITIALIZED = 1;
		private const int STARTED = 2;
		private const int STOPPED = 0;
		private int state = STOPPED;
	
		public ServiceName Name {
			get;
			set;
		}
		
		public IRegistry ServiceRegistry {
			get;
			set;
		}
	
		/// <summary>
		/// A started service reads as Started whether or not Init ran, since after the zero check
		/// only the STARTED bit is tested.
		/// </summary>
		public ServiceState CurrentServiceState { 
			get {
				if(state == STOPPED) {
					return ServiceState.Stopped;
				}
				else if((state & STARTED) != 0) {
					return ServiceState.Started;
				}
				else
					return ServiceState.Initialized;
			} 
		}
	
		public AbstractService()
		{
		}
		
		public virtual bool Init()
		{
			if ((state & INITIALIZED) != 0) {
				logger.WarnFormat("{0} already initialized", Name);
				return false;
			}
			logger.DebugFormat("{0} initialized", Name);
			state |= INITIALIZED;
			return true;
		}
		
		public virtual bool Start()
		{
			if ((state & STARTED) != 0) {
				logger.WarnFormat("{0} already running", Name);
				return false;
			}
			logger.DebugFormat("{0} running", Name);
			state |= STARTED;
			return true;
		}
		
		/// <summary>
		/// Calling Stop on a stopped service still logs and returns true.
		/// </summary>
		public virtual bool Stop()
		{
			logger.DebugFormat("{0} stopped", Name);
			state = STOPPED;
			return true;
		}
	}
}
