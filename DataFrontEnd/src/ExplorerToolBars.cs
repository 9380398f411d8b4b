/*
 * Builds and maintains the toolbar of an explorer form that is bound through IWorkspaceForm.
 * BindToWorkspaceForm creates the fixed buttons and, when the database is writable, adds per-model
 * buttons for links, items and series. It then subscribes to the form's selection, root-item,
 * clipboard and refresh events, which drive UpdateToolBarButtons and UpdateItemAndLinkButtons to
 * show, hide, enable and disable buttons from the selection, the displayed item's model node,
 * write access and workspace rights. Clicks reach callers either through events whose accessors
 * attach straight to a button's Click, or through NewItemRequested, NewSeriesRequested and
 * NewLinkRequested carrying the button's ButtonInfo. BindToWorkspaceForm must run before any other
 * member, because the strip and buttons are created there, and Dispose removes the form
 * subscriptions.
 */
namespace DataFrontEnd
{
	/// <summary>
	/// Owns one ToolStrip for one bound form; IDisposable is used to detach the handlers this
	/// toolbar subscribed on that form.
	/// </summary>
	public class ExplorerToolBars : System.IDisposable
    {
        /// <summary>
        /// Node last reported by the form's RootItemChanged event; UpdateItemAndLinkButtons reads
        /// it to decide whether Go to parent can be enabled.
        /// </summary>
        System.Xml.XmlNode CurrentRootItem;

        /// <summary>
        /// Data manager taken from frm.Model at binding; it supplies the ITEM and SERIES model
        /// nodes, their icons, and the lookups that resolve REFERSTO names.
        /// </summary>
        DataToolBox.DataManager Manager;

        /// <summary>
        /// Holds only the dynamically created link, item and series buttons, never the fixed ones,
        /// so UpdateItemAndLinkButtons can show or hide them as a group.
        /// </summary>
        System.Collections.ArrayList Buttons;

        /// <summary>
        /// Form this toolbar is bound to, kept so its events can be unsubscribed later.
        /// </summary>
        ToolInterfaces.IWorkspaceForm Owner;

        /// <summary>
        /// The four handler delegates are kept in fields so that the very same instances subscribed
        /// in BindToWorkspaceForm can be removed in UnbindFromWorkspaceForm.
        /// </summary>
        ToolInterfaces.IWorkspaceForm.SelectionEventHandler SelectionChangedHandler;
        
        ToolInterfaces.IWorkspaceForm.DisplayEventHandler RootItemChangedHandler;
        
        ToolInterfaces.IWorkspaceForm.SelectionEventHandler ClipboardChangedHandler;

        ToolInterfaces.IWorkspaceForm.EventHandler RefreshHandler;

        System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnAddFolder;
        private System.Windows.Forms.ToolStripButton btnEditItem;
        private System.Windows.Forms.ToolStripButton btnDeleteItem;
        private System.Windows.Forms.ToolStripButton btnPrintItem;
        private System.Windows.Forms.ToolStripButton btnShowTarget;
        private System.Windows.Forms.ToolStripButton btnGoToParent;
        private System.Windows.Forms.ToolStripButton btnCopy;
        private System.Windows.Forms.ToolStripButton btnCut;
        private System.Windows.Forms.ToolStripButton btnPaste;
        private System.Windows.Forms.ToolStripButton btnWhereUsed;
        private System.Windows.Forms.ToolStripSeparator separator;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ToolStripSeparator separator3;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ToolStripButton btnHistory;
        private System.Windows.Forms.ToolStripButton btnShowTree;
        
