/*
 * Interceptor that stands in for a named service. Init, Start and Stop calls return true and reach
 * nothing. Every other call looks up the real service in the registry by the wrapped name, then
 * invokes the same method on it by reflection and returns its result.
 */
using System;
using System.Linq;
using Pelvavik.AppServer.cOne.Registry;
using Spring.Objects.Factory;
using Castle.DynamicProxy;

namespace Pelvavik.AppServer.cOne.Service
{
    public class ServiceProxy : IInterceptor
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ServiceProxy));

        private IRegistry serviceRegistry;
        private object realTarget;
        private ServiceName wrappedServiceName;

        public IRegistry ServiceRegistry
        {
            get { return this.serviceRegistry; }
            set { this.serviceRegistry = value; }
        }

        private object RealTarget
        {
            get { return this.realTarget; }
            set { this.realTarget = value; }
        }

        private ServiceName WrappedServiceName
        {
            get { return this.wrappedServiceName; }
            set { this.wrappedServiceName = value; }
        }

        private bool initialized = false;
        /// <summary>
        /// Only the name is given here; the registry arrives later through the ServiceRegistry
        /// property.
        /// </summary>
        public ServiceProxy(ServiceName serviceName)
        {
            WrappedServiceName = serviceName;
        }

        public void Intercept(IInvocation invocation)
        {
            // These are exact name matches, unlike RegistryProxy's substring matches, so only
            // these three methods are skipped.
            if (invocation.Method.Name == "Init" ||
                invocation.Method.Name == "Start" ||
                invocation.Method.Name == "Stop")
            {
                // The target's lifecycle belongs to its own component: the call is skipped, not failed.
                invocation.ReturnValue = true;
                return;
            }

            if (!initialized)
            {
                // The lookup runs at call time, so the registry must be set and the service
                // registered before the first non-lifecycle call.
                RealTarget = ServiceRegistry.GetService(WrappedServiceName);
            }

            // The registered object must have the method declared by the proxied interface.
            invocation.ReturnValue = invocation.Method.Invoke(RealTarget, invocation.Arguments);
        }
    }
}
