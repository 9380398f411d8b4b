/*
 * Edits a directory parameter as a text field and a browse button side by side in a two-column
 * panel, with a folder dialog that opens on the current path. The field holds the path relative to
 * FileInput.WorkspaceDirectory when it starts with it, and Value turns it back into an absolute
 * path on every read. The XML definition supplies name, options, description, default and help
 * text, and the raw field text is stored in, and reloaded from, an attribute named after the
 * parameter on an item node.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.IO;

namespace Parameters
{
    public class DirectoryInput : BaseParameter
    {
        private Button btnBrowse;
        private FolderBrowserDialog dlg;
        private TableLayoutPanel pnl;
        
        private void BrowseClick( object sender, EventArgs evt)
        {
            // Value is absolute here; an empty field resolves to the workspace directory itself,
            // so the dialog then opens there.
            if ( Directory.Exists(Value) )
            {
                dlg.SelectedPath = Value;
            }
            dlg.Description = myDescr;
            DialogResult ret = dlg.ShowDialog();
            if ( ret == DialogResult.OK )
            {
                // The Value setter stores the chosen path in workspace-relative form when it
                // starts with the workspace directory.
                Value = dlg.SelectedPath;
            }
        }
        
        // constructor
        public DirectoryInput()
        {
            pnl = new TableLayoutPanel();
            dlg = new FolderBrowserDialog();
            btnBrowse = new System.Windows.Forms.Button();
            btnBrowse.Text="...";
            btnBrowse.Click += new EventHandler(BrowseClick);
            btnBrowse.Width = 30;
            // The field fills the 90 percent column; the auto-sized second column holds the
            // 30-pixel button.
            myField.Dock = DockStyle.Fill;
            pnl.ColumnCount = 2;
            pnl.RowCount = 1;
            pnl.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnl.Controls.Add(myField, 0, 0);
            pnl.Controls.Add(btnBrowse, 1, 0);
            pnl.AutoSize = false;
            pnl.Height = 26;
            pnl.Padding = new Padding(1);
        }


        public bool ForOutput
        {
            set 
            {
                // Only decides whether the dialog offers a new-folder button; the path field is
                // unaffected.
                dlg.ShowNewFolderButton = value;
            }
            get
            {
                return dlg.ShowNewFolderButton;
            }
        }
        
        public override Hashtable Options
        {
            set
            {
                string str_op=null;
                // Stored before the null check, so a null table becomes the current options while
                // no flag changes.
                myOptions = value;
                if(value==null)
                    return;

                if(value["mandatory"]!=null)
                {
                    str_op = (string)value["mandatory"];
                    // Only the exact lowercase text yes turns a flag on; any other present value
                    // turns it off, and an absent key leaves it as it was.
                    Mandatory = (str_op=="yes");
                }
                if(value["readonly"]!=null)
                {
                    str_op = (string)value["readonly"];
                    DisplayOnly = (str_op=="yes");
                }
                if(value["foroutput"]!=null)
                {
                    dlg.ShowNewFolderButton = ((string)value["foroutput"]=="yes");
                }
            }
        }

        public override XmlNode XmlDefinition
        {
            set 
            {
                // Kept even when null, so Clone can replay the same definition on the copy.
                myDef = value;
                if (value == null)
                {
                    return; // Nothing more todo
                }
                if ( value.Attributes["NAME"] != null)
                {
                    myName = value.Attributes["NAME"].Value;
                }
                if ( value.Attributes["TYPE"] != null)
                {
                    type_name = value.Attributes["TYPE"].Value;
                }
                if ( value.Attributes["OPTIONS"] != null)
                {
                    // OPTIONS is applied before DEFAULT_VALUE, so a readonly option is already in
                    // force when the default text is written.
                    ParametersManager.SetParameterOptions(this,value.Attributes["OPTIONS"].Value);
                }
                if ( value.Attributes["DESC"] != null)
                {
                    myDescr = value.Attributes["DESC"].Value;
                    dlg.Description = myDescr;
                }
                if ( value.Attributes["DEFAULT_VALUE"] != null)
                {
                    // The Value setter turns the default into workspace-relative form when it
                    // starts with the workspace directory.
                    this.Value = value.Attributes["DEFAULT_VALUE"].Value;
                }
                if ( value.Attributes["HELP"] != null)
                {
                    myHint = value.Attributes["HELP"].Value;
                }
            }
        }
        public override Control FormControl
        {
            get { return pnl; }
        }

        public override bool DisplayOnly
        {
            set 
            {
                myField.Enabled = !value;
                // The browse button follows the field, so a display-only parameter cannot be
                // changed through the dialog either.
                btnBrowse.Enabled = myField.Enabled;
            }
        }
        public override string Value
        {
            // A relative text gets the workspace directory prefixed; a rooted one passes through
            // unchanged.
            get { return FileInput.RelativeToAbsolutePath(myField.Text); }
            set { myField.Text = FileInput.AbsoluteToRelativePath(value); }
        }
        
        public override DataToolTypes Type
        {
            get { return DataToolTypes.CMN_Directory; }
        }
        
        public override object Clone()
        {
            DirectoryInput ret = new DirectoryInput();
            // Replaying the definition re-reads options and the default value; the lines after it
            // overwrite that result with this instance's current state.
            ret.XmlDefinition = myDef;
            ret.Undefined = this.Undefined;
            ret.DisplayOnly = IsReadOnly;
            ret.Mandatory = Mandatory;
            // myField.Text is the stored, possibly relative form; the setter leaves it as is
            // unless it starts with the workspace directory.
            ret.Value = myField.Text;
            if ( myName != null ) 
            { 
                ret.myName = (string)myName.Clone(); 
            }
            if ( myDescr != null ) 
            { 
                ret.myDescr = (string)myDescr.Clone(); 
            }
            if ( myHint != null ) 
            { 
                ret.myHint = (string)myHint.Clone(); 
            }
            ret.myType = this.myType;
            ret.myMenu = this.myMenu;
            ret.myDef = this.myDef;
            return ret;
        }

        public override void SaveValueInItem( XmlNode item )
        {
            XmlAttribute n_att = null; 
            XmlDocument doc = null;
            if ( item == null )
            {
                return;
            }
            if ( item.Attributes != null )
            { 
                // find if attribute exists
                n_att = item.Attributes[myName];
                
                // if it does not exist, create a new one
                if ( n_att == null )
                {
                    doc = item.OwnerDocument;
                    n_att = doc.CreateAttribute(myName);
                    item.Attributes.Append(n_att);
                }
                
                // and finally sets the value
                if ( Value != null )
                {
                    // The raw field text is written, so paths inside the workspace are saved
                    // relative and RestoreValueFromItem can put them back unchanged.
                    n_att.Value = string.Copy(myField.Text);
                }
                else
                {
                    // just to do something reasonable
                    n_att.Value = "";
                }
            }
        }

        public override void RestoreValueFromItem( XmlNode item )
        {
            if ( item == null )
            {
                return;
            }
            if ( item.Attributes != null && item.Attributes[myName] != null )
            {
                // set the parameter value from the value in the XML field
                myField.Text = item.Attributes[myName].Value;
            }
        }
    }
}
