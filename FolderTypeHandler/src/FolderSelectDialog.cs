/*
 * Lets the user pick a folder from the XML data of the workspace's data sources, and can create a
 * new folder under the chosen place. Each time the form becomes visible, FillTree rebuilds the
 * tree from the general manager's data managers. It keeps only branches that lead to a folder, and
 * it reselects the node whose ID matches Selection. OK and New folder act only on a place, which
 * is a data source root or a folder. A caller sets Selection before ShowDialog and reads it back
 * after DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using DataToolBox;

namespace FolderTypeHandler
{
    /// <summary>
    /// Dialog to pick a folder among the folders of the workspace's data sources.
    /// When CanCreate is set, a new folder can be created under the selected one.
    /// </summary>
    public class FolderSelectDialog : Form
    {
        private TreeView tree;
        private Button btnNew;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Node to preselect when the tree is filled and, after OK, the node chosen; Cancel leaves
        /// it unchanged.
        /// </summary>
        private XmlNode selection;

        public FolderSelectDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.tree = new TreeView();
            this.btnNew = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tree.HideSelection = false;
            this.tree.Location = new System.Drawing.Point(12, 12);
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size(300, 300);
            this.tree.TabIndex = 0;
            // 
            // btnNew
            // 
            this.btnNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnNew.Location = new System.Drawing.Point(12, 322);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(90, 23);
            this.btnNew.TabIndex = 1;
            this.btnNew.Text = "New folder";
            this.btnNew.Click += new EventHandler(this.btnNew_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new System.Drawing.Point(156, 322);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 322);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // FolderSelectDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 357);
            this.Controls.Add(this.tree);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FolderSelectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select a folder";
            this.ResumeLayout(false);
        }

        public XmlNode Selection
        {
            get { return selection; }
            set { selection = value; }
        }

        public bool CanCreate
        {
            // Setter only, with no getter; false hides the New folder button.
            set { btnNew.Visible = value; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The tree is rebuilt on every show, so it reflects the current data and the current
            // Selection value.
            if (Visible)
                FillTree();
        }

        private void FillTree()
        {
            GeneralManager mgr = (GeneralManager)WorkspaceDef.DataManager;
            TreeNode root;

            tree.Nodes.Clear();
            foreach (DataManager m in mgr.DataManagers)
            {
                foreach (DataSource ds in m.Databases)
                {
                    root = AddNode(m, ds.Data.DocumentElement);
                    // A data source with no folder still gets its root node, since a root is a
                    // place that can be picked or created under.
                    if (root == null)
                        root = NewNode(ds.Data.DocumentElement);
                    // The root is labelled with the data source title rather than its NAME
                    // attribute.
                    root.Text = ds.Title;
                    tree.Nodes.Add(root);
                }
            }
            if (selection != null)
            {
                // Tree nodes are keyed by their ID attribute, so a deep search finds the selection
                // at any depth; if IDs repeat, the first match wins.
                TreeNode[] found = tree.Nodes.Find(DataSource.GetAttrValue(selection, "ID"), true);
                if (found.Length > 0)
                {
                    tree.SelectedNode = found[0];
                    found[0].EnsureVisible();
                }
            }
        }

        // A node is shown when it is a folder, or holds one somewhere below
        private TreeNode AddNode(DataManager m, XmlNode n)
        {
            TreeNode tn = null;
            TreeNode sub;

            foreach (XmlNode child in n.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                sub = AddNode(m, child);
                if (sub != null)
                {
                    if (tn == null)
                        tn = NewNode(n);
                    tn.Nodes.Add(sub);
                }
            }
            // A folder with no folder below it gets its leaf node here. A non-folder element with
            // a folder below it is created in the loop, so it appears only as a path and IsPlace
            // rejects it.
            if (tn == null && IsFolder(m, n))
                tn = NewNode(n);
            return tn;
        }

        private TreeNode NewNode(XmlNode n)
        {
            TreeNode tn = new TreeNode(DataSource.GetAttrValue(n, "NAME"));
            tn.Name = DataSource.GetAttrValue(n, "ID");
            tn.Tag = n;
            return tn;
        }

        private static bool IsFolder(DataManager m, XmlNode n)
        {
            XmlNode template = m.GetModelNode(n);
            // A node is a folder by its own element name or by the name of the model node its data
            // manager maps it to.
            return n.Name == "FOLDER" || (template != null && template.Name == "FOLDER");
        }

        // The root of a data source can hold folders too
        private bool IsPlace(XmlNode n)
        {
            GeneralManager mgr = (GeneralManager)WorkspaceDef.DataManager;
            // Document roots pass without a folder check; other nodes are checked against the data
            // manager that owns them.
            return n == n.OwnerDocument.DocumentElement || IsFolder(mgr.GetItemSource(n), n);
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            GeneralManager mgr = (GeneralManager)WorkspaceDef.DataManager;
            XmlNode parent, created;
            TreeNode tn;

            // No selection, or a non-folder path node, makes the click do nothing.
            if (tree.SelectedNode == null || !IsPlace((XmlNode)tree.SelectedNode.Tag))
                return;
            parent = (XmlNode)tree.SelectedNode.Tag;
            // The creation is wrapped in a named user operation on the general manager.
            mgr.StartUserOperation("Create folder");
            created = mgr.GetItemSource(parent).CreateFolder(parent, null);
            mgr.EndUserOperation();
            // A null result adds nothing. Otherwise the new node is appended under the selected
            // node and selected, without rebuilding the tree.
            if (created != null)
            {
                tn = NewNode(created);
                tree.SelectedNode.Nodes.Add(tn);
                tree.SelectedNode = tn;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Same place test as New folder, so the dialog stays open until a root or folder is
            // selected.
            if (tree.SelectedNode == null || !IsPlace((XmlNode)tree.SelectedNode.Tag))
                return;
            selection = (XmlNode)tree.SelectedNode.Tag;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
