/*
 * A base dialog that lists every project of the workspace's general manager, each with the
 * baseline it uses, together with three variants built on it. BaselineSettings changes baselines
 * on double-click, ConfirmDataSources asks to confirm closing a baseline, and
 * RemoveProjectPathsForm collects projects to remove. The base constructor fills the list, so the
 * subclass constructors only adjust the hint, the list and the buttons afterwards. OK and Cancel
 * start at the same position with OK hidden, so Cancel alone shows until a subclass moves or
 * reveals OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;



using DataToolBox;
using System.IO;

namespace DataFrontEnd
{
    /// <summary>
    /// Summary description for DataSourcesList.
    /// </summary>
    /// 

    public class DataSourcesList : System.Windows.Forms.Form
    {
        public DataToolBox.Baseline newWorkingBaseline;

        protected System.Windows.Forms.Button btnOk;
        protected System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Label lblHint;
        protected System.Windows.Forms.ListView lstProjects;

        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;



        public DataSourcesList()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            InitList();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows one row per project, with the path as its text and the baseline as the second
        /// column. A project with no baseline name of its own shows the manager's current baseline
        /// name, or an empty cell when there is none. Each row's Tag holds its ProjectHandler for
        /// the subclasses.
        /// </summary>
        private void InitList()
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("DataToolBox.Icons", System.Reflection.Assembly.GetAssembly(typeof(DataToolBox.DataManager)));

            ListViewItem lst;
            ListViewItem.ListViewSubItem sub;

            Image img;

            // The manager is taken from the shared workspace's DatabaseManager, not passed in.
            DataToolBox.GeneralManager Manager = (DataToolBox.GeneralManager) DataToolBox.WorkspaceDef.Workspace.DatabaseManager;

            img = (Image)rm.GetObject("database");
            // All rows share the one image stored under key "bl".
            ImageList lstB = new ImageList();
            lstB.Images.Add("bl", img);

            lstProjects.Items.Clear();
            lstProjects.LargeImageList = lstB;
            lstProjects.SmallImageList = lstB;

            foreach (ToolInterfaces.ProjectHandler pr in Manager.Projects)
            {
                lst = new ListViewItem();
                lst.Text = pr.Path;
                lst.ImageKey = "bl";

                sub = new ListViewItem.ListViewSubItem();

                if (string.IsNullOrEmpty(pr.BaselineName))
                {
                    if (Manager.Baseline != null)
                        sub.Text = Manager.Baseline.Name;
                    else
                        sub.Text = "";
                }
                else
                    sub.Text = pr.BaselineName;

                // This subitem is index 1, the Baseline column that ChangeBaseline rewrites.
                lst.SubItems.Add(sub);
                lst.Tag = pr;

                lstProjects.Items.Add(lst);
            }

        }

        /// <summary>
        /// btnOk and btnCancel share one location, and btnOk starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstProjects = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.lblHint = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstProjects
            // 
            this.lstProjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstProjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lstProjects.FullRowSelect = true;
            this.lstProjects.Location = new System.Drawing.Point(9, 59);
            this.lstProjects.MultiSelect = false;
            this.lstProjects.Name = "lstProjects";
            this.lstProjects.ShowGroups = false;
            this.lstProjects.Size = new System.Drawing.Size(490, 191);
            this.lstProjects.TabIndex = 0;
            this.lstProjects.UseCompatibleStateImageBehavior = false;
            this.lstProjects.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Data source";
            this.columnHeader1.Width = 342;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Baseline";
            this.columnHeader2.Width = 139;
            // 
            // lblHint
            // 
            this.lblHint.AutoSize = true;
            this.lblHint.Location = new System.Drawing.Point(6, 9);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(378, 13);
            this.lblHint.TabIndex = 1;
            this.lblHint.Text = "See below the list of the projects used to work on the current baseline.";
            this.lblHint.AutoSize = false;
            this.lblHint.Size = new System.Drawing.Size(490, 50);
            
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(380, 256);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(119, 28);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Visible = false;
            
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(380, 256);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(119, 28);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // BaselineSettings
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(507, 290);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.lstProjects);
            this.Name = "BaselineSettings";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Baseline settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// A double-click on a row lets the user pick a new baseline file for that project.
    /// </summary>
    public class BaselineSettings : DataSourcesList
    {

        public DataToolBox.Baseline newWorkingBaseline;
        private EventHandler lstDblClickHandler;
        public BaselineSettings()
            :base()
        {
            lstDblClickHandler = new EventHandler(this.lstProjects_DoubleClick);

            // The list moves up and grows because this hint is set to a single line.
            this.lstProjects.Location = new Point(9, 29);
            this.lstProjects.Size = new System.Drawing.Size(490, 221);
            this.lstProjects.DoubleClick += lstDblClickHandler;
            this.lblHint.Text = "Double-click on a source to change its baseline. Press OK to activate changes";
            this.lblHint.AutoSize = false;
            this.lblHint.Size = new System.Drawing.Size(490, 20);
        }

        /// <summary>
        /// A null result from SelectBaselineFile changes nothing. A project without its own
        /// baseline follows the working baseline, so every such row shows the new name and the
        /// baseline is kept in newWorkingBaseline. Otherwise only this project's BaselineName and
        /// row change.
        /// </summary>
        private void ChangeBaseline(ToolInterfaces.ProjectHandler hdl)
        {

            DataToolBox.Baseline bl = DataToolBox.Baseline.SelectBaselineFile(hdl.Path);

            if (bl != null)
            {
                if (string.IsNullOrEmpty(hdl.BaselineName))
                {
                    DataToolBox.GeneralManager Manager = (DataToolBox.GeneralManager)DataToolBox.WorkspaceDef.Workspace.DatabaseManager;
                    foreach (ListViewItem lst in this.lstProjects.Items)
                    {
                        ToolInterfaces.ProjectHandler hndl = (ToolInterfaces.ProjectHandler)lst.Tag;

                        if (string.IsNullOrEmpty(hndl.BaselineName))
                            lst.SubItems[1].Text = bl.Name;
                    }

                    this.newWorkingBaseline = bl;
                }
                else
                {
                    hdl.BaselineName = bl.Name;
                    // The selected row is the one that was double-clicked, which holds hdl.
                    this.lstProjects.SelectedItems[0].SubItems[1].Text = bl.Name;
                }

                // After a change, OK takes Cancel's place, so the changes can be confirmed.
                this.btnOk.Visible = true;
                this.btnCancel.Visible = false;
            }

        }

        private void lstProjects_DoubleClick(object sender, EventArgs e)
        {
            ToolInterfaces.ProjectHandler hdl = (ToolInterfaces.ProjectHandler)this.lstProjects.SelectedItems[0].Tag;

            this.ChangeBaseline(hdl);
        }

    }

    /// <summary>
    /// Shows OK, labelled "Close baseline", to the left of Cancel. The dialog result reports the
    /// user's choice.
    /// </summary>
    public class ConfirmDataSources : DataSourcesList
    {
        public ConfirmDataSources()
            :base()
        {
            this.lblHint.Text = "Please check the list of the external projects used to work on the current baseline. Click 'Close' to confirm the closure and save these references in your baseline.";
            this.lblHint.AutoSize = false;
            this.lblHint.Size = new System.Drawing.Size(490, 50);
            this.btnOk.Location = new Point(250, 256);
            this.btnOk.Text = "Close baseline";
            this.btnOk.Visible = true;
        }

    }

    /// <summary>
    /// Lets the user select several projects. ProjectsToRemove holds them after a successful
    /// Remove.
    /// </summary>
    public class RemoveProjectPathsForm : DataSourcesList
    {
        public RemoveProjectPathsForm()
            : base()
        {
            this.lblHint.Text = "Please select one or more external projects to remove from the workspace then click 'Remove'.";
            this.lblHint.AutoSize = false;
            this.lblHint.Size = new System.Drawing.Size(490, 50);
            this.lstProjects.MultiSelect = true;
            this.btnOk.Location = new Point(250, 256);
            this.btnOk.Text = "Remove";
            this.btnOk.Visible = true;
            // DialogResult.None keeps the button from closing the dialog, so btnOK_ClickHandler
            // can refuse an empty selection.
            this.btnOk.DialogResult = DialogResult.None;
            this.btnOk.Click += new EventHandler(btnOK_ClickHandler);            
        }

        private void btnOK_ClickHandler(object sender, EventArgs e)
        {
            // With nothing selected, an error is shown and the dialog stays open.
            if (this.lstProjects.SelectedItems.Count == 0)
                DataToolBox.WorkspaceDef.SystemLogger.ShowError("Please select at least one data source to remove !");
            else
            {
                this.user_selection = new ToolInterfaces.ProjectHandler[lstProjects.SelectedItems.Count];
                int i = 0;
                foreach (ListViewItem lst in lstProjects.SelectedItems)
                {
                    user_selection[i] = (ToolInterfaces.ProjectHandler)lst.Tag;
                    i++;
                }

                // OK is set only here, after user_selection has been filled.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Stays null until Remove is clicked with at least one row selected.
        /// </summary>
        private ToolInterfaces.ProjectHandler[] user_selection;
        public ToolInterfaces.ProjectHandler[] ProjectsToRemove
        {
            get
            {
                return user_selection;
            }
        }
    }
}
