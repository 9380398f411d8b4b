/*
 * Lets a form parameter hold one value, or with multiselect a comma-separated set, chosen from
 * value/label pairs read from the ENUM child nodes of its XML definition. XmlDefinition fills
 * Values and the combo and checked-list items in the same order, so one index names the same item
 * in all three. Options then picks which control the panel shows, or replaces it with checkbox or
 * radio controls built from Values, so it must run after the list is filled to get any. Value
 * reads and writes the selection through those controls and keeps the chosen labels in
 * display_txt, which the text handler returns. EnumFilter holds an EnumFilterArgs edited through
 * EnumFilterForm, and IsMatch keeps or rejects a value by whether it is among the checked values.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

/*
>>This file draw parameter data under enum structures
 The enum may be made via the enum node or via an OPTION 
 attribute using the syntax 
 ENUM="<label1>=<value1>,<label2>=<value2>,... ,<labeln>=<valuen>
 value property is the index in the ValuesCollection for the current enum value
 pnl contains all input controls for standard presentation.
*/
namespace Parameters 
{
	/// <summary>
	/// Summary description for EnumInput.
	/// </summary>
	public class EnumInput : BaseParameter
	{
		//---private fields
		
		ComboBox cmb;///> Combo display
		CheckedListBox lst;///> List display
		TableLayoutPanel pnl;///> panel the default layout panel includes cmb which cotains 
        //the possible values
		bool MultiSelect;///>> is the parameter among many possible values
		/// <summary>
		/// Item order matches lst and cmb, so an index from either control, or from a generated
		/// control's Tag, indexes straight into this list.
		/// </summary>
		ArrayList Values;///>collection of *EnumValue
		String display_txt;///>>what appears in the Form 
		/// <summary>
		/// Wraps StringMaker; handed out through TextHandler.
		/// </summary>
		StringHandler my_hdl;///> function to do the job on the string represention of this object
        /// <summary>
        /// Stays null until Options builds checkbox or radio controls; then slot i belongs to
        /// Values[i], holding CheckBoxes in multiselect mode and RadioButtons otherwise. A new
        /// XmlDefinition sets it back to null.
        /// </summary>
        Control[] controls; ///> for showas checkbox or button

