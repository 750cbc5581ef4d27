/*
 * A Hello message whose ASCII wire form is the type name, a pipe, then the id, such as
 * Hello|node1.
 */
using System.Text;

namespace Pelvavik.AppServer.cOne.Cluster
{
    public class HelloIamNewMessage : MulticastMessage
    {

        public HelloIamNewMessage(string serverId)
            : base(serverId)
        {
        }

        public override byte[] ToByteArray()
        {
            return encoding.GetBytes(MessageType.Hello.ToString() + AppendServerId());
        }

    }
}
