/*
 * A Windows Forms MDI child window for browsing one data source's XML tree: a tree pane on the
 * left, a swappable renderer in the right pane, a tool bar, a status label and a context menu
 * built from the tool bar. The constructor stores the workspace, database handler and managers,
 * builds the controls and subscribes to the static DataManager item events and to GeneralManager
 * undo and redo. Shown picks the first folder to display, hooks baseline and access-rights events
 * and restores the saved layout. Navigation runs through the RootItem setter and selection through
 * Hdl_SelectionChange; both refresh the status label and context menu and forward events to
 * IWorkspaceForm subscribers. Tool bar commands start a user operation on GMan, run named triggers
 * around the change and call Manager to change the data, then end or cancel the operation. Dispose
 * and TerminateEverything remove the subscriptions through the stored handler delegates.
 */
using System;
using System.Resources;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Linq;
using System.Xml;
using Parameters;
using ToolInterfaces;
using MadcatControls;
using RendererInterfaces;
using DataToolBox;

namespace DataFrontEnd
{
	/// <summary>
	/// Implements IWorkspaceForm. ItemsToBeCut is static, so a cut in one explorer window is seen
	/// by a paste in any other.
	/// </summary>
	public class DBExplorer : Form, IWorkspaceForm
	{
		/// <summary>
		/// Used with Control.Invoke in Hdl_ProjectReloaded, so that ResetContent runs on the form's
		/// UI thread.
		/// </summary>
		public delegate void RefreshHandler();

