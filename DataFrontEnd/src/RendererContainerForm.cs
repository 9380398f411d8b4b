/*
 * Hosts a single renderer in a form that acts as a child view of a parent workspace form. The
 * constructor subscribes to the parent's item and root events, then builds a RendererContext whose
 * data packet wraps the parent's root item. It then initializes the renderer and applies the
 * stored user settings. Item and root events from the parent are filtered by ContentName and
 * re-raised to this form's own subscribers. Selection, clipboard, paste and refresh events, view
 * flags and data accessors pass straight through to the parent. On closing, the renderer's
 * settings are written back into the user profile; on disposal, the renderer is terminated and the
 * parent subscriptions are removed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DataToolBox;
using ToolInterfaces;
using RendererInterfaces;

namespace DataFrontEnd
{
	public class RendererContainerForm : System.Windows.Forms.Form , IWorkspaceForm
	{
		private System.Windows.Forms.Panel MainPanel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays null when the view definition has no renderer; every member that reads it checks
		/// for null first.
		/// </summary>
		private RendererContext RenderingContext;
		/// <summary>
		/// Holds the profile whose RendererSettings are read in the constructor and replaced in
		/// FormClosing; it is assigned only when a renderer exists.
		/// </summary>
		private UserProfile Profile;
        /// <summary>
        /// The parent workspace form; most properties and the selection, clipboard, paste and
        /// refresh events forward to it, so it must be set before any of them is used.
        /// </summary>
        private IWorkspaceForm parent_form;
        #region Event Handling
		// deleguating event handling to parent
		#region ItemAdded
		public virtual event IWorkspaceForm.ItemEventHandler ItemAdded 
		{
			add { OnItemAdded += value; } 
			remove { OnItemAdded -= value; }
		}
		/// <summary>
		/// Backing event for ItemAdded. Hdl_ItemCreated raises it after filtering, and it fires for
		/// items the parent adds as well as items it undeletes.
		/// </summary>
		private event IWorkspaceForm.ItemEventHandler OnItemAdded;
        protected void raise_OnItemAdded(object sender, IWorkspaceForm.ItemEventArgs e)
        {
            if (OnItemAdded != null)
                OnItemAdded(sender,e);
        }
        #endregion
        #region ItemChanged
		public virtual event IWorkspaceForm.ItemEventHandler ItemChanged
		{
			add { OnItemChanged += value; } 
			remove { OnItemChanged -= value; }
		}
		private event IWorkspaceForm.ItemEventHandler OnItemChanged;
		protected void raise_OnItemChanged(object sender, IWorkspaceForm.ItemEventArgs e)
		{
			if(OnItemChanged != null)
				OnItemChanged(sender,e);
		}
        #endregion
        #region ItemDeleted
		public virtual event IWorkspaceForm.ItemEventHandler ItemDeleted {
			add { OnItemDeleted += value; } 
			remove { OnItemDeleted -= value; }
		}
		private event IWorkspaceForm.ItemEventHandler OnItemDeleted;
		protected void raise_OnItemDeleted(object sender, IWorkspaceForm.ItemEventArgs e)
		{
			if(OnItemDeleted != null)
				OnItemDeleted(sender,e);
		}
        #endregion
        #region ItemUnDeleted
		public virtual event IWorkspaceForm.ItemEventHandler ItemUnDeleted 
		{
			add { OnItemUnDeleted += value; } 
			remove { OnItemUnDeleted -= value; }
		}
		private event IWorkspaceForm.ItemEventHandler OnItemUnDeleted;
		protected void raise_OnItemUnDeleted(object sender, IWorkspaceForm.ItemEventArgs e)
		{
			if(OnItemUnDeleted != null)
				OnItemUnDeleted(sender,e);
		}
        #endregion
        #region RootItemChanged
		public virtual event IWorkspaceForm.DisplayEventHandler RootItemChanged
		{
			add { OnRootChanged += value; } 
			remove { OnRootChanged -= value; }
		}
        /// <summary>
        /// The node name this view shows. When it is null or empty, no filtering is applied and
        /// every parent item or root event is passed on unchanged.
        /// </summary>
        private string ContentName;
		private event IWorkspaceForm.DisplayEventHandler OnRootChanged;
		protected void raise_OnRootChanged(object sender, IWorkspaceForm.DisplayEventArgs e)
		{
			if(OnRootChanged != null)
				OnRootChanged(sender,e);
		}
        #endregion
        #region SelectionChanged
        public virtual event IWorkspaceForm.SelectionEventHandler SelectionChanged
        {
            // Handlers are attached directly to the parent, so they receive the parent's events
            // unfiltered and with the parent's sender.
            add { parent_form.SelectionChanged += value; }
            remove { parent_form.SelectionChanged -= value; }
        }
        #endregion
        #region ClipBoard
        public virtual event IWorkspaceForm.SelectionEventHandler ClipboardChanged
        {
            add { parent_form.ClipboardChanged += value; }
            remove { parent_form.ClipboardChanged -= value; }
        }
        #endregion
        #region SelectionPaste
        public virtual event IWorkspaceForm.SelectionEventHandler SelectionPaste
        {
            add { parent_form.SelectionPaste += value; }
            remove { parent_form.SelectionPaste -= value; }
        }
        #endregion
        #region Refresh
        public virtual event IWorkspaceForm.EventHandler Refresh
        {
            add { parent_form.Refresh += value; }
            remove { parent_form.Refresh -= value; }
        }
        #endregion

        /// <summary>
        /// These delegates are kept in fields so Terminate can detach exactly the instances the
        /// constructor attached.
        /// </summary>
        private IWorkspaceForm.ItemEventHandler ich_hdl;
        private IWorkspaceForm.ItemEventHandler icr_hdl;
        private IWorkspaceForm.DisplayEventHandler ric_hdl;
        private IWorkspaceForm.ItemEventHandler icd_hdl;
		#endregion
		#region View state
        public virtual bool RenderersVisible
        {
            get
            {
                return parent_form.RenderersVisible;
            }
            set
            {
                parent_form.RenderersVisible = value;
            }
        }

        public virtual bool ToolBarVisible
        {
            get
            {
                return parent_form.ToolBarVisible;
            }
            set
            {
                parent_form.ToolBarVisible = value;
            }
        }

        public virtual bool TreeVisible
        {
            get
            {
                return parent_form.TreeVisible;

            }
            set
            {
                parent_form.TreeVisible = value;
            }
        }
		#endregion
        #region IDataManager implementation
        public virtual IDataManager DataManager
        {
            get { return parent_form.DataManager; }
        }

        public virtual ToolInterfaces.IDataModel Model
        {
            get { return parent_form.Model; }
        }

        public virtual ToolInterfaces.IDatabase Database
        {
            get { return parent_form.Database; }
        }

        public virtual IWorkspace Workspace
        {
            get
            {
                return parent_form.Workspace;
            }
        }

        #endregion

        public virtual ContextMenuStrip RendererContextMenu
        {
            get
            {
                return parent_form.RendererContextMenu;
            }
        }

        public virtual IWorkspaceForm.ToolBarItemCollection ToolBarItems
        {
            get { return parent_form.ToolBarItems; }
        }

        public virtual ToolStrip ToolBars
        {
            set { parent_form.ToolBars = value; }
        }

        public virtual System.Windows.Forms.ToolTip Tip
        {
            get { return parent_form.Tip; }
        }

        public virtual XmlNode RootItem
        {
            get
            {
                return parent_form.RootItem;
            }
        }

        #region Construction, destruction
        public RendererContainerForm(IWorkspaceForm frm, ViewDef v, UserProfile usrProf)
		{
            // Stays false if anything below throws, so the finally block disposes the partly built
            // form before the exception propagates. The finally block calls base.Dispose, which
            // bypasses this class's override and therefore Terminate.
            bool InitOK = false;

            try
            {
                InitializeComponent();

                parent_form = frm;

                ric_hdl = new IWorkspaceForm.DisplayEventHandler(Hdl_RootItem);
                icr_hdl = new IWorkspaceForm.ItemEventHandler(Hdl_ItemCreated);
                ich_hdl = new IWorkspaceForm.ItemEventHandler(Hdl_ItemChanged);
                icd_hdl = new IWorkspaceForm.ItemEventHandler(Hdl_ItemDeleted);

                frm.RootItemChanged += ric_hdl;
                frm.ItemAdded += icr_hdl;
                // Undeleted items reuse the creation handler, so this form's subscribers see them
                // as ItemAdded.
                frm.ItemUnDeleted += icr_hdl;
                frm.ItemChanged += ich_hdl;
                frm.ItemDeleted += icd_hdl;

                // A view definition without a renderer still yields a form that shows only an
                // explanatory title, and RenderingContext stays null.
                if (v.renderer != null)
                {
                    ContentName = v.nodename;
                    RenderingContext = new RendererContext(this);
                    RenderingContext.handler = v.renderer;
                    RenderingContext.ParentControl = MainPanel;

                    // The data packet starts as a one-element list holding the parent's current
                    // root item.
                    ArrayList l = new ArrayList();
                    l.Add(frm.RootItem);
                    DataPacket dp = new DataPacket(frm.DataManager, l);
                    RenderingContext.DataContext = dp;
                    RenderingContext.mode = v.mode;
                    RenderingContext.Menu = frm.RendererContextMenu;

                    // Init receives the context only after its handler, parent control, data, mode
                    // and menu are set; user settings and mode are applied afterward.
                    IRenderer r = RenderingContext.renderer;
                    r.Init(RenderingContext);
                    Profile = usrProf;
                    // Settings are looked up by the renderer handler's Name, the same key
                    // FormClosing writes back under.
                    r.ApplyUserSettings(usrProf.RendererSettings[v.renderer.Name]);
                    r.SetMode(v.mode, v.options); // Mode
                    this.Text = v.title; // Form Title

                    RendererHandler h = v.renderer;
                    if (h.Icon != null)
                    {
                        // The handler's image is converted through a bitmap to an icon handle that
                        // becomes the form's icon.
                        IntPtr icHandle = new Bitmap(h.Icon).GetHicon();
                        this.Icon = Icon.FromHandle(icHandle);
                    }

                    // A menu strip docked at the top holds the toolbar items the parent supplies
                    // for this renderer; when Get returns null, the strip stays empty.
                    MenuStrip m = new MenuStrip();
                    m.Dock = DockStyle.Top;
                    Controls.Add(m);
                    ToolStripItem[] t = frm.ToolBarItems.Get(r);
                    if (t != null)
                    {
                        m.Items.AddRange(t);
                    }

                    InitOK = true;
                }
                else
                {
                    this.Text = @"Renderer " + v.title + " is not available";

                    InitOK = true;
                }

            }
            finally
            {
                if (!InitOK)
                    base.Dispose(true);
            }
		}

        public IRenderer Renderer
        {
            get
            {
                // Returns null when no renderer was configured for this view.
                RendererContext rc = RenderingContext;
                if (rc != null)
                {
                    return rc.renderer;
                }
                return null;
            }
        }

        public DataPacket DataContext
        {
            get
            {
                RendererContext rc = RenderingContext;
                if (rc != null)
                {
                    return rc.DataContext;
                }
                return null;
            }
            // The assignment is ignored when there is no renderer context.
            set
            {
                RendererContext rc = RenderingContext;
                if (rc != null)
                {
                    rc.DataContext = value;
                }
            }
        }

        /// <summary>
        /// Runs only from Dispose(true). It stops the renderer, disposes the designer components
        /// and detaches all five parent subscriptions so the parent's events no longer reach this
        /// form.
        /// </summary>
        private void Terminate()
        {
            RendererContext RenderingContext = this.RenderingContext;
            if (RenderingContext != null && RenderingContext.renderer != null)
            {
                RenderingContext.renderer.Terminate();
            }
            if (components != null)
            {
                components.Dispose();
            }

            parent_form.RootItemChanged -= ric_hdl;
            parent_form.ItemAdded -= icr_hdl;
            // ItemUnDeleted is detached with icr_hdl because the constructor attached that same
            // delegate to it.
            parent_form.ItemUnDeleted -= icr_hdl;
            parent_form.ItemChanged -= ich_hdl;
            parent_form.ItemDeleted -= icd_hdl;
        }

        /// <summary>
        /// Passes the event on when no ContentName is set or the new item's node name equals it.
        /// For example, with ContentName "a", a created "a" node is raised and a "b" node is
        /// dropped.
        /// </summary>
        void Hdl_ItemCreated(object sender, IWorkspaceForm.ItemEventArgs e)
        {
            if (string.IsNullOrEmpty(ContentName)
                || e.NewItem.Name == ContentName)
            {
                raise_OnItemAdded(sender, e);
            }
        }

        void Hdl_ItemChanged(object sender, IWorkspaceForm.ItemEventArgs e)
        {
            // Matches on the OldItem name, whereas creation matches on NewItem.
            if (string.IsNullOrEmpty(ContentName)
                || e.OldItem.Name == ContentName)
            {
                raise_OnItemChanged(sender, e);
            }
        }

        void Hdl_ItemDeleted(object sender, IWorkspaceForm.ItemEventArgs e)
        {
            if (string.IsNullOrEmpty(ContentName)
                || e.OldItem.Name == ContentName)
            {
                raise_OnItemDeleted(sender, e);
            }
        }

        /// <summary>
        /// With a ContentName, this builds new args that keep the parent item but only the
        /// displayed nodes of that name; for example, displayed nodes a, b, a with ContentName "a"
        /// yield a list of two. Otherwise, or when DisplayedItems is null, the original args are
        /// forwarded as they are.
        /// </summary>
        void Hdl_RootItem(object sender, IWorkspaceForm.DisplayEventArgs e)
        {
            IWorkspaceForm.DisplayEventArgs nE;
            if (!string.IsNullOrEmpty(ContentName) && e.DisplayedItems != null)
            {
                nE = new IWorkspaceForm.DisplayEventArgs();
                nE.ParentItem = e.ParentItem;
                nE.DisplayedItems = new ArrayList();
                foreach (XmlNode n in e.DisplayedItems)
                {
                    if (n.Name == ContentName)
                    {
                        nE.DisplayedItems.Add(n);
                    }
                }
            }
            else nE = e;
            raise_OnRootChanged(sender, nE);
        }
		#endregion
        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.MainPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// MainPanel
			// 
			this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainPanel.Location = new System.Drawing.Point(0, 0);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size(284, 264);
			this.MainPanel.TabIndex = 0;
			// 
			// RendererContainerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 264);
			this.Controls.Add(this.MainPanel);
			this.Name = "RendererContainerForm";
			this.Text = "RendererContainerForm";
			this.Shown += new System.EventHandler(this.RendererContainerForm_FormShown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RendererContainerForm_FormClosing);
			this.ResumeLayout(false);

		}
		#endregion
		#region EventHandling
        /// <summary>
        /// Applies the stored mode again once the form is visible; the constructor already called
        /// SetMode with options, and this call passes only the mode.
        /// </summary>
        private void RendererContainerForm_FormShown(object sender, System.EventArgs e)
		{
            RendererContext RenderingContext = this.RenderingContext;
            if (RenderingContext != null)
            {
                // This could fail (Renderer)
                RenderingContext.renderer.SetMode(RenderingContext.mode);
            }
		}

        private void RendererContainerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
            RendererContext RenderingContext = this.RenderingContext;
            if (RenderingContext != null)
            {
                // Only a non-null settings object replaces the profile entry; any existing entry
                // under the handler's name is removed before the new one is added.
                object o = RenderingContext.renderer.GetUserSettings();
                if (o != null)
                {
                    if (Profile.RendererSettings[RenderingContext.handler.Name] != null)
                        Profile.RendererSettings.Remove(RenderingContext.handler.Name);
                    Profile.RendererSettings.Add(RenderingContext.handler.Name, o);
                }
                // The handler is cleared only after its Name has served as the settings key above.
                RenderingContext.handler = null; // This could fail (if renderer did not load)

            }
		}
		#endregion

        /// <summary>
        /// The attribute opts this method into handling process-corrupted-state exceptions raised
        /// during disposal.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block ensures base disposal runs even if Terminate throws.
                try
                {
                    Terminate();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // This is the finalizer path: Terminate is skipped, so neither the renderer nor
                // the parent subscriptions are touched.
                base.Dispose(disposing);
            }
        }
    }
}
