/*
 * Maps a getmodel XML reply in the given namespace, exposing its resp text.
 */
using System.Xml.Serialization;

	[XmlRootAttribute(ElementName = "getmodel", Namespace = "http://schemas.datacontract.org/2004/07/GameManager.Controllers", IsNullable = false)]
	public class getmodel
	{
		[XmlElementAttribute("resp")]
		public string resp { get; set; }
	}