		#region Constructor-Destructor
		/// <summary>
		/// The order of steps matters. Manager must be set before InitializeComponent, which reads
		/// Manager.ClassicTreeView. GMan and myWorkspace must be set before InitializeEventHandlers
		/// subscribes to them. RenderersButtons only exists once InitializeComponent has run. If
		/// any step throws, completed stays false and the finally block disposes the base form
		/// directly, which does not run TerminateEverything.
		/// </summary>
		public DBExplorer( IWorkspace wrk , DatabaseHandler DBHandler , UserProfile UsrProf , XmlNode Item )
		{
			// Becomes true only after the last step has succeeded. The finally block reads it to
			// decide whether the half-built form must be disposed.
			bool completed = false;
			try
			{
				this.myWorkspace = wrk;
				this.DB = DBHandler;
				this.Manager = DBHandler.Model;
				this.Source = DBHandler.SourceHandler;
				this.Profile = UsrProf;
				this.RendererItems = new IWorkspaceForm.ToolBarItemCollection();
				// Throws InvalidCastException when the manager's container is not a
				// GeneralManager, which sends control to the disposing finally block.
				this.GMan = (GeneralManager)Manager.Container;
				this.UserSelection = new ArrayList();

				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				//
				// Start watching events
				//
				InitializeEventHandlers();
				// This subscription must come after InitializeComponent, because that method
				// creates RenderersButtons.
				RenderersButtons.RendererChanged += new ExplorerRendererBars.RendererChangedHandler( Hdl_ExplorerRendererBars_RendererChanged );

				//
				// Set default events of the Form
				//
				this.Shown       += new System.EventHandler( this.Hdl_DBExplorer_Shown );
				this.FormClosing += new FormClosingEventHandler( this.Hdl_DBExplorer_FormClosing );

				//
				// Set other GUI stuff
				//
				this.Name = Manager.Name;
				// A label that is not null or empty is preferred. Otherwise the window title falls
				// back to the manager's name.
				if ( string.IsNullOrEmpty( Manager.Label ) ) Text = Manager.Name; else Text = Manager.Label;
				// Only the first image of the manager's icon list is used for the window icon.
				// With an empty list the form keeps its default icon.
				if ( Manager.Icons.Images.Count > 0 )
				{
					IntPtr hIcon= new Bitmap(Manager.Icons.Images[0]).GetHicon();
					this.Icon   = System.Drawing.Icon.FromHandle(hIcon);
				}
				// This item is not displayed yet. Hdl_DBExplorer_Shown later shows its parent
				// folder and selects the item itself.
				myRootItem  = Item;
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Leaves every field at its default and builds no controls, so members that use Manager,
		/// GMan or the controls cannot work on an instance made this way.
		/// </summary>
		public DBExplorer()
		{
		}

		#region Components

		/// <summary>
		/// Owns toolTip1, which is created with this container. TerminateEverything disposes it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.ComponentModel.ComponentResourceManager resources;
		/// <summary>
		/// The context menu is shared by the tree, through TreeContextMenu, and by the renderer
		/// context. RefreshContextMenu rebuilds its items.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		/// <summary>
		/// Panel1 holds the tree control. Panel2 is the parent control of the active renderer and
		/// is cleared by TerminateRenderer.
		/// </summary>
		protected SplitContainer splitContainer1;
		protected ExplorerRendererBars RenderersButtons;
		protected IWorkspaceForm.ToolBarItemCollection RendererItems;
		protected UserProfile Profile;
		/// <summary>
		/// The folder currently displayed. Between the constructor and Shown it holds the item
		/// passed to the constructor.
		/// </summary>
		protected XmlNode myRootItem;
		/// <summary>
		/// Holds the selected XmlNode items. The RootItem setter and Hdl_SelectionChange replace
		/// its contents, and DeleteSelection clears it.
		/// </summary>
		protected ArrayList UserSelection;
		/// <summary>
		/// Static, so it is shared by all explorer windows. A cut stores a copy of the selection
		/// list here, a copy clears it, and a paste that moves the items sets it back to null.
		/// </summary>
		private static ArrayList ItemsToBeCut;
		/// <summary>
		/// Either an ExplorerTree or an ExSlicesTree, chosen by Manager.ClassicTreeView in
		/// InitializeComponent.
		/// </summary>
		private IExplorerTree Tree;
		private ExplorerToolBars ToolsButtons;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel statusLbl;
		private ToolTip toolTip1;
		/// <summary>
		/// Created on the first call to BuildRendererContext, which the first RootItem assignment
		/// makes. Until then, members that use RenderingContext.renderer cannot run.
		/// </summary>
		private RendererContext RenderingContext;
		/// <summary>
		/// A copy of RenderingContext taken on each renderer activation. GetRenderSettings falls
		/// back to its handler and mode when a node's render settings name none.
		/// </summary>
		private RendererContext UserDefinedRenderingContext;
		#endregion
		#region Datas
		protected IWorkspace    myWorkspace;
		protected DataManager   Manager;
		protected DataSource    Source;
		protected DatabaseHandler DB;
		protected GeneralManager GMan;
		/// <summary>
		/// These delegate instances are kept in fields so that TerminateEverything can remove
		/// exactly the same instances it added.
		/// </summary>
		protected GeneralManager.OperationEventHandler  OperationUndoHandler;
		protected IWorkspace.BaselineEventHandler       BaselineChangedHandler;
		protected IWorkspace.AccessRightsEventHandler   AccessRightsChangedHandler;
		protected IWorkspace.ProjectReloadedEventHandler ProjectReloadedHandler;
		protected DataManager.EditEventHandler     OnItemEditHandler;
		protected DataManager.CreationEventHandler OnItemCreateHandler;
		protected DataManager.DeletionEventHandler OnItemDeleteHandler;
		#endregion
		#region Open event [OnItemAdded]
		/// <summary>
		/// Each public event accessor forwards to a protected event of the same kind. This lets
		/// derived classes raise the event through its protected name while outside code can only
		/// subscribe.
		/// </summary>
		public virtual event IWorkspaceForm.ItemEventHandler ItemAdded
		{
			add
			{
				OnItemAdded += value;
			}
			remove
			{
				OnItemAdded -= value;
			}
		}
		protected event IWorkspaceForm.ItemEventHandler OnItemAdded;
		#endregion
		#region Open event [OnItemChanged]
		public virtual event IWorkspaceForm.ItemEventHandler ItemChanged
		{
			add
			{
				OnItemChanged += value;
			}
			remove
			{
				OnItemChanged -= value;
			}
		}
		protected event IWorkspaceForm.ItemEventHandler OnItemChanged;
		#endregion
		#region Open event [OnItemDeleted]
		public virtual event IWorkspaceForm.ItemEventHandler ItemDeleted
		{
			add
			{
				OnItemDeleted += value;
			}
			remove
			{
				OnItemDeleted -= value;
			}
		}
		protected event IWorkspaceForm.ItemEventHandler OnItemDeleted;
		#endregion
		#region Open event [OnItemUnDeleted]
		public virtual event IWorkspaceForm.ItemEventHandler ItemUnDeleted
		{
			add
			{
				OnItemUnDeleted += value;
			}
			remove
			{
				OnItemUnDeleted -= value;
			}
		}
		protected event IWorkspaceForm.ItemEventHandler OnItemUnDeleted;
		#endregion
		#region Open event [OnRootChanged]
		public virtual event IWorkspaceForm.DisplayEventHandler RootItemChanged
		{
			add
			{
				OnRootChanged += value;
			}
			remove
			{
				OnRootChanged -= value;
			}
		}
		protected event IWorkspaceForm.DisplayEventHandler OnRootChanged;
		/// <summary>
		/// Raises the event only when it has subscribers, so there is no null-delegate call.
		/// </summary>
		protected void raise_OnRootChanged(object sender, IWorkspaceForm.DisplayEventArgs e)
		{
			if (OnRootChanged != null)
				OnRootChanged(sender, e);
		}
		#endregion
		#region Open event [OnSelectionChanged]
		public virtual event IWorkspaceForm.SelectionEventHandler SelectionChanged
		{
			add
			{
				OnSelectionChanged += value;
			}
			remove
			{
				OnSelectionChanged -= value;
			}
		}
		protected event IWorkspaceForm.SelectionEventHandler OnSelectionChanged;
		protected void raise_OnSelectionChanged(object sender, IWorkspaceForm.SelectionEventArgs e)
		{
			if (OnSelectionChanged != null)
				OnSelectionChanged(sender, e);
		}
		#endregion
		#region Open event [OnClipboardChanged]
		public virtual event IWorkspaceForm.SelectionEventHandler ClipboardChanged
		{
			add
			{
				OnClipboardChanged += value;
			}
			remove
			{
				OnClipboardChanged -= value;
			}
		}
		protected event IWorkspaceForm.SelectionEventHandler OnClipboardChanged;
		#endregion
		#region Open event [OnSelectionPaste]
		public virtual event IWorkspaceForm.SelectionEventHandler SelectionPaste
		{
			add
			{
				OnSelectionPaste += value;
			}
			remove
			{
				OnSelectionPaste -= value;
			}
		}
		protected event IWorkspaceForm.SelectionEventHandler OnSelectionPaste;
		#endregion
		#region Open event [OnRefresh]
		public virtual event IWorkspaceForm.EventHandler Refresh
		{
			add
			{
				OnRefresh += value;
			}
			remove
			{
				OnRefresh -= value;
			}
		}
		protected event IWorkspaceForm.EventHandler OnRefresh;
		#endregion
		#region PROPERTY(RenderersVisible, get, set);
		/// <summary>
		/// Gets or sets a value indicating whether the renderers bar is visible.
		/// </summary>
		public virtual bool RenderersVisible 
		{
			get { return RenderersButtons.Visible; }
			set { RenderersButtons.Visible = value; }
		}
		#endregion
		#region PROPERTY(ToolbarVisible, get, set);
		/// <summary>
		/// Gets or sets a value indicating whether the tools bar is visible.
		/// </summary>
		public virtual bool ToolBarVisible 
		{
			get { return this.ToolsButtons.Visible; }
			set { this.ToolsButtons.Visible = value; }
		}
		#endregion
		#region PROPERTY(TreeVisible, get, set);
		/// <summary>
		/// Gets or sets a value indicating whether the tree is visible.
		/// </summary>
		public virtual bool TreeVisible 
		{
			// The getter reads the collapsed state of the split panel, not Tree.Visible. The two
			// only agree when they are changed together, as the setter does.
			get { return !splitContainer1.Panel1Collapsed; }
			set 
			{
				Tree.Visible = value;
				splitContainer1.Panel1Collapsed = ! value;
				// The tool bar ShowTree and HideTree handlers change the same two flags but do not
				// raise OnRefresh.
				if ( this.OnRefresh != null ) this.OnRefresh( this );
			}
		}
		#endregion
		#region PROPERTY(DataManager, get);
		/// <summary>
		/// Gets the IDataManager interface to the source data.
		/// </summary>
		public virtual IDataManager  DataManager 
		{
			// Returns the GeneralManager, not the per-source Manager. The source's own model is
			// exposed by Model.
			get { return GMan; }
		}
		#endregion
		#region PROPERTY(Model, get);
		/// <summary>
		/// Gets the IDataModel interface to the source data.
		/// </summary>
		public virtual IDataModel Model 
		{
			get { return Manager; }
		}
		#endregion
		#region PROPERTY(Database, get);
		/// <summary>
		/// Gets the IDatabase interface to the source data.
		/// </summary>
		public virtual IDatabase Database 
		{
			get { return DB; }
		}
		#endregion
		#region PROPERTY(Workspace, get);
		/// <summary>
		/// Gets the IWorkspace from/to which the source data was loaded/saved.
		/// </summary>
		public virtual IWorkspace Workspace 
		{
			get { return myWorkspace; }
		}
		#endregion
		#region PROPERTY(RendererContextMenu, get);
		/// <summary>
		/// Gets the ContextMenuStrip for the renderers.
		/// </summary>
		public virtual ContextMenuStrip RendererContextMenu 
		{
			get { return contextMenuStrip1; }
		}
		#endregion
		#region PROPERTY(ToolBarItems, get);
		/// <summary>
		/// Gets the tool bar items which are added to the main tool bar when a renderer is active.
		/// </summary>
		public virtual IWorkspaceForm.ToolBarItemCollection ToolBarItems 
		{
			get { return RendererItems; }
		}
		#endregion
		#region PROPERTY(ToolBars, set)	
		/// <summary>
		/// Sets the tools bar: it is added to the controls of the window.
		/// </summary>
		/// <param name="value">a ToolStrip.</param>
		public virtual ToolStrip ToolBars
		{
			// Each assignment adds another control, so assigning twice leaves two strips on the
			// form.
			set { this.Controls.Add( value ); }
		}
		#endregion
		#region PROPERTY(Tip, get)
		/// <summary>
		/// Gets the tool tip object for this window.
		/// </summary>
		public virtual ToolTip Tip
		{
			get { return this.toolTip1; }
		}
		#endregion
		#region Properties
		/// <summary>
		/// A null value, or a node without a parent such as the XmlDocument itself, falls back to
		/// the source's document element. For example, ResetContent passes null: the root becomes
		/// the document element, the selection is left empty and the status reads "No item
		/// selected". BuildRendererContext must run before GetRenderSettings, because it creates
		/// RenderingContext, which GetRenderSettings uses.
		/// </summary>
		public virtual XmlNode RootItem
		{
			set
			{
				//
				// myRootItem is always the workspace
				//
				if ( value != null && value.ParentNode != null ) myRootItem = value;
				else                                             myRootItem = Source.Data.DocumentElement;

				// The new folder itself becomes the only selected item, but only when a non-null
				// value was given.
				this.UserSelection.Clear();
				if ( value != null ) this.UserSelection.Add( myRootItem );
	
				IWorkspaceForm.SelectionEventArgs e = new IWorkspaceForm.SelectionEventArgs( this.UserSelection );
				if ( this.OnSelectionChanged != null ) this.OnSelectionChanged( this , e );
	
				this.BuildRendererContext( this.myRootItem );
				this.GetRenderSettings( this.myRootItem );
				IWorkspaceForm.DisplayEventArgs event_args = new IWorkspaceForm.DisplayEventArgs( myRootItem );
				// The displayed items are the new root's children, so renderers and the tree get
				// the list along with the parent.
				event_args.DisplayedItems = Manager.GetChildNodes( myRootItem );
				if ( OnRootChanged != null ) OnRootChanged( this , event_args );
				// The arguments are disposed as soon as the handlers return, so subscribers must
				// not keep them.
				event_args.Dispose();
				
				//
				// Update related stuff
				//
				RefreshContextMenu();
				RefreshStatusLbl();
			}
			get { return myRootItem; }
		}
		public ProjectHandler SourceProject
		{
			get { return this.Source.OwnerProject; }
		}
		#endregion


		/// <summary>
		/// Teardown runs only when disposing. The finally block makes sure the base form is still
		/// disposed if teardown throws.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					TerminateEverything();
				}
				finally
				{
					base.Dispose( true );
				}										
			}
			else
			{
				base.Dispose( false );
			}			
		}

