using System.Collections.Generic;
namespace Pelvavik.AppServer.cOne.Deployment
{
	/// <summary>
	/// A list of components which will be installed.
	/// </summary>
	public class ComponentList
	{
		public IDictionary<string, ComponentDescription> FoundComponents {get; set;}
	
		public ComponentList ()
		{
			FoundComponents = new Dictionary<string, ComponentDescription>();
		}
	}
}
