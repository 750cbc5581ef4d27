/*
 * Exception for a cyclic component dependency; the message names the component where the cycle was
 * found.
 */
using System;

namespace Pelvavik.AppServer.cOne.Deployment
{
    public class CyclicDependencyException : Exception
    {
        public CyclicDependencyException(string sourceComponentName) : base(string.Format("Cyclic dependency for component {0} found!", sourceComponentName))
        {
        }
    }
}
