using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Pelvavik.AppServer.cOne.Service
{
    [DataContract]
    public class ComponentInformation
    {
        /// <summary>
        /// Unique name for the component (e.g. PelvavikIntranetData)
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Neither the component nor any of its services will be initialized or started unless at least on service inside the component is requested
        /// </summary>
        [DataMember]
        public bool Autostart { get; private set; }

        /// <summary>
        /// List of other component names that need to be loaded before this component can be initialized
        /// </summary>
        [DataMember]
        public string[] Dependencies { get; private set; }

        /// <summary>
        /// List of services in this component by service name
        /// </summary>
        public IDictionary<ServiceName, object> Services = new Dictionary<ServiceName, object>();


        public ComponentInformation(string name)
        {
            Name = name;
        }

        public ComponentInformation(string name, bool autostart, String[] dependencies) : this(name)
        {
            Autostart = autostart;
            Dependencies = dependencies;
        }

        public void AddService(ServiceName name, object target)
        {
            Services.Add(name, target);
        }

        public override string ToString()
        {
            return String.Format("[{0} with {1} service{2}]", Name, Services.Count, Services.Count == 1 ? "" : "s");
        }
    }
}
