/*
 * Receives multicast datagrams on a dedicated background thread and hands each one, converted by
 * Helper, to every registered consumer. Init, not Start, opens the socket on PortNumber, joins the
 * group given by IpAddressString and starts the thread. IpAddressString, PortNumber and Helper
 * must therefore be set before Init. Stop ends the loop by clearing the running flag and closing
 * the socket, which makes the blocked Receive call throw. Consumers run synchronously on the
 * receiver thread while the consumer list is locked, so a slow consumer delays the next datagram.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Pelvavik.AppServer.cOne.Service;
using log4net;

namespace Pelvavik.AppServer.cOne.Cluster
{
    /// <summary>
    /// Multicast receiving facility.
    /// </summary>
    /// <remarks>
    /// In instances of multi-homed computers it may happen that multicast datagrams
    /// are not sent or received correctly, if the multicast traffic is not routed
    /// to to the correct network card. 
    /// 
    /// This can happen if your computer is part of the internet and also part of a 
    /// LAN at the same time. To avoid this, remove all network cards and virtual network
    /// interfaces not constituting your intended LAN from your network properties 
    /// eventually after disable IPv6 or IPv4 on them.
    /// 
    /// For the same reason you should also define a dedicated multicast address in the
    /// service configuration.
    /// 
    /// Additionally, traffic on the LAN may be disabled by a firewall -- but this is
    /// generally a good thing.
    /// </remarks>
    public class MulticastReceiver : AbstractService, IMulticastReceiver
    {

        /// <summary>
        /// Turns raw datagram bytes into MulticastMessage objects inside Receive.
        /// </summary>
        private ProtocolHelper helper;

        /// <summary>
        /// Multicast group address in text form; parsed in Init, where a string that is not an IP
        /// address makes IPAddress.Parse throw.
        /// </summary>
        private string ipAddressString;

        /// <summary>
        /// Local port for reception; senders must address the group on this same port for their
        /// datagrams to arrive here.
        /// </summary>
        private int portNumber;

        private IMulticastSender sender;

        private UdpClient listener;

        private IPAddress currentIpAddress;

        private Thread receiverThread;

        /// <summary>
        /// Loop flag for the receiver thread; Stop clears it before closing the socket so the
        /// resulting exception is recognised as a shutdown.
        /// </summary>
        private bool running;

        /// <summary>
        /// Consumers notified for every datagram; the list object itself serves as the lock for
        /// adding and notifying.
        /// </summary>
        private IList<IMulticastMessageInterested> multicastMessageConsumer;

        /// <see cref="IMulticastReceiver.Helper"/>
        /// <remarks>
        /// Access to the external protocol helper for payload construction
        /// and resolution.
        /// </remarks>
        public ProtocolHelper Helper
        {
            get { return helper; }
            set { helper = value; }
        }

        /// <see cref="IMulticastReceiver.IpAddressString"/>
        /// <remarks>
        /// A good range of IP adresses for cluser controlling multicast purposes
        /// is 239.255.0.0 - 239.255.255.255, however there are also other reserved
        /// multicast IP ranges, which may be used, if this range is already used 
        /// otherwise.
        /// </remarks>
        public string IpAddressString
        {
            get { return ipAddressString; }
            set { ipAddressString = value; }
        }

        /// <see cref="IMulticastReceiver.PortNumber"/>
        public int PortNumber
        {
            get { return portNumber; }
            set { portNumber = value; }
        }

        /// <see cref="IMulticastReceiver.Sender"/>
        public IMulticastSender Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        private UdpClient Listener
        {
            get { return listener; }
            set { listener = value; }
        }

        private IPAddress CurrentIpAddress
        {
            get { return currentIpAddress; }
            set { currentIpAddress = value; }
        }

        private Thread ReceiverThread
        {
            get { return receiverThread; }
            set { receiverThread = value; }
        }

        private bool Running
        {
            get { return running; }
            set { running = value; }
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public MulticastReceiver()
        {
            // Created here so AddMulticastMessageConsumer can be called before Init; both locks
            // depend on this list being non-null.
            MulticastMessageConsumer = new List<IMulticastMessageInterested>();
        }

        /// <see cref="AbstractService.Init"/>
        /// <remarks>
        /// The socket is opened and the receipting is started in this
        /// lifecycle method.
        /// </remarks>
        public override bool Init()
        {
            if (base.Init())
            {
                logger.InfoFormat("Starting receiver socket on {0}:{1}...", IpAddressString, PortNumber);
                Listener = new AdvUdpClient(PortNumber);
                CurrentIpAddress = IPAddress.Parse(IpAddressString);
                // The second argument is the time-to-live for multicast datagrams sent through
                // this client, limiting how many routers they may cross.
                Listener.JoinMulticastGroup(CurrentIpAddress, 5);
                Running = true;
                ReceiverThread = new Thread(Receive);
                ReceiverThread.Name = "MulticastReceiver";
                ReceiverThread.IsBackground = true;
                // Starting here means datagrams reach consumers as soon as Init succeeds, before
                // Start is called.
                ReceiverThread.Start();
                return true;
            }
            else
                return false;
        }

        /// <see cref="AbstractService.Stop"/>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Order matters: the flag is cleared before Close so the receiver thread, woken by
                // the exception from its blocked Receive, breaks out instead of rethrowing.
                Running = false;
                Listener.Close();
                return true;
            }
            else
                return false;


        }

        private void Receive()
        {
            logger.InfoFormat("...receiver socket waiting");
            while (Running)
            {
                // Pauses 100 ms before each receive, so at most about ten datagrams per second are
                // handled.
                System.Threading.Thread.Sleep(100);
                IPEndPoint ep = null;
                byte[] receiveData;
                try
                {
                    receiveData = Listener.Receive(ref ep);
                }
                catch (SocketException)
                {
                    // A socket error after Stop is the expected result of Close and ends the loop;
                    // a socket error while still running is rethrown.
                    if (!Running)
                        break;
                    throw;
                }
                catch (ObjectDisposedException)
                {
                    // Same shutdown check for the case where the socket is already disposed when
                    // Receive is reached.
                    if (!Running)
                        break;
                    throw;
                }
                MulticastMessage inputMessage = Helper.ConvertInput(receiveData);
                // Delivery is synchronous on this thread, so the next receive waits until all
                // consumers have returned.
                FireMulticastMessageReceived(inputMessage);
            }
        }

        #region MulticastMessageInterested

        /// <see cref="IMulticastReceiver.MulticastMessageConsumer"/>
        public IList<IMulticastMessageInterested> MulticastMessageConsumer
        {
            get
            {
                return multicastMessageConsumer;
            }
            set
            {
                multicastMessageConsumer = value;
            }
        }

        /// <see cref="IMulticastReceiver.AddMulticastMessageConsumer"/>
        public void AddMulticastMessageConsumer(IMulticastMessageInterested consumer)
        {
            lock (MulticastMessageConsumer)
            {
                // Adding the same consumer twice has no effect, so each consumer is notified once
                // per message.
                if (!MulticastMessageConsumer.Contains(consumer))
                    MulticastMessageConsumer.Add(consumer);
            }
        }

        /// <summary>
        /// Distribute an incoming message to all interested consumers.
        /// </summary>
        /// <param name="message">The message to distribute</param>
        /// <remarks>
        /// As this is a multicast communication all shared state
        /// has to be protected by locking. The locking is done for
        /// the complete consumer list in this method.
        /// </remarks>
        private void FireMulticastMessageReceived(MulticastMessage message)
        {
            // Holding the lock during callbacks keeps the list stable; concurrent
            // AddMulticastMessageConsumer calls block until delivery finishes.
            lock (MulticastMessageConsumer)
            {
                foreach (IMulticastMessageInterested consumer in MulticastMessageConsumer)
                {
                    consumer.MulticastMessageArrived(message);
                }
            }
        }

        #endregion

        #region cOne boilerplate

        // \cond suppress doxygen
        private static ILog logger = LogManager.GetLogger(typeof(MulticastReceiver));
        // \endcond

        #endregion

    }

}
