/*
 * Dialog that edits a BaseFilterArgs object in place. The constructor copies the object's mode,
 * condition and flags into the controls. The Filter button writes the chosen settings back into
 * that same object and closes the form. The caller reads the result from the args it passed in,
 * because the form keeps no copy of its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Parameters
{
  public class BaseFilterForm : Form
  {
    TextBox fldCondition;
    CheckBox chkMatchCase;
    CheckBox chkRegex;
    Button btnOK;
    Button btnCancel;
    System.ComponentModel.Container components;

	private RadioButton chkState;
	private RadioButton chkStateAny;
	private RadioButton chkStateEmpty;
	private RadioButton chkStateOff;
	private BaseFilterArgs myFilter;
	
    public BaseFilterForm(BaseFilterArgs filter)
    {
		myFilter = filter;
		//
		// Required for Windows Form
		//
	    InitializeComponent();
		//
		// Fills the control with the 
		// current values
		//
		chkMatchCase.Checked = filter.MatchCase;
		chkRegex.Checked = filter.UseRegExp;
		fldCondition.Text = filter.Condition;
		// Selecting any radio other than Contains unchecks chkState, which fires
		// chkState_CheckedChanged and greys out the text options. Any mode not listed shows as no
		// filtering.
		switch (filter.Mode)
		{
		case BaseFilterMode.MatchString : chkState.Checked = true; 
			break;
        case BaseFilterMode.NotEmpty : chkStateAny.Checked = true;
			break;
		case BaseFilterMode.Empty : chkStateEmpty.Checked = true;
			break;
		default : chkStateOff.Checked = true;
			break;
		}
    }

    void ReleaseComponents()
    {
      if (components != null)
        components.Dispose();
    }

    void InitializeComponent()
    {
      fldCondition = new TextBox();
      chkMatchCase = new CheckBox();
      chkRegex = new CheckBox();
      btnOK = new Button();
      btnCancel = new Button();
		chkState = new RadioButton();
		chkStateAny = new RadioButton();
		chkStateEmpty = new RadioButton();
		chkStateOff = new RadioButton();
		SuspendLayout();
      // 
      // fldCondition
      // 
      fldCondition.Location = new Point(85, 12);
      fldCondition.Name = "fldCondition";
      fldCondition.Size = new Size(313, 20);
      fldCondition.TabIndex = 1;
      // 
      // chkMatchCase
      // 
      chkMatchCase.AutoSize = true;
      chkMatchCase.Location = new Point(138, 38);
      chkMatchCase.Name = "chkMatchCase";
      chkMatchCase.Size = new Size(82, 17);
      chkMatchCase.TabIndex = 2;
      chkMatchCase.Text = "Match case";
      chkMatchCase.UseVisualStyleBackColor = true;
      // 
      // chkRegex
      // 
      chkRegex.AutoSize = true;
      chkRegex.Location = new Point(138, 61);
      chkRegex.Name = "chkRegex";
      chkRegex.Size = new Size(138, 17);
      chkRegex.TabIndex = 3;
      chkRegex.Text = "Use regular expressions";
      chkRegex.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      btnOK.Location = new Point(412, 12);
      btnOK.Name = "btnOK";
      btnOK.Size = new Size(56, 20);
      btnOK.TabIndex = 7;
      btnOK.Text = "Filter";
      btnOK.UseVisualStyleBackColor = true;
		btnOK.Click += new System.EventHandler(btnOK_Click);
      // 
      // btnCancel
      // 
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Location = new Point(412, 35);
      btnCancel.Name = "btnCancel";
      btnCancel.Size = new Size(56, 20);
      btnCancel.TabIndex = 8;
      btnCancel.Text = "Cancel";
      btnCancel.UseVisualStyleBackColor = true;
		// 
		// chkState
		// 
		chkState.AutoSize = true;
		chkState.Checked = true;
		chkState.Location = new Point(13, 16);
		chkState.Name = "chkState";
		chkState.Size = new Size(66, 17);
		chkState.TabIndex = 0;
		chkState.TabStop = true;
		chkState.Text = "Contains";
		chkState.UseVisualStyleBackColor = true;
		chkState.CheckedChanged += new System.EventHandler(chkState_CheckedChanged);
		// 
		// chkStateAny
		// 
		chkStateAny.AutoSize = true;
		chkStateAny.Location = new Point(13, 89);
		chkStateAny.Name = "chkStateAny";
		chkStateAny.Size = new Size(189, 17);
		chkStateAny.TabIndex = 4;
		chkStateAny.Text = "Contains any character (not empty)";
		chkStateAny.UseVisualStyleBackColor = true;
		// 
		// chkStateEmpty
		// 
		chkStateEmpty.AutoSize = true;
		chkStateEmpty.Location = new Point(13, 112);
		chkStateEmpty.Name = "chkStateEmpty";
		chkStateEmpty.Size = new Size(64, 17);
		chkStateEmpty.TabIndex = 5;
		chkStateEmpty.Text = "Is empty";
		chkStateEmpty.UseVisualStyleBackColor = true;
		// 
		// chkStateOff
		// 
		chkStateOff.AutoSize = true;
		chkStateOff.Location = new Point(13, 136);
		chkStateOff.Name = "chkStateOff";
		chkStateOff.Size = new Size(129, 17);
		chkStateOff.TabIndex = 6;
		chkStateOff.Text = "Any value (no filtering)";
		chkStateOff.UseVisualStyleBackColor = true;
      // 
      // BaseFilterForm
      // 
      AcceptButton = btnOK;
      AutoScaleDimensions = new SizeF(6, 13);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = btnCancel;
      ClientSize = new Size(480, 165);
      ControlBox = false;
		Controls.Add(chkStateOff);
		Controls.Add(chkStateEmpty);
		Controls.Add(chkStateAny);
		Controls.Add(chkState);
      Controls.Add(btnCancel);
      Controls.Add(btnOK);
      Controls.Add(chkRegex);
      Controls.Add(chkMatchCase);
      Controls.Add(fldCondition);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		MaximizeBox = false;
		MinimizeBox = false;
      Name = "BaseFilterForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Filter";
		ResumeLayout(false);
		PerformLayout();
    }

	private void btnOK_Click (object sender, System.EventArgs e) 
	{
		DialogResult = System.Windows.Forms.DialogResult.OK;
		// Condition, case and regex settings are written back only in Contains mode, so the other
		// modes leave the earlier condition stored in the args.
		if (chkState.Checked)
		{
			myFilter.UseRegExp = chkRegex.Checked;
			myFilter.MatchCase = chkMatchCase.Checked;
			myFilter.Condition = fldCondition.Text;
			myFilter.Mode = BaseFilterMode.MatchString;
		}
		else if (chkStateAny.Checked)
		{
			myFilter.Mode = BaseFilterMode.NotEmpty;
		}
		else if (chkStateEmpty.Checked)
		{
			myFilter.Mode = BaseFilterMode.Empty;
		}
		else if (chkStateOff.Checked)
		{
			myFilter.Mode = BaseFilterMode.Deactivated;
		}
		Close();
	}
	
	private void chkState_CheckedChanged (object sender, System.EventArgs e) 
	{
		chkRegex.Enabled = chkState.Checked;
		chkMatchCase.Enabled = chkState.Checked;
		fldCondition.Enabled = chkState.Checked;
	}
	protected override void Dispose (bool  disposing ) 
	{
		if(disposing) 
		{
			try 
			{
				ReleaseComponents();
			} 
			finally 
			{
				base.Dispose(true);
			}
		} 
		else 
		{
			base.Dispose(false);
		}
	}
  }
}
