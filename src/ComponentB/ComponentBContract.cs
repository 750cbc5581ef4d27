/*
 * Defines the service contract of ComponentB's Consumer.
 */
using System;
using Pelvavik.AppServer.cOne.Service;

namespace ComponentB {
    public interface IConsumer : IService, ILifecycleAware {
        string PerformAction(String doing);
    }
}
