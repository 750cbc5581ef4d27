/*
 * Core service contract for the deployment manager, exposing the registry that components are
 * registered in.
 */
using Pelvavik.AppServer.cOne.Registry;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Deployment
{
    public interface IDeploymentManager : ICoreService
    {
        IRegistry ServiceRegistry { get; }
    }
}
