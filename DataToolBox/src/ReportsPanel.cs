/*
 * Lets the user pick a report from the manager's list, fill in its parameters and build it. The
 * constructor builds the tree with each report as its node's Tag. Selecting a node swaps in that
 * report's parameter controls. Build passes the manager and output path to Report.Build and shows
 * the returned file in the embedded browser.
 */
using System;
using System.Windows.Forms;
using Parameters;

namespace DataToolBox
{
    /// <summary>
    /// The reports of the workspace, listed by GROUP. The PARAMETERs of the chosen report are
    /// asked as fields; Build writes the report to the output file (a temporary file when none
    /// is given) and opens it.
    /// </summary>
    public class ReportsPanel : Form
    {
        private System.Windows.Forms.TreeView tvReports;
        private System.Windows.Forms.TableLayoutPanel pnlFields;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox fldFile;
        private System.Windows.Forms.Button btnSelectFile;
        private System.Windows.Forms.Button btnBuild;
        private System.Windows.Forms.WebBrowser HTMLDisplay;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.SaveFileDialog saveDlg;
        private GeneralManager GMan;

        public ReportsPanel(GeneralManager Manager)
        {
            TreeNode group;

            InitializeComponent();
            GMan = Manager;
            foreach (Report rpt in Manager.Reports)
            {
                // Top-level group nodes are keyed by group name, so reports sharing a group land
                // under one node, and a null or empty group puts the report at the root. Example:
                // groups "Sales", "" and "Sales" give one Sales node holding two reports, plus one
                // report at the root.
                if (string.IsNullOrEmpty(rpt.Group))
                    group = null;
                else if (tvReports.Nodes.ContainsKey(rpt.Group))
                    group = tvReports.Nodes[rpt.Group];
                else
                    group = tvReports.Nodes.Add(rpt.Group, rpt.Group);
                if (group == null)
                    tvReports.Nodes.Add(rpt.Name).Tag = rpt;
                else
                    group.Nodes.Add(rpt.Name).Tag = rpt;
            }
            tvReports.ExpandAll();
        }

        private void InitializeComponent()
        {
            this.tvReports = new System.Windows.Forms.TreeView();
            this.pnlFields = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.fldFile = new System.Windows.Forms.TextBox();
            this.btnSelectFile = new System.Windows.Forms.Button();
            this.btnBuild = new System.Windows.Forms.Button();
            this.HTMLDisplay = new System.Windows.Forms.WebBrowser();
            this.btnClose = new System.Windows.Forms.Button();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // tvReports
            // 
            this.tvReports.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.tvReports.HideSelection = false;
            this.tvReports.Location = new System.Drawing.Point(12, 12);
            this.tvReports.Name = "tvReports";
            this.tvReports.Size = new System.Drawing.Size(220, 400);
            this.tvReports.TabIndex = 0;
            this.tvReports.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvReports_AfterSelect);
            // 
            // pnlFields
            // 
            this.pnlFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlFields.AutoScroll = true;
            this.pnlFields.ColumnCount = 2;
            this.pnlFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.pnlFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65F));
            this.pnlFields.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddRows;
            this.pnlFields.Location = new System.Drawing.Point(240, 12);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Size = new System.Drawing.Size(444, 170);
            this.pnlFields.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(240, 193);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Output file :";
            // 
            // fldFile
            // 
            this.fldFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.fldFile.Location = new System.Drawing.Point(326, 190);
            this.fldFile.Name = "fldFile";
            this.fldFile.Size = new System.Drawing.Size(308, 20);
            this.fldFile.TabIndex = 3;
            // 
            // btnSelectFile
            // 
            this.btnSelectFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSelectFile.Location = new System.Drawing.Point(640, 190);
            this.btnSelectFile.Name = "btnSelectFile";
            this.btnSelectFile.Size = new System.Drawing.Size(44, 20);
            this.btnSelectFile.TabIndex = 4;
            this.btnSelectFile.Text = "...";
            this.btnSelectFile.UseVisualStyleBackColor = true;
            this.btnSelectFile.Click += new System.EventHandler(this.btnSelectFile_Click);
            // 
            // btnBuild
            // 
            this.btnBuild.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnBuild.Location = new System.Drawing.Point(553, 218);
            this.btnBuild.Name = "btnBuild";
            this.btnBuild.Size = new System.Drawing.Size(131, 28);
            this.btnBuild.TabIndex = 5;
            this.btnBuild.Text = "Build";
            this.btnBuild.UseVisualStyleBackColor = true;
            this.btnBuild.Click += new System.EventHandler(this.btnBuild_Click);
            // 
            // HTMLDisplay
            // 
            this.HTMLDisplay.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.HTMLDisplay.IsWebBrowserContextMenuEnabled = false;
            this.HTMLDisplay.Location = new System.Drawing.Point(240, 254);
            this.HTMLDisplay.MinimumSize = new System.Drawing.Size(20, 20);
            this.HTMLDisplay.Name = "HTMLDisplay";
            this.HTMLDisplay.Size = new System.Drawing.Size(444, 158);
            this.HTMLDisplay.TabIndex = 6;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(553, 420);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(131, 28);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // saveDlg
            // 
            this.saveDlg.Filter = "HTML file (*.html)|*.html|Xml file (*.xml)|*.xml|All files (*.*)|*.*";
            this.saveDlg.Title = "Write the report to this file...";
            // 
            // ReportsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(696, 460);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.HTMLDisplay);
            this.Controls.Add(this.btnBuild);
            this.Controls.Add(this.btnSelectFile);
            this.Controls.Add(this.fldFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.tvReports);
            this.Name = "ReportsPanel";
            this.ShowIcon = false;
            this.Text = "Reports";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void tvReports_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Report rpt = e.Node.Tag as Report;
            Control label;

            // Group nodes carry no Tag, so choosing one leaves the field panel empty.
            pnlFields.Controls.Clear();
            if (rpt == null)
                return;
            foreach (IParameter p in rpt.Parameters)
            {
                // The panel has two columns, so each label and its control fill one row. The
                // parameter's own FormControl is moved in, not a copy, so whatever it holds stays
                // when the report is picked again.
                label = p.BuildLabel("Microsoft Sans Serif", System.Drawing.FontStyle.Bold, 8);
                label.Dock = DockStyle.Fill;
                pnlFields.Controls.Add(label);
                p.FormControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                pnlFields.Controls.Add(p.FormControl);
            }
        }

        private void btnSelectFile_Click(object sender, EventArgs e)
        {
            // Seeding the dialog with the typed path opens it on that file.
            saveDlg.FileName = fldFile.Text;
            if (saveDlg.ShowDialog() == DialogResult.OK)
                fldFile.Text = saveDlg.FileName;
        }

        private void btnBuild_Click(object sender, EventArgs e)
        {
            Report rpt = tvReports.SelectedNode == null ? null : tvReports.SelectedNode.Tag as Report;
            string ReportFile;

            if (rpt == null)
                return;
            // An empty field goes as null. A null result leaves the browser showing whatever it
            // showed before.
            ReportFile = rpt.Build(GMan, fldFile.Text == "" ? null : fldFile.Text, false);
            if (ReportFile != null)
                HTMLDisplay.Navigate(ReportFile);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
