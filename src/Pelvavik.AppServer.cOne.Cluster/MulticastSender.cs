using System.Net.Sockets;
using System.Net;
using Pelvavik.AppServer.cOne.Service;
using log4net;

namespace Pelvavik.AppServer.cOne.Cluster
{
    public class MulticastSender :AbstractService , IMulticastSender
    {
        private ProtocolHelper helper;
        private string groupIpAddress;
        private int portNumber;
        private UdpClient senderClient;
        private IPEndPoint groupEndPoint;
        static ILog logger=LogManager.GetLogger(typeof(MulticastSender));
        public ProtocolHelper Helper
        {
            get { return helper; }
            set { helper = value; }
        }
        public string GroupIpAddress
        {
            get { return groupIpAddress; }
            set { groupIpAddress = value; }
        }
        public int PortNumber
        {
            get { return portNumber; }
            set { portNumber = value; }
        }
        private UdpClient SenderClient
        {
            get { return senderClient; }
            set { senderClient = value; }
        }
        private IPEndPoint GroupEndPoint
        {
            get { return groupEndPoint; }
            set { groupEndPoint = value; }
        }

        #region IService Members



        /// <summary>
        /// 	Initializes this service.
        /// 	</summary>
        /// 	<returns>
        /// 	<c>true</c> - if initialized successfully, <c>false</c> - otherwise.
        /// 	</returns>
        /// 	<remarks>
        /// 	No concurrent access should be allowed while it's executing.
        /// 	</remarks>
        public override bool Init()
        {
            if (base.Init())
            {
                logger.InfoFormat("Starting sender socket on {0}:{1}...",GroupIpAddress,PortNumber);
                SenderClient = new UdpClient();
                GroupEndPoint = new IPEndPoint(IPAddress.Parse(GroupIpAddress), PortNumber);
                logger.Info("...sender socket connected");
                return true;
            }
            else return false;
            
        }

        /// <summary>
        /// 	Starts this service.
        /// 	</summary>
        /// 	<returns>
        /// 	<c>true</c> - if started successfully, <c>false</c> - otherwise.
        /// 	</returns>
        /// 	<remarks>
        /// 	This method will be called by the container once all dependent services are in the <see cref="F:Pelvavik.AppServer.cOne.Service.ServiceState.STARTED" /> state.
        /// 	</remarks>
        public override bool Start()
        {
            if (base.Start())
            {
                MulticastMessage m = Helper.CreateMessage(MessageType.Hello);
                SendMessage(m);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// 	Stops this service.
        /// 	</summary>
        /// 	<returns>
        /// 	<c>true</c> - if stopped successfully, <c>false</c> - otherwise.
        /// 	</returns>
        /// 	<remarks>
        /// 	No concurrent access should be allowed while it's executing.
        /// 	</remarks>
        public override bool Stop()
        {
            if (base.Stop())
            {
                SenderClient.Close();
                return true;
            }
            else return false;
        }

        #endregion

        #region IMulticastSender Members

        public void SendMessage(MulticastMessage message)
        {

            byte[] binaryPacket=message.ToByteArray();
            SenderClient.Send(binaryPacket, binaryPacket.Length, GroupEndPoint);
            
        }

        #endregion
    }
}
