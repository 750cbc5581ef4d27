/*
 * Builds interface proxies without a target, so their calls are handled entirely by an
 * interceptor. RegistryProxy forwards each call by reflection to the registry set on it. Calls to
 * methods whose names contain Init, Start or Stop instead return true without reaching the
 * registry.
 */
using System;
using System.Linq;
using Castle.DynamicProxy;
using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Registry
{
    public class ServiceRegistryProxyFactory
    {
        private static ProxyGenerator generator = new ProxyGenerator();

        public static T CreateServiceProxy<T>(IInterceptor interceptor) where T : class
        {
            // The generator is static and shared by every call to this factory.
            return generator.CreateInterfaceProxyWithoutTarget<T>(interceptor);
        }
    }

    public class RegistryProxy : IInterceptor
    {
        private static Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger(typeof(RegistryProxy));

        private IRegistry serviceRegistry;
        public IRegistry ServiceRegistry
        {
            get { return this.serviceRegistry; }
            set { this.serviceRegistry = value; }
        }

        public void Intercept(IInvocation invocation)
        {
            // This is a substring match, so any method whose name contains one of these words is
            // skipped, not just the three lifecycle methods.
            if (invocation.Method.Name.Contains("Init") ||
                invocation.Method.Name.Contains("Start") ||
                invocation.Method.Name.Contains("Stop"))
            {
                // The Registry's lifecycle belongs to cOne itself: the call is skipped, not failed.
                invocation.ReturnValue = true;
                return;
            }

            // ServiceRegistry must be set first, and it must implement the interface that declares
            // the intercepted method.
            invocation.ReturnValue = invocation.Method.Invoke(ServiceRegistry, invocation.Arguments);
        }
    }
}
