/*
 * Generates a workspace on disk from the first item of the process data context. It writes an .xws
 * definition file, one XML model file per MODEL node and one .xpt file per REPORT node, and copies
 * referenced images into a Bitmaps folder. InitializeAction asks the user for the destination
 * folder and stores it in DestPath. PerformAction creates Bitmaps and runs BuildXWS, which also
 * fills the path fields from the root's attributes; it then creates those folders before
 * BuildModels and BuildXPT write into them. Paths are stored relative to DestPath inside generated
 * files and made absolute when files are written or copied.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using LogManager;
using Parameters;
using ToolInterfaces;
namespace WorkspaceEditorTool
{
	public class Tool:ITool
	{
		/// <summary>
		/// Destination folder chosen in InitializeAction, held without a trailing separator because
		/// every use appends a backslash itself.
		/// </summary>
		string DestPath;
		/// <summary>
		/// These path fields are set by BuildXWS to absolute paths and stay null when the root
		/// attribute is missing or empty.
		/// </summary>
		string ReportsPath;
		string ModelsPath;
		string ToolsPath;
		string RenderersPath;
		string TypesPath;
		string ProjectPath;
		bool RunWorkspace;
		/// <summary>
		/// Set by both InitializeAction and PerformAction; the Build methods read data, logging and
		/// commits through it.
		/// </summary>
		IProcessContext myContext;
		/// <summary>
		/// Strips DestPath plus the one separator after it when p begins with it (case-sensitive
		/// test), so DestPath "C:\ws" and "C:\ws\Bitmaps\a.bmp" give "Bitmaps\a.bmp"; null and
		/// other paths come back unchanged.
		/// </summary>
		string AbsoluteToRelativePath(string p)
		{
			string path;
			if(p!=null && p.StartsWith(DestPath))
			{
				path=p.Substring(DestPath.Length+1);
			}
			else
			{
				path=p;
			}
			return path;
		}
		/// <summary>
		/// Prefixes non-rooted paths with DestPath, so "Models" becomes "C:\ws\Models"; rooted
		/// paths and null pass through.
		/// </summary>
		string RelativeToAbsolutePath(string p)
		{
			string path;
			if(p!=null && !Path.IsPathRooted(p))
			{
				path=DestPath+@"\"+p;
			}
			else
			{
				path=p;
			}
			return path;
		}
		/// <summary>
		/// Copies the image, overwriting, into DestPath\Bitmaps under its own file name and returns
		/// the relative "Bitmaps\name" form for the generated files. Two sources with the same file
		/// name land on one target, and the later copy wins. A failed copy only logs a warning, and
		/// the path is still returned.
		/// </summary>
		string RegisterBitmap(string OriginalFile)
		{
			string path=RelativeToAbsolutePath(OriginalFile);
			FileInfo f=new FileInfo(path);
			string DestFile=DestPath+@"\Bitmaps\"+f.Name;
			try
			{
				File.Copy(path,DestFile,true);
			}
			catch(Exception e)
			{
				myContext.Log.WriteWarning("Couldn't copy file "+path+" to the bitmaps directory.",null,e.Message);
			}
			return AbsoluteToRelativePath(DestFile);
		}
		/// <summary>
		/// Shallow-imports the attribute into mdl before appending it; a null attr is skipped, so
		/// callers can pass optional source attributes unchecked.
		/// </summary>
		void CopyAttribute(XmlDocument mdl,XmlNode node,XmlAttribute attr)
		{
			if(attr!=null)
				node.Attributes.Append((XmlAttribute)mdl.ImportNode(attr,false));
		}
		/// <summary>
		/// Shallow-copies an attribute definition under parent without its ID. For ENUM, options
		/// come from the first child and each becomes an ENUM element with VALUE and LABEL. For
		/// GRP, the members under the second child are built recursively inside it. The TYPE
		/// attribute must be present. ChildNodes[n] yields null when there is no such child, which
		/// the null checks cover.
		/// </summary>
		void BuildAttributeForModel(XmlDocument mdl,XmlNode parent,XmlNode itm)
		{
			XmlNode a=null;
			XmlNode prop=null;
			XmlNode opt=null;
			XmlNode grp=null;
			IEnumerator optionIter=null;
			IEnumerator memberIter=null;
			XmlNode o=mdl.ImportNode(itm,false);
			parent.AppendChild(o);
			o.Attributes.Remove(o.Attributes["ID"]);
			if(o.Attributes["TYPE"].Value=="ENUM")
			{
				opt=itm.ChildNodes[0];
				if(opt!=null)
				{
					optionIter=opt.GetEnumerator();
					while(optionIter.MoveNext())
					{
						prop=(XmlNode)optionIter.Current;
						a=mdl.CreateElement("ENUM");
						o.AppendChild(a);
						CopyAttribute(mdl,a,prop.Attributes["VALUE"]);
						CopyAttribute(mdl,a,prop.Attributes["LABEL"]);
					}
				}
			}
			else if(o.Attributes["TYPE"].Value=="GRP")
			{
				grp=itm.ChildNodes[1];
				if(grp!=null)
				{
					memberIter=grp.GetEnumerator();
					while(memberIter.MoveNext())
					{
						a=(XmlNode)memberIter.Current;
						BuildAttributeForModel(mdl,o,a);
					}
				}
			}
		}
		/// <summary>
		/// Shallow-copies an item without ID and TYPE and rewrites its icons to Bitmaps paths. For
		/// ITEM and FOLDER, source children are read by position: 0 attributes, 1 actions, 2 rules,
		/// 3 child items. The output order differs: actions, rules, attributes, then nested items.
		/// </summary>
		void BuildItemForModel(XmlDocument mdl,XmlNode parent,XmlNode itm)
		{
			XmlNode o=null;
			XmlNode a=null;
			XmlNode action=null;
			XmlNode actions=null;
			XmlNode rules =null;
			string icon=null;
			IEnumerator actionIter=null;
			IEnumerator attributeIter=null;
			IEnumerator ruleIter=null;
			IEnumerator childIter=null;
			o=mdl.ImportNode(itm,false);
			parent.AppendChild(o);
			o.Attributes.Remove(o.Attributes["ID"]);
			o.Attributes.Remove(o.Attributes["TYPE"]);
			icon=o.Attributes["ICON"]!=null ? o.Attributes["ICON"].Value : null;
			// Only a non-empty ICON is copied and rewritten; an empty value is kept as it is.
			if(icon!=null && icon!="" && o.Attributes["ICON"]!=null)
			{
				icon=RegisterBitmap(icon);
				o.Attributes["ICON"].Value=icon;
			}
			// Folders carry a second image for their open state, which is handled the same way.
			if(o.Name=="FOLDER" && o.Attributes["ICON_OPEN"]!=null)
			{
				icon=o.Attributes["ICON_OPEN"].Value;
				if(icon!=null && icon!="")
				{
					icon=RegisterBitmap(icon);
					o.Attributes["ICON_OPEN"].Value=icon;
				}
			}
			if(o.Name=="ITEM" || o.Name=="FOLDER")
			{
				actions=itm.ChildNodes[1];
				if(actions!=null)
				{
					actionIter=actions.GetEnumerator();
					while(actionIter.MoveNext())
					{
						action=(XmlNode)actionIter.Current;
						a=mdl.CreateElement("ACTION");
						o.AppendChild(a);
						CopyAttribute(mdl,a,action.Attributes["NAME"]);
						CopyAttribute(mdl,a,action.Attributes["DESC"]);
					}
				}
				rules=itm.ChildNodes[2];
				if(rules!=null)
				{
					ruleIter=rules.GetEnumerator();
					while(ruleIter.MoveNext())
					{
						XmlNode r=(XmlNode)ruleIter.Current;
						// Rules are imported shallowly, so only their own attributes (minus ID and
						// TYPE) reach the model, not their children.
						a=mdl.ImportNode(r,false);
						o.AppendChild(a);
						a.Attributes.Remove(a.Attributes["ID"]);
						a.Attributes.Remove(a.Attributes["TYPE"]);
					}
				}
				a=itm.ChildNodes[0];
				if(a!=null)
				{
					attributeIter=a.GetEnumerator();
					while(attributeIter.MoveNext())
					{
						XmlNode r=(XmlNode)attributeIter.Current;
						BuildAttributeForModel(mdl,o,r);
					}
				}
				a=itm.ChildNodes[3];
				if(a!=null)
				{
					childIter=a.GetEnumerator();
					while(childIter.MoveNext())
					{
						XmlNode r=(XmlNode)childIter.Current;
						// Nested items recurse, so the model mirrors the source tree depth.
						BuildItemForModel(mdl,o,r);
					}
				}
			}
		}
		/// <summary>
		/// Builds a WORKSPACE document from the root. Each listed root attribute with a non-empty
		/// value becomes a child element whose text is the value as entered. Path entries are also
		/// resolved into the fields, so this must run before PerformAction creates folders and
		/// before BuildModels and BuildXPT.
		/// </summary>
		void BuildXWS()
		{
			string location=null,newloc;
			XmlNode root=null;
			XmlDeclaration dec=null;
			XmlNode workspace=null;
			XmlAttribute attr=null;
			XmlNode child=null;
			XmlDocument x=null;
			string wsname=null;
			root=(XmlNode)myContext.DataContext.Items[0];
			x=new XmlDocument();
			dec=x.CreateXmlDeclaration("1.0","UTF-8",null);
			x.AppendChild(dec);
			workspace=x.CreateElement("WORKSPACE");
			x.AppendChild(workspace);
			attr=x.CreateAttribute("xmlns");
			attr.Value="http://the.zenrovex.example/workspaces";
			workspace.Attributes.Append(attr);
			attr=x.CreateAttribute("NAME");
			attr.Value=root.Attributes["NAME"].Value;
			wsname=attr.Value;
			workspace.Attributes.Append(attr);
			// Array order sets the order of the elements in the output.
			string[] items = new string[13] {"DESCRIPTION","ICON","AUTHOR","BASELINE","HELPFILE","BACKGROUNDIMAGE",
				"SPLASHSCREEN","MODELSPATH","TOOLSPATH","TYPESPATH","RENDERERSPATH","REPORTSPATH","PROJECTPATH"};
			foreach (string item in items)
			{
				if(root.Attributes[item]!=null)
				{
					location=root.Attributes[item].Value;
					if(location!=null && location!="")
					{
						child=x.CreateElement(item);
						workspace.AppendChild(child);
						child.InnerText=location;
						if(item=="PROJECTPATH")
						{
							// The element text was already set, so the file keeps the relative
							// form while the field gets the absolute one.
							location=RelativeToAbsolutePath(location);
							ProjectPath=location;
							
						}
						if(item=="MODELSPATH")
						{
							location=RelativeToAbsolutePath(location);
							ModelsPath=location;
						}
						if(item=="REPORTSPATH")
						{
							location=RelativeToAbsolutePath(location);
							ReportsPath=location;
						}
						if(item=="TOOLSPATH")
						{
							location=RelativeToAbsolutePath(location);
							ToolsPath=location;
						}
						if(item=="TYPESPATH")
						{
							location=RelativeToAbsolutePath(location);
							TypesPath=location;
						}
						if(item=="RENDERERSPATH")
						{
							location=RelativeToAbsolutePath(location);
							RenderersPath=location;
						}
						if(item=="SPLASHSCREEN")
						{
							// Images are copied and the element text is replaced with the Bitmaps
							// path; DURATION defaults to "10" when the root has none.
							location=RegisterBitmap(location);
							child.InnerText=location;
							attr=x.CreateAttribute("DURATION");
							if(root.Attributes["DURATION"]!=null)
							{
								attr.Value=root.Attributes["DURATION"].Value;
							}
							else
							{
								attr.Value="10";
							}
							child.Attributes.Append(attr);
						}
						if(item=="BACKGROUNDIMAGE")
						{
							location=RegisterBitmap(location);
							child.InnerText=location;
							attr=x.CreateAttribute("LAYOUT");
							if(root.Attributes["LAYOUT"]!=null)
							{
								attr.Value=root.Attributes["LAYOUT"].Value;
							}
							else
							{
								// Default layout used when the root has no LAYOUT attribute.
								attr.Value="center";
							}
							child.Attributes.Append(attr);
						}
					}
				}

			}
			// File named from the workspace NAME: NAME "Demo" with DestPath "C:\ws" gives
			// "C:\ws\Demo.xws".
			newloc=DestPath+@"\"+wsname+".xws";
			x.Save(newloc);
			myContext.Log.WriteInfo("Built workspace definition file "+newloc);
			// Records the destination and commits the data context, but only when the root already
			// has a LASTGENERATION attribute.
			if(root.Attributes["LASTGENERATION"]!=null)
			{
				root.Attributes["LASTGENERATION"].Value=DestPath;
				myContext.CommitTransactions();
			}
		}
		/// <summary>
		/// Writes one REPORT document per REPORT node found under the root, with NAME and GROUP
		/// copied, an optional registered ICON, QUERY and STYLESHEET as text elements, and a
		/// PARAMETER element per found parameter with NAME, TYPE and OPTIONS.
		/// </summary>
		void BuildXPT()
		{
			XmlDocument x=null;
			XmlNode parent=null;
			XmlNode node=null,prop=null;
			XmlAttribute attr;
			XmlNode child=null;
			string query;
			IEnumerator reportIter=null;
			IEnumerator parameterIter=null;
			string rptname=null;
			string stylesheet=null;
			string location=null;
			XmlNode cur=null;
			ArrayList reports=null;
			parent=(XmlNode)myContext.DataContext.Items[0];
			// parent holds the data root only for this search; inside the loop it is reused for
			// the new document's declaration and REPORT element.
			reports=myContext.DataContext.PerformSearch(parent,"//REPORT");
			if(reports!=null)
			{
				reportIter=reports.GetEnumerator();
				while(reportIter.MoveNext())
				{
					node=(XmlNode)reportIter.Current;
					x=new XmlDocument();
					parent=x.CreateXmlDeclaration("1.0","UTF-8",null);
					x.AppendChild(parent);
					parent=x.CreateElement("REPORT");
					x.AppendChild(parent);
					attr=x.CreateAttribute("xmlns");
					attr.Value="http://schemas.example/reports";
					parent.Attributes.Append(attr);
					parent.Attributes.Append((XmlAttribute)x.ImportNode(node.Attributes["NAME"],false));
						
					rptname=node.Attributes["NAME"].Value;
					parent.Attributes.Append((XmlAttribute)x.ImportNode(node.Attributes["GROUP"],false));
					if(node.Attributes["ICON"]!=null)
					{
						location=node.Attributes["ICON"].Value;
						if(location!=null && location!="")
						{
							location=RegisterBitmap(location);
							attr=x.CreateAttribute("ICON");
							attr.Value=location;
							parent.Attributes.Append(attr);
						}
					}
					if(node.Attributes["QUERY"]!=null)
					{
						query=node.Attributes["QUERY"].Value;
						if(query!=null && query!="")
						{
							prop=x.CreateElement("QUERY");
							prop.InnerText=query;
							parent.AppendChild(prop);
						}
					}
					if(node.Attributes["STYLESHEET"]!=null)
					{
						stylesheet=node.Attributes["STYLESHEET"].Value;
						if(stylesheet!=null && stylesheet!="")
						{
							prop=x.CreateElement("STYLESHEET");
							prop.InnerText=stylesheet;
							parent.AppendChild(prop);
						}
					}
					ArrayList parameters=myContext.DataContext.PerformSearch(node,"//PARAMETER");
					if(parameters!=null)
					{
						parameterIter=parameters.GetEnumerator();
						while(parameterIter.MoveNext())
						{
							cur=(XmlNode)parameterIter.Current;
							child=x.CreateElement("PARAMETER");
							child.Attributes.Append((XmlAttribute)x.ImportNode(cur.Attributes["NAME"],false));
							child.Attributes.Append((XmlAttribute)x.ImportNode(cur.Attributes["TYPE"],false));
							child.Attributes.Append((XmlAttribute)x.ImportNode(cur.Attributes["OPTIONS"],false));
							parent.AppendChild(child);
						}
					}
					// ReportsPath "C:\ws\Reports" and NAME "Sales" give "C:\ws\Reports\Sales.xpt";
					// reports sharing a name overwrite one another.
					location=ReportsPath+@"\"+rptname+".xpt";
					x.Save(location);
					myContext.Log.WriteInfo("Built report file "+location);
				}
			}
		}
		/// <summary>
		/// Writes one DATAMODEL document per MODEL node, copying NAME, TITLE and COLOR, registering
		/// ICON, and building each item under the model's first child through BuildItemForModel.
		/// </summary>
		void BuildModels()
		{
			XmlNode root=null;
			XmlDeclaration dec=null;
			XmlNode node=null,parent=null;
			XmlAttribute attr=null;
			ArrayList models=null;
			XmlDocument x=null;
			string icon=null;
			string path=null;
			IEnumerator modelIter=null;
			IEnumerator itemIter=null;
			root=(XmlNode)myContext.DataContext.Items[0];
			models=myContext.DataContext.PerformSearch(root,"//MODEL");
			string modelname=null;
			if(models!=null)
			{
				modelIter=models.GetEnumerator();
				while(modelIter.MoveNext())
				{
					node=(XmlNode)modelIter.Current;
					x=new XmlDocument();
					dec=x.CreateXmlDeclaration("1.0","UTF-8",null);
					x.AppendChild(dec);
					parent=x.CreateElement("DATAMODEL");
					x.AppendChild(parent);
					attr=x.CreateAttribute("xmlns");
					attr.Value="http://models.example/models";
					parent.Attributes.Append(attr);
					CopyAttribute(x,parent,node.Attributes["NAME"]);
					modelname=node.Attributes["NAME"].Value;
					CopyAttribute(x,parent,node.Attributes["TITLE"]);
					CopyAttribute(x,parent,node.Attributes["COLOR"]);
					if(node.Attributes["ICON"]!=null)
					{
						icon=node.Attributes["ICON"].Value;
						if(icon!=null && icon!="")
						{
							icon=RegisterBitmap(icon);
							attr=x.CreateAttribute("ICON");
							attr.Value=icon;
							parent.Attributes.Append(attr);
						}
					}

					// node now points to the model's first child, the item container, or null when
					// the model has no children.
					node=node.ChildNodes[0];
					if(node!=null)
					{
						itemIter=node.GetEnumerator();
						while(itemIter.MoveNext())
						{
							XmlNode o=(XmlNode)itemIter.Current;
							BuildItemForModel(x,parent,o);
						}
					}
					// Saved as ModelsPath\NAME.xml; equal names overwrite.
					path=ModelsPath+@"\"+modelname+".xml";
					x.Save(path);
					myContext.Log.WriteInfo("Built model file "+path);
				}
			}	
		}
		/// <summary>
		/// Returns the five type names regardless of the arguments.
		/// </summary>
		public virtual string[] Init(IWorkspace wrk, ILogbookWriter log)
		{
			string[] types =
				{
					"MODELS",
					"WORKSPACES",
					"RENDERERS",
					"TOOLS",
					"REPORTS"
				};
			return types;
		}
		/// <summary>
		/// Loads the stored config into the single DESTPATH parameter to prefill the wizard.
		/// Cancelling returns Stop without saving, while OK saves the choice and sets DestPath.
		/// </summary>
		public virtual InitResult InitializeAction(IProcessContext Context)
		{
			DirectoryInput dest=new DirectoryInput();
			IParameter[] pars={dest};
			dest.Name="DESTPATH";
			dest.Description="Folder of the generated workspace";
			myContext=Context;
			Context.GetUserConfig(pars);
			if(Context.RunWizard(Context.ProcessTitle,pars)!=DialogResult.OK)
				return InitResult.Stop;
			Context.SetUserConfig(pars);
			DestPath=dest.Value;
			return InitResult.Continue;
		}
		/// <summary>
		/// The step order is required: Bitmaps must exist before any RegisterBitmap call, and
		/// BuildXWS fills the path fields that the folder loop creates. Any exception is shown to
		/// the user and gives Failed, and files already written stay on disk.
		/// </summary>
		public virtual ExecutionResult PerformAction(IProcessContext Context)
		{
			myContext=Context;
			try
			{
				Directory.CreateDirectory(DestPath+@"\Bitmaps");
				BuildXWS();
				foreach(string p in new string[] {ModelsPath,ReportsPath,ProjectPath,ToolsPath,TypesPath,RenderersPath})
					if(p!=null)
						Directory.CreateDirectory(p);
				BuildModels();
				BuildXPT();
			}
			catch(Exception e)
			{
				Context.Log.ShowError("The workspace couldn't be generated in "+DestPath+".",null,e.Message);
				return ExecutionResult.Failed;
			}
			return ExecutionResult.Successfull;
		}
		/// <summary>
		/// These members have no behaviour here: the two data methods are empty, and GetConfigSet
		/// and RunAfter return null.
		/// </summary>
		public virtual void BuildDataPacket(DataPacket pkt,DataObject o)
		{
		}
		public virtual void FillDataObject(DataObject o,DataPacket Item)
		{
		}
		public virtual IParameter[] GetConfigSet()
		{
			return null;
		}
		public virtual IProcessContext RunAfter
		{
			get
			{
				return null;
			}
		}
	}
}
