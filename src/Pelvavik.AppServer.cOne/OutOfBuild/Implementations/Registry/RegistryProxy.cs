/*
 * Castle interceptor that sends calls on a proxy on to the IRegistry in ServiceRegistry, except
 * calls whose names look like lifecycle calls, which it answers with true.
 */
using System;

using Castle.Core.Interceptor;
using Common.Logging;

namespace Pelvavik.AppServer.cOne.Registry
{
	public class RegistryProxy: IInterceptor
	{
		private static ILog logger = LogManager.GetLogger(typeof(RegistryProxy));
        public IRegistry ServiceRegistry { get; set; }

        #region Implementation of IInterceptor

        public void Intercept(IInvocation invocation)
        {
            // Matching is by substring and case-sensitive, so a method named Restart also matches
            // "Start" and is skipped.
            if (invocation.Method.Name.Contains("Init") ||
                invocation.Method.Name.Contains("Start") || invocation.Method.Name.Contains("Stop"))
            {
                // The Registry's lifecycle belongs to cOne itself: the call is skipped, not failed.
                invocation.ReturnValue = true;
                return;
            }

            // Invokes the intercepted method by reflection on ServiceRegistry with the original
            // arguments; its result becomes the proxy's return value.
            invocation.ReturnValue = invocation.Method.Invoke(ServiceRegistry, invocation.Arguments);
        }

        #endregion
        
    }
}
