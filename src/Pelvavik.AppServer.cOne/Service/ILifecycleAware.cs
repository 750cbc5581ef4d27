using System.ServiceModel;

namespace Pelvavik.AppServer.cOne.Service
{
    // A service contract without operations: Mono's WCF recurses without end describing IRegistry,
    // which inherits this through ICoreService, unless this is a contract of its own.
    [ServiceContract]
    public interface ILifecycleAware
    {
        ServiceState CurrentServiceState { get; }
        bool Init();
        bool Start();
        bool Stop();
    }
}
