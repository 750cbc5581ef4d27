/*
 * A data-contract name made of name, component and contract; ToString formats all three, and
 * Equals and GetHashCode compare that text, so equal names hash alike.
 */
using System;
using System.Runtime.Serialization;

namespace Pelvavik.AppServer.cOne.Service
{
	[DataContract]
	public class ServiceName
	{
		private string name;
		private string component;
		private string contract;

		[DataMember]
		public string Name
		{
			get { return this.name; }
			private set { this.name = value; }
		}

		[DataMember]
		public string Component
		{
			get { return this.component; }
			private set { this.component = value; }
		}

		[DataMember]
		public string Contract
		{
			get { return this.contract; }
			private set { this.contract = value; }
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
		    // Copies only componentInformation.Name; a null argument throws
		    // NullReferenceException.
		    Component = componentInformation.Name;
		    Contract = contract;
		}

	    public override string ToString()
	    {
	        return string.Format("[{0}:contract={1} in component={2}]", Name, Contract, Component);
	    }

	    /// <summary>
	    /// Requires the exact same runtime type, then compares the formatted strings; a null part
	    /// formats as empty, so null and empty parts compare equal.
	    /// </summary>
	    public override bool Equals(object obj)
	    {
		    if (obj == null || this.GetType() != obj.GetType())
		    {
			    return false;
		    }

		    ServiceName other = obj as ServiceName;

		    return other.ToString().Equals(this.ToString());
	    }

	    public override int GetHashCode()
	    {
		    return this.ToString().GetHashCode();
	    }
	}
}
