using System;
using System.Windows.Forms;
using DataToolBox;
using ToolInterfaces;

namespace DataFrontEnd
{
	/// <summary>
	/// Summary description for ExplorerRendererBars.
	/// </summary>
	public class ExplorerRendererBars
	{
		private System.Windows.Forms.ToolTip toolTip1;

		private System.Windows.Forms.ToolStrip toolStripDisplay;
		private int StartIndexForRendererItems;

		/// <summary>
		/// This function creates all the buttones required for a Renderer
		/// </summary>
		private void InstallRenderersButtons(IWorkspaceForm frm) 
		{
			foreach (RendererHandler rnd in frm.DataManager.Renderers.Values) 
			{
				if (rnd.Modes.Count > 0 ) 
				{
					ToolStripDropDownButton DDBtn= new ToolStripDropDownButton(rnd.Label, rnd.Icon);
					DDBtn.ToolTipText = rnd.ContentDescription;
					DDBtn.Tag = rnd;
					toolStripDisplay.Items.Add(DDBtn);
					foreach (RendererMode mode in rnd.Modes) 
					{
						ToolStripMenuItem btnItem = new ToolStripMenuItem(mode.Description, mode.Icon);
						btnItem.Click += new EventHandler(ToolStripItem_Click);						
						btnItem.Name = mode.Name;
						btnItem.Tag = rnd;
						DDBtn.DropDownItems.Add(btnItem);
					}
				}
				else 
				{
					ToolStripButton btn = new ToolStripButton(rnd.Label, rnd.Icon );
					btn.ToolTipText = rnd.ContentDescription;
					btn.Click += new EventHandler(ToolStripItem_Click);						
					btn.Name = null; // No Modes here so name = null
					btn.Tag = rnd;
					toolStripDisplay.Items.Add(btn);
				}
			}

			toolStripDisplay.Items.Add(new ToolStripSeparator());
			StartIndexForRendererItems = toolStripDisplay.Items.Count;
		}

		private void ToolStripItem_Click(object sender, EventArgs e)
		{			
			ToolStripItem s = (ToolStripItem)sender;
			RendererChangedEventArgs a = new RendererChangedEventArgs();
			a.Renderer = (RendererHandler)s.Tag;
			a.Mode = s.Name;
			if ( RendererChanged != null) 
			{
				RendererChanged(this, a);
			}
		}

		/// <summary>
		/// Gets or Sets if this toolstrip is visible
		/// </summary>
		public bool Visible 
		{
			get {return toolStripDisplay.Visible; }
			set { toolStripDisplay.Visible = value;}
		}

		/// <summary>
		/// Gets the Itemcollection of the toolstrip
		/// </summary>
		public ToolStripItemCollection Items {
			get { return toolStripDisplay.Items; }
		}
		/// <summary>
		/// Occurs when a toolstrip item is clicked
		/// </summary>
		public event ToolStripItemClickedEventHandler ItemClicked {
			add { toolStripDisplay.ItemClicked +=value; }
			remove {toolStripDisplay.ItemClicked -= value;}
		}

		/// <summary>
		/// Handler signiture for EventhHandler with RendererChangedEventArgs
		/// </summary>
		public delegate void RendererChangedHandler(object sender, RendererChangedEventArgs hdl);
		/// <summary>
		/// An Eventhandler that gets raised when a renderer is changed
		/// </summary>
		public event RendererChangedHandler RendererChanged;

		/// <summary>
		/// EventArgs for the RendererBar's RendererChangedevent
		/// </summary>
		public class RendererChangedEventArgs 
		{
			/// <summary>
			/// The new renderer
			/// </summary>
			public RendererHandler Renderer;

			/// <summary>
			/// The renderermode active
			/// </summary>
			public string Mode;

			/// <summary>
			/// Ctor
			/// </summary>
			public RendererChangedEventArgs() 
			{
				Renderer = null;
				Mode = null;
			}
		}


		/// <summary>
		/// Creates the renderer bar and attaches it to the given workspace form
		/// </summary>
		public void BindToWorkspaceForm(IWorkspaceForm frm)
		{
			this.toolTip1 = new ToolTip();

			this.toolStripDisplay = new ToolStrip();
			this.toolStripDisplay.SuspendLayout();
			// 
			// DisplayToolbar
			// 
			this.toolStripDisplay.Location = new System.Drawing.Point(300, 0);
			this.toolStripDisplay.Name = "RendererBar";
			this.toolStripDisplay.Size = new System.Drawing.Size(300, 25);
			this.toolStripDisplay.TabIndex = 0;
			this.toolStripDisplay.Text = "RendererBar";

			this.InstallRenderersButtons(frm);

			frm.ToolBars = this.toolStripDisplay;

			
			this.toolStripDisplay.ResumeLayout(false);
			this.toolStripDisplay.PerformLayout();

			frm.Workspace.InitializeToolStrip(this.toolStripDisplay);

		}

		/// <summary>
		/// Removes all items added after the renderer buttons
		/// </summary>
		public void ClearRendererItems() 
		{
			// Clear out all items added before
			int MaximumIndex = toolStripDisplay.Items.Count;
			if (MaximumIndex > StartIndexForRendererItems ) 
			{
				do 
				{
					MaximumIndex--;
					toolStripDisplay.Items.RemoveAt(MaximumIndex);

				} while (MaximumIndex > StartIndexForRendererItems );
			}
		}

		/// <summary>
		/// Add items to the rendererbar
		/// </summary>
		public void AddRendererItems(ToolStripItem[] Items)
		{
			toolStripDisplay.Items.AddRange(Items);
		}

	}
}
