/*
 * Shows the children of a current parent XML node as a grouped details list: one group per item,
 * one row per model attribute, and one column per baseline in the chain from the current baseline
 * up through its parents. An optional item editor with an apply button can sit above or below the
 * list in a split panel. Init must run first: it builds the controls, registers the toolbar toggle
 * and subscribes to the parent form and workspace events. Those events reach the list through
 * Invoke, and Terminate removes the stored handlers. Drag, drop, double-click and selection in the
 * list are passed on through this class's own events.
 */
namespace DataFrontEnd
{
  using System;
  using System.Collections;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.IO;
  using System.Windows.Forms;
  using System.Xml;
  using DataToolBox;
  using Parameters;
  using RendererInterfaces;
  using ToolInterfaces;

  /// <summary>
  /// Renderer for the parent form's display area. Every control and collection field is created in
  /// Init, so no other member may be called before it.
  /// </summary>
  public class BaselineRenderer : IRenderer
  {
    private System.Windows.Forms.TableLayoutPanel pnl;
    private System.Windows.Forms.TableLayoutPanel pnlForm;
    private Label listTitle;
    private System.Windows.Forms.SplitContainer split;
    private Button btnSave;
    private ToolStripButton btnShowForm;
    /// <summary>
    /// ImageNoForm is shown on the toggle button while the editor is visible, and ImageForm while
    /// it is hidden.
    /// </summary>
    private Image ImageNoForm;
    private Image ImageForm;
    private ToolStripItem[] tsOptions;
    /// <summary>
    /// Decides whether SetMode puts the list inside the split next to the editor. It is set by the
    /// toolbar toggle or by the "showform" option.
    /// </summary>
    private bool ShowForm;

    private ItemEditor DTBForm;
    private ExListView listDB;
    /// <summary>
    /// Set to Icons in Init and to Evolution by every SetMode call.
    /// </summary>
    private ListViewRendererModes CurrentMode;

    /// <summary>
    /// The node whose children are listed. When nothing is selected, it is also the node the editor
    /// and the apply button work on.
    /// </summary>
    private XmlNode CurrentParent;
    /// <summary>
    /// Filled by listDB_AfterSelect with at most one node, the group node of the first selected
    /// row. Refresh clears it.
    /// </summary>
    private ArrayList Selection;
    /// <summary>
    /// The item nodes to display. Refresh builds one group for each entry.
    /// </summary>
    private ArrayList Content;
    /// <summary>
    /// Maps a model ATTRIBUTE node, compared by reference, to its index in the parallel
    /// BitmapMakers and StringMakers lists. BeginUpdate clears all three together so the indices
    /// stay aligned.
    /// </summary>
    private Hashtable AttrList;
    private ArrayList BitmapMakers;
    private ArrayList StringMakers;
    private IRendererContext myContext;
    private IDataModel myDataModel;
    private int previousSelectedColumn;
    private Font myFont;
    /// <summary>
    /// Written on every DragOver and read on DragDrop, so a drop targets the node that was last
    /// hovered.
    /// </summary>
    private XmlNode DropNode;

    /// <summary>
    /// Each delegate is kept in a field so Terminate can unsubscribe the same instance it
    /// subscribed in Init.
    /// </summary>
    private IWorkspaceForm.ItemEventHandler DBExplorer_AddItem_Hdl;
    private IWorkspaceForm.ItemEventHandler DBExplorer_EditItem_Hdl;
    private IWorkspaceForm.ItemEventHandler DBExplorer_DeleteItem_Hdl;
    private IWorkspaceForm.ItemEventHandler DBExplorer_UnDeleteItem_Hdl;
    private IWorkspaceForm.DisplayEventHandler DBExplorer_RootItemChanged_Hdl;
    private IWorkspace.DatabaseEventHandler Workspace_DatabaseSaved_Hdl;
    private IWorkspace.BaselineEventHandler Workspace_BaselineReferenceChanged_Hdl;

    //------------------------------------------------------------------------//
    //- EVENTS management                                                        -//

    //       .... managed by DBExplorer
    public virtual event IWorkspaceForm.DisplayEventHandler RootItemChanged
                 {
                      // Both interface events forward to the public OnRootItemChanged and
                      // OnItemSelectionChanged events, so subscribing under either name uses the
                      // same invocation list.
                      add    { this.OnRootItemChanged += value; }
                      remove { this.OnRootItemChanged -= value; }
                 }
    public virtual event IWorkspaceForm.SelectionEventHandler ItemSelectionChanged
                 {
                      add    { this.OnItemSelectionChanged += value; }
                      remove { this.OnItemSelectionChanged -= value; }
                 }

