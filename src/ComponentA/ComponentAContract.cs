/*
 * Defines the service contract of ComponentA's WillUse.
 */
using Pelvavik.AppServer.cOne.Service;

namespace ComponentA {
    public interface IWillUse : IService, ILifecycleAware {
        string FooBar(string two);
    }
}
