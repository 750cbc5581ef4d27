/*
 * Registry contract for components and services, with lifecycle and Name inherited through
 * ICoreService. Only GetRegisteredComponents and GetRegisteredComponentsForName are WCF
 * operations; the other members are not exposed over the service contract.
 */
using System.ServiceModel;
using Pelvavik.AppServer.cOne.Service;

namespace Pelvavik.AppServer.cOne.Registry
{
    [ServiceContract]
    public interface IRegistry : ICoreService
    {
        void RegisterComponent(ComponentInformation component);
        void UnregisterComponent(string componentName);

        [OperationContract]
        ComponentInformation[] GetRegisteredComponents();

        [OperationContract]
        ComponentInformation GetRegisteredComponentsForName(string componentName);
        void RegisterService(ServiceName name, object target);
        ComponentInformation GetComponentForService(ServiceName service);
        object GetService(ServiceName service);
        string GetRegistryUri();
    }
}
