/*
 * Main MDI window that loads a workspace, shows its data sources as toolbar buttons and opens a
 * DBExplorer child window per source. Selections in those children are kept in UserSelection, and
 * they decide which registered action buttons and menu items are enabled. Actions run by exporting
 * each selected node into its own XML document and handing the results to the GeneralManager as a
 * DataPacket. Events from GeneralManager, ActionProcess and the baseline reach the UI thread
 * through Invoke before the undo lists, menus and status bar change. Closing first asks to save
 * changed data and to stop running processes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using LogManager;
using Parameters;
using ItemTypeHandler;
using ToolInterfaces;
using DataToolBox;
using Action = DataToolBox.Action;

namespace DataFrontEnd
{
	public partial class Form1 : Form, IWorkspace
	{
		#region Member variables and accessors
        /// <summary>
        /// Data manager for every loaded source, created in the constructor before any workspace
        /// starts. Saves, searches, exports, actions, undo and redo all go through it.
        /// </summary>
        private GeneralManager Manager;
        /// <summary>
        /// Currently open workspace definition; null until one is started, and IsLocked reports
        /// true while it is null.
        /// </summary>
        private WorkspaceDef Workspace = null;
        /// <summary>
        /// User profile; GetUserProfile replaces a null lookup with a fresh UserProfile, so later
        /// reads of ToolsConfig, RendererSettings or Logbooks have an object to use.
        /// </summary>
        private UserProfile Profile = null;
        /// <summary>
        /// Current baseline, or null; it is replaced through SetBaseline so that its
        /// BaselineChanged subscription moves along with it.
        /// </summary>
        private Baseline BL = null;
        /// <summary>
        /// Maps an action name to a string[] of item names it may run on. While the map is null,
        /// IsAccessGranted grants everything except what a read-only baseline blocks.
        /// </summary>
        private Hashtable AccessRights = null;
        /// <summary>
        /// Saved layout per toolstrip; RegisterAction, ApplyToolStripPrefs and SetToolStripLayout
        /// read it without a null check, so it must be set before any of them run.
        /// </summary>
        private ToolStripLayoutCollection ToolStripPrefs = null;
        /// <summary>
        /// Last selection reported by an explorer; import, export, Action_Click and Trigger_Click
        /// all read it.
        /// </summary>
        private ArrayList UserSelection = new ArrayList();

        /// <summary>
        /// Logbook writer created in the constructor; RequestSourceReloading uses its Confirm to
        /// ask the user before a reload.
        /// </summary>
        public ILogbookWriter Log;

        /// <summary>
        /// Keys are Act.Name for plain actions and "btnDropTrigger" plus the action name for drop
        /// triggers, which match the toolstrip item names, so SetActionsState finds the menu twin
        /// of each button by name.
        /// </summary>
        private Hashtable ActionMenuItems = null; // Hashtable to retrieve menu items and change their state corresponding to selection
        /// <summary>
        /// The key is the action group, or the owner's label or name when there is no group; a
        /// strip is created the first time a key is seen.
        /// </summary>
        private Hashtable ToolStrips = null; // Hashtable containing all toolstrips with name as key

        /// <summary>
        /// Undo names with the newest at index 0; the list sits in btnUndo's drop-down, and
        /// clicking entry n undoes n+1 operations.
        /// </summary>
        private ListBox lstUndo;
        private ListBox lstRedo;
        /// <summary>
        /// Kept as one delegate instance so SetBaseline can unsubscribe from the old baseline the
        /// same handler it subscribed.
        /// </summary>
        private Baseline.BaselineEventHandler BLEventHandler;

        // Accessors for IWorkspace
		public virtual bool IsInCommandLineMode {
			get { return false; }
		}
		public virtual bool IsLocked {
			// A missing workspace counts as locked.
			get { return (Workspace == null) ? true : Workspace.Locked; }
		}
        public virtual IBaseline Baseline {
			get { return BL; }
		}
        public virtual string WorkspaceID {
			get { return Workspace.ID; }
		}
		public virtual Image WorkspaceIcon {
			get {
                // Any failure while turning the form icon handle into an image yields null, so
                // SetBaseline can store a null icon on the baseline.
                try
                {
                    IntPtr hIcon = Icon.Handle;
                    return Image.FromHbitmap(hIcon);
                } catch(Exception ) {
                    return null;
                }
			}
		}
		public virtual IDataManager DatabaseManager {
			get { return Manager; }
		}
		public virtual Hashtable UserProfileForTools {
			get { return Profile.ToolsConfig; }
		}
		public virtual Hashtable UserProfileForRenderers {
			get { return Profile.RendererSettings; }
		}
		public virtual Hashtable UserProfileForAttributes {
			get { return Profile.AttributesSettings; }
		}
		#endregion
		#region Constructor, destructors and initialization
        public Form1(WorkspaceDef WrkSpc)
        {
            // succ stays false if any step throws. The finally block then disposes the half-built
            // form, and the exception still reaches the caller because there is no catch.
            bool succ = false;// used to dispose in the case of a constructor error
            try {
               // InitializeComponent must run first, because btnUndo and btnRedo used just below
               // are created there.
               InitializeComponent();
               WorkspaceDef.Workspace = this;
               AccessRights = null;
               ToolStrips = new Hashtable();
               ActionMenuItems = new Hashtable();
               BLEventHandler = new Baseline.BaselineEventHandler(Baseline_EventHandler);

               lstUndo = new ListBox();
               lstUndo.Click += new System.EventHandler(this.lstUndo_Click);

               // Hosting the ListBox in a ToolStripControlHost lets it appear inside the split
               // button's drop-down list.
               ToolStripControlHost lstUndoHost = new ToolStripControlHost(lstUndo);

               this.btnUndo.DropDownItems.Add(lstUndoHost);

               lstRedo = new ListBox();
               lstRedo.Click += new System.EventHandler(this.lstRedo_Click);

               ToolStripControlHost lstRedoHost = new ToolStripControlHost(lstRedo);

               this.btnRedo.DropDownItems.Add(lstRedoHost);

                // Initialize things from the workspace definition file
                if ( WrkSpc == null )
                {
                    // When no definition is passed, a WorkspaceDef is built from the application
                    // startup path; it creates the system logbook the manager below logs to.
                    WrkSpc = new WorkspaceDef(Application.StartupPath);
                }

                // Initialize Datamanager
                Manager = new GeneralManager(this, WorkspaceDef.SystemLogbook);

                // Initialize logging system
                LogbookWriter ResultsLogger = new LogbookWriter();
                ResultsLogger.Author = "MADCAT";
                Log = ResultsLogger;

                // The process progress and status handlers are attached only when StartWorkspace
                // reports success. The undo and source-change handlers below are attached either
                // way.
                if ( StartWorkspace(WrkSpc) )
                {
                    // Shows information about processes
                    ActionProcess.OnProcessProgressChanged += new ActionProcess.ProcessQueueEventHandler(this.ProcessEventsHandler);
                    // Progress and status changes share one handler, which recomputes the whole
                    // status bar from ActionProcess.Processes each time.
                    ActionProcess.OnProcessStatusChanged += new ActionProcess.ProcessQueueEventHandler(this.ProcessEventsHandler);
                }

                Manager.OperationRecorded += new GeneralManager.OperationEventHandler(this.GeneralManager_UndoEventHandler);
                // SourceChanged reports a data source changed outside the program; its handler
                // asks the user before reloading it.
                Manager.SourceChanged += new GeneralManager.SourceChangedEventHandler(this.SourceChanged_EventHandler);
                succ = true;
            } finally {
                if (!succ)
                    base.Dispose(true);
            }
        }
		
        public void ProcessEventsHandler(ActionProcess a)
        {
            try {
                // Process events may come from worker threads, so Invoke runs UpdateStatusBar on
                // the form's UI thread and waits for it to finish.
                this.Invoke(new UpdateBar(this.UpdateStatusBar));
            } catch (InvalidOperationException) { // Catch parent window's handle destruction
            }
        }
		
		public void Baseline_EventHandler(Baseline BL, BaselineEventArgs e)
		{
			// ReferenceChanged goes to BaselineReferenceChanged subscribers; every other baseline
			// event type goes to BaselineChanged subscribers.
			if ( e.Type == BaselineEventType.ChangeReference ) {
				this.raise_OnBaselineRefChanged(BL,e);
			} else {
				this.raise_OnBaselineChanged(BL,e);
			}
		}
		
        public void GeneralManager_UndoEventHandler(GeneralManager gm, UserOperation undo_op, UserOperation redo_op)
        {
            object[] Parms = new object[2] { undo_op, redo_op };
            // Invoke carries both operations to the UI thread, where UndoRedoButtonUpdate changes
            // the lists and buttons; either operation may be null.
            this.Invoke(new UndoRedoButtonUpdateHandler(UndoRedoButtonUpdate), Parms);
        }
        #endregion Constructor, destructors and initialization
        #region Methods
        public void SetFormStatus(string t)
        {
            // Each status text is also written to LogBook at Informational level, so progress
            // messages such as "Done" appear in both places.
            mainStatusLbl.Text = t;
            LogBook.Add(ErrorLevel.Info, t);
        }
		
		public void GetUserProfile()
		{
			// Falls back to a new default profile when none is found for the workspace.
			this.Profile = UserProfile.GetProfile(Workspace);
			if ( Profile == null ) {
                this.Profile = new UserProfile();
			}
		}

        /// <summary>
        /// Ends the open workspace, then loads WrkSpc: its models, tools, renderers, reports and
        /// data sources, its baseline, the action strips and menus, and a button per data source.
        /// Returns false, leaving the open workspace as it is, when WrkSpc is not a valid definition
        /// or the user cancels the question to save its changed data.
        /// </summary>
        public bool StartWorkspace(WorkspaceDef WrkSpc)
        {
            if ( WrkSpc == null || !WrkSpc.IsValid || SaveBeforeExit() ) {
                return false;
            }
            this.EndWorkspace();
            Workspace = WrkSpc;
            WorkspaceDef.Workspace = this;
            WorkspaceDef.DataManager = Manager;
            FileInput.WorkspaceDirectory = Workspace.RootPath;
            GetUserProfile();
            ToolStripPrefs = (ToolStripLayoutCollection)this.RestoreFormLayout("_MAINFORM_", this);
            if ( ToolStripPrefs == null ) {
                ToolStripPrefs = new ToolStripLayoutCollection();
            }

            this.SetFormStatus("Loading workspace " + Workspace.Name);
            ParametersManager.LoadExternalTypes(Workspace.TypesPath);
            Manager.LoadDataModels(Workspace.ModelsPath);
            Manager.LoadTools(Workspace.ToolsPath);
            Manager.LoadRenderers(Workspace.RenderersPath);
            Manager.LoadReports(Workspace.ReportsPath);
            foreach ( ProjectHandler Prj in Workspace.ProjectsDataPath ) {
                Manager.LoadOneProject(Prj);
            }
            // The workspace's own project folder, whose empty baseline name follows the workspace's
            Manager.Projects.Add(new ProjectHandler(Workspace.ProjectDataPath, ""));

            // The baseline named in the definition; one not on disk yet is created by the manager
            // in the project folder, whose data are loaded first, with a copy of them
            if ( !String.IsNullOrEmpty(Workspace.BaselineName) ) {
                Baseline NewBL = new Baseline(Workspace.BaselineName);
                if ( !NewBL.Load(Workspace.ProjectDataPath) ) {
                    Manager.LoadProject(Workspace.ProjectDataPath);
                    NewBL = new Baseline(Workspace.BaselineName);
                }
                SetBaseline(NewBL);
                ActivateBaseline();
            }
            // A baseline brings its own copy of the data: the project folder's is loaded without one
            if ( BL == null ) {
                Manager.LoadProject(Workspace.ProjectDataPath);
            }
            RegisterDefaultRenderer();

            foreach ( Tool t in Manager.Tools ) {
                foreach ( Action Act in t.Actions.Values ) {
                    if ( !Act.TriggerOnly ) {
                        RegisterAction(Act);
                    }
                }
            }
            foreach ( DataManager Dm in Manager.DataManagers ) {
                foreach ( XmlNode trigger in Dm.Model.SelectNodes("//zenrovex:TRIGGER[@EVENT='DROP']", DataManager.NamespaceManager) ) {
                    RegisterDropTrigger(Dm, trigger);
                }
                AddDataButton(toolStripDataSources, Dm);
            }
            foreach ( ToolStrip TS in ToolStrips.Values ) {
                InitializeToolStrip(TS);
                // A strip joined to the panel while still empty keeps the width of its grip
                TS.Size = TS.GetPreferredSize(Size.Empty);
            }

            if ( Workspace.WorkspaceFile != null ) {
                Startup.AddRecentWorkspace(Workspace.WorkspaceFile);
            }
            AppendRecentFiles();
            menBaselines.Visible = (BL != null);
            this.SetFormTitle();
            this.SetFormStatus("Done");
            return true;
        }

        /// <summary>
        /// Closes the explorers and removes what StartWorkspace added: action strips, Actions
        /// menu entries, data-source buttons, the baseline and the manager's contents. The
        /// profile of the workspace is saved.
        /// </summary>
        public void EndWorkspace()
        {
            foreach ( Form frm in this.MdiChildren ) {
                frm.Close();
            }
            foreach ( ToolStrip TS in ToolStrips.Values ) {
                TopToolStripPanel.Controls.Remove(TS);
                TS.Dispose();
            }
            ToolStrips.Clear();
            ToolsContextMenu.Items.Clear();
            ActionMenuItems.Clear();
            actionsToolStripMenuItem.DropDownItems.Clear();
            toolStripDataSources.Items.Clear();
            if ( BL != null ) {
                BL.BaselineChanged -= BLEventHandler;
                BL = null;
            }
            Manager.ClearAll();
            if ( Workspace != null && Profile != null ) {
                Profile.Save(Workspace);
                // The profile's logbooks end with their workspace, so a logbook's file gets its footer
                foreach ( Form Frm in this.OwnedForms ) {
                    if ( Frm.Name == "_MESSAGELOGS_" ) Frm.Close();
                }
                foreach ( LogBook lgb in Profile.Logbooks ) {
                    lgb.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps the form's bounds and window state, with any preferences of its own, in the
        /// profile under id.
        /// </summary>
        public virtual void SaveFormLayout(string id, Form frm, object userDefinedPrefs)
        {
            UserProfile.FormLayout Layout = new UserProfile.FormLayout();
            Layout.Bounds = (frm.WindowState == FormWindowState.Normal) ? frm.Bounds : frm.RestoreBounds;
            Layout.State = frm.WindowState;
            Layout.Prefs = userDefinedPrefs;
            Profile.FormLayouts[id] = Layout;
            Profile.Save(Workspace);
        }

        /// <summary>
        /// Puts the form back where SaveFormLayout left it and returns the preferences saved with
        /// it, or null when nothing was saved under id.
        /// </summary>
        public virtual object RestoreFormLayout(string id, Form frm)
        {
            UserProfile.FormLayout Layout = (UserProfile.FormLayout)Profile.FormLayouts[id];
            if ( Layout == null ) {
                return null;
            }
            frm.StartPosition = FormStartPosition.Manual;
            frm.Bounds = Layout.Bounds;
            frm.WindowState = Layout.State;
            return Layout.Prefs;
        }

        public DBExplorer CreateExplorer(DatabaseHandler DataHdl, XmlNode Item)
        {
            // Create the explorer
            DBExplorer Explorer;
            // Sources whose model activates multi-view get a DBExplorerMV, and all others get a
            // plain DBExplorer. Setting MdiParent makes the explorer a child window, and its
            // selection events feed DBExplorer_SelectionChanged. Item may be null, as
            // toolStripBtn_Click passes.
            if (DataHdl.Model.MultiViewActivated)
            {
                Explorer = new DBExplorerMV(this, DataHdl, Profile, Item);
            }
            else
            {
                Explorer = new DBExplorer(this, DataHdl, Profile, Item);
            }
            Explorer.MdiParent = this;
            Explorer.SelectionChanged += new IWorkspaceForm.SelectionEventHandler(DBExplorer_SelectionChanged);
            return Explorer;
        }
        #endregion Methods
        #region Event handlers, selection & refresh processings
        public void DBExplorer_SelectionChanged(object sender, IWorkspaceForm.SelectionEventArgs e)
		{
			// Save selection to be able to perform export or import
			UserSelection = e.Selection ?? new ArrayList();

            // Action states follow only the first selected node. For example, when three nodes of
            // different types are picked, the buttons are enabled by the type of the first. A null
            // or empty selection is still stored but leaves the button states as they were.
            ArrayList Selection = e.Selection;
            if (Selection != null && Selection.Count > 0)
            {
                SetActionsState((XmlNode)e.Selection[0]);
            }
        }
		
		public void SaveAll() 
		{
			// Project data is saved first, then the baseline file if there is one, and only then
			// DatabaseSaved is raised, so listeners see the saved state.
			this.SetFormStatus("Saving project data");
			Manager.SaveAll();

			// Save the baseline file
			if ( BL != null ) BL.Save();
			
			// Raise an event to inform everything that we saved our data
			this.raise_OnDatabaseSaved(this);
			
			this.SetFormStatus("Done");
		}
		
		public bool SaveBeforeExit()
		{
			// Returns true to cancel. Only the first source with unsaved changes triggers the
			// question, and the break makes one answer cover all sources. For example, with three
			// sources where the second and third changed, there is a single prompt: Yes saves all
			// through SaveAll, No returns false, Cancel returns true.
			foreach ( DatabaseHandler DataHdl in Manager.Databases ) {
				DataSource DataSrc = DataHdl.SourceHandler;
				if ( DataSrc != null && DataSrc.DataChanged ) {
                    DialogResult rep = MessageBox.Show("Do you want to save your changes ?", "Save before closing ?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (rep == DialogResult.Yes)
                    {
                        SaveAll();
                    }
                    else if (rep == DialogResult.Cancel)
                    {
                        return true;
                    }
                    break;
                }
			}
			return false;
		}
		
		public bool StopProcessesBeforeExit()
		{
			bool ProcessRunning = false;
			// Scans ActionProcess.Processes for any running process. The prompt appears only when
			// one is found, it defaults to Cancel (Button2), and only Cancel makes the method
			// return true.
			foreach ( ActionProcess Proc in ActionProcess.Processes ) {
				if ( Proc.Status == ExecutionStatus.Running ) {
					ProcessRunning = true;
					break;
				}
			}
			if ( ProcessRunning && MessageBox.Show("There are still running processes. Do you want to stop them ?", "Stop processes before closing ?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
			{
                return true;
			}
            return false;
		}
        #endregion Event handlers, selection & refresh processings
        #region IWorkspace implementation
        /// <summary>
        /// Private backing events. The public event accessors below add and remove handlers on
        /// them, and the raise_ methods fire them.
        /// </summary>
        private event IWorkspace.BaselineEventHandler OnBaselineChanged;
        private event IWorkspace.BaselineEventHandler OnBaselineRefChanged;
        private event IWorkspace.AccessRightsEventHandler OnAccessRightsChanged;
        private event IWorkspace.DatabaseEventHandler OnDatabaseSaved;
        private event IWorkspace.ProjectReloadedEventHandler OnProjectReloaded;

        public virtual event IWorkspace.BaselineEventHandler BaselineChanged
        {
            add { OnBaselineChanged += value; }
            remove { OnBaselineChanged -= value; }
        }
        public virtual event IWorkspace.BaselineEventHandler BaselineReferenceChanged
        {
            add { OnBaselineRefChanged += value; }
            remove { OnBaselineRefChanged -= value; }
        }
        public virtual event IWorkspace.AccessRightsEventHandler AccessRightsChanged
        {
            add { OnAccessRightsChanged += value; }
            remove { OnAccessRightsChanged -= value; }
        }
        public virtual event IWorkspace.DatabaseEventHandler DatabaseSaved
        {
            add { OnDatabaseSaved += value; }
            remove { OnDatabaseSaved -= value; }
        }
        public virtual event IWorkspace.ProjectReloadedEventHandler ProjectReloaded
        {
            add { OnProjectReloaded += value; }
            remove { OnProjectReloaded -= value; }
        }

        protected void raise_OnBaselineChanged(object sender, BaselineEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list, even if a handler unsubscribes between the two.
            IWorkspace.BaselineEventHandler handler = OnBaselineChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        protected void raise_OnBaselineRefChanged(object sender, BaselineEventArgs e)
        {
            IWorkspace.BaselineEventHandler handler = OnBaselineRefChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        protected void raise_OnAccessRightsChanged()
        {
            IWorkspace.AccessRightsEventHandler handler = OnAccessRightsChanged;
            if (handler != null)
            {
                handler();
            }
        }
        protected void raise_OnDatabaseSaved(object sender)
        {
            IWorkspace.DatabaseEventHandler handler = OnDatabaseSaved;
            if (handler != null)
            {
                handler(sender);
            }
        }
        protected void raise_OnProjectReloaded(IDataManager manager, IDataSource source)
        {
            IWorkspace.ProjectReloadedEventHandler handler = OnProjectReloaded;
            if (handler != null)
            {
                handler(manager, source);
            }
        }

        /// <summary>
        /// The designer puts nine fixed entries (indices 0 to 8) in the File menu, so recent
        /// entries start at index 9. The loop removes items from the end and stops once it has
        /// removed the RecentFileSeparator. For example, with 9 fixed items, a separator and 3
        /// files, Count is 13 and indices 12 down to 9 are removed.
        /// </summary>
        public void AppendRecentFiles()
        {
            // Remove old files
            for (uint i = (uint)(menFile.DropDownItems.Count - 1); i >= 9; i--)
            {
                if (menFile.DropDownItems[(int)i].Name == "RecentFileSeparator")
                {
                    menFile.DropDownItems.RemoveAt((int)i);
                    break;
                }
                else
                {
                    menFile.DropDownItems.RemoveAt((int)i);
                }
            }
            // The switch-workspace drop-down is rebuilt from scratch, unlike the File menu, which
            // keeps its fixed items.
            btnSwitchWorkspace.DropDownItems.Clear();

            // Add latest files known to startup
            if (Startup.RecentWorkspaces != null)
            {
                // The flag starts true and is cleared once the separator is added. The separator
                // therefore goes in only once, before the first listed file, and not at all when
                // every recent entry equals the current workspace file.
                bool SeparatorToAdd = true;
                foreach (String f in Startup.RecentWorkspaces.ToArray())
                {
                    // The current workspace file is left out of both the File menu and the switch
                    // button's list.
                    if (f != Workspace.WorkspaceFile)
                    {
                        //Manage the separator
                        if (SeparatorToAdd)
                        {
                            System.Windows.Forms.ToolStripSeparator Separator = new System.Windows.Forms.ToolStripSeparator();
                            Separator.Name = "RecentFileSeparator";
                            menFile.DropDownItems.Add(Separator);
                            SeparatorToAdd = false;
                        }
                        //Workspace menu
                        System.Windows.Forms.ToolStripMenuItem itm = new System.Windows.Forms.ToolStripMenuItem(f);
                        // The menu text is the workspace file path itself, and openRecentFile
                        // reads it back from the item text.
                        itm.Click += new System.EventHandler(this.openRecentFile);
                        this.menFile.DropDownItems.Add(itm);

                        //Button on the main form
                        this.btnSwitchWorkspace.DropDownItems.Add(f).Click += new System.EventHandler(this.openRecentFile);
                    }
                }
            }
        }
        public virtual string GetItemSource(XmlNode Item)
        {
            // Asks the manager which DataManager owns the item, and returns a fixed text when none
            // does; GetItemTypeDescription below follows the same pattern.
            DataManager Src = Manager.GetItemSource(Item);
            if ( Src != null ) {
                return Src.Name;
            } else {
                return "Unknown source";
            }
        }
        public virtual string GetItemTypeDescription(XmlNode Item)
        {
            DataManager Src = Manager.GetItemSource(Item);
            if ( Src != null ) {
                return Src.GetNodeTypeDescription(Item);
            } else {
                return "Unknown type";
            }
        }
        public virtual bool IsAccessGranted(string act)
        {
            // "*" asks whether the action is allowed on any item type at all.
            return IsAccessGranted(act, "*");
        }
        public virtual bool IsAccessGranted(string act, string ItemName)
        {
            // A read-only baseline blocks every action whose toolstrip item carries no Action tag
            // marked ReadOnly, including names found on no strip. The break only leaves the inner
            // loop, so when several strips hold an item of that name, the last one decides.
            if ( BL != null ) {
                Action BLAction = null;
                foreach ( ToolStrip TS in ToolStrips.Values ) {
                    foreach ( ToolStripItem itm in TS.Items ) {
                        if ( itm.Name == act ) {
                            BLAction = (Action)itm.Tag;
                            break;
                        }
                    }
                }
                if ( BL.State == BaselineState.Closed && (BLAction == null || !BLAction.ReadOnly) ) {
                    return false;
                }
            }
            // Example: with AccessRights["EDIT"] = {"REQ"}, ("EDIT","REQ") is true,
            // ("EDIT","TEST") is false, and ("EDIT","*") is true because the list is not empty. An
            // action with no entry at all is refused, and a "*" inside the list grants every item
            // name.
            if (AccessRights != null)
            {
                if (AccessRights[act] != null)
                {
                    string[] AllowedItemTypes = (string[])AccessRights[act];
                    if (ItemName == "*")
                    {
                        return (AllowedItemTypes.Length > 0);
                    }
                    else if (Array.IndexOf(AllowedItemTypes, ItemName) >= 0)
                    {
                        return true;
                    }
                    else if (Array.IndexOf(AllowedItemTypes, "*") >= 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        public virtual void SetActionsState(XmlNode n)
        {
            DataManager Src = Manager.GetItemSource(n);
            if (Src != null)
            {
                // Running through all toolstrips' items
                foreach ( ToolStrip TS in ToolStrips.Values ) {
                    // UpdateActionToolStrip first resets each strip's items for the node's type.
                    // The access check below can then only narrow that result.
                    UpdateActionToolStrip(n, TS);
                    foreach ( ToolStripItem itm in TS.Items ) {
                        // Items keep the state UpdateActionToolStrip just gave them, and they are
                        // switched off when access is refused. For example, an enabled item whose
                        // access is refused gives 1 & 0 = 0, so it becomes disabled. The matching
                        // Actions menu entry copies the result.
                        uint ItmEnabled = (uint)(this.IsAccessGranted(itm.Name, n.Name) ? 1 : 0);
                        itm.Enabled = ( (itm.Enabled ? 1 : 0) & ItmEnabled ) != 0;
                        ToolStripItem MenuEntry = (ToolStripItem)ActionMenuItems[itm.Name];
                        if (MenuEntry != null) {
                            MenuEntry.Enabled = itm.Enabled;
                        }
                    }
                }
            }
        }
        public virtual DialogResult RunActionWizard(string Title, ArrayList Parameters)
        {
            // Returns Cancel without showing a dialog when the title or the parameter list is
            // null.
            DialogResult rep = DialogResult.Cancel;
            if (Title != null && Parameters != null)
            {
                ActionWizard Wizard = new ActionWizard(Title, Parameters);
                rep = Wizard.ShowDialog();
            }
            return rep;
        }
        public virtual void AppendActions(ToolStripItemCollection MenuItems, EventHandler Hdl)
        {
            // Only enabled items are copied. Each toolstrip adds a separator before its first
            // enabled item, and strips with no enabled item add nothing.
            foreach ( ToolStrip TS in ToolStrips.Values ) {
                bool Draw_Separator = false;
                foreach ( ToolStripItem itm in TS.Items ) {
                    if ( itm.Enabled ) {
                        if (!Draw_Separator) {
                            MenuItems.Add(new ToolStripSeparator());
                            Draw_Separator = true;
                        }
                        ToolStripMenuItem NewMenuEntry = new ToolStripMenuItem(itm.Text, itm.Image);
                        // Drop-trigger items get a submenu of targets, built now through
                        // FillDropDownItem, whose entries call Trigger_Click. Other items call the
                        // supplied handler and carry the original toolstrip item as Tag. The
                        // 14-character prefix test matches the names given in RegisterDropTrigger.
                        if (itm.Name.Length > 14 && itm.Name.Substring(0, 14) == "btnDropTrigger") {
                          ToolStripDropDownItem TStrigger = (ToolStripDropDownItem)itm;
                          FillDropDownItem(TStrigger);
                          foreach (ToolStripItem dropInfo in TStrigger.DropDownItems) {
                            ToolStripItem subitm = NewMenuEntry.DropDownItems.Add(dropInfo.Text);
                            subitm.Tag = dropInfo.Tag;
                            subitm.Click += new EventHandler(this.Trigger_Click);
                          }
                        }else{
                            NewMenuEntry.Click += Hdl;
                            NewMenuEntry.Tag = itm;
                        }
                        NewMenuEntry.Name = itm.Name;
                        MenuItems.Add(NewMenuEntry);
                    }
                }
            }
        }
        public virtual void SaveFormLayout(string id, Form frm)
        {
            this.SaveFormLayout(id, frm, null);
        }
        public virtual void RefreshAll()
        {
            // The foreach casts every MDI child to DBExplorer, so every child window must be one.
            // RefreshItems runs through the explorer's own Invoke.
            foreach (DBExplorer Explorer in this.MdiChildren)
            {
                Explorer.Invoke(new DBExplorer.RefreshHandler(Explorer.RefreshItems));
            }
        }
        public virtual DataPacket PerformSearch(XmlNode root, string XQuery) {
            ArrayList Rslt = this.Manager.PerformSearch(root, XQuery);
            // Returns null rather than an empty packet when the search finds nothing.
            if ( Rslt != null && Rslt.Count > 0 ) {
                return new DataPacket(Manager, Rslt, BL);
            }
            return null;
        }
        public virtual void ShowItem(XmlNode Item)
        {
            // Items are matched through their ID attribute against the manager's own nodes. A node
            // without ID, an unknown ID or a node with no database opens nothing, and each
            // successful call opens a new explorer.
            if ( Item.Attributes["ID"] != null ) {
                XmlNode myItem = this.Manager.GetNodeById(Item.Attributes["ID"].Value);
                if ( myItem != null ) {
                    DatabaseHandler Database = this.Manager.GetDatabase(myItem);
                    if ( Database != null ) {
                        DBExplorer Explorer = this.CreateExplorer(Database, myItem);
                        Explorer.Show();
                    }
                }
            }
        }
        public virtual void SetFormTitle() {
             this.SetFormTitle(null);
        }
        public virtual void SetFormTitle(string AdditionalInfo) {
            // Example: workspace "Prj", baseline "B1" and extra text "(2 running : 40%)" give "Prj
            // [B1] (2 running : 40%)". Without extra text the baseline form ends in a space, "Prj
            // [B1] ". Nothing changes while no workspace is open.
            if (Workspace != null) {
                if (AdditionalInfo != null) {
                    if (BL != null) {
                        this.Text = Workspace.Name + " [" + BL.Name + "] " + AdditionalInfo;
                    } else {
                        this.Text = Workspace.Name + " " + AdditionalInfo;
                    }
                } else {
                    if ( BL != null )   {
                        this.Text = Workspace.Name + " [" + BL.Name + "] ";
                    } else {
                        this.Text = Workspace.Name;
                    }
                }
            }
        }
        public virtual void InitializeToolStrip(ToolStrip ts) {
            // Each of the five entries carries the strip in its Tag, so the shared
            // Set_ToolStrips_* handlers know which strip to restyle. The saved or newly created
            // layout is applied at the end.
            ContextMenuStrip myPrefsMenu = new ContextMenuStrip();

            ToolStripItem TS_text_only = myPrefsMenu.Items.Add("Text only");
            TS_text_only.Tag = ts;
            TS_text_only.Click += new EventHandler(this.Set_ToolStrips_TextOnly);

            ToolStripItem TS_icon_only = myPrefsMenu.Items.Add("Icon only");
            TS_icon_only.Tag = ts;
            TS_icon_only.Click += new EventHandler(this.Set_ToolStrips_IconOnly);

            ToolStripItem TS_text_icon = myPrefsMenu.Items.Add("Icons and text");
            TS_text_icon.Tag = ts;
            TS_text_icon.Click += new EventHandler(this.Set_ToolStrips_TextIcon);

            ToolStripItem TS_image_text = myPrefsMenu.Items.Add("Icons above text");
            TS_image_text.Tag = ts;
            TS_image_text.Click += new EventHandler(this.Set_ToolStrips_ImageAboveText);

            ToolStripItem TS_big = myPrefsMenu.Items.Add("Big icons");
            TS_big.Tag = ts;
            TS_big.Click += new EventHandler(this.Set_ToolStrips_BigIcons);

            ts.ContextMenuStrip = myPrefsMenu;
            this.ApplyToolStripPrefs(ts);
        }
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
            // Builds a definition from the given path and starts it; the bool result of
            // StartWorkspace is not used here.
            WorkspaceDef WrkSpc = new WorkspaceDef(WorkspacePath);
            this.StartWorkspace(WrkSpc);
        }
        #endregion IWorkspace implementation
        #region Private methods
        private void SetBaseline(Baseline NewBL)
        {
            // Passing the baseline that is already current does nothing, so the handler is never
            // attached twice to the same baseline.
            if ( BL != NewBL ) {
                // Remove event handler if necessary
                if ( BL != null ) BL.BaselineChanged -= BLEventHandler;

                BL = NewBL;
                BL.Icon = WorkspaceIcon;

                // Handler baseline state changing
                BL.BaselineChanged += BLEventHandler;
            }
        }
        private void ActivateBaseline()
        {
            // A true result from SaveBeforeExit means the user cancelled, and then nothing
            // switches. Otherwise all child windows are closed before the manager moves to BL.
            if ( !SaveBeforeExit() )
            {
                // Close previously opened forms
                foreach ( Form frm in this.MdiChildren ) {
                    frm.Close();
                }
                this.SetFormTitle();

                // Switches the manager to the current BL, which must already be set through
                // SetBaseline; the baseline menus below are then rebuilt for it.
                Manager.SwitchToBaseline(BL);
                SetFormStatus("Initialize menus for baseline " + BL.Name);

                menShowBLEvol.Visible = false;
                if ( BL.HasParent() ) {
                    menShowBLEvol.DropDownItems.Clear();
                    BL.FillToolStripMenuWithParents(menShowBLEvol.DropDownItems);
                    if ( menShowBLEvol.DropDownItems.Count >= 0 ) {
                        menShowBLEvol.Visible = true;
                    }
                }

                // A read-only baseline can only serve as the start of a new one, so Close is
                // hidden and Start is shown; an editable baseline gets the reverse.
                // AccessRightsChanged is raised at the end, after the new state is in place.
                if ( BL.State == BaselineState.Closed ) {
                    menCloseBL.Visible = false;
                    menStartBL.Visible = true;
                    menStartBL.Text = "Start a new baseline from " + BL.Name;
                    menEditBL.Text = "View baseline properties...";
                } else {
                    menCloseBL.Visible = true;
                    menStartBL.Visible = false;
                    menEditBL.Text = "Edit baseline properties...";
                }
                this.raise_OnAccessRightsChanged();
            }
        }

        private ToolStripMenuItem GetActionGroupMenu(ToolStripMenuItem men, int level, string[] GroupPath)
        {
            // The first loop descends through submenus that already exist, and the second creates
            // the rest. For example, the group "Export/CSV", when Actions already holds "Export",
            // descends into it and creates only "CSV". Names serve as keys, so the same path
            // always lands in the same submenu.
            while ( level < GroupPath.Length )
            {
                if (!men.DropDownItems.ContainsKey(GroupPath[level]))
                {
                    break;
                }
                men = (ToolStripMenuItem)men.DropDownItems[GroupPath[level]];
                level++;
            }
            while ( level < GroupPath.Length )
            {
                ToolStripMenuItem Itm = new ToolStripMenuItem(GroupPath[level]);
                Itm.Name = GroupPath[level];
                men.DropDownItems.Add(Itm);
                men = Itm;
                level++;
            }
            return men;
        }

        private void TSDataSources_ContextMenu(object sender, EventArgs e)
        {
            // Ask the new file path
            Parameters.DirectoryInput AskProject = new Parameters.DirectoryInput();
            AskProject.Name = "New Source";
            AskProject.Description = "Select a new source of data";
            // Only an OK answer proceeds. The local BL shadows the field: it is whatever
            // SelectBaselineFile finds for the chosen folder, and its name, or an empty name, goes
            // to the ProjectHandler.
            if ( WorkspaceDef.SystemLogger.Query("Select a new source of data for your workspace", AskProject) == DialogResult.OK) {
                // Try to load the new project
                Baseline BL = DataToolBox.Baseline.SelectBaselineFile(AskProject.Value);
                string BLName;
                if ( BL != null ) {
                    BLName = BL.Name;
                } else {
                    BLName = "";
                }
                ProjectHandler myProject = new ProjectHandler(AskProject.Value, BLName);
                ArrayList NewProjects = this.Manager.LoadOneProject(myProject);
                // On success, each new database gets a button and the project path is saved into
                // the workspace file. A null result shows an error and changes nothing.
                if ( NewProjects != null) {
                    // Add result as new buttons on the toolstrip
                    foreach (DatabaseHandler DB_hdl in NewProjects) {
                        this.AddDataButton(toolStripDataSources, DB_hdl);
                    }
                    Workspace.ProjectsDataPath.Add(myProject);
                    Workspace.SaveWorkspaceFile();
                } else {
                    WorkspaceDef.SystemLogger.ShowError("Can't load the selected source. Check the logbook messages produced by " + "MADCAT");
                }
            }
        }
        private void TSRemoveDataSources_ContextMenu(object sender, EventArgs e)
		{
            RemoveProjectPathsForm Frm = new RemoveProjectPathsForm();
            if ( Frm.ShowDialog() == DialogResult.OK ) {
                foreach ( ProjectHandler Prj in Frm.ProjectsToRemove ) {
                    Workspace.ProjectsDataPath.Remove(Prj);
                }
                // The workspace file is saved and the workspace restarted, so the removed sources
                // disappear from the form.
                Workspace.SaveWorkspaceFile();
                this.StartWorkspace(Workspace);
            }
		}
        private void RegisterAction(Action Act)
        {
            String ToolStripId;
            // An action without a group goes on a toolstrip named after its owner's label. A group
            // such as "A/B" names the toolstrip after the whole string, while the Actions menu
            // nests it as A then B.
            if (String.IsNullOrEmpty(Act.Group))
            { 
               ToolStripId = Act.Owner.Label;
            } else {
                ToolStripId = Act.Group;
            }
            // Register action to a ToolStrip
            ToolStrip TS;
            // Strips are created on first use and docked in TopToolStripPanel. Each is listed in
            // ToolsContextMenu as a checkable entry tagged with the strip, for
            // ToolsContextMenu_ItemClicked.
            if (ToolStrips.ContainsKey(ToolStripId)) {
                // Use existing ToolStrip
                TS = (ToolStrip)ToolStrips[ToolStripId];
            } else {
                // create a new ToolStrip
                TS = new ToolStrip();
                TS.Name = ToolStripId;
                ToolStrips.Add(ToolStripId, TS);
                // Add it to the parent form
                TopToolStripPanel.Controls.Add(TS);

                // Add a menu for this toolstrip in the context menu
                ToolStripMenuItem ToolstripMenuItem = new ToolStripMenuItem(ToolStripId);
                ToolstripMenuItem.CheckOnClick = true;
                // When no layout was saved, the strip is shown and its entry checked; otherwise
                // the entry's check follows the saved visibility.
                ToolStripLayout Layout = ToolStripPrefs.GetLayout(TS);
                if (Layout == null) {
                    ToolstripMenuItem.Checked = true;
                    TS.Visible = true;
                } else {
                    ToolstripMenuItem.Checked = Layout.Visible;
                }
                ToolstripMenuItem.Tag = TS;
                ToolsContextMenu.Items.Add(ToolstripMenuItem);
            }
            // Add action to the tools strip
            ToolStripButton btn = new ToolStripButton(Act.Description, Act.Icon);
            btn.Name = Act.Name;
            btn.Click += new System.EventHandler(Action_Click);
            // Buttons and menu items start disabled, and SetActionsState enables them once a
            // selection arrives. Both carry the Action as Tag for Action_Click.
            btn.Enabled = false;
            btn.Tag = Act;
            TS.Items.Add(btn);

            // Create menu item
            ToolStripMenuItem men = new ToolStripMenuItem(Act.Description, Act.Icon);
            men.Name = Act.Name;
            men.Tag = Act;
            men.Click += new EventHandler(Action_Click);
            men.Enabled = false;
            ToolStripMenuItem MenuGroup;
            if ( String.IsNullOrEmpty(Act.Group) ) {               
                MenuGroup = this.actionsToolStripMenuItem;
            } else {
                char[] separator = {'/'};
                MenuGroup = GetActionGroupMenu(this.actionsToolStripMenuItem, 0, Act.Group.Split(separator));
            }
            MenuGroup.DropDownItems.Add(men);
            // Hashtable.Add throws ArgumentException when two actions share a name.
            ActionMenuItems.Add(Act.Name, men);
        }
        private void RegisterDropTrigger(DataManager Dm, XmlNode trigger) {
          Action act = null;
          foreach ( Tool tool in this.Manager.Tools ) {
              // The first tool whose Actions contain the trigger's ACTION attribute supplies the
              // action; if no tool has it, the trigger is skipped without a message.
              if ( tool.Actions.ContainsKey(DataSource.GetAttrValue(trigger, "ACTION")) ) {
                act = (Action)tool.Actions[DataSource.GetAttrValue(trigger, "ACTION")];
                break;
              }
          }

          if (act != null) {
                String ActionDesc = DataSource.GetAttrValue(trigger, "DESC");
                DropTriggerInfo TriggerInfo;
                try
                {
                    // If building the DropTriggerInfo throws, the message is logged and no button
                    // or menu item is made.
                    TriggerInfo = new DropTriggerInfo(Dm, trigger, act);
                }
                catch (Exception e)
                {
                    WorkspaceDef.SystemLogger.WriteError(e.Message);
                    return;
                }
                String ToolStripId;
                if (String.IsNullOrEmpty(act.Group))
                {
                    // Here the fallback strip name is the owner's Name, and a newly created strip
                    // is always shown and checked, without consulting ToolStripPrefs.
                    ToolStripId = act.Owner.Name;
                }
                else
                {
                    ToolStripId = act.Group;
                }

                // Register action to a ToolStrip
                ToolStrip TS;
                if (ToolStrips.ContainsKey(ToolStripId))
                {
                    // Use existing ToolStrip
                    TS = (ToolStrip)ToolStrips[ToolStripId];
                }
                else
                {
                    // create a new ToolStrip
                    TS = new ToolStrip();
                    TS.Name = ToolStripId;
                    ToolStrips.Add(ToolStripId, TS);
                    // Add it to the parent form
                    TopToolStripPanel.Controls.Add(TS);

                    // Add a menu for this toolstrip in the context menu
                    ToolStripMenuItem ToolstripMenuItem = new ToolStripMenuItem(ToolStripId);
                    ToolstripMenuItem.CheckOnClick = true;
                    ToolstripMenuItem.Checked = true;
                    ToolstripMenuItem.Tag = TS;
                    ToolsContextMenu.Items.Add(ToolstripMenuItem);
                }
                // Add action to the tools strip
                ToolStripDropDownButton btn = new ToolStripDropDownButton(ActionDesc, act.Icon);
                // The drop-down is refilled every time it opens, so the target list reflects the
                // data at that moment.
                btn.DropDownOpening += new System.EventHandler(this.DropTrigger_SelectTarget);
                // The "btnDropTrigger" prefix marks these items for UpdateActionToolStrip and
                // AppendActions. The menu item keeps the bare action name but is stored in
                // ActionMenuItems under the prefixed key.
                btn.Name = "btnDropTrigger" + act.Name;
                btn.Enabled = false;
                // The button and its menu item share one DropTriggerInfo as Tag, which
                // FillDropDownItem reads to list the targets.
                btn.Tag = TriggerInfo;
                TS.Items.Add(btn);

                // Create menu item
                ToolStripMenuItem men = new ToolStripMenuItem(ActionDesc, act.Icon);
                men.Name = act.Name;
                men.Tag = btn.Tag;
                men.DropDownOpening += new System.EventHandler(this.DropTrigger_SelectTarget);
                men.Enabled = false;
                ToolStripMenuItem MenuGroup;
                if (String.IsNullOrEmpty(act.Group))
                {
                    MenuGroup = this.actionsToolStripMenuItem;
                }
                else
                {
                    char[] separator = { '/' };
                    MenuGroup = GetActionGroupMenu(this.actionsToolStripMenuItem, 0, act.Group.Split(separator));
                }
                MenuGroup.DropDownItems.Add(men);
                ActionMenuItems.Add(btn.Name, men);
            }
        }

        private bool IsFormShown(string FormName) {
            // Forms shown with Show(this) become owned forms, so this lookup keeps a single window
            // per fixed name such as "_SEARCHFORM_".
            foreach (Form Frm in this.OwnedForms) {
                if ( Frm.Name == FormName ) {
                    return true;
                }
            }
            return false;
        }

        private void ApplyToolStripPrefs(ToolStrip ts) {
            // Creates and stores a layout the first time a strip is seen. Every strip passed
            // through InitializeToolStrip then has the layout that SetToolStripLayout reads
            // without a null check.
            ToolStripLayout Layout = ToolStripPrefs.GetLayout(ts);
            if ( Layout == null ) {
                Layout = ToolStripPrefs.AddLayout(ts);
            }
            Layout.ApplyLayout(ts);
        }
        private void SetToolStripLayout(ToolStrip ts, ToolStripStyle s) {
            ToolStripLayout Layout = ToolStripPrefs.GetLayout(ts);
            // The style is stored in the layout and applied to the strip at once.
            Layout.Style = s;
            Layout.ApplyLayout(ts);
        }

        private void Set_ToolStrips_BigIcons(object sender, EventArgs e)
        {
            ToolStrip ts = (ToolStrip)((ToolStripMenuItem)sender).Tag;
            this.SetToolStripLayout(ts, ToolStripStyle.BigIcon);
        }
        private void Set_ToolStrips_ImageAboveText(object sender, EventArgs e)
        {
            ToolStrip ts = (ToolStrip)((ToolStripMenuItem)sender).Tag;
            this.SetToolStripLayout(ts, ToolStripStyle.IconAboveText);
        }
        private void Set_ToolStrips_TextOnly(object sender, EventArgs e)
        {
            ToolStrip ts = (ToolStrip)((ToolStripMenuItem)sender).Tag;
            this.SetToolStripLayout(ts, ToolStripStyle.TextOnly);
        }
        private void Set_ToolStrips_IconOnly(object sender, EventArgs e)
        {
            ToolStrip ts = (ToolStrip)((ToolStripMenuItem)sender).Tag;
            this.SetToolStripLayout(ts, ToolStripStyle.IconOnly);
        }
        private void Set_ToolStrips_TextIcon(object sender, EventArgs e)
        {
            ToolStrip ts = (ToolStrip)((ToolStripMenuItem)sender).Tag;
            this.SetToolStripLayout(ts, ToolStripStyle.IconAndText);
        }
        private void AddDataButton(ToolStrip ts, DatabaseHandler DB_hdl) 
        {
            string lbl;
            if (ts != null)
            {
                Image img = ((DataManager)DB_hdl.Manager).Icon;
                DataSource ds = (DataSource)DB_hdl.Source;
                lbl = ds.Name;
                ToolStripButton btn;
                // Data sources whose manager has no icon show text only. The tooltip is the source
                // file name, and the Tag is the DatabaseHandler that toolStripBtn_Click opens.
                if (img == null)
                {
                    btn = new ToolStripButton(lbl);
                    btn.DisplayStyle = ToolStripItemDisplayStyle.Text;
                }
                else
                {
                    btn = new ToolStripButton(lbl, img);
                    btn.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                }
                btn.Click += new System.EventHandler(this.toolStripBtn_Click);
                btn.Tag = DB_hdl;
                btn.ToolTipText = ds.FileName;
                ts.Items.Add(btn);
            }
        }
        private void AddDataButton(ToolStrip ts, DataManager Dm)
        {
            if ( ts != null ) {
                // Wraps each database of the manager in a new DatabaseHandler and adds one button
                // per database.
                foreach (DataSource ds in Dm.Databases)
                {
                    this.AddDataButton(ts, new DatabaseHandler(Dm, ds));
                }
            }
        }

        private void UpdateActionToolStrip(XmlNode Node, ToolStrip ts) {
            // Every item is reset first: a drop trigger is enabled only when its source NODENAME
            // and manager match the node, and all other items are disabled. Then each ACTION child
            // with a NAME in the node's model node re-enables the item of that name. For example,
            // a model listing ACTION NAME="X" enables only X among the plain items.
            string ManagerName = DataManager.GetItemManagerName(Node.Attributes["ID"].Value);
            foreach (ToolStripItem itm in ts.Items) {
                if (itm.Name.Length > 14 && itm.Name.Substring(0, 14) == "btnDropTrigger") {
                    DropTriggerInfo dti = (DropTriggerInfo)itm.Tag;
                    itm.Enabled = ((dti.Source.Attributes["NODENAME"].Value == Node.Name) && (dti.SourceManager.Name == ManagerName));
                } else {
                    itm.Enabled = false;
                }
            }
            // The result of GetItemSource is used directly; SetActionsState calls this only after
            // finding a source for the node.
            XmlNode TypeNode = Manager.GetItemSource(Node).GetModelNode(Node);
            if ( TypeNode != null ) {
                foreach ( XmlNode ItmNode in TypeNode.ChildNodes ) {
                    if ( ItmNode.Name == "ACTION" && ItmNode.Attributes["NAME"] != null ) {
                        // Items are looked up by name, so an ACTION whose NAME matches no item on
                        // this strip is skipped.
                        ToolStripItem srcItm = ts.Items[ItmNode.Attributes["NAME"].Value];
                        if ( srcItm != null ) {
                            srcItm.Enabled = true;
                        }
                    }
                }
            }
        }
        #endregion Private methods
        #region Event handlers
        private void toolStripBtn_Click(object sender, EventArgs e)
        {
            DatabaseHandler DataHdl = (DatabaseHandler)((ToolStripItem)sender).Tag;
            // Create the explorer.
            if ( DataHdl != null ) {
                // Each click opens a new explorer on the whole source, since no starting item is
                // given.
                DBExplorer Explorer = CreateExplorer(DataHdl, null);
                if (DataHdl.Model.MultiViewActivated) {
                   ((DBExplorerMV)Explorer).Show();
                } else {
                    Explorer.Show();
                }
            }
        }
        private void menFile_Click(object sender, EventArgs e)
        {
            // Import and Export are enabled only while something is selected, and this is
            // re-evaluated each time the File menu is clicked.
            menImport.Enabled = (UserSelection != null && UserSelection.Count > 0);
            menExport.Enabled = (UserSelection != null && UserSelection.Count > 0);
        }
        private void menQuit_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Exit();
        }
        private void menImport_Click(object sender, EventArgs e)
        {
            // A throwaway Tool and Action are built on each click. The selection is exported node
            // by node, each node into its own document, and nodes that export nothing are dropped;
            // when none are left, no action runs.
            ArrayList XmlElements = new ArrayList();
            Tool ImpTool = new Tool("ImportExportTool");
            ImpTool.Name = "IMPORT_TOOL";
            ImpTool.ContentDescription = "Tool used to import XML data from the file system to your application";
            ImpTool.Label = "Import tool";
            ImpTool.Icon = this.menImport.Image;
            Action Importer = new Action(ImpTool);
            Importer.CanRunBackground = true;
            Importer.IsCancelable = true;
            Importer.Description = "Import XML data";
            Importer.IsReentrant = false;
            Importer.IsSuspensible = false;
            Importer.IsPermanent = false;
            Importer.ShowProgressWindow = true;
            Importer.Name = "IMPORT";
            Importer.Icon = this.menImport.Image;

            ImpTool.AddAction(Importer);

            foreach (XmlNode Node in UserSelection)
            {
                XmlDocument ImportDoc = new XmlDocument();
                Manager.ExportItem(ImportDoc, null, Node);
                if (ImportDoc.DocumentElement != null)
                {
                    XmlElements.Add(ImportDoc.DocumentElement);
                }
            }
            if (XmlElements.Count > 0)
            {
                DataPacket OneDataNode = new DataPacket(Manager, XmlElements);
                // PerformAction gets no parameters, only the packet of exported elements.
                Manager.PerformAction(Importer, null, OneDataNode);
            }
        }
        private void menExport_Click(object sender, EventArgs e)
        {
            ArrayList XmlElements = new ArrayList();
            Tool ExpTool = new Tool("ImportExportTool");
            ExpTool.Name = "EXPORT_TOOL";
            ExpTool.ContentDescription = "Tool used to export XML data from your application to the file system";
            ExpTool.Label = "Export tool";
            ExpTool.Icon = this.menExport.Image;

            Action Exporter = new Action(ExpTool);
            Exporter.CanRunBackground = true;
            Exporter.IsCancelable = true;
            Exporter.Description = "Export XML data";
            Exporter.IsReentrant = false;
            Exporter.IsSuspensible = false;
            Exporter.IsPermanent = false;
            Exporter.MultiSelectAllowed = true;
            // Unlike the import action, this one is flagged ReadOnly and MultiSelectAllowed; the
            // selection is gathered the same way.
            Exporter.ReadOnly = true;
            Exporter.ShowProgressWindow = true;
            Exporter.Name = "EXPORT";
            Exporter.Icon = this.menExport.Image;

            ExpTool.AddAction(Exporter);

            foreach (XmlNode Node in UserSelection)
            {
                XmlDocument ExportDoc = new XmlDocument();
                Manager.ExportItem(ExportDoc, null, Node);
                if (ExportDoc.DocumentElement != null)
                {
                    XmlElements.Add(ExportDoc.DocumentElement);
                }
            }
            if (XmlElements.Count > 0)
            {
                DataPacket OneDataNode = new DataPacket(Manager, XmlElements);
                Manager.PerformAction(Exporter, null, OneDataNode);
            }
        }
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataFrontEnd.AboutBox TheBox = new DataFrontEnd.AboutBox();
            TheBox.SetWorkspace(this.Workspace);
            TheBox.ShowDialog();
        }
        private void tileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileHorizontal);
        }
        private void tileVerticalyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileVertical);
        }
        private void cascadeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.Cascade);
        }
        private void minimizeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (Form ex in this.MdiChildren)
            {
                ex.WindowState = FormWindowState.Minimized;
            }
        }
        private void menSwitchWrkSpc_Click(object sender, EventArgs e)
        {
            WorkspaceDef NewWorkspace = WorkspaceDef.SelectWorkspace();
            if ( NewWorkspace != null ) {
                // Cancelling the selector leaves the current workspace running.
                this.StartWorkspace(NewWorkspace);
            }
        }
        private void helpContextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The workspace's HelpFile goes straight to Help.ShowHelp; a null value shows an error
            // box instead.
            if ( Workspace.HelpFile != null ) {
                Help.ShowHelp(this, Workspace.HelpFile);
            } else {
                MessageBox.Show("This workspace doesn't have a help file !", "No Help File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void reportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one reports window is open at a time, found by its fixed name.
            if (!IsFormShown("_REPORTS_"))
            {
                ReportsPanel Frm = new ReportsPanel(Manager);
                Frm.Name = "_REPORTS_";
                Frm.Show(this);
            }
        }
        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!IsFormShown("_CONFIGPANEL_"))
            {
                ConfigPanel Form = new ConfigPanel(Workspace, Manager);
                Form.Name = "_CONFIGPANEL_";
                Form.Show(this);
            }
        }
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            WorkspaceDef Workspace;
            // The local Workspace shadows the field, which is not assigned here. With a profile
            // loaded, the file dialog starts in the folder of the last used definition, and the
            // chosen file is stored back as the new last path.
            if ( Profile != null ) {
                Workspace = WorkspaceDef.SelectWorkspaceFile(Path.GetDirectoryName(Startup.LastWorkspaceDefPath));
            } else {
                Workspace = WorkspaceDef.SelectWorkspaceFile(null);
            }

            if ( Workspace != null ) {
                Startup.LastWorkspaceDefPath = Workspace.WorkspaceFile;
                this.StartWorkspace(Workspace);
            }
        }
        private void openRecentFile(object sender, EventArgs e)
        {
            ToolStripItem itm = ((ToolStripItem)sender);
            if ( itm.Text != null ) {
                WorkspaceDef WrkSpc = new WorkspaceDef(null);
                // An empty WorkspaceDef is filled from the file named by the item text before it
                // is started.
                WrkSpc.ReadWorkspaceFile(itm.Text);
                this.StartWorkspace(WrkSpc);
            }
        }
        private void Action_Click(object sender, EventArgs e)
    { 
        ToolStripItem itm = ((ToolStripItem)sender);
        ArrayList XmlElements = new ArrayList();
        // Items without a Tag do nothing. Otherwise the whole selection is exported, one document
        // per node, and run with the tagged Action and no parameters.
        if (itm.Tag != null ){

            foreach (XmlNode Node in UserSelection)
            {
                XmlDocument ExportDoc = new XmlDocument();
                Manager.ExportItem(ExportDoc, null, Node);
                if (ExportDoc.DocumentElement != null)
                {
                    XmlElements.Add(ExportDoc.DocumentElement);
                }
            }
            if (XmlElements.Count > 0)
            {
                DataPacket OneDataNode = new DataPacket(Manager, XmlElements);
                Manager.PerformAction((Action)itm.Tag, null, OneDataNode);
            }
        }
        }
        private void FillDropDownItem(ToolStripDropDownItem itm)
        {
            DropTriggerInfo TriggerInfo = (DropTriggerInfo)itm.Tag;
            // Rebuilt from scratch each time. For every target manager and each trigger node
            // listed for it, each data source is searched with "//" plus the NODENAME of the
            // trigger node's parent; for example, NODENAME "REQ" gives "//REQ". Each hit becomes
            // an entry labelled by its first attribute value and tagged with the trigger and that
            // node.
            itm.DropDownItems.Clear();
            foreach (DataManager Dm in TriggerInfo.Targets.Keys)
            {
                foreach (XmlNode srcTrigger in (XmlNodeList)TriggerInfo.Targets[Dm])
                {
                    foreach (DataSource ds in Dm.Databases)
                    {
                        foreach (XmlNode srcItem in ds.Data.SelectNodes("//" + srcTrigger.ParentNode.Attributes["NODENAME"].Value))
                        {
                            ToolStripItem subitm = itm.DropDownItems.Add(srcItem.Attributes[0].Value);
                            subitm.Tag = new DropTriggerTargetInfo(TriggerInfo, srcItem);
                            subitm.Click += new EventHandler(this.Trigger_Click);
                        }
                    }
                }
            }
        }
        private void DropTrigger_SelectTarget(object sender, EventArgs e)
        {
            // Adding targets
            ToolStripDropDownItem itm = ((ToolStripDropDownItem)sender);
            FillDropDownItem(itm);
        }
        private void Trigger_Click(object sender, EventArgs e)
        {
           // Each selected node becomes a parameter named DROP_ITEM_0, DROP_ITEM_1 and so on,
           // holding that node's exported XML, while the chosen target alone goes into the packet.
           // For example, two selected nodes dropped on target T give two parameters and a packet
           // of [T].
           if (UserSelection.Count != 0) {
            ToolStripItem itm = ((ToolStripItem)sender);
            DropTriggerTargetInfo Target = ((DropTriggerTargetInfo)itm.Tag);
            Hashtable Parms = new Hashtable();
            uint i = 0;

            foreach (XmlNode n in UserSelection)
            {
                Parameter NewPrm = new Parameter();
                NewPrm.Name = "DROP_ITEM_" + i;
                NewPrm.XmlData = new XmlDocument();
                // The counter i pairs each parameter with the same position in UserSelection.
                Manager.ExportItem(NewPrm.XmlData, null, (XmlNode)UserSelection[(int)i]);
                Parms.Add(NewPrm.Name, NewPrm);
                i = i + 1;
            }
            ArrayList Items = new ArrayList();
            Items.Add(Target.Target);
                DataPacket Pkt = new DataPacket(Manager, Items);
                Manager.PerformAction(Target.Act, Parms, Pkt);
            }
        }

        private void menSearchFrm_Click(object sender, EventArgs e)
        {
            if (!IsFormShown("_SEARCHFORM_"))
            {
                SearchForm Search = new SearchForm();
                Search.Name = "_SEARCHFORM_";
                Search.Show(this);
            }
        }

        private void menActionsList_Click(object sender, EventArgs e)
        {
            if (!IsFormShown("_PROCESSLIST_"))
            {
                ProcessList PLst = new ProcessList();
                PLst.Name = "_PROCESSLIST_";
                PLst.FormClosing += new FormClosingEventHandler(this.ActionList_FormClosing);
                PLst.Show(this);
                // The layout is restored right after Show, and ActionList_FormClosing saves it
                // again under the same name.
                this.RestoreFormLayout("_PROCESSLIST_", PLst);
            }
        }

        private void menLogFrm_Click(object sender, EventArgs e)
        {
           if (!IsFormShown("_MESSAGELOGS_")) {
                ArrayList LogBooks = new ArrayList();
                ArrayList EntryTitles = new ArrayList();
                // The logbook browser needs a profile for its display flags. Titles are gathered
                // from the data managers first, then from the tools, and descriptions from every
                // action of every tool.
                if ( Profile != null ) {
                    ArrayList EntryDesc = new ArrayList();
                    ArrayList LogBookDisplayFlags = Profile.Logbooks;
                    foreach ( DataManager Actor in Manager.DataManagers ) {
                        EntryTitles.Add(Actor.Label);
                    }
                    foreach ( Tool t in Manager.Tools ) {
                        EntryTitles.Add(t.Label);
                        foreach ( Action act in t.Actions.Values ) {
                            EntryDesc.Add(act.Description);
                        }
                    }

                    LogBookBrowser BLogs = new LogBookBrowser(EntryDesc, EntryTitles, LogBookDisplayFlags);
                    BLogs.Name = "_MESSAGELOGS_";
                    BLogs.FormClosing += new FormClosingEventHandler(this.LogBookBrowser_FormClosing);
                    BLogs.Show(this);
                    this.RestoreFormLayout("_MESSAGELOGS_", BLogs);
                } else {
                    WorkspaceDef.SystemLogger.ShowError("No user profile loaded. Can't use logbooks.");
                }
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Nothing is asked or saved while no workspace is open. Unsaved data is checked first,
            // then running processes, and either can cancel. Only when neither cancels are the
            // workspace file, toolstrip settings and main window layout saved.
            if (Workspace != null) {
                e.Cancel = this.SaveBeforeExit();
                if ( ! e.Cancel ) {
                    e.Cancel = this.StopProcessesBeforeExit();
                }
                if ( ! e.Cancel ) {
                    Workspace.SaveWorkspaceFile();
                    ToolStripManager.SaveSettings(this);
                    this.SaveFormLayout("_MAINFORM_", this, this.ToolStripPrefs);
                }
            }
        }
        /// <summary>
        /// Toolstrip positions saved on closing are restored once the form is first shown.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
             // Load previous state and position
            ToolStripManager.LoadSettings(this);
       }
        private void menSave_Click(object sender, EventArgs e)
        {
            this.SaveAll();
        }
        private void LogBookBrowser_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
         {
             this.SaveFormLayout("_MESSAGELOGS_", (Form)sender);
         }
        private void ActionList_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
         {
             this.SaveFormLayout("_PROCESSLIST_", (Form)sender);
         }
		private void RequestSourceReloading(DataSource DB)
		{
			// The reload happens only on OK, and any unsaved changes in that source are lost.
			// ProjectReloaded then tells listeners which source was reloaded.
			if ( Log.Confirm("XML file of data source named '"+DB.Title + "' has been modified by another program. Press 'OK' to reload data (all changes will be lost)","File name is :"+DB.FileName) == DialogResult.OK) {
				// ReLoad if OK
				DB.ReloadData();
				raise_OnProjectReloaded(this.Manager, DB);
			}
		}
		private void SourceChanged_EventHandler(GeneralManager Man,  DataSource DB)
		{
			object[] Parms = new object[1] { DB };
			// The notice may arrive off the UI thread, so the confirmation runs through Invoke.
			this.Invoke(new SourceReloadingHandler(RequestSourceReloading), Parms);
		}
		private void UndoRedoButtonUpdate(UserOperation undo_op, UserOperation redo_op)
        {
            // New operation names go to the top of each list, which matches the count-from-top
            // rule of lstUndo_Click and lstRedo_Click. A null operation means the manager holds
            // none of that kind (a new operation drops the redos, a loaded project both), so the
            // list is emptied and the menu item disabled; the buttons copy the menu items' state.
            if (undo_op != null)
            {
                String undo_text = undo_op.Name;
                undoToolStripMenuItem.Enabled = true;
                undoToolStripMenuItem.ToolTipText = undo_text;
                lstUndo.Items.Insert(0, undo_text);
            }
            else
            {
                undoToolStripMenuItem.Enabled = false;
                lstUndo.Items.Clear();
            }
            if (redo_op != null)
            {
                String redo_text = redo_op.Name;
                redoToolStripMenuItem.Enabled = true;
                redoToolStripMenuItem.ToolTipText = redo_text;
                lstRedo.Items.Insert(0, redo_text);
            }
            else
            {
                redoToolStripMenuItem.Enabled = false;
                lstRedo.Items.Clear();
            }

            btnUndo.Enabled = undoToolStripMenuItem.Enabled;
            btnUndo.ToolTipText = undoToolStripMenuItem.ToolTipText;
            btnRedo.Enabled = redoToolStripMenuItem.Enabled;
            btnRedo.ToolTipText = redoToolStripMenuItem.ToolTipText;
        }
       private void UpdateStatusBar()
         {
             // Permanent processes count toward the total shown but not toward the average. For
             // example, non-permanent processes at 30 and 45 plus one permanent give sum 75 and i
             // 2; integer division 75 / 2 gives 37, and the label reads "3 process(es) currently
             // running.". With only permanent processes running, i is 0 and the bar shows 100 and
             // "Done".
             int i = 0;
             int sum = 0;
             int permCount = 0;
             foreach ( ActionProcess Act in ActionProcess.Processes )
             {
                 if (Act.Status == ExecutionStatus.Running ) {
                     if (Act.ActionToProcess.IsPermanent)
                     {
                         permCount++;
                     }
                     else
                     {
                         sum += Act.GlobalProgress;
                         i++;
                     }
                 }
             }
             if (i == 0)
             {
                processProgress.Value = 100;
                lblProcessStatus.Text = string.Format("Done", 0);
                this.SetFormTitle();
             } else {
                 try {
                     // A value outside the bar's range raises ArgumentOutOfRangeException, which
                     // is swallowed and leaves the previous value shown.
                     this.processProgress.Value = (int)Math.Round((float)(sum / i));
                 } catch (ArgumentOutOfRangeException) {
                 }

                 int count = i + permCount;
                 this.lblProcessStatus.Text = string.Format("{0} process(es) currently running.", count);
                 this.SetFormTitle(string.Format("({0} running : {1}%)",count,processProgress.Value));
             }
        }
        private void processProgress_DoubleClick(object sender, EventArgs e)
        {
            this.menActionsList_Click(sender, e);
        }
        private void menCloseBL_Click(object sender, EventArgs e)
        {
           // The baseline is closed only after the confirmation dialog returns OK and the workspace,
           // restarted, has asked to save its changed data (Cancel keeps it), so the closed baseline
           // and the new one copied from its files hold what was saved. A null result from Close
           // leaves the current baseline in place.
           ConfirmDataSources DataQuestions = new ConfirmDataSources();
           if (DataQuestions.ShowDialog() == DialogResult.OK && this.StartWorkspace(Workspace)) {
                Baseline ClosedBL = BL.Close();
                if ( ClosedBL != null ) {
                    SetBaseline(ClosedBL);
                    Workspace.BaselineName = BL.Name;
                    this.StartWorkspace(Workspace);
                }
            }
        }
        private void menSwitchToBL_Click(object sender, EventArgs e)
        {
           BaselineSettings BlSettingsForm = new BaselineSettings();
            if ( BlSettingsForm.ShowDialog() == DialogResult.OK ) {
                 Baseline NextBL = BlSettingsForm.newWorkingBaseline;
                 // The workspace is restarted even when the dialog gave no baseline; BaselineName
                 // then keeps its old value.
                 if ( NextBL != null ) {
                     Workspace.BaselineName = NextBL.Name;
                 }
                 this.StartWorkspace(Workspace);
            }
        }
        private void menShowBLEvol_BLChecked(object sender, EventArgs e)
        {
            ToolStripMenuItem itm = ((ToolStripMenuItem)sender);
            // The checks act like radio buttons: only the entry whose text equals the new
            // reference stays checked.
            BL.Reference = itm.Text;
            // Uncheck all others
            foreach(ToolStripMenuItem parent in this.menShowBLEvol.DropDownItems) {
                parent.CheckState = (BL.Reference == parent.Text) ? CheckState.Checked : CheckState.Unchecked;
            }
        }
        private void menShowBLEvol_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem itm = ((ToolStripMenuItem)sender);
            // The list is rebuilt on each opening from BL's parents, plus one fixed extra entry at
            // the end. Each entry is checkable, shows whether it is the current reference and sets
            // the reference when clicked.
            itm.DropDownItems.Clear();
            BL.FillToolStripMenuWithParents(itm.DropDownItems);
            itm.DropDownItems.Add("The Big Bang");
            foreach(ToolStripMenuItem parent in itm.DropDownItems) {
                parent.CheckOnClick = true;
                parent.CheckState = (BL.Reference == parent.Text) ? CheckState.Checked : CheckState.Unchecked;
                parent.Click += new EventHandler(this.menShowBLEvol_BLChecked);
            }
        }
        private void menEditBL_Click(object sender, EventArgs e)
        {
            BaselineProp BLForm = new BaselineProp(BL);
            if (BLForm.ShowDialog(this) == DialogResult.OK) {
                // On OK, the workspace records the baseline's possibly changed name; the title is
                // refreshed whatever the answer.
                Workspace.BaselineName = BL.Name;
            }
            this.SetFormTitle();
        }
        private void menStartBL_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to start a new baseline from " + BL.Name + " ?", "Start a new baseline", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The new baseline inherits from the current one and becomes current only when its
                // property dialog returns OK. On cancel it is disposed if it implements
                // IDisposable.
                Baseline NewBL = new Baseline("");
                using (BaselineProp BLForm = new BaselineProp(NewBL))
                {
                    if (BLForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Inheritance happens before SetBaseline makes the new baseline current
                        // and moves the event subscription onto it.
                        NewBL.InheritFromBaseline(BL);
                        SetBaseline(NewBL);
                        Workspace.BaselineName = BL.Name;
                        this.StartWorkspace(Workspace);
                    }
                    else
                    {
                        IDisposable disposableBL = NewBL as IDisposable;
                        if (disposableBL != null)
                        {
                            disposableBL.Dispose();
                        }
                    }
                }
            }
        }
        private void RegisterDefaultRenderer()
        {
            // Icons come from DBExplorer's resources. The list and vertical renderers are always
            // registered, while the baseline evolution renderer is registered only when a baseline
            // is open. Each renderer is bound to a class name in this (the executing) assembly.
            ComponentResourceManager resourceManager = new ComponentResourceManager(typeof(DBExplorer));

            RendererHandler ListViewer = new RendererHandler();
            ListViewer.Name = "List view";
            ListViewer.Label = "List view";
            ListViewer.ContentDescription = "Renders items in the default list view of MADCAT";
            ListViewer.Icon = (System.Drawing.Image)(resourceManager.GetObject("view_icons"));
            RendererMode IconMode = new RendererMode();
            IconMode.Name = "Icons";
            IconMode.Description = "Show icons";
            IconMode.Icon = (System.Drawing.Image)(resourceManager.GetObject("view_icons"));
            ListViewer.Modes.Add(IconMode);
            RendererMode DetailsMode = new RendererMode();
            DetailsMode.Name = "Details";
            DetailsMode.Description = "Show details";
            DetailsMode.Icon = (System.Drawing.Image)(resourceManager.GetObject("view_details"));
            ListViewer.Modes.Add(DetailsMode);
            RendererMode TilesMode = new RendererMode();
            TilesMode.Name = "Tiles";
            TilesMode.Description = "Show tiles";
            TilesMode.Icon = (System.Drawing.Image)(resourceManager.GetObject("view_tiles"));
            ListViewer.Modes.Add(TilesMode);
            ListViewer.SetClass(Assembly.GetExecutingAssembly(), "ListViewRenderer");
            Manager.Renderers.Add(ListViewer.Name, ListViewer);

            RendererHandler VerticalViewer = new RendererHandler();
            string vertViewIdentifier = "Vertical view";
            VerticalViewer.Name = vertViewIdentifier;
            VerticalViewer.Label = vertViewIdentifier;
            VerticalViewer.ContentDescription = "Renders items in vertical mode";
            VerticalViewer.Icon = (System.Drawing.Image)(resourceManager.GetObject("view_icons"));
            RendererMode VertMode = new RendererMode();
            VertMode.Name = "Vertical";
            VertMode.Description = "Show details in vertical mode";
            VerticalViewer.Modes.Add(VertMode);
            VerticalViewer.SetClass(Assembly.GetExecutingAssembly(), "VerticalRenderer");
            Manager.Renderers.Add(VerticalViewer.Name, VerticalViewer);

            if ( BL != null ) {
                RendererHandler BaselineViewer = new RendererHandler();
                string baselineViewIdentifier = "Baseline view";
                BaselineViewer.Name = baselineViewIdentifier;
                BaselineViewer.Label = baselineViewIdentifier;
                BaselineViewer.ContentDescription = "Renders evolutions of items within baselines";
                BaselineViewer.Icon = (System.Drawing.Image)(resourceManager.GetObject("view_icons"));
                RendererMode EvolMode = new RendererMode();
                EvolMode.Name = "Evolution";
                EvolMode.Description = "Show all baselines";
                BaselineViewer.Modes.Add(EvolMode);
                BaselineViewer.SetClass(Assembly.GetExecutingAssembly(), "BaselineRenderer");
                Manager.Renderers.Add(BaselineViewer.Name, BaselineViewer);
            }
        }

        private void ToolsContextMenu_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem itm = (ToolStripMenuItem)e.ClickedItem;
            // The strip's new visibility is the opposite of the item's Checked value as read here.
            // It is stored in the strip's layout so that it is kept with the other toolstrip
            // preferences.
            ToolStrip ts = (ToolStrip)itm.Tag;
            ts.Visible = !itm.Checked;
            ToolStripLayout layout = ToolStripPrefs.GetLayout(ts);
            layout.Visible = ts.Visible;
        }

        private void btnSaveProject_Click(object sender, EventArgs e)
        {
            this.SaveAll();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Toolbar buttons reuse the menu handlers through PerformClick, so both paths behave
            // the same.
            this.menSearchFrm.PerformClick();
        }

        private void btnOptions_Click(object sender, EventArgs e)
        {
            this.optionsToolStripMenuItem.PerformClick();
        }

        private void btnActionsList_Click(object sender, EventArgs e)
        {
            this.menActionsList.PerformClick();
        }

        private void btnLogbooks_Click(object sender, EventArgs e)
        {
            this.menLogFrm.PerformClick();
        }

        private void btnOpenReports_Click(object sender, EventArgs e)
        {
            this.reportsToolStripMenuItem.PerformClick();
        }

        private void btnSwitchWorkspace_ButtonClick(object sender, EventArgs e)
        {
            this.menSwitchWrkSpc.PerformClick();
        }

        private void btnOpenWrkspc_Click(object sender, EventArgs e)
        {
            this.toolStripMenuItem2.PerformClick();
        }

        private void btnUndo_Click(object sender, EventArgs e)
        {
            this.undoToolStripMenuItem.PerformClick();
        }

        private void lstUndo_Click(object sender, EventArgs e)
        {
            // Undo runs once for each entry up to and including the clicked one; for example,
            // clicking index 2 undoes three operations, newest first. With no selection the index
            // is -1 and nothing happens.
            int s = lstUndo.SelectedIndex;
            while (s >= 0)
            {
                this.undoToolStripMenuItem.PerformClick();
                s--;
            }
        }

        private void btnRedo_Click(object sender, EventArgs e)
        {
            this.redoToolStripMenuItem.PerformClick();
        }

        private void lstRedo_Click(object sender, EventArgs e)
        {
            // Same rule as the undo list: clicking index n redoes n+1 operations from the top.
            int s = lstRedo.SelectedIndex;
            while (s >= 0)
            {
                this.redoToolStripMenuItem.PerformClick();
                s--;
            }
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The undone name moves from the top of the undo list to the top of the redo list.
            // This relies on lstUndo holding an entry for each undoable operation, since Items[0]
            // is read directly. When the undo list empties, undo is disabled with "Nothing to
            // undo".
            this.Manager.Undo();
            string tooltip_text = (string)lstUndo.Items[0]; 
            lstRedo.Items.Insert(0, tooltip_text);
            btnRedo.Enabled = true;
            btnRedo.ToolTipText = tooltip_text;
            redoToolStripMenuItem.Enabled = true;
            redoToolStripMenuItem.ToolTipText = tooltip_text;
            lstUndo.Items.RemoveAt(0);

            if (lstUndo.Items.Count == 0)
            {
                undoToolStripMenuItem.Enabled = false;
                undoToolStripMenuItem.ToolTipText = "Nothing to undo";
            }
            else
            {
                undoToolStripMenuItem.ToolTipText = (string)lstUndo.Items[0];
            }

            btnUndo.Enabled = undoToolStripMenuItem.Enabled;
            btnUndo.ToolTipText = undoToolStripMenuItem.ToolTipText;
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Mirror of undo: the name moves from the top of the redo list to the top of the undo
            // list, and redo is disabled once the redo list is empty.
            this.Manager.Redo();
            string tooltip_text = (string)lstRedo.Items[0];
            lstUndo.Items.Insert(0, tooltip_text);
            btnUndo.Enabled = true;
            btnUndo.ToolTipText = tooltip_text;
            undoToolStripMenuItem.Enabled = true;
            undoToolStripMenuItem.ToolTipText = tooltip_text;
            lstRedo.Items.RemoveAt(0);

            if (lstRedo.Items.Count == 0)
            {
                redoToolStripMenuItem.Enabled = false;
                redoToolStripMenuItem.ToolTipText = "Nothing to redo";
                lstRedo.Items.Clear();
            }
            else
            {
                redoToolStripMenuItem.ToolTipText = (string)lstRedo.Items[0];
            }

            btnRedo.Enabled = redoToolStripMenuItem.Enabled;
            btnRedo.ToolTipText = redoToolStripMenuItem.ToolTipText;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The disposing path releases the designer components, ends the workspace and disposes
            // AccessRights when it implements IDisposable. base.Dispose runs in the finally block
            // even if one of those steps throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    this.EndWorkspace();
                    if (this.AccessRights != null)
                    {
                        IDisposable accRsc = this.AccessRights as IDisposable;
                        if (accRsc != null)
                        {
                            accRsc.Dispose();
                        }
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Without disposing, only the base class cleanup runs.
                base.Dispose(false);
            }
        }
		#endregion Event handlers
		
		#region Delegates
		/// <summary>
		/// Signature used to run RequestSourceReloading on the UI thread through Invoke.
		/// </summary>
		private delegate void SourceReloadingHandler(DataSource DB);

		/// <summary>
		/// Used by ProcessEventsHandler to run UpdateStatusBar through Invoke.
		/// </summary>
		public delegate void UpdateBar();
		/// <summary>
		/// Used by GeneralManager_UndoEventHandler to run UndoRedoButtonUpdate through Invoke with
		/// both operations.
		/// </summary>
		public delegate void UndoRedoButtonUpdateHandler(UserOperation undo_op, UserOperation redo_op);
		#endregion Delegates
    }
}
