/*
 * Adds no members of its own; it only joins IService with ILifecycleAware.
 */
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Cluster
{
    public interface IParticipantManager : IService, ILifecycleAware
    {
    }
}
