/*
 * Holds a component description that XmlSerializer reads from a description root element: its
 * name, autostart flag and dependency names. ToString shows the name in square brackets.
 */
using System.Xml.Serialization;

namespace Pelvavik.AppServer.cOne.Deployment
{
	/// <summary>
	/// Description of ComponentDescription.
	/// </summary>
	[XmlRoot("description")]
	public class ComponentDescription
	{
		[XmlElement("Name")]
		public string Name {get; set;}
		[XmlElement("Autostart")]
		public bool Autostart {get; set;}
		[XmlElement("Dependencies")]
		public string[] Dependencies {get; set;}
		
		public ComponentDescription Predecessor {get; set;}
	    public override string ToString () {
			return string.Format ("[{0}]", Name);
		}
    }
}