        /// <summary>
        /// Click handler shared by the generated controls, whose Tag holds the item index. In
        /// multiselect mode it flips that item's check in lst, which stays the store the Value
        /// getter reads; otherwise it selects the index in cmb, which still drives Value while it
        /// is off the panel.
        /// </summary>
        private void CheckEventHandler(Object o, System.EventArgs e)  //for checkbox impl
        {
            int i;
            bool test;
            Control ctl = (Control)o;

            i = (int)ctl.Tag;

            if (MultiSelect)
            {
                test = lst.GetItemChecked(i);
                if (!test) test = true;
                else test = false;

                lst.SetItemChecked(i, test);
            }

            else
            {
                cmb.SelectedIndex = i;
            }
        }
		/// <summary>
		/// Applies val through the Value setter, which rebuilds display_txt from the labels of
		/// matching items, and returns those labels. With items a=Alpha and b=Beta in multiselect
		/// mode, "a,b" gives "Alpha,Beta"; a value matching nothing gives "".
		/// </summary>
		string StringMaker (String val)
		{
			Value=val;
			return display_txt;
		}
		///<summary>
		/// Standard Constructor.
		/// creates a CMB in a panel for standard presentation
		/// creates a ListBox for enumerates with multiple select
		/// the panel cmb allows to show both standard and multiselect 
		///presentation
		///</summary>
		public EnumInput():base()
		{
			 // Starts in single-select mode: a one-cell panel of fixed 25-pixel height holding the
			 // combo; lst exists from now on but is only placed in the panel if Options turns
			 // multiselect on.
			 controls = null;
			 pnl= new TableLayoutPanel();
             pnl.RowCount = 1;
             pnl.ColumnCount = 1;
			 pnl.AutoSize=false;
			 pnl.Height=25;
             lst = new CheckedListBox();
			 lst.Dock=DockStyle.Fill;
			 cmb = new ComboBox();
			 cmb.Dock=DockStyle.Fill;
			 Values = new ArrayList();
			 MultiSelect = false;
			 pnl.Controls.Add(cmb,0,0);//standard: combo in 0th panel
			 my_hdl=new StringHandler(this.StringMaker);
			 type_name="ENUM";
			
		}
		/// <summary>
		/// Hands out the same list object, so changes made to it change this parameter's items.
		/// </summary>
		public ArrayList ValuesCollection
		{
			get {return Values;}
		}
		/// <summary>
		/// A flag is set only by the exact text "yes"; any other text turns it off, and an absent
		/// key leaves it as it was. A null table changes nothing.
		/// </summary>
		public override Hashtable Options
		{
			set
			{
				string att = null;
				RadioButton radio;
				CheckBox cb=null;
                EnumValue ev;
                cb = null; ev = null; radio = null;
                if (value == null)
                    return;

                if (value["mandatory"] != null)
                {
                    att = (string)value["mandatory"];
                    Mandatory = att == "yes";
                }
                if (value["readonly"] != null)
                {
                    att = (string)value["readonly"];
                    DisplayOnly = att == "yes";
                }
				// Swaps the panel's only control: the checked list with automatic sizing for
				// multiselect, or the combo back at the fixed 25-pixel height.
				if (value["multiselect"] != null) 
				{
					att= (string)value["multiselect"];
					if (att=="yes")
					{
						MultiSelect = true;
						pnl.AutoSize     = true;
						pnl.Controls.Clear();
						pnl.Controls.Add(lst,0,0);
					}
					else
					{
						MultiSelect=false;
						pnl.Controls.Clear();
						pnl.Controls.Add(cmb,0,0);	
						pnl.AutoSize     = false;
					    pnl.Height=25;
					}
				}

                // Any showas text other than checkbox or button leaves the panel as the
                // multiselect step set it.
                if (value["showas"] != null)
                {
                    att = (string)value["showas"];

                    if (att == "checkbox" || att == "button")
                    {
                        Appearance appear;
						Padding offset;
                        if (att == "checkbox")
                            appear = Appearance.Normal;

                        else
                            appear = Appearance.Button;

                        // One slot per current value, so when no values are loaded yet no controls
                        // are built and the panel stays empty.
                        controls = new Control[Values.Count];

                        pnl.AutoSize = true;
                        // Removes cmb or lst from view only; they keep their items and selection,
                        // which the new controls start from.
                        pnl.Controls.Clear();

                        // CheckBoxes start from lst's check marks; the RadioButtons below check
                        // only the one at cmb's selected index.
                        if (MultiSelect)
                        {
                            // Runs from the last value down to the first; controls[i] still pairs
                            // each control with Values[i] whatever the order of adding.
                            for (int i = Values.Count - 1; i >= 0; i--)
                            {
                                ev = (EnumValue)Values[i];

                                cb = new CheckBox();
                                cb.Appearance = appear;
                                cb.Checked = lst.GetItemChecked(i);
                                cb.Text = ev.Label;
                                cb.Tag = i;
                                cb.Anchor=(AnchorStyles.Left | AnchorStyles.Right);
								offset=pnl.Padding;
                                // Fills the panel's width minus its left and right padding.
                                cb.Width = pnl.Width - (offset.Left + pnl.Padding.Right);
                                cb.Click += new EventHandler(CheckEventHandler);

                                pnl.Controls.Add(cb,0,0);
                                controls[i] = cb;
                            }
                        }
                        else
                        {
                            // Is -1 when nothing is selected, so then no radio button starts
                            // checked.
                            int sel_ind = cmb.SelectedIndex;

                            for (int i = Values.Count - 1; i >= 0; i--)
                            {
                                ev = (EnumValue)Values[i];

                                radio = new RadioButton();
                                radio.Appearance = appear;
                                radio.Text = ev.Label;
                                radio.Checked = (i == sel_ind ? true : false);
                                radio.Tag = i;
                                radio.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
                                offset = pnl.Padding;
                                radio.Width = pnl.Width - (offset.Left + pnl.Padding.Right);
                                radio.Click += new EventHandler(CheckEventHandler);

                                pnl.Controls.Add(radio,0,0);
                                controls[i] = radio;
                            }
                        }
                    }
                }
			}
		}
		/// <summary>
		/// Clears Values and both item lists first, even when value is null, so a redefinition
		/// never appends to an old list; generated controls go too, the panel showing the list
		/// of the current mode again until OPTIONS builds new ones. Only ENUM children with a
		/// VALUE attribute become items, and LABEL falls back to the value: &lt;ENUM VALUE="r"
		/// LABEL="Red"/&gt; and &lt;ENUM VALUE="g"/&gt; give labels Red and g at indices 0 and 1.
		/// </summary>
		public override XmlNode XmlDefinition
		{
				set
				{
					XmlNode child = null;
					EnumValue ev=null;
					this.Values.Clear();
                    this.lst.Items.Clear();
                    this.cmb.Items.Clear();
                    this.controls = null;
                    pnl.Controls.Clear();
                    pnl.Controls.Add(MultiSelect ? (Control)lst : cmb, 0, 0);
					this.myDef=value;
					if (value == null) return;
					if (value.HasChildNodes)
					{
						IEnumerator children = value.ChildNodes.GetEnumerator();
						while ( children.MoveNext() )
						{
							child = (XmlNode)children.Current;
							if (child.Name != "ENUM") continue;             //only ENUM nodes
							if (child.Attributes["VALUE"] == null) continue;// the node is not valid
							
							ev = new EnumValue(null, null);
							Values.Add(ev);
						
							ev.Value = child.Attributes["VALUE"].Value;
							if (child.Attributes["LABEL"] != null)
								ev.Label = child.Attributes["LABEL"].Value ;
							else
								ev.Label = ev.Value;

                            // Added to both lists in the same step, keeping their indices aligned
                            // with Values.
                            lst.Items.Add(ev.Label);
                            cmb.Items.Add(ev.Label);
						}
					}
					if (value.Attributes["NAME"] != null)
					{
						myName = value.Attributes["NAME"].Value;
					}
					if (value.Attributes["TYPE"] != null)
					{
						type_name = value.Attributes["TYPE"].Value;
					}
					// Applied after the items exist, so a showas option can build one control per
					// item.
					if (value.Attributes["OPTIONS"] !=null)
					{
						ParametersManager.SetParameterOptions(this,value.Attributes["OPTIONS"].Value);
					}
					if (value.Attributes["DESC"] !=null)
					{
						myDescr = value.Attributes["DESC"].Value;
					}
					// Applied after OPTIONS, so it goes through the control mode OPTIONS chose; in
					// multiselect it may name several comma-separated values.
					if (value.Attributes["DEFAULT_VALUE"] !=null)
					{
						Value=value.Attributes["DEFAULT_VALUE"].Value;
					}
					if (value.Attributes["HELP"] !=null)
					{
						myHint = value.Attributes["HELP"].Value;
					}
				}
		}
		public override DataToolTypes Type
		{
			get{return DataToolTypes.CMN_Enumerate;}
		}
		/// <summary>
		/// Multiselect joins the values of checked items in list order with commas, so checked
		/// indices 0 and 2 of a,b,c give "a,c"; single select gives the value at the combo's
		/// selected index. Nothing chosen gives "", never null.
		/// </summary>
		public override String Value
		{
			get
			{
				string val = null;
				EnumValue eval;
				val="";
				if (this.MultiSelect)
				{
					bool first_elem=true;
					foreach (int i in lst.CheckedIndices)
					{
						eval=(EnumValue)Values[i];
						if (first_elem)
						{
							val=eval.Value;
							first_elem=false;
						}
						else
						{
							val=val+ ","+eval.Value;
						}
					}
				}
				else 
					if (cmb.SelectedIndex >= 0)
				{
					eval=(EnumValue)Values[cmb.SelectedIndex];
					val=eval.Value;
				}
				return val;
			}
			// Multiselect first unchecks everything, then checks each item whose value equals one
			// comma-separated part exactly, so " b" with a space matches nothing; a null or empty
			// value leaves all unchecked. Each match also appends its label to display_txt.
			set
			{
				int i=0;
				CheckBox chk;
                RadioButton rdb;
				if (MultiSelect)
				{
					for ( i=0;i<this.Values.Count;i++)
					{
                        lst.SetItemChecked(i,false);
                        if (controls != null)
                        {
                            chk = (CheckBox)controls[i];

                            if (chk != null)
                            {
                                chk.Checked = false;
                            }
                        }
					}
					display_txt="";
					if (String.IsNullOrEmpty(value))
						return;
					char[] split_delim = new char[1];
					split_delim[0]=',';
					string[] values= value.Split(split_delim);
					foreach (string s in values)
					{
						// Restarts the position count for each part, so i is the matched item's
						// index in lst and controls alike.
						i=0;
						foreach (EnumValue item_enum in Values )
						{
							if (item_enum.Value == s)
							{
								if (String.IsNullOrEmpty(display_txt))
								{
									display_txt=item_enum.Label;
								}
								else
								{
									display_txt = display_txt + "," + item_enum.Label;
								}
								lst.SetItemChecked(i,true);
                                if (controls != null)
                                {
                                    chk = (CheckBox)controls[i];

                                    if (chk != null)
                                    {
                                        chk.Checked = true;
                                    }
                                }
							}
							i++;
						}
					}
				}
				else
				{
					// The first item whose value equals value wins: it sets the combo text and
					// display label and checks its radio button, and the loop stops there.
					i=0;
					display_txt="";
					foreach (EnumValue ev in Values)
					{
						if (ev.Value == value) 
						{
							this.cmb.Text = ev.Label;
							display_txt=ev.Label;
                            if (controls != null)
                            {
                                rdb = (RadioButton)controls[i];

                                if (rdb != null)
                                {
                                    rdb.Checked = true;
                                }
                            }
                            break;
							}
						i++;
					}
				}
			}
		}
		/// <summary>
		/// Disabling the panel disables every control shown in it, whichever presentation Options
		/// chose.
		/// </summary>
		public override bool DisplayOnly
		{
            set
            {
                IsReadOnly = value;
                pnl.Enabled = !IsReadOnly;

            }
 		}
		public override Control FormControl
		{
			get{return pnl;}
		}
		public override StringHandler TextHandler
		{
			get{return my_hdl;}
		}
		/// <summary>
		/// Undefined exactly when Value is empty, that is when nothing is selected or checked.
		/// </summary>
		public override bool IsUndefined
		{
			get 
			{
				return String.IsNullOrEmpty(Value);
			}

		}
		public override string BuildHTMLString()
		{
            return "";
		}
		/// <summary>
		/// Rebuilds the copy from the same XML definition, so its items and options are applied
		/// again, then copies the flags and the current Value over them; myDef is shared by both
		/// objects.
		/// </summary>
		public override Object Clone()
		{
			EnumInput my_copy = new EnumInput();
			my_copy.XmlDefinition=this.myDef;
			my_copy.Undefined=this.Undefined;
			my_copy.DisplayOnly=this.IsReadOnly;
			my_copy.Mandatory=this.Mandatory;
			my_copy.Value=this.Value;				
			if (this.myName != null) my_copy.myName=(string)this.myName.Clone();
			if (this.myDescr != null) my_copy.myDescr=(string)this.myDescr.Clone();
			if (this.myHint != null) my_copy.myHint=(string)this.myHint.Clone();
			my_copy.myType=this.myType;
			my_copy.myMenu=this.myMenu;
			my_copy.myDef=this.myDef;				
			return my_copy;

		}
		/// <summary>
		/// Writes Value into the item's attribute named after the parameter, creating it through
		/// the item's owner document when missing; an item that is null or has no attribute
		/// collection is left alone.
		/// </summary>
		public override void  SaveValueInItem(XmlNode item)
		{
			XmlAttribute att=null;
			XmlDocument doc= null;
			if (item ==null) return;
			if (item.Attributes == null) return;
			att= item.Attributes[this.myName];
			if (att == null)
			{
				doc=item.OwnerDocument;//get the target document for the parent of item
				att= doc.CreateAttribute(this.myName);//create the valid attribute node 
				item.Attributes.Append(att);
			}
            if ( this.Value != null )
                att.Value = String.Copy(this.Value);
            else
                att.Value = "";
		}
		/// <summary>
		/// A missing attribute leaves the selection as it is; an empty one goes through the Value
		/// setter, which in multiselect mode clears every check.
		/// </summary>
		public override void RestoreValueFromItem(XmlNode item)
		{
			if (item == null) return ;
			if (item.Attributes == null) return;
			if (item.Attributes[myName] != null) 
				Value= item.Attributes[myName].Value; 
		}
	}