    //       .... managed locally
    public virtual event IWorkspaceForm.DragDropEventHandler Drop
               {
                    // The drag and drop events forward in the same way to OnDrop, OnDragOver and
                    // OnItemDrag.
                    add    { this.OnDrop += value; }
                    remove { this.OnDrop -= value; }
               }
    public virtual event IWorkspaceForm.DragDropEventHandler DragOver
               {
                    add    { this.OnDragOver += value; }
                    remove { this.OnDragOver -= value; }
               }
    
    public virtual event IWorkspaceForm.DragDropEventHandler ItemDrag
               {
                    add    { this.OnItemDrag += value; }
                    remove { this.OnItemDrag -= value; }
               }
    
    private delegate void ListRefreshHandler();
    //------------------------------------------------------------------------//
    //- EVENTS management                                                        -//

    //  Handlers for RequestEvents fired by the DataViewer Renderer
    private void listDB_ItemDrag(object sender, ItemDragEventArgs e)
    {
      Baseline tmpBaseline =  (Baseline) myContext.ParentForm.Workspace.Baseline;
    
      IWorkspaceForm.DragDropEventArgs evt = new IWorkspaceForm.DragDropEventArgs();
      // The packet is built with the parent form's data manager and carries the item nodes being
      // dragged.
      evt.Data = new DataPacket(myContext.ParentForm.DataManager, null);
      evt.Data.Items = new System.Collections.ArrayList();
      // Every selected row's group tag is its item node. Several rows selected in one group add
      // that item only once; for example, three attribute rows of the same item produce one entry.
      foreach(ListViewItem I in listDB.SelectedItems)
      {
        if (!evt.Data.Items.Contains(I.Group.Tag))
          evt.Data.Items.Add((XmlNode)I.Group.Tag);
      }
      if (OnItemDrag != null)
        OnItemDrag(this, evt);
    }

    /// <summary>
    /// e.X and e.Y are screen coordinates, which GetItemAt converts to list coordinates.
    /// </summary>
    private void listDB_DragOver(object sender, DragEventArgs e)
    {
      // Get the current cursor position
      IWorkspaceForm.DragDropEventArgs evt = new IWorkspaceForm.DragDropEventArgs();
      evt.DragArgs = e;
      XmlNode tmpNode = GetItemAt(e.X, e.Y);
      DropNode = tmpNode;
      // Hovering over empty list space targets the displayed parent, so a drop there lands on the
      // current container.
      if (tmpNode != null)
        evt.TargetNode = tmpNode;
      else
      {
        evt.TargetNode = CurrentParent;
        DropNode = CurrentParent;
      }

      if (this.OnDragOver != null) this.OnDragOver(this, evt);
    }

    private void listDB_DragDrop (object sender, DragEventArgs e)
    {
      IWorkspaceForm.DragDropEventArgs evt = new IWorkspaceForm.DragDropEventArgs();
      evt.DragArgs = e;
      // The target is not recalculated from the drop position; it comes from the last DragOver.
      evt.TargetNode = DropNode;
      if (this.OnDrop != null) this.OnDrop(this, evt);
    }


    private void listDB_DblClick(object sender, EventArgs e)
    {
      // Only the first selected node is opened, and only when the data model allows it. Otherwise
      // nothing is raised.
      if (Selection.Count != 0)
      {
        // by default... the first item is activated
        XmlNode tmpNode = (XmlNode) Selection[0];
        if (myDataModel.CanOpenItem(tmpNode))
        {
          IWorkspaceForm.DisplayEventArgs evt = new IWorkspaceForm.DisplayEventArgs(tmpNode);
          if (OnRootItemChanged != null) OnRootItemChanged(this, evt);
        }
      }
    } // listDB_DblClick

    /// <summary>
    /// The list raises this event for each row selected or deselected. The loop stops after the
    /// first selected row, so Selection holds at most one node. It is empty when nothing is
    /// selected, which makes the editor fall back to CurrentParent.
    /// </summary>
    private void listDB_AfterSelect( object sender, ListViewItemSelectionChangedEventArgs e)
    {
      IWorkspaceForm.SelectionEventArgs evt = new IWorkspaceForm.SelectionEventArgs();
      evt.Selection = new ArrayList();
      foreach (ListViewItem itm in listDB.SelectedItems)
      {
        ListViewGroup grp = itm.Group;
        evt.Selection.Add((XmlNode)grp.Tag);
        break; // just take the first item...
      }
      Selection = evt.Selection;
      if (this.ShowForm)
      {
        BuildForm();
      }
      if (this.OnItemSelectionChanged != null)
        this.OnItemSelectionChanged(this, evt);
    } // listDB_AfterSelect

