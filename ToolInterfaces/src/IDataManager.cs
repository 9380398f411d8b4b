/*
 * Declares the contract for the project's XML information base. Read-only properties expose the
 * project path, the data models, the renderer table and the current baseline. Query members find
 * nodes by link, by id or by a search expression, and return the model for a name or a node. Edit
 * members create links and items under a parent node and pass a new item with the old one it
 * replaces.
 */
using System.Xml;
using System.Collections;

namespace ToolInterfaces
{
	/// <summary>
	/// Summary description for IDataManager.
	/// </summary>
	public interface IDataManager
	{
        string ProjectPath { get; }
        IDataModel[] Models { get; }
        Hashtable Renderers { get; }
        IBaseline Baseline { get; }

        #region Interrogation de la base d'information
        XmlNode ResolveDataLink(XmlNode Link);
        XmlNode GetNodeById(string NodeID);
        ArrayList PerformSearch(XmlNode root, string XQuery);
        IDataModel GetModel(string modelname);
        IDataModel GetModel(XmlNode itm);
        #endregion

        #region Modification de la base d'information
        XmlNode CreateLink(XmlNode Parent, XmlNode Target);
        XmlNode CreateItem(XmlNode Parent, string NodeName);
        void EditItem(XmlNode NewItem, XmlNode OldItem);       
        #endregion

        
        
    }
}
