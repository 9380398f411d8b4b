/*
 * Loads an XML model definition, validates it against a schema found next to the application, and
 * uses its ITEM, FOLDER, LINK, QUERY, ATTRIBUTE and TRIGGER definitions to build and edit nodes in
 * the data document held by DB. Construction with a path calls LoadDataModel, which on success
 * reads the name, title and colour and builds the icon lists; InitDatabase then creates the
 * top-level folders and the query IDs. The editing methods give nodes IDs of the form
 * "number,modelname" through SetID, raise the static OnItemAdded or OnItemDeleted events and set
 * DataChanged on the owning source. The events are static, so each handler receives changes from
 * every DataManager instance.
 */
using System;
using System.Collections;

using System.Drawing;
using System.IO;
using System.Resources;


using System.Xml;
using System.Xml.Schema;

using System.Windows.Forms;

using Parameters;

namespace DataToolBox
	{
	public partial class DataManager : ToolInterfaces.IDataModel
	{
		/// <summary>
		/// Shared by all instances. The empty prefix, "zenrovex" and "madcat" all map to the same
		/// namespace URI, so XPath expressions written with "zenrovex:" match model elements in
		/// that namespace. The empty-prefix mapping also sets DefaultNamespace, which the
		/// constructor uses as the schema's target namespace.
		/// </summary>
		static public XmlNamespaceManager NamespaceManager;
		/// <summary>
		/// Model definition document; the constructor attaches the schema set before loading it.
		/// </summary>
		public XmlDocument Model;
		/// <summary>
		/// Data source whose Data document holds the items. SetID, InitDatabase, FindANest and the
		/// parent-less paths of the add methods all read it.
		/// </summary>
		public DataSource DB=null;
		public string Name;
		public string Title;
		public Color MyColor;
		/// <summary>
		/// Cast to GeneralManager wherever other models, triggers or nodes are looked up.
		/// </summary>
		public ToolInterfaces.IDataManager Container=null;
		public virtual string ModelName 
			{ get 
				{
				return Name;
				}
			}
		public virtual Color ModelColor 
			{ get 
				{
				return MyColor;
				}
			}
		public virtual ImageList Icons 
			{ get 
				{
				return SmallIcons;
				}
			}
		public virtual ImageList LargeIcons 
			{ get 
				{
				return BigIcons;
				}
			}
		/// <summary>
		/// Built by InitImages at 16x16 (SmallIcons) and 40x40 (BigIcons), keyed by NODENAME or
		/// NAME. They stay null until a valid DATAMODEL has been loaded.
		/// </summary>
		public ImageList SmallIcons;
		public ImageList BigIcons;
		public ArrayList Buttons;
		/// <summary>
		/// True only after LoadDataModel has validated a model with no schema errors or warnings.
		/// </summary>
		public bool IsValid
			{ get 
				{
				return ModelIsValid;
				}
			}
		/// <summary>
		/// Routes every schema validation message to SchemaValidationEventHandler, which clears
		/// ModelIsValid.
		/// </summary>
		private ValidationEventHandler XsdEventHandler;
		private bool ModelIsValid;

		static DataManager()
			{
			NamespaceManager=new XmlNamespaceManager(new NameTable());
			// Mapping the empty prefix is what makes NamespaceManager.DefaultNamespace non-empty.
			NamespaceManager.AddNamespace(String.Empty,"http://models.example/models");
			NamespaceManager.AddNamespace("zenrovex","http://models.example/models");
			NamespaceManager.AddNamespace("madcat","http://models.example/models");

			}
		
		/// <summary>
		/// load a model file, with schema
		/// </summary>
		/// <param name="ModelPath">path to model.xml of model</param>
		public DataManager(string ModelPath)
			{
			DB=null;
			Model=new XmlDocument();
			try
				{
				// MODELS.xsd is read from the application startup directory. If it is missing,
				// OnInit receives an Error, and the finally block still loads the model. Name is
				// not yet set at this point, so the model-name part of the message is empty.
				Model.Schemas.Add(NamespaceManager.DefaultNamespace,Application.StartupPath+"\\MODELS.xsd");
				}
			catch (System.IO.FileNotFoundException Err)
				{
				if (OnInit!=null)
					OnInit(this, new DataManagerEventArgs(DataManagerEventTypes.Error,
						"Schema "+Err.FileName+" needed to validate model "+ModelName+" is missing."));
				}
			finally
				{
				// Compile runs whether or not the schema was added. ModelIsValid is reset so the
				// model counts as valid only after LoadDataModel succeeds.
				Model.Schemas.Compile();
				ModelIsValid=false;
				// models have to be valid on activation

				XsdEventHandler=new ValidationEventHandler(SchemaValidationEventHandler);
    
				LoadDataModel(ModelPath);
				}
			}

		/// <summary>
		/// Leaves Model null, so GetModelNode and GetModelByName return null until a model is
		/// assigned.
		/// </summary>
		public DataManager()
			{
			DB=null;
			ModelIsValid=false;
			}

		/// <summary>
		/// Adds to Item the attribute described by one ATTRIBUTE definition. A TYPE of "GRP" marks
		/// a group whose ATTRIBUTE children are added recursively onto the same Item. A definition
		/// without NAME is skipped, groups included.
		/// </summary>
		private void AddAttribute(XmlNode Item,XmlNode AttrDef)
		// arborescence d'attributs
			{
			string Name;
			XmlAttribute attr=null;
			XmlDocument Doc=null;
			string DefaultValue=null;
			string Type=null;
			XmlNode scannod=null;
			IEnumerator ienum=null;

			Name=null;

			Doc=Item.OwnerDocument;
			Name=DataSource.GetAttrValue(AttrDef,"NAME");
			if (Name==null)
				{
				return;
				}
			Type=DataSource.GetAttrValue(AttrDef,"TYPE");
			if (Type=="GRP")
				{
				if (AttrDef.HasChildNodes)
					{
					ienum=AttrDef.ChildNodes.GetEnumerator();
					while(ienum.MoveNext())
						{
						scannod=((XmlNode)(ienum.Current));
						if (scannod.Name=="ATTRIBUTE")
							{
							AddAttribute(Item,scannod);
							}				
						}
					}
				}
			else
				{
				// An attribute that already exists keeps its value. A new one gets DEFAULT_VALUE
				// when present, otherwise an empty value.
				attr=Item.Attributes[Name];
				if (attr==null)
					{
					attr=Doc.CreateAttribute(Name);
					Item.Attributes.Append(attr);
					DefaultValue=DataSource.GetAttrValue(AttrDef,"DEFAULT_VALUE");
					if (DefaultValue!=null)
						attr.Value=String.Copy(DefaultValue);
					}
				}
			}

		/// <summary>
		/// Walks the model tree recursively and registers an icon for each node, keyed by NODENAME
		/// or, failing that, NAME. An XmlDocument has null Attributes, so when called with Model
		/// the root document node itself registers nothing and only its descendants do.
		/// </summary>
		private void LoadImage(XmlNode Node)
			{
			string sign=null;
			string name=null;
			ResourceManager manager=new System.Resources.ResourceManager("DataToolBox.Icons",System.Reflection.Assembly.GetExecutingAssembly());
			IEnumerator ienum=null;
			XmlNode scannod=null;
			if (Node.Attributes!=null)
				{
				sign=DataSource.GetAttrValue(Node,"ICON");
				name=DataSource.GetAttrValue(Node,"NODENAME");
				if (name==null)
					name=DataSource.GetAttrValue(Node,"NAME");
				if (sign!=null)
					sign=WorkspaceDef.RelativeToAbsolutePath(sign);
				// An ICON path is made absolute through WorkspaceDef. When it names an existing
				// file the image is loaded. Otherwise ITEM and FOLDER nodes fall back to built-in
				// resources, and other node kinds get no icon.
				if ((sign!=null)&&(File.Exists(sign)))
					{
					// The file is loaded once per list, so each ImageList receives its own Image
					// instance.
					SmallIcons.Images.Add(name,System.Drawing.Image.FromFile(sign));
					BigIcons.Images.Add(name,System.Drawing.Image.FromFile(sign));
					}
				else
					{
					if (Node.Name=="ITEM")
						{
						SmallIcons.Images.Add(name,(System.Drawing.Image)manager.GetObject("item"));
						BigIcons.Images.Add(name,(System.Drawing.Image)manager.GetObject("item"));
						}
					if (Node.Name=="FOLDER")
						{
						SmallIcons.Images.Add(name,(System.Drawing.Image)manager.GetObject("folder"));
						BigIcons.Images.Add(name,(System.Drawing.Image)manager.GetObject("folder"));
						}
					}
				// Folders also need an "_OPEN" key. For example, FOLDER NODENAME="Docs" with no
				// icons registers "Docs" and "Docs_OPEN", both using the "folder" resource.
				if (Node.Name=="FOLDER")
				// there's also a open folder icon
					{
					sign=DataSource.GetAttrValue(Node,"ICON_OPEN");
					if (sign!=null)
						sign=WorkspaceDef.RelativeToAbsolutePath(sign);
					if ((sign!=null)&&(File.Exists(sign)))
						{
						SmallIcons.Images.Add(name+"_OPEN",System.Drawing.Image.FromFile(sign));
						BigIcons.Images.Add(name+"_OPEN",System.Drawing.Image.FromFile(sign));
						}
					else
						{
						SmallIcons.Images.Add(name+"_OPEN",(System.Drawing.Image)manager.GetObject("folder"));
						BigIcons.Images.Add(name+"_OPEN",(System.Drawing.Image)manager.GetObject("folder"));
						}
					}
				}
			if (Node.HasChildNodes)
				{
				ienum=Node.ChildNodes.GetEnumerator();
				while(ienum.MoveNext())
					{
					scannod=((XmlNode)(ienum.Current));
					LoadImage(scannod);
					}
				}
			}
		/// <summary>
		/// Takes the last ID from DB, adds one and writes "N,Name" into ID, creating the attribute
		/// first because SetItemAttributeValue only overwrites existing attributes. Example: LASTID
		/// "41" in model "Tasks" gives ID "42,Tasks" and LASTID "42". The DB root element must
		/// carry a LASTID attribute. The counter always comes from DB, whichever document Item
		/// belongs to.
		/// </summary>
		private void SetID(XmlNode Item)
			{
			uint NewID;
			XmlAttribute attr=null;
			XmlDocument Doc=null;

			NewID=DB.GetLastID();
			NewID++;
			if (Item.Attributes["ID"]==null)
				{
				Doc=Item.OwnerDocument;
				attr=Doc.CreateAttribute("ID");
				Item.Attributes.Append(attr);
				}

			SetItemAttributeValue(Item,"ID",NewID.ToString()+char.ToString(',')+Name);
			DB.Data.DocumentElement.Attributes["LASTID"].Value=NewID.ToString();
			DB.DataChanged=true;
			}

		/// <summary>
		/// Quotes a value as an XPath 1.0 literal, which has no escape character. It uses single
		/// quotes when the value contains none, otherwise double quotes, otherwise concat. Example:
		/// a'b"c gives concat('a',"'",'b"c'), and null gives ''.
		/// </summary>
		private static string XPathLiteral(string Value)
			{
			if (Value==null)
				return "''";
			if (Value.IndexOf('\'')<0)
				return "'"+Value+"'";
			if (Value.IndexOf('"')<0)
				return "\""+Value+"\"";
			return "concat('"+Value.Replace("'","',\"'\",'")+"')";
			}

		#region interface with model dom
		/// <summary>
		/// Static events, so every handler sees changes from all DataManager instances.
		/// </summary>
		public static event CreationEventHandler OnItemAdded;
		public static event DeletionEventHandler OnItemDeleted; 
		public static event EditEventHandler OnItemEdit;
		/// <summary>
		/// A handler returns a suffix that GetItemImageKey appends to an item's image key.
		/// </summary>
		public static event GetImageEventHandler QueryImageKeySuffix;
		public static event GetColorsEventHandler QueryAttributesColor;
	    
		public static event InitEventHandler OnInit;

		public void DeleteItem(XmlNode Node)
			{
			DeleteItem(Node,null);
			}
		/// <summary>
		/// Deletes depth-first, so OnItemDeleted fires for leaves before their parents. RootNode
		/// carries the node whose deletion was requested, letting handlers tell which subtree is
		/// going away.
		/// </summary>
		private void DeleteItem(XmlNode Node,XmlNode RootNode)
		// XmlNode param allows recursive calls, avoiding reentrancy problems
			{
			XmlNode Cur=null;
			XmlNode Parent=null;
			XmlNode Next=null;


			if (RootNode==null)
				{
				RootNode=Node;
				}

			if (Node.HasChildNodes)
				{
				Cur=Node.FirstChild;
				while(Cur!=null)
					{
					// The next sibling is saved before recursing, because removing Cur detaches it
					// and clears its NextSibling.
					Next=Cur.NextSibling;
					DeleteItem(Cur,RootNode);
					Cur=Next;
					}
				}
			// don't reenter deletion function
			if (OnItemDeleted!=null)
				OnItemDeleted(Node,RootNode);
			Parent=Node.ParentNode;
			// Node must have a parent; a detached node has a null ParentNode.
			Parent.RemoveChild(Node);
			GetSource(Node).DataChanged=true;
			}

	    
		/// <summary>
		/// Depth-first search over every descendant for the first node whose NAME equals attrName.
		/// Each child is tested before its own children, so a match inside a nested definition is
		/// returned only if no earlier node matched. A null template returns null.
		/// </summary>
		private XmlNode FindAttributeDef(XmlNode Template,string attrName)
		// recursive search for attribute definition in template
			{
			XmlNode Definition=null;
			XmlNode Found=null;
			IEnumerator ienum=null;

			if (Template!=null)
				{
				ienum=Template.ChildNodes.GetEnumerator();
				while(ienum.MoveNext())
					{
					Definition=((XmlNode)(ienum.Current));
					if (DataSource.GetAttrValue(Definition,"NAME")==attrName)
						{
						return Definition;
						}
					if (Definition.HasChildNodes)
						{
						Found=FindAttributeDef(Definition,attrName);
						if (Found!=null)
							return Found;
						}
					}
				}
			return null;
			}

		/// <summary>
		/// Maps a data node to its model definition. Null or the data root maps to the model root.
		/// A FOLDER takes the definition of its parent, so folders inherit from the nearest
		/// non-folder ancestor. A node whose ID starts with "__query__" is a QUERY definition (see
		/// SetupQueriesID) and is its own template. Anything else is looked up by element name.
		/// </summary>
		public virtual	XmlNode GetModelNode(XmlNode Node)
		// determines the model description from node
			{
			XmlNode Template=null;
			XmlAttribute attr=null;

			if (Model==null)
				{
				return null;
				}
			else
				{
				if ((Node==null)||(Node==GetSource(Node).Data.DocumentElement))
					{
					Template=Model.DocumentElement;
					}
				else if (Node.Name=="FOLDER")
					{
					Template=GetModelNode(Node.ParentNode);
					}
				else
					{
					// Non-element nodes have null Attributes, so the null-conditional yields no ID
					// and the lookup falls through to GetModelByName.
					attr=Node.Attributes?["ID"];
					if ((attr!=null)&&(attr.Value.StartsWith("__query__")))
						Template=Node;
					else
						Template=GetModelByName(Node.Name);
					}
				
				return Template;
				}
			}
		/// <summary>
		/// A "FOLDER" node name gets a freshly built NAME definition whatever attrName is. That
		/// node lives in its own new document, not in Model. The same synthetic definition is
		/// returned when the definition found is a FOLDER element with no NAME attribute
		/// definition.
		/// </summary>
		public virtual XmlNode GetAttributeDef(string NodeName,string attrName)
			{
			XmlNode found=null;
			XmlDocument doc=null;
			XmlNode item=null;

			// dummy node for entry screens, at folder creation
			if (NodeName=="FOLDER")
				{
				doc=new XmlDocument();
				doc.LoadXml("<ATTRIBUTE NAME='NAME' TYPE='STR' DEFAULT_VALUE='' DESC='Name'/>");
				return doc.DocumentElement;
				}
			item=GetModelByName(NodeName);
			found=FindAttributeDef(item,attrName);
			if ((found==null)&&(item!=null)&&(attrName=="NAME")&&(item.Name=="FOLDER"))
				{
				doc=new XmlDocument();
				doc.LoadXml("<ATTRIBUTE NAME='NAME' TYPE='STR' DEFAULT_VALUE='' DESC='Name'/>");
				return doc.DocumentElement;
				}
			return found;
			}
		/// <summary>
		/// Same rules as the name-based overload, except the definition is resolved through
		/// GetModelNode, so folders inside items and query nodes resolve as they do there.
		/// </summary>
		public virtual XmlNode GetAttributeDef(XmlNode Node,string attrName)
			{
			XmlNode found=null;
			XmlDocument doc=null;
			XmlNode parent=null;

			// dummy node for entry screens, at folder creation
			if (Node.Name=="FOLDER")
				{
				doc=new XmlDocument();
				doc.LoadXml("<ATTRIBUTE NAME='NAME' TYPE='STR' DEFAULT_VALUE='' DESC='Name'/>");
				return doc.DocumentElement;
				}
			else
				{
				parent=GetModelNode(Node);
				}
			found=FindAttributeDef(parent,attrName);
			if ((found==null)&&(parent!=null)&&(attrName=="NAME")&&(parent.Name=="FOLDER"))
				{
				doc=new XmlDocument();
				doc.LoadXml("<ATTRIBUTE NAME='NAME' TYPE='STR' DEFAULT_VALUE='' DESC='Name'/>");
				return doc.DocumentElement;
				}
			return found;
			}

		/// <summary>
		/// Builds text such as Task "Build" (42,Tasks) from the type description, NAME and ID.
		/// Without NAME it uses "_noname_", and without a type description it returns the ID alone.
		/// Node must have an ID attribute.
		/// </summary>
		public virtual string GetNodeDescription(XmlNode Node)
		// describe type of Node
			{
			string Name=null;
			string Desc=null;

			Desc=GetNodeTypeDescription(Node);
			Name=Node.Attributes["ID"].Value;
			if (Desc!=null)
			// translated type name
				{
				if (Node.Attributes["NAME"]!=null)
					return String.Format("{0} \"{1}\" ({2})",Desc,Node.Attributes["NAME"].Value,Name);
				else
					return String.Format("{0} \"_noname_\" ({1})",Desc,Name);
				}
			else
				return Name;
			}

		/// <summary>
		/// Data FOLDER elements use "__folder__"; other nodes use their model definition's key from
		/// GetImageKey. When no key is found but a suffix is returned, the result is the suffix
		/// alone, since appending to a null string yields the suffix.
		/// </summary>
		public virtual string GetItemImageKey(XmlNode Item)
			{
			string short_name=null;
			XmlNode model=null;
			string Suffix=null;

			if (Item.Name=="FOLDER")
				{
				short_name="__folder__";
				}
			else
				{
				model=GetModelNode(Item);
				if (model!=null)
					{
					short_name=GetImageKey(model);
					}
				}
			if (QueryImageKeySuffix!=null)
				Suffix=QueryImageKeySuffix(Item);
			if (Suffix!=null)
				short_name+=Suffix;

			return short_name;
			}

		/// <summary>
		/// Returns null when no handler is attached.
		/// </summary>
		public virtual Hashtable GetAttributesColor(XmlNode Item)
			{
			if (QueryAttributesColor==null)
				return null;
			return QueryAttributesColor(Item);
			}

		/// <summary>
		/// Adds missing attributes and missing sub-folders from the item's definition. Existing
		/// attribute values are left unchanged.
		/// </summary>
		public virtual void SyncItemWithModel(XmlNode Item)
			{
			XmlNode Template=null;

			if (Item==null)
				return;
			Template=GetModelNode(Item);
			if (Template!=null)
				{
				SetupAttributes(Item,Template);
				SetupFolders(Item,Template);
				}
			}

		public virtual	XmlNode GetModelByName(string name)
		// looks for the first appearance of a node named "name" in the model
			{
			string search=null;
			XmlNode found=null;

			if (Model==null)
				{
				return null;
				}
			else
				{
				if ((name.Length>2)&&(name.Substring(0,2)=="L2"))
				// looking for links
					{
					search="//zenrovex:"+"LINK"+"[@"+"NODENAME"+"='"+name.Substring(2)+"']";
					} 
				else
					{
					search="//zenrovex:"+"ITEM"+"[@"+"NODENAME"+"='"+name+"']";
					search=search+"|"+"//zenrovex:"+"FOLDER"+"[@"+"NODENAME"+"='"+name+"']";
					search=search+"|"+"//zenrovex:"+"SERIES"+"[@"+"NODENAME"+"='"+name+"']";
					}
				found=Model.DocumentElement.SelectSingleNode(search,NamespaceManager);
				return found;
				}
			}
		/// <summary>
		/// Decides whether a tree node shows an expand marker. Non-elements never do, and any child
		/// node, text included, means yes. Items and links always qualify. A childless folder
		/// qualifies only if its definition has FOLDER, ITEM or LINK children.
		/// </summary>
		public virtual bool CanOpenItem(XmlNode itm)
		// display + to expand Parent
			{
			XmlNode child=null;
			IEnumerator ienum=null;

			if (itm.NodeType!=XmlNodeType.Element)
				return false;
			if (itm.HasChildNodes)
				{
				return true;
				}
			switch(GetNodeType(itm))
				{
				case (DataToolTypes.DTT_Item):
				case (DataToolTypes.DTT_Link):
					return true;
				case (DataToolTypes.DTT_Folder):
					{
					XmlNode nod=GetModelNode(itm);
					if (nod==null)
						{
						return false;
						}
					ienum=nod.ChildNodes.GetEnumerator();
					while(ienum.MoveNext())
						{
						child=((XmlNode)(ienum.Current));
						if ((child.Name=="FOLDER")||
							(child.Name=="ITEM")||
							(child.Name=="LINK"))
							{
							return true;
							}
						}					
					}
					break;
				}
			return false;
			}

		/// <summary>
		/// Load model file, with schema validation
		/// </summary>
		/// <param name="ModelName">path to model.xml</param>
		public void LoadDataModel(string ModelName)
			{
			XmlElement Root=null;

			if ((ModelName!=null)&&(File.Exists(ModelName)))
				{
				// Set to true before validation; the validation callback clears it on any message.
				ModelIsValid=true;
				DefinitionFile=ModelName;
				Model.Load(ModelName);
				try 
					{
					Model.Validate(XsdEventHandler);
					}
				catch (InvalidOperationException)
					{
					ModelIsValid=false;
					}
				if (ModelIsValid)
					{
					Root=Model.DocumentElement;
					// Only a DATAMODEL root sets Name, Title, colour and icons and reports
					// success. Such a root must carry NAME and TITLE attributes. A valid document
					// with another root leaves these unset and raises no event.
					if (Root.Name=="DATAMODEL")
						{
						Name=Root.Attributes["NAME"].Value;
						Title=Root.Attributes["TITLE"].Value;
						if (Root.Attributes["COLOR"]!=null)
							{
							MyColor=BaseParameter.HTMLToColor(Root.Attributes["COLOR"].Value);
							}
						else
							{
							MyColor=Color.Transparent;
							}
						InitImages();
						if (OnInit!=null)
							OnInit(this,new DataManagerEventArgs(DataManagerEventTypes.Information,
								"Model "+Name+" is valid and loaded"));
						}
					}
				else
					{
					if (OnInit!=null)
						OnInit(this,new DataManagerEventArgs(DataManagerEventTypes.Error,
							"Model "+ModelName+" is not valid"));
					}
				}
			}
		/// <summary>
		/// Severity is not checked, so schema warnings invalidate the model just as errors do.
		/// </summary>
		private void SchemaValidationEventHandler(object sender, ValidationEventArgs e)
			{
    
			ModelIsValid=false;
			if (OnInit!=null)
				OnInit(this,new DataManagerEventArgs(DataManagerEventTypes.Error,e.Message));
			}
		#endregion

		#region interface with data dom
		/// <summary>
		/// Does nothing without DB. An empty data document is first initialised with this model's
		/// Name and Title. Only the model root's direct FOLDER children become folders here, and
		/// CreateFolder skips any that already exist, so repeated calls do not duplicate them.
		/// </summary>
		public void InitDatabase()
			{
			IEnumerator ienum=null;
			XmlNode scannod=null;

			if (DB==null)
				return;
			if (DB.Data.DocumentElement==null)
				{
				DB.InitNewDataSource(DB.FileName,Name,Title);
				}
			ienum=Model.DocumentElement.ChildNodes.GetEnumerator();
			while(ienum.MoveNext())
				{
				scannod=((XmlNode)(ienum.Current));
				if (scannod.Name=="FOLDER")
					{
					CreateFolder(DB.Data.DocumentElement,scannod);
					}
				}
			SetupQueriesID();
			}
		
		/// <summary>
		/// Only direct ATTRIBUTE children are read, though groups are expanded by AddAttribute.
		/// Empty ID and TYPE attributes are then ensured, so later SetItemAttributeValue calls,
		/// which only overwrite existing attributes, can fill them.
		/// </summary>
		protected void SetupAttributes(XmlNode Item,XmlNode Template)
			{
			XmlNode Definition=null;
			XmlAttribute attr=null;
			XmlDocument Doc=null;
			IEnumerator ienum=null;

			Doc=Item.OwnerDocument;
			ienum=Template.ChildNodes.GetEnumerator();
			while(ienum.MoveNext())
				{
				Definition=((XmlNode)(ienum.Current));
				if (Definition.Name=="ATTRIBUTE")
					{
					AddAttribute(Item,Definition);
					}
				}
			attr=Item.Attributes["ID"];
			if (attr==null)
				{
				attr=Doc.CreateAttribute("ID");
				Item.Attributes.Append(attr);
				}
			attr=Item.Attributes["TYPE"];
			if (attr==null)
				{
				attr=Doc.CreateAttribute("TYPE");
				Item.Attributes.Append(attr);
				}
			}
		/// <summary>
		/// Recurses only into folders created on this pass. An existing folder returns null from
		/// CreateFolder, so its sub-folders are not completed.
		/// </summary>
		protected void SetupFolders(XmlNode Item,XmlNode Template)
			{
			XmlNode Definition=null;
			IEnumerator ienum=null;
			XmlNode Sub=null;

			ienum=Template.ChildNodes.GetEnumerator();
			while(ienum.MoveNext())
				{
				Definition=((XmlNode)(ienum.Current));
				if (Definition.Name=="FOLDER")
					{
					Sub=CreateFolder(Item,Definition);
					if (Sub!=null)
					// a new folder has been created
						SetupFolders(Sub,Definition);
					}
				}
			}

		/// <summary>
		/// Replaces any earlier lists. Model icons are added first, then the fixed "__folder__" and
		/// "__query__" keys; 32-bit depth keeps alpha.
		/// </summary>
		protected void InitImages()
			{
			Image folderImage=null;
			Image queryImage=null;
			ResourceManager resources=null;

			resources=new System.Resources.ResourceManager("DataToolBox.Icons",System.Reflection.Assembly.GetExecutingAssembly());
			folderImage=(Image)resources.GetObject("project_folder");
			queryImage=(Image)resources.GetObject("query");
			SmallIcons=new ImageList();
			SmallIcons.ImageSize=new Size(16,16);
			SmallIcons.ColorDepth=ColorDepth.Depth32Bit;
			BigIcons=new ImageList();
			BigIcons.ImageSize=new Size(40,40);
			BigIcons.ColorDepth=ColorDepth.Depth32Bit;
			LoadImage(Model);
			SmallIcons.Images.Add("__folder__",folderImage);
			BigIcons.Images.Add("__folder__",folderImage);
			SmallIcons.Images.Add("__query__",queryImage);
			BigIcons.Images.Add("__query__",queryImage);
			}

		/// <summary>
		/// For each LINK definition anywhere in the model, takes the target model's icon for
		/// NODENAME (or the "item" resource) and draws the shortcut overlay in its bottom-left
		/// corner. The result is added under "__link_"+NODENAME+target Name, the key GetImageKey
		/// builds for LINK. It reads other managers' icon lists, so those models must be loaded
		/// first; unknown DATAMODEL values are skipped.
		/// </summary>
		public void BuildLinkIcons()
		// creates "link as" icons for the current model
			{
			Image tmpim;
			DataManager tmpdm;
			string nn;
			Image curim;
			ResourceManager resources=null;
			Image shortCut=null;
			Graphics draw;
			XmlNodeList list=null;
			IEnumerator ienum=null;
			XmlNode nod=null;
			GeneralManager gm=null;
			tmpdm=null;
			nn=null;
			curim=null;
			resources=new System.Resources.ResourceManager("DataToolBox.Icons",System.Reflection.Assembly.GetExecutingAssembly());
			shortCut=(Image)resources.GetObject("shortcut");
			list=Model.DocumentElement.SelectNodes("//zenrovex:" + "LINK",NamespaceManager);
			ienum=list.GetEnumerator();
			while(ienum.MoveNext())
				{
				nod=((XmlNode)(ienum.Current));
				gm=(GeneralManager)(Container);
				tmpdm=(DataManager)(gm.GetModel(DataSource.GetAttrValue(nod,"DATAMODEL")));
				if (tmpdm!=null)
					{
					nn=DataSource.GetAttrValue(nod,"NODENAME");
					curim=tmpdm.LargeIcons.Images[nn];
					if (curim==null)
						curim=(Image)resources.GetObject("item");
					// Cloned so drawing does not alter the other model's image. The overlay sits
					// at y = image height − overlay height, for example 40 − 16 = 24 for a
					// 16-pixel overlay on a big icon.
					tmpim=(Image)(curim.Clone());
					draw=Graphics.FromImage(tmpim);
					Point where=new Point(0,tmpim.Height-shortCut.Height);
					draw.DrawImage(shortCut,where);
					BigIcons.Images.Add("__link_"+nn+tmpdm.Name,tmpim);
					
					curim=tmpdm.Icons.Images[nn];
					if (curim==null)
						curim=(Image)resources.GetObject("item");
					tmpim=(Image)(curim.Clone());
					draw=Graphics.FromImage(tmpim);
					where=new Point(0,tmpim.Height-shortCut.Height);
					draw.DrawImage(shortCut,where);
					SmallIcons.Images.Add("__link_"+nn+tmpdm.Name,tmpim);
					}

				}
			}
		/// <summary>
		/// Gives each QUERY definition the ID "__query__,Name", which GetModelNode uses to treat it
		/// as its own template. Appending an attribute with an existing name replaces the old one,
		/// so repeated calls keep a single ID.
		/// </summary>
		public void SetupQueriesID()
			{
			XmlNodeList list=null;
			IEnumerator ienum=null;
			XmlAttribute attr=null;
			XmlNode nod=null;

			list=Model.DocumentElement.SelectNodes("//zenrovex:" + "QUERY",NamespaceManager);
			ienum=list.GetEnumerator();
			while(ienum.MoveNext())
				{
				nod=((XmlNode)(ienum.Current));
				attr=Model.CreateAttribute("ID");
				nod.Attributes.Append(attr);
				attr.Value="__query__"+","+Name;
				}
			}

		/// <summary>
		/// Walks up past FOLDER nodes to the owning non-folder node; if there is none the result is
		/// None. The dragged item's source model comes from its ID suffix, defaulting to this
		/// model.
		/// </summary>
		public DragDropEffects CanDropItem(XmlNode TargetParent,XmlNode Item)
		{
			if (Item==null)
			{
				return DragDropEffects.None;
			}
			string source=null;
			XmlNode Tmp=null;
			XmlNode test=null;
			IEnumerator ienum=null;
			string nodeName=null;
			string modelName=null;
			DragDropEffects retour=DragDropEffects.None;
			// link to parent
			XmlNode link=null;

			Tmp=TargetParent;
			while((Tmp!=null)&&(Tmp.Name=="FOLDER"))
			// can't drop an item on a folder
			{
				Tmp=Tmp.ParentNode;
			}
			if (Tmp==null)
			{
				return DragDropEffects.None;
			}
			link=GetModelNode(Tmp);
			source=GetItemManagerName(Item);
			if (source==null)
			{
				source=Name;
			}
			// Refuses a drop onto the item itself or any of its descendants by comparing IDs up
			// the ancestor chain. The document node is skipped because its Attributes are null.
			test=TargetParent;
			while(test!=null)
			{
				if ((test.Attributes!=null)&&(Item.Attributes["ID"].Value==test.Attributes["ID"].Value)) 
				{
					return DragDropEffects.None;
				}
				test=test.ParentNode;
			}
			if (link!=null)
			{
				ienum=link.ChildNodes.GetEnumerator();
				while(ienum.MoveNext())
				{
					test=((XmlNode)(ienum.Current));
					// A LINK definition matching the source model and element name allows Link. An
					// item carrying __LINKID__ gets Move instead, or Copy when the target already
					// holds a child whose ID equals that value. Later matching definitions can
					// overwrite this result.
					if (test.Name=="LINK")
					{
						nodeName=DataSource.GetAttrValue(test,"NODENAME");
						modelName=DataSource.GetAttrValue(test,"DATAMODEL");
						if ((nodeName!=null)&&(modelName!=null)
							&&(modelName==source)
							&&(nodeName==Item.Name))
						{
							retour=DragDropEffects.Link;
							if (Item.Attributes["__LINKID__"]!=null)
							    {
							    retour=DragDropEffects.Move;
							    foreach(XmlNode child in TargetParent.ChildNodes)
							       {
								if (Item.Attributes["__LINKID__"].Value==child.Attributes["ID"].Value)
								   {
						    		retour=DragDropEffects.Copy;
								break;
								   }
							        }
							    }
						}
					}
					// Within the same model, an ITEM or FOLDER definition with the same NODENAME
					// gives Move, or Copy if the target already contains a child with the same ID.
					// The scan then stops.
					if ((test.Name=="ITEM")||(test.Name=="FOLDER"))
						{
						if (source==Name)
						// within the same model, it's a move
							{
							nodeName=DataSource.GetAttrValue(test,"NODENAME");
							if ((nodeName!=null)
								&&(nodeName==Item.Name))
								{
								retour=DragDropEffects.Move;
								foreach(XmlNode child in TargetParent.ChildNodes)
								{
								if (Item.Attributes["ID"].Value==child.Attributes["ID"].Value)
									{
									retour=DragDropEffects.Copy;
									break;
									}
								}
							
								break;
								}
							}
						}
			}
			return retour;
			}
			
			// Reached when the owning node has no model definition.
			return DragDropEffects.None;
		}

		public XmlNode InitItem(XmlNode Template)
			{
			return InitItem(Template,DB);
			}

		/// <summary>
		/// Creates a detached element named after NODENAME in Source's document, fills in the
		/// template attributes and a placeholder ID "0,Name". AddItem later assigns the real ID.
		/// Returns null for a null template or an empty NODENAME. The NODENAME attribute must
		/// exist.
		/// </summary>
		public XmlNode InitItem(XmlNode Template,DataSource Source)
			{
			string model=null;
			XmlNode Item=null;

			if (Template!=null)
				{
				model=Template.Attributes["NODENAME"].Value;
				if (!String.IsNullOrEmpty(model))
					{
					Item=Source.Data.CreateElement(model);
					SetupAttributes(Item,Template);
					SetItemAttributeValue(Item,"ID",0.ToString()+char.ToString(',')+Name);
					}
				}
			return Item;
			}

		/// <summary>
		/// Appends to Parent or, when Parent is null, to DB's root. Only nodes with a model
		/// definition get a new ID and raise OnItemAdded. The event fires before the sub-folders
		/// exist, and each sub-folder raises its own event.
		/// </summary>
		public void AddItem(XmlNode Parent,XmlNode Item)
			{
			XmlNode Template=null;
			XmlNode stmp=null;

			if (Item==null)
				return;
			if (Parent==null)
				// local to root
				{
				stmp=DB.Data.DocumentElement;
				}
			else
				{
				stmp=Parent;
				}
			stmp.AppendChild(Item);
			GetSource(Item).DataChanged=true;
			Template=GetModelNode(Item);
			if (Template!=null)
				{
				SetID(Item);
				if (OnItemAdded!=null)
					OnItemAdded(Item);
				SetupFolders(Item,Template);
				}
			}

		/// <summary>
		/// Item itself is not changed here; handlers receive both nodes and apply the edit.
		/// </summary>
		public void EditItem(XmlNode NewNode,XmlNode Item)
			{
			if (OnItemEdit!=null)
				OnItemEdit(Item,NewNode);
			GetSource(Item).DataChanged=true;
			}

		/// <summary>
		/// Creates "L2"+element name in Parent's document or DB's. Example: linking Task "Build"
		/// with ID "42,Tasks" gives L2Task with TARGETNODE "42,Tasks" and NAME "Link to Build". The
		/// event fires and the dirty flag is set only when the document is Parent's source data.
		/// </summary>
		public XmlNode AddLink(XmlNode Parent,XmlNode Item)
			{
			XmlNode newnode=null;
			XmlDocument Doc=null;
			XmlAttribute attr=null;

			if (Parent!=null)
				{
				Doc=Parent.OwnerDocument;
				}
			else
				{
				Doc=DB.Data;
				}
			newnode=Doc.CreateNode(XmlNodeType.Element,"L2"+Item.Name,null);
			if (newnode!=null)
				{
				SetID(newnode);
				attr=Doc.CreateAttribute("TARGETNODE");
				newnode.Attributes.Append(attr);
				attr.Value=String.Copy(Item.Attributes["ID"].Value);
				attr=Doc.CreateAttribute("NAME");
				newnode.Attributes.Append(attr);
				attr.Value="Link to "+DataSource.GetAttrValue(Item,"NAME");
				if (Parent==null)
					{
					DB.Data.DocumentElement.AppendChild(newnode);
					}
				else
					{
					Parent.AppendChild(newnode);
					}
				if (Doc==GetSource(Parent).Data)
					// link creation by template method when in recursion
					{
					if (OnItemAdded!=null)
						OnItemAdded(newnode);
					GetSource(Parent).DataChanged=true;
					}
				}
			return newnode;
			}

		/// <summary>
		/// Deep-clones Item and renumbers the clone and every descendant that has an ID, so no copy
		/// shares an ID with its original. Each renumbering advances LASTID. OnItemAdded fires
		/// once, for the top copy only.
		/// </summary>
		public XmlNode CopyItem(XmlNode Parent,XmlNode Item)
			{
			XmlNode newnode=Item.Clone();
			if (newnode!=null)
				{
				SetID(newnode);
				foreach(XmlNode child in newnode.SelectNodes("descendant::*[@ID]"))
					SetID(child);
				if (Parent==null)
					{
					DB.Data.DocumentElement.AppendChild(newnode);
					}
				else
					{
					Parent.AppendChild(newnode);
					}
				if (OnItemAdded!=null)
					OnItemAdded(newnode);
				GetSource(newnode).DataChanged=true;
				}
			return newnode;
			}

		/// <summary>
		/// IDs are kept. OnItemDeleted receives the moved node as both arguments and fires only for
		/// the top node. When the target is another document, a deep import creates a new node, and
		/// that new node is the one appended and returned. The old source is marked changed while
		/// Item is still attached there.
		/// </summary>
		public XmlNode MoveItem(XmlNode Parent,XmlNode Item)
			{
			XmlNode newnode=Item.ParentNode;
			GetSource(Item).DataChanged=true;
			newnode=newnode.RemoveChild(Item);
			if (OnItemDeleted!=null)
				OnItemDeleted(newnode,newnode);
			if (newnode.OwnerDocument!=Parent.OwnerDocument)
				newnode=Parent.OwnerDocument.ImportNode(newnode,true);
			newnode=Parent.AppendChild(newnode);
			if (OnItemAdded!=null)
				OnItemAdded(newnode);
			GetSource(Parent).DataChanged=true;
			return newnode;
			}

		/// <summary>
		/// An item with __LINKID__ is a link placeholder. The target is found by ID through
		/// GeneralManager; if absent, the item is first imported into its own model at a spot
		/// chosen by FindANest. A link to the target is then added under Parent.
		/// </summary>
		public XmlNode ImportItem(XmlNode Parent,XmlNode Item)
		{
			XmlNode newnode=null;
			GeneralManager meta=null;
			XmlNode linkTarget=null;
			DataManager foreign=null;
			XmlNode insertPoint=null;
			IEnumerator ienum=null;
			XmlNode nod=null;

			if (Item.Attributes["__LINKID__"]!=null)
			{
				// Removing the marker from Item means the nested foreign ImportItem call takes the
				// copy path instead of the link path.
				Item.Attributes.Remove(Item.Attributes["__LINKID__"]);
				meta=(GeneralManager)(Container);
				linkTarget=meta.GetNodeById(Item.Attributes["ID"].Value);
				if (linkTarget==null)
				{
					foreign=meta.GetItemSource(Item);
					if (foreign!=null)
					{
						insertPoint=foreign.FindANest(Item);
						linkTarget=foreign.ImportItem(insertPoint,Item);
					}
					else
					{
						LogManager.LogBook.Add(LogManager.ErrorLevel.Error,"Couldn't import item");
					}
				}
				if (linkTarget!=null)
				{
					return AddLink(Parent,linkTarget);
				}
			}
			else
			{
				// A shallow import copies only the element and its attributes. Children are
				// handled below so each imported element gets its own new ID.
				newnode=GetSource(Parent).Data.ImportNode(Item,false);
			}
			if (newnode!=null)
			{
				SetID(newnode);
				if (Parent==null)
				{
				DB.Data.DocumentElement.AppendChild(newnode);
				}
				else
				{
				Parent.AppendChild(newnode);
				}
				if (OnItemAdded!=null)
					OnItemAdded(newnode);
				GetSource(newnode).DataChanged=true;
				if (Item.HasChildNodes)
				{
					ienum=Item.ChildNodes.GetEnumerator();
					while(ienum.MoveNext())
					{
						nod=((XmlNode)(ienum.Current));
						// Nodes without attributes, such as text, are imported whole. Elements
						// recurse through ImportItem.
						if (nod.Attributes==null)
							newnode.AppendChild(newnode.OwnerDocument.ImportNode(nod,true));
						else
							ImportItem(newnode,nod);
					}
				}		
			}
			return newnode;
		}


		/// <summary>
		/// Creates one folder element named after NODENAME (or "FOLDER" named "New folder" when
		/// FolderDef is null). Returns null if a descendant at any depth already has that element
		/// name and NAME. The local Model and Name variables hide the fields of the same names in
		/// this method.
		/// </summary>
		public XmlNode CreateFolder(XmlNode Parent,XmlNode FolderDef)
			{
			XmlNode newfolder=null;
			XmlDocument Doc=null;
			string Model=null;
			string Name=null;
			XmlAttribute attr=null;

			if (Parent!=null)
				{
				Doc=Parent.OwnerDocument;
				}
			else
				{
				Doc=DB.Data;
				}
			if (FolderDef==null)
				{
				Model="FOLDER";
				Name="New folder";
				}
			else
				{
				Model=DataSource.GetAttrValue(FolderDef,"NODENAME");
				Name=DataSource.GetAttrValue(FolderDef,"NAME");
				}
			newfolder=null;
			if (!String.IsNullOrEmpty(Model))
			{
			XmlNodeList Found;
			Found=null;
			if (Parent!=null)
				{
				// Example: element "Docs" with NAME Bob's gives descendant::Docs[@NAME="Bob's"]
				// through XPathLiteral.
				Found=Parent.SelectNodes("descendant::"+Model+"[@NAME="+XPathLiteral(Name)+"]");
				}
			else
				{
				Found=Doc.DocumentElement.SelectNodes("descendant::"+Model+"[@NAME="+XPathLiteral(Name)+"]");
				}
			if ((Found==null)||(Found.Count==0))
				{
				newfolder=Doc.CreateNode(XmlNodeType.Element,Model,null);
				attr=Doc.CreateAttribute("NAME");
				if (Name!=null)
					attr.Value=String.Copy(Name);
				newfolder.Attributes.Append(attr);
				SetID(newfolder);
				if (Parent==null)
					{
					Doc.DocumentElement.AppendChild(newfolder);
					}
				else
					{
					Parent.AppendChild(newfolder);
					}
				if (OnItemAdded!=null)
					OnItemAdded(newfolder);
				// The dirty flag is set only when the folder went into Parent's source document;
				// OnItemAdded fires in both cases.
				if (Doc==GetSource(Parent).Data)
					{
					GetSource(Parent).DataChanged=true;
					}
				}
			}
			return newfolder;
			}
	    
		public XmlNode FindANest(XmlNode Parent,XmlNode Item)
		// find a XmlNode to accept dragged Item.
		// This XmlNode may be Parent or one of its children, recursively
		// nothing gets performed; this recursive function just calls CanDropItem for its nodes...
		{
			IEnumerator ienum=null;
			XmlNode retour=null;

			// Pre-order search: returns the first node, starting with Parent, where CanDropItem
			// allows Copy or Move. Link alone does not count, and null means no node accepts the
			// item.
			if ((CanDropItem(Parent,Item)&(DragDropEffects.Copy|DragDropEffects.Move))!=0)
			{
				return Parent;
			}
			else
			{
				ienum=Parent.GetEnumerator();
				while (ienum.MoveNext())
				{
					retour=(XmlNode)(ienum.Current);
					if ((retour=FindANest(retour,Item))!=null)
						return retour;
				}
			}
			return null;
		}
		// DB must be initialized with DocumentElement
		public XmlNode FindANest(XmlNode Item)
		{
			return FindANest(DB.Data.DocumentElement,Item);
		}
		/// <summary>
		/// For a QUERY template, the query's XPATH is run over the whole DB document and its
		/// results replace the node's children. Element results are kept and the model's direct
		/// QUERY definitions are appended, so queries show as extra children of every node of that
		/// type.
		/// </summary>
		public ArrayList GetChildNodes(XmlNode Item)
			{
			XmlNodeList queryResult=null;
			XmlNode model=null;
			ArrayList list=null;
			XmlNodeList queries=null;

			model=GetModelNode(Item);
			if (model!=null)
				{
				if (model.Name=="QUERY")
					{
					queryResult=DB.Data.SelectNodes(model.Attributes["XPATH"].Value,NamespaceManager);
					}
				queries=model.SelectNodes("zenrovex:"+"QUERY",NamespaceManager);
				}
			if (queryResult==null)
				{
				queryResult=Item.ChildNodes;
				}
			if (queryResult!=null)
				{
				list=new ArrayList();
				IEnumerator ienum=queryResult.GetEnumerator();
				while(ienum.MoveNext())
					{
					XmlNode itm=((XmlNode)(ienum.Current));
					if (itm.NodeType==XmlNodeType.Element)
						list.Add(itm);
					}
				if ((queries!=null)&&(queries.Count>0))
					{
					IEnumerator ien2=queries.GetEnumerator();
					while(ien2.MoveNext())
						{
						XmlNode querynod=((XmlNode)(ien2.Current));
						list.Add(querynod);
						}
					}
				}
			return list;
			}
		/// <summary>
		/// Returns the keys the icon lists are registered under: NODENAME for ITEM and FOLDER,
		/// "__query__" for QUERY, and "__link_"+NODENAME+DATAMODEL for LINK. Any other element name
		/// returns null.
		/// </summary>
		public string GetImageKey(XmlNode Template)
			{
			string model=null;

			if (Template!=null)
				{
				if (Template.Name=="QUERY")
					{
					model="__query__";
					}
				else if ((Template.Name=="ITEM") || (Template.Name=="FOLDER"))
					{
					model=DataSource.GetAttrValue(Template,"NODENAME");
					}
				else if (Template.Name=="LINK")
					{
					model="__link_"
						+DataSource.GetAttrValue(Template,"NODENAME")
						+DataSource.GetAttrValue(Template,"DATAMODEL");
					}
				}
			return model;
			}

		/// <summary>
		/// Does nothing when the node has no attributes or lacks AttrName, which is why callers
		/// create ID before setting it.
		/// </summary>
		public void SetItemAttributeValue(XmlNode Item,string AttrName,string Value)
			{
			XmlAttribute attr=null;

			if (Item.Attributes!=null)
				{
				attr=Item.Attributes[AttrName];
				if (attr!=null)
					{
					attr.Value=String.Copy(Value);
					}
				}
			}

		/// <summary>
		/// Collects the direct TRIGGER children of the item's definition whose EVENT equals
		/// EventFilter. Returns null for a null item or one without a definition; otherwise a list
		/// that may be empty.
		/// </summary>
		public ArrayList GetTriggersList(XmlNode Item,string EventFilter)
			{
			ArrayList found=null;
			XmlNodeList list=null;
			XmlNode template=null;
			IEnumerator ienum=null;
			XmlNode itm=null;

			if (Item==null)
				{
				return null;
				}
			found=null;
			template=GetModelNode(Item);
			if (template!=null)
				{		
				list=template.SelectNodes("zenrovex:"+"TRIGGER"+"[@"+"EVENT"+"="+XPathLiteral(EventFilter)+"]",NamespaceManager);
				if (list!=null)
					{
					found=new ArrayList();
					}
				ienum=list.GetEnumerator();
				while(ienum.MoveNext())
					{
					itm=(XmlNode)(ienum.Current);
					found.Add(itm);
					}
				}
			return found;
			}

		/// <summary>
		/// Goes through the matching triggers in document order. For each, a BooleanInput named
		/// after the trigger is restored from the user's profile stored under this model's Name.
		/// The first one that is defined and "YES" runs its ACTION through GeneralManager, and its
		/// result is returned; otherwise the result is null.
		/// </summary>
		public ActionProcess RunTriggers(XmlNode Item,string TriggerName,Hashtable Parameters)
			{
			ActionProcess ret=null;
			ArrayList list=null;
			BooleanInput answer=null;
			IEnumerator ienum=null;
			XmlNode itm=null;
			GeneralManager parentMeta=null;
			ToolInterfaces.DataPacket TriggerData;
			ToolInterfaces.IWorkspace wsp=null;
			IParameter[] set=null;
			ArrayList DataList=new ArrayList();
			Hashtable profile=null;

			answer=new BooleanInput();
			set=new IParameter[]{answer};
			DataList=new ArrayList();
			DataList.Add(Item);
			parentMeta=(GeneralManager)Container;
			wsp=parentMeta.Container;
			// The packet carries the parent manager, a list holding only Item, and the workspace
			// baseline.
			TriggerData=new ToolInterfaces.DataPacket(parentMeta,DataList,wsp.Baseline);
			list=GetTriggersList(Item,TriggerName);
			if (list!=null)
				{
				ienum=list.GetEnumerator();
				while(ienum.MoveNext())
					{
					itm=((XmlNode)(ienum.Current));
					answer.Name=DataSource.GetAttrValue(itm,"NAME");
					if (wsp.UserProfileForTools.ContainsKey(Name))
					// local profile has been initialized
					// copy it to parameters set
					{
						profile=(Hashtable)wsp.UserProfileForTools[Name];
						ParametersManager.RestoreParameterValue(set,profile);
					}
					if ((!answer.IsUndefined)&&(answer.Value=="YES")) 
						{
						ret=parentMeta.PerformTrigger(DataSource.GetAttrValue(itm,"ACTION"),Parameters,TriggerData);
						break;
						}
					}
				}
			return ret;
			}
		/// <summary>
		/// Builds one boolean option per TRIGGER anywhere in the model, named by its NAME, with a
		/// description made from EVENT, DESC and the parent definition's NAME. For example, CLICK
		/// with DESC "open the editor" under "Task" gives "When user clicks on Task, open the
		/// editor". An unknown or missing EVENT leaves the description unset, but the option is
		/// still added.
		/// </summary>
		public Parameters.IParameter[] GetConfigSet(ToolInterfaces.IWorkspace wrk)
			{
			Parameters.IParameter option=null;
			string eventType=null;
			string command=null;
			Parameters.IParameter[] param=null;
			XmlNodeList list=null;
			XmlNode itm=null;
			IEnumerator ienum=null;
			XmlNode parent=null;
			string modelManager=null;
			GeneralManager meta;
			DataManager dm;
			string nodeName;
			XmlNode nod;

			list=Model.DocumentElement.SelectNodes("//zenrovex:" + "TRIGGER", NamespaceManager);
			param=new Parameters.IParameter[0];
			ienum=list.GetEnumerator();
			while(ienum.MoveNext())
				{
				itm=((XmlNode)(ienum.Current));
				parent=itm.ParentNode;
				option=new Parameters.BooleanInput();
				option.Name=DataSource.GetAttrValue(itm,"NAME");
				eventType=DataSource.GetAttrValue(itm,"EVENT");
				command=DataSource.GetAttrValue(itm,"DESC");
				modelManager=DataSource.GetAttrValue(parent,"NAME");
				if (eventType!=null)
					{
					if (eventType=="CLICK")
						{
						option.Description="When user clicks on "+modelManager+", "+command;
						}
					if (eventType=="DBLCLICK")
						{
						option.Description="When user double-clicks on "+modelManager+", "+command;
						}
					if (eventType=="DROP")
						{
						// DROP triggers name the dropped node type and the title of the model
						// given by DATAMODEL.
						meta=(GeneralManager)Container;
						dm=(DataManager)(meta.GetModel(DataSource.GetAttrValue(itm,"DATAMODEL")));
						nodeName=DataSource.GetAttrValue(itm,"NODENAME");
		   				nod=dm.GetModelByName(nodeName);

						option.Description="When user drops "+nod.Attributes["NAME"].Value+" of "+dm.Title+" on "+modelManager+", "+command;
						}
					if (eventType=="TIMER")
						{
						option.Description="Every "+itm+" millisecond(s), "+command+" on "+modelManager;
						}
					if (eventType=="BEFCREATE")
						{
						option.Description="Before creating new "+modelManager+", "+command;
						}
					if (eventType=="BEFEDIT")
						{
						option.Description="Before editing "+modelManager+", "+command;
						}
					if (eventType=="BEFLINK")
						{
						option.Description="Before creating new link to "+modelManager+", "+command;
						}
					if (eventType=="BEFDEL")
						{
						option.Description="Before deleting "+modelManager+", "+command;
						}
					if (eventType=="AFTCREATE")
						{
						option.Description="After creating "+modelManager+", "+command;
						}
					if (eventType=="AFTLINK")
						{
						option.Description="After creating link to "+modelManager+", "+command;
						}
					if (eventType=="AFTEDIT")
						{
						option.Description="After editing "+modelManager+", "+command;
						}
					}

						// The array grows by one per trigger, so its length equals the number of
						// TRIGGER nodes.
						Array.Resize(ref param,param.Length+1);
						param[param.Length-1]=option;
				}
			return param;
			}

		#endregion
		#region string handling methods
		/// <summary>
		/// IDs look like "number,model". The part after the comma is returned only when there is
		/// exactly one comma: "42,Tasks" gives "Tasks", while "42", "1,a,b", null or empty give
		/// null.
		/// </summary>
		static public string GetItemManagerName(string ItemID)
		{
			string[] parse=null;
			string retour=null;

			if (!String.IsNullOrEmpty(ItemID))
			{
				parse=ItemID.Split(new char[]{','});
				if (parse.Length==2)
					retour=parse[1];
			}
			return retour;
		}

		/// <summary>
		/// A non-null Item must have an ID attribute.
		/// </summary>
		static public string GetItemManagerName(XmlNode Item)
		{
			string retour=null;

			if (Item!=null)
				retour=GetItemManagerName(Item.Attributes["ID"].Value);
			return retour;
		}

		/// <summary>
		/// Builds a backslash path from the first attribute value of each element up to the root,
		/// using "?" for elements without attributes. The root gets a two-backslash prefix, so
		/// values Proj, Docs, Build give \\Proj\Docs\Build.
		/// </summary>
		static public string GetFullPath(XmlNode Item)
			{
			string nodename=null;
			if (Item!=null && Item.Attributes!=null && Item.Attributes.Count>0 ) 
				{
				nodename=Item.Attributes[0].Value;
				} 
			else
				{
				nodename="?";
				}
			if (Item!=null && Item.ParentNode!=null && Item.ParentNode.NodeType==XmlNodeType.Element)
				{
				return GetFullPath(Item.ParentNode)+"\\"+nodename;
				}
			return "\\\\"+nodename;

			}
		#endregion
		#region event handling delegates	
		public delegate string GetImageEventHandler(XmlNode Item);
		public delegate void CreationEventHandler(XmlNode NewItem);
		/// <summary>
		/// Receives the removed node and the node whose removal started the operation; MoveItem
		/// passes the same node twice.
		/// </summary>
		public delegate void DeletionEventHandler(XmlNode OldItem,XmlNode RootItem);
		public delegate void EditEventHandler(XmlNode ItemBef,XmlNode ItemAft);
		public delegate Hashtable GetColorsEventHandler(XmlNode Item);
		/// <summary>
		/// Receives schema, validation and load messages with their Error or Information type.
		/// </summary>
		public delegate void InitEventHandler(DataManager dm,DataManagerEventArgs e);
		#endregion
	}
}
