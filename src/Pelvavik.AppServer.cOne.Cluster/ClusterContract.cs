/*
 * Cluster multicast contracts: receivers pass each arriving message to registered consumers,
 * senders transmit messages, and AdvUdpClient binds a UDP socket to a port on every local address.
 */
using System.Linq;
using System.Net.Sockets;
using System.Net;
using Pelvavik.AppServer.cOne.Service;
using log4net;

namespace Pelvavik.AppServer.cOne.Cluster
{
    internal class AdvUdpClient : UdpClient
    {
        public AdvUdpClient(int port)
        {
            // Address reuse must be set before Bind so that other sockets on this host can bind
            // the same port.
            Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            Client.Bind(new IPEndPoint(IPAddress.Any, port));
        }
    }

    public interface IMulticastMessageInterested
    {
        void MulticastMessageArrived(MulticastMessage incomingMessage);
    }
    public interface IMulticastReceiver:IService,ILifecycleAware
    {
        void AddMulticastMessageConsumer(IMulticastMessageInterested consumer);
    }
    public interface IMulticastSender:IService, ILifecycleAware
    {
        void SendMessage(MulticastMessage message);
    }
}
