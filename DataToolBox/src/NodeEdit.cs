/*
 * Compares two versions of a node and records, in an EDIT packet, one AttrChange per attribute
 * that differs. A first pass over NewNode finds changed and added attributes. A second pass over
 * OldNode finds attributes missing from NewNode. Unchanged attributes produce nothing.
 */
using System.Collections;
using System.Xml;

namespace DataToolBox
{
	/// <summary>
	/// Summary description for NodeEdit.
	/// </summary>
	/// 


	public class NodeEdit : EvolutionPacket
	{
		/// <summary>
		/// Constructeur surchargé
		/// </summary>
		public NodeEdit(XmlDocument bl, XmlNode OldNode, XmlNode NewNode):base("EDIT", bl)
		{		
			System.Xml.XmlAttribute r = null;
			IEnumerator RightElem = null;
			if(NewNode != null && OldNode != null)
			{
				RightElem = NewNode.Attributes.GetEnumerator();
				while(RightElem.MoveNext())
				{
					r = (XmlAttribute)RightElem.Current;
					// For old a=1,b=2 and new a=1,c=3, this pass adds c with before "" and after
					// 3, and the later pass adds b with before 2 and after "".
					if(OldNode.Attributes[r.Name] != null)
					{
                        if (OldNode.Attributes[r.Name].Value != r.Value)
                        {
                            this.AppendChild(new AttrChange(bl, r.Name, OldNode.Attributes[r.Name].Value, r.Value));
                        }
					}
					else
					{
                        this.AppendChild(new AttrChange(bl, r.Name, "", r.Value));
					}
				}
				// Gestion des attributs qui apparaissent supprimés
				IEnumerator LeftElem = OldNode.Attributes.GetEnumerator();
				while(LeftElem.MoveNext())
				{
					r = (XmlAttribute)LeftElem.Current;
					if(NewNode.Attributes[r.Name] == null)
					{
                        this.AppendChild(new AttrChange(bl, r.Name, r.Value, ""));
					}
				}

			}

		}
	}
}