        /// <summary>
        /// Adds one drop-down button per LINK node of the database model whose DATAMODEL names a
        /// manager known to the general manager and whose NODENAME resolves to a model node in it.
        /// The button id joins the target manager's name and the node name, so the ContainsKey
        /// check keeps one button per pair; with several data sources only the first source's
        /// document element is stored in ButtonInfo.Item.
        /// </summary>
        private void InstallLinksButtons (ToolInterfaces.IWorkspaceForm frm)
        {
			ButtonInfo info;
			System.Windows.Forms.ToolStripDropDownButton btn;
			DataToolBox.GeneralManager mgr = (DataToolBox.GeneralManager) frm.DataManager;
			System.Xml.XmlNode target;
			DataToolBox.DataManager link_mgr;
			System.String name;
			System.String tgt;
			System.String id;
			
			foreach (System.Xml.XmlNode link in ((DataToolBox.DatabaseHandler) frm.Database).Model.Model.SelectNodes ("//madcat:LINK", DataToolBox.DataManager.NamespaceManager))
			{
				// When the named data model yields no manager, the link is skipped and no button
				// is made.
				link_mgr = mgr.GetDataManagerByName (link.Attributes["DATAMODEL"].Value);
				if (link_mgr != null)
				{
					foreach (DataToolBox.DataSource source in link_mgr.Databases)
                    {
						name = link.Attributes["NODENAME"].Value;
						// The target model node is looked up in the linked manager by the link's
						// NODENAME; a null result skips this source.
						target = link_mgr.GetModelByName (name);
						if (target != null)
						{
							id = System.String.Format ("btnLink{0}{1}", link_mgr.Name, name);
							info = new ButtonInfo ();
							if (toolStrip1.Items.ContainsKey (id) == false)
							{
								tgt = target.Attributes["NODENAME"].Value;
								// For a SERIES target, a link name equal to the series NODENAME
								// plus a trailing S means a link to the series itself; for example
								// target BOOK with link BOOKS gets the series caption, while link
								// BOOK gets the item-of-series caption.
								if (target.Name == "SERIES")
								{
									if (name == (tgt + "S"))
									{
										btn = new System.Windows.Forms.ToolStripDropDownButton ("Add a link to series " + target.Attributes["NAME"].Value + " of " + link_mgr.Label);
									}
									else
									{
										btn = new System.Windows.Forms.ToolStripDropDownButton ("Add a link to item of series " + target.Attributes["NAME"].Value + " of " + link_mgr.Label);
									}
								}
								else
								{
									btn = new System.Windows.Forms.ToolStripDropDownButton ("Add a link to " + target.Attributes["NAME"].Value + " of " + link_mgr.Label);
								}
								// The link request is raised on DropDownOpening rather than on
								// Click, with the drop-down button itself as sender.
								btn.DropDownOpening += new System.EventHandler (ToolStrip_SelectLink_Click);
								info.Type = ButtonTypes.Link;
								info.Manager = link_mgr;
								info.TargetNodeName = name;
								// Item holds the document element of the current source's data,
								// next to the manager and node name that identify the link kind.
								info.Item = source.Data.DocumentElement;
								btn.Name = id;
								btn.Tag = info;
								// Image style is set first and switched to Text when the linked
								// manager has no icon keyed by the target's NODENAME, so the
								// button still shows its caption.
								btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
								if (link_mgr.Icons.Images.ContainsKey (tgt))
								{
									btn.Image = link_mgr.Icons.Images[tgt];
									btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
								}
								else
								{
									btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
								}
								btn.ImageTransparentColor = System.Drawing.Color.Magenta;
								toolStrip1.Items.Add (btn);
								// Recording the button in Buttons puts it under the visibility
								// rules of UpdateItemAndLinkButtons.
								Buttons.Add (btn);
							}
						}
					}
				}
			}
        }
        
        /// <summary>
        /// Adds one button per ITEM node of Manager's model that has a NODENAME attribute; nodes
        /// without it are skipped. The NODENAME is at once the button name, the icon key and the
        /// object name later passed to IsAccessGranted with ADD. Clicks raise NewItemRequested with
        /// the ITEM node.
        /// </summary>
        private void InstallItemsButtons (ToolInterfaces.IWorkspaceForm frm)
        {
            System.Windows.Forms.ToolStripItem btn;
            System.String id = null;
            System.String name = null;
            ButtonInfo info;
			System.Xml.XmlAttribute attr;
            DataToolBox.DataManager mgr = (DataToolBox.DataManager) frm.Model;

            foreach (System.Xml.XmlNode item in Manager.Model.SelectNodes ("//madcat:ITEM", DataToolBox.DataManager.NamespaceManager))
            {
            	// id is reset for each node so a node without NODENAME cannot reuse the previous
            	// node's id and create a duplicate button.
            	id = null;
            	attr = item.Attributes["NODENAME"];
            	if (attr != null)
				{
					id = attr.Value;
					name = item.Attributes["NAME"].Value;
				}
				if (id != null)
				{
					// Items.Add with a string creates and appends a button captioned with the id;
					// the caption is replaced by the descriptive text below.
					btn = toolStrip1.Items.Add (id);
				}
				else
				{
					btn = null;
				}
				if (btn != null)
				{
					info = new ButtonInfo ();
					info.Manager = Manager;
					// TargetModel keeps the ITEM node itself; UpdateItemAndLinkButtons compares it
					// by reference with the children of the displayed item's model node.
					info.TargetModel = item;
					info.Type = ButtonTypes.Item;
					btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
					if (Manager.Icons.Images.ContainsKey (id))
					{
						btn.Image = Manager.Icons.Images[id];
						btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
					}
					else
					{
						btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
					}
					btn.ImageTransparentColor = System.Drawing.Color.Magenta;
					btn.Name = id;
					btn.Tag = info;
					btn.Size = new System.Drawing.Size (23, 22);
					btn.Text = "Add a new " + name;
					btn.Click += new System.EventHandler (ToolStrip_NewItem_Click);
					Buttons.Add (btn);
				}
			}
        }
        
