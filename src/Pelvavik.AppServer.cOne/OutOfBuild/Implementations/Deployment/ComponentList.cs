/*
 * Keeps found component descriptions keyed by string; the constructor starts it as an empty
 * dictionary.
 */
using System.Collections.Generic;

namespace Pelvavik.AppServer.cOne.Deployment
{
	using Service;
	
	public class ComponentList
	{
		public IDictionary<string, ComponentDescription> FoundComponents { get; set; }

		public ComponentList()
		{
			FoundComponents = new Dictionary<string, ComponentDescription>();
		}
	}
}
