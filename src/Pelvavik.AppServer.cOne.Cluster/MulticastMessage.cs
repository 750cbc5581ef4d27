/*
 * Base for cluster messages that carry the sender's server id; subclasses encode their type name
 * plus AppendServerId's suffix with the shared ASCII encoder.
 */
using System.Text;

namespace Pelvavik.AppServer.cOne.Cluster
{
    public abstract class MulticastMessage
    {
        protected ASCIIEncoding encoding = new ASCIIEncoding();

        public abstract byte[] ToByteArray();
        private string serverId;
        public string ServerId
        {
            get { return serverId; }
            set { serverId = value; }
        }
        public MulticastMessage(string serverId)
        {
            this.ServerId = serverId;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", GetType().Name, ServerId);
        }

        protected string AppendServerId()
        {
            // An id that contains a pipe is cut at that pipe when the packet is parsed.
            return string.Format("|{0}", ServerId);
        }

    }
}
