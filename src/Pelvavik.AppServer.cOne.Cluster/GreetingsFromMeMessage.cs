/*
 * A Welcome message whose ASCII wire form is the type name, a pipe, then the id, such as
 * Welcome|node1.
 */
using System.Text;

namespace Pelvavik.AppServer.cOne.Cluster
{
    public class GreetingsFromMeMessage : MulticastMessage
    {
        public GreetingsFromMeMessage(string serverId)
            : base(serverId)
        {
        }

        public override byte[] ToByteArray()
        {
            return encoding.GetBytes(MessageType.Welcome.ToString() + AppendServerId());
        }
    }
}
