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

        private IRegistry x;
        private object y;
        private ServiceName z;

        public IRegistry ServiceRegistry
        {
            get { return this.x; }
            set { this.x = value; }
        }

        private object RealTarget
        {
            get { return this.y; }
            set { this.y = value; }
        }

        private ServiceName WrappedServiceName
        {
            get { return this.z; }
            set { this.z = value; }
        }

        private bool initialized = false;
        public ServiceProxy(ServiceName serviceName)
        {
            WrappedServiceName = serviceName;
        }

        public void Intercept(IInvocation invocation)
        {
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
                RealTarget = ServiceRegistry.GetService(WrappedServiceName);
            }

            invocation.ReturnValue = invocation.Method.Invoke(RealTarget, invocation.Arguments);
        }
    }
}