	//-----Filter------------------------




    [Serializable]
    public class EnumFilterArgs
    {
        public EnumFilterMode Mode;//the mode for the filter operation
        /// <summary>
        /// Holds EnumValue items whose Checked flags carry the filter's selection.
        /// </summary>
        public System.Collections.ArrayList Values;// the array of possible values
        public EnumFilterArgs()
        {
            Mode = EnumFilterMode.Deactivated;
            Values = new ArrayList();
        }
    }

    /// <summary>
    /// Summary description for EnumFilterForm.
    /// </summary>
    public class EnumFilterForm : System.Windows.Forms.Form
	{
        
        /// <summary>
        /// Edited in place: OK writes the mode and check marks back into this same object, so the
        /// caller's args change without a copy.
        /// </summary>
        private EnumFilterArgs myFilter;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RadioButton chkInclusive;
        private System.Windows.Forms.RadioButton chkExclusive;
        private System.Windows.Forms.RadioButton chkStateOff;
        private System.Windows.Forms.CheckedListBox chklstValues;
        private System.Windows.Forms.Button btnChkAll;
        private System.Windows.Forms.Button btnChkNone;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Lays out the three mode radio buttons, the checked list of values with its Check all and
        /// Clear buttons, and Filter and Cancel; Cancel closes through its DialogResult, while
        /// Filter runs btnOK_Click.
        /// </summary>
        private void InitializeComponent()
		{
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkInclusive = new System.Windows.Forms.RadioButton();
            this.chkExclusive = new System.Windows.Forms.RadioButton();
            this.chkStateOff = new System.Windows.Forms.RadioButton();
            this.chklstValues = new System.Windows.Forms.CheckedListBox();
            this.btnChkAll = new System.Windows.Forms.Button();
            this.btnChkNone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(420, 12);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(56, 20);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "Filter";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(420, 38);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(56, 20);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // chkInclusive
            // 
            this.chkInclusive.AutoSize = true;
            this.chkInclusive.Location = new System.Drawing.Point(12, 15);
            this.chkInclusive.Name = "chkInclusive";
            this.chkInclusive.Size = new System.Drawing.Size(158, 17);
            this.chkInclusive.TabIndex = 0;
            this.chkInclusive.TabStop = true;
            this.chkInclusive.Text = "One of the selected values :";
            this.chkInclusive.UseVisualStyleBackColor = true;
            // 
            // chkExclusive
            // 
            this.chkExclusive.AutoSize = true;
            this.chkExclusive.Location = new System.Drawing.Point(12, 41);
            this.chkExclusive.Name = "chkExclusive";
            this.chkExclusive.Size = new System.Drawing.Size(164, 17);
            this.chkExclusive.TabIndex = 1;
            this.chkExclusive.TabStop = true;
            this.chkExclusive.Text = "None of the selected values :";
            this.chkExclusive.UseVisualStyleBackColor = true;
            // 
            // chkStateOff
            // 
            this.chkStateOff.AutoSize = true;
            this.chkStateOff.Location = new System.Drawing.Point(12, 164);
            this.chkStateOff.Name = "chkStateOff";
            this.chkStateOff.Size = new System.Drawing.Size(129, 17);
            this.chkStateOff.TabIndex = 5;
            this.chkStateOff.TabStop = true;
            this.chkStateOff.Text = "Any value (no filtering)";
            this.chkStateOff.UseVisualStyleBackColor = true;
            this.chkStateOff.CheckedChanged += new System.EventHandler(this.chkStateOff_CheckedChanged);
            // 
            // chklstValues
            // 
            this.chklstValues.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.chklstValues.FormattingEnabled = true;
            this.chklstValues.Location = new System.Drawing.Point(176, 15);
            this.chklstValues.Name = "chklstValues";
            this.chklstValues.Size = new System.Drawing.Size(232, 122);
            this.chklstValues.TabIndex = 2;
            // 
            // btnChkAll
            // 
            this.btnChkAll.Location = new System.Drawing.Point(270, 143);
            this.btnChkAll.Name = "btnChkAll";
            this.btnChkAll.Size = new System.Drawing.Size(66, 23);
            this.btnChkAll.TabIndex = 3;
            this.btnChkAll.Text = "Check all";
            this.btnChkAll.UseVisualStyleBackColor = true;
            this.btnChkAll.Click += new System.EventHandler(this.btnChkAll_Click);
            // 
            // btnChkNone
            // 
            this.btnChkNone.Location = new System.Drawing.Point(342, 143);
            this.btnChkNone.Name = "btnChkNone";
            this.btnChkNone.Size = new System.Drawing.Size(66, 23);
            this.btnChkNone.TabIndex = 4;
            this.btnChkNone.Text = "Clear";
            this.btnChkNone.UseVisualStyleBackColor = true;
            this.btnChkNone.Click += new System.EventHandler(this.btnChkNone_Click);
            // 
            // EnumFilterForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(488, 193);
            this.ControlBox = false;
            this.Controls.Add(this.btnChkNone);
            this.Controls.Add(this.btnChkAll);
            this.Controls.Add(this.chklstValues);
            this.Controls.Add(this.chkStateOff);
            this.Controls.Add(this.chkExclusive);
            this.Controls.Add(this.chkInclusive);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnumFilterForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enumerate filter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#region Constructor

        /// <summary>
        /// inArgs must be an EnumFilterArgs or null, and null gets a fresh deactivated args object.
        /// Any mode other than Inclusive or Exclusive shows as no filtering; checking chkStateOff
        /// here raises its handler, which disables the value list and its buttons.
        /// </summary>
        public EnumFilterForm(object inArgs)
		{
 			InitializeComponent();

            myFilter = (EnumFilterArgs)inArgs;

            if (myFilter == null)
                myFilter = new EnumFilterArgs();

            switch (myFilter.Mode)
            {
                case EnumFilterMode.Inclusive:
                    chkInclusive.Checked = true;
                    break;
                case EnumFilterMode.Exclusive:
                    chkExclusive.Checked = true;
                    break;
                default:
                    chkStateOff.Checked = true;
                    break;

            }

            // Rows are added in the order of Values, so row i maps to Values[i] when OK writes the
            // checks back.
            foreach (EnumValue val in myFilter.Values)
            {
                chklstValues.Items.Add(val.Label, val.Checked);
            }
		}
		#endregion Constructor
		#region Events
		///<summary>
		///Performs action upon OK button Click: acknowledges the inputs from the user
		/// and creates the Args object. Called upon "Click"
		///</summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
            int i;

            this.DialogResult = DialogResult.OK;

            // Exclusive is tested first; with neither mode button checked the filter is switched
            // off.
            if (this.chkExclusive.Checked)
                myFilter.Mode = EnumFilterMode.Exclusive;
            else
                if (chkInclusive.Checked)
                    myFilter.Mode = EnumFilterMode.Inclusive;
                else
                    myFilter.Mode = EnumFilterMode.Deactivated;

            i = 0;
            // Copies each row's check mark back to the EnumValue at the same position.
            foreach (EnumValue item in this.myFilter.Values)
            {
                item.Checked = this.chklstValues.GetItemChecked(i);
                i++;
            }

            this.Close();
		}

