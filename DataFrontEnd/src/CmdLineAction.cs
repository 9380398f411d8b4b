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
        Hashtable Parameters = new Hashtable();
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
                    Console.WriteLine("ERROR : Action required parameter "+p.Name+" but no value defined in command line arguments");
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
        /// <summary>
        /// Runs one action of the workspace with no window, as the main window would on the
        /// named items: WORKSPACE -action NAME [-item ID]... [-params FILE]. The parameters
        /// the action asks are read from FILE (NAME=VALUE lines). The data are saved after
        /// the run; returns 0 when every process of the action completed, else 1.
        /// </summary>
        public int Run(string[] args)
        {
            string ActionName = null;
            ArrayList Nodes = new ArrayList();
            int Status = 0;

            log = new LogbookWriter();
            log.Author = "MADCAT";
            log.OutputToConsole = true;
            log.SetQuietMode(true);
            if (Directory.Exists(args[0]))
                WrkSpc = new WorkspaceDef(Path.GetFullPath(args[0]));
            else
            {
                WrkSpc = new WorkspaceDef(null);
                WrkSpc.ReadWorkspaceFile(Path.GetFullPath(args[0]));
            }
            if (!WrkSpc.IsValid)
            {
                log.WriteError("Can't open the workspace " + args[0]);
                return 1;
            }
            WorkspaceDef.Workspace = this;
            man = new GeneralManager(this, WorkspaceDef.SystemLogbook);
            WorkspaceDef.DataManager = man;
            FileInput.WorkspaceDirectory = WrkSpc.RootPath;
            Profile = UserProfile.GetProfile(WrkSpc) ?? new UserProfile();
            ParametersManager.LoadExternalTypes(WrkSpc.TypesPath);
            man.LoadDataModels(WrkSpc.ModelsPath);
            man.LoadTools(WrkSpc.ToolsPath);
            man.LoadProject(WrkSpc.ProjectDataPath);
            foreach (ProjectHandler Prj in WrkSpc.ProjectsDataPath)
                man.LoadOneProject(Prj);
            if (!String.IsNullOrEmpty(WrkSpc.BaselineName))
            {
                NewBL = new Baseline(WrkSpc.BaselineName);
                if (NewBL.Load(WrkSpc.ProjectDataPath))
                    man.SwitchToBaseline(NewBL);
                else
                    NewBL = null;
            }
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "-action")
                    ActionName = args[i + 1];
                else if (args[i] == "-params")
                    ImportParameters(args[i + 1]);
                else if (args[i] == "-item")
                {
                    XmlNode n = man.GetNodeById(args[i + 1]);
                    if (n == null)
                    {
                        log.WriteError("No item " + args[i + 1] + " in the workspace's data");
                        return 1;
                    }
                    XmlDocument ExportDoc = new XmlDocument();
                    man.ExportItem(ExportDoc, null, n);
                    Nodes.Add(ExportDoc.DocumentElement);
                }
            }
            foreach (Tool t in man.Tools)
            {
                if (ActionName != null && t.Actions.ContainsKey(ActionName))
                {
                    RunningTool = t;
                    ActionToRun = (DataToolBox.Action)t.Actions[ActionName];
                }
            }
            if (ActionToRun == null)
            {
                log.WriteError("No action " + ActionName + " in the workspace's tools");
                return 1;
            }
            Context = new DataPacket(man, Nodes);
            man.PerformAction(ActionToRun, null, Context);
            foreach (ActionProcess p in ActionProcess.Processes)
            {
                while (p.Status == ExecutionStatus.Ready || p.Status == ExecutionStatus.Running || p.Status == ExecutionStatus.Paused)
                    { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
                if (p.Status != ExecutionStatus.Completed)
                    Status = 1;
            }
            man.SaveAll();
            if (NewBL != null)
                NewBL.Save();
            log.WriteInfo("Action " + ActionName + " ended with status " + Status);
            return Status;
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
