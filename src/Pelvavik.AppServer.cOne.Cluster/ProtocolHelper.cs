/*
 * Builds outgoing cluster messages stamped with this server's id and parses received ASCII packets
 * back into message objects. The id comes lazily from the registry, so ServiceRegistry must be set
 * before the first message is created.
 */
using System;
using System.Text;
using Pelvavik.AppServer.cOne.Registry;

namespace Pelvavik.AppServer.cOne.Cluster
{
    public class ProtocolHelper
    {
        /// <summary>
        /// Field positions in a pipe-split packet: the type name at 0 and the server id at 1.
        /// </summary>
        private const int TICKET_ID = 0;
        private const int TICKET_INFO = 1;

        private ASCIIEncoding encoding=new ASCIIEncoding();
        private IRegistry registry;
        private string serverId=null;
        public IRegistry ServiceRegistry
        {
            get { return registry; }
            set { registry = value; }
        }
        public string ServerId
        {
            get
            {
                // The id is cached once fetched; if the registry returns null, it is fetched again
                // on the next read.
                if (serverId==null)
                    serverId = ServiceRegistry.GetRegistryUri();
                return serverId;
            }
        }
        /// <summary>
        /// Подготовка сообщения для отправки в сокет
        /// </summary>
        public MulticastMessage CreateMessage(MessageType type)
        {
            switch (type)
            {
                case MessageType.Hello:
                    return new HelloIamNewMessage(ServerId);
                case MessageType.Welcome:
                    return new GreetingsFromMeMessage(ServerId);
                // None and unknown values return null.
                default: return null;
            }
        }

        /// <summary>
        /// Преобразование входного бинарного сообщения, в класс сообщения
        /// </summary>
        public MulticastMessage ConvertInput(byte[] input)
        {
            string text = encoding.GetString(input);
            string[] command = text.Split('|');
            // With no pipe, as in "Hello", there is no id field, so null is returned.
            if (command.Length <= TICKET_INFO)
                return null;
            if (command[TICKET_ID].Equals(MessageType.Hello.ToString()))
                return new HelloIamNewMessage(command[TICKET_INFO]);
            if (command[TICKET_ID].Equals(MessageType.Welcome.ToString()))
                return new GreetingsFromMeMessage(command[TICKET_INFO]);

            return null;
        }


    }
}
