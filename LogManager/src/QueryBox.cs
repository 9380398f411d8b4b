/*
 * Shows one confirmation or question message as a dialog and reports the user's choice through
 * DialogResult. The constructor fills the icon, title, text and help from the message and, for
 * questions, docks the message's parameter control into the panel. OK first checks every mandatory
 * parameter in that panel, then returns Yes when the save-reply box is checked and No otherwise,
 * while Cancel or Escape returns Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LogManager;
using Parameters;

namespace LogManager
{
	public class QueryBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList Icons;
		private System.Windows.Forms.PictureBox MessageIcon;

		private System.Windows.Forms.Panel parameterPanel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		
		private System.ComponentModel.IContainer components;
	
		private System.Windows.Forms.CheckBox chkSaveReply;
	
		private System.Windows.Forms.Label lblMessage;
	
		private String Help;
		
		public QueryBox( LogManager.LogMessage m, bool SaveReply )
		{
		
		
		
			InitializeComponent();

			// The index must fall within the five images loaded into Icons, keyed INF, WAR, ERR,
			// ACK and ASK in that order.
			MessageIcon.Image = this.Icons.Images[m.ImageIndex()];

			if( m.Level == ErrorLevel.Confirmation )
			{
				this.Text = "Confirm statement from " + m.LoggedBy;

				parameterPanel.Visible = false;
			}
			else
			{
				this.Text = "Question from " + m.LoggedBy;

				if( m.Parameter != null )
				{
					Control display = m.Parameter.FormControl;

					if( display != null )
					{
						// btnOK_Click reads this Tag back as an IParameter, so every control
						// placed in parameterPanel needs one.
						display.Tag = m.Parameter;
						display.Location = new Point(0,0);
						display.Width = parameterPanel.Width;
						display.Dock = DockStyle.Fill;

						parameterPanel.Controls.Add(display);
					}
				}
			}

			lblMessage.Text = m.Text;
		
			Help = m.Help;
		
			// A hidden box stays unchecked, so OK then always yields No.
			if( ! SaveReply )
				chkSaveReply.Visible = false;
			else
				chkSaveReply.Checked = false;

		}
		private void InitializeComponent() 
		{
			System.ComponentModel.ComponentResourceManager resources = null;
			
			this.components = new System.ComponentModel.Container();
			resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryBox));


			this.Icons = new System.Windows.Forms.ImageList(this.components);

			this.MessageIcon = new System.Windows.Forms.PictureBox();
			
			this.parameterPanel = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.chkSaveReply = new System.Windows.Forms.CheckBox();
			this.lblMessage = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.MessageIcon)).BeginInit();
			this.SuspendLayout();
			
			// Icons
			
			this.Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Icons.ImageStream")));
			this.Icons.TransparentColor = System.Drawing.Color.Transparent;
			this.Icons.Images.SetKeyName(0, "INF");
			this.Icons.Images.SetKeyName(1, "WAR");
			this.Icons.Images.SetKeyName(2, "ERR");
			this.Icons.Images.SetKeyName(3, "ACK");
			this.Icons.Images.SetKeyName(4, "ASK");
			
			// MessageIcon
			
			this.MessageIcon.Location = new System.Drawing.Point(12, 12);
			this.MessageIcon.Name = "MessageIcon";
			this.MessageIcon.Size = new System.Drawing.Size(50, 50);
			this.MessageIcon.TabIndex = 0;
			this.MessageIcon.TabStop = false;

			// this.parameterPanel
			this.parameterPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.parameterPanel.AutoSize = true;
			this.parameterPanel.Location = new System.Drawing.Point(87, 41);
			this.parameterPanel.MinimumSize = new System.Drawing.Size(300, 20);
			this.parameterPanel.Name = "parameterPanel";
			this.parameterPanel.Size = new System.Drawing.Size(349, 49);
			this.parameterPanel.TabIndex = 2;
			// this.groupBox1
			this.groupBox1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			this.groupBox1.Location = new System.Drawing.Point(12, 96);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(429, 10);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// this.btnOK
			this.btnOK.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			this.btnOK.Location = new System.Drawing.Point(258, 135);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(86, 29);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);			// this.btnCancel
			this.btnCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(350, 135);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(86, 29);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			
			// this.chkSaveReply
			this.chkSaveReply.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
			this.chkSaveReply.AutoSize = true;
			this.chkSaveReply.Location = new System.Drawing.Point(12, 112);
			this.chkSaveReply.Name = "chkSaveReply";
			this.chkSaveReply.Size = new System.Drawing.Size(274, 17);
			this.chkSaveReply.TabIndex = 6;
			this.chkSaveReply.Text = "Save my reply and do not ask me this question again";
			this.chkSaveReply.UseVisualStyleBackColor = true;
			
			// this.lblMessage
			this.lblMessage.Anchor =((AnchorStyles.Left | AnchorStyles.Right) | AnchorStyles.Top);

			this.lblMessage.Location = new System.Drawing.Point(87, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(354, 26);
			this.lblMessage.TabIndex = 7;
			this.lblMessage.Text = "Message text";
			// QueryBox
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = false;
			
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(453, 173);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkSaveReply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.parameterPanel);
			this.Controls.Add(this.MessageIcon);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QueryBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "QueryBox";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.QueryBox_HelpButtonClicked);
			((System.ComponentModel.ISupportInitialize)(this.MessageIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private void QueryBox_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( this.Help != null )
				MessageBox.Show( Help, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
			else
				MessageBox.Show( "No help available", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
		}
		
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Parameters.IParameter param = null;

			// check for filled mandatory parameters
			foreach( Control c in this.parameterPanel.Controls )
			{
				param = (IParameter) c.Tag;

				// Stops at the first missing mandatory value, focusing its control and leaving the
				// dialog open.
				if( param.IsMandatory && param.IsUndefined )
				{
					MessageBox.Show( String.Format("Please fill parameter {0}. This parameter is mandatory.", param.Name), "Missing value", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					c.Focus();
					return;
				}
			}
			// Yes and No both mean OK; they differ only in whether the reply should be saved.
			if( this.chkSaveReply.Checked )
				DialogResult = DialogResult.Yes;
			else
				DialogResult = DialogResult.No;
			
			this.Close();
		}
		
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}
		

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if ( this.components != null )
					    this.components.Dispose();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}	
	}
}
