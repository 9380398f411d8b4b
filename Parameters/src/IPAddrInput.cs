/*
 * Edits a dotted address as four numeric spinners from 0 to 255 separated by dot labels in one
 * panel row. Each spinner change rebuilds the dotted text from all four and copies it into the
 * base field, which Clone later reads. Writing Value splits on dots and fills the spinners only
 * when exactly four parts result, and space or Tab in a spinner moves focus to the next one,
 * wrapping after the last.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

namespace Parameters
{
    public class IPAddrInput : BaseParameter
    {
        /// <summary>
        /// Ordered left to right, index 0 to 3; each spinner's Tag holds its index for focus moves.
        /// </summary>
        private NumericUpDown[] flds;
        private Label lbl;
        private TableLayoutPanel pnl;
        
        
        private NumericUpDown CreateField()
        {
            // One address byte per spinner.
            int max = 255;
            int min = 0;

            NumericUpDown ret = new NumericUpDown();
            ret.Maximum = max;
            ret.Minimum = min;
            ret.Dock = DockStyle.Fill;
            ret.ValueChanged += new EventHandler(ValueChangeHandler);
            ret.KeyPress += new KeyPressEventHandler(KeyHandler);
            ret.GotFocus += new EventHandler(FocusHandler);
            return ret;
        }
        
        private void KeyHandler( object sender, KeyPressEventArgs e)
        {
            NumericUpDown src = (NumericUpDown)sender;
            
            // allows to navigate in the components using space or tabulation
            if ( e.KeyChar == ' ' || e.KeyChar == '\t' )
            {
                int src_ind = (int)src.Tag;
                // Index 3 wraps to 0, so focus keeps cycling through the four spinners.
                if ( src_ind == 3 )
                {
                    flds[0].Focus();
                }
                else
                {
                    flds[src_ind+1].Focus();
                }
            }
        }
        
        private void FocusHandler( object sender, EventArgs e)
        {
            NumericUpDown src = (NumericUpDown)sender;
            // Selecting three characters covers the widest value, 255, so typing replaces the
            // whole number.
            src.Select(0, 3);
        }
        
        private void ValueChangeHandler( object sender, EventArgs e)
        {
            // Re-reads all four spinners through the Value getter, so one spinner change keeps the
            // base field in full dotted form.
            myField.Text = Value;
        }
        
        
        // constructor
        public IPAddrInput()
        {
            pnl = new TableLayoutPanel();
            Label lbl = null;
            pnl.Padding = new Padding(0);
            pnl.Margin = new Padding(0);
            pnl.RowCount = 1;
            // Spinners sit at columns 0, 2, 4 and 6, 50 pixels wide; dot labels at columns 1, 3
            // and 5 take 2 pixels each; column 7 holds no control.
            pnl.ColumnCount = 8;
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 2));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 2));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 2));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50));
            pnl.Height = 26;
            pnl.AutoSize = false;
            flds = new NumericUpDown[4];
            
            // creates the different fields
            for( int i = 0 ; i < 4 ; i++ )
            {
                flds[i] = CreateField();
                // The index KeyHandler reads to pick the next spinner.
                flds[i].Tag = i;
                pnl.Controls.Add(flds[i], i*2, 0);
                // Three dots between four numbers.
                if ( i < 3 )
                {
                    lbl = new Label();
                    lbl.Text = ".";
                    pnl.Controls.Add(lbl, i*2+1, 0);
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
                    // OPTIONS runs before DEFAULT_VALUE, so readonly is in force before the
                    // default address is filled in.
                    ParametersManager.SetParameterOptions(this,value.Attributes["OPTIONS"].Value);
                }
                if ( value.Attributes["DESC"] != null)
                {
                    myDescr = value.Attributes["DESC"].Value;
                }
                if ( value.Attributes["DEFAULT_VALUE"] != null)
                {
                    // A default that does not split into four parts is ignored by the Value
                    // setter.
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
            get { return DataToolTypes.CMN_IPAddress; }
        }
        
        public override Hashtable Options
        {
            set
            {
                string str_op=null;
                // Stored before the null check; a null table replaces the stored options and
                // changes no flag.
                myOptions = value;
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
            }
        }
        
        public override string Value
        {
            get 
            { 
                // Built from each spinner's Text, so 10, 0, 0 and 1 give 10.0.0.1.
                return string.Format("{0}.{1}.{2}.{3}", flds[0].Text, flds[1].Text, flds[2].Text, flds[3].Text);
            }
            set
            { 
                string[] addr=null;
                if ( value != null )
                {
                    addr = value.Split('.');
                }
                // Null or a text with other than four parts, such as 10.0.1, leaves spinners,
                // field and initial value untouched.
                if ( addr != null && addr.Length == 4 )
                {
                    flds[0].Text = addr[0];
                    flds[1].Text = addr[1];
                    flds[2].Text = addr[2];
                    flds[3].Text = addr[3];
                    // The text is stored as given, then the dotted text read back from the
                    // spinners is recorded as the initial value.
                    myField.Text = value;
                    this.InitValue = Value;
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
                // Disabling the whole panel locks all four spinners at once; the getter reads that
                // same flag back.
                pnl.Enabled = !value;
            }
            get
            { 
                return ( ! pnl.Enabled );
            }
        }
        
        public override object Clone()
        {
            IPAddrInput ret = new IPAddrInput();
            // Replaying the definition applies options and default first; the lines after it
            // overwrite them with this instance's state.
            ret.XmlDefinition = myDef;
            ret.Undefined = this.Undefined;
            ret.DisplayOnly = IsReadOnly;
            ret.Mandatory = Mandatory;
            // Relies on myField holding the dotted text that ValueChangeHandler and the Value
            // setter keep there.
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
    }
}
