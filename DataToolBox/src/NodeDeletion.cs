/*
 * Records a removed node as a DELETION packet holding its ID, its element name as MODEL and
 * RootNode's ID as LINKTO. Each other attribute becomes an AttrChange child with an empty AFTER.
 */
using System.Collections;
using System.Xml;

namespace DataToolBox
{
	/// <summary>
	/// Description résumée de NodeDeletion.
	/// </summary>
	/// 


	public class NodeDeletion : EvolutionPacket
	{
		/// <summary>
		/// Constructeur surchargé
		/// </summary>
		public NodeDeletion(XmlDocument bl, XmlNode OldNode, XmlNode RootNode):base("DELETION", bl)
		{		
			System.Xml.XmlAttribute r = null;
			if(OldNode != null)
			{
				r = bl.CreateAttribute("ID");
				r.Value = OldNode.Attributes["ID"].Value;
				this.Attributes.Append(r);
				r = bl.CreateAttribute("MODEL");
				r.Value = OldNode.Name;
				this.Attributes.Append(r);
				r = bl.CreateAttribute("LINKTO");
				// RootNode is read only when OldNode is non-null, and it must then have an ID
				// attribute.
				r.Value = RootNode.Attributes["ID"].Value;
				this.Attributes.Append(r);

				IEnumerator attributes = OldNode.Attributes.GetEnumerator();
				while(attributes.MoveNext())
				{
					r = (XmlAttribute)attributes.Current;
					if(r.Name !="ID")
					{
						this.AppendChild(new AttrChange(bl, r.Name , r.Value, ""));
					}
				}
			}

		}
	}
}
