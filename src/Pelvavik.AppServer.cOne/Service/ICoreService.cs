/*
 * A lifecycle-aware core service identified by a ServiceName.
 */
namespace Pelvavik.AppServer.cOne.Service
{
    public interface ICoreService : ILifecycleAware
    {
        ServiceName Name { get; }
    }
}
