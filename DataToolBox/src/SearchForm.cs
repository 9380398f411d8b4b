/*
 * Runs an XPath query through the current workspace and lists what it returns. SearchRoot is fixed
 * by the constructor and limits the search to one node when set; otherwise the search covers
 * everything. PerformSearch sends the root and the query text to IWorkspace.PerformSearch and
 * fills the list. Each row keeps its found node in its Tag, so a double-click can hand the node to
 * ShowItem.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using ToolInterfaces;

namespace DataToolBox
{
    /// <summary>
    /// XPath search over every data source of the workspace, or under one node. The items found
    /// (copies, in the DataPacket the workspace returns) are listed with their source and type;
    /// a double-click shows one.
    /// </summary>
    public class SearchForm : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox fldQuery;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblRoot;
        private System.Windows.Forms.ListView lstResults;
        private System.Windows.Forms.ColumnHeader colItem;
        private System.Windows.Forms.ColumnHeader colSource;
        private System.Windows.Forms.ColumnHeader colType;
        private System.Windows.Forms.Button btnClose;
        private XmlNode SearchRoot;

        public SearchForm() : this((XmlNode)null)
        {
        }

        /// <summary>
        /// Opens already searched: the query runs over all the data sources before the form is
        /// shown.
        /// </summary>
        public SearchForm(string xpath) : this((XmlNode)null)
        {
            fldQuery.Text = xpath;
            PerformSearch();
        }

        public SearchForm(XmlNode root)
        {
            InitializeComponent();
            SearchRoot = root;
            // Without a root, the label keeps its designer text.
            if (root != null)
                lblRoot.Text = DataManager.GetFullPath(root);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.fldQuery = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblRoot = new System.Windows.Forms.Label();
            this.lstResults = new System.Windows.Forms.ListView();
            this.colItem = new System.Windows.Forms.ColumnHeader();
            this.colSource = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "XPath query :";
            // 
            // fldQuery
            // 
            this.fldQuery.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.fldQuery.Location = new System.Drawing.Point(105, 12);
            this.fldQuery.Name = "fldQuery";
            this.fldQuery.Size = new System.Drawing.Size(474, 20);
            this.fldQuery.TabIndex = 1;
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSearch.Location = new System.Drawing.Point(585, 10);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(99, 23);
            this.btnSearch.TabIndex = 2;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(9, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Search in :";
            // 
            // lblRoot
            // 
            this.lblRoot.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblRoot.AutoEllipsis = true;
            this.lblRoot.Location = new System.Drawing.Point(105, 41);
            this.lblRoot.Name = "lblRoot";
            this.lblRoot.Size = new System.Drawing.Size(474, 13);
            this.lblRoot.TabIndex = 4;
            this.lblRoot.Text = "All the data sources";
            // 
            // lstResults
            // 
            this.lstResults.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colItem,
                this.colSource,
                this.colType});
            this.lstResults.FullRowSelect = true;
            this.lstResults.GridLines = true;
            this.lstResults.Location = new System.Drawing.Point(12, 62);
            this.lstResults.MultiSelect = false;
            this.lstResults.Name = "lstResults";
            this.lstResults.Size = new System.Drawing.Size(672, 290);
            this.lstResults.TabIndex = 5;
            this.lstResults.UseCompatibleStateImageBehavior = false;
            this.lstResults.View = System.Windows.Forms.View.Details;
            this.lstResults.DoubleClick += new System.EventHandler(this.lstResults_DoubleClick);
            // 
            // colItem
            // 
            this.colItem.Text = "Item";
            this.colItem.Width = 300;
            // 
            // colSource
            // 
            this.colSource.Text = "Source";
            this.colSource.Width = 100;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 160;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(553, 360);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(131, 28);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // SearchForm
            // 
            this.AcceptButton = this.btnSearch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(696, 400);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lstResults);
            this.Controls.Add(this.lblRoot);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.fldQuery);
            this.Controls.Add(this.label1);
            this.Name = "SearchForm";
            this.ShowIcon = false;
            this.Text = "Search items";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void PerformSearch()
        {
            IWorkspace wrk = WorkspaceDef.Workspace;
            DataPacket found;
            ListViewItem li;
            try
            {
                found = wrk.PerformSearch(SearchRoot, fldQuery.Text);
            }
            catch (System.Xml.XPath.XPathException e)
            {
                MessageBox.Show("The query is not valid: " + e.Message, "Invalid query", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            lstResults.Items.Clear();
            // A null packet is treated as no match, and the list stays empty.
            if (found == null)
                return;
            foreach (XmlNode n in found.Items)
            {
                // Rows are labelled by the NAME attribute, falling back to ID when GetAttrValue
                // gives null.
                li = new ListViewItem(DataSource.GetAttrValue(n, "NAME") ?? n.Attributes["ID"].Value);
                li.SubItems.Add(wrk.GetItemSource(n));
                li.SubItems.Add(wrk.GetItemTypeDescription(n));
                li.Tag = n;
                lstResults.Items.Add(li);
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            PerformSearch();
        }

        private void lstResults_DoubleClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so the first selected item is the only one.
            if (lstResults.SelectedItems.Count > 0)
                WorkspaceDef.Workspace.ShowItem((XmlNode)lstResults.SelectedItems[0].Tag);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
