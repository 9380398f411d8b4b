using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Parameters;

namespace DataToolBox
	{
	/// <summary>
	/// What the model says of one node: its type, its description, its views
	/// </summary>
	public partial class DataManager : BaseWorkspaceElement
	{
		// every source of this model: the project's one (DB) and those of the other data-source folders
		public ArrayList Databases=new ArrayList();

		public string Label
			{ get 
				{
				return Title;
				}
			}
		public Image Icon
			{ get 
				{
				return SmallIcons.Images[Name];
				}
			}
		public bool MultiViewActivated
			{ get 
				{
				return Model.DocumentElement.SelectSingleNode("//zenrovex:"+"MULTIVIEW",NamespaceManager)!=null;
				}
			}
		public bool ClassicTreeView
			{ get 
				{
				return DataSource.GetAttrValue(Model.DocumentElement,"TREEVIEW")=="CLASSIC";
				}
			}

		public virtual DataToolTypes GetNodeType(XmlNode Node)
			{
			XmlNode Template=null;

			if (Node.Name=="FOLDER")
				return DataToolTypes.DTT_Folder;
			Template=GetModelNode(Node);
			if (Template==null)
				return DataToolTypes.DTT_Item;
			switch(Template.Name)
				{
				case "ITEM": return DataToolTypes.DTT_Item;
				case "LINK": return DataToolTypes.DTT_Link;
				case "SERIES": return DataToolTypes.DTT_Series;
				case "QUERY": return DataToolTypes.DTT_Query;
				}
			// model folders and the root of the data
			return DataToolTypes.DTT_Folder;
			}

		public virtual string GetNodeTypeDescription(XmlNode Node)
		// translated type name: the NAME of the node's model definition
			{
			XmlNode Template=null;

			if (Node.Name=="FOLDER")
				return "Folder";
			Template=GetModelNode(Node);
			if (Template==null)
				return null;
			if (DataSource.GetAttrValue(Template,"NAME")!=null)
				return DataSource.GetAttrValue(Template,"NAME");
			return Node.Name;
			}

		public virtual string GetItemIndex(XmlNode Item)
		// rank of an item among its parent's items of the same kind, from 1
			{
			int index=1;
			XmlNode prev=Item.PreviousSibling;

			while (prev!=null)
				{
				if (prev.Name==Item.Name)
					index++;
				prev=prev.PreviousSibling;
				}
			return index.ToString();
			}

		public XmlNode AddSeries(XmlNode Parent,XmlNode Template)
			{
			XmlNode Series=InitItem(Template,GetSource(Parent));
			AddItem(Parent,Series);
			return Series;
			}

		public MultiviewDef GetMultiviewDefinition(XmlNode Item)
			{
			XmlNode Template=null;
			XmlNode mv=null;
			MultiviewDef def=null;
			ViewDef v=null;
			string val=null;

			Template=GetModelNode(Item);
			if (Template==null)
				return null;
			mv=Template.SelectSingleNode("zenrovex:"+"MULTIVIEW",NamespaceManager);
			if (mv==null)
				return null;
			def=new MultiviewDef();
			foreach (XmlNode view in mv.SelectNodes("zenrovex:"+"VIEW",NamespaceManager))
				{
				v=new ViewDef((RendererHandler)Container.Renderers[DataSource.GetAttrValue(view,"RENDERER")+""]);
				v.mode=DataSource.GetAttrValue(view,"MODE");
				v.options=DataSource.GetAttrValue(view,"OPTIONS");
				v.title=DataSource.GetAttrValue(view,"TITLE");
				v.nodename=DataSource.GetAttrValue(view,"NODENAME");
				if ((val=DataSource.GetAttrValue(view,"WIDTH"))!=null)
					v.width=int.Parse(val);
				if ((val=DataSource.GetAttrValue(view,"HEIGHT"))!=null)
					v.height=int.Parse(val);
				if ((val=DataSource.GetAttrValue(view,"POSITION"))!=null)
					v.position=(DockStyle)Enum.Parse(typeof(DockStyle),val,true);
				v.autohide=DataSource.GetAttrValue(view,"AUTOHIDE")=="YES";
				def.Views.Add(v);
				}
			return def;
			}

		/// <summary>
		/// the source holding a node: the one of its document, else the project's one
		/// </summary>
		internal DataSource GetSource(XmlNode Item)
			{
			if (Item!=null)
				foreach (DataSource ds in Databases)
					if (ds.Data==Item.OwnerDocument)
						return ds;
			return DB;
			}
	}
}
