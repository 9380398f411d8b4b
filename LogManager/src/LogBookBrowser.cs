/*
 * Shows the logbooks in tab pages, one list view per logbook, and serves as the
 * ILogBookEnvironment that its LogBookDialog reports to. On Load every logbook in the list gets a
 * page, where it is activated and attached to its list. When the form closes, every logbook is
 * released from its list. The three ArrayLists are kept by reference, so a logbook added through
 * DisplayLogbook also appears in the caller's list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace LogManager
{
	/// <summary>
	/// Shows each logbook of the list it is given in a page of its own, and creates or edits
	/// one through a LogBookDialog, which it owns. A logbook created here joins that list.
	/// </summary>
	public class LogBookBrowser : System.Windows.Forms.Form, ILogBookEnvironment
	{
		private System.Windows.Forms.ImageList Icons;
		private System.Windows.Forms.TabControl tabLogbooks;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnClose;

		private System.ComponentModel.IContainer components;

		private ArrayList ActionItems;
		private ArrayList LoggerItems;
		private ArrayList Logbooks;

		public LogBookBrowser( ArrayList ActionDescriptions, ArrayList LoggerTitles, ArrayList LogbookList )
		{
			InitializeComponent();

			ActionItems = ActionDescriptions;
			LoggerItems = LoggerTitles;
			Logbooks = LogbookList;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = null;

			this.components = new System.ComponentModel.Container();
			// the message images are those of the QueryBox
			resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryBox));

			this.Icons = new System.Windows.Forms.ImageList(this.components);
			this.tabLogbooks = new System.Windows.Forms.TabControl();
			this.btnNew = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// Icons

			this.Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Icons.ImageStream")));
			this.Icons.TransparentColor = System.Drawing.Color.Transparent;
			this.Icons.Images.SetKeyName(0, "INF");
			this.Icons.Images.SetKeyName(1, "WAR");
			this.Icons.Images.SetKeyName(2, "ERR");
			this.Icons.Images.SetKeyName(3, "ACK");
			this.Icons.Images.SetKeyName(4, "ASK");

			// tabLogbooks
			this.tabLogbooks.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.tabLogbooks.Location = new System.Drawing.Point(12, 12);
			this.tabLogbooks.Name = "tabLogbooks";
			this.tabLogbooks.SelectedIndex = 0;
			this.tabLogbooks.ShowToolTips = true;
			this.tabLogbooks.Size = new System.Drawing.Size(760, 395);
			this.tabLogbooks.TabIndex = 0;
			// btnNew
			this.btnNew.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			this.btnNew.Location = new System.Drawing.Point(12, 415);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(122, 27);
			this.btnNew.TabIndex = 1;
			this.btnNew.Text = "New logbook...";
			this.btnNew.UseVisualStyleBackColor = true;
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// btnEdit
			this.btnEdit.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			this.btnEdit.Location = new System.Drawing.Point(140, 415);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(122, 27);
			this.btnEdit.TabIndex = 2;
			this.btnEdit.Text = "Edit logbook...";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// btnClose
			this.btnClose.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			this.btnClose.Location = new System.Drawing.Point(650, 415);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(122, 27);
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// LogBookBrowser
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(784, 454);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.tabLogbooks);
			this.Name = "LogBookBrowser";
			this.ShowIcon = false;
			this.Text = "Message logs";
			this.Load += new System.EventHandler(this.LogBookBrowser_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LogBookBrowser_FormClosed);
			this.ResumeLayout(false);
		}

		// one page with its list for a logbook; the logbook fills the list from its thread
		private void AddPage( LogBook lgb )
		{
			TabPage page = new TabPage( lgb.Name );
			ListView lst = new ListView();

			lst.Dock = DockStyle.Fill;
			lst.FullRowSelect = true;
			lst.SmallImageList = this.Icons;
			lst.View = View.Details;
			page.Controls.Add( lst );
			page.Tag = lgb;
			// The tooltip is set once here; DisplayLogbook refreshes it after an edit.
			page.ToolTipText = lgb.GetDescription();
			this.tabLogbooks.TabPages.Add( page );
			this.tabLogbooks.SelectedTab = page;

			lgb.Activate();
			lgb.AttachToListView( lst );
		}

		private void LogBookBrowser_Load(object sender, System.EventArgs e)
		{
			foreach( LogBook lgb in this.Logbooks )
				this.AddPage( lgb );
		}

		private void LogBookBrowser_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// This also detaches logbooks added through DisplayLogbook, since they join the same
			// list.
			foreach( LogBook lgb in this.Logbooks )
				lgb.ReleaseFromListView();
		}

		private void btnNew_Click(object sender, System.EventArgs e)
		{
			// The dialog is created without a logbook and disposed after the modal call, because
			// ShowDialog does not dispose the form.
			LogBookDialog dlg = new LogBookDialog();

			dlg.ShowDialog( this );
			dlg.Dispose();
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			// With no pages there is no selected tab, so Edit does nothing.
			if( this.tabLogbooks.SelectedTab == null )
				return;

			LogBookDialog dlg = new LogBookDialog( (LogBook) this.tabLogbooks.SelectedTab.Tag );

			dlg.ShowDialog( this );
			dlg.Dispose();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#region ILogBookEnvironment members

		public bool IsLogbookPresent( String name )
		{
			foreach( LogBook lgb in this.Logbooks )
				if( lgb.Name == name )
					return true;
			return false;
		}

		public void DisplayLogbook( LogBook lgb )
		{
			// An unknown logbook is appended to the shared list and gets a new, selected page; a
			// known one only has its page refreshed and selected.
			if( !this.Logbooks.Contains( lgb ) )
			{
				this.Logbooks.Add( lgb );
				this.AddPage( lgb );
				return;
			}
			foreach( TabPage page in this.tabLogbooks.TabPages )
			{
				// The Tag set by AddPage is compared by reference.
				if( page.Tag == lgb )
				{
					page.ToolTipText = lgb.GetDescription();
					this.tabLogbooks.SelectedTab = page;
				}
			}
		}

		public ArrayList GetActionListItems()
		{
			return this.ActionItems;
		}

		public ArrayList GetLoggerListItems()
		{
			return this.LoggerItems;
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && this.components != null )
				this.components.Dispose();
			base.Dispose( disposing );
		}
	}
}
