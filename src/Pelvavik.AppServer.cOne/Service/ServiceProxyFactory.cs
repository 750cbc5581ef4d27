/*
 * Builds Castle DynamicProxy objects for interface T that have no target, so every call goes to
 * the given interceptor. One shared generator caches the generated proxy types.
 */
using Castle.DynamicProxy;

namespace Pelvavik.AppServer.cOne.Service
{
	/// <summary>
	/// Creates a service proxy.
	/// </summary>
	public class ServiceProxyFactory
	{ 
        private static ProxyGenerator generator = new ProxyGenerator();

        public static T CreateServiceProxy<T>(IInterceptor interceptor) where T : class
        {
            return generator.CreateInterfaceProxyWithoutTarget<T>(interceptor);
        }
    }
}