    /// <summary>
    /// Snapshots are cloned before SaveChanges writes the editor's values into the live nodes.
    /// EditItem then gets each edited node together with its earlier state; cloning after the save
    /// would record the new values as the reference.
    /// </summary>
    private void Form_btnSaveClick(object sender, EventArgs e)
    {
      XmlNode ReferenceNode = null;
      ArrayList ReferenceNodeList = null;
      if (Selection.Count == 0)
      {
        ReferenceNode = CurrentParent.Clone();
      }
      else
      {
        ReferenceNodeList = new ArrayList();
        foreach (XmlNode Node in Selection)
        {
          ReferenceNodeList.Add(Node.Clone());
        }
      }

      DTBForm.SaveChanges();


      if (Selection.Count == 0)
      {
        myContext.DataContext.Manager.EditItem(CurrentParent, ReferenceNode);
      }
      else
      {
        // idx pairs each selected node with the clone taken at the same position in Selection.
        int idx = 0;
        foreach (XmlNode Node in Selection)
        {
          myContext.DataContext.Manager.EditItem(Node, (XmlNode) ReferenceNodeList[idx]);
          idx++;
        }
      }
    }

    /// <summary>
    /// CheckOnClick has already flipped Checked. SetMode(Mode) passes null options, so the
    /// background image is cleared, the form goes back to the lower panel, and only the toggle
    /// decides visibility.
    /// </summary>
    private void Form_btnShowFormClick(object sender, EventArgs e)
    {
      ShowForm = btnShowForm.Checked;
      
      if (ShowForm)
      {
        btnShowForm.Image = ImageNoForm;
      }
      else
      {
        btnShowForm.Image = ImageForm;
      }
      SetMode(Mode);
    } // Form_btnShowFormClick

    //-------------------------------------------------------------------------//


    //  DBExplorer events
    private void DBExplorer_AddItem(object sender, IWorkspaceForm.ItemEventArgs e)
    {
      // The parent form's events may be raised off the UI thread. Invoke runs each update on the
      // list's thread and waits for it to finish.
      listDB.Invoke(new ListAddItemHandler(this.ListAddItem), new Object[]{e.NewItem});
    } // DBExplorer_AddItem

    private void DBExplorer_EditItem(object sender, IWorkspaceForm.ItemEventArgs e)
    {
      listDB.Invoke(new ListEditItemHandler(this.UpdateSelectedItem), new Object[]{e.NewItem});
    } // DBExplorer_EditItem

    private void DBExplorer_DeleteItem(object sender, IWorkspaceForm.ItemEventArgs e)
    {
      listDB.Invoke(new ListDeleteItemHandler(this.ListDeleteItem), new Object[]{e.OldItem});
    } // DBExplorer_DeleteItem

    /// <summary>
    /// Undeleting an item does not change the list until its next rebuild.
    /// </summary>
    private void DBExplorer_UnDeleteItem(object sender, IWorkspaceForm.ItemEventArgs e)
    {
    } // DBExplorer_UnDeleteItem

    private void DBExplorer_RootItemChanged(object sender, IWorkspaceForm.DisplayEventArgs e)
    {
      listDB.Invoke(new ListChangeRootItemHandler(this.ListChangeRootItem), new Object[]{e.ParentItem, e.DisplayedItems});
    } // DBExplorer_RootItemChanged

    private void DBExplorer_Refresh(object sender)
    {
      listDB.Invoke(new ListRefreshHandler(this.RefreshAll), null);
    }

    delegate void ListAddItemHandler(XmlNode Item);
    /// <summary>
    /// Only direct children of the displayed parent, compared by node reference, are added. Changes
    /// elsewhere in the tree are ignored.
    /// </summary>
    private void ListAddItem(XmlNode Item)
    {
      if (Item.ParentNode == CurrentParent)
      {
        Content.Add(Item);
        AddItem(Item);
      }
    }

    delegate void ListEditItemHandler(XmlNode Item);

    delegate void ListDeleteItemHandler(XmlNode Item);
    /// <summary>
    /// Removes the node from Content and the rows of its group, whatever its parent is.
    /// </summary>
    private void ListDeleteItem(XmlNode Item)
    {
      Content.Remove(Item);
      RemoveItem(Item);
    }

    delegate void ListChangeRootItemHandler(XmlNode Item, ArrayList DisplayedItems);
    /// <summary>
    /// Replaces the displayed parent and its contents, then rebuilds columns, groups and the editor
    /// in the same order as RefreshAll.
    /// </summary>
    private void ListChangeRootItem(XmlNode Item, ArrayList DisplayedItems)
    {
      CurrentParent = Item;
      Content.Clear();
      Content.AddRange(DisplayedItems);
      BeginUpdate();
      Refresh();
      BuildForm();
      this.listDB.EndUpdate();
    }

    //------------------------------------------------------------------------//
    //- EVENTS management                                                        -//

    //  DBExplorer events
    private void Workspace_DatabaseSaved(object sender)
    {
    }

    private void Workspace_BaselineReferenceChanged(object Baseline, BaselineEventArgs e)
    {    
    }


