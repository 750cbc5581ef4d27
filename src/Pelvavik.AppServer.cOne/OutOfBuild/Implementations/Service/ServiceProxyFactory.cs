using Castle.Core.Interceptor;
using Castle.DynamicProxy;

namespace Pelvavik.AppServer.cOne.Service
{
	using Registry;
	
    /// <summary>
    /// ProxyFactory is an utility class that creates proxy for any service defined.
    /// </summary>
    public class ServiceProxyFactory
    {
		static ProxyGenerator generator = new ProxyGenerator();
		
        /// <summary>
        /// Create proxy for <see cref="IService"/>
        /// </summary>
        /// <param name="interceptor">custom interceptor to be used, implementation is up to the caller</param>
        public static T CreateServiceProxy<T>(IInterceptor interceptor) where T: class
        {
            return generator.CreateInterfaceProxyWithoutTarget<T>(interceptor);
        }
        
    }
}
