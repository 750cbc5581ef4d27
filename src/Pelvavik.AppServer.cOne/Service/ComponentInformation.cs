/*
 * Describes a component: its name, autostart flag and dependencies travel to WCF callers as data
 * members. It also holds the service objects registered for the component, keyed by ServiceName.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace Pelvavik.AppServer.cOne.Service
{
	/// <summary>
	/// Description of ComponentInformation.
	/// </summary>
	[DataContract]
	public class ComponentInformation
	{
		/// <summary>
		/// Not marked DataMember, so the DataContractSerializer leaves these service objects out
		/// and they stay local.
		/// </summary>
		public IDictionary<ServiceName, object> Services = new Dictionary<ServiceName, object>();
		
		[DataMember]
		public string Name {
			get;
			private set;
		}
		
		[DataMember]
		public bool Autostart {
			get;
			private set;
		}
		
		[DataMember]
		public string[] Dependencies {
			get;
			private set;
		}
		
		/// <summary>
		/// Leaves Autostart false and Dependencies null.
		/// </summary>
		public ComponentInformation(string name) {
			Name = name;
		}
		
		public ComponentInformation(string name, bool autostart, string[] dependencies) : this(name) {
			Autostart = autostart;
			Dependencies = dependencies;
		}

		public void AddService(ServiceName name, object target) {
			Services.Add(name, target);
		}
		
		public override string ToString () {
			// A component named core prints [core with 1 service] with one service and [core with
			// 2 services] with two.
			return string.Format ("[{0} with {1} service{2}]", Name, Services.Count, Services.Count == 1 ? "" : "s");
		}
	}
}
