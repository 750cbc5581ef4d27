/*
 * Identifies a service by name, component and contract, and serializes as a data contract.
 * Equality and hashing both go through the formatted ToString text, so two names are equal exactly
 * when all three parts match and both have one runtime type.
 */
using System;
using System.Runtime.Serialization;

namespace Pelvavik.AppServer.cOne.Service
{
    [DataContract]
    public class ServiceName
    {
        /// <summary>
        /// Currently I name should simply correspond to MPelvavik.AppServer.cOne.Service.Local/Remote
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Component { get; private set; }

        /// <summary>
        /// Currently this contract should simply correspond to ISomething.XXX_INTERFACE
        /// </summary>
        [DataMember]
        public string Contract { get; private set; }

        public ServiceName(string name, string component, string contract) 
        {
            Name = name;
            Component = component;
            Contract = contract;
        }

        /// <summary>
        /// Takes only the component's Name; a null componentInformation throws
        /// NullReferenceException.
        /// </summary>
        public ServiceName(string name, ComponentInformation componentInformation, string contract)
        {
            Name = name;
            Component = componentInformation.Name;
            Contract = contract;
        }

        public override string ToString()
        {
            // For example ("WillUse", "ComponentA", "ComponentA.IWillUse") gives
            // [WillUse:contract=ComponentA.IWillUse in component=ComponentA]; a null part formats
            // as empty text.
            return String.Format("[{0}:contract={1} in component={2}]", Name, Contract, Component);
        }

        public override bool Equals(object obj)
        {
            // A subclass instance is never equal to a base instance, even with the same three
            // parts.
            if ((obj == null) || (GetType() != obj.GetType()))
            {
                return false;
            }

            ServiceName target = obj as ServiceName;

            return target.ToString().Equals(this.ToString());
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
