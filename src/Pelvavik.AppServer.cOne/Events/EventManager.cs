using log4net;

namespace Pelvavik.AppServer.cOne.Events
{
    /// <summary>
    /// Logs every published topic with its payload.
    /// </summary>
    public class EventManager : IEventManager
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(EventManager));

        public void Publish(string topic, object payload)
        {
            logger.InfoFormat("{0} {1}", topic, payload);
        }
    }
}
