using System.Linq;
using Pelvavik.AppServer.cOne.Service;
using Pelvavik.AppServer.cOne.Registry;

namespace Pelvavik.AppServer.cOne.Deployment
{
    /// <summary>
    /// Is responsible for request dependencies from Factories and registering the new Services and the Component in the ServiceRegistry
    /// When a Components is deployed:
    /// 1. The Factories are requested via ServiceReferences in the Configuration file
    /// 2. The Factories are then called with createComponent
    /// 3. The factory then again uses ServiceReferences to request other Services
    /// 4. The factory hands down the new Services which are registered and activated (which, as defined in each service, will 
    ///    ask lazily for its dependencies -- who's the dependency is also known here)
    /// </summary>
    public interface IDeploymentManager : ICoreService, ILifecycleAware
    {
        IRegistry ServiceRegistry { get; }
    }
}
