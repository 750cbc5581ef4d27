/*
 * Base service that keeps its lifecycle as a bit set in one int: Init sets bit 1, Start sets bit
 * 2, Stop clears both, and CurrentServiceState reads the bits back. Init and Start each refuse a
 * second call with a warning and false. Stop always succeeds, so after Stop both can run again.
 */
using System.Reflection;
using log4net;

namespace Pelvavik.AppServer.cOne.Service
{
    public class AbstractService : IService, ILifecycleAware
    {
        private static readonly ILog logger = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These are bit flags, and STOPPED means no bit is set; Start need not follow Init, so
        /// state 2 (started, never initialized) can occur.
        /// </summary>
        private const int INITIALIZED = 1;
        private const int STARTED = 2;
        private const int STOPPED = 0;
        private int state = STOPPED;

        public ServiceName Name { get; set; }

        public Pelvavik.AppServer.cOne.Registry.IRegistry ServiceRegistry { get; set; }

        public ServiceState CurrentServiceState {
            get 
            {
                if ((state == STOPPED))
                {
                    return ServiceState.Stopped;
                }
                // The STARTED bit wins over INITIALIZED: Init then Start gives 3, which reads as
                // Started.
                if ((state & STARTED) != 0)
                {
                    return ServiceState.Started;
                }
                return ServiceState.Initialized;
            }
        }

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
    }
}