    /// <summary>
    /// Does nothing while no parent is set; otherwise it suspends drawing, which callers end with
    /// listDB.EndUpdate. It clears the rows, groups and attribute handler maps and rebuilds the
    /// columns: "Attributes/Items" first, then one column per baseline keyed by the baseline
    /// object. For a current baseline B2 with parent B1 whose parent is B0, the columns are
    /// Attributes/Items, B2, B1, B0.
    /// </summary>
    private void BeginUpdate()
    {
      if (ParentItem != null)
      {
        listDB.BeginUpdate();
        if (myDataModel != null)
          listTitle.Image = myDataModel.LargeIcons.Images[CurrentParent.Name];
        listTitle.Text = DataToolBox.DataManager.GetFullPath(CurrentParent);

        listDB.ClearColumns();
        AttrList.Clear();
        BitmapMakers.Clear();
        StringMakers.Clear();
        listDB.Groups.Clear();
        listDB.Items.Clear();
        listDB.FullRowSelect = true;
        listDB.UseDefaultHeaderContextMenu = false;
        // The context menu is attached to the column header, and the row area gets none.
        listDB.HeaderContextMenu = myContext.Menu;
        listDB.ContextMenuStrip = null;
        listDB.AddColumn("Attributes/Items", "__main__");
        IBaseline b = myContext.ParentForm.DataManager.Baseline;
        if (b != null)
        {
          do
          {
            listDB.AddColumn(b.Name, b);
            b = b.ParentBaseline;
          } while (b != null);
        }
      }
    } // BeginUpdate

    /// <summary>
    /// Rebuilds the editor before redrawing resumes.
    /// </summary>
    private void EndUpdate()
    {
      BuildForm();
      listDB.EndUpdate();
    } // EndUpdate

    /// <summary>
    /// Returns the item node of the group whose row lies under the given screen point, or null over
    /// empty space.
    /// </summary>
    private XmlNode GetItemAt(int X, int Y)
    {
      Point p = new Point();
      p.X = X;
      p.Y = Y;
      p = listDB.PointToClient(p);
      ListViewItem tmpLVI = listDB.GetItemAt(p.X, p.Y);
      if (tmpLVI != null)
        return (XmlNode)tmpLVI.Group.Tag;
      else
        return null;
    } // GetItemAt

    /// <summary>
    /// The item must have an ID attribute, which becomes the group key, while its full path is the
    /// group header. One row is added for each ATTRIBUTE child of the item's model node; without a
    /// data model or a model node, the group gets no rows. FillGroup then fills in the baseline
    /// columns.
    /// </summary>
    private void AddItem(XmlNode Item)
    {
      ListViewGroup grp = listDB.Groups.Add(Item.Attributes["ID"].Value, DataToolBox.DataManager.GetFullPath(Item));
      grp.Tag = Item;
      XmlNode objItem;
      if (myDataModel != null)
        objItem = myDataModel.GetModelNode(Item);
      else
        objItem = null;
      if (objItem != null)
      {
        foreach (XmlNode Attr in objItem.ChildNodes)
        {
          if (Attr.Name == "ATTRIBUTE")
              AddAttribute(grp, Attr);
        }
      }
      FillGroup(grp);
    } // AddItem

    private void RemoveItem(XmlNode Item)
    {
      // Only the first group tagged with this node is emptied. Rows are always taken at index 0
      // until the group holds none.
      foreach (ListViewGroup grp in listDB.Groups)
      {
        if (grp.Tag == Item)
        {
          while (grp.Items.Count > 0)
          {
            ListViewItem tmpItm = grp.Items[0];
            listDB.Items.Remove(tmpItm);
          }
          break;
        }
      }
    } // RemoveItem

    /// <summary>
    /// Re-reads the baseline values of the changed item's group.
    /// </summary>
    private void UpdateSelectedItem(XmlNode Item)
    {
      foreach(ListViewGroup grp in listDB.Groups)
      {
        if (grp.Tag == Item)
        {
          FillGroup(grp);
          break;
        }
      }
      // The editor is touched only when it is visible and already shows this same node.
      if (this.ShowForm)
      {
        if (DTBForm.Item == Item)
          DTBForm.Item = Item;
      }
    }//UpdateSelectedItem
    
    /// <summary>
    /// Rows are not cleared here; callers run BeginUpdate first, which does that. Selection is
    /// reset because the rebuilt groups have no selected rows.
    /// </summary>
    private void Refresh()
    {
      this.listDB.Groups.Clear();
      listDB.ShowGroups = true;
      Selection.Clear();
      if (Content != null)
      {
        foreach (XmlNode subItem in Content)
        {
          AddItem(subItem);
        }
      }

    } // Refresh

    /// <summary>
    /// Groups are left in place; only rows, content and selection are cleared.
    /// </summary>
    private void ClearItems()
    {
      listDB.Items.Clear();
      Content.Clear();
      Selection.Clear();
    } // ClearItems

