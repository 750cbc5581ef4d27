/*
 * WCF contract for lifecycle calls. Its operations return void rather than a success flag, and
 * LifecycleManager is not an operation.
 */
using System.ServiceModel;

namespace Pelvavik.AppServer.cOne.Service
{

    [ServiceContract]
    public interface IRemoteLifecycleAware
    {
        IServiceLifecycleManager LifecycleManager { get; set; }

        [OperationContract]
        void Init();
        [OperationContract]
        void Start();
        [OperationContract]
        void Stop();
    }
}
