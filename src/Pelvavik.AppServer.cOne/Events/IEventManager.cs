namespace Pelvavik.AppServer.cOne.Events
{
    /// <summary>
    /// Publishes a payload under a topic such as topic:/infrastructure/cluster/new.
    /// </summary>
    public interface IEventManager
    {
        void Publish(string topic, object payload);
    }
}