    /// <summary>
    /// Only folder and item nodes are colored. A cell is colored when the node has an attribute
    /// whose name is both a key in the model's color table and a column key.
    /// </summary>
    private void SetItemColor(ListViewItem l, XmlNode i)
    {
      DataToolTypes ttp = myDataModel.GetNodeType(i);
      if (ttp == DataToolTypes.DTT_Folder
         || ttp == DataToolTypes.DTT_Item)
      {
        Hashtable tmpHT = myDataModel.GetAttributesColor(i);
        if (tmpHT != null)
        {
          foreach (XmlNode itmAttr in i.Attributes)
          {
            if (tmpHT.ContainsKey(itmAttr.Name))
              listDB.SetCellColor(l.Index, itmAttr.Name, (Color)tmpHT[itmAttr.Name]);
          }
        }
      }
    } // SetItemColor

    private void PaintLabel(object sender, PaintEventArgs e)
    {
      Label l = (Label)sender;
      // The gradient starts at the model color, or AliceBlue when the model color is Transparent,
      // and runs diagonally to white across the whole label.
      Color lcol1 = Color.AliceBlue;
      if (myDataModel.ModelColor != Color.Transparent)
        lcol1 = myDataModel.ModelColor;

      Color lcol2 = Color.White;

      PointF ptEnd = new PointF(l.Width, l.Height);
      PointF ptStart = new PointF(0, 0);
      LinearGradientBrush lbr = new LinearGradientBrush(ptStart, ptEnd, lcol1, lcol2);
      e.Graphics.FillRectangle(lbr, 0, 0, l.Width, l.Height);
      if (l.Image != null)
      {
        // The icon is scaled to 26x26 at (2,2), and the text starts at x = 30 so it clears the
        // icon.
        e.Graphics.DrawImage(l.Image, 2, 2, 26, 26);
      }
      e.Graphics.DrawString(l.Text, l.Font, Brushes.Black, 30, 6);
    } // Paint

    /// <summary>
    /// Full rebuild for the current parent, also run when the list raises RefreshRequired.
    /// </summary>
    private void RefreshAll()
    {
      BeginUpdate();
      Refresh();
      BuildForm();
      listDB.EndUpdate();
    } // Refresh

    /// <summary>
    /// Pads the row with empty cells until col_idx exists. For example, col_idx 3 on a row with one
    /// cell adds cells until the count reaches 4.
    /// </summary>
    private void FillCell(string val, ListViewItem l, int col_idx)
    {
      if (l.SubItems.Count <= col_idx)
      {
        while (l.SubItems.Count <= col_idx)
        {
          l.SubItems.Add("");
        }
      }
      ListViewItem.ListViewSubItem subItm = l.SubItems[col_idx];

      // A null value keeps the cell's existing text, unless a string handler is set; in that case
      // the handler's result replaces the text.
      if (val != null)
        subItm.Text = val;

      DrawCellHandler myDrawCell = new DrawCellHandler();
      // The row's Tag is its model ATTRIBUTE node, which must already be registered by
      // AddAttribute, or the index lookup fails.
      XmlNode key = (XmlNode) l.Tag;
      int attr_idx = (int) AttrList[key];
      myDrawCell.Bitmap = null;
      myDrawCell.BitmapMaker = (Parameters.BitmapHandler) BitmapMakers[attr_idx];
      Parameters.StringHandler strHandler = (Parameters.StringHandler)StringMakers[attr_idx];
      if (strHandler != null)
        subItm.Text = strHandler(val);

      subItm.Tag = myDrawCell;
    } //FillCell

    private void FillGroup(ListViewGroup g)
    {
      XmlNode n = (XmlNode) g.Tag;
      IBaseline b;
      DataPacket d;
      // Searches the workspace by element name and ID. A node <REQ ID="42"> gives the query
      // "//REQ[@ID='42']".
      string s = n.Attributes["ID"].Value;
      d = myContext.ParentForm.Workspace.PerformSearch(null, "//" + n.Name + "[@ID='" + s + "']");
      if (d != null)
      {
        // Walks the baseline chain of the returned packet upward and writes each baseline's value
        // into the column keyed by that baseline object. Those columns are the ones BeginUpdate
        // created.
        b = d.Baseline;
        while (b != null)
        {
          n = d.GetNodeById(s);
          // If the item does not exist in a baseline, that baseline's cells in this group are left
          // untouched.
          if (n != null)
          {
            foreach (ListViewItem i in g.Items)
            {
              XmlNode c = (XmlNode)i.Tag;
              string val;
              // The row's model attribute names, through its NAME attribute, the XML attribute to
              // read. If that attribute is missing in this baseline, the cell gets a null value.
              if (c != null && n.Attributes[c.Attributes["NAME"].Value] != null)
              {
                val = n.Attributes[c.Attributes["NAME"].Value].Value;
              }
              else
              {
                val = null;
              }
              listDB.SetCellValue(i.Index, b, val);
            }
          }
          b = b.ParentBaseline;
          if (b != null)
          {
            d.SwitchToBaseline(b.Name);
          }
        }
      }
    } //FillGroup

