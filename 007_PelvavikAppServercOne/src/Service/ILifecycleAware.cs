namespace Pelvavik.AppServer.cOne.Service
{
    public interface ILifecycleAware
    {
        ServiceState CurrentServiceState { get; }
        bool Init();
        bool Start();
        bool Stop();
    }
}
