/*
 * Tracks which other instances are alive by pairing a buffer, filled from the multicast receiver's
 * thread, with a worker loop that runs about once a second. MulticastMessageArrived only appends
 * incoming messages. The worker then registers every foreign server id it has not seen before and
 * publishes cluster/new for it. It unregisters and publishes cluster/gone for every registered id
 * that sent nothing during that cycle, empties the buffer and multicasts its own Hello. Init must
 * run before Start, and Stop wakes the worker early so it can finish.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Pelvavik.AppServer.cOne.Events;
using Pelvavik.AppServer.cOne.Service;
using log4net;

namespace Pelvavik.AppServer.cOne.Cluster
{
    /// <summary>
    /// Utility to use multicast to detect other servers (instances) in the network.
    /// </summary>
    /// <remarks>
    /// This can work on a LAN only as multicast datagrams are (to my knowledge)
    /// never routed in the internet.
    /// </remarks>
    public class ParticipantManager : AbstractService, IParticipantManager, IMulticastMessageInterested
    {
        /// <see cref="IParticipantManager.Sender"/>
        public IMulticastSender Sender
        {
            get;
            set;
        }

        /// <see cref="IParticipantManager.Receiver"/>
        public IMulticastReceiver Receiver
        {
            get;
            set;
        }

        /// <see cref="IParticipantManager.Helper"/>
        public ProtocolHelper Helper
        {
            get;
            set;
        }

        /// <see cref="IParticipantManager.EventManager"/>
        public IEventManager EventManager
        {
            get;
            set;
        }


        /// <summary>
        /// Server ids currently considered present; only the worker changes it, holding a lock on
        /// the list itself.
        /// </summary>
        private IList<string> registeredParticipants = new List<string>();
        /// <summary>
        /// Messages received since the last cycle; filled by the receiver thread and read and
        /// cleared by the worker, so every change locks this list.
        /// </summary>
        private IList<MulticastMessage> previouslyReceivedMessages = new List<MulticastMessage>();
        private Thread worker = null;
        private bool running = false;
        /// <summary>
        /// Length of one cycle, and so the window in which a peer must be heard from to stay
        /// registered.
        /// </summary>
        private TimeSpan waitCycle = new TimeSpan(0, 0, 1);

        /// <see cref="AbstractService.Init"/>
        public override bool Init()
        {
            if (base.Init())
            {
                // The thread is only created here and started in Start, so Start relies on Init
                // having succeeded; being a background thread it does not keep the process alive.
                worker = new Thread(Run);
                worker.Name = "ClusterWatcher";
                worker.IsBackground = true;
                return true;
            }
            else
                return false;
        }

        /// <see cref="AbstractService.Start"/>
        public override bool Start()
        {
            if (base.Start())
            {
                Receiver.AddMulticastMessageConsumer(this);
                running = true;
                worker.Start();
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
                running = false;
                // Pulsing under the same lock the worker waits on wakes it before the one second
                // timeout; the worker still completes that cycle, including one more Hello, before
                // the loop condition ends it.
                lock(this)
                {
                    Monitor.Pulse(this);
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Runs on the receiver's thread for every datagram, including this instance's own Hello;
        /// it only buffers, and all evaluation happens in Run.
        /// </summary>
        public void MulticastMessageArrived(MulticastMessage incomingMessage)
        {
            lock (previouslyReceivedMessages)
            {
                previouslyReceivedMessages.Add(incomingMessage);
            }
        }

        private void Run()
        {
            while (running)
            {
                lock (this)
                {
                    // Returns after waitCycle or earlier when Stop pulses, so the first Hello goes
                    // out only after the first wait.
                    Monitor.Wait(this, waitCycle);
                }
                Trace(string.Format("Checking received messages from {0} participant{1}", 
                    previouslyReceivedMessages.Count, previouslyReceivedMessages.Count == 1 ? "" : "s"));
                lock (this.previouslyReceivedMessages)
                {
                    IList<string> participantIDs = new List<string>();

                    foreach(MulticastMessage m in this.previouslyReceivedMessages)
                    {
                        // Messages carrying this instance's own server id are skipped, so an
                        // instance never registers itself.
                        if (!string.Equals(m.ServerId, Helper.ServerId))
                        {
                            if (!registeredParticipants.Contains(m.ServerId))
                            {
                                logger.DebugFormat("New participant {0} -> register", m.ServerId);
                                lock(this.registeredParticipants)
                                {
                                    this.registeredParticipants.Add(m.ServerId);
                                    this.EventManager.Publish("topic:/infrastructure/cluster/new", m.ServerId);
                                }
                            }
                            // Every foreign id heard in this cycle is collected, duplicates
                            // included, as the set of live peers.
                            participantIDs.Add(m.ServerId);
                        }
                    }

                    // A registered id with no message in this cycle counts as departed. Example:
                    // peer B is registered but no Hello from B arrives within one cycle, so B is
                    // removed and gone is published; its next received Hello registers it again
                    // and publishes new.
                    lock (this.registeredParticipants)
                    {
                        IList<string> removedParticipants = new List<string>();
                        foreach (string registered in this.registeredParticipants)
                        {
                            if (!participantIDs.Contains(registered))
                            {
                                logger.DebugFormat("Departed participant {0} -> unregister", registered);
                                removedParticipants.Add(registered);
                            }
                        }
                        // Removal uses a second loop because the list cannot be modified while it
                        // is being enumerated.
                        foreach (string departed in removedParticipants)
                        {
                            this.registeredParticipants.Remove(departed);
                            this.EventManager.Publish("topic:/infrastructure/cluster/gone", departed);
                        }
                    }

                    // Cleared under the same lock as the evaluation, so no message arriving in
                    // between is dropped unread.
                    previouslyReceivedMessages.Clear();
                }

                // Announcing after evaluation means peers see this instance in their own next
                // cycle.
                MulticastMessage helloMessage = Helper.CreateMessage(MessageType.Hello);
                Sender.SendMessage(helloMessage);
            }
        }

        private void Trace(string message)
        {
            // log4net's ILog has no Trace method, so the TRACE level is looked up by name in the
            // repository's level map and logged through the underlying logger.
            logger.Logger.Log(typeof (ParticipantManager), logger.Logger.Repository.LevelMap["TRACE"], message, null);
        }

        #region cOne boilerplate

        // \cond suppress doxygen
        private static ILog logger = LogManager.GetLogger(typeof(ParticipantManager));
        // \endcond

        #endregion

    }

}
