/*
 * A multi-view explorer window that hosts several renderer forms in a docking container inside the
 * right panel of the split container. Views come from three places: the multiview definition for
 * the root item, the renderer toolbar, or a saved layout restored when the window is shown. Each
 * form gets a Guid, and DockForms maps that Guid to the form's renderer name, mode and title. On
 * closing, that map is saved with the workspace form layout and the serializer writes the dock
 * state file; on showing, FormFactory uses the map to rebuild each form. The selection,
 * drag-and-drop and root-change events of every created renderer go to the same explorer handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using DataToolBox;
using ToolInterfaces;
using Crom.Controls.Docking;
namespace DataFrontEnd
{
	public class DBExplorerMV : DBExplorer
	{

		/// <summary>
		/// The docking host placed in splitContainer1.Panel2; every renderer form lives in it.
		/// </summary>
		private DockContainer dockContainer1;
		private DockStateSerializer serializer;
		/// <summary>
		/// Maps each docked form's Guid to its DBExplorerDockPrefs. Entries are removed when a form
		/// closes, and the whole table is replaced by the layout restored in Hdl_DBExplorer_Shown.
		/// </summary>
		private Hashtable DockForms;


		#region Constructions
		/// <summary>
		/// Replaces the current views: it removes and disposes every tracked form, then creates one
		/// form per view that has a renderer. Finally it raises a root change so the new renderers
		/// show the root's children.
		/// </summary>
		private void ApplyMultiview(DataToolBox.MultiviewDef mv)
		{

			foreach(Guid formId in DockForms.Keys)
			{

				DockableFormInfo frmi = dockContainer1.GetFormInfo(formId);
				if (frmi != null)
				{
				   dockContainer1.Remove(frmi);
				   RendererContainerForm frm = (RendererContainerForm) frmi.DockableForm;
				   if (frm!=null)
						frm.Dispose();

				}

			}
			// The map is cleared only after the loop; CreateDockableForm then refills it.
			DockForms.Clear();

			foreach (ViewDef v in mv.Views)
			{

				if (v.renderer != null)
				{
					CreateDockableForm(v);
				}

			}

			IWorkspaceForm.DisplayEventArgs e = new IWorkspaceForm.DisplayEventArgs(this.myRootItem);
			e.DisplayedItems = this.Manager.GetChildNodes(this.myRootItem);
			raise_OnRootChanged(this, e);
			e.Dispose();
		}

		/// <summary>
		/// Builds a container form, sizes it, wires its renderer events, derives its Guid, records
		/// its prefs, then adds and docks it. A width or height of zero or less leaves the form's
		/// default size.
		/// </summary>
		RendererContainerForm CreateDockableForm(ViewDef v)
		{
			RendererContainerForm frm = new RendererContainerForm(this,v, Profile);

			int width = v.width;
			if (width > 0)
				frm.Width = width;


			int height = v.height;
			if (height > 0)
				frm.Height = height;

			RendererInterfaces.IRenderer rend = frm.Renderer;

			rend.ItemSelectionChanged += new IWorkspaceForm.SelectionEventHandler(this.Hdl_SelectionChange);
			rend.ItemDrag += new IWorkspaceForm.DragDropEventHandler(this.Hdl_DnD_ItemDrag);
			rend.Drop += new IWorkspaceForm.DragDropEventHandler(this.Hdl_DnD_Drop);
			rend.DragOver += new IWorkspaceForm.DragDropEventHandler(this.Hdl_DnD_DragOver);
			rend.RootItemChanged += new IWorkspaceForm.DisplayEventHandler(this.Hdl_RootItem);

			// Data1 is the source name hash. Data2 and Data3 are the high and low 16 bits of the
			// renderer name hash, so 0x12345678 gives 0x1234 and 0x5678. Data4 holds the current
			// form count big-endian (2 gives 0,0,0,2), then the mode hash or four zeros. Two views
			// of the same renderer and mode differ only through that count.
			Guid g;

			uint srcguid = (uint)Source.Name.GetHashCode();
			uint rendguid = (uint)v.renderer.Name.GetHashCode();
			byte[] buffer = new byte[8];
			buffer[0] = (byte)((dockContainer1.Count >> 24) & 0xFF);
			buffer[1] = (byte)((dockContainer1.Count >> 16) & 0xFF);
			buffer[2] = (byte)((dockContainer1.Count >> 8) & 0xFF);
			buffer[3] = (byte)(dockContainer1.Count & 0xFF);
			if (string.IsNullOrEmpty(v.mode) == false)
			{
				uint hshAttr = (uint)v.mode.GetHashCode();
				buffer[4] = (byte)((hshAttr >> 24) & 0xFF);
				buffer[5] = (byte)((hshAttr >> 16) & 0xFF);
				buffer[6] = (byte)((hshAttr >> 8) & 0xFF);
				buffer[7] = (byte)(hshAttr & 0xFF);
			}
			else
			{
				for (int k=4;k<8;k++)
					buffer[k]=0;
			}
			g = new Guid((int)srcguid,(short)(rendguid>>16),(short)rendguid,buffer);


			// The Hashtable indexer adds the entry, or replaces it if the Guid is already present.
			DockForms[g] = new DBExplorerDockPrefs(v.renderer.Name,v.mode,v.title);
			DockableFormInfo winf = dockContainer1.Add(frm,
			zAllowedDock.All, g);
			dockContainer1.DockForm(winf, v.position, zDockMode.Normal);
			// Auto-hide is applied after docking at the view's position.
			dockContainer1.SetAutoHide( winf, v.autohide);

			return frm;
		}


		#endregion

		/// <summary>
		/// Must run after InitializeComponent, because it adds the container to
		/// splitContainer1.Panel2.
		/// </summary>
		private void InitializeAdditionalComponent()
		{
			dockContainer1 = new DockContainer();
			this.dockContainer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
			this.dockContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dockContainer1.Location = new System.Drawing.Point(0, 0);
			this.dockContainer1.Name = "dockContainer1";
			this.dockContainer1.Size = new System.Drawing.Size(600, 322);
			this.dockContainer1.TabIndex = 0;

			dockContainer1.PreviewRenderer = new DockFormPreview();
			this.dockContainer1.ShowContextMenu += new EventHandler<FormContextMenuEventArgs>(this.OnDockerShowContextMenu);
			this.dockContainer1.FormClosed += new EventHandler<FormEventArgs>(this.OnFormClosed);
			this.dockContainer1.FormClosing += new EventHandler<DockableFormClosingEventArgs>(this.OnFormClosing);

			this.splitContainer1.Panel2.Controls.Add(dockContainer1);

			this.serializer = new DockStateSerializer(this.dockContainer1);



			// Each workspace directory and database file pair gets its own dock state file, named
			// from the two hashes in hex; a hash of -1 prints as FFFFFFFF.
			serializer.SavePath = string.Format(@"{0}\{1:X}-{2:X}-DockForms.conf", UserProfile.ProfilesPath
				,DataToolBox.WorkspaceDef.WorkspaceDirectory.GetHashCode(),Database.Source.FileName.GetHashCode());


			ToolStripMenuItem mnuDock = new System.Windows.Forms.ToolStripMenuItem();
			mnuDock.Text = "Dock form";
			mnuDock.Click += new EventHandler(this.OnDockForm);

			ToolStripMenuItem mnuUndock = new ToolStripMenuItem();
			mnuUndock.Text ="Undock form";
			mnuUndock.Click += new EventHandler(this.OnUndockForm);

			// One menu is shared by all docked forms; the form it acts on travels in its Tag.
			this.ContextMenuStrip = new ContextMenuStrip();
			this.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { mnuDock, mnuUndock });


		}

		#region Event handlers
		/// <summary>
		/// A renderer picked on the toolbar becomes a new fill-docked form. Its title is the label
		/// plus the mode, so "Grid" with mode "compact" becomes "Grid [compact]". The root change
		/// afterwards lets the new renderer load the root's children.
		/// </summary>
		private void Hdl_ExplorerRendererBars_RendererChanged(object sender, ExplorerRendererBars.RendererChangedEventArgs e)
		{
			ViewDef vdef = new ViewDef(e.Renderer);
			vdef.mode = e.Mode;
			vdef.position = DockStyle.Fill;
			vdef.title = vdef.renderer.Label;
			if (string.IsNullOrEmpty(vdef.mode)==false)
				vdef.title += string.Format(" [{0}]", vdef.mode);

			CreateDockableForm(vdef);

			IWorkspaceForm.DisplayEventArgs de = new IWorkspaceForm.DisplayEventArgs(this.myRootItem);
			de.DisplayedItems = this.Manager.GetChildNodes(this.myRootItem);
			raise_OnRootChanged(this, de);
			de.Dispose();
		}

		void OnDockerShowContextMenu(object sender, FormContextMenuEventArgs e)
		{
			DockableFormInfo frmi = dockContainer1.GetFormInfo(e.Form);
			// Stores the form info in the Tag for OnDockForm and OnUndockForm to read.
			ContextMenuStrip.Tag = frmi;
			System.Drawing.Point p = e.MenuLocation;
			ContextMenuStrip.Show(e.Form, p);
		}

		void OnDockForm(object sender, EventArgs e)
		{
			// The item's Owner is the shared ContextMenuStrip, whose Tag was set when the menu
			// opened.
			DockableFormInfo frmi = (DockableFormInfo)((ToolStripMenuItem)sender).Owner.Tag;
			dockContainer1.DockForm(frmi, DockStyle.Fill, zDockMode.Normal);
		}

		void OnUndockForm(object sender, EventArgs e)
		{
			DockableFormInfo frmi = (DockableFormInfo)((ToolStripMenuItem)sender).Owner.Tag;
			// The form is undocked into a fixed 200 by 200 rectangle near the origin.
			Rectangle r = new Rectangle(2, 2, 200, 200);
			dockContainer1.Undock(frmi, r);
		}


		void OnFormClosing(object sender, DockableFormClosingEventArgs e)
		{
			Guid id = dockContainer1.GetFormInfo(e.Form).Id;
			// Dropping the entry keeps a closed view out of the saved layout, so it is not rebuilt
			// later.
			DockForms.Remove(id);

		}
		void OnFormClosed(object sender, FormEventArgs e)
		{
			e.Form.Close();
			RendererContainerForm frm = (RendererContainerForm)e.Form;
			if (frm!=null)
				frm.Dispose();

		}

		/// <summary>
		/// The serializer calls this for each saved Guid. If the renderer is still registered in
		/// GMan.Renderers, the form is rebuilt with the same event wiring as CreateDockableForm.
		/// Otherwise a placeholder is made with no renderer or profile, titled with the renderer
		/// name. An unknown Guid returns null.
		/// </summary>
		System.Windows.Forms.Form FormFactory(Guid frm_guid)
		{
			DBExplorerDockPrefs pref = (DBExplorerDockPrefs)DockForms[frm_guid];
			RendererContainerForm frm = null;

			if (pref != null)
			{

				RendererHandler rend = (RendererHandler)this.GMan.Renderers[pref.RendererName];
				if (rend != null)
				{
					ViewDef v = new ViewDef(rend);
					v.mode = pref.Mode;
					v.title = pref.Title;
					frm = new RendererContainerForm(this,v, Profile);
					RendererInterfaces.IRenderer r = frm.Renderer;
					r.ItemSelectionChanged += new IWorkspaceForm.SelectionEventHandler(this.Hdl_SelectionChange);
					r.ItemDrag += new IWorkspaceForm.DragDropEventHandler(this.Hdl_DnD_ItemDrag);
					r.Drop += new IWorkspaceForm.DragDropEventHandler(this.Hdl_DnD_Drop);
					r.DragOver += new IWorkspaceForm.DragDropEventHandler(this.Hdl_DnD_DragOver);
					r.RootItemChanged += new IWorkspaceForm.DisplayEventHandler(this.Hdl_RootItem);

				}

				else
				{
					ViewDef v = new ViewDef(null);
					v.title = pref.RendererName;
					frm = new RendererContainerForm(this,v, null);
				}




			}

			return frm;
		}

		void Hdl_DBExplorer_Shown(object sender, EventArgs e)
		{
			base.Hdl_DBExplorer_Shown(sender, e);
			{
				// The key must match the one used in Hdl_DBExplorer_FormClosing.
				Hashtable layout = (Hashtable)this.myWorkspace.RestoreFormLayout("_DBEXPLORER_" + "MV" + this.Manager.Name, this);

				if (layout != null)
				{
					// The restored table must be in place before Load, since FormFactory reads it.
					this.DockForms = layout;
					try
					{
						// Any failure while loading the dock state is ignored, so the window still
						// opens.
						serializer.Load(true, FormFactory);
					}
					catch (Exception)
					{
					}
				}
					
			}

			IWorkspaceForm.DisplayEventArgs de = new IWorkspaceForm.DisplayEventArgs(this.myRootItem);
			de.DisplayedItems = this.Manager.GetChildNodes(this.myRootItem);
			raise_OnRootChanged(this, de);
			de.Dispose();
		}

		void Hdl_DBExplorer_FormClosing(object sender, FormClosingEventArgs e)
		{
			base.Hdl_DBExplorer_FormClosing(sender, e);
			try
			{
				// The dock state is written first and its failures are ignored, so the prefs table
				// below is still saved.
				serializer.Save();
			}
			catch (Exception)
			{
			}
			this.myWorkspace.SaveFormLayout("_DBEXPLORER_" + "MV" + this.Manager.Name, this, DockForms);

		}
		#endregion


		#region Constructions
		/// <summary>
		/// Fields are set before the three initializers, which depend on them. If any step throws,
		/// the finally block disposes the form and the exception still propagates.
		/// </summary>
		public DBExplorerMV(IWorkspace wrk, DatabaseHandler DBHandler, UserProfile UsrProf, XmlNode Item)
		{
			bool bSuccessfullLoad = false;
			try
			{
				this.myWorkspace = wrk;
				this.DB = DBHandler;
				this.Manager = DBHandler.Model;
				this.Source = DBHandler.SourceHandler;
				this.Profile = UsrProf;
				this.RendererItems = new IWorkspaceForm.ToolBarItemCollection();
				this.GMan = (GeneralManager)this.Manager.Container;
				this.UserSelection = new ArrayList ();
				this.DockForms = new Hashtable();

				InitializeComponent();
				InitializeAdditionalComponent();
				InitializeEventHandlers();

				RenderersButtons.RendererChanged += new ExplorerRendererBars.RendererChangedHandler(Hdl_ExplorerRendererBars_RendererChanged);


				this.Shown += new System.EventHandler(this.Hdl_DBExplorer_Shown);
				this.FormClosing += new FormClosingEventHandler(Hdl_DBExplorer_FormClosing);

				this.Name = this.Manager.Name;
				if (string.IsNullOrEmpty(this.Manager.Label))
					this.Text = this.Manager.Name;
				else
					this.Text = this.Manager.Label;
				// The first image of the manager's icon list is converted through a Bitmap to an
				// icon handle.
				if (this.Manager.Icons.Images.Count > 0)
				{
					/* Conversion to handle alphachannel */
					IntPtr Hicon = new Bitmap(this.Manager.Icons.Images[0]).GetHicon();
					this.Icon = System.Drawing.Icon.FromHandle(Hicon);
				}

				myRootItem = Item;

				bSuccessfullLoad = true;
			}
			finally
			{
				if (bSuccessfullLoad == false)
				{
					base.Dispose(true);
				}
			}


		}
		#endregion

		public override System.Xml.XmlNode RootItem
		{
			set
			{

				// A null or detached node falls back to the document element. The document element
				// passes this test itself, because its parent is the XmlDocument.
				if (value!=null && value.ParentNode != null )
				{
					myRootItem = value;
				}
				else
				{
					myRootItem = Source.Data.DocumentElement;
				}


				this.UserSelection.Clear();
				// A null value leaves the selection empty even though the root falls back.
				if (value != null)
					this.UserSelection.Add(myRootItem);


				IWorkspaceForm.SelectionEventArgs ea1 = new IWorkspaceForm.SelectionEventArgs(this.UserSelection);
				raise_OnSelectionChanged(this, ea1);

				MultiviewDef mv = this.Manager.GetMultiviewDefinition(myRootItem);
				// an explorer opened on an item has no views yet: it takes those of its nearest parent that has some
				for (XmlNode n = myRootItem.ParentNode; mv == null && DockForms.Count == 0 && n is XmlElement; n = n.ParentNode)
					mv = this.Manager.GetMultiviewDefinition(n);
				// With a definition that has views, all forms are rebuilt; otherwise the existing
				// renderers are just refreshed with the root's children.
				if (mv != null && mv.Views != null)
				{
					ApplyMultiview(mv);
				}
				else
				{
					IWorkspaceForm.DisplayEventArgs ea = new IWorkspaceForm.DisplayEventArgs(this.myRootItem);
					ea.DisplayedItems = this.Manager.GetChildNodes(this.myRootItem);
					raise_OnRootChanged(this, ea);
					ea.Dispose();
				}
				RefreshContextMenu();
				RefreshStatusLbl();
			}
		}


	}
}
