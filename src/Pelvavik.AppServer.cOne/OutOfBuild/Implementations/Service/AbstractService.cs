/*
 * Base class for services that tracks Init, Start and Stop as flags in one int and reports them as
 * a ServiceState. Name and ServiceRegistry are plain stored properties, and this class uses Name
 * only in log messages.
 */
using System.Reflection;

using log4net;

namespace Pelvavik.AppServer.cOne.Service
{
	public class AbstractService: IService, ILifecycleAware
	{
		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		private const int INITIALIZED = 1;
		private const int STARTED = 2;
		private const int STOPPED = 0;
		
		/// <summary>
		/// INITIALIZED and STARTED are separate bits and can both be set (value 3); only Stop
		/// returns the field to 0.
		/// </summary>
		private int state = STOPPED;

		#region Implementation of IService
		private ServiceName name;
		public ServiceName Name {
			get { return this.name; }
			set { this.name = value; }
		}

		private Registry.IRegistry serviceRegistry;
		public Pelvavik.AppServer.cOne.Registry.IRegistry ServiceRegistry {
			get { return this.serviceRegistry; }
			set { this.serviceRegistry = value; }
		}
		#endregion

		
		/// <summary>
		/// Zero reads as Stopped, any value with bit 2 set as Started, and 1 alone as Initialized.
		/// </summary>
		public ServiceState CurrentServiceState {
			get
			{
				if (state == STOPPED)
				{
					return ServiceState.Stopped;
				}
				else if ((state & STARTED) != 0)
				{
					return ServiceState.Started;
				}
				return ServiceState.Initialized;
			}
		}
		
		#region Implementation of ILifecycleAware
		public virtual bool Init()
		{
			if ((state & INITIALIZED) != 0)
			{
				logger.WarnFormat("{0} already initialized", Name);	
				return false;
			}
			logger.DebugFormat("{0} initialized", Name);
			
			state |= INITIALIZED;
			
			return true;
		}

		/// <summary>
		/// Start does not require Init first; from 0 it sets state 2, which reads as Started.
		/// </summary>
		public virtual bool Start()
		{
			if ((state & STARTED) != 0)
			{
				logger.WarnFormat("{0} already running", Name);	
				return false;
			}

			logger.DebugFormat("{0} running", Name);
			
			state |= STARTED;
			
			return true;
		}

		public virtual bool Stop()
		{
			logger.DebugFormat("{0} stopped", Name);
			
			state = STOPPED;
			
			return true;
		}
		#endregion
	}
}