    private void AddAttribute(ListViewGroup grp, XmlNode attr)
    {
      ListViewItem itmAttr;
      string key;
      // The row label is the attribute's DESC when present, otherwise its NAME.
      if (attr.Attributes["DESC"] != null)
        key = attr.Attributes["DESC"].Value;
      else
        key = attr.Attributes["NAME"].Value;
      itmAttr = listDB.Items.Add(key);
      grp.Items.Add(itmAttr);
      // Turning off the item style lets each cell keep its own color.
      itmAttr.UseItemStyleForSubItems = false;
      itmAttr.Name = key;
      itmAttr.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
      itmAttr.Font = myFont;
      itmAttr.Tag = attr;
      // Handlers are built once per model attribute node. The stored index is the position just
      // appended; for example, the first attribute registered gets 0. Other items sharing the same
      // model node reuse that entry.
      if (!AttrList.ContainsKey(attr))
      {
        Parameters.IParameter myParam = Parameters.ParametersManager.BuildParameter(attr);
        BitmapMakers.Add(myParam.DrawHandler);
        StringMakers.Add(myParam.TextHandler);
        AttrList[attr] = BitmapMakers.Count - 1;
      }
    }//AddAttribute

    /// <summary>
    /// The editor shows the selection, or CurrentParent when nothing is selected. Apply is enabled
    /// only when the editor ends up with an item.
    /// </summary>
    private void BuildForm()
    {
      if (Selection.Count == 0)
      {
        DTBForm.Item = CurrentParent;
      }
      else
      {
        DTBForm.Items = Selection; 
      }
      btnSave.Enabled = DTBForm.Item != null;
    }

    //------------------------------------------------------------------------//
    //- EVENTS management                                                        -//

    //  DataViewer events
    public event IWorkspaceForm.DisplayEventHandler OnRootItemChanged;
    public event IWorkspaceForm.SelectionEventHandler OnItemSelectionChanged;
    // list events to be published... the workspaceInterface will expand those events for items
    public event IWorkspaceForm.DragDropEventHandler OnDrop;
    public event IWorkspaceForm.DragDropEventHandler OnDragOver;
    public event IWorkspaceForm.DragDropEventHandler OnItemDrag;
    //------------ public interface                                              -//

    public virtual XmlNode ParentItem
    {
      get { return CurrentParent; }
    }

    public virtual ArrayList SelectedItems
    {
      get { return Selection; }
    }

    public virtual ArrayList Items
    {
      get { return Content; }
    }

    /// <summary>
    /// Fixed mode name, passed back into SetMode by the toolbar toggle.
    /// </summary>
    public virtual string Mode
    {
      get { return "Evolution"; }
    }

