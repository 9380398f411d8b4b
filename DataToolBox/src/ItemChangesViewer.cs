/*
 * A form that lists the change history of one XML item and shows the before and after values of a
 * chosen change. The constructor stores the item and its baseline, then FillList walks the
 * baseline chain and calls FillListWithBaseline, which hands each evolution node to AddToHistory
 * to make list rows. AddToHistory stores the data that DisplayDetails and btnRestore_Click later
 * read back in the Tag properties of each row. DisplayDetails builds read-only controls through
 * AddField, using the static y as the running vertical offset. The form subscribes to
 * BaselineChanged when shown and unsubscribes when closing, and UpdateHistory refills the list in
 * between.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using ToolInterfaces;
using Parameters;

namespace DataToolBox
{
    public class ItemChangesViewer : Form
    {
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView lstHistory;
        private System.Windows.Forms.SplitContainer containerDiff;
        private System.Windows.Forms.ImageList images;
        private System.Windows.Forms.ColumnHeader colDateTime;
        private System.Windows.Forms.ColumnHeader colActionName;
        private System.Windows.Forms.ColumnHeader colDetail;
        private System.Windows.Forms.TableLayoutPanel pnlLeft;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components;
        private Baseline ItemBL;
        private XmlNode myItem;
        /// <summary>
        /// The same delegate instance is added in ItemChangesViewer_Shown and removed in
        /// ItemChangesViewer_FormClosing, so the subscription is paired.
        /// </summary>
        private Baseline.BaselineEventHandler OnBaselineChanged;
        private System.Windows.Forms.Panel pnlBefore;
        private System.Windows.Forms.Panel pnlAfter;
        private System.Windows.Forms.PictureBox imgNothing;
        private System.Windows.Forms.PictureBox imgTrash;
        private System.Windows.Forms.Label lblItemID;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ColumnHeader colBaseline;
        private System.Windows.Forms.Button btnRestore;
        /// <summary>
        /// Panel1 and Panel2, which differ from panel1 only by case, hold the label and value
        /// halves of the split that DisplayDetails built last, so the scroll handlers can keep them
        /// in step.
        /// </summary>
        private System.Windows.Forms.Panel Panel1;
        private System.Windows.Forms.Panel Panel2;
        /// <summary>
        /// Vertical offset where AddField places the next control. DisplayDetails resets it to 0.
        /// Because it is static, every open instance of this form shares it.
        /// </summary>
        private static int y;

        public ItemChangesViewer(XmlNode Item, Baseline BL)
        {
            InitializeComponent();
            ItemBL = BL;
            myItem = Item;
            OnBaselineChanged = UpdateHistory;
            // A closed baseline hides the restore button entirely, so no change in it can be
            // cancelled from here.
            if (BL.State == BaselineState.Closed)
                btnRestore.Visible = false;
            // The list is filled here, before ItemChangesViewer_Shown subscribes to change
            // notifications.
            FillList(Item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The image keys CREATION, EDIT, DELETION and NEW must match the evolution node names that
        /// AddToHistory and FillListWithBaseline pass as row image keys.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemChangesViewer));
            this.label2 = new System.Windows.Forms.Label();
            this.pnlAfter = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblPath = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblItemID = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lstHistory = new System.Windows.Forms.ListView();
            this.colDateTime = new System.Windows.Forms.ColumnHeader();
            this.colBaseline = new System.Windows.Forms.ColumnHeader();
            this.colActionName = new System.Windows.Forms.ColumnHeader();
            this.colDetail = new System.Windows.Forms.ColumnHeader();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.containerDiff = new System.Windows.Forms.SplitContainer();
            this.pnlLeft = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlBefore = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.imgNothing = new System.Windows.Forms.PictureBox();
            this.imgTrash = new System.Windows.Forms.PictureBox();
            this.btnRestore = new System.Windows.Forms.Button();
            System.Windows.Forms.TableLayoutPanel pnlRight = new System.Windows.Forms.TableLayoutPanel();
            pnlRight.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.containerDiff.Panel1.SuspendLayout();
            this.containerDiff.Panel2.SuspendLayout();
            this.containerDiff.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgNothing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgTrash)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlRight
            // 
            pnlRight.BackColor = System.Drawing.SystemColors.Control;
            pnlRight.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            pnlRight.ColumnCount = 1;
            pnlRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlRight.Controls.Add(this.label2, 0, 0);
            pnlRight.Controls.Add(this.pnlAfter, 0, 1);
            pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlRight.Location = new System.Drawing.Point(0, 0);
            pnlRight.Name = "pnlRight";
            pnlRight.RowCount = 2;
            pnlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            pnlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlRight.Size = new System.Drawing.Size(332, 225);
            pnlRight.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(5, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(322, 20);
            this.label2.TabIndex = 0;
            this.label2.Text = "After";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAfter
            // 
            this.pnlAfter.AutoScroll = true;
            this.pnlAfter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAfter.Location = new System.Drawing.Point(5, 27);
            this.pnlAfter.Name = "pnlAfter";
            this.pnlAfter.Size = new System.Drawing.Size(322, 193);
            this.pnlAfter.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 32.52647F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 67.47353F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.containerDiff, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 42.78728F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 57.21272F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(692, 406);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblPath);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.lblItemID);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.lstHistory);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(686, 167);
            this.panel1.TabIndex = 0;
            // 
            // lblPath
            // 
            this.lblPath.Location = new System.Drawing.Point(301, 4);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(382, 13);
            this.lblPath.TabIndex = 4;
            this.lblPath.Text = "label4";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(250, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(45, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Path : ";
            // 
            // lblItemID
            // 
            this.lblItemID.Location = new System.Drawing.Point(73, 4);
            this.lblItemID.Name = "lblItemID";
            this.lblItemID.Size = new System.Drawing.Size(171, 13);
            this.lblItemID.TabIndex = 2;
            this.lblItemID.Text = "label4";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(7, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Item ID : ";
            // 
            // lstHistory
            // 
            this.lstHistory.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colDateTime,
                this.colBaseline,
                this.colActionName,
                this.colDetail});
            this.lstHistory.FullRowSelect = true;
            this.lstHistory.GridLines = true;
            this.lstHistory.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstHistory.Location = new System.Drawing.Point(0, 20);
            this.lstHistory.MultiSelect = false;
            this.lstHistory.Name = "lstHistory";
            this.lstHistory.Size = new System.Drawing.Size(686, 144);
            this.lstHistory.SmallImageList = this.images;
            this.lstHistory.TabIndex = 0;
            this.lstHistory.UseCompatibleStateImageBehavior = false;
            this.lstHistory.View = System.Windows.Forms.View.Details;
            this.lstHistory.Click += new System.EventHandler(this.DisplayDetails);
            // 
            // colDateTime
            // 
            this.colDateTime.Text = "Date/Time";
            this.colDateTime.Width = 135;
            // 
            // colBaseline
            // 
            this.colBaseline.Text = "Baseline Name";
            this.colBaseline.Width = 113;
            // 
            // colActionName
            // 
            this.colActionName.Text = "Operation";
            this.colActionName.Width = 97;
            // 
            // colDetail
            // 
            this.colDetail.Text = "Item / Attribute";
            this.colDetail.Width = 286;
            // 
            // images
            // 
            this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
            this.images.TransparentColor = System.Drawing.Color.Transparent;
            this.images.Images.SetKeyName(0, "CREATION");
            this.images.Images.SetKeyName(1, "EDIT");
            this.images.Images.SetKeyName(2, "DELETION");
            this.images.Images.SetKeyName(3, "NEW");
            // 
            // containerDiff
            // 
            this.containerDiff.BackColor = System.Drawing.SystemColors.Window;
            this.containerDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.containerDiff.Dock = System.Windows.Forms.DockStyle.Fill;
            this.containerDiff.Location = new System.Drawing.Point(3, 176);
            this.containerDiff.Name = "containerDiff";
            this.containerDiff.Panel1.AutoScroll = true;
            this.containerDiff.Panel1.Controls.Add(this.pnlLeft);
            this.containerDiff.Panel2.AutoScroll = true;
            this.containerDiff.Panel2.Controls.Add(pnlRight);
            this.containerDiff.Size = new System.Drawing.Size(686, 227);
            this.containerDiff.SplitterDistance = 348;
            this.containerDiff.TabIndex = 1;
            // 
            // pnlLeft
            // 
            this.pnlLeft.BackColor = System.Drawing.SystemColors.Control;
            this.pnlLeft.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.pnlLeft.ColumnCount = 1;
            this.pnlLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLeft.Controls.Add(this.label1, 0, 0);
            this.pnlLeft.Controls.Add(this.pnlBefore, 0, 1);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.RowCount = 2;
            this.pnlLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLeft.Size = new System.Drawing.Size(346, 225);
            this.pnlLeft.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.FromArgb(255, 224, 192);
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(5, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(336, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Before";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlBefore
            // 
            this.pnlBefore.AutoScroll = true;
            this.pnlBefore.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBefore.Location = new System.Drawing.Point(5, 27);
            this.pnlBefore.Name = "pnlBefore";
            this.pnlBefore.Size = new System.Drawing.Size(336, 193);
            this.pnlBefore.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(553, 414);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(131, 28);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // imgNothing
            // 
            this.imgNothing.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.imgNothing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgNothing.Image = ((System.Drawing.Image)(resources.GetObject("imgNothing.Image")));
            this.imgNothing.Location = new System.Drawing.Point(0, 0);
            this.imgNothing.Name = "imgNothing";
            this.imgNothing.Size = new System.Drawing.Size(342, 227);
            this.imgNothing.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgNothing.TabIndex = 0;
            this.imgNothing.TabStop = false;
            this.imgNothing.Visible = false;
            // 
            // imgTrash
            // 
            this.imgTrash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgTrash.Image = ((System.Drawing.Image)(resources.GetObject("imgTrash.Image")));
            this.imgTrash.Location = new System.Drawing.Point(0, 0);
            this.imgTrash.Name = "imgTrash";
            this.imgTrash.Size = new System.Drawing.Size(328, 227);
            this.imgTrash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgTrash.TabIndex = 0;
            this.imgTrash.TabStop = false;
            this.imgTrash.Visible = false;
            // 
            // btnRestore
            // 
            this.btnRestore.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnRestore.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRestore.Location = new System.Drawing.Point(6, 414);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(346, 28);
            this.btnRestore.TabIndex = 2;
            this.btnRestore.Text = "Restore the 'Before' state";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // ItemChangesViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(696, 449);
            this.Controls.Add(this.btnRestore);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ItemChangesViewer";
            this.Text = "Item history";
            this.Load += new System.EventHandler(this.ItemChangesViewer_Load);
            this.Shown += new System.EventHandler(this.ItemChangesViewer_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ItemChangesViewer_FormClosing);
            pnlRight.ResumeLayout(false);
            pnlRight.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.containerDiff.Panel1.ResumeLayout(false);
            this.containerDiff.Panel2.ResumeLayout(false);
            this.containerDiff.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.pnlLeft.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgNothing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgTrash)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds a display-only parameter from the attribute definition and places its control in
        /// FieldPanel at y + 6. When LabelPanel is given, the label goes in it at the same height.
        /// The return value is the height the caller adds to y. For example, a control 20 high at y
        /// = 0 sits at 6 and returns 28, so the next one goes at 34. If the parameter has no form
        /// control, nothing is placed and 0 is returned.
        /// </summary>
        int AddField(XmlNode AttrDef, string value, Panel LabelPanel, Panel FieldPanel)
        {
            Control c = null, l = null;
            Parameters.IParameter p = ParametersManager.BuildParameter(AttrDef);
            p.Value = value;
            p.DisplayOnly = true;
            c = p.FormControl;
            if (c != null)
            {
                if (LabelPanel != null)
                {
                    l = p.BuildLabel("Microsoft Sans Serif", System.Drawing.FontStyle.Regular, 8);
                    l.AutoSize = false;
                    l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    l.Location = new System.Drawing.Point(3, y + 6);
                    l.Height = c.Height + 8;
                    l.Width = LabelPanel.Width;
                    LabelPanel.Controls.Add(l);
                }
                // The control starts at x = 3 and is 6 narrower than the panel, which leaves an
                // equal 3-pixel margin on each side.
                c.Width = FieldPanel.Width - 6;
                c.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                c.Location = new System.Drawing.Point(3, y + 6);
                FieldPanel.Controls.Add(c);
                return c.Height + 8;
            }
            else
                return 0;
        }

        void DisplayDetails(object sender, EventArgs e)
        {
            ListView li = (ListView)sender;
            // The row Tag is an attribute child of an EDIT node, another evolution node, or null
            // for the item-creation row, as AddToHistory and FillListWithBaseline set it.
            XmlNode evol = (XmlNode)li.SelectedItems[0].Tag;
            Baseline BL = (Baseline)li.SelectedItems[0].SubItems[0].Tag;
            SplitContainer split = null;
            string DataName = null;
            IDataModel dm = null;
            XmlNode AttrDef = null;
            string evolop = null;

            pnlBefore.Controls.Clear();
            pnlAfter.Controls.Clear();
            imgNothing.Visible = false;
            imgTrash.Visible = false;
            btnRestore.Enabled = true;

            // Reset y so each selection lays out its fields from the top of the panels.
            y = 0;
            if (evol == null)
                btnRestore.Enabled = false;
            else if (evol.Name == "ATTRIBUTE")
            {
                // SubItems[1].Tag holds the attribute definition that AddToHistory looked up. If
                // it is missing, both panels stay empty.
                AttrDef = (XmlNode)li.SelectedItems[0].SubItems[1].Tag;
                if (AttrDef != null)
                {
                    int h1, h2;
                    h1 = AddField(AttrDef, evol.Attributes["BEFORE"].Value, null, pnlBefore);
                    h2 = AddField(AttrDef, evol.Attributes["AFTER"].Value, null, pnlAfter);
                    // y advances by the taller of the two controls, so both sides stay aligned.
                    y += Math.Max(h1, h2);
                }
            }
            else
            {
                // For a whole-item change, labels go in the left half of a new split and values in
                // the right, with one row per ATTRIBUTE child.
                split = new SplitContainer();
                split.Dock = DockStyle.Fill;
                split.Panel1.BackColor = System.Drawing.Color.White;
                split.BorderStyle = BorderStyle.FixedSingle;
                split.AutoScroll = false;
                split.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                Panel1 = split.Panel1;
                Panel1.AutoScroll = true;
                Panel2 = split.Panel2;
                Panel2.AutoScroll = true;
                Panel1.Scroll += new ScrollEventHandler(Panel1_Scroll);
                Panel2.Scroll += new ScrollEventHandler(Panel2_Scroll);
                // The data manager is found by a name derived from the item ID, and it supplies
                // the attribute definitions below.
                DataName = DataManager.GetItemManagerName(evol.Attributes["ID"].Value);
                dm = BL.Manager.GetDataManagerByName(DataName);
                // A creation shows the AFTER values on the right with a placeholder image on the
                // left. Every other node name is treated as a deletion: BEFORE values on the left
                // and the trash image on the right.
                if (evol.Name == "CREATION")
                {
                    evolop = "AFTER";
                    split.Width = pnlAfter.Width;
                    split.Height = pnlAfter.Height;
                    pnlAfter.Controls.Add(split);
                    imgNothing.Visible = true;
                    pnlBefore.Controls.Add(imgNothing);
                }
                else
                {
                    evolop = "BEFORE";
                    split.Width = pnlBefore.Width;
                    split.Height = pnlBefore.Height;
                    pnlBefore.Controls.Add(split);
                    imgTrash.Visible = true;
                    pnlAfter.Controls.Add(imgTrash);
                }
                foreach (XmlNode attribute in evol.ChildNodes)
                {
                    if (attribute.Name == "ATTRIBUTE")
                    {
                        // The model name comes from the evolution node itself, not from the
                        // attribute child.
                        AttrDef = dm.GetAttributeDef(evol.Attributes["MODEL"].Value, attribute.Attributes["NAME"].Value);
                        if (AttrDef != null)
                            y += AddField(AttrDef, attribute.Attributes[evolop].Value, split.Panel1, split.Panel2);
                    }
                }
            }
        }
        /// <summary>
        /// An EDIT evolution yields one row per child node, each tagged with that child. Any other
        /// evolution yields one row tagged with the evolution node. Each row is inserted at
        /// StartIndex, so later rows push earlier ones down: inserting A and then B at 5 leaves B
        /// at 5 and A at 6.
        /// </summary>
        void AddToHistory(int StartIndex, Baseline BL, XmlNode evol)
        {
            ListViewItem li;
            XmlNode Item = null;
            string field, DateVal;
            IDataModel dm = null;

            if (evol.Name == "EDIT")
            {
                // The edited item is found by its parent's ID. The Item variable is reused below
                // for the attribute definition.
                Item = BL.Manager.GetNodeById(evol.ParentNode.Attributes["ID"].Value);
                dm = BL.Manager.GetModel(Item);
                foreach (XmlNode attribute in evol.ChildNodes)
                {
                    DateVal = DataSource.GetAttrValue(evol, "DATE");
                    // A missing date ends the method, which skips any remaining children as well.
                    if (DateVal == null)
                        return;
                    li = new ListViewItem(DateVal, evol.Name);
                    li.Tag = attribute;
                    field = DataSource.GetAttrValue(attribute, "NAME");
                    li.SubItems.AddRange(new string[3] { BL.Name, "Edit attribute", field });
                    // SubItems[0] is the row itself. Its Tag holds the baseline that
                    // DisplayDetails and btnRestore_Click read back, and SubItems[1] is the
                    // baseline-name column.
                    li.SubItems[0].Tag = BL;
                    if (dm != null)
                    {
                        Item = dm.GetAttributeDef(evol.ParentNode.Attributes["MODEL"].Value, attribute.Attributes["NAME"].Value);
                        li.SubItems[1].Tag = Item;
                        // The detail column shows the attribute description followed by the raw
                        // name in brackets.
                        li.SubItems[3].Text = DataSource.GetAttrValue(Item, "DESC") + " [" + field + "]";
                    }
                    lstHistory.Items.Insert(StartIndex, li);
                }
            }
            else
            {
                DateVal = DataSource.GetAttrValue(evol, "DATE");
                if (DateVal == null)
                    return;
                li = new ListViewItem(DateVal, evol.Name);
                li.Tag = evol;
                field = evol.Attributes["ID"].Value;
                // The node is looked up through the viewer's own baseline, and its description
                // replaces the raw ID only when both the node and its model are found.
                Item = ItemBL.Manager.GetNodeById(field);
                if (Item != null)
                {
                    dm = ItemBL.Manager.GetModel(Item);
                    if (dm != null)
                        field = dm.GetNodeDescription(Item);
                }
                if (evol.Name == "CREATION")
                {
                    li.SubItems.AddRange(new string[3] { BL.Name, "Add child", field });
                }
                else
                {
                    li.SubItems.AddRange(new string[3] { BL.Name, "Delete child", field });
                }
                li.SubItems[0].Tag = BL;
                lstHistory.Items.Insert(StartIndex, li);
            }
        }
        void FillListWithBaseline(XmlNode Itm, Baseline BL)
        {
            ListViewItem li;
            string DateVal;
            XmlNodeList lst = BL.GetItemEvolutions(Itm);

            if (lst != null)
            {
                // The index is taken before inserting, so this baseline's rows come after rows
                // already listed from earlier baselines.
                int index = lstHistory.Items.Count;
                foreach (XmlNode evolution in lst)
                {
                    // Top-level ATTRIBUTE evolutions are skipped here; attribute edits appear
                    // through their EDIT parent.
                    if (evolution.Name == "ATTRIBUTE")
                        continue;
                    AddToHistory(index, BL, evolution);
                }
            }
            DateVal = BL.GetItemCreationDate(Itm);
            if (DateVal != null)
            {
                // The creation row uses the NEW image and a null Tag, which DisplayDetails treats
                // as having nothing to show or restore. It is appended last, after the evolution
                // rows.
                li = new ListViewItem(DateVal, "NEW");
                li.Tag = null;
                li.SubItems.AddRange(new string[2] { BL.Name, "Creation of the item" });
                lstHistory.Items.Add(li);
            }
        }

        void FillList(XmlNode Itm)
        {
            Baseline BL;
            IDataModel dm = null;

            lstHistory.Items.Clear();
            dm = ItemBL.Manager.GetModel(Itm);
            if (dm != null)
                this.Text = "History of " + dm.GetNodeDescription(Itm);
            lblItemID.Text = Itm.Attributes["ID"].Value;
            lblPath.Text = DataManager.GetFullPath(Itm);
            // Without a reference name, only the item's own baseline is listed. Otherwise the
            // chain is walked through parent baselines until the one named Reference, which is not
            // listed. For example, with C → B → A and Reference "A", C is listed and then B.
            if (ItemBL.Reference == null)
                FillListWithBaseline(Itm, ItemBL);
            else
            {
                BL = ItemBL;
                while (BL != null && BL.Name != ItemBL.Reference)
                {
                    FillListWithBaseline(Itm, BL);
                    BL = (Baseline)BL.ParentBaseline;
                }
            }
        }

        void UpdateHistory(Baseline bl, BaselineEventArgs e)
        {
            // Only changes to this exact node, compared by reference, rebuild the list.
            if (e.Item == myItem)
                FillList(e.Item);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ItemChangesViewer_Load(object sender, EventArgs e)
        {

        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            Baseline p = null;

            if (lstHistory.SelectedItems.Count == 0)
                return;
            // SubItems[0].Tag is the baseline that produced the selected row, and the row Tag is
            // the evolution handed to CancelEvolution.
            p = (Baseline)lstHistory.SelectedItems[0].SubItems[0].Tag;
            if (p != null)
                p.CancelEvolution((XmlNode)lstHistory.SelectedItems[0].Tag);
        }

        private void ItemChangesViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            ItemBL.BaselineChanged -= OnBaselineChanged;
        }

        private void ItemChangesViewer_Shown(object sender, EventArgs e)
        {
            ItemBL.BaselineChanged += OnBaselineChanged;
        }

        private void Panel2_Scroll(object sender, ScrollEventArgs e)
        {
            System.Drawing.Point ofs;

            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                // Copies the vertical position to the other half, so labels and values stay on the
                // same rows while scrolling.
                ofs = Panel2.AutoScrollPosition;
                ofs.Y = e.NewValue;
                Panel1.AutoScrollPosition = ofs;
            }
        }

        private void Panel1_Scroll(object sender, ScrollEventArgs e)
        {
            System.Drawing.Point ofs;

            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                ofs = Panel1.AutoScrollPosition;
                ofs.Y = e.NewValue;
                Panel2.AutoScrollPosition = ofs;
            }
        }
    }
}
