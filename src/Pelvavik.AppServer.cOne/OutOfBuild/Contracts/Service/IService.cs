/*
 * Defines the lifecycle contracts: a state enum, a bool-returning Init/Start/Stop interface that
 * core and registry-aware services extend, and a WCF contract whose operations return nothing.
 */
using System.ServiceModel;

namespace Pelvavik.AppServer.cOne.Service
{
    public enum ServiceState
    {
        None,
        Initialized,
        Started,
        Stopped
    }

    public interface ILifecycleAware
    {
        ServiceState CurrentServiceState { get;  }

        bool Init();

        bool Start();

        bool Stop();
    }

    [ServiceContract]
    public interface IRemoteLifecycleAware
    {
        /// <summary>
        /// This property has no OperationContract attribute, so WCF does not expose it as a remote
        /// operation.
        /// </summary>
        IServiceLifecycleManager LifecycleManager { get; set; }

        [OperationContract]
        void Init();

        [OperationContract]
        void Start();

        [OperationContract]
        void Stop();
    }
    
    public interface ICoreService : ILifecycleAware 
    {
        ServiceName Name { get; }
    }

    public interface IService : ILifecycleAware
    {
        ServiceName Name { get; }

        Pelvavik.AppServer.cOne.Registry.IRegistry ServiceRegistry { get; set; }
    }
}
