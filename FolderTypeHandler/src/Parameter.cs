/*
 * Edits a parameter whose value is a folder node's ID, shown as a disabled text box beside a
 * browse button in a one-row table panel. The browse dialog and the Value setter both resolve a
 * folder XmlNode and show its full path in the box, while the Value getter reads that node's ID
 * attribute. TextHandler turns an ID into display text by assigning it to Value and returning the
 * cached path string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Parameters;
using DataToolBox;

namespace FolderTypeHandler
{
    public class Parameter : BaseParameter
    {
        private XmlDocument itm;
        private TableLayoutPanel pnl;
        private Button btnBrowse;
        private FolderSelectDialog dlg;

        private XmlNode folder;
        private string display_str;
        private StringHandler myhdl;

        private void BrowseClick(object sender, EventArgs e)
        {
            string readonly_flag = null;
            dlg.Selection = folder;

            // The dialog may create folders only when the "readonly" option is exactly "no"; a
            // missing option or any other value turns creation off.
            if (Options["readonly"] != null)
            {
                readonly_flag = (string)Options["readonly"];
                if (readonly_flag == "no")
                    dlg.CanCreate = true;
                else
                    dlg.CanCreate = false;
            }
            else
                dlg.CanCreate = false;

            DialogResult r = dlg.ShowDialog();
            if (r == DialogResult.OK)
            {
                // A cancelled dialog keeps the previous folder, while OK with no selection clears
                // the folder but leaves the shown text unchanged.
                folder = dlg.Selection;
                if (folder != null)
                {
                    myField.Text = DataManager.GetFullPath(folder);
                }
            }
        }

        private string StringMaker(string x)
        {
            // Setting Value looks up the node and refills display_str, so an unknown ID returns
            // "".
            Value = x;
            return display_str;
        }

        public Parameter()
        {
            pnl = new TableLayoutPanel();

            pnl.ColumnCount = 2;
            pnl.RowCount = 1;
            pnl.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 30));
            pnl.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 90));
            pnl.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            pnl.Tag = this;
            pnl.Padding = new Padding(1);

            myField.Location = new Point(0, 0);
            myField.Dock = DockStyle.Fill;
            // Disabled so the path changes only through the browse dialog or the Value setter.
            myField.Enabled = false;
            myField.BackColor = Color.White;

            dlg = new FolderSelectDialog();

            btnBrowse = new Button();
            btnBrowse.Text = "...";
            btnBrowse.Click += new EventHandler(BrowseClick);
            btnBrowse.Width = 30;

            pnl.Controls.Add(myField, 0, 0);
            pnl.Controls.Add(btnBrowse, 1, 0);
            folder = null;

            myhdl = new StringHandler(StringMaker);
        }

        public XmlDocument XmlData
        {
            get { return itm; }
            set { itm = value; }
        }

        public override Control FormControl
        {
            get { return pnl; }
        }

        public override string Value
        {
            get { return DataSource.GetAttrValue(folder, "ID");}
            set
            {
                // The cast throws if the workspace data manager is not a GeneralManager.
                GeneralManager mgr = (GeneralManager)WorkspaceDef.DataManager;
                folder = mgr.GetNodeById(value);
                if (folder != null)
                {
                    myField.Text = DataManager.GetFullPath(folder);
                    display_str = myField.Text;
                }
                else
                    myField.Text = display_str = "";
            }
        }

        public override StringHandler TextHandler
        {
            get { return myhdl; }
        }
    }
}
