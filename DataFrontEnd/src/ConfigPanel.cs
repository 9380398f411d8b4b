/*
 * A dialog that lists the data managers, tools and renderers of a workspace in three ListView
 * groups. The user can edit their settings, add or remove elements, and then apply the changes.
 * Adds and removes go to a clone of the workspace definition; Apply saves that clone and runs the
 * workspace again from its root path. Each item's Tag holds either its element or a
 * WorkspaceModifier for an "Add a new ..." entry, and the double-click and context-menu handlers
 * act on that Tag and on the item's Name. The list is filled in the Shown handler because it needs
 * the form's Owner, which must implement IWorkspace.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataFrontEnd
{
	/// <summary>
	/// Summary description for ConfigPanel.
	/// </summary>
	public partial class ConfigPanel : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lstCfgGroup;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Supplies the data manager, tool and renderer collections listed here and the container
        /// that runs the workspace on Apply.
        /// </summary>
        DataToolBox.GeneralManager Manager;
        /// <summary>
        /// Every add and remove made in this dialog changes this object, and only ApplyNewWorkspace
        /// saves it.
        /// </summary>
        DataToolBox.WorkspaceDef NewWrkspc;
        /// <summary>
        /// Recreated as an empty table each time FillListView runs.
        /// </summary>
        Hashtable ElementType;
        private ImageList lstBigImages;
        private Panel pnlConfirmChanges;
        private Label label1;
        private Button btnApply;
        private ImageList lstSmallImages;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem removeToolStripMenuItem;
        private OpenFileDialog openFileDialog1;
        public ConfigPanel(DataToolBox.WorkspaceDef wrk_def, DataToolBox.GeneralManager GMan)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.Manager = GMan;
            // Edits go to the object returned by Clone, so the definition passed in is not the one
            // that add and remove calls change.
            this.NewWrkspc = (DataToolBox.WorkspaceDef)wrk_def.Clone();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Handles the Apply button, which is visible only after an add or a remove. The save comes
        /// before RunWorkspace so that the run follows the edited definition, and the form then
        /// closes.
        /// </summary>
        private void ApplyNewWorkspace(object sender, EventArgs e)
        {
            NewWrkspc.SaveWorkspaceFile();
            Manager.Container.RunWorkspace(NewWrkspc.RootPath);
            this.Close();
        }

        /// <summary>
        /// Lets the user pick tools from the repository into NewWrkspc. AddRenderer and AddDatabase
        /// do the same for their own element kinds.
        /// </summary>
        private void AddTool()
        {
            DataToolBox.BaseWorkspaceElement[] selected_elts = DataToolBox.WorkspaceDef.AddElementsFromRepository(NewWrkspc, DataToolBox.WorkspaceElementType.Tool);
            // A null result leaves the list and the confirmation panel untouched, while an empty
            // array still shows the panel.
            if (selected_elts != null)
            {
                for (int i = 0; i < selected_elts.Length; i++)
                    AddElementInList(selected_elts[i]);

                this.pnlConfirmChanges.Visible = true;
            }
        }

        private void AddRenderer()
        {
            DataToolBox.BaseWorkspaceElement[] selected_elts = DataToolBox.WorkspaceDef.AddElementsFromRepository(NewWrkspc, DataToolBox.WorkspaceElementType.Renderer);
            if (selected_elts != null)
            {
                for (int i = 0; i < selected_elts.Length; i++)
                    AddElementInList(selected_elts[i]);

                this.pnlConfirmChanges.Visible = true;
            }
        }

        private void AddDatabase()
        {
            DataToolBox.BaseWorkspaceElement[] selected_elts = DataToolBox.WorkspaceDef.AddElementsFromRepository(NewWrkspc, DataToolBox.WorkspaceElementType.DataManager);
            if (selected_elts != null)
            {
                for (int i = 0; i < selected_elts.Length; i++)
                    AddElementInList(selected_elts[i]);

                this.pnlConfirmChanges.Visible = true;
            }
        }

        /// <summary>
        /// Builds the icon for an "Add a new ..." entry by drawing the "new" resource over a kind's
        /// default icon, anchored at its top-left corner. The result is stored under "new_" + name,
        /// giving the keys new_tool, new_renderer and new_database that FillListView assigns.
        /// </summary>
        private void PrepareIconForElementAdd(string name, Image img)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigPanel));
            Image shadow = (Image)resources.GetObject("new");
            // The bitmap is cloned so the overlay is drawn on a copy and not on the loaded default
            // image.
            Bitmap new_img = (Bitmap)((Bitmap)img).Clone();
            Graphics gr = Graphics.FromImage(new_img);
            Point pos = new Point(0, 0);
            gr.DrawImage(shadow, pos);

            this.lstBigImages.Images.Add("new_" + name, new_img);
            this.lstSmallImages.Images.Add("new_" + name, new_img);
        }

        /// <summary>
        /// Each group is added before its items because AddElementInList and the add-entry block
        /// look groups up by key. Every listed data manager and tool gets a table in
        /// UserProfileForTools, and every renderer gets one in UserProfileForRenderers, created
        /// empty when its name is missing.
        /// </summary>
        private void FillListView()
        {

            // The profile tables read and filled below belong to the owner, so the form must be
            // shown with an owner that implements IWorkspace.
            ToolInterfaces.IWorkspace wksp = (ToolInterfaces.IWorkspace)this.Owner;

            this.ElementType = new Hashtable();

            // The image lists are attached before any item is added, so the ImageKey values set
            // later resolve against them.
            this.lstCfgGroup.LargeImageList = this.lstBigImages;
            this.lstCfgGroup.SmallImageList = this.lstSmallImages;

            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigPanel));

            Image img = (Image)resources.GetObject("default_tool");
            PrepareIconForElementAdd("tool", img);

            img = (Image)resources.GetObject("default_renderer");
            PrepareIconForElementAdd("renderer", img);

            img = (Image)resources.GetObject("default_database");
            PrepareIconForElementAdd("database", img);

            lstCfgGroup.ShowGroups = true;

            // The keys "MODELS", "TOOLS" and "RENDERERS" must match the keys chosen in
            // AddElementInList.
            this.lstCfgGroup.Groups.Add("MODELS", "Data Managers");
            foreach (DataToolBox.DataManager dmod in Manager.DataManagers)
            {
                Hashtable ar;

                // An existing profile is kept as it is, and a missing one is stored empty so that
                // lstCfgGroup_DoubleClick finds a table under the item's name.
                if (wksp.UserProfileForTools.ContainsKey(dmod.Name))
                    ar = (Hashtable)wksp.UserProfileForTools[dmod.Name];
                else
                {
                    ar = new Hashtable();
                    wksp.UserProfileForTools[dmod.Name] = ar;
                }

                this.AddElementInList(dmod);
            }

            this.lstCfgGroup.Groups.Add("TOOLS", "Tools");
            foreach (DataToolBox.Tool tl in this.Manager.Tools)
            {
                if (wksp.UserProfileForTools.ContainsKey(tl.Name))
                {
                    Hashtable ar = (Hashtable)wksp.UserProfileForTools[tl.Name];
                }
                else
                {
                    Hashtable ar = new Hashtable();
                    wksp.UserProfileForTools[tl.Name] = ar;
                }

                this.AddElementInList(tl);
            }

            this.lstCfgGroup.Groups.Add("RENDERERS", "Renderers");
            foreach (DataToolBox.RendererHandler rnd in Manager.Renderers.Values)
            {
                if (wksp.UserProfileForRenderers.ContainsKey(rnd.Name))
                {
                    Hashtable ar = (Hashtable)wksp.UserProfileForRenderers[rnd.Name];
                }
                else
                {
                    Hashtable ar = new Hashtable();
                    wksp.UserProfileForRenderers[rnd.Name] = ar;
                }

                this.AddElementInList(rnd);
            }

            // Add entries are offered only when the container is not locked and the clone has a
            // workspace file to which Apply can save.
            if (!Manager.Container.IsLocked && !string.IsNullOrEmpty(this.NewWrkspc.WorkspaceFile))
            {
                ListViewGroup grp;
                ListViewItem lst;


                grp = this.lstCfgGroup.Groups["RENDERERS"];
                lst = this.lstCfgGroup.Items.Add("Add a new renderer");
                grp.Items.Add(lst);
                // A null Name marks the entry as not removable, because contextMenuStrip1_Opening
                // disables Remove for an empty Name.
                lst.Name = null;
                lst.Tag = new WorkspaceModifier(this.AddRenderer);
                lst.ImageKey = "new_renderer";

                grp = this.lstCfgGroup.Groups["TOOLS"];
                lst = this.lstCfgGroup.Items.Add("Add a new tool");
                grp.Items.Add(lst);
                lst.Name = null;
                lst.Tag = new WorkspaceModifier(this.AddTool);
                lst.ImageKey = "new_tool";

                grp = this.lstCfgGroup.Groups["MODELS"];
                lst = this.lstCfgGroup.Items.Add("Add a new data manager");
                grp.Items.Add(lst);
                lst.Name = null;
                lst.Tag = new WorkspaceModifier(this.AddDatabase);
                lst.ImageKey = "new_database";
            }
            
        }

        /// <summary>
        /// Besides being callable, the type marks an item: lstCfgGroup_DoubleClick runs a Tag of
        /// this type instead of editing settings.
        /// </summary>
        delegate void WorkspaceModifier();

        /// <summary>
        /// Lists a data manager, tool or renderer in its group, named after it so that it can be
        /// removed, with its icon or the default one of its kind.
        /// </summary>
        private void AddElementInList(DataToolBox.BaseWorkspaceElement elt)
        {
            string grp, kind, name, label, desc;
            Image img;
            // Any element that is neither a DataManager nor a Tool is cast to RendererHandler, so
            // another element type throws InvalidCastException here.
            if (elt is DataToolBox.DataManager)
            {
                DataToolBox.DataManager dm = (DataToolBox.DataManager)elt;
                grp = "MODELS"; kind = "database"; name = dm.Name; label = dm.Label; desc = dm.Title; img = dm.Icon;
            }
            else if (elt is DataToolBox.Tool)
            {
                DataToolBox.Tool tl = (DataToolBox.Tool)elt;
                grp = "TOOLS"; kind = "tool"; name = tl.Name; label = tl.Label; desc = tl.Description; img = tl.Icon;
            }
            else
            {
                DataToolBox.RendererHandler rnd = (DataToolBox.RendererHandler)elt;
                grp = "RENDERERS"; kind = "renderer"; name = rnd.Name; label = rnd.Label; desc = rnd.ContentDescription; img = rnd.Icon;
            }
            // The group is part of the key, so a tool named "x" gets "TOOLS_x" and a renderer
            // named "x" gets "RENDERERS_x", each with its own image.
            string key = grp + "_" + name;
            // An image is registered only once per key, so a later element with the same group and
            // name reuses the first image.
            if (!this.lstBigImages.Images.ContainsKey(key))
            {
                // Without an icon, the element falls back to the resource "default_database",
                // "default_tool" or "default_renderer" for its kind.
                if (img == null)
                    img = (Image)new ComponentResourceManager(typeof(ConfigPanel)).GetObject("default_" + kind);
                this.lstBigImages.Images.Add(key, img);
                this.lstSmallImages.Images.Add(key, img);
            }

            ListViewItem lst = this.lstCfgGroup.Items.Add(string.IsNullOrEmpty(label) ? name : label);
            this.lstCfgGroup.Groups[grp].Items.Add(lst);
            // The Name doubles as the profile key in lstCfgGroup_DoubleClick and, being non-empty,
            // enables Remove in the context menu.
            lst.Name = name;
            lst.Tag = elt;
            lst.ToolTipText = desc;
            lst.ImageKey = key;
        }

        /// <summary>
        /// An "Add a new ..." entry runs its modifier; a data manager or a tool gets its settings
        /// edited in the wizard and kept in the user profile.
        /// </summary>
        private void lstCfgGroup_DoubleClick(object sender, EventArgs e)
        {
            if (this.lstCfgGroup.SelectedItems.Count == 0)
                return;
            object tag = this.lstCfgGroup.SelectedItems[0].Tag;
            if (tag is WorkspaceModifier)
            {
                ((WorkspaceModifier)tag)();
                return;
            }
            ToolInterfaces.IWorkspace wksp = (ToolInterfaces.IWorkspace)this.Owner;
            Parameters.IParameter[] cfgset = null;
            // A renderer gets no config set and returns at the check below. A tool is asked
            // through a new instance.
            if (tag is DataToolBox.DataManager)
                cfgset = ((DataToolBox.DataManager)tag).GetConfigSet(wksp);
            else if (tag is DataToolBox.Tool)
                cfgset = ((DataToolBox.Tool)tag).CreateInstance().GetConfigSet();
            if (cfgset == null || cfgset.Length == 0)
                return;
            // Data managers and tools share UserProfileForTools, which FillListView filled under
            // each item's name.
            Hashtable cfg = (Hashtable)wksp.UserProfileForTools[this.lstCfgGroup.SelectedItems[0].Name];
            // Stored values are loaded into the parameters before the wizard opens. They are
            // written back only when it returns OK, so cancelling leaves the profile as it was.
            Parameters.ParametersManager.RestoreParameterValue(cfgset, cfg);
            if (wksp.RunActionWizard(this.lstCfgGroup.SelectedItems[0].Text, new ArrayList(cfgset)) == DialogResult.OK)
                Parameters.ParametersManager.BackupParameterValue(cfgset, cfg);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigPanel));
            this.lstCfgGroup = new System.Windows.Forms.ListView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lstBigImages = new System.Windows.Forms.ImageList(this.components);
            this.lstSmallImages = new System.Windows.Forms.ImageList(this.components);
            this.pnlConfirmChanges = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.contextMenuStrip1.SuspendLayout();
            this.pnlConfirmChanges.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstCfgGroup
            // 
            this.lstCfgGroup.ContextMenuStrip = this.contextMenuStrip1;
            this.lstCfgGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstCfgGroup.Location = new System.Drawing.Point(0, 0);
            this.lstCfgGroup.MultiSelect = false;
            this.lstCfgGroup.Name = "lstCfgGroup";
            this.lstCfgGroup.Size = new System.Drawing.Size(495, 279);
            this.lstCfgGroup.TabIndex = 0;
            this.lstCfgGroup.UseCompatibleStateImageBehavior = false;
            this.lstCfgGroup.DoubleClick += new System.EventHandler(this.lstCfgGroup_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(118, 26);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("removeToolStripMenuItem.Image")));
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // lstBigImages
            // 
            this.lstBigImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.lstBigImages.ImageSize = new System.Drawing.Size(40, 40);
            this.lstBigImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lstSmallImages
            // 
            this.lstSmallImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.lstSmallImages.ImageSize = new System.Drawing.Size(16, 16);
            this.lstSmallImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnlConfirmChanges
            // 
            this.pnlConfirmChanges.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlConfirmChanges.Controls.Add(this.label1);
            this.pnlConfirmChanges.Controls.Add(this.btnApply);
            this.pnlConfirmChanges.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlConfirmChanges.ForeColor = System.Drawing.Color.Black;
            this.pnlConfirmChanges.Location = new System.Drawing.Point(0, 244);
            this.pnlConfirmChanges.Margin = new System.Windows.Forms.Padding(3);
            this.pnlConfirmChanges.Name = "pnlConfirmChanges";
            this.pnlConfirmChanges.Size = new System.Drawing.Size(495, 35);
            this.pnlConfirmChanges.TabIndex = 1;
            this.pnlConfirmChanges.Visible = false;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(378, 30);
            this.label1.TabIndex = 1;
            this.label1.Text = "You have changed your workspace. Click this button to validate your changes";
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(388, 6);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(98, 23);
            this.btnApply.TabIndex = 0;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.ApplyNewWorkspace);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ConfigPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 279);
            this.Controls.Add(this.pnlConfirmChanges);
            this.Controls.Add(this.lstCfgGroup);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConfigPanel";
            this.Text = "Configuration Panel";
            this.Shown += new System.EventHandler(this.ConfigPanel_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigPanel_FormClosing);
            this.contextMenuStrip1.ResumeLayout(false);
            this.pnlConfirmChanges.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The list is filled here rather than in the constructor because it reads this.Owner. The
        /// layout is restored under the same "_CONFIGPANEL_" key that ConfigPanel_FormClosing saves
        /// it under.
        /// </summary>
        private void ConfigPanel_Shown(object sender, EventArgs e)
        {
            this.FillListView();
            DataToolBox.WorkspaceDef.Workspace.RestoreFormLayout("_CONFIGPANEL_", this);
        }

        private void ConfigPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            DataToolBox.WorkspaceDef.Workspace.SaveFormLayout("_CONFIGPANEL_", this);
        }

        /// <summary>
        /// Remove is disabled when nothing is selected or when the selection is an add entry, whose
        /// Name is null. Otherwise the item is kept in the menu item's Tag for the click handler.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (this.lstCfgGroup.SelectedItems.Count == 0)
            {
                this.removeToolStripMenuItem.Enabled = false;
                return;
            }

            ListViewItem lst = this.lstCfgGroup.SelectedItems[0];
            if (string.IsNullOrEmpty(lst.Name))
            {
                this.removeToolStripMenuItem.Enabled = false;
            }
            else
            {
                this.removeToolStripMenuItem.Enabled = true;
                this.removeToolStripMenuItem.Tag = lst;
            }
        }

        /// <summary>
        /// Only reached through an enabled Remove, which means the Tag was set by the last Opening.
        /// The element leaves the clone first, then the confirmation panel is shown and the item is
        /// dropped from the list.
        /// </summary>
        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListViewItem lst = (ListViewItem)this.removeToolStripMenuItem.Tag;
            this.NewWrkspc.RemoveElement((DataToolBox.BaseWorkspaceElement)lst.Tag);
            this.pnlConfirmChanges.Visible = true;
            this.lstCfgGroup.Items.Remove(lst);
        }
	}
}
