using System;
using System.Runtime.Serialization;

namespace Pelvavik.AppServer.cOne.Service
{
	[DataContract]
	public class ServiceName
	{
		private string t;
		private string u;
		private string v;

		[DataMember]
		public string Name
		{
			get { return this.t; }
			private set { this.t = value; }
		}

		[DataMember]
		public string Component
		{
			get { return this.u; }
			private set { this.u = value; }
		}

		[DataMember]
		public string Contract
		{
			get { return this.v; }
			private set { this.v = value; }
		}

	    public ServiceName(string name, string component, string contract)
		{
		    Name = name;
		    Component = component;
		    Contract = contract;
		}

	    public ServiceName(string name, ComponentInformation componentInformation, string contract)
		{
		    Name = name;
		    Component = componentInformation.Name;
		    Contract = contract;
		}

	    public override string ToString()
	    {
	        return string.Format("[{0}:contract={1} in component={2}]", Name, Contract, Component);
	    }

	    public override bool Equals(object obj)
	    {
		    if (obj == null || this.GetType() != obj.GetType())
		    {
			    return false;
		    }

		    ServiceName other = (obj as ServiceName);

		    return other.ToString().Equals(this.ToString());
	    }

	    public override int GetHashCode()
	    {
		    return this.ToString().GetHashCode();
	    }
	}
}
