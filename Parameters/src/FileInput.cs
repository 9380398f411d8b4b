/*
 * Edits a file parameter as a text field beside a browse button, backed by an open-file or
 * save-file dialog chosen by ForOutput, with filters and a default extension kept in fields so
 * they survive a dialog swap. Static helpers, also called by DirectoryInput, convert paths between
 * absolute form and a form relative to the shared WorkspaceDirectory: the field keeps the relative
 * text and Value hands out the absolute one. Definition, options, cloning and attribute storage
 * follow the same steps as DirectoryInput.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.IO;

namespace Parameters
{
    public class FileInput : BaseParameter
    {
        private Button btnBrowse;
        private FileDialog dlg;
        private TableLayoutPanel pnl;
        /// <summary>
        /// Kept apart from the dialog so they can be reapplied whenever ForOutput replaces it with
        /// a new dialog object.
        /// </summary>
        private string myFilters;
        private string myDefExt;
        private bool ForOut;
        /// <summary>
        /// Static, so one workspace directory serves every FileInput and DirectoryInput;
        /// AbsoluteToRelativePath calls StartsWith on it, which throws when it is null.
        /// </summary>
        public static string WorkspaceDirectory;
        
        private void BrowseClick( object sender, EventArgs evt)
        {
            // An existing file is preselected; an existing directory, including the workspace
            // directory that an empty field resolves to, becomes the starting folder instead.
            if ( File.Exists(Value) )
            {
                dlg.FileName = Value;
            }
            else if ( Directory.Exists(Value) )
            {
                dlg.InitialDirectory = Value;
            }
            DialogResult ret = dlg.ShowDialog();
            if ( ret == DialogResult.OK )
            {
                Value = dlg.FileName;
            }
        }
        
        // constructor
        public FileInput()
        {
            pnl = new TableLayoutPanel();
            pnl.ColumnCount = 2;
            pnl.RowCount = 1;
            pnl.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnl.AutoSize = false;
            pnl.Height = 26;
            pnl.Padding = new Padding(1);
            
            myField.Location = new System.Drawing.Point(0,0);
            myField.Dock = DockStyle.Fill;
            myFilters = "All Files (*.*)|*.*";
            myDefExt = "";
            ForOut = false;
            dlg = new OpenFileDialog();
            dlg.Filter = myFilters;
            dlg.DefaultExt = myDefExt;
            dlg.FileName = "";
            btnBrowse = new System.Windows.Forms.Button();
            btnBrowse.Text="...";
            btnBrowse.Click += new EventHandler(BrowseClick);
            btnBrowse.Width = 30;
            pnl.Controls.Add(myField, 0, 0);
            pnl.Controls.Add(btnBrowse, 1, 0);
        }


        public bool ForOutput
        {
            set 
            { 
                if ( dlg != null )
                {
                    // Switching between open and save needs a different dialog class, so the old
                    // dialog is disposed and title, current file name, filters and extension are
                    // copied onto the new one.
                    dlg.Dispose();
                }
                ForOut = value;
                if ( value == true )
                {
                    dlg = new SaveFileDialog();
                }
                else
                {
                    dlg = new OpenFileDialog();
                }
                // Called from XmlDefinition, OPTIONS comes before DESC, so the title set here may
                // be null and is replaced once the DESC attribute is read.
                dlg.Title = myDescr;
                dlg.Filter = "*.*|All Files";
                dlg.FileName = myField.Text;
                dlg.Filter = myFilters;
                dlg.DefaultExt = myDefExt;
            }
            get
            {
                return ForOut;
            }
        }
        
        public string DefaultExtension
        {
            set
            {
                myDefExt = value;
                // Applied to the current dialog at once; the field copy carries it over a later
                // ForOutput swap.
                dlg.DefaultExt = myDefExt;
            }
            get
            {
                return myDefExt;
            }
        }
        
        public string Filters
        {
            set
            {
                myFilters = value;
                dlg.Filter = myFilters;
            }
            get
            {
                return myFilters;
            }
        }
        
        
        public override Hashtable Options
        {
            set
            {
                string str_op=null;
                if(value==null)
                    return;

                if(value["mandatory"]!=null)
                {
                    str_op = (string)value["mandatory"];
                    Mandatory = (str_op=="yes");
                }
                if(value["readonly"]!=null)
                {
                    str_op = (string)value["readonly"];
                    DisplayOnly = (str_op=="yes");
                }
                if(value["foroutput"]!=null)
                {
                    // Handled before filters and extension, so the new dialog first gets the old
                    // values and the branches below overwrite them when those keys are present.
                    ForOutput = ( (string)value["foroutput"]=="yes" );
                }
                if(value["filters"]!=null)
                {
                    // FileDialog.Filter throws ArgumentException for a string that is not
                    // label|pattern pairs, and that exception leaves this setter.
                    myFilters = (string)value["filters"];
                    dlg.Filter = myFilters;
                }
                if(value["extension"]!=null)
                {
                    myDefExt = (string)value["extension"];
                    dlg.DefaultExt = myDefExt;
                }
            }
        }

        public override XmlNode XmlDefinition
        {
            set 
            {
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
                    ParametersManager.SetParameterOptions(this,value.Attributes["OPTIONS"].Value);
                }
                if ( value.Attributes["DESC"] != null)
                {
                    myDescr = value.Attributes["DESC"].Value;
                    dlg.Title = myDescr;
                }
                if ( value.Attributes["DEFAULT_VALUE"] != null)
                {
                    this.Value = value.Attributes["DEFAULT_VALUE"].Value;
                }
                if ( value.Attributes["HELP"] != null)
                {
                    myHint = value.Attributes["HELP"].Value;
                }
            }
        }
        
        public override DataToolTypes Type
        {
            get { return DataToolTypes.CMN_File; }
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
                btnBrowse.Enabled = !value;
            }
        }
        
        public override string Value
        {
            get 
            { 
                // With WorkspaceDirectory C:\ws\ and field text data\a.txt this returns
                // C:\ws\data\a.txt; rooted text such as D:\x.txt comes back as typed.
                return RelativeToAbsolutePath(myField.Text);
            }
            set { myField.Text = AbsoluteToRelativePath(value); }
        }
        
        public override object Clone()
        {
            FileInput ret = new FileInput();
            // Assigning these fields does not touch the clone's dialog; it is replaced only if the
            // replayed definition's options set foroutput, and filters or extension reach it only
            // through those options.
            ret.myDefExt = this.myDefExt;
            ret.myFilters = this.myFilters;
            ret.ForOut = this.ForOut;
            ret.XmlDefinition = myDef;
            ret.Undefined = this.Undefined;
            ret.DisplayOnly = IsReadOnly;
            ret.Mandatory = Mandatory;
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
                    // Saves the unconverted field text, so workspace-relative paths stay relative
                    // in the item.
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

        public static string AbsoluteToRelativePath( string p )
        {
            if ( p != null )
            {
                // Plain case-sensitive prefix match: with WorkspaceDirectory C:\ws\ the path
                // C:\ws\data\a.txt becomes data\a.txt, while c:\ws\data\a.txt is kept whole.
                if ( p.StartsWith(WorkspaceDirectory) )
                {
                    return string.Copy(p).Substring(WorkspaceDirectory.Length);
                }
            }
            return p;
        }
        
        public static string RelativeToAbsolutePath( string p )
        {
            if ( p != null )
            {
                // The prefix is joined without adding a separator, so the round trip restores the
                // original only when WorkspaceDirectory ends with one. An empty string is not
                // rooted and becomes WorkspaceDirectory itself; null comes back as null.
                if ( ! System.IO.Path.IsPathRooted(p) )
                {
                    return WorkspaceDirectory + p;
                }
            }
            return p;
        }
    }
}