        private void btnChkAll_Click(object sender, EventArgs e)
        {
            int i;

            // Checks every row, including when the list is empty and the loop does nothing.
            for (i = 0; i < this.chklstValues.Items.Count; i++)
            {
                this.chklstValues.SetItemChecked(i, true);
            }
        }

        private void btnChkNone_Click(object sender, EventArgs e)
        {
            int i;

            for (i = 0; i < this.chklstValues.Items.Count; i++)
            {
                this.chklstValues.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// While no filtering is chosen the value list and its buttons are disabled; their check
        /// marks are kept and OK still saves them.
        /// </summary>
        private void chkStateOff_CheckedChanged(object sender, System.EventArgs e)
        {

            bool ch = !chkStateOff.Checked;
            chklstValues.Enabled = ch;
            btnChkAll.Enabled = ch;
            btnChkNone.Enabled = ch;
        }
        #endregion Events

        #region Dispose 
        /// <summary>
        /// Disposes the designer container first; the finally makes the base disposal run even if
        /// that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally { base.Dispose(true); }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        #endregion Dispose
    }

    /// <summary>
    /// Summary description for EnumFilter.
    /// </summary>
    public class EnumFilter : IFilter
	{
        EnumFilterArgs myParams;///> Contains the values data
        /// <summary>
        /// Set only in the constructor and returned unchanged by Type.
        /// </summary>
        DataToolTypes myType;///> For which type of parameter. (should always be CMN_Enumerate)
        /// <summary>
        /// Created on first access to Form and reused until Args or Values is set.
        /// </summary>
        EnumFilterForm myForm;///>The form for displaying UI
        #region Constructor
        public EnumFilter(DataToolTypes type)
        {
            myType = type;
            myParams = new EnumFilterArgs();
            myForm = null;// the form for enum filter is not yet created
        }
        #endregion Constructor

        /// <summary>
        /// The setter replaces the list inside the current args object, and drops the form
        /// built from the previous list.
        /// </summary>
        public ArrayList Values
        {
            get
            {
                return myParams.Values;
            }
            set
            {
                myParams.Values = value;
                myForm = null;
            }
        }

        #region IFilter Members
        
        ///<summary>
		///Build an XPath condition string for this filter. A requirement
		///for this function is to generate a 
		///valid condition for any possible string values in e.g. Min, Max, or 
		/// Exact.
		///</summary>
		public virtual string XPathCondition
		{
            get
            {
                // No XPath condition is produced; the result is always null.
                return null;
            }
           
		}
		///<summary>
		///Set the current Arguments for this filter->Description
		///</summary>
		public virtual Object Args
		{
            get
            {
                return myParams;
            }
            // Replaces the args object and drops a form already built with the previous one.
            set
            {
                myParams = (EnumFilterArgs)value;
                myForm = null;
            }
            
		}

		///<summary>
		///Provide access to the control for editing the paramaters of this
		///filter
		///</summary>
		public virtual Control Form
		{
            get
            {
                // Built from the args current at that moment; later calls return the same form
                // until Args or Values is set.
                if (myForm == null) myForm = new EnumFilterForm(myParams);

                return myForm;

            }
            
		}


		///<summary>
		///Return the Type of parameter for which this filter applies
		///(DataToolTypes.xxx).
		///</summary>
		public virtual DataToolTypes Type
		{
            get
            {
                return myType;
            }
            
		}

		///<summary>
		///Checks whether the filter is active or not
		///</summary>
		public virtual bool IsActive
		{
            get
            {
                // Active in either Inclusive or Exclusive mode.
                return (myParams.Mode != EnumFilterMode.Deactivated);
            }
            
		}
	
		///<summary>
		///tell if the value 'value' of the parameter is a match for the condition
		///</summary>
		public virtual bool IsMatch(string value)
		{
            // Deactivated passes everything. With a null or empty values list, Exclusive passes
            // and Inclusive rejects. Otherwise a null value is rejected, and a value counts as
            // found only if a checked item has exactly that value; Inclusive passes found values
            // and Exclusive passes the rest. With items r checked and g unchecked, Inclusive gives
            // r true and g false, and Exclusive gives r false and g true.
            bool ret;

            
            if (myParams.Mode == EnumFilterMode.Deactivated) ret = true;
            else
            {
                if (myParams.Values == null) ret = (myParams.Mode == EnumFilterMode.Exclusive ? true : false);
                else
                {
                    if (myParams.Values.Count == 0) ret = (myParams.Mode == EnumFilterMode.Exclusive ? true : false);
                    else
                    {
                        if (value == null) ret = false;

                        else
                        {
                            bool found = false;
                            // no item for the enumeration is true.
                            ret = (myParams.Mode == EnumFilterMode.Exclusive ? true : false);
                            foreach (EnumValue item in myParams.Values)
                            {
                                // Unchecked items never count, even when their value matches.
                                if (item.Checked && item.Value == value)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                ret = (myParams.Mode == EnumFilterMode.Inclusive ? true : false);
                        }
                    }
                }
            }
            
            return ret;
            
        }

        ///<summary>
		/// Abstract function. Default does nothing
		/// Retrieve the filter options from an option hashtable
		/// typically obtained using ParametersManager.GetOptions() from a parameter type
		///</summary>
		public virtual void GetTypeOptions(Hashtable opt)
		{
			
			
		}
        #endregion

	}
}