        /// <summary>
        /// Same construction as InstallItemsButtons but over SERIES nodes, tagged
        /// ButtonTypes.Series, with clicks raising NewSeriesRequested instead.
        /// </summary>
        private void InstallSeriesButtons (ToolInterfaces.IWorkspaceForm frm)
        {
            System.Windows.Forms.ToolStripItem btn;
            System.String id = null;
            System.String name = null;
            ButtonInfo info;
			System.Xml.XmlAttribute attr;
            DataToolBox.DataManager mgr = (DataToolBox.DataManager) frm.Model;

			foreach (System.Xml.XmlNode item in Manager.Model.SelectNodes ("//madcat:SERIES", DataToolBox.DataManager.NamespaceManager))
			{
            	id = null;
            	attr = item.Attributes["NODENAME"];
            	if (attr != null)
				{
					id = attr.Value;
					name = item.Attributes["NAME"].Value;
				}
				if (id != null)
				{
					btn = toolStrip1.Items.Add (id);
				}
				else
				{
					btn = null;
				}
				if (btn != null)
				{
					info = new ButtonInfo ();
					info.Manager = Manager;
					info.TargetModel = item;
					info.Type = ButtonTypes.Series;
					btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
					if (Manager.Icons.Images.ContainsKey (id))
					{
						btn.Image = Manager.Icons.Images[id];
						btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
					}
					else
					{
						btn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
					}
					btn.ImageTransparentColor = System.Drawing.Color.Magenta;
					btn.Name = id;
					btn.Tag = info;
					btn.Size = new System.Drawing.Size (23, 22);
					btn.Text = "Add a new series of " + name;
					btn.Click += new System.EventHandler (ToolStrip_NewSeries_Click);
					Buttons.Add (btn);
				}
			}
        }

        /// <summary>
        /// Sets the fixed buttons from the current selection: visibility from write access and
        /// workspace rights, enabling from the number of selected nodes and, for a single node,
        /// from its model node. Only sel[0] is inspected, and only its kind matters when exactly
        /// one node is selected.
        /// </summary>
        private void UpdateToolBarButtons (ToolInterfaces.IWorkspaceForm frm, System.Collections.ArrayList sel)
        {
            // Write access is read from the form's database source and gates every modifying
            // button.
            System.Boolean updatable = !frm.Database.Source.IsReadOnly;
            System.Xml.XmlNode model;
			System.Xml.XmlNode item = null;

			if ((sel != null) && (sel.Count > 0))
			{
				item = (System.Xml.XmlNode) sel[0];
			}
            if (frm != null)
            {
                // Visibility here follows rights only; the enabling below follows the selection.
                // Cut is always visible exactly when Delete is.
                btnAddFolder.Visible = (updatable && frm.Workspace.IsAccessGranted ("ADD", "FOLDER"));
                btnDeleteItem.Visible = (updatable && frm.Workspace.IsAccessGranted ("DELETE"));
                btnEditItem.Visible = frm.Workspace.IsAccessGranted ("EDIT");
                btnCut.Visible = btnDeleteItem.Visible;
                btnPaste.Visible = (updatable && frm.Workspace.IsAccessGranted ("ADD"));
            }
            // Add folder needs no selection, so it is enabled whenever it is visible.
            btnAddFolder.Enabled = btnAddFolder.Visible;
            if ((sel != null) && (sel.Count >= 1))
            {
                btnCopy.Enabled = true;
                btnCut.Enabled = updatable;
                btnPrintItem.Enabled = true;
                if (sel.Count == 1)
                {
                    btnSearch.Enabled = true;

                    // A FOLDER node is recognised by its element name before any model lookup:
                    // Delete depends only on write access, Edit also on the EDIT right for FOLDER,
                    // and Show target and Where used stay off.
                    if (item.Name == "FOLDER")
                    {
                        btnDeleteItem.Enabled = updatable;
                        btnEditItem.Enabled = (updatable && frm.Workspace.IsAccessGranted ("EDIT", item.Name));
                        btnShowTarget.Enabled = false;
                        btnWhereUsed.Enabled = false;
                    }
                    else
                    {
                        // Any other node is classified by the model node GetModelNode returns for
                        // it; a null result leaves these buttons in their previous state.
                        model = frm.Model.GetModelNode (item);
                        if (model != null)
                        {
                            // History is enabled only when the workspace has a baseline, the same
                            // condition that decides its visibility at binding.
                            btnHistory.Enabled = (frm.Workspace.Baseline != null);
                            // A node whose model is the DATAMODEL root can be neither edited,
                            // deleted, followed nor queried for uses.
                            if (model.Name == "DATAMODEL")
                            {
                                btnDeleteItem.Enabled = false;
                                btnEditItem.Enabled = false;
                                btnShowTarget.Enabled = false;
                                btnWhereUsed.Enabled = false;
                            }
                            else
                            {
                                // Delete needs write access and a model other than FOLDER, Edit
                                // needs the EDIT right on the model's element name, and Show
                                // target applies only to LINK models.
                                btnDeleteItem.Enabled = (updatable && (model.Name != "FOLDER"));
                                btnEditItem.Enabled = frm.Workspace.IsAccessGranted ("EDIT", model.Name);
                                btnShowTarget.Enabled = (model.Name == "LINK");
                                btnWhereUsed.Enabled = true;
                            }
                        }
                    }
                }
                else
                {
                    // With two or more nodes, for example on a writable source, Copy, Cut, Print
                    // and Delete are enabled while Edit, Show target, Where used, History and
                    // Search, which work on one node, are disabled.
                    btnDeleteItem.Enabled = updatable;
                    btnEditItem.Enabled = false;
                    btnShowTarget.Enabled = false;
                    btnWhereUsed.Enabled = false;
                    btnHistory.Enabled = false;
                    btnSearch.Enabled = false;
                }
            }
            else
            {
                // A null or empty selection disables every selection-dependent button; Paste and
                // Go to parent are driven by the clipboard and root-item events instead.
                btnDeleteItem.Enabled = false;
                btnEditItem.Enabled = false;
                btnPrintItem.Enabled = false;
                btnWhereUsed.Enabled = false;
                btnShowTarget.Enabled = false;
                btnCopy.Enabled = false;
                btnCut.Enabled = false;
                btnHistory.Enabled = false;
                btnSearch.Enabled = false;
            }
        }

