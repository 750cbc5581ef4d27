using System;
using Pelvavik.AppServer.cOne.Service;
using System.ServiceModel;

namespace Pelvavik.AppServer.cOne.Registry
{
    /// <summary>
    /// Responsible for keeping track of the loaded Services (across multiple Components).
    /// Used by the factory in order to hand down the newly build instances.
    /// </summary>
    [ServiceContract]
    public interface IRegistry : ICoreService, ILifecycleAware
    {
        /// <summary>
        /// Should be send by every factory after it has created the instances for its services.
        /// IMPORTANT: Returning a Component with RegisterComponent and then forgetting about it WILL result in memory leaks!
        /// In fact it is not an instance that is returned, but the factory that:
        ///  1.) Adds to the underlying registry
        ///  2.) Unregisters when the underlying registery tells its lifecycle manager that it is now unloaded
        /// </summary>
        /// <param name="component"></param>
        void RegisterComponent(ComponentInformation component);

        void UnregisterComponent(String componentName);

        [OperationContract]
        ComponentInformation[] GetRegisteredComponents();

        [OperationContract]
        ComponentInformation GetRegisteredComponentsForName(String componentName);

        /// <summary>
        /// WARNING
        /// Do not call RegisterService twice for the same name, no check is performed!
        /// The whole concept of naming services is target to get rid of this in the long run.
        /// 
        /// By convention all services will be given a name with parts seperated by dots which should 
        /// relect their load scope (e.g. PelvavikBusiness.Services.XXX.YYY)
        /// So what one should produce can be seen in the following example:
        /// ComponentInformation componentData = new ComponentInformation("PelvavikBusiness");
        /// componentData.AddService(new Service.ServiceName("PelvavikBusiness.Data.Ls1Dao", "PelvavikBusiness", DataAccess.ILs1Dao.CONTRACT), new DataAccess.RemoteLs1Dao());
        /// componentData.AddService(new Service.ServiceName("PelvavikBusiness.Data.Ls2Dao", "PelvavikBusiness", DataAccess.ILs2Dao.CONTRACT), new DataAccess.RemoteLs2Dao());
        /// RegisterComponent(componentData);
        /// </summary>
        /// <param name="name"></param>
        /// <param name="target"></param>
        void RegisterService(ServiceName name, Object target);

        ComponentInformation GetComponentForService(ServiceName service);

        object GetService(ServiceName service);
    }
}
