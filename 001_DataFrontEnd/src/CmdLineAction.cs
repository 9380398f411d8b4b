using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;
using Parameters;
using ToolInterfaces;
using RendererInterfaces;
using Crom.Controls;
using Crom.Controls.Docking;
using DataToolBox;
using MadcatControls;
using LogManager;
using ItemTypeHandler;

namespace DataFrontEnd
{
    /// <summary>
    /// Action handler for command line mode (headless)
    /// </summary>
    public class CmdLineAction : IWorkspace
    {
        WorkspaceDef WrkSpc;
        GeneralManager man;
        Baseline NewBL;
        UserProfile Profile;
        DataToolBox.Action ActionToRun;
        DataPacket Context;
        LogbookWriter log;
        Hashtable Parameters;
        public CmdLineAction()
        {
        }
        bool FillParameter(IParameter p)
        {
            if (p.Type == DataToolTypes.CMN_Group)
            {
                foreach(IParameter sp in ((GroupOfFields)p).Parameters)
                if (!FillParameter(sp))
                    return false;
            }
            else
            {
                if (!Parameters.ContainsKey(p.Name))
                {
                    Console.Write("ERROR : Action required parameter "+p.Name+" but no value defined in command line arguments");
                    return false;
                }
                p.Value = (string)Parameters[p.Name];
            }
            return true;
        }
        void ImportParameters(string textfile)
        {
            StreamReader rd = new StreamReader(textfile);
			while (!rd.EndOfStream)
			{
				string l = rd.ReadLine();
                string[] pr=l.Split(new char[] {'='});
                if ((pr != null) && (pr.Length == 2))
                {
                    if (Parameters == null)
                        Parameters = new Hashtable();
                    Parameters[pr[0]] = pr[1];
                }
			}
        }
        Tool RunningTool;
        #region IWorkspace Membres
        /// <summary>
        /// Event raised when the baseline changed.
        /// </summary>
        public virtual event IWorkspace.BaselineEventHandler BaselineChanged;
        protected virtual void raise_BaselineChanged(object sender, BaselineEventArgs e)
        {
            IWorkspace.BaselineEventHandler tmp = BaselineChanged;
            if (tmp != null)
                tmp(sender, e);
        }
        /// <summary>
        /// Event raised when the baseline reference changed
        /// </summary>
        public virtual event IWorkspace.BaselineEventHandler BaselineReferenceChanged;
        protected virtual void raise_BaselineReferenceChanged(object sender, BaselineEventArgs e)
        {
            IWorkspace.BaselineEventHandler tmp = BaselineReferenceChanged;
            if (tmp != null)
                tmp(sender, e);
        }
        public virtual event IWorkspace.AccessRightsEventHandler AccessRightsChanged;
        protected virtual void raise_AccessRightsChanged()
        {
            IWorkspace.AccessRightsEventHandler tmp = AccessRightsChanged;
            if (tmp != null)
                tmp();
        }
        public virtual event IWorkspace.DatabaseEventHandler DatabaseSaved;
        protected virtual void raise_DatabaseSaved(object DB)
        {
            IWorkspace.DatabaseEventHandler tmp = DatabaseSaved;
            if (tmp != null)
                tmp(DB);
        }
        public virtual event IWorkspace.ProjectReloadedEventHandler ProjectReloaded;
        protected virtual void raise_ProjectReloaded(IDataManager Source, IDataSource NewPath)
        {
            IWorkspace.ProjectReloadedEventHandler tmp = ProjectReloaded;
            if (tmp != null)
                tmp(Source, NewPath);
        }

        public virtual bool IsInCommandLineMode { get { return true; } }

        /// <summary>
        /// Indicates if the workspace is Read-Only or read-write
        /// </summary>
        public virtual bool IsLocked
        {
            get { return (WrkSpc == null) ? true : WrkSpc.Locked; }
        }
        public virtual IBaseline Baseline
        {
            get { return NewBL; }
        }
        public virtual IDataManager DatabaseManager
        {
            get { return man; }
        }

