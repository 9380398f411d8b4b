/*
 * Records a new node as a CREATION packet holding the node's ID and its element name as MODEL.
 * Each other attribute becomes an AttrChange child with an empty BEFORE.
 */
using System.Collections;
using System.Xml;

namespace DataToolBox
{
	/// <summary>
	/// Description résumée de NodeCreation.
	/// </summary>
	/// 


	public class NodeCreation : EvolutionPacket
	{
		/// <summary>
		/// Constructeur surchargé
		/// </summary>
		public NodeCreation(XmlDocument bl, XmlNode NewNode):base("CREATION", bl)
		{		
			System.Xml.XmlAttribute r = null;
			if(NewNode != null)
			{
				r = bl.CreateAttribute("ID");
				// The new node must carry an ID attribute.
				r.Value = NewNode.Attributes["ID"].Value;
				this.Attributes.Append(r);
				r = bl.CreateAttribute("MODEL");
				r.Value = NewNode.Name;
				this.Attributes.Append(r);

				IEnumerator attributes = NewNode.Attributes.GetEnumerator();
				while(attributes.MoveNext())
				{
					r = (XmlAttribute)attributes.Current;
					// ID is already on the packet, so it is not repeated.
					if(r.Name !="ID")
					{
						this.AppendChild(new AttrChange(bl, r.Name, "", r.Value));
					}
				}
			}

		}
	}
}