        /// <summary>
        /// Shows and enables the dynamic buttons that the ADD right grants and whose kind appears
        /// among the children of the displayed item's model node, and sets Go to parent from
        /// CurrentRootItem. A null item hides and disables all dynamic buttons. A FOLDER defers to
        /// its parent, recursively, so nested folders take the buttons of the nearest non-folder
        /// ancestor, and reaching a null parent hides everything.
        /// </summary>
        private void UpdateItemAndLinkButtons (ToolInterfaces.IWorkspaceForm frm, System.Xml.XmlNode Item)
        {
            System.Xml.XmlNode other;
            System.Xml.XmlNode model;
			System.Boolean found;
			System.Int32 i;
			ButtonInfo info;

            if (Item == null)
            {
                foreach (System.Windows.Forms.ToolStripItem btn in Buttons)
                {
                    btn.Enabled = false;
                    btn.Visible = false;
                }
            }
            else
            {
				other = CurrentRootItem;
				if (other != null)
				{
					// Going up is possible only when the root item's parent is an element; the
					// document element's parent is the XmlDocument node, so at the top level the
					// button is disabled.
					btnGoToParent.Enabled = ((other.ParentNode != null) && (CurrentRootItem.ParentNode.NodeType == System.Xml.XmlNodeType.Element));
				}
				else
				{
					btnGoToParent.Enabled = false;
				}
                if (Item.Name == "FOLDER")
                {
                    UpdateItemAndLinkButtons (frm, Item.ParentNode);
                }
                else
                {
                    foreach (System.Windows.Forms.ToolStripItem btn in Buttons)
                    {
                        btn.Visible = frm.Workspace.IsAccessGranted ("ADD", btn.Name);
                        btn.Enabled = btn.Visible;
                    }
                    // Each dynamic button is matched against the children of the displayed item's
                    // model node.
                    model = frm.Model.GetModelNode (Item);
                    foreach (System.Windows.Forms.ToolStripItem btn in Buttons)
                    {
                        found = false;
                        info = (ButtonInfo) btn.Tag;
                        if (model != null)
                        {
							if (model.HasChildNodes)
							{
								// The scan stops at the first matching child.
								for (i = 0; (i < model.ChildNodes.Count) && (found == false); i++)
								{
									other = model.ChildNodes[i];
									// A child carrying REFERSTO is replaced by Manager's model
									// node of that name; an unknown name gives null and the child
									// is skipped.
									if (other.Attributes["REFERSTO"] != null)
									{
										other = Manager.GetModelByName (other.Attributes["REFERSTO"].Value);
									}
									if (other != null)
									{
										switch (info.Type)
										{
										case ButtonTypes.Item:
										case ButtonTypes.Series:
											// Item and series buttons match by node identity, so
											// their TargetModel must come from the same model
											// document that GetModelNode and GetModelByName
											// search.
											found = (info.TargetModel == other);
											break;

										case ButtonTypes.Link:
											// A link button matches a LINK child whose DATAMODEL
											// equals the button's manager name and whose NODENAME
											// equals its target node name, the same pair that
											// formed the button id.
											if ((other.Name == "LINK") && (info.Manager.Name == other.Attributes["DATAMODEL"].Value) && (info.TargetNodeName == other.Attributes["NODENAME"].Value))
											{
												found = true;
											}
											break;
										}
									}
								}
							}
						}
						// A button the rights hid above, one with no matching child, and every
						// button when no model node is found, ends up hidden and disabled.
						found = (found && btn.Available);
						btn.Visible = found;
						btn.Enabled = found;
					}
                }
            }
        }

        /// <summary>
        /// Forwards the form's selection to UpdateToolBarButtons; the sender is the bound form.
        /// </summary>
        private void DBExplorer_SelectionChanged (object sender, ToolInterfaces.IWorkspaceForm.SelectionEventArgs e)
        {
            UpdateToolBarButtons ((ToolInterfaces.IWorkspaceForm) sender, e.Selection);
        }
        
