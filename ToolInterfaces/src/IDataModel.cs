/*
 * Declares the contract for a data model that describes XML nodes. It provides a name, a colour
 * and two icon lists for display, and lookups that take a node or a name. These return its tool
 * type, descriptions, model node, attribute definitions, image key, index and attribute colours,
 * and SyncItemWithModel takes an item with its model.
 */
using System.Xml;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Parameters;


namespace ToolInterfaces
{
	/// <summary>
	/// Summary description for IDataModel.
	/// </summary>
	public interface IDataModel
	{
        string ModelName { get; }
        Color ModelColor { get; }
        ImageList Icons { get; }
        ImageList LargeIcons { get; }

        DataToolTypes GetNodeType(XmlNode Node);
        string GetNodeTypeDescription(XmlNode Node);
        XmlNode GetModelNode(XmlNode Node);
        bool CanOpenItem(XmlNode Item);
        XmlNode GetModelByName(string name);


        string GetNodeDescription(XmlNode Node);

        //Méthodes pour obtenir l'attribut associé à un noeud
        XmlNode GetAttributeDef(string NodeName, string attrName);
        /// <summary>
        /// Overload that takes the node itself rather than its element name, so callers holding an
        /// XmlNode need not extract the name first.
        /// </summary>
        XmlNode GetAttributeDef(XmlNode Node, string attrName);

        string GetItemImageKey(XmlNode Item);
        string GetItemIndex(XmlNode Item);

        /// <summary>
        /// The result is an untyped Hashtable, so callers cast its keys and values themselves.
        /// </summary>
        System.Collections.Hashtable GetAttributesColor(XmlNode Item);
        void SyncItemWithModel(XmlNode Item);
        
    }
}