        /// <summary>
        /// Access to user profile settings for Tools
        /// </summary>
        public virtual Hashtable UserProfileForTools { get { return Profile.ToolsConfig; } }
        /// <summary>
        /// Access to user profile settings for renderers
        /// </summary>
        public virtual Hashtable UserProfileForRenderers { get { return Profile.RendererSettings; } }
        public virtual Hashtable UserProfileForAttributes { get { return Profile.AttributesSettings; } }

        public virtual string WorkspaceID
        {
            get { return WrkSpc.ID; }
        }
        public virtual Image WorkspaceIcon
        {
            get { return WrkSpc.Icon; }
        }

        public virtual void SetActionsState(XmlNode n)
        {
        }

        /// <summary>
        /// Fills the action parameters from the command line values instead of displaying a wizard
        /// </summary>
        /// <param name="Title">Wizard title</param>
        /// <param name="Parameters">Action parameters, from the action object to run</param>
        public virtual DialogResult RunActionWizard(string Title, ArrayList Parameters)
        {
            foreach (IParameter p in Parameters)
            {
                if (!FillParameter(p))
                    return DialogResult.Cancel;
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Save a workspace form layout
        /// </summary>
        public virtual void SaveFormLayout(string id, Form frm)
        {
        }

        /// <summary>
        /// Method to allow tools to save form states
        /// </summary>
        public virtual void SaveFormLayout(string id, Form frm, object userDefinedPrefs)
        {
        }

        /// <summary>
        /// Used by tools to restore the workspace form size and 
        /// location from the last time this tool was opened
        /// </summary>
        /// <returns>Custom user defined objects</returns>
        public virtual object RestoreFormLayout(string id, Form frm)
        {
            return null;
        }
        public virtual void ShowItem(XmlNode Item)
        {
        }
        public virtual DataPacket PerformSearch(XmlNode root, string XQuery)
        {
            ArrayList FoundItems = man.PerformSearch(root, XQuery);
            if (FoundItems != null)
            {
                return new DataPacket(man, FoundItems);
            }
            return null;
        }

        #region Information on items
        /// <summary>
        /// Get displayable string describing the source database
        /// of an item
        /// </summary>
        public virtual string GetItemSource(XmlNode Item)
        {
            DataManager mng = man.GetItemSource(Item);
            return (mng!=null)?mng.Name:"Unknown source";
        }
        /// <summary>
        /// A Description of the item type
        /// </summary>
        public virtual string GetItemTypeDescription(XmlNode Item)
        {
            DataManager mng = man.GetItemSource(Item);
            if (mng != null)
                return mng.GetNodeTypeDescription(Item);
            return "Unknown type";
        }
        #endregion
        /// <summary>
        /// Sets the application title
        /// </summary>
        public virtual void SetFormTitle()
        {
        }
        /// <summary>
        /// Sets the application title with additional information
        /// </summary>
        public virtual void SetFormTitle(string Info)
        {
        }

        #region Refresh management
        public virtual void RefreshAll()
        {
        }
        #endregion
        #region Administration
        /// <summary>
        /// indicates if the user has the permission to requested action
        /// </summary>
        public virtual bool IsAccessGranted(string Action)
        {
            return true;
        }
        /// <summary>
        /// indicates if the user has the permission to requested action on requested item
        /// </summary>
        public virtual bool IsAccessGranted(string Action, string ItemName)
        {
            return true;
        }
        #endregion
        #endregion

        #region IWorkspace Membres

        public virtual string AbsoluteToRelativePath(string p)
        {
            return WorkspaceDef.AbsoluteToRelativePath(p);
        }

        public virtual string RelativeToAbsolutePath(string p)
        {
            return WorkspaceDef.RelativeToAbsolutePath(p);
        }

        public virtual void RunWorkspace(string WorkspacePath)
        {
        }

        public virtual void InitializeToolStrip(System.Windows.Forms.ToolStrip ts)
        {
        }

        public virtual void AppendActions(ToolStripItemCollection MenuItems, EventHandler Hdl)
        {
        }

        #endregion
    }
}