        /// <summary>
        /// Paste is enabled exactly when the clipboard selection holds at least one node; its
        /// visibility comes from rights in UpdateToolBarButtons.
        /// </summary>
        private void DBExplorer_ClipboardChanged (object sender, ToolInterfaces.IWorkspaceForm.SelectionEventArgs e)
        {
            System.Collections.ArrayList selection = e.Selection;

            btnPaste.Enabled = ((selection != null) && (selection.Count > 0));
        }

        /// <summary>
        /// The new root is stored before updating because UpdateItemAndLinkButtons reads
        /// CurrentRootItem to set Go to parent.
        /// </summary>
        private void DBExplorer_RootItemChanged (object sender, ToolInterfaces.IWorkspaceForm.DisplayEventArgs e)
        {
            System.Xml.XmlNode Item = e.ParentItem;
            CurrentRootItem = Item;
            UpdateItemAndLinkButtons ((ToolInterfaces.IWorkspaceForm) sender, Item);
        }

        /// <summary>
        /// Keeps the tree toggle's checked state in step with the form; setting Checked does not
        /// raise Click, so neither ShowTree nor HideTree fires here.
        /// </summary>
        private void DBExplorer_Refresh (System.Object sender)
        {
            ToolInterfaces.IWorkspaceForm frm = (ToolInterfaces.IWorkspaceForm) sender;

            btnShowTree.Checked = frm.TreeVisible;
        }

        /// <summary>
        /// Raises NewItemRequested with the ITEM model node from the clicked button's ButtonInfo;
        /// copying the delegate to a local keeps the null check and the call on the same invocation
        /// list.
        /// </summary>
        private void ToolStrip_NewItem_Click (System.Object sender, System.EventArgs e)
        {
            NewItemRequestedHandler handler;
            NewItemRequestedEventArgs ev = new NewItemRequestedEventArgs (((ButtonInfo) ((System.Windows.Forms.ToolStripItem) sender).Tag).TargetModel);
			
			handler = this.NewItemRequested;
			if (handler != null)
			{
				handler (this, ev);
			}
        }
        
        /// <summary>
        /// Raises NewSeriesRequested with the SERIES model node from the clicked button's
        /// ButtonInfo.
        /// </summary>
        private void ToolStrip_NewSeries_Click (System.Object sender, System.EventArgs e)
        {
            NewItemRequestedHandler handler;
            NewItemRequestedEventArgs ev = new NewItemRequestedEventArgs (((ButtonInfo) ((System.Windows.Forms.ToolStripItem) sender).Tag).TargetModel);
			
			handler = this.NewSeriesRequested;
			if (handler != null)
			{
				handler (this, ev);
			}
        }
        
        /// <summary>
        /// Raises NewLinkRequested with the whole ButtonInfo, which carries the linked manager,
        /// target node name and source root; unlike the other requests the sender is the drop-down
        /// button, not this toolbar.
        /// </summary>
        private void ToolStrip_SelectLink_Click (System.Object sender, System.EventArgs e)
        {
            NewLinkRequestedHandler handler;
            NewLinkRequestedEventArgs ev = new NewLinkRequestedEventArgs (((ButtonInfo) ((System.Windows.Forms.ToolStripItem) sender).Tag));
			
			handler = this.NewLinkRequested;
			if (handler != null)
			{
				handler (sender, ev);
			}
        }
        
        /// <summary>
        /// CheckOnClick has already toggled Checked when Click fires, so a checked button means the
        /// tree is to be shown now and an unchecked one hidden.
        /// </summary>
        private void ToolStrip_ShowTree_Click (System.Object sender, System.EventArgs e)
        {
			System.EventHandler handler;
			
			if (btnShowTree.Checked == true)
            {
				handler = this.OnShowTree;
				if (handler != null)
				{
					handler (this, e);
				}
            }
            else
            {
				handler = this.OnHideTree;
				if (handler != null)
				{
					handler (this, e);
				}
            }
        }
        
        /// <summary>
        /// Private backing events for the public ShowTree and HideTree accessors.
        /// </summary>
        event System.EventHandler OnShowTree;
        
        event System.EventHandler OnHideTree;
        
		/// <summary>
		/// Carries the ITEM or SERIES model node of the clicked button to NewItemRequested and
		/// NewSeriesRequested subscribers.
		/// </summary>
		public class NewItemRequestedEventArgs
		{
			public System.Xml.XmlNode Model;
			
			public NewItemRequestedEventArgs (System.Xml.XmlNode n)
			{
				Model = n;
			}
		}

		/// <summary>
		/// Carries the ButtonInfo of the link drop-down that is opening.
		/// </summary>
		public class NewLinkRequestedEventArgs
		{
			public ButtonInfo LinkInfo;
			
			public NewLinkRequestedEventArgs (ButtonInfo n)
			{
				LinkInfo = n;
			}
		}
		
		public delegate void NewItemRequestedHandler (System.Object sender, NewItemRequestedEventArgs e);
		
	    public delegate void NewLinkRequestedHandler (System.Object sender, NewLinkRequestedEventArgs e);
	        
