using System;
using System.Xml;


namespace DataToolBox
{
	/// <summary>
	/// Description résumée de EvolutionPacket.
	/// </summary>
	public class EvolutionPacket : System.Xml.XmlElement
	{
		/// <summary>
		/// Constructeur surchargé
		/// </summary>
		public 	EvolutionPacket(String Name, XmlDocument bl): base ("", Name,"", bl)
		{
			System.Xml.XmlAttribute d = bl.CreateAttribute("DATE");
			d.Value = System.DateTime.Now.ToString();
			this.Attributes.Append(d);
		}
	}
}
