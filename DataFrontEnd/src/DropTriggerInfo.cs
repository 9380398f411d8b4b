/*
 * Builds a drop-trigger action from an existing action and a trigger XML node. It copies the
 * action's settings, then resolves the source data manager and model node named by the trigger's
 * attributes. Finally it gathers, for each data manager, the TRIGGER nodes that fire on a DROP of
 * that same source with the same action name. A missing model or node name makes construction
 * throw.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using DataToolBox;
using ToolInterfaces;

namespace DataFrontEnd
{
	public class DropTriggerInfo:DataToolBox.Action
	{
		public DataManager SourceManager;
		public XmlNode Source;
		public Hashtable Targets;
	
		/// <summary>
		/// The base constructor gets nulls, and A's settings are then copied one field at a time.
		/// </summary>
		public DropTriggerInfo(DataManager dm,XmlNode trigger,DataToolBox.Action A):base(null,null){
			Name=A.Name;
            Description = A.Description;
			Icon=A.Icon;
			TriggerOnly=A.TriggerOnly;
			CanRunBackground=A.CanRunBackground;
			IsCancelable=A.IsCancelable;
			IsSuspensible=A.IsSuspensible;
			ShowProgressWindow=A.ShowProgressWindow;
			MultiSelectAllowed=A.MultiSelectAllowed;
			IsReentrant=A.IsReentrant;
			IsPermanent=A.IsPermanent;
			ReadOnly=A.ReadOnly;
			GlobalIncompatibilities=A.GlobalIncompatibilities;
			LocalIncompatibilities=A.LocalIncompatibilities;
			Owner=A.Owner;
			// Null and empty DATAMODEL both reach the outer throw; an empty NODENAME reaches the
			// inner one.
			string SourceModelName=DataSource.GetAttrValue(trigger,"DATAMODEL");
			if(!string.IsNullOrEmpty(SourceModelName)){
				// The cast requires dm's container to be a GeneralManager; any other type throws
				// InvalidCastException.
				GeneralManager GM=(GeneralManager)dm.Container;
				SourceManager=GM.GetDataManagerByName(SourceModelName);
				string SourceName=DataSource.GetAttrValue(trigger,"NODENAME");
				if(!string.IsNullOrEmpty(SourceName)){
					Source=SourceManager.GetModelByName(SourceName);
					Targets=new Hashtable();
					foreach(DataManager d in GM.DataManagers){
						// Matches TRIGGER nodes whose EVENT is DROP and whose NODENAME, DATAMODEL
						// and ACTION equal the source name, model name and action name.
						XmlNodeList L=d.Model.SelectNodes("//madcat:TRIGGER[@EVENT='DROP' and @NODENAME='"+
										   SourceName+"' and @DATAMODEL='"+SourceModelName+"' and @ACTION='"+A.Name+"']",DataManager.NamespaceManager);
						// Every manager gets an entry, even with an empty list; Hashtable.Add
						// throws if a manager appears twice.
						Targets.Add(d,L);}}
				else
					throw new Exception("Drop trigger '"+Name+"' has an incorrect item name '"+SourceName+"' in model '"+SourceModelName+"'");}
			else
				throw new Exception("Drop trigger '"+Name+"' has an incorrect model name '"+
									SourceModelName+"'");
		}
	}
}
