/*
 * Shows a small modal dialog for editing a BooleanFilterArgs in place. Three radio buttons stand
 * for "value is true", "value is false" and "no filtering". The constructor sets the buttons from
 * the args it is given. Pressing Filter writes the choice back into that same object, so the owner
 * of the args sees the result without copying it. Cancel closes the dialog and leaves the args
 * untouched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Parameters
{
/**************************************************
 * Boolean filter arguments
 **************************************************/
[Serializable()]
public class BooleanFilterArgs
{
	/// <summary>
	/// While false, the filter accepts every value and Condition is ignored.
	/// </summary>
	public bool Activated=false;
	/// <summary>
	/// True selects "YES" values and false selects "NO" values.
	/// </summary>
	public bool Condition=true;
	public BooleanFilterArgs()
	{
		this.Activated=false;
		this.Condition=true;
	}
}
/*******************************************************
 * Class BooleanFilterForm
 * Form to edit a boolean filter
 *******************************************************/
public class BooleanFilterForm : System.Windows.Forms.Form
{
	private System.Windows.Forms.Button btnOK;
	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.RadioButton chkTrue;
	private System.Windows.Forms.RadioButton chkFalse;
	private System.Windows.Forms.RadioButton chkStateOff;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components=null;
	private BooleanFilterArgs myFilter=null;
	/*********************************************************
	 * Constructor
	 *********************************************************/
	public BooleanFilterForm(BooleanFilterArgs filter)
	{
	//
	// Required for Windows Form Designer support
	//
		try
		{
			InitializeComponent();
			this.myFilter=filter;
			// Only an active filter preselects true or false; otherwise "no filtering" is checked,
			// whatever Condition holds.
			if (filter.Activated)
			{
				if (filter.Condition) this.chkTrue.Checked=true;
				else this.chkFalse.Checked=true;
			}
			else this.chkStateOff.Checked=true;
		}
		catch//failed anywhere in this initialization, delete
		{
			// Releases the half-built form before passing the exception on to the caller.
			this.Dispose();
			throw;
		}
	}
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing ){
			if(components != null){
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}
	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.btnOK = new System.Windows.Forms.Button();
		this.btnCancel = new System.Windows.Forms.Button();
		this.chkTrue = new System.Windows.Forms.RadioButton();
		this.chkFalse = new System.Windows.Forms.RadioButton();
		this.chkStateOff = new System.Windows.Forms.RadioButton();
		this.SuspendLayout();
		// 
		// btnOK
		// 
		this.btnOK.Location = new System.Drawing.Point(337, 12);
		this.btnOK.Name = "btnOK";
		this.btnOK.Size = new System.Drawing.Size(56, 20);
		this.btnOK.TabIndex = 3;
		this.btnOK.Text = "Filter";
		this.btnOK.UseVisualStyleBackColor = true;
		this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
		// 
		// btnCancel
		// 
		this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btnCancel.Location = new System.Drawing.Point(337, 38);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(56, 20);
		this.btnCancel.TabIndex = 4;
		this.btnCancel.Text = "Cancel";
		this.btnCancel.UseVisualStyleBackColor = true;
		// 
		// chkTrue
		// 
		this.chkTrue.AutoSize = true;
		this.chkTrue.Location = new System.Drawing.Point(12, 12);
		this.chkTrue.Name = "chkTrue";
		this.chkTrue.Size = new System.Drawing.Size(54, 17);
		this.chkTrue.TabIndex = 0;
		this.chkTrue.TabStop = true;
		this.chkTrue.Text = "Is true";
		this.chkTrue.UseVisualStyleBackColor = true;
		// 
		// chkFalse
		// 
		this.chkFalse.AutoSize = true;
		this.chkFalse.Location = new System.Drawing.Point(12, 35);
		this.chkFalse.Name = "chkFalse";
		this.chkFalse.Size = new System.Drawing.Size(58, 17);
		this.chkFalse.TabIndex = 1;
		this.chkFalse.TabStop = true;
		this.chkFalse.Text = "Is false";
		this.chkFalse.UseVisualStyleBackColor = true;
		// 
		// chkStateOff
		// 
		this.chkStateOff.AutoSize = true;
		this.chkStateOff.Location = new System.Drawing.Point(12, 58);
		this.chkStateOff.Name = "chkStateOff";
		this.chkStateOff.Size = new System.Drawing.Size(133, 17);
		this.chkStateOff.TabIndex = 2;
		this.chkStateOff.TabStop = true;
		this.chkStateOff.Text = "Nevermind (no filtering)";
		this.chkStateOff.UseVisualStyleBackColor = true;
		// 
		// BooleanFilterForm
		// 
		this.AcceptButton = this.btnOK;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.btnCancel;
		this.ClientSize = new System.Drawing.Size(405, 95);
		this.ControlBox = false;
		this.Controls.Add(this.chkStateOff);
		this.Controls.Add(this.chkFalse);
		this.Controls.Add(this.chkTrue);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.btnOK);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "BooleanFilterForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Boolean filter";
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion

	/**************************************
	 * Event handlers
	 **************************************/
	private void btnOK_Click(object sender, System.EventArgs e)
	{
		// With "no filtering" chosen, Condition becomes false, but the filter is then inactive, so
		// Condition has no effect.
		myFilter.Condition=this.chkTrue.Checked;
		myFilter.Activated=!this.chkStateOff.Checked;
		// Setting DialogResult to OK lets a ShowDialog caller tell Filter apart from Cancel.
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	}//BooleanFilterForm
}
