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
			System.Xml.XmlAttribute d = null;
			
			d =   bl.CreateAttribute("DATE");
			DateTime time1 = System.DateTime.Now;
			d.Value = time1.ToString();
			this.Attributes.Append(d);
		}
	}
}