    public virtual void Init(IRendererContext Context)
    {
      // The toggle button's two images are read from DBExplorer's resources.
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBExplorer));
      this.myContext = Context;
      this.myDataModel = Context.ParentForm.Model;
      this.Content = new ArrayList();
      this.Selection = new ArrayList();
      CurrentMode = ListViewRendererModes.Icons;
      previousSelectedColumn = 0;
      myFont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);

      BitmapMakers = new ArrayList();
      StringMakers = new System.Collections.ArrayList();
      AttrList = new Hashtable();

      tsOptions = new ToolStripItem[1];

      this.btnShowForm = new System.Windows.Forms.ToolStripButton();
      this.btnShowForm.Name = "btnShowForm";
      this.btnShowForm.Dock = System.Windows.Forms.DockStyle.Top;
      this.btnShowForm.Text = "Show edit form";
      this.btnShowForm.CheckOnClick = true;
      this.btnShowForm.Click += Form_btnShowFormClick;
      btnShowForm.Image = (System.Drawing.Image)(resources.GetObject("view_form"));
      ImageForm = btnShowForm.Image;
      ImageNoForm = (System.Drawing.Image)(resources.GetObject("view_noform"));
      tsOptions[0] = this.btnShowForm;

      // The single toggle button is registered on the parent form's toolbar under this renderer.
      this.myContext.ParentForm.ToolBarItems.Add(this, tsOptions);   

      // Outer layout: a 30-pixel title row above the list row.
      this.pnl = new System.Windows.Forms.TableLayoutPanel();
      this.pnl.ColumnCount = 1;
      this.pnl.RowCount = 2;
      this.pnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.pnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnl.AutoSize = true;
      // Editor layout: the editor takes the first column and the apply button a 50-pixel second
      // column.
      this.pnlForm = new System.Windows.Forms.TableLayoutPanel();
      this.pnlForm.ColumnCount = 2;
      this.pnlForm.RowCount = 1;
      this.pnlForm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlForm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 90F));
      this.pnlForm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
      this.pnlForm.AutoSize = true;
      this.pnlForm.Dock = System.Windows.Forms.DockStyle.Fill;
      DTBForm = new ItemEditor(Context.DataContext.Manager);
      this.DTBForm.UserSettings = this.myContext.ParentForm.Workspace.UserProfileForAttributes;
      this.DTBForm.Dock = DockStyle.Fill;
      pnlForm.Controls.Add(DTBForm, 0, 0);
      this.btnSave = new System.Windows.Forms.Button();
      this.btnSave.Name = "btnSave";
      this.btnSave.Dock = DockStyle.Fill;
      this.btnSave.TabIndex = 0;
      this.btnSave.Text = "Apply changes";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += Form_btnSaveClick;
      // The parent form must be a Form, because of the cast below. Making the apply button its
      // AcceptButton lets Enter trigger the save.
      IWorkspaceForm UsedDBExplorer = myContext.ParentForm;
      ((Form)UsedDBExplorer).AcceptButton = this.btnSave;
      this.pnlForm.Controls.Add(this.btnSave, 1, 0);
      DTBForm.ToolTip = UsedDBExplorer.Tip; 

      // Get current color of the baseline data model....
      DTBForm.BgColor = myDataModel.ModelColor;

      // The split is created here but only placed in the layout by SetMode when the editor is
      // shown.
      this.split = new SplitContainer();
      this.split.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.split.SplitterDistance = pnl.Height / 2;
      this.split.Panel2.Controls.Add(this.pnlForm);
      this.split.Dock = System.Windows.Forms.DockStyle.Fill;

      this.listTitle = new System.Windows.Forms.Label();
      this.listTitle.BackColor = Color.Black;
      this.listTitle.ForeColor = Color.White;
      this.listTitle.Padding = new Padding(2);
      this.listTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.listTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.listTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.listTitle.Dock = DockStyle.Fill;
      this.listTitle.AutoSize = false;
      this.listTitle.AutoEllipsis = true;
      this.listTitle.Paint += PaintLabel;

      this.listDB = new ExListView();
      this.listDB.Dock = DockStyle.Fill;
      listDB.ShowGroups = true;
      this.listDB.AutoSize = true;
      this.listDB.AllowDrop = true;
      this.listDB.Location = new Point(1, 0);
      this.listDB.Name = "listDB";
      this.listDB.Scrollable = true;
      this.listDB.TabIndex = 0;
      this.listDB.AllowColumnReorder = true;
      this.listDB.UseCompatibleStateImageBehavior = false;
      this.listDB.FullRowSelect = true;
      this.listDB.ContextMenuStrip = Context.Menu;

      this.listDB.LargeImageList = Context.ParentForm.Model.LargeIcons;
      this.listDB.SmallImageList = Context.ParentForm.Model.Icons;

      // List events are turned into this renderer's drag, open and selection events.
      this.listDB.ItemDrag += new ItemDragEventHandler(listDB_ItemDrag);
      this.listDB.DragOver += new System.Windows.Forms.DragEventHandler(listDB_DragOver);
      this.listDB.DragDrop += new System.Windows.Forms.DragEventHandler(listDB_DragDrop);
      this.listDB.DoubleClick += new System.EventHandler(this.listDB_DblClick);
      this.listDB.RefreshRequired += new ExListView.RefreshHandler(RefreshAll);
      this.listDB.ItemSelectionChanged += listDB_AfterSelect;

      DBExplorer_AddItem_Hdl = new IWorkspaceForm.ItemEventHandler(DBExplorer_AddItem);
      DBExplorer_EditItem_Hdl = new IWorkspaceForm.ItemEventHandler(DBExplorer_EditItem);
      DBExplorer_DeleteItem_Hdl = new IWorkspaceForm.ItemEventHandler(DBExplorer_DeleteItem);
      DBExplorer_UnDeleteItem_Hdl = new IWorkspaceForm.ItemEventHandler(DBExplorer_UnDeleteItem);
      DBExplorer_RootItemChanged_Hdl = new IWorkspaceForm.DisplayEventHandler(DBExplorer_RootItemChanged);

      Workspace_DatabaseSaved_Hdl = new IWorkspace.DatabaseEventHandler(Workspace_DatabaseSaved);
      Workspace_BaselineReferenceChanged_Hdl = new IWorkspace.BaselineEventHandler(Workspace_BaselineReferenceChanged);

      // The stored delegates are subscribed so Terminate can remove them.
      Context.ParentForm.ItemAdded += this.DBExplorer_AddItem_Hdl;
      Context.ParentForm.ItemChanged += this.DBExplorer_EditItem_Hdl;
      Context.ParentForm.ItemDeleted += this.DBExplorer_DeleteItem_Hdl;
      Context.ParentForm.ItemUnDeleted += this.DBExplorer_UnDeleteItem_Hdl;
      Context.ParentForm.RootItemChanged += this.DBExplorer_RootItemChanged_Hdl;

      //elemental link with the dataManager
      Context.ParentForm.Workspace.DatabaseSaved += this.Workspace_DatabaseSaved_Hdl;
      Context.ParentForm.Workspace.BaselineReferenceChanged += this.Workspace_BaselineReferenceChanged_Hdl;

      // The outer panel goes into the host control, with the title in row 0 and the list in row 1.
      Context.ParentControl.Controls.Add(this.pnl);
      this.pnl.Controls.Add(listTitle, 0, 0);
      this.pnl.Controls.Add(this.listDB, 0, 1);
    } // Init

    /// <summary>
    /// No user settings are applied or saved; GetUserSettings returns null.
    /// </summary>
    public virtual void ApplyUserSettings(object Settings)
    {

    } // ApplyUserSettings

    public virtual object GetUserSettings()
    {
      return null;
    } // GetUserSettings

    public virtual void ShowOptionDialog()
    {

    } // ShowOptionDialog
    
    /// <summary>
    /// Options are decoded into a table with the keys background, showform and formposition. The
    /// background is cleared first and set again only when the resolved path exists. Only "yes"
    /// shows the form, and any other value hides it. Only "top" puts the form in the upper panel.
    /// </summary>
    public virtual void SetMode(string Name, string Options)
    {
      listDB.BackgroundImage = null;
      Panel P_Form = split.Panel2;
      Panel P_List = split.Panel1;
      if (!string.IsNullOrEmpty(Options))
      {
        Hashtable myOptions = RenderersToolBox.DecodeOptions(Options);
        if (myOptions["background"] != null)
        {
          string strPath = (string)myOptions["background"];
          strPath = WorkspaceDef.RelativeToAbsolutePath(strPath);

          if (File.Exists(strPath))
          {
            listDB.BackgroundImage = Image.FromFile(strPath);
            listDB.BackgroundImageLayout = ImageLayout.Center;
          }
        }
        if (myOptions["showform"] != null)
        {
            ShowForm = (string)myOptions["showform"] == "yes";
        }
        if (myOptions["formposition"] != null
          && (string) myOptions["formposition"] == "top")
        {
          P_Form = split.Panel1;
          P_List = split.Panel2;
        }
      }
      btnShowForm.Checked = ShowForm;

      // Adding the list to the split panel moves it out of the outer panel's row 1.
      if (this.ShowForm)
      {
        pnl.Controls.Add(this.split, 0, 1);
        P_Form.Controls.Add(this.pnlForm);
        P_List.Controls.Add(this.listDB);
        this.BuildForm();
      }
      else
      {
        // Hiding empties the form panel, removes the split, and puts the list straight back into
        // row 1.
        P_Form.Controls.Clear();
        pnl.Controls.Remove(this.split);
        this.pnl.SuspendLayout();
        this.pnl.Controls.Add(listDB, 0, 1);
        this.pnl.ResumeLayout(true);

      }

      // Every mode ends as a details view, followed by a full rebuild.
      CurrentMode = ListViewRendererModes.Evolution;
      listDB.AutoArrange = true;
      listDB.View = View.Details;
      BeginUpdate();
      this.Refresh();
      BuildForm();
      listDB.EndUpdate();

    } // SetMode


    public virtual void SetMode(string Name)
    {
      this.SetMode(Name, null);
    } // SetMode

    /// <summary>
    /// Clears the data, disposes the list, and removes each handler that Init subscribed on the
    /// parent form and workspace.
    /// </summary>
    public virtual void Terminate()
    {
      listDB.Items.Clear();
      Content.Clear();
      Selection.Clear();

      listDB.Dispose();

      IWorkspaceForm myForm = this.myContext.ParentForm;
      //  ... and remove any handler to avoid memory leak effects
      myForm.ItemAdded -= this.DBExplorer_AddItem_Hdl;
      myForm.ItemChanged -= this.DBExplorer_EditItem_Hdl;
      myForm.ItemDeleted -= this.DBExplorer_DeleteItem_Hdl;
      myForm.ItemUnDeleted -= this.DBExplorer_UnDeleteItem_Hdl;
      myForm.RootItemChanged -= this.DBExplorer_RootItemChanged_Hdl;

      //elemental link with the dataManager
      myForm.Workspace.DatabaseSaved -= this.Workspace_DatabaseSaved_Hdl;
      myForm.Workspace.BaselineReferenceChanged -= this.Workspace_BaselineReferenceChanged_Hdl;

    } // Terminate

    /// <summary>
    /// This renderer produces no HTML.
    /// </summary>
    public virtual string RenderHTML()
    {
      return null;
    }
    //------------------------------------------------------------------------//
  } // class BaselineRenderer <-> IRenderer
} // DataFrontEnd