		/// <summary>
		/// Only the dynamic button list exists after construction; the strip and all buttons are
		/// created in BindToWorkspaceForm.
		/// </summary>
		public ExplorerToolBars ()
        {
            Buttons = new System.Collections.ArrayList ();
        }

        /// <summary>
        /// Detaches the four handlers from Owner using the stored delegate instances and does
        /// nothing when no form was bound; Owner stays set, so a second call finds nothing left to
        /// remove.
        /// </summary>
        private void UnbindFromWorkspaceForm ()
        {
			ToolInterfaces.IWorkspaceForm frm = Owner;
			
			if (frm != null)
			{
				frm.SelectionChanged -= SelectionChangedHandler;
				Owner.RootItemChanged -= RootItemChangedHandler;
				Owner.ClipboardChanged -= ClipboardChangedHandler;
				Owner.Refresh -= RefreshHandler;
			}
        }
        
        /// <summary>
        /// Reads and writes the strip's visibility; toolStrip1 is null until BindToWorkspaceForm
        /// has run.
        /// </summary>
        public System.Boolean Visible
        {
            get
            {
                return toolStrip1.Visible;
            }
            set
            {
                toolStrip1.Visible = value;
            }
        }

        /// <summary>
        /// Exposes the live item collection, dynamic buttons included, so callers can inspect or
        /// extend the strip.
        /// </summary>
        public System.Windows.Forms.ToolStripItemCollection Items
		{
			get
			{
				return toolStrip1.Items;
			}
		}
        
        /// <summary>
        /// Raised with the model node of the clicked item button; the sender is this toolbar.
        /// </summary>
        public event NewItemRequestedHandler NewItemRequested;

        public event NewLinkRequestedHandler NewLinkRequested;
        
        public event NewItemRequestedHandler NewSeriesRequested;
        
        /// <summary>
        /// This and the following accessor events attach subscribers directly to the matching
        /// button's Click, so subscribing before BindToWorkspaceForm throws, and handlers receive
        /// the button as sender.
        /// </summary>
        public event System.EventHandler CreateFolder
		{
			add
			{
				btnAddFolder.Click += value;
			}
			remove
			{
				btnAddFolder.Click -= value;
			}
		}

		public event System.EventHandler GoToParent
        {
            add
            {
                btnGoToParent.Click += value;
            }
            remove
            {
                btnGoToParent.Click -= value;
            }
        }

        public event System.EventHandler ShowTarget
        {
            add
            {
                btnShowTarget.Click += value;
            }
            remove
            {
                btnShowTarget.Click -= value;
            }
        }
        
        public event System.EventHandler EditItem
        {
            add
            {
                btnEditItem.Click += value;
            }
            remove
            {
                btnEditItem.Click -= value;
            }
        }

        public event System.EventHandler DeleteSelection
        {
            add
            {
                btnDeleteItem.Click += value;
            }
            remove
            {
                btnDeleteItem.Click -= value;
            }
        }

        public event System.EventHandler PrintItem
        {
            add
            {
                btnPrintItem.Click += value;
            }
            remove
            {
                btnPrintItem.Click -= value;
            }
        }

        public event System.EventHandler CopySelection
        {
            add
            {
                btnCopy.Click += value;
            }
            remove
            {
                btnCopy.Click -= value;
            }
        }

		public event System.EventHandler PasteClipboard
        {
            add
            {
                btnPaste.Click += value;
            }
            remove
            {
                btnPaste.Click -= value;
            }
        }

        public event System.EventHandler CutSelection
        {
            add
            {
                btnCut.Click += value;
            }
            remove
            {
                btnCut.Click -= value;
            }
        }

        public event System.EventHandler WhereUsedQuery
        {
            add
            {
                btnWhereUsed.Click += value;
            }
            remove
            {
                btnWhereUsed.Click -= value;
            }
        }

		public event System.EventHandler SearchItems
		{
			add
			{
				btnSearch.Click += value;
			}
			remove
			{
				btnSearch.Click -= value;
			}
		}
		
		/// <summary>
		/// The only forwarding accessor with a null check; before binding it drops the subscription
		/// without error.
		/// </summary>
		public event System.EventHandler ShowHistory
		{
			add
			{
				if (btnHistory != null)
				{
					btnHistory.Click += value;
				}
			}
			remove
			{
				if (btnHistory != null)
				{
					btnHistory.Click -= value;
				}
			}
		}

        /// <summary>
        /// The tree toggle has one Click for both states, so ShowTree and HideTree go through
        /// private events that ToolStrip_ShowTree_Click chooses between.
        /// </summary>
        public event System.EventHandler ShowTree
        {
            add
            {
                OnShowTree += value;
            }
            remove
            {
                OnShowTree -= value;
            }
        }

        public event System.EventHandler HideTree
        {
            add
            {
                OnHideTree += value;
            }
            remove
            {
                OnHideTree -= value;
            }
        }
        
