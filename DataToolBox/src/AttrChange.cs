/*
 * Builds an ATTRIBUTE element that records one attribute's NAME with its BEFORE and AFTER values.
 * The node packet classes append these as children and use an empty string for whichever side has
 * no value.
 */
using System;
using System.Xml;

namespace DataToolBox
{
	/// <summary>
	/// Description résumée de AttrChange.
	/// </summary>
	public class AttrChange : System.Xml.XmlElement
	{
		//**********************************************
		/// <summary>
		/// Constructeur surchargé
		/// </summary>
		public AttrChange(XmlDocument bl, String AttrName, String Bef, String Aft):base("","ATTRIBUTE","", bl)
		{
			System.Xml.XmlAttribute attr = null;
			// Without a document no attributes can be created, so the element keeps none.
			if(bl == null) return;
			attr =  bl.CreateAttribute("NAME");
			attr.Value = AttrName;
			this.Attributes.Append(attr);
			attr =  bl.CreateAttribute("BEFORE");
			attr.Value = Bef;
			this.Attributes.Append(attr);
			attr =  bl.CreateAttribute("AFTER");
			attr.Value = Aft;
			this.Attributes.Append(attr);	
		}
	}
}
