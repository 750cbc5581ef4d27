/*
 * Lifecycle manager for one component, holding its information and taking channel-closed events.
 */
using System;

namespace Pelvavik.AppServer.cOne.Service
{
    public interface IServiceLifecycleManager : ILifecycleAware
    {
        ComponentInformation ComponentInformation { get; set; }
        void ChannelClosed(object sender, EventArgs e);
    }
}
