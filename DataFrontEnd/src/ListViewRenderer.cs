/*
 * Shows the child XML nodes of one parent in a Windows Forms list view, with an optional edit form
 * below or above the list, and forwards the list's selection, drag and drop and double-click to
 * the host as renderer events. Init builds the controls and subscribes to the host form and
 * workspace, and it must run before any other member; Terminate removes the same stored delegates.
 * Host notifications are marshalled onto the list's thread and feed one refresh sequence:
 * BeginUpdate clears rows and rebuilds columns when the model node changes, Refresh adds a row per
 * node in Content, BuildForm fills the editor, and then the column layout is saved. Columns are
 * described by three parallel lists, AttrList, BitmapMakers and StringMakers, which
 * FillListViewItem walks with a shared index.
 */
namespace DataFrontEnd
{
    public partial class ListViewRenderer : RendererInterfaces.IRenderer
    {
        System.Windows.Forms.TableLayoutPanel pnl;
        System.Windows.Forms.TableLayoutPanel pnlForm;
        System.Windows.Forms.Label listTitle;
        System.Windows.Forms.SplitContainer split;
        System.Windows.Forms.Button btnSave;

        System.Windows.Forms.ToolStripButton btnShowForm;
        System.Windows.Forms.ToolStripButton btnShowFilters;

        System.Drawing.Image ImageNoForm;
        System.Drawing.Image ImageForm;

        /// <summary>
        /// The two toolbar items registered with the host under this renderer: index 0 is the
        /// show-form toggle and index 1 is the filter toggle.
        /// </summary>
        System.Windows.Forms.ToolStripItem[] tsOptions;

        /// <summary>
        /// Whether the edit form is shown. It is set by the "showform" option in SetMode or by the
        /// toolbar toggle, and the selection and update handlers check it before rebuilding the
        /// form.
        /// </summary>
        bool ShowForm;

        DataToolBox.ItemEditor DTBForm;
        DataToolBox.SeriesEditor SeriesEditForm;
        ExListView listDB;
        /// <summary>
        /// Starts as Icons in Init. SetMode only switches the view when the requested name differs
        /// from this value.
        /// </summary>
        ListViewRendererModes CurrentMode;
        System.Xml.XmlNode CurrentParent;
        /// <summary>
        /// The model node the current columns were built from. BeginUpdate rebuilds the columns
        /// only when the displayed parent's model node is a different object.
        /// </summary>
        System.Xml.XmlNode CurrentModel;
        /// <summary>
        /// AttrList, BitmapMakers and StringMakers are filled together by AddAttribute, so entry k
        /// of each belongs to the same leaf attribute column. FillListViewItem reads them by that
        /// shared index, which means they must be cleared and filled in step.
        /// </summary>
        System.Collections.ArrayList AttrList;
        System.Collections.ArrayList BitmapMakers;
        System.Collections.ArrayList StringMakers;

        /// <summary>
        /// XML nodes of the selected rows, or in column selection the Tag of the clicked column's
        /// first cell. An empty list makes the form edit CurrentParent instead.
        /// </summary>
        System.Collections.ArrayList Selection;
        System.Collections.ArrayList Content;
        /// <summary>
        /// Maps a parent node name, or "__root__" when no parent is set, to a
        /// ColumnsSettingsHandler that holds the column layout for that parent type. This same
        /// table is handed out by GetUserSettings and taken back by ApplyUserSettings.
        /// </summary>
        System.Collections.Hashtable ColumnsSettings;
        /// <summary>
        /// Maps each displayed XML node to its row, so edits and deletions can find the row.
        /// Hashtable.Add throws on a duplicate key, so the map must be cleared before rows are
        /// rebuilt, and a node may appear only once in Content.
        /// </summary>
        System.Collections.Hashtable ListViewItems;
        System.Windows.Forms.ImageList CurrentThumbnails;
        

        RendererInterfaces.IRendererContext myContext;
        ToolInterfaces.IDataModel myDataModel;
        /// <summary>
        /// Index of the column currently highlighted by a header click, where 0 means none. The
        /// next click uses it to restore that column's colors.
        /// </summary>
        int previousSelectedColumn;

        System.Drawing.Font myFont;

        /// <summary>
        /// Target node computed by the last DragOver. DragDrop reuses it and does not look up the
        /// item under the pointer again.
        /// </summary>
        System.Xml.XmlNode DropNode;

        /// <summary>
        /// The handlers are created once and kept in fields so that Terminate removes exactly the
        /// delegate instances that Init added.
        /// </summary>
        ToolInterfaces.IWorkspaceForm.ItemEventHandler DBExplorer_AddItem_Hdl;
        ToolInterfaces.IWorkspaceForm.ItemEventHandler DBExplorer_EditItem_Hdl;
        ToolInterfaces.IWorkspaceForm.ItemEventHandler DBExplorer_DeleteItem_Hdl;
        ToolInterfaces.IWorkspaceForm.ItemEventHandler DBExplorer_UnDeleteItem_Hdl;
        ToolInterfaces.IWorkspaceForm.DisplayEventHandler DBExplorer_RootItemChanged_Hdl;
        ToolInterfaces.IWorkspace.DatabaseEventHandler Workspace_DatabaseSaved_Hdl;
        ToolInterfaces.IWorkspace.BaselineEventHandler Workspace_BaselineReferenceChanged_Hdl;

        #region Events

        /// <summary>
        /// These properties return the live internal lists, not copies.
        /// </summary>
        public System.Xml.XmlNode ParentItem { get { return CurrentParent; } }
        public System.Collections.ArrayList SelectedItems { get { return Selection; } }
        public System.Collections.ArrayList Items { get { return Content; } }

        /// <summary>
        /// Maps CurrentMode to the name that SetMode accepts. Any value without its own case, Icons
        /// included, reads as "Icons".
        /// </summary>
        public string Mode
        {
            get
            {
                switch (CurrentMode)
                {
                    case ListViewRendererModes.Details: return "Details";
                    case ListViewRendererModes.Tiles: return "Tiles";
                    case ListViewRendererModes.Vertical: return "Vertical";
                    case ListViewRendererModes.Evolution: return "Evolution";
                }
                return "Icons";
            }
        }


        public event ToolInterfaces.IWorkspaceForm.DisplayEventHandler OnRootItemChanged;
        public event ToolInterfaces.IWorkspaceForm.SelectionEventHandler OnItemSelectionChanged;
        public event ToolInterfaces.IWorkspaceForm.DragDropEventHandler OnDrop;
        public event ToolInterfaces.IWorkspaceForm.DragDropEventHandler OnDragOver;
        public event ToolInterfaces.IWorkspaceForm.DragDropEventHandler OnItemDrag;

        /// <summary>
        /// Each public event forwards add and remove to the matching On... event, which is the one
        /// raised inside this class.
        /// </summary>
        public event ToolInterfaces.IWorkspaceForm.DisplayEventHandler RootItemChanged
        {
            add { OnRootItemChanged += value; }
            remove { OnRootItemChanged -= value; }
        }