		/// <summary>
		/// Removing the handlers from the static DataManager events matters most: static events
		/// would otherwise keep this form reachable and keep calling its handlers after it is
		/// closed.
		/// </summary>
		private void TerminateEverything()
		{
			if ( components != null ) components.Dispose();
			IDisposable tree = Tree as IDisposable;
			if ( tree != null ) tree.Dispose();
			if ( ToolsButtons != null ) ToolsButtons.Dispose();

			// Saves the active renderer's user settings into the profile and clears Panel2. It
			// also runs in FormClosing.
			TerminateRenderer();

			//
			// Stop watching events
			//
			myWorkspace.BaselineChanged     -= BaselineChangedHandler;
			myWorkspace.AccessRightsChanged -= AccessRightsChangedHandler;
			myWorkspace.ProjectReloaded     -= ProjectReloadedHandler;
			GMan.OperationUndone -= OperationUndoHandler;
			GMan.OperationRedone -= OperationUndoHandler;
			DataToolBox.DataManager.OnItemEdit    -= OnItemEditHandler;
			DataToolBox.DataManager.OnItemAdded   -= OnItemCreateHandler;
			DataToolBox.DataManager.OnItemDeleted -= OnItemDeleteHandler;
		}

		#endregion

		#region Windows.Forms stuff

		/// <summary>
		/// Reads Manager.ClassicTreeView to pick the tree type, so Manager must already be set. It
		/// places the tree's bound control in Panel1, creates and binds RenderersButtons and
		/// ToolsButtons, and connects every tool bar command to its Hdl_ExplorerToolBars_ handler.
		/// </summary>
		protected void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.resources = new System.ComponentModel.ComponentResourceManager( typeof( DBExplorer ) );
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
			this.statusLbl = new System.Windows.Forms.ToolStripStatusLabel();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			this.Activated += new System.EventHandler( this.Hdl_DBExplorer_Activated );
			this.DragEnter += new System.Windows.Forms.DragEventHandler( this.Hdl_DnD_DragEnter );

			//
			// Tools bar and tree
			//
			this.ToolsButtons = new ExplorerToolBars();
			if ( Manager.ClassicTreeView ) this.Tree = new ExplorerTree();
			else                           this.Tree = new ExSlicesTree();
			this.Tree.ItemDrag        += new IWorkspaceForm.DragDropEventHandler( this.Hdl_DnD_ItemDrag );
			this.Tree.Drop            += new IWorkspaceForm.DragDropEventHandler( this.Hdl_DnD_Drop );
			this.Tree.DragOver        += new IWorkspaceForm.DragDropEventHandler( this.Hdl_DnD_DragOver );
			this.Tree.RootItemChanged += new IWorkspaceForm.DisplayEventHandler( this.Hdl_RootItem );
			this.Tree.TreeContextMenu = this.contextMenuStrip1;