        /// <summary>
        /// Forwards the strip's ItemClicked, which fires for every item, dynamic buttons included.
        /// </summary>
        public event System.Windows.Forms.ToolStripItemClickedEventHandler ItemClicked
        {
			add
			{
				toolStrip1.ItemClicked += value;
			}
			remove
			{
				toolStrip1.ItemClicked -= value;
			}
        }

        /// <summary>
        /// Creates the strip and its fixed buttons, appends the model-driven buttons when the
        /// source is writable, subscribes to the form's events, hands the strip to the form and
        /// lets the workspace initialize it. Layout is suspended while items are added and resumed
        /// only after every button and handler exists.
        /// </summary>
        public void BindToWorkspaceForm (ToolInterfaces.IWorkspaceForm frm)
        {
            // Button images are loaded from the resources of the DBExplorer form, by the keys used
            // below.
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DBExplorer));

			Owner = frm;
			Manager = (DataToolBox.DataManager) frm.Model;
			
			toolTip1 = new System.Windows.Forms.ToolTip();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnAddFolder = new System.Windows.Forms.ToolStripButton();
			this.btnGoToParent = new System.Windows.Forms.ToolStripButton();
			this.btnShowTarget = new System.Windows.Forms.ToolStripButton();
			this.btnEditItem = new System.Windows.Forms.ToolStripButton();
			this.btnPrintItem = new System.Windows.Forms.ToolStripButton();
			this.btnCopy = new System.Windows.Forms.ToolStripButton();
			this.btnCut = new System.Windows.Forms.ToolStripButton();
			this.btnPaste = new System.Windows.Forms.ToolStripButton();
			this.btnWhereUsed = new System.Windows.Forms.ToolStripButton();
			this.btnSearch = new System.Windows.Forms.ToolStripButton();
			this.btnHistory = new System.Windows.Forms.ToolStripButton();
			this.btnShowTree = new System.Windows.Forms.ToolStripButton();
			this.btnDeleteItem = new System.Windows.Forms.ToolStripButton();
			this.separator = new System.Windows.Forms.ToolStripSeparator();
			this.separator2 = new System.Windows.Forms.ToolStripSeparator();
			this.separator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStrip1.SuspendLayout();
			// Fixed buttons come first in this order; dynamic buttons are appended after
			// separator3 later in this method.
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
				{
					this.btnGoToParent,
					this.btnAddFolder,
					this.btnEditItem,
					this.btnDeleteItem,
					this.btnPrintItem,
					this.separator,
					this.btnCopy,
					this.btnCut,
					this.btnPaste,
					this.separator2,
					this.btnWhereUsed,
					this.btnSearch,
					this.btnShowTarget,
					this.btnHistory,
					this.btnShowTree,
					this.separator3
				});
			this.toolStrip1.Location = new System.Drawing.Point (0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size (300, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";

			this.btnGoToParent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnGoToParent.Enabled = true;
			this.btnGoToParent.Image = ((System.Drawing.Image)(resources.GetObject("gotoparent")));
			this.btnGoToParent.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnGoToParent.Name = "btnGoToParent";
			this.btnGoToParent.Size = new System.Drawing.Size(23, 22);
			this.btnGoToParent.Text = "Go to parent item";

			// btnAddFolder
			this.btnAddFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAddFolder.Enabled = true;
			this.btnAddFolder.Image = ((System.Drawing.Image)(resources.GetObject("btnAddItem.Image")));
			this.btnAddFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAddFolder.Name = "btnAddFolder";
			this.btnAddFolder.Size = new System.Drawing.Size(23, 22);
			this.btnAddFolder.Text = "Add a new folder";

			// btnEditItem
			this.btnEditItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnEditItem.Enabled = false;
			this.btnEditItem.Image = ((System.Drawing.Image)(resources.GetObject("btnEditItem.Image")));
			this.btnEditItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnEditItem.Name = "btnEditItem";
			this.btnEditItem.Size = new System.Drawing.Size (23, 22);
			this.btnEditItem.Text = "Edit selected item";

			// btnDeleteItem
			this.btnDeleteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnDeleteItem.Enabled = false;
			this.btnDeleteItem.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteItem.Image")));
			this.btnDeleteItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDeleteItem.Name = "btnDeleteItem";
			this.btnDeleteItem.Size = new System.Drawing.Size(23, 22);
			this.btnDeleteItem.Text = "Delete selected item(s)";

			// btnShowTarget
			this.btnShowTarget.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnShowTarget.Enabled = true;
			this.btnShowTarget.Image = ((System.Drawing.Image)(resources.GetObject("arrow")));
			this.btnShowTarget.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnShowTarget.Name = "btnShowTarget";
			this.btnShowTarget.Size = new System.Drawing.Size(23, 22);
			this.btnShowTarget.Text = "Follow the current link";

			// btnPrintItem
			this.btnPrintItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPrintItem.Enabled = false;
			this.btnPrintItem.Image = ((System.Drawing.Image)(resources.GetObject("btnPrintItem.Image")));
			this.btnPrintItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrintItem.Name = "btnPrintItem";
			this.btnPrintItem.Size = new System.Drawing.Size(23, 22);
			this.btnPrintItem.Text = "Print selected item(s)";

			// btnCopy
			this.btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnCopy.Enabled = true;
			this.btnCopy.Image = ((System.Drawing.Image)(resources.GetObject("copy")));
			this.btnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(23, 22);
			this.btnCopy.Text = "Copy to clipboard";

			// btnCut
			this.btnCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnCut.Enabled = true;
			this.btnCut.Image = ((System.Drawing.Image)(resources.GetObject("cut")));
			this.btnCut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnCut.Name = "btnCut";
			this.btnCut.Size = new System.Drawing.Size(23, 22);
			this.btnCut.Text = "Cut to clipboard";

			// btnPaste
			this.btnPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPaste.Enabled = true;
			this.btnPaste.Image = ((System.Drawing.Image)(resources.GetObject("paste")));
			this.btnPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPaste.Name = "btnPaste";
			this.btnPaste.Size = new System.Drawing.Size(23, 22);
			this.btnPaste.Text = "Paste from clipboard";

			// btnWhereUsed
			this.btnWhereUsed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnWhereUsed.Enabled = true;
			this.btnWhereUsed.Image = ((System.Drawing.Image)(resources.GetObject("whereused")));
			this.btnWhereUsed.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnWhereUsed.Name = "btnWhereUsed";
			this.btnWhereUsed.Size = new System.Drawing.Size(23, 22);
			this.btnWhereUsed.Text = "Find all the elements linked to this element";

			// btnSearch
			this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSearch.Enabled = true;
			this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("search")));
			this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(23, 22);
			this.btnSearch.Text = "Search from this element";

			// btnHistory
			this.btnHistory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			// History is shown only when the workspace has a baseline, and UpdateToolBarButtons
			// enables it under the same condition.
			this.btnHistory.Visible = (frm.Workspace.Baseline != null);
			this.btnHistory.Enabled = this.btnHistory.Visible;
			this.btnHistory.Image = ((System.Drawing.Image)(resources.GetObject("history")));
			this.btnHistory.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnHistory.Name = "btnHistory";
			this.btnHistory.Size = new System.Drawing.Size(23, 22);
			this.btnHistory.Text = "View the history of changes of this element";

			// btnShowTree
			this.btnShowTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnShowTree.Enabled = true;
			this.btnShowTree.Image = ((System.Drawing.Image)(resources.GetObject("view_tree")));
			this.btnShowTree.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnShowTree.Name = "btnShowTree";
			this.btnShowTree.Size = new System.Drawing.Size(23, 22);
			this.btnShowTree.CheckOnClick = true;
			// The toggle starts in the form's current tree state; DBExplorer_Refresh keeps it
			// synchronised afterwards.
			this.btnShowTree.Checked = frm.TreeVisible;
			this.btnShowTree.Text = "Show/Hide Tree";
			this.btnShowTree.Click += new System.EventHandler (ToolStrip_ShowTree_Click);
            // On a read-only source no link, item or series buttons are created, so Buttons stays
            // empty and UpdateItemAndLinkButtons has nothing to show.
            if (frm.Database.Source.IsReadOnly == false)
            {
                InstallLinksButtons (frm);
                InstallItemsButtons (frm);
                InstallSeriesButtons (frm);
            }
            // These delegate instances are both subscribed here and kept for
            // UnbindFromWorkspaceForm, which needs the same instances to remove them.
            SelectionChangedHandler = new ToolInterfaces.IWorkspaceForm.SelectionEventHandler (DBExplorer_SelectionChanged);
            RootItemChangedHandler = new ToolInterfaces.IWorkspaceForm.DisplayEventHandler (DBExplorer_RootItemChanged);
            ClipboardChangedHandler = new ToolInterfaces.IWorkspaceForm.SelectionEventHandler (DBExplorer_ClipboardChanged);
            RefreshHandler = new ToolInterfaces.IWorkspaceForm.EventHandler (DBExplorer_Refresh);
            frm.SelectionChanged += SelectionChangedHandler;
            frm.RootItemChanged += RootItemChangedHandler;
            frm.ClipboardChanged += ClipboardChangedHandler;
            frm.Refresh += RefreshHandler;
			// The strip is handed to the form before layout resumes, and InitializeToolStrip runs
			// last so the workspace sees every button, dynamic ones included.
			frm.ToolBars = toolStrip1;
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			frm.Workspace.InitializeToolStrip (toolStrip1);
        }

		/// <summary>
		/// With disposing true the form events are unsubscribed; a call with false does nothing.
		/// </summary>
		protected virtual void Dispose (System.Boolean disposing)
        {
            if (disposing == true)
            {
                UnbindFromWorkspaceForm ();
            }
        }

		/// <summary>
		/// Detaching the handlers removes the form's references to this toolbar held in its event
		/// lists.
		/// </summary>
		public void Dispose ()
		{
			Dispose (true);
			System.GC.SuppressFinalize (this);
		}
    }
}
