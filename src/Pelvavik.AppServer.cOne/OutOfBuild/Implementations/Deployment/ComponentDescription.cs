/*
 * Holds one component's description as read from XML with a description root: its name, autostart
 * flag and the names it depends on.
 */
using System;
using System.Xml.Serialization;

namespace Pelvavik.AppServer.cOne.Deployment
{
	[XmlRoot("description")]
	public class ComponentDescription
	{
		[XmlElement("Name")]
		public String Name { get; set; }
		
		[XmlElement("Autostart")]
		public Boolean Autostart { get; set; }
		
		[XmlElement("Dependencies")]
		public string[] Dependencies { get; set; }
		
		public ComponentDescription Predecessor { get; set; }

		public override string ToString()
		{
			// For Name "Web" this returns "[Web]"; a null Name gives "[]".
			return string.Format("[{0}]", Name);
		}
	}
}
