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
			System.Xml.XmlAttribute bl2 = null;
			if(bl == null) return;
			bl2 =  bl.CreateAttribute("NAME");
			bl2.Value = AttrName;
			this.Attributes.Append(bl2);
			bl2 =  bl.CreateAttribute("BEFORE");
			bl2.Value = Bef;
			this.Attributes.Append(bl2);
			bl2 =  bl.CreateAttribute("AFTER");
			bl2.Value = Aft;
			this.Attributes.Append(bl2);	
		}
	}
}