        public event ToolInterfaces.IWorkspaceForm.SelectionEventHandler ItemSelectionChanged
        {
            add { OnItemSelectionChanged += value; }
            remove { OnItemSelectionChanged -= value; }
        }

        public event ToolInterfaces.IWorkspaceForm.DragDropEventHandler Drop
        {
            add { OnDrop += value; }
            remove { OnDrop -= value; }
        }

        public event ToolInterfaces.IWorkspaceForm.DragDropEventHandler DragOver
        {
            add { OnDragOver += value; }
            remove { OnDragOver -= value; }
        }

        public event ToolInterfaces.IWorkspaceForm.DragDropEventHandler ItemDrag
        {
            add { OnItemDrag += value; }
            remove { OnItemDrag -= value; }
        }

        #endregion Events

        #region Constructor

        public ListViewRenderer()
            : base()
        {
        }

        #endregion Constructor

        #region IRenderer interface

        /// <summary>
        /// Creates the collections, controls and delegates that the rest of the class uses without
        /// null checks. The title and list go into pnl, which is added to the host's parent
        /// control. The split container and form panel are built here but only attached by SetMode
        /// when the form is shown.
        /// </summary>
        public void Init(RendererInterfaces.IRendererContext Context)
        {
            myContext = Context;
            myDataModel = Context.ParentForm.Model;
            Content = new System.Collections.ArrayList();
            Selection = new System.Collections.ArrayList();
            CurrentMode = ListViewRendererModes.Icons;
            previousSelectedColumn = 0;

            myFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8, System.Drawing.FontStyle.Bold);

            ListViewItems = new System.Collections.Hashtable();
            BitmapMakers = new System.Collections.ArrayList();
            StringMakers = new System.Collections.ArrayList();
            AttrList = new System.Collections.ArrayList();

            tsOptions = new System.Windows.Forms.ToolStripItem[2];

            #region Bouton "Afficher le formulaire"

            btnShowForm = new System.Windows.Forms.ToolStripButton();
            btnShowForm.Name = "btnShowForm";
            btnShowForm.Dock = System.Windows.Forms.DockStyle.Top;
            btnShowForm.Text = "Show edit form";
            btnShowForm.CheckOnClick = true;
            btnShowForm.Click += new System.EventHandler(Form_btnShowFormClick);

