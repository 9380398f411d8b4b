namespace DataFrontEnd
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.menFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.menImport = new System.Windows.Forms.ToolStripMenuItem();
            this.menExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menSwitchWrkSpc = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.menSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menBaselines = new System.Windows.Forms.ToolStripMenuItem();
            this.menStartBL = new System.Windows.Forms.ToolStripMenuItem();
            this.menCloseBL = new System.Windows.Forms.ToolStripMenuItem();
            this.menSwitchToBL = new System.Windows.Forms.ToolStripMenuItem();
            this.menShowBLEvol = new System.Windows.Forms.ToolStripMenuItem();
            this.menEditBL = new System.Windows.Forms.ToolStripMenuItem();
            this.reportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menSearchFrm = new System.Windows.Forms.ToolStripMenuItem();
            this.menActionsList = new System.Windows.Forms.ToolStripMenuItem();
            this.menLogFrm = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.minimizeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileHorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileVerticalyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cascadeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpContextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDataSources = new System.Windows.Forms.ToolStrip();
            this.toolStripDataSources.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menDataSourcesItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.menDataSourcesRemoveItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.mainStatusLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblProcessStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.processProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ToolsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.toolStripMainForm = new System.Windows.Forms.ToolStrip();
            this.btnOpenWrkspc = new System.Windows.Forms.ToolStripButton();
            this.btnSwitchWorkspace = new System.Windows.Forms.ToolStripSplitButton();
            this.btnSaveProject = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUndo = new System.Windows.Forms.ToolStripSplitButton();
            this.btnRedo = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOpenReports = new System.Windows.Forms.ToolStripButton();
            this.btnLogbooks = new System.Windows.Forms.ToolStripButton();
            this.btnActionsList = new System.Windows.Forms.ToolStripButton();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStripMainForm.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menFile,
            this.editToolStripMenuItem,
            this.menBaselines,
            this.actionsToolStripMenuItem,
            this.reportsToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.windowsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.MdiWindowListItem = this.windowsToolStripMenuItem;
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(734, 24);
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.Top;
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // menFile
            // 
            this.menFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.menSwitchWrkSpc,
            this.toolStripSeparator10,
            this.menImport,
            this.menExport,
            this.toolStripSeparator5,
            this.menSave,
            this.toolStripSeparator4,
            this.menQuit});
            this.menFile.Size = new System.Drawing.Size(37, 20);
            this.menFile.Text = "File";
            this.menFile.Click += new System.EventHandler(this.menFile_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.toolStripMenuItem2.Size = new System.Drawing.Size(271, 22);
            this.toolStripMenuItem2.Text = "Open Workspace Definition...";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // menSwitchWrkSpc
            // 
            this.menSwitchWrkSpc.Image = ((System.Drawing.Image)(resources.GetObject("menSwitchWrkSpc.Image")));
            this.menSwitchWrkSpc.Name = "menSwitchWrkSpc";
            this.menSwitchWrkSpc.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.menSwitchWrkSpc.Size = new System.Drawing.Size(271, 22);
            this.menSwitchWrkSpc.Text = "Switch workspace...";
            this.menSwitchWrkSpc.Click += new System.EventHandler(this.menSwitchWrkSpc_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(268, 6);
            // 
            // menImport
            // 
            this.menImport.Image = ((System.Drawing.Image)(resources.GetObject("menImport.Image")));
            this.menImport.Name = "menImport";
            this.menImport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.menImport.Size = new System.Drawing.Size(271, 22);
            this.menImport.Text = "Import...";
            this.menImport.Click += new System.EventHandler(this.menImport_Click);
            // 
            // menExport
            // 
            this.menExport.Image = ((System.Drawing.Image)(resources.GetObject("menExport.Image")));
            this.menExport.Name = "menExport";
            this.menExport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.menExport.Size = new System.Drawing.Size(271, 22);
            this.menExport.Text = "Export...";
            this.menExport.Click += new System.EventHandler(this.menExport_Click);
            // 
            // menSave
            // 
            this.menSave.Image = ((System.Drawing.Image)(resources.GetObject("menSave.Image")));
            this.menSave.Name = "menSave";
            this.menSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.menSave.Size = new System.Drawing.Size(271, 22);
            this.menSave.Text = "Save";
            this.menSave.Click += new System.EventHandler(this.menSave_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(268, 6);
            // 
            // menQuit
            // 
            this.menQuit.Name = "menQuit";
            this.menQuit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.menQuit.Size = new System.Drawing.Size(271, 22);
            this.menQuit.Text = "Quit";
            this.menQuit.Click += new System.EventHandler(this.menQuit_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem});
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("undoToolStripMenuItem.Image")));
            this.undoToolStripMenuItem.Enabled = false;
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.undoToolStripMenuItem.Text = "Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("redoToolStripMenuItem.Image")));
            this.redoToolStripMenuItem.Enabled = false;
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.redoToolStripMenuItem.Text = "Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // actionsToolStripMenuItem
            // 
            this.actionsToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            this.actionsToolStripMenuItem.Text = "Actions";
            // 
            // menBaselines
            // 
            this.menBaselines.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menStartBL,
            this.menCloseBL,
            this.menSwitchToBL,
            this.menShowBLEvol,
            this.menEditBL});
            this.menBaselines.Size = new System.Drawing.Size(67, 20);
            this.menBaselines.Text = "Baselines";
            this.menBaselines.Visible = false;
            // 
            // menStartBL
            // 
            this.menStartBL.Name = "menStartBL";
            this.menStartBL.Size = new System.Drawing.Size(265, 22);
            this.menStartBL.Text = "Start a new baseline from  ";
            this.menStartBL.Click += new System.EventHandler(this.menStartBL_Click);
            // 
            // menCloseBL
            // 
            this.menCloseBL.Name = "menCloseBL";
            this.menCloseBL.Size = new System.Drawing.Size(265, 22);
            this.menCloseBL.Text = "Close current baseline";
            this.menCloseBL.Click += new System.EventHandler(this.menCloseBL_Click);
            // 
            // menSwitchToBL
            // 
            this.menSwitchToBL.Name = "menSwitchToBL";
            this.menSwitchToBL.Size = new System.Drawing.Size(265, 22);
            this.menSwitchToBL.Text = "Select baselines...";
            this.menSwitchToBL.Click += new System.EventHandler(this.menSwitchToBL_Click);
            // 
            // menShowBLEvol
            // 
            this.menShowBLEvol.Name = "menShowBLEvol";
            this.menShowBLEvol.Size = new System.Drawing.Size(265, 22);
            this.menShowBLEvol.Text = "Show evolutions since this baseline :";
            this.menShowBLEvol.DropDownOpening += new System.EventHandler(this.menShowBLEvol_DropDownOpening);
            // 
            // menEditBL
            // 
            this.menEditBL.Name = "menEditBL";
            this.menEditBL.Size = new System.Drawing.Size(265, 22);
            this.menEditBL.Text = "Edit baseline properties...";
            this.menEditBL.Click += new System.EventHandler(this.menEditBL_Click);
            // 
            // reportsToolStripMenuItem
            // 
            this.reportsToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            this.reportsToolStripMenuItem.Text = "Reports";
            this.reportsToolStripMenuItem.Click += new System.EventHandler(this.reportsToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "Options";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // windowsToolStripMenuItem
            // 
            this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menSearchFrm,
            this.menActionsList,
            this.menLogFrm,
            this.toolStripSeparator3,
            this.minimizeAllToolStripMenuItem,
            this.tileHorToolStripMenuItem,
            this.tileVerticalyToolStripMenuItem,
            this.cascadeToolStripMenuItem,
            this.toolStripSeparator2});
            this.windowsToolStripMenuItem.Size = new System.Drawing.Size(68, 20);
            this.windowsToolStripMenuItem.Text = "Windows";
            // 
            // menSearchFrm
            // 
            this.menSearchFrm.Image = ((System.Drawing.Image)(resources.GetObject("menSearchFrm.Image")));
            this.menSearchFrm.Name = "menSearchFrm";
            this.menSearchFrm.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.menSearchFrm.Size = new System.Drawing.Size(185, 22);
            this.menSearchFrm.Text = "Search form";
            this.menSearchFrm.Click += new System.EventHandler(this.menSearchFrm_Click);
            // 
            // menActionsList
            // 
            this.menActionsList.Image = ((System.Drawing.Image)(resources.GetObject("menActionsList.Image")));
            this.menActionsList.Name = "menActionsList";
            this.menActionsList.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.menActionsList.Size = new System.Drawing.Size(185, 22);
            this.menActionsList.Text = "Actions List";
            this.menActionsList.Click += new System.EventHandler(this.menActionsList_Click);
            // 
            // menLogFrm
            // 
            this.menLogFrm.Image = ((System.Drawing.Image)(resources.GetObject("menLogFrm.Image")));
            this.menLogFrm.Name = "menLogFrm";
            this.menLogFrm.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.menLogFrm.Size = new System.Drawing.Size(185, 22);
            this.menLogFrm.Text = "Message logs";
            this.menLogFrm.Click += new System.EventHandler(this.menLogFrm_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(182, 6);
            // 
            // minimizeAllToolStripMenuItem
            // 
            this.minimizeAllToolStripMenuItem.Name = "minimizeAllToolStripMenuItem";
            this.minimizeAllToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.minimizeAllToolStripMenuItem.Text = "Minimize all";
            this.minimizeAllToolStripMenuItem.Click += new System.EventHandler(this.minimizeAllToolStripMenuItem_Click);
            // 
            // tileHorToolStripMenuItem
            // 
            this.tileHorToolStripMenuItem.Name = "tileHorToolStripMenuItem";
            this.tileHorToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.tileHorToolStripMenuItem.Text = "Tile horizontaly";
            this.tileHorToolStripMenuItem.Click += new System.EventHandler(this.tileToolStripMenuItem_Click);
            // 
            // tileVerticalyToolStripMenuItem
            // 
            this.tileVerticalyToolStripMenuItem.Name = "tileVerticalyToolStripMenuItem";
            this.tileVerticalyToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.tileVerticalyToolStripMenuItem.Text = "Tile verticaly";
            this.tileVerticalyToolStripMenuItem.Click += new System.EventHandler(this.tileVerticalyToolStripMenuItem_Click);
            // 
            // cascadeToolStripMenuItem
            // 
            this.cascadeToolStripMenuItem.Name = "cascadeToolStripMenuItem";
            this.cascadeToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.cascadeToolStripMenuItem.Text = "Cascade";
            this.cascadeToolStripMenuItem.Click += new System.EventHandler(this.cascadeToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(182, 6);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpContextToolStripMenuItem,
            this.toolStripSeparator1,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(24, 20);
            this.helpToolStripMenuItem.Text = "?";
            // 
            // helpContextToolStripMenuItem
            // 
            this.helpContextToolStripMenuItem.Name = "helpContextToolStripMenuItem";
            this.helpContextToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.helpContextToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.helpContextToolStripMenuItem.Text = "Help Context";
            this.helpContextToolStripMenuItem.Click += new System.EventHandler(this.helpContextToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(159, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // top level menu names
            // 
            this.menFile.Name = "_1";
            this.editToolStripMenuItem.Name = "_2";
            this.menBaselines.Name = "_3";
            this.actionsToolStripMenuItem.Name = "_4";
            this.reportsToolStripMenuItem.Name = "_5";
            this.optionsToolStripMenuItem.Name = "_6";
            this.windowsToolStripMenuItem.Name = "_7";
            this.helpToolStripMenuItem.Name = "_8";
            // 
            // toolStripDataSources
            // 
            this.toolStripDataSources.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolStripDataSources.Location = new System.Drawing.Point(0, 24);
            this.toolStripDataSources.Name = "toolStripDataSources";
            this.toolStripDataSources.Size = new System.Drawing.Size(111, 25);
            this.toolStripDataSources.TabIndex = 2;
            this.toolStripDataSources.Text = "toolStripDataSources";
            this.toolStripDataSources.ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menDataSourcesItem,
            this.toolStripSeparator11,
            this.menDataSourcesRemoveItem});
            // 
            // menDataSourcesItem
            // 
            this.menDataSourcesItem.Name = "menDataSourcesItem";
            this.menDataSourcesItem.Text = "Add a data source...";
            this.menDataSourcesItem.Click += new System.EventHandler(this.TSDataSources_ContextMenu);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            // 
            // menDataSourcesRemoveItem
            // 
            this.menDataSourcesRemoveItem.Name = "menDataSourcesRemoveItem";
            this.menDataSourcesRemoveItem.Text = "Remove data sources...";
            this.menDataSourcesRemoveItem.Click += new System.EventHandler(this.TSRemoveDataSources_ContextMenu);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainStatusLbl,
            this.lblProcessStatus,
            this.processProgress});
            this.statusStrip1.Location = new System.Drawing.Point(0, 423);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(734, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // mainStatusLbl
            // 
            this.mainStatusLbl.Name = "mainStatusLbl";
            this.mainStatusLbl.Size = new System.Drawing.Size(16, 17);
            this.mainStatusLbl.Text = "...";
            // 
            // lblProcessStatus
            // 
            this.lblProcessStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblProcessStatus.Name = "lblProcessStatus";
            this.lblProcessStatus.Size = new System.Drawing.Size(601, 17);
            this.lblProcessStatus.Spring = true;
            this.lblProcessStatus.Text = "Ready";
            this.lblProcessStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // processProgress
            // 
            this.processProgress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.processProgress.Name = "processProgress";
            this.processProgress.Size = new System.Drawing.Size(100, 16);
            this.processProgress.DoubleClick += new System.EventHandler(this.processProgress_DoubleClick);
            // 
            // TopToolStripPanel
            // 
            this.TopToolStripPanel.ContextMenuStrip = this.ToolsContextMenu;
            this.TopToolStripPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopToolStripPanel.Location = new System.Drawing.Point(0, 24);
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.TopToolStripPanel.Size = new System.Drawing.Size(734, 0);
            // 
            // ToolsContextMenu
            // 
            this.ToolsContextMenu.Name = "ToolsContextMenu";
            this.ToolsContextMenu.ShowCheckMargin = true;
            this.ToolsContextMenu.ShowImageMargin = false;
            this.ToolsContextMenu.Size = new System.Drawing.Size(61, 4);
            this.ToolsContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolsContextMenu_ItemClicked);
            // 
            // LeftToolStripPanel
            // 
            this.LeftToolStripPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftToolStripPanel.Location = new System.Drawing.Point(0, 24);
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.LeftToolStripPanel.Size = new System.Drawing.Size(0, 399);
            // 
            // toolStripMainForm
            // 
            this.toolStripMainForm.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolStripMainForm.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpenWrkspc,
            this.btnSwitchWorkspace,
            this.btnSaveProject,
            this.toolStripSeparator6,
            this.btnOptions,
            this.toolStripSeparator7,
            this.btnSearch,
            this.toolStripSeparator8,
            this.btnUndo,
            this.btnRedo,
            this.toolStripSeparator9,
            this.btnOpenReports,
            this.btnLogbooks,
            this.btnActionsList});
            this.toolStripMainForm.Location = new System.Drawing.Point(80, 115);
            this.toolStripMainForm.Name = "toolStripMainForm";
            this.toolStripMainForm.Size = new System.Drawing.Size(293, 25);
            this.toolStripMainForm.TabIndex = 5;
            this.toolStripMainForm.Text = "toolStripMainForm";
            // 
            // btnOpenWrkspc
            // 
            this.btnOpenWrkspc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenWrkspc.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenWrkspc.Image")));
            this.btnOpenWrkspc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenWrkspc.Name = "btnOpenWrkspc";
            this.btnOpenWrkspc.Size = new System.Drawing.Size(23, 22);
            this.btnOpenWrkspc.Text = "Open workspace";
            this.btnOpenWrkspc.ToolTipText = "Open a workspace definition file";
            this.btnOpenWrkspc.Click += new System.EventHandler(this.btnOpenWrkspc_Click);
            // 
            // btnSwitchWorkspace
            // 
            this.btnSwitchWorkspace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSwitchWorkspace.Image = ((System.Drawing.Image)(resources.GetObject("btnSwitchWorkspace.Image")));
            this.btnSwitchWorkspace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSwitchWorkspace.Name = "btnSwitchWorkspace";
            this.btnSwitchWorkspace.Size = new System.Drawing.Size(32, 22);
            this.btnSwitchWorkspace.Text = "Switch to another workspace";
            this.btnSwitchWorkspace.ButtonClick += new System.EventHandler(this.btnSwitchWorkspace_ButtonClick);
            // 
            // btnSaveProject
            // 
            this.btnSaveProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveProject.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveProject.Image")));
            this.btnSaveProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveProject.Name = "btnSaveProject";
            this.btnSaveProject.Size = new System.Drawing.Size(23, 22);
            this.btnSaveProject.Text = "Save project data";
            this.btnSaveProject.Click += new System.EventHandler(this.btnSaveProject_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOptions
            // 
            this.btnOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnOptions.Image")));
            this.btnOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new System.Drawing.Size(23, 22);
            this.btnOptions.Text = "Open configuration panel";
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // btnSearch
            // 
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(23, 22);
            this.btnSearch.Text = "Search an item";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // btnUndo
            // 
            this.btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUndo.Enabled = false;
            this.btnUndo.Image = ((System.Drawing.Image)(resources.GetObject("btnUndo.Image")));
            this.btnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(32, 22);
            this.btnUndo.Text = "Undo";
            this.btnUndo.ToolTipText = "Nothing to undo";
            this.btnUndo.ButtonClick += new System.EventHandler(this.btnUndo_Click);
            // 
            // btnRedo
            // 
            this.btnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRedo.Enabled = false;
            this.btnRedo.Image = ((System.Drawing.Image)(resources.GetObject("btnRedo.Image")));
            this.btnRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRedo.Name = "btnRedo";
            this.btnRedo.Size = new System.Drawing.Size(32, 22);
            this.btnRedo.Text = "Redo";
            this.btnRedo.ToolTipText = "Nothing to redo";
            this.btnRedo.ButtonClick += new System.EventHandler(this.btnRedo_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOpenReports
            // 
            this.btnOpenReports.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenReports.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenReports.Image")));
            this.btnOpenReports.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenReports.Name = "btnOpenReports";
            this.btnOpenReports.Size = new System.Drawing.Size(23, 22);
            this.btnOpenReports.Text = "Open a report";
            this.btnOpenReports.ToolTipText = "Open the report list";
            this.btnOpenReports.Click += new System.EventHandler(this.btnOpenReports_Click);
            // 
            // btnLogbooks
            // 
            this.btnLogbooks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnLogbooks.Image = ((System.Drawing.Image)(resources.GetObject("btnLogbooks.Image")));
            this.btnLogbooks.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnLogbooks.Name = "btnLogbooks";
            this.btnLogbooks.Size = new System.Drawing.Size(23, 22);
            this.btnLogbooks.Text = "Show logbooks";
            this.btnLogbooks.Click += new System.EventHandler(this.btnLogbooks_Click);
            // 
            // btnActionsList
            // 
            this.btnActionsList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnActionsList.Image = ((System.Drawing.Image)(resources.GetObject("btnActionsList.Image")));
            this.btnActionsList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnActionsList.Name = "btnActionsList";
            this.btnActionsList.Size = new System.Drawing.Size(23, 22);
            this.btnActionsList.Text = "Open actions list";
            this.btnActionsList.Click += new System.EventHandler(this.btnActionsList_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(734, 445);
            this.Controls.Add(this.TopToolStripPanel);
            this.Controls.Add(this.toolStripMainForm);
            this.Controls.Add(this.LeftToolStripPanel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStripDataSources);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Multipurpose Application for Data Collection And Treatment";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStripMainForm.ResumeLayout(false);
            this.toolStripMainForm.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStripStatusLabel mainStatusLbl;
        private System.Windows.Forms.ToolStripMenuItem menSwitchWrkSpc;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem actionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem menSearchFrm;
        private System.Windows.Forms.ToolStripMenuItem menLogFrm;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem menSave;
        private System.Windows.Forms.ToolStripProgressBar processProgress;
        private System.Windows.Forms.ToolStripStatusLabel lblProcessStatus;
        private System.Windows.Forms.ToolStripMenuItem menActionsList;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripMenuItem menBaselines;
        private System.Windows.Forms.ToolStripMenuItem menCloseBL;
        private System.Windows.Forms.ToolStripMenuItem menSwitchToBL;
        private System.Windows.Forms.ToolStripMenuItem menShowBLEvol;
        private System.Windows.Forms.ToolStripMenuItem menEditBL;
        private System.Windows.Forms.ToolStripMenuItem menStartBL;
        private System.Windows.Forms.ContextMenuStrip ToolsContextMenu;
        private System.Windows.Forms.ToolStrip toolStripMainForm;
        private System.Windows.Forms.ToolStripButton btnOpenWrkspc;
        private System.Windows.Forms.ToolStripButton btnSaveProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton btnOpenReports;
        private System.Windows.Forms.ToolStripButton btnLogbooks;
        private System.Windows.Forms.ToolStripButton btnActionsList;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ToolStripSplitButton btnSwitchWorkspace;
        private System.Windows.Forms.ToolStripButton btnOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripSplitButton btnUndo;
        private System.Windows.Forms.ToolStripSplitButton btnRedo;
        private System.Windows.Forms.ToolStripMenuItem reportsToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem menFile;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem menImport;
        private System.Windows.Forms.ToolStripMenuItem menExport;
        private System.Windows.Forms.ToolStripMenuItem menQuit;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpContextToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStripDataSources;
        private System.Windows.Forms.ToolStripMenuItem menDataSourcesItem;
        private System.Windows.Forms.ToolStripMenuItem menDataSourcesRemoveItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem minimizeAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileHorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cascadeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileVerticalyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