			//
			// statusStrip1
			//
			this.statusStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.statusStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] { this.statusLbl } );
			this.statusStrip1.Location = new System.Drawing.Point( 26, 423 );
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size( 708, 22 );
			this.statusStrip1.TabIndex = 3;
			this.statusStrip1.Text = "statusStrip1";

			//
			// statusLbl
			//
			this.statusLbl.Name = "statusLbl";
			this.statusLbl.Size = new System.Drawing.Size( 19, 17 );
			this.statusLbl.Text = "...";

			//
			// splitContainer1
			//
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point( 0, 25 );
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Size = new System.Drawing.Size( 698, 374 );
			this.splitContainer1.SplitterDistance = 232;
			this.splitContainer1.TabIndex = 1;

			//
			// DBExplorer
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 698, 399 );
			this.Controls.Add( this.splitContainer1 );
			this.Controls.Add( this.statusStrip1 );
			this.Name = "DBExplorer";
			this.Text = "DBExplorer";

			this.splitContainer1.Panel1.Controls.Add( this.Tree.BindToWorkspaceForm( this ) );
			this.RenderersButtons = new ExplorerRendererBars();
			this.RenderersButtons.BindToWorkspaceForm( this );
			this.ToolsButtons.BindToWorkspaceForm( this );
			this.ToolsButtons.ShowHistory        += new System.EventHandler( this.Hdl_ExplorerToolBars_ShowHistory );
			this.ToolsButtons.SearchItems        += new System.EventHandler( this.Hdl_ExplorerToolBars_SearchItems );
			this.ToolsButtons.WhereUsedQuery     += new System.EventHandler( this.Hdl_ExplorerToolBars_WhereUsedQuery );
			this.ToolsButtons.GoToParent         += new System.EventHandler( this.Hdl_ExplorerToolBars_GoToParent );
			this.ToolsButtons.CreateFolder       += new System.EventHandler( this.Hdl_ExplorerToolBars_CreateFolder );
			this.ToolsButtons.EditItem           += new System.EventHandler( this.Hdl_ExplorerToolBars_EditItem );
			this.ToolsButtons.DeleteSelection    += new System.EventHandler( this.Hdl_ExplorerToolBars_DeleteSelection );
			this.ToolsButtons.ShowTarget         += new System.EventHandler( this.Hdl_ExplorerToolBars_ShowTarget );
			this.ToolsButtons.PrintItem          += new System.EventHandler( this.Hdl_ExplorerToolBars_PrintItem );
			this.ToolsButtons.CopySelection      += new System.EventHandler( this.Hdl_ExplorerToolBars_CopySelection );
			this.ToolsButtons.CutSelection       += new System.EventHandler( this.Hdl_ExplorerToolBars_CutSelection );
			this.ToolsButtons.PasteClipboard     += new System.EventHandler( this.Hdl_ExplorerToolBars_PasteClipboard );
			this.ToolsButtons.ShowTree           += new System.EventHandler( this.Hdl_ExplorerToolBars_ShowTree );
			this.ToolsButtons.HideTree           += new System.EventHandler( this.Hdl_ExplorerToolBars_HideTree );
			this.ToolsButtons.NewItemRequested   += new ExplorerToolBars.NewItemRequestedHandler( this.Hdl_ExplorerToolBars_CreateItem );
			this.ToolsButtons.NewLinkRequested   += new ExplorerToolBars.NewLinkRequestedHandler( this.Hdl_ExplorerToolBars_SelectLink );
			this.ToolsButtons.NewSeriesRequested += new ExplorerToolBars.NewItemRequestedHandler( this.Hdl_ExplorerToolBars_CreateSeries );

			this.splitContainer1.Panel1.ResumeLayout( false );
			this.splitContainer1.Panel2.ResumeLayout( false );
			this.splitContainer1.ResumeLayout( false );
			this.statusStrip1.ResumeLayout( false );
			this.statusStrip1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		/// <summary>
		/// The DataManager events are static, so this window receives item edits, creations and
		/// deletions from any DataManager and forwards them without filtering. Undo and redo share
		/// one handler. Baseline and access-rights events are subscribed later, in Shown.
		/// </summary>
		protected void InitializeEventHandlers()
		{
			OnItemEditHandler = new DataManager.EditEventHandler( this.Hdl_ItemChanged );
			DataToolBox.DataManager.OnItemEdit += OnItemEditHandler;
			OnItemCreateHandler = new DataManager.CreationEventHandler( this.Hdl_ItemCreated );
			DataToolBox.DataManager.OnItemAdded += OnItemCreateHandler;
			OnItemDeleteHandler = new DataManager.DeletionEventHandler( this.Hdl_ItemDeleted );
			DataToolBox.DataManager.OnItemDeleted += OnItemDeleteHandler;

			OperationUndoHandler = new GeneralManager.OperationEventHandler( this.Hdl_GMan_UndoPerformed );
			GMan.OperationUndone += OperationUndoHandler;
			GMan.OperationRedone += OperationUndoHandler;

			ProjectReloadedHandler = new IWorkspace.ProjectReloadedEventHandler( this.Hdl_ProjectReloaded );
			myWorkspace.ProjectReloaded += ProjectReloadedHandler;
		}

		/// <summary>
		/// Mirrors the enabled tool bar buttons into the context menu, then adds workspace actions
		/// and the selected item's triggers. A button with empty text counts as a separator. A
		/// separator is emitted only before the next enabled button and only once something has
		/// been added, so separators never lead and never repeat. For example, [Cut, "", "", Paste
		/// (disabled), "", Copy] gives Cut, separator, Copy.
		/// </summary>
		protected void RefreshContextMenu()
		{
			bool triggers_separator = false;
			bool pending_separator  = false;
			bool items_added        = false;

			contextMenuStrip1.Items.Clear();

			//
			// Copy the enabled buttons of the tools bar
			//
			foreach ( ToolStripItem btn in ToolsButtons.Items )
			{
				// The separator is only marked as pending here. It is written later only if an
				// enabled button follows.
				if ( btn.Text == "" )
				{
					pending_separator = true;
				}
				else if ( btn.Enabled )
				{
					if ( pending_separator && items_added )
					{
						contextMenuStrip1.Items.Add( new ToolStripSeparator() );
						pending_separator = false;
					}
					ToolStripItem mnu;
					// A button whose name starts with "btnLink", and is longer than those seven
					// characters, becomes a submenu. The submenu is filled each time it opens, by
					// AddDropDownMenu, from the ButtonInfo copied into its Tag.
					if ( btn.Name.Length > 7 && btn.Name.Substring( 0 , 7 ) == "btnLink" )
					{
						ToolStripMenuItem link_mnu = new ToolStripMenuItem();
						link_mnu.Text = btn.Text;
						link_mnu.DropDownOpening += new System.EventHandler( Hdl_SelectLink );
						mnu = link_mnu;
						link_mnu.Tag = btn.Tag;
						contextMenuStrip1.Items.Add( link_mnu );
					}
					else
					{
						// The plain menu item keeps the tool bar button in its Tag.
						// Hdl_ContextMenu_Click then clicks that button, so the menu and the bar
						// run the same code.
						mnu = contextMenuStrip1.Items.Add( btn.Text , btn.Image );
						mnu.Tag = btn;
						mnu.Click += new System.EventHandler( Hdl_ContextMenu_Click );
					}
					mnu.Name = btn.Name;
					items_added = true;
				}
			}

			// Workspace actions are connected to the same click handler, which casts the item's
			// Tag to a ToolStripItem and clicks it.
			myWorkspace.AppendActions( contextMenuStrip1.Items , new System.EventHandler( Hdl_ContextMenu_Click ) );

			//
			// Add the triggers of the selected item
			//
			if ( UserSelection.Count == 1 )
			{
				ArrayList triggers = Manager.GetTriggersList( (XmlNode) UserSelection[0] , "SELECT" );
				// TIMER triggers are added only when the SELECT query returned a list. When that
				// list is null, neither kind is shown.
				if ( triggers != null ) triggers.AddRange( Manager.GetTriggersList( (XmlNode) UserSelection[0] , "TIMER" ) );
				if ( triggers != null )
				{
					foreach ( XmlNode trg in triggers )
					{
						// A single separator comes before the first trigger, and none is added
						// when there are no triggers.
						if ( !triggers_separator )
						{
							contextMenuStrip1.Items.Add( new ToolStripSeparator() );
							triggers_separator = true;
						}
						// The menu text comes from DESC and the name from NAME. The ACTION string
						// goes into the Tag, where Hdl_ContextMenu_Trigger reads it.
						ToolStripItem mnu = contextMenuStrip1.Items.Add( DataSource.GetAttrValue( trg , "DESC" ) );
						mnu.Name = DataSource.GetAttrValue( trg , "NAME" );
						mnu.Tag  = DataSource.GetAttrValue( trg , "ACTION" );
						mnu.Click += new System.EventHandler( Hdl_ContextMenu_Trigger );
					}
				}
			}
		}

		/// <summary>
		/// The folder path comes from DataManager.GetFullPath of the current root and is empty when
		/// there is no root. For example, with three items selected the label reads "3 items
		/// selected. Current folder is " followed by the path.
		/// </summary>
		protected void RefreshStatusLbl()
		{
			string path = "";
			if ( RootItem != null ) path = DataToolBox.DataManager.GetFullPath( RootItem );

			switch ( UserSelection.Count )
			{
				case 0 :
					statusLbl.Text = "No item selected";
					break;
				case 1 :
					statusLbl.Text = string.Format( "1 item selected. Current folder is {0}" , path );
					break;
				default :
					statusLbl.Text = string.Format( "{0} items selected. Current folder is {1}" , UserSelection.Count , path );
					break;
			}
		}
		#endregion

		#region IWorkspaceForm stuff methods

		/// <summary>
		/// Re-points the renderer's data context at the current root, but only once a context
		/// exists. Then it notifies the Refresh subscribers.
		/// </summary>
		public void RefreshItems()
		{
			if ( RenderingContext != null ) this.BuildRendererContext( this.RootItem );
			if ( this.OnRefresh != null ) this.OnRefresh( this );
		}

		/// <summary>
		/// Going through the RootItem setter with null shows the document element with an empty
		/// selection.
		/// </summary>
		public void ResetContent()
		{
			this.RootItem = null;
		}
		#endregion

		#region Private events handlers, behaviours

		/// <summary>
		/// If the item given to the constructor has a parent, that parent is displayed and the item
		/// is selected. Passing through Hdl_SelectionChange means its SELECT triggers run.
		/// Otherwise the document element is shown.
		/// </summary>
		protected void Hdl_DBExplorer_Shown(object sender, System.EventArgs e)
		{
			XmlNode itm = myRootItem;
			if ( itm != null && itm.ParentNode != null )
			{
				this.RootItem = itm.ParentNode;
				ArrayList sel = new ArrayList();
				sel.Add( itm );
				Hdl_SelectionChange( null , new IWorkspaceForm.SelectionEventArgs( sel ) );
			}
			else
			{
				this.RootItem = null;
			}

			//
			// Event handlers for Workspace
			//
			BaselineChangedHandler = new IWorkspace.BaselineEventHandler( this.BaselineHandler );
			// These handlers are subscribed only here, so a window that was never shown has
			// nothing registered for baseline or access-rights changes.
			this.myWorkspace.BaselineChanged += BaselineChangedHandler;
			AccessRightsChangedHandler = new IWorkspace.AccessRightsEventHandler( this.AccessRightsHandler );
			this.myWorkspace.AccessRightsChanged += AccessRightsChangedHandler;


			// The layout is stored under "_DBEXPLORER_" plus the manager's name, the same key
			// FormClosing saves under. When nothing comes back, the defaults from
			// InitializeComponent stay.
			DBExplorerPrefs current_prefs = (DBExplorerPrefs) this.myWorkspace.RestoreFormLayout( "_DBEXPLORER_" + Manager.Name , this );
			if ( current_prefs != null )
			{
				// A saved splitter position is applied only within Panel1MinSize and Width minus
				// Panel2MinSize. For example, with a width of 698 and both minimums at the default
				// of 25, positions from 25 to 673 are accepted and any other value is ignored.
				if ( current_prefs.SeparatorPosition >= splitContainer1.Panel1MinSize )
				{
					int pos = current_prefs.SeparatorPosition;
					if ( pos <= splitContainer1.Width - splitContainer1.Panel2MinSize )
					{
						this.splitContainer1.SplitterDistance = pos;
					}
				}
				TreeVisible = current_prefs.TreeIsVisible;
			}
		}

		/// <summary>
		/// The renderer is terminated first so that its user settings reach the profile. Then the
		/// splitter position and tree visibility are saved under the same key that Shown restores
		/// from.
		/// </summary>
		protected void Hdl_DBExplorer_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			TerminateRenderer();

			DBExplorerPrefs current_prefs = new DBExplorerPrefs();
			current_prefs.SeparatorPosition = this.splitContainer1.SplitterDistance;
			current_prefs.TreeIsVisible     = this.TreeVisible;
			myWorkspace.SaveFormLayout( "_DBEXPLORER_" + Manager.Name , this , current_prefs );
		}

		/// <summary>
		/// GMan turns the dragged packet into a DataObject. The drag starts only when that
		/// conversion succeeds and allows copy, move and link. DoDragDrop returns only when the
		/// drag ends.
		/// </summary>
		protected void Hdl_DnD_ItemDrag(object sender , IWorkspaceForm.DragDropEventArgs e)
		{
			DataPacket pkt = e.Data;
			if ( pkt != null )
			{
				DataObject da = GMan.QueryToolsForDataObject( pkt );
				if ( da != null )
				{
					this.DoDragDrop( da , DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link );			
				}
			}
		}

		/// <summary>
		/// When data entering the form can be converted into a packet, the form takes focus and
		/// starts its own drag carrying that packet.
		/// </summary>
		protected void Hdl_DnD_DragEnter( Object sender , System.Windows.Forms.DragEventArgs e )
		{
			if ( e.Data != null )
			{
				DataPacket pkt = GMan.QueryToolsForDataPacket( (DataObject) e.Data );
				if ( pkt != null )
				{
					this.Focus();
					this.DoDragDrop( pkt , DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link );
				}
			}
		}

		/// <summary>
		/// Computes one effect for the whole packet. Items whose effect is None are ignored, and
		/// two different non-None effects give None. For example, Move, None, Move gives Move,
		/// while Move and Copy give None. Data without the DataPacket format is forced to Copy. A
		/// Move becomes Copy when KeyState has bit 8 (Ctrl), and becomes Link when it has 40 (Ctrl
		/// plus Alt), because the second test overrides the first.
		/// </summary>
		protected void Hdl_DnD_DragOver( object sender , IWorkspaceForm.DragDropEventArgs e )
		{
			DragDropEffects ent_fx = DragDropEffects.None;

			bool model_set                  = false;

			if ( e.DragArgs.Data != null )
			{
				DataObject da = (DataObject) e.DragArgs.Data;
				// When the data lacks the format, or the first query returns null, the packet is
				// queried again and model_set is raised.
				DataPacket pkt = da.GetDataPresent( "ToolInterfaces.DataPacket" ) ? GMan.QueryToolsForDataPacket( da ) : null;
				if ( pkt == null )
				{
					pkt = GMan.QueryToolsForDataPacket( da );
					model_set = true;
				}
				ArrayList items = ( pkt != null ) ? pkt.Items : null;
				if ( items != null )
				{
					foreach ( XmlNode src_item in items )
					{
						DragDropEffects src_fx = Manager.CanDropItem( e.TargetNode , src_item );
						if ( src_fx != DragDropEffects.None )
						{
							if ( model_set ) src_fx = DragDropEffects.Copy;
							if ( ent_fx == DragDropEffects.None ) ent_fx = src_fx;
							else if ( ent_fx != src_fx ) 
							{
								ent_fx = DragDropEffects.None;
								break;
							}
						}
					}
					if ( ent_fx == DragDropEffects.Move ) 
					{
						if (( e.DragArgs.KeyState & 8 ) == 8  ) ent_fx = DragDropEffects.Copy;
						if (( e.DragArgs.KeyState & 40 ) == 40) ent_fx = DragDropEffects.Link;
					}
				}
			}

			e.DragArgs.Effect = ent_fx;
		}

		/// <summary>
		/// Needs a target node. DROP triggers on the target must return no process or a Completed
		/// one. Copy and Link both import the items through PasteData, Move relocates them, and any
		/// other effect does nothing. The effect used is the one DragOver last set.
		/// </summary>
		protected void Hdl_DnD_Drop(object sender, IWorkspaceForm.DragDropEventArgs e)
		{
			if ( e.DragArgs.Data != null && e.TargetNode != null )
			{
				DataObject da = (DataObject) e.DragArgs.Data;
				DataPacket pkt = da.GetDataPresent( "ToolInterfaces.DataPacket" ) ? GMan.QueryToolsForDataPacket( da ) : null;
				if ( pkt == null )
				{
					pkt = GMan.QueryToolsForDataPacket( da );
				}
				if ( pkt != null )
				{
					ActionProcess procStatus = Manager.RunTriggers( e.TargetNode , "DROP" , null  );
					if ( procStatus == null ||
						( procStatus != null && procStatus.Status == ExecutionStatus.Completed ) )
					{
						switch ( e.DragArgs.Effect )
						{
							case DragDropEffects.Copy :
							case DragDropEffects.Link :
								PasteData( e.TargetNode , pkt );
								break;
							case DragDropEffects.Move :
								MoveData( e.TargetNode , pkt );
								break;
						}
					}
				}
			}
		}
		/// <summary>
		/// A link is not entered as a folder. Its target is resolved, gets ACTIVATE triggers and is
		/// shown by the workspace. An unresolved link does nothing. Any other node runs ACTIVATE
		/// and becomes the displayed root.
		/// </summary>
		protected void Hdl_RootItem(object sender, IWorkspaceForm.DisplayEventArgs e)
		{
			if ( Manager.GetNodeType( e.ParentItem ) == DataToolTypes.DTT_Link )
			{
				XmlNode resolved_item = GMan.ResolveDataLink( (XmlNode) e.ParentItem );
				if ( resolved_item != null )
				{
					Manager.RunTriggers( resolved_item , "ACTIVATE" , null );
					this.myWorkspace.ShowItem( resolved_item );
				}
			}
			else
			{
				Manager.RunTriggers( e.ParentItem , "ACTIVATE" , null );
				this.RootItem = e.ParentItem;
			}
		}
		/// <summary>
		/// Copies the contents of the event's list into UserSelection rather than keeping the list
		/// itself. A null selection leaves it empty. SELECT triggers run only for a single item,
		/// and the original arguments are forwarded unchanged.
		/// </summary>
		protected void Hdl_SelectionChange(object sender, IWorkspaceForm.SelectionEventArgs e)
		{
			//
			// Manually set the selection array
			//
			this.UserSelection.Clear();
			ArrayList CurrentSelection = e.Selection;
			if ( CurrentSelection != null ) 
			{
				this.UserSelection.AddRange( CurrentSelection );
				if ( e.Selection.Count == 1 ) Manager.RunTriggers( (XmlNode) e.Selection[0] , "SELECT" , null );
			}

			if ( this.OnSelectionChanged != null ) this.OnSelectionChanged( this , e );
			
			//
			// Refresh contextMenu for clicks
			//
			RefreshStatusLbl();
			RefreshContextMenu();
		}

		private void Hdl_GMan_UndoPerformed(GeneralManager gm , UserOperation op , UserOperation op2 )
		{
			// Assigning the same root again re-runs the setter. That rebuilds the display, resets
			// the selection to the root and refreshes the menu and status after an undo or redo.
			this.RootItem = this.myRootItem;
		}

		/// <summary>
		/// Only reloads of this window's own source are handled. Invoke runs ResetContent on the UI
		/// thread and waits for it to finish.
		/// </summary>
		private void Hdl_ProjectReloaded( IDataManager gm , IDataSource source )
		{
			if ( source == this.Source ) 
				this.Invoke( new DBExplorer.RefreshHandler( this.ResetContent ) );
		}
		
		private void Hdl_ItemCreated( XmlNode NewItem )
		{
			IWorkspaceForm.ItemEventArgs e = new IWorkspaceForm.ItemEventArgs();
			e.NewItem = NewItem;
			e.OldItem = null;
			if ( this.OnItemAdded != null ) this.OnItemAdded( this , e );
		}
		private void Hdl_ItemChanged( XmlNode ItemBef , XmlNode ItemAft )
		{
			IWorkspaceForm.ItemEventArgs e = new IWorkspaceForm.ItemEventArgs();
			e.NewItem = ItemAft;
			e.OldItem = ItemBef;
			if ( this.OnItemChanged != null ) this.OnItemChanged( this , e );
		}
		/// <summary>
		/// Every deletion is forwarded to ItemDeleted, whichever folder is shown.
		/// </summary>
		private void Hdl_ItemDeleted( XmlNode OldItm , XmlNode RootItm )
		{
			//
			// the folder shown deleted, the explorer shows the item that held it (a moved item has no parent here)
			//
			if ( OldItm == myRootItem && RootItm.ParentNode != null ) this.Invoke( (MethodInvoker) delegate { this.RootItem = RootItm.ParentNode; } );
			IWorkspaceForm.ItemEventArgs e = new IWorkspaceForm.ItemEventArgs();
			e.NewItem = null;
			e.OldItem = OldItm;
			if ( this.OnItemDeleted != null ) this.OnItemDeleted( this , e );
		}
		/// <summary>
		/// Serves both as the DropDownOpening handler of mirrored link buttons and as the Click
		/// handler of nested submenus. The menu is rebuilt every time.
		/// </summary>
		private void Hdl_SelectLink( object sender, System.EventArgs e)
		{
			ToolStripDropDownItem dd = (ToolStripDropDownItem) sender;
			AddDropDownMenu( dd );
		}
		/// <summary>
		/// The Tag holds the target node that AddDropDownMenu stored on the menu item.
		/// </summary>
		private void Hdl_CreateLink( object sender, System.EventArgs e)
		{
			ToolStripItem itm = (ToolStripItem) sender;
			CreateLink( (XmlNode) itm.Tag );
		}
		/// <summary>
		/// Subscribers get the current clipboard contents first, or empty arguments when the
		/// clipboard holds no recognised packet. Then they get the current selection.
		/// </summary>
		private void Hdl_DBExplorer_Activated(object sender, System.EventArgs e)
		{
			//
			// when coming back from elsewhere, check the clipboard and selection statuses
			//
			IDataObject da = Clipboard.GetDataObject();
			DataPacket pkt = ( da != null ) ? GMan.QueryToolsForDataPacket( (DataObject) da ) : null;
			IWorkspaceForm.SelectionEventArgs e_clip;
			if ( pkt != null )
			{
				e_clip = new IWorkspaceForm.SelectionEventArgs( pkt.Items );
			}
			else
			{
				e_clip = new IWorkspaceForm.SelectionEventArgs();
			}

			if ( this.OnClipboardChanged != null ) this.OnClipboardChanged( this , e_clip );
			IWorkspaceForm.SelectionEventArgs e_sel = new IWorkspaceForm.SelectionEventArgs( this.UserSelection );
			if ( this.OnSelectionChanged != null ) this.OnSelectionChanged( this , e_sel );
		}
		private void Hdl_ExplorerToolBars_CreateFolder(object sender, System.EventArgs e)
		{
			CreateFolder();
		}
		/// <summary>
		/// Moves up only when the parent is an element. At the document element the parent is the
		/// XmlDocument, so the view stays where it is.
		/// </summary>
		private void Hdl_ExplorerToolBars_GoToParent(object sender, System.EventArgs e)
		{
			XmlNode itm = this.RootItem.ParentNode;
			if ( itm.NodeType == XmlNodeType.Element ) this.RootItem = itm;
		}
		/// <summary>
		/// Acts only on a single selection. Nothing happens when the link does not resolve.
		/// </summary>
		private void Hdl_ExplorerToolBars_ShowTarget(object sender, System.EventArgs e)
		{
			if ( UserSelection.Count == 1 )
			{
				XmlNode actual = (XmlNode) UserSelection[0];
				XmlNode target = GMan.ResolveDataLink( actual );
				if ( target != null ) myWorkspace.ShowItem( target );
			}
		}
		private void Hdl_ExplorerToolBars_EditItem(object sender, System.EventArgs e)
		{
			EditItem();
		}
		/// <summary>
		/// Unlike the TreeVisible setter, these two handlers do not raise OnRefresh.
		/// </summary>
		private void Hdl_ExplorerToolBars_ShowTree(object sender, System.EventArgs e)
		{
			this.Tree.Visible = true;
			splitContainer1.Panel1Collapsed = false;
		}
		private void Hdl_ExplorerToolBars_HideTree(object sender, System.EventArgs e)
		{
			this.Tree.Visible = false;
			splitContainer1.Panel1Collapsed = true;
		}
		private void Hdl_ExplorerToolBars_DeleteSelection(object sender, System.EventArgs e)
		{
			//
			// do the work
			//
			IWorkspaceForm.SelectionEventArgs emptySel = new IWorkspaceForm.SelectionEventArgs( null );

			// DeleteSelection clears UserSelection itself, which is why empty arguments are sent
			// afterwards.
			DeleteSelection( UserSelection , true );

			//
			// notify the empty selection
			//
			if ( this.OnSelectionChanged != null ) this.OnSelectionChanged( this , emptySel );
		}
		private void Hdl_ExplorerToolBars_CreateItem(object sender, ExplorerToolBars.NewItemRequestedEventArgs e)
		{
			AddItem( e.Model );
		}
		private void Hdl_ExplorerToolBars_CreateSeries(object sender, ExplorerToolBars.NewItemRequestedEventArgs e)
		{
			AddSeries( e.Model );
		}
		private void Hdl_ExplorerToolBars_SelectLink(object sender, ExplorerToolBars.NewLinkRequestedEventArgs e)
		{
			ToolStripDropDownItem dd = (ToolStripDropDownItem) sender;
			AddDropDownMenu( dd );
		}
		private void Hdl_ExplorerToolBars_PrintItem(object sender, System.EventArgs e)
		{
			// The preview is built from the whole current selection.
			new PrintPreview( (GeneralManager)Manager.Container , this.UserSelection ).Show( this.MdiParent );
		}
		/// <summary>
		/// Relies on RenderingContext, which the first RootItem assignment creates. A different
		/// handler replaces the renderer, and the root is announced again with its children so the
		/// new renderer gets filled. The mode is applied in both cases.
		/// </summary>
		private void Hdl_ExplorerRendererBars_RendererChanged(object sender, ExplorerRendererBars.RendererChangedEventArgs e)
		{
			if ( e.Renderer != RenderingContext.handler )
			{
				TerminateRenderer();

				ActivateRenderer( e.Renderer );
				IWorkspaceForm.DisplayEventArgs event_args = new IWorkspaceForm.DisplayEventArgs( this.myRootItem );
				event_args.DisplayedItems = Manager.GetChildNodes( this.myRootItem );
				if ( OnRootChanged != null ) OnRootChanged( this , event_args );
				if ( event_args != null ) event_args.Dispose();
			}
			RenderingContext.renderer.SetMode( e.Mode );
		}
		private void Hdl_ExplorerToolBars_CopySelection(object sender, System.EventArgs e)
		{
			// Passing false clears any pending cut.
			CopyData( false );
		}
		private void Hdl_ExplorerToolBars_CutSelection(object sender, System.EventArgs e)
		{
			CopyData( true );
		}
		/// <summary>
		/// Cut items are moved only when every item in the packet reports Move for a drop into the
		/// current folder. Otherwise they are imported as copies. For example, after cutting two
		/// items, the first paste into a folder accepting both moves them; a second paste then
		/// copies, because ItemsToBeCut is null.
		/// </summary>
		private void Hdl_ExplorerToolBars_PasteClipboard(object sender, System.EventArgs e)
		{
			IDataObject da = Clipboard.GetDataObject();
			DataPacket pkt = GMan.QueryToolsForDataPacket( (DataObject) da );
			if ( pkt != null ) 
			{
				//
				// items cut are moved where a drag would move them, once
				//
				if ( ItemsToBeCut != null && pkt.Items.Cast<XmlNode>().All( n => Manager.CanDropItem( this.myRootItem , n ) == DragDropEffects.Move ) )
				{
					this.MoveData( this.myRootItem , pkt );
					ItemsToBeCut = null;
				}
				else this.PasteData( this.myRootItem , pkt );
			}
		}
		private void Hdl_ExplorerToolBars_WhereUsedQuery(object sender, System.EventArgs e)
		{
			if ( UserSelection.Count == 1 )
			{
				XmlNode target = (XmlNode) UserSelection[0];
				SearchForm request = new SearchForm( "//*[@" + "TARGETNODE" + "='" + target.Attributes["ID"].Value + "']" );
				request.Show( this.MdiParent );
			}
		}
		private void Hdl_ExplorerToolBars_SearchItems(object sender, System.EventArgs e)
		{
			SearchForm request;
			// A single selected item limits the search to that item. Otherwise the search has no
			// starting item.
			if ( this.UserSelection.Count == 1 )
				request = new SearchForm( (XmlNode)UserSelection[0] );
			else
				request = new SearchForm();
			request.Show( this.MdiParent );
		}
		private void Hdl_ExplorerToolBars_ShowHistory(object sender, System.EventArgs e)
		{
			if ( this.UserSelection.Count == 1 )
			{
				// Shows the changes of the single selected item against the source's baseline.
				ItemChangesViewer vc = new ItemChangesViewer( (XmlNode)UserSelection[0] , this.DB.SourceHandler.Baseline );
				vc.Show( this.MdiParent );
			}
		}
		private void Hdl_ContextMenu_Click(object sender, System.EventArgs e)
		{
			// The Tag is the tool bar button mirrored by RefreshContextMenu.
			ToolStripItem m = (ToolStripItem) sender;
			ToolStripItem n = (ToolStripItem) m.Tag;
			n.PerformClick();
		}
		private void Hdl_ContextMenu_Trigger(object sender, System.EventArgs e)
		{
			ToolStripItem m = (ToolStripItem) sender;
			// A null ACTION does nothing. Otherwise the action runs with a packet of the whole
			// current selection, not only the item whose triggers were listed.
			string act = (string) m.Tag;
			if ( act != null ) 
			{
				DataPacket dpkt = new DataPacket( this.GMan , this.UserSelection );
				this.GMan.PerformTrigger( act , null , dpkt );
			}
		}

		#endregion

		#region Private stuff methods

		/// <summary>
		/// The template must have a NAME attribute. The new item is built from the template, edited
		/// in a NEW properties dialog and added under the current folder only after OK and a
		/// BEFCREATE result that is null or Completed. Every other path cancels the user operation.
		/// </summary>
		private void AddItem( XmlNode Template )
		{
			//
			// we may start an operation here
			//
			this.GMan.StartUserOperation( "Add new item " + Template.Attributes["NAME"].Value );
			XmlNode newItem = Manager.InitItem( Template , this.Source );
			if ( newItem == null ) { GMan.CancelUserOperation(); return; }

			// Do initial ItemProperties
			ItemProperties prop = new ItemProperties( newItem , GMan , FormModes.NEW );
			prop.ShowDialog( this.MdiParent );
			if ( prop.DialogResult == DialogResult.OK )
			{
				// BEFCREATE runs on the new item before it is added to the current folder.
				ActionProcess procStatus = Manager.RunTriggers( newItem , "BEFCREATE" , null );
				if ( procStatus == null || (procStatus != null && procStatus.Status == ExecutionStatus.Completed ) )
				{
					Manager.AddItem( myRootItem , newItem );
					Manager.RunTriggers( newItem , "AFTCREATE" , null );
					GMan.EndUserOperation();
				}
				else GMan.CancelUserOperation();
			}
			else GMan.CancelUserOperation();

			if ( prop != null ) prop.Dispose();
		}
		/// <summary>
		/// Unlike AddItem, BEFCREATE runs on the current folder and before anything is created. The
		/// series is added before its dialog opens, and the dialog's result is not checked, so the
		/// series stays and the operation ends whatever the user chooses.
		/// </summary>
		private void AddSeries( XmlNode Template )
		{
			//
			// we may start an operation here
			//
			this.GMan.StartUserOperation( "Add new series " + Template.Attributes["NAME"].Value );

			ActionProcess procStatus = Manager.RunTriggers( myRootItem , "BEFCREATE" , null );
			if ( procStatus != null && procStatus.Status != ExecutionStatus.Completed ) 
			{
				this.GMan.CancelUserOperation();
				return;
			}

			XmlNode node = this.Manager.AddSeries( myRootItem , Template );
			if ( node != null )
			{
				SeriesProperties prop = new SeriesProperties( node , GMan , FormModes.NEW );
				prop.ShowDialog( this.MdiParent );
				Manager.RunTriggers( node , "AFTCREATE" , null );
				GMan.EndUserOperation();
				prop.Dispose();
			}
			else this.GMan.CancelUserOperation();
		}

		/// <summary>
		/// Adds a link to the target in the current folder. BEFLINK and AFTLINK run on the target.
		/// The operation is ended whether or not the triggers allowed the link.
		/// </summary>
		private void CreateLink( XmlNode target )
		{
			if ( this.myRootItem != null && target != null )
			{
				//
				// we may start an operation here
				//
				this.GMan.StartUserOperation( "Create a new link to " + Manager.GetNodeTypeDescription(target) );

				ActionProcess procStatus = Manager.RunTriggers( target , "BEFLINK" , null );
				if ( procStatus == null || ( procStatus != null && procStatus.Status == ExecutionStatus.Completed ) )
				{
					this.Manager.AddLink( this.myRootItem , target );
					Manager.RunTriggers( target , "AFTLINK" , null );
				}
				GMan.EndUserOperation();
			}
		}
		/// <summary>
		/// A link is resolved so that its target is edited, together with the manager that owns the
		/// target. A clone taken before any change is passed to EditItem as the before state.
		/// BEFEDIT must return no process or a Completed one. Only the folder and default branches
		/// start an operation and can set validDialog, so the series branch ends in
		/// CancelUserOperation.
		/// </summary>
		private void EditItem()
		{
			XmlNode site = null;
			XmlNode bef_edit = null;
			bool validDialog = false;
			DataManager source_m = null;

			if ( UserSelection.Count == 1 )
			{
				site = (XmlNode) UserSelection[0];
				if ( Manager.GetNodeType( site ) == DataToolTypes.DTT_Link )
				{
					source_m = this.GMan.GetDataLinkSource( site );
					site = GMan.ResolveDataLink( site );
				}
				else
				{
					source_m = this.GMan.GetItemSource( site );
				}
				// The clone keeps the values from before the dialog, because the dialog changes
				// the site node itself.
				bef_edit = site.Clone();
			}

			if ( site != null )
			{
				//
				// do the work
				//			
				DataToolTypes itemtype = source_m.GetNodeType( site );
				ActionProcess procRes = source_m.RunTriggers( site , "BEFEDIT" , null );

				if ( procRes == null || ( procRes != null && procRes.Status == ExecutionStatus.Completed ) )
				{
					switch (itemtype)
					{
						case DataToolTypes.DTT_Folder:

							//
							// we may start an operation here
							//
							this.GMan.StartUserOperation( "Edit " + Manager.GetNodeTypeDescription(site) );

							FolderProperties folder = new FolderProperties( site );
							folder.ShowDialog();
							if ( folder.DialogResult == DialogResult.OK ) validDialog = true;
							if ( folder != null ) folder.Dispose();

							break;

						case DataToolTypes.DTT_Series:

							SeriesProperties series = new SeriesProperties( site , GMan , FormModes.EDIT );
							series.ShowDialog( this.MdiParent );
							if ( series != null ) series.Dispose();

							break;

						default:
							//
							// we may start an operation here
							//
							this.GMan.StartUserOperation( "Edit " + Manager.GetNodeTypeDescription(site) );

							XmlNode modelNode = Manager.GetModelNode( site );
							// The item is synchronised with its model before the dialog shows it.
							Manager.SyncItemWithModel( site );
							ItemProperties properties = new ItemProperties( site , GMan , FormModes.EDIT );
							properties.ShowDialog( this.MdiParent );
							if ( properties.DialogResult == DialogResult.OK ) validDialog = true;
							if ( properties != null ) properties.Dispose();

							break;
					}
				}
				if ( validDialog )
				{
					source_m.EditItem( site , bef_edit );
					source_m.RunTriggers( site , "AFTEDIT" , null );
					GMan.EndUserOperation();
				}
				else GMan.CancelUserOperation();
			}
			else GMan.CancelUserOperation();
		}
		/// <summary>
		/// An empty selection changes nothing, not even ItemsToBeCut. A cut keeps a copy of the
		/// selection list. The clipboard and subscribers are updated only when GMan can build a
		/// DataObject.
		/// </summary>
		private void CopyData(bool ItemsMustBeCut)
		{
			if ( !(UserSelection.Count == 0) )
			{
				DataPacket pkt = new DataPacket( GMan , UserSelection );
				if ( ItemsMustBeCut ) ItemsToBeCut = (ArrayList)UserSelection.Clone();
				else ItemsToBeCut = null;
				DataObject da = GMan.QueryToolsForDataObject( pkt );
				if ( da != null )
				{
					IWorkspaceForm.SelectionEventArgs e = new IWorkspaceForm.SelectionEventArgs( UserSelection );
					Clipboard.SetDataObject( da );
					if ( this.OnClipboardChanged != null ) this.OnClipboardChanged( this , e );
				}
			}
		}

		/// <summary>
		/// The import flag is true when the packet comes from a project path other than this
		/// GMan's, so items from another project are imported as foreign. Each item is imported
		/// under Parent within one user operation.
		/// </summary>
		private void PasteData( XmlNode Parent , DataPacket pkt )
		{
			//
			// Parent is the workspace, i.e. no folder is selected
			//
			if ( Parent != null )
			{
				//
				// we may start an operation here
				//
				this.GMan.StartUserOperation( "Paste items" );

				//
				// Ok
				//
				foreach ( XmlNode n in pkt.Items ) 
					GMan.ImportItem( Parent , n , pkt.ProjectPath != this.GMan.ProjectPath );
				
				GMan.EndUserOperation();
			}
		}
		/// <summary>
		/// Within the same project the packet's nodes are used only to look up the live nodes, by
		/// __LINKID__ when present or else by ID. The live node is moved, and a node that cannot be
		/// found is skipped. From another project the items are imported instead.
		/// </summary>
		private void MoveData( XmlNode Parent , DataPacket pkt )
		{
			//
			// Target can't be workspace
			//
			if ( Parent != null )
			{
				//
				// we may start an operation here
				//
				this.GMan.StartUserOperation( "Move items" );

				//
				// Ok
				//
				XmlNode node;
				foreach ( XmlNode n in pkt.Items ) 
				{
					if ( pkt.ProjectPath == this.GMan.ProjectPath )
					{
						if ( n.Attributes[ "__LINKID__" ] != null ) node = GMan.GetNodeById( n.Attributes[ "__LINKID__" ].Value );
						else node = GMan.GetNodeById( n.Attributes[ "ID" ].Value );
						if ( node != null ) Manager.MoveItem( Parent , node );
					}
					else 
					{
						GMan.ImportItem( Parent , n , true );
					}
				}
				GMan.EndUserOperation();
			}
		}

		/// <summary>
		/// The new folder is created inside the current folder within one user operation. Null is
		/// passed as the second argument.
		/// </summary>
		private void CreateFolder()
		{

			//
			// we may start an operation here
			//
			this.GMan.StartUserOperation( "Create folder" );

			//
			// do the work inside the DataManager object
			//
			Manager.CreateFolder( myRootItem , null );
			GMan.EndUserOperation();
		}
		/// <summary>
		/// Answering No returns before any operation starts. Items are processed from last to
		/// first; with three items the indices are 2, 1, 0. An item whose BEFDEL trigger does not
		/// complete is kept, yet the list is cleared in every case, and an empty list still opens
		/// and ends an empty operation.
		/// </summary>
		private void DeleteSelection( ArrayList Items , bool askConfirmation )
		{
			if ( askConfirmation )
				if ( MessageBox.Show("Do you really want to delete the selection ?","Confirm Deletion",
					MessageBoxButtons.YesNo,MessageBoxIcon.Warning) == DialogResult.No ) return;

			//
			// we may start an operation here
			//
			GMan.StartUserOperation( "Delete selection" );

			int i = Items.Count - 1;
			if ( i >= 0 )
			{
				do
				{
					ActionProcess procStatus = Manager.RunTriggers( (XmlNode) Items[i] , "BEFDEL" , null );
					if ( procStatus == null || ( procStatus != null && procStatus.Status == ExecutionStatus.Completed ) )
					{
						Manager.DeleteItem( (XmlNode) Items[i] );
					}
					--i;
				}
				while (i >= 0);
			}
			Items.Clear();
			GMan.EndUserOperation();
		}
		/// <summary>
		/// A renderer named by the node's render settings replaces the current one when it differs.
		/// Without one, the handler saved in UserDefinedRenderingContext is activated again. A
		/// non-empty mode from the settings wins; otherwise the saved mode and options are used.
		/// RenderingContext must already exist.
		/// </summary>
		private void GetRenderSettings( XmlNode n )
		{
			if ( n == null ) return;
			DataToolBox.RenderSettings sets = GMan.GetRenderSettings( n );

			//
			// we may have assigned a schema property to switch between renderers
			//
			DataToolBox.RendererHandler hdl = sets.Renderer;
			if ( hdl != null )
			{
				if ( hdl != RenderingContext.handler ) { TerminateRenderer(); ActivateRenderer( hdl ); }
			}
			else
			{
				RendererContext cxt = this.UserDefinedRenderingContext;
				if ( cxt.handler != RenderingContext.handler )
				{
					ActivateRenderer( cxt.handler );
				}
			}
			if ( sets.Mode != null && sets.Mode != "" ) RenderingContext.renderer.SetMode( sets.Mode , sets.Options );
			else 
			{
				RendererContext cxt = this.UserDefinedRenderingContext;
				RenderingContext.renderer.SetMode( cxt.mode , cxt.options );
			}
		}
		/// <summary>
		/// Creates both contexts the first time, binding the shared menu and Panel2. It then points
		/// the data context at a packet holding only Item. When no renderer is active yet, it
		/// activates the "List view" renderer if GMan has one.
		/// </summary>
		private void BuildRendererContext( XmlNode Item )
		{
			Baseline bl = (Baseline)myWorkspace.Baseline;
			if ( RenderingContext == null )
			{
				RenderingContext = new RendererContext( this );
				RenderingContext.Menu = this.contextMenuStrip1;
				RenderingContext.ParentControl = this.splitContainer1.Panel2;
				UserDefinedRenderingContext = new RendererContext( this );
			}
			ArrayList sel = new ArrayList();
			sel.Add( Item );
			RenderingContext.DataContext = new DataPacket( GMan , sel );
			if ( RenderingContext.renderer == null )
			{
				DataToolBox.RendererHandler hdl = (RendererHandler) GMan.Renderers[ "List view" ];
				if ( hdl != null ) ActivateRenderer( hdl );
			}
			sel = null;
		}
		/// <summary>
		/// Sets the handler first and then reads the renderer from the context. Saved profile
		/// settings are applied under the handler's name, and the context is copied into
		/// UserDefinedRenderingContext so that GetRenderSettings can return to this renderer. The
		/// renderer's own tool strip items are added to the renderer bar.
		/// </summary>
		private void ActivateRenderer( DataToolBox.RendererHandler hdl )
		{
			RenderingContext.handler = hdl;
			RendererContext cxt = RenderingContext;
			IRenderer rdr = cxt.renderer;
			rdr.Init( cxt );
			rdr.ApplyUserSettings( Profile.RendererSettings[hdl.Name] );
			RenderingContext.CopyTo( this.UserDefinedRenderingContext );
			rdr.ItemSelectionChanged += new IWorkspaceForm.SelectionEventHandler( Hdl_SelectionChange );
			rdr.ItemDrag    += new IWorkspaceForm.DragDropEventHandler( Hdl_DnD_ItemDrag );
			rdr.Drop        += new IWorkspaceForm.DragDropEventHandler( Hdl_DnD_Drop );
			rdr.DragOver    += new IWorkspaceForm.DragDropEventHandler( Hdl_DnD_DragOver );
			rdr.RootItemChanged += new IWorkspaceForm.DisplayEventHandler( Hdl_RootItem );
			ToolStripItem [] tsi = RendererItems.Get( rdr );
			if ( tsi != null ) 
			{
				//
				// store the renderers' toolstrip items for future resolution
				//
				RenderersButtons.AddRendererItems( tsi );
			}
		}
		/// <summary>
		/// Works only when a renderer is active. It empties Panel2, removes the renderer's tool
		/// strip items and stores its settings in the profile, replacing any earlier entry for the
		/// same handler name. It then clears the handler.
		/// </summary>
		private void TerminateRenderer()
		{
			if ( RenderingContext != null && RenderingContext.renderer != null )
			{
				this.splitContainer1.Panel2.Controls.Clear();

				//
				// Remove renderers toolstrips
				//
				this.RenderersButtons.ClearRendererItems();

				object settings = RenderingContext.renderer.GetUserSettings();
				if ( settings != null )
				{
					if ( Profile.RendererSettings[ RenderingContext.handler.Name ] != null )
						Profile.RendererSettings.Remove(RenderingContext.handler.Name);
					Profile.RendererSettings.Add(RenderingContext.handler.Name, settings);
				}
				RenderingContext.handler = null;
			}
		}
		/// <summary>
		/// The button's Tag must be a ButtonInfo. Children named TargetNodeName become menu items
		/// that create a link, unless they carry TARGETNODE or lie on the ancestor chain of
		/// btn_info.Item. Other children that have children become submenus built recursively and
		/// removed when they end up empty. Each menu item's text is the value of the node's first
		/// attribute.
		/// </summary>
		private void AddDropDownMenu( ToolStripItem btn )
		{
			ButtonInfo btn_info = (ButtonInfo) btn.Tag;
			ToolStripDropDownItem dd = (ToolStripDropDownItem) btn;

			dd.DropDownItems.Clear();
			foreach( XmlNode tmp in btn_info.Item.ChildNodes )
			{
				if ( tmp.Name == btn_info.TargetNodeName )
				{
					//
					// Don't link to yourself or to an ancestor
					//
					bool is_ancestor = false;
					XmlNode walker = btn_info.Item;
					while ( !is_ancestor && walker != null )
					{
						is_ancestor = ( tmp == walker );
						walker = walker.ParentNode;
					}
					if ( tmp.Attributes[ "TARGETNODE" ] == null && !is_ancestor ) 
					{
						ToolStripDropDownItem sm = (ToolStripDropDownItem) dd.DropDownItems.Add( tmp.Attributes[0].Value );
						sm.Tag = tmp;
						sm.Click += new System.EventHandler( Hdl_CreateLink );
					}
				}
				else if ( tmp.HasChildNodes ) 
				{
					ButtonInfo sub_info = new ButtonInfo();
					sub_info.Item             = tmp;
					sub_info.TargetNodeName   = btn_info.TargetNodeName;
					ToolStripDropDownItem sm = (ToolStripDropDownItem) dd.DropDownItems.Add( tmp.Attributes[0].Value );
					sm.Tag = sub_info;
					sm.Click += new System.EventHandler( Hdl_SelectLink );
					AddDropDownMenu( sm );
					if ( sm.DropDownItems.Count == 0 ) dd.DropDownItems.Remove( sm );
				}
			}
		}

		/// <summary>
		/// Only Edit events are handled. Other baseline event types are ignored.
		/// </summary>
		private void BaselineHandler( object bl , BaselineEventArgs e )
		{
			// An item the baseline changed itself (a restored value) is shown as an edited one
			if ( e.Type == BaselineEventType.Edit ) Hdl_ItemChanged( e.Item , e.Item );
		}
		/// <summary>
		/// The context menu copies only enabled buttons, so it is rebuilt when access rights
		/// change.
		/// </summary>
		private void AccessRightsHandler()
		{
			RefreshContextMenu();
		}
		#endregion
	}
}
