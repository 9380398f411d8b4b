/*
 * Shows a modal picker over the XML data sources of the workspace: each time it becomes visible,
 * it fills a list of recent selections and a combo of data managers that have a DB, then builds a
 * filtered tree. Changing the data manager or the item-type filter rebuilds the tree. OK takes
 * either the selected node or all checked nodes, depending on MultiSelect; double-clicking a
 * recent entry takes that one node. Both paths go through Pick, which stores Items, moves the
 * picks to the front of RecentSelections and closes with OK.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using DataToolBox;

namespace ItemTypeHandler
{
	/// <summary>
	/// Dialog to pick one or several items of a data source of the workspace,
	/// or one of the recent selections
	/// </summary>
	public class ItemSelectDialog : Form
	{
		#region Variables definition
		private ComboBox cmbDatabase, cmbFilter;
		private TreeView tree;
		private Label lblRecent;
		private ListBox lstRecent;
		private Button btnOK, btnCancel;
		private string? defDB, defPath;
		private bool multiselect;
		/// <summary>
		/// myRecent is ordered most recent first; Pick caps it at MaxRecent entries.
		/// </summary>
		private XmlNode[]? myItems, myRecent;
		private const int MaxRecent = 10;
		#endregion

		public ItemSelectDialog()
		{ //Constructor
			InitializeComponent();
			// Passing null leaves only "*" in the filter combo and selects it, so AddNode always
			// has a filter string to compare.
			Filters = null;
		}//eof constructor

		private void InitializeComponent()
		{
			this.cmbDatabase = new ComboBox();
			this.cmbFilter = new ComboBox();
			this.tree = new TreeView();
			this.lblRecent = new Label();
			this.lstRecent = new ListBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// cmbDatabase
			// 
			this.cmbDatabase.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDatabase.Location = new System.Drawing.Point(12, 12);
			this.cmbDatabase.Name = "cmbDatabase";
			this.cmbDatabase.Size = new System.Drawing.Size(200, 21);
			this.cmbDatabase.TabIndex = 0;
			this.cmbDatabase.SelectedIndexChanged += new EventHandler(this.Selector_Changed);
			// 
			// cmbFilter
			// 
			this.cmbFilter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbFilter.Location = new System.Drawing.Point(218, 12);
			this.cmbFilter.Name = "cmbFilter";
			this.cmbFilter.Size = new System.Drawing.Size(124, 21);
			this.cmbFilter.TabIndex = 1;
			this.cmbFilter.SelectedIndexChanged += new EventHandler(this.Selector_Changed);
			// 
			// tree
			// 
			this.tree.HideSelection = false;
			this.tree.Location = new System.Drawing.Point(12, 39);
			this.tree.Name = "tree";
			this.tree.Size = new System.Drawing.Size(330, 250);
			this.tree.TabIndex = 2;
			// 
			// lblRecent
			// 
			this.lblRecent.Location = new System.Drawing.Point(12, 295);
			this.lblRecent.Name = "lblRecent";
			this.lblRecent.Size = new System.Drawing.Size(330, 16);
			this.lblRecent.Text = "Recent selections (double-click to pick one)";
			// 
			// lstRecent
			// 
			this.lstRecent.Location = new System.Drawing.Point(12, 314);
			this.lstRecent.Name = "lstRecent";
			this.lstRecent.Size = new System.Drawing.Size(330, 82);
			this.lstRecent.TabIndex = 3;
			this.lstRecent.DoubleClick += new EventHandler(this.lstRecent_DoubleClick);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(186, 404);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(267, 404);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// ItemSelectDialog
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(354, 439);
			this.Controls.Add(this.cmbDatabase);
			this.Controls.Add(this.cmbFilter);
			this.Controls.Add(this.tree);
			this.Controls.Add(this.lblRecent);
			this.Controls.Add(this.lstRecent);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ItemSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select items";
			this.ResumeLayout(false);
		}

		#region Properties
		public string? DefaultDatabase
		{ //name of the data source shown first
			set { defDB = value; }
		}

		public string? DefaultPath
		{ //full path of the node shown first
			set { defPath = value; }
		}

		public bool MultiSelect
		{ //several items are checked instead of one selected
			set
			{
				multiselect = value;
				tree.CheckBoxes = value;
			}
		}

		public XmlNode[]? Items
		{ //the items picked when the dialog closed with OK
			get { return myItems; }
		}

		public XmlNode[]? RecentSelections
		{ //the last items picked, most recent first
			get { return myRecent; }
			set { myRecent = value; }
		}

		public string? Filters
		{ //the item types (node names) offered, separated by ';'
			set
			{
				cmbFilter.Items.Clear();
				cmbFilter.Items.Add("*");
				if (String.IsNullOrEmpty(value) == false)
				{
					// For example, "A;B" offers "*", "A" and "B", with "*" selected.
					cmbFilter.Items.AddRange(value.Split(';'));
				}
				cmbFilter.SelectedIndex = 0;
			}
		}

		public string? CurrentFilter
		{ //the item type shown, "*" for all
			set
			{
				// A value that is not among the offered filters is ignored, so Filters has to be
				// set before this.
				if (cmbFilter.Items.Contains(value))
				{
					cmbFilter.SelectedItem = value;
				}
			}
		}
		#endregion

		protected override void OnVisibleChanged(EventArgs e)
		{ //fill the lists each time the dialog is shown
			GeneralManager mgr = (GeneralManager)WorkspaceDef.DataManager;
			base.OnVisibleChanged(e);
			if (Visible == false)
			{
				return;
			}
			// Cleared on every show, so closing with Cancel leaves Items null.
			myItems = null;
			lstRecent.Items.Clear();
			if (myRecent != null)
			{
				foreach (XmlNode n in myRecent)
				{
					lstRecent.Items.Add(DataManager.GetFullPath(n));
				}
			}
			cmbDatabase.Items.Clear();
			foreach (DataManager m in mgr.DataManagers)
			{
				if (m.DB != null)
				{
					cmbDatabase.Items.Add(m.Name);
				}
			}
			// With no default and no data managers, nothing is selected, and FillTree finds no
			// manager and leaves the tree empty.
			if (defDB != null && cmbDatabase.Items.Contains(defDB))
			{
				cmbDatabase.SelectedItem = defDB;
			}
			else if (cmbDatabase.Items.Count > 0)
			{
				cmbDatabase.SelectedIndex = 0;
			}
			FillTree();
		}

		private void Selector_Changed(Object sender, EventArgs e)
		{
			// Skips rebuilding while the dialog is hidden, for example when the Filters setter
			// changes the selection from the constructor.
			if (Visible)
			{
				FillTree();
			}
		}

		private void FillTree()
		{ //show the items of the chosen data source that pass the filter
			GeneralManager mgr = (GeneralManager)WorkspaceDef.DataManager;
			DataManager? m;
			TreeNode? root;
			tree.Nodes.Clear();
			m = mgr.GetDataManagerByName((string)cmbDatabase.SelectedItem);
			if (m == null)
			{
				return;
			}
			tree.ImageList = m.Icons;
			foreach (DataSource ds in m.Databases)
			{ //one root for each data source of the model
				root = AddNode(m, ds.Data.DocumentElement);
				if (root != null)
				{
					root.Text = ds.Title;
					tree.Nodes.Add(root);
					root.Expand();
				}
			}
			if (defPath != null)
			{ //show the default path
				// Find matches TreeNode.Name, which NewNode sets to the full path, so defPath must
				// use the same form as DataManager.GetFullPath.
				TreeNode[] found = tree.Nodes.Find(defPath, true);
				if (found.Length > 0)
				{
					tree.SelectedNode = found[0];
					found[0].Expand();
				}
			}
		}//eof FillTree

		private TreeNode? AddNode(DataManager m, XmlNode n)
		{ //a node is shown when it is an item to pick, or holds one below
			TreeNode? tn = null;
			TreeNode? sub;
			XmlNode? template = m.GetModelNode(n);
			string filter = (string)cmbFilter.SelectedItem;
			// A node is pickable when its model node is an ITEM and its element name passes the
			// filter; "*" lets every ITEM through.
			bool pick = template != null && template.Name == "ITEM" && (filter == "*" || filter == n.Name);
			// Children are built first, and a parent node is created only when a descendant
			// survives. For example, with filter "X", an X under a group G yields a tagless G
			// holding X, while a branch with no X yields null.
			foreach (XmlNode child in n.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					sub = AddNode(m, child);
					if (sub != null)
					{
						if (tn == null)
						{
							tn = NewNode(m, n, pick);
						}
						tn.Nodes.Add(sub);
					}
				}
			}
			if (tn == null && pick)
			{
				tn = NewNode(m, n, pick);
			}
			return tn;
		}//eof AddNode

		private TreeNode NewNode(DataManager m, XmlNode n, bool pick)
		{ //only the nodes to pick carry their XML node
			string? name = DataSource.GetAttrValue(n, "NAME");
			TreeNode tn = new TreeNode(name ?? DataSource.GetAttrValue(n, "ID"));
			tn.Name = DataManager.GetFullPath(n);
			tn.ImageKey = m.GetItemImageKey(n);
			tn.SelectedImageKey = tn.ImageKey;
			if (pick)
			{
				// Tagless nodes are only containers: btnOK_Click and CollectChecked skip them.
				tn.Tag = n;
			}
			return tn;
		}

		private void CollectChecked(TreeNodeCollection nodes, ArrayList picked)
		{
			foreach (TreeNode tn in nodes)
			{
				if (tn.Checked && tn.Tag != null)
				{
					picked.Add(tn.Tag);
				}
				// Recurses regardless of the parent's check state, so checked items deep under
				// unchecked containers are still collected.
				CollectChecked(tn.Nodes, picked);
			}
		}

		private void Pick(ArrayList picked)
		{ //close with the picked items, and put them first in the recent selections
			// The picks come first in their own order, then the older entries not already picked.
			// For example, picked [C] with recent [A,B,C] gives [C,A,B].
			ArrayList recent = new ArrayList(picked);
			myItems = (XmlNode[])picked.ToArray(typeof(XmlNode));
			if (myRecent != null)
			{
				foreach (XmlNode n in myRecent)
				{
					if (recent.Contains(n) == false)
					{
						recent.Add(n);
					}
				}
			}
			if (recent.Count > MaxRecent)
			{
				recent.RemoveRange(MaxRecent, recent.Count - MaxRecent);
			}
			myRecent = (XmlNode[])recent.ToArray(typeof(XmlNode));
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnOK_Click(Object sender, EventArgs e)
		{
			ArrayList picked = new ArrayList();
			if (multiselect)
			{
				CollectChecked(tree.Nodes, picked);
			}
			else if (tree.SelectedNode != null && tree.SelectedNode.Tag != null)
			{
				picked.Add(tree.SelectedNode.Tag);
			}
			// With nothing pickable, the dialog stays open.
			if (picked.Count > 0)
			{
				Pick(picked);
			}
		}

		private void lstRecent_DoubleClick(Object sender, EventArgs e)
		{
			if (lstRecent.SelectedIndex >= 0)
			{
				ArrayList picked = new ArrayList();
				// The list indexes match myRecent, because OnVisibleChanged fills lstRecent from
				// myRecent in order.
				picked.Add(myRecent![lstRecent.SelectedIndex]);
				Pick(picked);
			}
		}
	}//eof ItemSelectDialog class
}//eof Namespace