            // Both toggle images come from the DBExplorer resources. ImageForm is shown while the
            // form is hidden and ImageNoForm while it is shown (see Form_btnShowFormClick).
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBExplorer));

            ImageForm = (System.Drawing.Image)(resources.GetObject("view_form"));
            btnShowForm.Image = ImageForm;
            ImageNoForm = (System.Drawing.Image)(resources.GetObject("view_noform"));
            tsOptions[0] = btnShowForm;

            #endregion Bouton "Afficher le formulaire"

            #region Bouton "Afficher les filtres"

            btnShowFilters = new System.Windows.Forms.ToolStripButton();
            btnShowFilters.Name = "btnShowFilters";
            btnShowFilters.Dock = System.Windows.Forms.DockStyle.Top;
            btnShowFilters.Text = "Activate filters";
            btnShowFilters.CheckOnClick = true;
            btnShowFilters.Enabled = true;
            btnShowFilters.Click += new System.EventHandler(Form_btnShowFiltersClick);
            tsOptions[1] = btnShowFilters;

            #endregion Bouton "Afficher les filtres"

            // The whole item array is registered with this renderer as key, so both buttons are
            // added to the host toolbar together.
            Context.ParentForm.ToolBarItems.Add(this, tsOptions);
            

            #region Panel du renderer

            // Panel dans le cas où l'on a le formulaire
            pnl = new System.Windows.Forms.TableLayoutPanel();
            // Only row 0 gets a style: a fixed 30-pixel band for the title label. Row 1 holds
            // either the list or the split container.
            pnl.ColumnCount = 1;
            pnl.RowCount = 2;
            pnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute,30.0F));
            pnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent,100.0F));
            pnl.Dock = System.Windows.Forms.DockStyle.Fill;
            pnl.AutoSize = true;

            // Form area: the item editor fills the first column and the apply button takes a fixed
            // 50-pixel second column.
            pnlForm = new System.Windows.Forms.TableLayoutPanel();
            pnlForm.ColumnCount = 2;
            pnlForm.RowCount = 1;
            pnlForm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent,100.0F));
            pnlForm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent,90.0F));
            pnlForm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute,50.0F));
            pnlForm.AutoSize = true;
            pnlForm.Dock = System.Windows.Forms.DockStyle.Fill;

            

            DTBForm = new DataToolBox.ItemEditor(Context.DataContext.Manager);
            DTBForm.UserSettings = Context.ParentForm.Workspace.UserProfileForAttributes;
            DTBForm.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlForm.Controls.Add(DTBForm,0,0);

            // The series editor is configured here but never placed in pnlForm. UpdateSelectedItem
            // compares its Series with each updated node.
            SeriesEditForm = new DataToolBox.SeriesEditor(Context.DataContext.Manager);
            SeriesEditForm.UserSettings = Context.ParentForm.Workspace.UserProfileForAttributes;
            SeriesEditForm.Dock = System.Windows.Forms.DockStyle.Fill;

            btnSave = new System.Windows.Forms.Button();
            btnSave.Name = "btnSave";
            btnSave.Dock = System.Windows.Forms.DockStyle.Fill;
            btnSave.TabIndex = 0;
            btnSave.Text = "Apply changes";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new System.EventHandler(Form_btnSaveClick);
            pnlForm.Controls.Add(btnSave,1,0);

            DTBForm.ToolTip = myContext.ParentForm.Tip;
            DTBForm.BgColor = myDataModel.ModelColor;

            split = new System.Windows.Forms.SplitContainer();
            split.Orientation = System.Windows.Forms.Orientation.Horizontal;
            split.SplitterDistance = pnl.Height / 2;
            // The form panel goes into Panel2 by default. SetMode moves it to Panel1 when the
            // "formposition" option is "top".
            split.Panel2.Controls.Add(pnlForm);
            split.Dock = System.Windows.Forms.DockStyle.Fill;

            listTitle = new System.Windows.Forms.Label();
            listTitle.BackColor = System.Drawing.Color.Black;
            listTitle.ForeColor = System.Drawing.Color.White;
            listTitle.Padding = new System.Windows.Forms.Padding(2);
            listTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            listTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            listTitle.Font = new System.Drawing.Font("Arial", 12F,System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            listTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            listTitle.AutoSize = false;
            listTitle.AutoEllipsis = true;
            // PaintLabel draws the title's background, icon and text itself.
            listTitle.Paint += new System.Windows.Forms.PaintEventHandler(PaintLabel);

            #endregion Panel du renderer

            listDB = new ExListView();
            listDB.Dock = System.Windows.Forms.DockStyle.Fill;
            listDB.ShowGroups = false;
            listDB.AutoSize = true;
            listDB.AllowDrop = true; 
            listDB.Location = new System.Drawing.Point(1,0);
            listDB.Name = "listDB";
            listDB.Scrollable = true;
            listDB.TabIndex = 0;
            listDB.AllowColumnReorder = true;
            listDB.UseCompatibleStateImageBehavior = false;
            listDB.FullRowSelect = true;
            listDB.HideSelection = false;
            listDB.ContextMenuStrip = Context.Menu;
            // These image lists come from the data model, and GetThumbnail reassigns them whenever
            // it finds an image key.
            listDB.LargeImageList = Context.ParentForm.Model.LargeIcons;
            listDB.SmallImageList = Context.ParentForm.Model.Icons;

            // Sélection d'un élément dans la liste
            listDB.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(listDB_AfterSelect);

            // Démarrage d'un drag & drop
            listDB.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(listDB_ItemDrag);

            // Un drag & drop en cours (pour indiquer si c'est autorisé)
            listDB.DragOver += new System.Windows.Forms.DragEventHandler(listDB_DragOver);

            // Un drag & drop a été validé
            listDB.DragDrop += new System.Windows.Forms.DragEventHandler(listDB_DragDrop);

            // Simple clic (relachement du bouton)
            listDB.MouseClick += new System.Windows.Forms.MouseEventHandler(listDB_MouseClick);

            // Double clic (gérer les double-clics)
            listDB.DoubleClick += new System.EventHandler(listDB_DblClick);

            // Une information dynamique a changé, il faut rafraichir la liste
            listDB.RefreshRequired += new ExListView.RefreshHandler(RefreshAll);

            // Un clic sur l'entête des colonnes
            listDB.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(listDB_ColumnClick);

            DBExplorer_AddItem_Hdl = new ToolInterfaces.IWorkspaceForm.ItemEventHandler(DBExplorer_AddItem);
            DBExplorer_EditItem_Hdl = new ToolInterfaces.IWorkspaceForm.ItemEventHandler(DBExplorer_EditItem);
            DBExplorer_DeleteItem_Hdl = new ToolInterfaces.IWorkspaceForm.ItemEventHandler(DBExplorer_DeleteItem);
            DBExplorer_UnDeleteItem_Hdl = new ToolInterfaces.IWorkspaceForm.ItemEventHandler(DBExplorer_UnDeleteItem);
            DBExplorer_RootItemChanged_Hdl = new ToolInterfaces.IWorkspaceForm.DisplayEventHandler(DBExplorer_RootItemChanged);
            Workspace_DatabaseSaved_Hdl = new ToolInterfaces.IWorkspace.DatabaseEventHandler(Workspace_DatabaseSaved);
            Workspace_BaselineReferenceChanged_Hdl = new ToolInterfaces.IWorkspace.BaselineEventHandler(Workspace_BaselineReferenceChanged);


            // Host notifications may arrive on another thread, so each handler subscribed here
            // passes its work to the list through Invoke.
            Context.ParentForm.ItemAdded += DBExplorer_AddItem_Hdl;
            Context.ParentForm.ItemChanged += DBExplorer_EditItem_Hdl;
            Context.ParentForm.ItemDeleted += DBExplorer_DeleteItem_Hdl;
            Context.ParentForm.ItemUnDeleted += DBExplorer_UnDeleteItem_Hdl;
            Context.ParentForm.RootItemChanged += DBExplorer_RootItemChanged_Hdl;
            Context.ParentForm.Workspace.DatabaseSaved += Workspace_DatabaseSaved_Hdl;
            Context.ParentForm.Workspace.BaselineReferenceChanged += Workspace_BaselineReferenceChanged_Hdl;

            // The list first sits directly in pnl row 1. SetMode moves it into the split container
            // when the form is shown.
            Context.ParentControl.Controls.Add(pnl);
            pnl.Controls.Add(listTitle,0,0);
            pnl.Controls.Add(listDB, 0, 1);
        }

        /// <summary>
        /// Expects the Hashtable produced by GetUserSettings; any other type makes the cast throw.
        /// The table is used as-is and is only read when the next column rebuild calls
        /// RestoreColumnsSettings.
        /// </summary>
        public void ApplyUserSettings(object Settings)
        {
            ColumnsSettings = (System.Collections.Hashtable)Settings;
        }
		public object GetUserSettings()
		{
			// The current layout is stored under the current parent's key first, so the returned
			// table includes column changes made since the last refresh.
			SaveColumnsSettings();
			return ColumnsSettings;
		}


        public void ShowOptionDialog()
        {
        }

        

        /// <summary>
        /// Options are decoded into a table. The keys acted on are background, showform,
        /// formposition and showfilters, and only "yes" or "top" change anything. With null or
        /// empty options, ShowForm and the filter state keep their current values, but the
        /// background image is still reset.
        /// </summary>
        public void SetMode(string Name, string Options)
        {
            listDB.BackgroundImage = null;

            System.Windows.Forms.Panel panelForm = split.Panel2;
            System.Windows.Forms.Panel panelList = split.Panel1;

            if (!string.IsNullOrEmpty(Options))
            {
                // On récupère les options du noeud
                System.Collections.Hashtable opts = RendererInterfaces.RenderersToolBox.DecodeOptions(Options);

                // On recherche une option de type "background"
                if (opts["background"] != null)
                {
                    string file = (string)opts["background"];
                    // The background path is resolved against the workspace, and a path whose file
                    // does not exist is ignored.
                    file = DataToolBox.WorkspaceDef.RelativeToAbsolutePath(file);
                    if (System.IO.File.Exists(file))
                    {
                        listDB.BackgroundImage = System.Drawing.Image.FromFile(file);
                        listDB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                    }
                }


                //On recherche une option de type "showform"

                if (opts["showform"] != null)
                {
                    ShowForm = ((string)opts["showform"] == "yes");
                }

                // On recherche une option de type "formposition"
                if (opts["formposition"] != null && (string)opts["formposition"] == "top")
                {
                    // With "top" the two panels swap roles, so the form sits above the list.
                    // Otherwise the list is in Panel1 and the form in Panel2.
                    panelForm = split.Panel1;
                    panelList = split.Panel2;
                }

                //On recherche une option de type "showfilters"
                if (opts["showfilters"] != null)
                {
                    // Filters apply only in Details view: "showfilters" set to "yes" with any
                    // other mode name turns them off.
                    listDB.SortAndFilter = ((string)opts["showfilters"] == "yes" && Name == "Details");
                }
            }

            btnShowForm.Checked = ShowForm;
            btnShowFilters.Checked = listDB.SortAndFilter;
            // Showing the form moves listDB out of pnl into the list panel of the split container,
            // which then takes row 1. Hiding clears the form panel, detaches the split and puts
            // listDB back in row 1 while layout is suspended.
            if (ShowForm)
            {
                pnl.Controls.Add(split, 0, 1);
                panelForm.Controls.Add(pnlForm);
                panelList.Controls.Add(listDB);

                BuildForm();
            }
            else
            {
                panelForm.Controls.Clear();
                pnl.Controls.Remove(split);

                pnl.SuspendLayout();
                pnl.Controls.Add(listDB, 0, 1);
                pnl.ResumeLayout(true);
            }

            // Si le mode a changé
            if (Name == "Details" && CurrentMode != ListViewRendererModes.Details)
            {
                // Details is the only mode that enables the filter button and reapplies the list's
                // user column settings. A name other than Details, Icons or Tiles leaves the view
                // and CurrentMode unchanged, as does a name equal to the current mode.
                btnShowFilters.Enabled = true;
                CurrentMode = ListViewRendererModes.Details;
                listDB.View = System.Windows.Forms.View.Details;
                listDB.ApplyUserSettings();
            }
            if (Name == "Icons" && CurrentMode != ListViewRendererModes.Icons)
            {
                btnShowFilters.Enabled = false;
                CurrentMode = ListViewRendererModes.Icons;
                listDB.AutoArrange = true;
                listDB.View = System.Windows.Forms.View.LargeIcon;
            }
            if (Name == "Tiles" && CurrentMode != ListViewRendererModes.Tiles)
            {
                btnShowFilters.Enabled = false;
                CurrentMode = ListViewRendererModes.Tiles;
                listDB.AutoArrange = true;
                listDB.View = System.Windows.Forms.View.Tile;
            }
        }

        /// <summary>
        /// Null options keep the form visibility and the filter state as they are, but still clear
        /// the background image.
        /// </summary>
        public void SetMode(string Name)
        {
            SetMode(Name, null);
        }





        /// <summary>
        /// Clears the rows and internal lists, disposes the list, and detaches every host and
        /// workspace handler that Init added, using the stored delegates so each removal matches
        /// its addition.
        /// </summary>
        public void Terminate()
		{
			ClearItems();
			listDB.Dispose();

			ToolInterfaces.IWorkspaceForm ParentForm = myContext.ParentForm;
            ParentForm.ItemAdded -= DBExplorer_AddItem_Hdl;
            ParentForm.ItemChanged -= DBExplorer_EditItem_Hdl;
            ParentForm.ItemDeleted -= DBExplorer_DeleteItem_Hdl;
            ParentForm.ItemUnDeleted -= DBExplorer_UnDeleteItem_Hdl;
            ParentForm.RootItemChanged -= DBExplorer_RootItemChanged_Hdl;
            ParentForm.Workspace.DatabaseSaved -= Workspace_DatabaseSaved_Hdl;
            ParentForm.Workspace.BaselineReferenceChanged -= Workspace_BaselineReferenceChanged_Hdl;

        }


		public string RenderHTML()
		{
			return null;
		}

		#endregion

		#region Events

		/// <summary>
		/// The list raises this once per item whose selection state changes, so the whole selection
		/// is rebuilt from SelectedItems each time. Selection becomes the same list object that is
		/// passed in the event args.
		/// </summary>
		private void listDB_AfterSelect(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
		{
			ToolInterfaces.IWorkspaceForm.SelectionEventArgs args = new ToolInterfaces.IWorkspaceForm.SelectionEventArgs();
			args.Selection = new System.Collections.ArrayList();

			foreach (System.Windows.Forms.ListViewItem i in listDB.SelectedItems)
			{
				args.Selection.Add((System.Xml.XmlNode)(i.Tag));
			}

			Selection = args.Selection;

			if (ShowForm)
			{
				BuildForm();
			}

			if (OnItemSelectionChanged != null)
			{
				OnItemSelectionChanged(this, args);
			}
		}

		/// <summary>
		/// Only packs the selected nodes into a data packet and raises OnItemDrag. Starting an
		/// actual drag operation is left to the subscribers.
		/// </summary>
		private void listDB_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DataToolBox.Baseline b = (DataToolBox.Baseline)myContext.ParentForm.Workspace.Baseline;
			ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
			args.Data = new ToolInterfaces.DataPacket(myContext.ParentForm.DataManager, null);
			args.Data.Items = new System.Collections.ArrayList();

			foreach (System.Windows.Forms.ListViewItem i in listDB.SelectedItems)
			{
				args.Data.Items.Add((System.Xml.XmlNode)(i.Tag));
			}
			
			if(OnItemDrag!=null)
				OnItemDrag(this, args);
		}

		/// <summary>
		/// Resolves the node under the pointer, and over empty space falls back to CurrentParent,
		/// so dropping between rows targets the displayed parent. The result is kept in DropNode
		/// for the drop. Whether the drop is allowed is decided by OnDragOver subscribers through
		/// DragArgs.
		/// </summary>
		private void listDB_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
			args.DragArgs = e;

			System.Xml.XmlNode node = GetItemAt(e.X, e.Y);
			DropNode = node;

			if (node != null)
			{
				args.TargetNode = node;
			}
			else
			{
				args.TargetNode = CurrentParent;
				DropNode = CurrentParent;
			}

			if(OnDragOver!=null)
				OnDragOver(this, args);
		}

		private void listDB_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
			args.DragArgs = e;
			// The target comes from the last DragOver rather than from the drop position.
			args.TargetNode = DropNode;

            if(OnDrop!=null)
				OnDrop(this, args);
		}

        
		/// <summary>
		/// Acts only in Vertical mode and only when there is at least one row. Clicking column n
		/// &gt; 0 makes the Tag of row 0's cell n the only selected object, restores the previously
		/// highlighted column and paints column n in highlight colors on every row. Example:
		/// clicking 3 then 5 returns column 3 to the list colors, highlights column 5 and leaves
		/// previousSelectedColumn at 5. Clicking column 0 clears the highlight and leaves the
		/// selection empty. Either way, OnItemSelectionChanged is raised.
		/// </summary>
		private void listDB_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if (CurrentMode == ListViewRendererModes.Vertical && listDB.Items.Count != 0)
			{
				Selection.Clear();
				if (e.Column != 0)
				{
					System.Windows.Forms.ListViewItem.ListViewSubItem sub = listDB.Items[0].SubItems[e.Column];
					Selection.Add(sub.Tag);
					foreach (System.Windows.Forms.ListViewItem i in listDB.Items)
					{
						// 0 means no column is highlighted, so there is nothing to restore.
						if (previousSelectedColumn != 0)
						{
							i.SubItems[previousSelectedColumn].BackColor = listDB.BackColor;
							i.SubItems[previousSelectedColumn].ForeColor = listDB.ForeColor;
						}
						i.SubItems[e.Column].BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Highlight);
						i.SubItems[e.Column].ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.HighlightText);
					}
					previousSelectedColumn = e.Column;
				}
				else
				{
					// When no column was highlighted, this resets column 0's colors to the list's
					// own colors.
					foreach (System.Windows.Forms.ListViewItem i in listDB.Items)
					{
						i.SubItems[previousSelectedColumn].BackColor = listDB.BackColor;
						i.SubItems[previousSelectedColumn].ForeColor = listDB.ForeColor;
					}
					previousSelectedColumn = 0;
				}

				ToolInterfaces.IWorkspaceForm.SelectionEventArgs args = new ToolInterfaces.IWorkspaceForm.SelectionEventArgs(this.Selection);
				if (OnItemSelectionChanged != null)
				{
					OnItemSelectionChanged(this, args);
				}
			}
		}

		/// <summary>
		/// Opens only the first selected node, and only if the data model allows it. Opening means
		/// raising OnRootItemChanged with that node; subscribers decide whether the displayed
		/// parent changes.
		/// </summary>
		private void listDB_DblClick(object sender, System.EventArgs e)
		{
			if (SelectedItems.Count != 0)
			{
				System.Xml.XmlNode node = (System.Xml.XmlNode)SelectedItems[0];

				if (myDataModel.CanOpenItem(node))
				{
					ToolInterfaces.IWorkspaceForm.DisplayEventArgs args = new ToolInterfaces.IWorkspaceForm.DisplayEventArgs(node);
					if (OnRootItemChanged != null)
						OnRootItemChanged(this, args);
				}
			}
		}

		private void listDB_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		#endregion Events

		#region Form events

		/// <summary>
		/// Clones each target before DTBForm.SaveChanges writes the form into the nodes, then
		/// reports each node together with its pre-edit clone to the manager. With no selection the
		/// target is CurrentParent. With more than one selected node the user must confirm first,
		/// and No returns before anything changes.
		/// </summary>
		private void Form_btnSaveClick(object sender, System.EventArgs e)
		{
            System.Xml.XmlNode oldItem = null;
            System.Collections.ArrayList oldItems = null;
            if(Selection.Count>1)
            {
                if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show("More than one item will be modified. Continue ?", "Apply changes to selection"
                                                                                        , System.Windows.Forms.MessageBoxButtons.YesNo
                                                                                        , System.Windows.Forms.MessageBoxIcon.Exclamation
                                                                                        , System.Windows.Forms.MessageBoxDefaultButton.Button1))
                {
                    return;
                }
            }

            if (Selection.Count == 0)
            {
                oldItem = CurrentParent.Clone();
            }
            else
            {
                oldItems = new System.Collections.ArrayList();
                foreach (System.Xml.XmlNode item in Selection)
                {
                    oldItems.Add(item.Clone());
                }
            }

            DTBForm.SaveChanges();

            if (Selection.Count == 0)
            {
                myContext.DataContext.Manager.EditItem(CurrentParent, oldItem);
            }
            else
            {
                // oldItems was filled from Selection in the same order, so while Selection stays
                // unchanged, clone k pairs with item k.
                int k = 0;
                foreach (System.Xml.XmlNode item in Selection)
                {
                    myContext.DataContext.Manager.EditItem(item, (System.Xml.XmlNode)oldItems[k]);
                    k = k + 1;
                }
            }
		}

        /// <summary>
        /// Takes visibility from the button's checked state, swaps the icon and reapplies the
        /// current mode without options. The name equals the current mode, so only the layout part
        /// of SetMode has an effect.
        /// </summary>
        private void Form_btnShowFormClick(object sender, System.EventArgs e)
        {
            ShowForm = btnShowForm.Checked;

            if (ShowForm)
            {
                btnShowForm.Image = ImageNoForm;
            }
            else
            {
                btnShowForm.Image = ImageForm;
            }
            SetMode(Mode);
        }

        private void Form_btnShowFiltersClick(object sender, System.EventArgs e)
        {
            // The filter toggle writes straight to the list's SortAndFilter, without checking the
            // view mode.
            listDB.SortAndFilter = btnShowFilters.Checked;
        }

		#endregion Form events

		#region Base Events

		/// <summary>
		/// Each host handler runs its work on listDB's thread through Invoke, which waits for the
		/// call to finish. The delegate types carry the node arguments.
		/// </summary>
		delegate void ListAddItemHandler(System.Xml.XmlNode Item);
		private void DBExplorer_AddItem(object sender, ToolInterfaces.IWorkspaceForm.ItemEventArgs e)
		{
			listDB.Invoke(new ListAddItemHandler(ListAddItem), (new object[] { e.NewItem }));
		}

		delegate void ListEditItemHandler(System.Xml.XmlNode Item);
		private void DBExplorer_EditItem(object sender, ToolInterfaces.IWorkspaceForm.ItemEventArgs e)
		{
			listDB.Invoke(new ListEditItemHandler(UpdateSelectedItem), (new object[] { e.NewItem }));
		}

		delegate void ListDeleteItemHandler(System.Xml.XmlNode Item);
		private void DBExplorer_DeleteItem(object sender, ToolInterfaces.IWorkspaceForm.ItemEventArgs e)
		{
			// Deletion uses OldItem, the removed node, which is matched by reference in Content
			// and ListViewItems.
			listDB.Invoke(new ListDeleteItemHandler(ListDeleteItem), (new object[] { e.OldItem }));
		}

		/// <summary>
		/// Undelete events cause no list update.
		/// </summary>
		private void DBExplorer_UnDeleteItem(object sender, ToolInterfaces.IWorkspaceForm.ItemEventArgs e)
		{
		}

		delegate void ListChangeRootItemHandler(System.Xml.XmlNode Item, System.Collections.ArrayList DisplayedItems);
		private void DBExplorer_RootItemChanged(object sender, ToolInterfaces.IWorkspaceForm.DisplayEventArgs e)
		{
			listDB.Invoke(new ListChangeRootItemHandler(ListChangeRootItem), (new object[] { e.ParentItem, e.DisplayedItems }));
		}

		delegate void ListRefreshHandler();
		private void DBExplorer_Refresh(object sender)
		{
			// Runs the full refresh on the list's thread.
			listDB.Invoke(new ListRefreshHandler(RefreshAll));
		}

		#endregion Base Events

		#region Private methods

		/// <summary>
		/// Only nodes whose parent is the displayed parent are added; other nodes are ignored. A
		/// matching node goes into Content and gets its row at once, with no column rebuild.
		/// </summary>
		private void ListAddItem(System.Xml.XmlNode Item)
		{
			if (Item.ParentNode == CurrentParent)
			{
				Content.Add(Item);
				AddItem(Item);
			}
		}

		/// <summary>
		/// Removes the node from Content and, if it has a row, from the list. A node that is not
		/// shown changes nothing.
		/// </summary>
		private void ListDeleteItem(System.Xml.XmlNode Item)
		{
			Content.Remove(Item);
			RemoveItem(Item);
		}

		/// <summary>
		/// CurrentParent must be set before BeginUpdate, which reads it for the title, the model
		/// lookup and the column settings key. Content is replaced with the host's list, and then
		/// the usual full refresh runs.
		/// </summary>
		private void ListChangeRootItem(System.Xml.XmlNode Item, System.Collections.ArrayList DisplayedItems)
		{
			CurrentParent = Item;
			Content.Clear();
			Content.AddRange(DisplayedItems);
			BeginUpdate();
			Refresh();
			BuildForm();
			listDB.EndUpdate();
			SaveColumnsSettings();
			System.Windows.Forms.Application.UseWaitCursor = false;
		}

		/// <summary>
		/// A database save and a baseline change both rerun the full refresh over the existing
		/// Content, so the rows pick up changed values.
		/// </summary>
		private void Workspace_DatabaseSaved(object sender)
		{
			BeginUpdate();
			Refresh();
			BuildForm();
			listDB.EndUpdate();
			SaveColumnsSettings();
			System.Windows.Forms.Application.UseWaitCursor = false;
		}

		private void Workspace_BaselineReferenceChanged(object Baseline, ToolInterfaces.BaselineEventArgs e)
		{
			BeginUpdate();
			Refresh();
			BuildForm();
			listDB.EndUpdate();
			SaveColumnsSettings();
			System.Windows.Forms.Application.UseWaitCursor = false;
		}

		/// <summary>
		/// Does nothing while no parent is displayed. Otherwise it clears the selection, rows and
		/// row map inside listDB.BeginUpdate, which the callers close with listDB.EndUpdate after
		/// refilling. It also sets the title from the parent's large icon and full path.
		/// </summary>
		private void BeginUpdate()
		{
			if (ParentItem != null)
			{
				Selection.Clear();

				listDB.BeginUpdate();
				ListViewItems.Clear();
				listDB.Items.Clear();

				if (myDataModel != null)
				{
					listTitle.Image = myDataModel.LargeIcons.Images[CurrentParent.Name];
				}
				listTitle.Text = DataToolBox.DataManager.GetFullPath(CurrentParent);

				listDB.UseDefaultHeaderContextMenu = true;
				listDB.FullRowSelect = true;
				listDB.ContextMenuStrip = myContext.Menu;

				System.Xml.XmlNode Model;
				if (myDataModel != null)
					Model = myDataModel.GetModelNode(CurrentParent);
				else
					Model = null;

				//Si le modèle correspondant au noeud n'est pas le meme, il faut regénérer les colonnes
				if (Model != CurrentModel)
				{
					// Columns are rebuilt only when the model node object changes, so moving
					// between parents of the same model keeps columns and makers. The saved layout
					// for the parent type is handed to the list before columns are added, and
					// ApplyUserSettings applies it once they exist.
					listDB.ClearColumns();

					//On restaure la taille et l'ordre des colonnes
					RestoreColumnsSettings();

					// The makers are cleared together with AttrList so the parallel indexes
					// restart at 0.
					BitmapMakers.Clear();
					StringMakers.Clear();
					AttrList.Clear();
					CurrentModel = Model;

					if (Model != null)
					{
						System.Windows.Forms.Application.UseWaitCursor = true;

						//Pour les séries
						if (Model.Name == "SERIES")
						{
							// Series models get fixed Index and Type columns first, and
							// IsFirstColumn starts false so no attribute takes the row-text
							// column. FillListViewItem puts the series index there instead.
							listDB.AddColumn("Index", "__index__");
							listDB.AddColumn("Type", "__type__");
							bool IsFirstColumn = false;
							//On parcourt les enfants pour créer les colonnes
							foreach (System.Xml.XmlNode attr in Model.ChildNodes)
							{
								if (attr.Name == "ATTRIBUTE" && attr.Attributes["NAME"] != null)
								{
									AddAttribute(attr, ref IsFirstColumn);
								}
							}
						}
						else
						//Pour seulement pour les items
						{
							// For item models the first leaf attribute becomes the row-text
							// column, and AddAttribute inserts the Type column right after it.
							// Attributes of every ITEM child of the model are merged, and
							// AddAttribute drops duplicates.
							bool IsFirstColumn = true;
							foreach (System.Xml.XmlNode item in Model.ChildNodes)
							{
								if (item.Name == "ITEM")
								{
									foreach (System.Xml.XmlNode attr in item.ChildNodes)
									{
										if (attr.Name == "ATTRIBUTE" && attr.Attributes["NAME"] != null)
										{
											AddAttribute(attr, ref IsFirstColumn);
										}
									}
								}
							}
						}
					}

					// With no model, or a model that yields no attribute columns, the list falls
					// back to name, type and additional-information columns. The __type__ and
					// __INFO__ keys are the ones FillListViewItem writes.
					if (listDB.Columns.Count == 0)
					{
						listDB.AddColumn("Name", "NAME");
						listDB.AddColumn("Type", "__type__");
						listDB.AddColumn("Additional information", "__INFO__");
					}
					listDB.ApplyUserSettings();
				}
			}
		}

		/// <summary>
		/// Closes an update begun by BeginUpdate: it rebuilds the form, ends the list update,
		/// stores the column layout and clears the wait cursor.
		/// </summary>
		private void EndUpdate()
		{
			BuildForm();
			listDB.EndUpdate();
			SaveColumnsSettings();
			System.Windows.Forms.Application.UseWaitCursor = false;
		}

		
		/// <summary>
		/// Ajoute la colonne d'un attribut (ou de ses sous-attributs) à la liste
		/// </summary>
		/// <param name="attr">l'attribut à afficher dans la listbox</param>
		/// <param name="IsFirstColumn">indique l'affichage de la pemière colonne (le reste à faux)</param>
		private void AddAttribute(System.Xml.XmlNode attr, ref bool IsFirstColumn)
		{
			Parameters.IParameter parameter;

			// An attribute with at least one named ATTRIBUTE child is a group: its children get
			// columns recursively and the group itself gets none. IsFirstColumn is passed by ref
			// through the recursion, so the Type column follows the first leaf found anywhere.
			// Example: group A with leaves B and C and the flag true gives columns B, Type, C.
			bool final = true;
            
            foreach (System.Xml.XmlNode subAttr in attr.ChildNodes)
            {
                if (subAttr.Name == "ATTRIBUTE" && subAttr.Attributes["NAME"] != null)
                {
                    AddAttribute(subAttr, ref IsFirstColumn);
                    final = false;
                }
            }

            // Si l'attribut ne contient pas de sous attributs
            if (final)
			{
				// Leaves must carry DESC, NAME and TYPE. The column key is NAME followed by TYPE,
				// the same key FillListViewItem uses to find the cell.
				string Desc = attr.Attributes["DESC"].Value;
				string name = attr.Attributes["NAME"].Value + attr.Attributes["TYPE"].Value;

                // Si la colonne n'existe pas déjà (décrite par plusieurs modèles)
				if (!listDB.Columns.ContainsKey(name))
				{
					// A key already present, such as an attribute described by several models, is
					// skipped entirely. AttrList and the maker lists therefore grow only with new
					// columns and stay aligned.
					parameter = Parameters.ParametersManager.BuildParameter(attr);
					listDB.AddColumn(Desc, name, parameter);

					if (IsFirstColumn)
					{
						IsFirstColumn = false;
						listDB.AddColumn("Type", "__type__");
					}

					AttrList.Add(attr);

					// FillListViewItem checks the text handler for null before calling it, and it
					// stores the draw handler in each cell's Tag.
					BitmapMakers.Add(parameter.DrawHandler);
					StringMakers.Add(parameter.TextHandler);
				}
			}
		}


		/// <summary>
		/// Renvoie le noeud à la position X, Y renvoyées par les évenements du DragDrop
		/// </summary>
		/// <param name="X"> Coordonnées du pointeur à la souris pendant un drag </param>
		/// <param name="Y"> Coordonnées du pointeur à la souris pendant un drag </param>
		/// <returns>Le noeud correspondant</returns>
		private System.Xml.XmlNode GetItemAt(int X, int Y)
		{
			// Drag event coordinates are in screen space, so they are converted to list-client
			// space before hit testing. A point with no row under it returns null.
			System.Drawing.Point pt = new System.Drawing.Point();
			pt.X = X;
			pt.Y = Y;
			pt = listDB.PointToClient(pt);
			System.Windows.Forms.ListViewItem item = listDB.GetItemAt(pt.X, pt.Y);

			if (item != null)
			{
				return (System.Xml.XmlNode)(item.Tag);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Ajoute un item à la liste (lors d'une création de document ou d'un déplacement de noeud)
		/// </summary>
		/// <param name="Item"></param>
		private void AddItem(System.Xml.XmlNode Item)
		{
			// The row is added before it is filled because FillListViewItem addresses cells
			// through l.Index, which needs the row to be in the list. "?" is only placeholder
			// text, overwritten at the end of the fill. Turning off UseItemStyleForSubItems lets
			// each cell keep its own back color.
			System.Windows.Forms.ListViewItem it = listDB.Items.Add("?");
			it.ImageKey = GetThumbnail(Item);
			it.Tag = Item;
			it.UseItemStyleForSubItems = false;
            FillListViewItem(it, Item);
			// Throws if this node already has a row.
			ListViewItems.Add(Item, it);
		}

		/// <summary>
		/// Retire de la liste l'item correspondant à un noeud
		/// </summary>
		/// <param name="Item">le noeud à retirer</param>
		private void RemoveItem(System.Xml.XmlNode Item)
		{
			// A node with no row in the map is ignored.
			System.Windows.Forms.ListViewItem lv = (System.Windows.Forms.ListViewItem)ListViewItems[Item];
			if (lv != null)
			{
				listDB.Items.Remove(lv);
				ListViewItems.Remove(Item);
			}
		}

		/// <summary>
		/// Rafraichit l'item spécifié dans sa collection engendre le rafraichissement de la grille
		/// </summary>
		/// <param name="Item">le noeud à mettre à jour</param>
		private void UpdateSelectedItem(System.Xml.XmlNode Item)
		{
				// The row is refreshed only while some row is selected; with no selection, the
				// node's row keeps its old text and icon. When refreshed, its subitems are cleared
				// and rebuilt with the current columns.
				if (listDB.SelectedItems.Count > 0)
				{
					System.Windows.Forms.ListViewItem lv = (System.Windows.Forms.ListViewItem)ListViewItems[Item];
					if (lv != null)
					{
						lv.ImageKey = GetThumbnail(Item);
						lv.SubItems.Clear();
						FillListViewItem(lv, Item);
					}
				}

			// The form is rebuilt only when it is visible and is showing this same node.
			if (ShowForm)
			{
				if (DTBForm.Item == Item || SeriesEditForm.Series == Item)
				{
					BuildForm();
				}
			}

        }

		/// <summary>
		/// Ajoute à la liste un item pour chaque noeud du contenu
		/// </summary>
		private void Refresh()
		{
			// Adds one row per node in Content, in order, without clearing anything itself. It
			// relies on BeginUpdate having emptied the list and ListViewItems; otherwise
			// ListViewItems.Add throws on the repeated nodes. A null Content adds nothing.
			int index = 0;
			System.Windows.Forms.ListViewItem lv;

			//Préparation des items d'un coup
			System.Collections.ArrayList items = Content;
			if (items != null)
			{
				System.Windows.Forms.ListViewItem[] ControlItems = new System.Windows.Forms.ListViewItem[items.Count];

				//Remplissage de la liste des éléments
				foreach (System.Xml.XmlNode i in Content)
				{
					lv = listDB.Items.Add("?");

                    lv.ImageKey = GetThumbnail(i);

                    lv.Tag = i;
					lv.UseItemStyleForSubItems = false;
                    FillListViewItem(lv, i);
                    ListViewItems.Add(i, lv);
					ControlItems[index] = lv;
					index = index + 1;
                }
			}
		}

		/// <summary>
		/// Reassigns each row's image key from the model, without touching text or cells.
		/// </summary>
		private void RefreshIcons()
		{
			foreach (System.Windows.Forms.ListViewItem lv in listDB.Items)
			{
				System.Xml.XmlNode i = (System.Xml.XmlNode)(lv.Tag);
				lv.ImageKey = myDataModel.GetItemImageKey(i);
			}
		}



		/// <summary>
		/// Empties the rows and the three tracking collections together, so the row map never
		/// refers to removed rows.
		/// </summary>
		private void ClearItems()
		{
			listDB.Items.Clear();
			Content.Clear();
			Selection.Clear();
			ListViewItems.Clear();
		}

		/// <summary>
		/// Renvoie le thumbnail d'un noeud
		/// </summary>
		/// <param name="i">le noeud</param>
		/// <returns>la clé du bitmap correspondant dans l'imageset</returns>
		private string GetThumbnail(System.Xml.XmlNode i)
        {
            // Returns the model's image key for the node, or null when there is no model or no
            // key. Each hit also reassigns the list's image lists from the model so the key
            // resolves in the current sets.
            string Key;
			string result = null;
            if (myDataModel != null)
            {
                Key = myDataModel.GetItemImageKey(i);

                if (Key != null)
                {

                    listDB.LargeImageList = myDataModel.LargeIcons;
                    listDB.SmallImageList = myDataModel.Icons;
					result = Key;
                }
            }

			return result;
		}


        /// <summary>
        /// Fills a row that is already in listDB. The Type cell is set for every node, and the rest
        /// depends on the node type. Whatever txt holds at the end becomes the row text, which is
        /// also the first cell's text.
        /// </summary>
        private void FillListViewItem(System.Windows.Forms.ListViewItem l, System.Xml.XmlNode i)
        {
            string txt = null;

            //Détermination du type d'object
            listDB.SetCellValue(l.Index, "__type__", myDataModel.GetNodeTypeDescription(i));

            switch (myDataModel.GetNodeType(i))
            {
                case Parameters.DataToolTypes.DTT_Link:
                    // The info cell gets the link target's full path. The row text is the target's
                    // first attribute value, or the link's TARGETNODE attribute when the link does
                    // not resolve.
                    System.Xml.XmlNode tn = myContext.DataContext.ResolveDataLink(i);

                    listDB.SetCellValue(l.Index, "__INFO__", DataToolBox.DataManager.GetFullPath(tn));

                    if (tn != null)
                        txt = tn.Attributes[0].Value;
                    else
                        txt = i.Attributes["TARGETNODE"].Value;
                    break;

                case Parameters.DataToolTypes.DTT_Item:
                case Parameters.DataToolTypes.DTT_Series:
                    System.Windows.Forms.ListViewItem.ListViewSubItem cell;
                    System.Collections.Hashtable colors = myDataModel.GetAttributesColor(i);
                    bool IsFirst = true;
                    int k = 0;
                    // For a series, the row text is the series index and IsFirst is false, so
                    // every attribute goes to its own keyed cell. For an item, the first attribute
                    // in AttrList supplies the row text and uses cell 0.
                    if (myDataModel.GetNodeType(i) == Parameters.DataToolTypes.DTT_Series)
                    {
                        txt = myDataModel.GetItemIndex(i);
                        IsFirst = false;
                    }

                    string val;
                    string name;
                    Parameters.StringHandler stringMaker;
                    // k advances once per attribute in AttrList, so BitmapMakers[k] and
                    // StringMakers[k] are the makers recorded for that attribute's column.
                    foreach (System.Xml.XmlNode attr in AttrList)
                    {
                        name = attr.Attributes["NAME"].Value;
                       
                        val = DataToolBox.DataSource.GetAttrValue(i, name);

                        if (IsFirst)
                        {
                            txt = val;
                            IsFirst = false;
                            cell = l.SubItems[0];
                        }
                        else
                        {
                            cell = listDB.GetCell(l.Index, name + attr.Attributes["TYPE"].Value);
                            if (cell != null)
                            {
                                cell.Text = val;
                            }
                        }

                        // The cell's Tag carries the bitmap maker for cell drawing, and a string
                        // maker, when present, replaces the raw value as the cell text. For cell 0
                        // of an item, l.Text is set to the raw value at the end, so that cell
                        // shows the raw value.
                        var handler = new DrawCellHandler();
                        handler.BitmapMaker = (Parameters.BitmapHandler)BitmapMakers[k];
                        stringMaker = (Parameters.StringHandler)StringMakers[k];
                        if (stringMaker != null)
                        {
                            cell.Text = stringMaker(val);
                        }
                        cell.Tag = handler;

                        k = k + 1;

                        // On change la couleur du texte des sous-cellules
                        if (colors != null && colors.ContainsKey(name))
                        {
                            cell.BackColor = (System.Drawing.Color)colors[name];
                        }
                    }
                    break;

                default:
                    // Other node types show their NAME attribute, or their first attribute's value
                    // when NAME is absent. A node with neither keeps a null text.
                    txt = DataToolBox.DataSource.GetAttrValue(i, "NAME");
                    if (txt == null && i.Attributes.Count > 0)
                    {
                        txt = i.Attributes[0].Value;
                    }

                    break;
            }

            l.Text = txt;

        }

        private void PaintLabel(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Paints over the whole title: a diagonal gradient from the model color (AliceBlue
            // when that color is Transparent) to white, the icon scaled to 26×26 at (2, 2), and
            // the text in black at (30, 6).
            System.Windows.Forms.Label l = (System.Windows.Forms.Label)sender;

            System.Drawing.Color endColor, back;

            back = System.Drawing.Color.AliceBlue;

            if (myDataModel.ModelColor != System.Drawing.Color.Transparent)
                back = myDataModel.ModelColor;

            endColor = System.Drawing.Color.White;
            System.Drawing.PointF end = new System.Drawing.PointF(l.Width, l.Height);
            System.Drawing.PointF start = new System.Drawing.PointF(0, 0);
            System.Drawing.Drawing2D.LinearGradientBrush lgBrush = new System.Drawing.Drawing2D.LinearGradientBrush(start, end, back, endColor);

            e.Graphics.FillRectangle(lgBrush, 0, 0, l.Width, l.Height);
            if (l.Image != null)
                e.Graphics.DrawImage(l.Image, 2, 2, 26, 26);
            e.Graphics.DrawString(l.Text, l.Font, System.Drawing.Brushes.Black, 30, 6);
        }

        /// <summary> Restaure taille et position des colonnes suivant le type du noeud parent affiché</summary>
        private void RestoreColumnsSettings()
        {
            if(ColumnsSettings == null)
                ColumnsSettings = new System.Collections.Hashtable();
            // Layouts are stored per parent element name, so parents with the same name share one
            // column layout. A name seen for the first time gets a new ColumnsSettingsHandler.
            string key = (CurrentParent == null) ? "__root__" : CurrentParent.Name;
            if (!ColumnsSettings.ContainsKey(key))
            {
                ColumnsSettings[key] = new ColumnsSettingsHandler();
            }
                ColumnsSettingsHandler handler = (ColumnsSettingsHandler)ColumnsSettings[key];
                listDB.UserSettings = handler.ColumnsPreferences;
        }

        /// <summary> Stocke taille et position des colonnes suivant le type du noeud parent affiché</summary>
        private void SaveColumnsSettings()
        {
            if(ColumnsSettings == null)
                ColumnsSettings = new System.Collections.Hashtable();
            // Writes the list's current layout under the same key that RestoreColumnsSettings
            // reads, creating the entry if needed.
            string key = (CurrentParent == null) ? "__root__" : CurrentParent.Name;
            if (!ColumnsSettings.ContainsKey(key))
            {
                ColumnsSettings[key] = new ColumnsSettingsHandler();
            }

            ((ColumnsSettingsHandler)ColumnsSettings[key]).ColumnsPreferences = listDB.UserSettings;
        }

        /// <summary>Remplit le formulaire avec la sélection, ou avec le noeud parent affiché</summary>
        private void BuildForm()
        {
            // With no selection the editor shows the displayed parent; otherwise it shows the
            // whole selection. Apply is enabled only when the editor reports an item.
            if (Selection.Count == 0)
                DTBForm.Item = CurrentParent;
            else
                DTBForm.Items = Selection;
            btnSave.Enabled = (DTBForm.Item != null);
        }

        /// <summary>Mise à jour complète de la grille</summary>
        private void RefreshAll()
        {
            // This is the full refresh wired to the list's RefreshRequired event: rebuild columns
            // if the model changed, add rows from Content, refill the form, end the list update,
            // store the layout, and clear the wait cursor that a column rebuild may have set.
            BeginUpdate();
            Refresh();
            BuildForm();
            listDB.EndUpdate();
            SaveColumnsSettings();
            System.Windows.Forms.Application.UseWaitCursor = false;
        }


		#endregion Private methods

	}
}
