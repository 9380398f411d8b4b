/*
 * Shows the children of the current parent XML node as a transposed ListView. Each model ATTRIBUTE
 * is a row, each displayed item is a column, and column 0 holds the attribute labels. Changes from
 * the workspace form arrive through handlers that use listDB.Invoke to run on the list's thread,
 * where they update Content and the matching columns; a root change or a refresh rebuilds
 * everything through BeginUpdate, Refresh, BuildForm and listDB.EndUpdate. Row indexes are shared
 * by AttrList, BitmapMakers, StringMakers and listDB.Items, and column numbers are Content indexes
 * plus one. Clicking a header selects that item for the ItemEditor, whose Apply changes button
 * reports old and new nodes to the data manager, and Init must run before any other member because
 * it creates every collection and control.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using ToolInterfaces;
using RendererInterfaces;
using DataToolBox;
using Parameters;

namespace DataFrontEnd
{
	/// <summary>
	/// Shows the items of the current folder as columns and their attributes as rows.
	/// </summary>
	public class VerticalRenderer : IRenderer
	{
		#region Member m_Variables
		
        /// <summary>
        /// Outer layout: a 30-pixel title row above row 1, which holds either the list alone or the
        /// split container.
        /// </summary>
        private TableLayoutPanel  pnl;
		/// <summary>
		/// Editor on the left at 90 percent width, with the save button in a fixed 50-pixel column
		/// on the right.
		/// </summary>
		private TableLayoutPanel pnlForm;
		private Label listTitle;
		/// <summary>
		/// Holds the list and the edit form while ShowForm is on; the "formposition" option decides
		/// which panel gets the form.
		/// </summary>
		private SplitContainer split;

		/// <summary>
		/// These delegate types wrap the model-change handlers so listDB.Invoke can run them on the
		/// list's UI thread.
		/// </summary>
		private delegate void ListAddItemHandler	(XmlNode Item);
		private delegate void ListChangeRootItemHandler	(XmlNode Item,ArrayList DisplayedItems);
		private delegate void ListDeleteItemHandler	(XmlNode Item);
		private delegate void ListEditItemHandler(XmlNode Item);
		private delegate void ListRefreshHandler();

		/// <summary>
		/// Items picked by a header click; listDB_ColumnClick clears it and adds only the clicked
		/// item.
		/// </summary>
		private ArrayList Selection;
		/// <summary>
		/// Displayed items in column order: Content[k] is shown in listDB column k+1, so this list
		/// must change in step with the columns.
		/// </summary>
		private ArrayList Content;
		/// <summary>
		/// Row keys built as NAME followed by TYPE, so NAME "Size" and TYPE "int" give "Sizeint";
		/// index i here is also row i in listDB.Items, BitmapMakers and StringMakers.
		/// </summary>
		private ArrayList AttrList;
		private ArrayList BitmapMakers;
		private ArrayList StringMakers;
		private IRendererContext myContext;
		private IDataModel myDataModel;
		private Button btnSave;
		/// <summary>
		/// List column currently highlighted; 0 means none, because column 0 holds the attribute
		/// labels and is never highlighted.
		/// </summary>
		private int previousSelectedColumn;
		private ToolStripButton btnShowForm;
		private Image ImageNoForm;
		private Image ImageForm;
		private ToolStripItem[] tsOptions;
		/// <summary>
		/// Whether the edit form is shown; set by the toolbar button or by the "showform" option in
		/// SetMode.
		/// </summary>
		private bool ShowForm;
		private ItemEditor DTBForm;
		private Font myFont;
		private ExListView listDB;
		#endregion Member m_Variables



		/// <summary>
		/// Folder node whose children are displayed; Apply changes edits it when nothing is
		/// selected.
		/// </summary>
		private XmlNode CurrentParent;
		/// <summary>
		/// Target recorded by the last DragOver; DragDrop reuses it instead of resolving the drop
		/// point again.
		/// </summary>
		private XmlNode DropNode;


		public virtual XmlNode ParentItem{get{return CurrentParent;}}
		public virtual ArrayList SelectedItems{get{return Selection;}}
		public virtual ArrayList Items{get{return Content;}}
		public virtual string Mode{get{return "Vertical";}}

		private void listDB_ItemDrag(object sender, ItemDragEventArgs e)
		{
			DataToolBox.Baseline WS = (DataToolBox.Baseline)myContext.ParentForm.Workspace.Baseline;
			IWorkspaceForm.DragDropEventArgs args = new IWorkspaceForm.DragDropEventArgs();
	
			args.Data = new DataPacket(myContext.ParentForm.DataManager,null);
			// The packet gets its own ArrayList, so later changes to Selection do not alter the
			// dragged items.
			args.Data.Items = new ArrayList();
			foreach(XmlNode item in Selection)
			{
				args.Data.Items.Add(item);
			}
		
			if(OnItemDrag != null) OnItemDrag(this,args);
		}	
		private void listDB_DragOver(object sender, DragEventArgs e)
		{
			IWorkspaceForm.DragDropEventArgs args = new IWorkspaceForm.DragDropEventArgs();
			args.DragArgs = e;
			// When no row is under the pointer, the target falls back to the current parent
			// folder.
			XmlNode itemDropped = GetItemAt(e.X,e.Y);
			DropNode = itemDropped;	
			if(itemDropped != null)
			{
				args.TargetNode = itemDropped;
			}
			else
			{
				args.TargetNode = CurrentParent;
				DropNode = CurrentParent;
			}
			if(OnDragOver != null) OnDragOver(this,args);
		}	
		private void listDB_DragDrop(object sender, DragEventArgs e)
		{
			IWorkspaceForm.DragDropEventArgs args = new IWorkspaceForm.DragDropEventArgs();
			args.DragArgs = e;
			// Uses the target stored by the last DragOver event.
			args.TargetNode = DropNode;
			if(OnDrop != null)OnDrop(this,args);
		}	

		/// <summary>
		/// Header clicks drive selection. Clicking column 3, for example, selects Content[2], loads
		/// it into the editor, restores the colors of the previously highlighted column in every
		/// row, paints column 3 with the system highlight colors and stores 3 in
		/// previousSelectedColumn. Clicking column 0 clears the highlight and the selection.
		/// </summary>
		private void listDB_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// With no rows there are no cells to color, so the selection is left as it is and no
			// event is raised.
			if(listDB.Items.Count == 0) return;
			Selection.Clear();

			if(e.Column > 0)
			{
				XmlNode itm = (XmlNode)Content[e.Column-1];
				DTBForm.Item = itm;
				Selection.Add(itm);
				foreach(ListViewItem l in listDB.Items)
				{
				
					// Column 0 is never highlighted, so its colors are not restored.
					if(previousSelectedColumn != 0)
					{
						l.SubItems[previousSelectedColumn].BackColor = listDB.BackColor;
						l.SubItems[previousSelectedColumn].ForeColor = listDB.ForeColor;
					}
					l.SubItems[e.Column].BackColor = Color.FromKnownColor(KnownColor.Highlight);	
					l.SubItems[e.Column].ForeColor = Color.FromKnownColor(KnownColor.HighlightText);	
				}
				previousSelectedColumn = e.Column;
			}
			else
			{
				foreach(ListViewItem l in listDB.Items)
				{
					l.SubItems[previousSelectedColumn].BackColor = listDB.BackColor;
					l.SubItems[previousSelectedColumn].ForeColor = listDB.ForeColor;
				}
				previousSelectedColumn = 0;
			}

			// Raised for column 0 as well, carrying the now empty selection.
			IWorkspaceForm.SelectionEventArgs args = new IWorkspaceForm.SelectionEventArgs(Selection);
			if(OnItemSelectionChanged != null) OnItemSelectionChanged(this,args);
		}

		private void Form_btnSaveClick(object sender, System.EventArgs e)
		{
			// Clones are taken before DTBForm.SaveChanges writes into the nodes, so EditItem
			// receives the state as it was before the edit.
			XmlNode oldItem = null;
			ArrayList oldItems=null;
			// With nothing selected, the edit applies to the current parent folder.
			if(Selection.Count == 0)
			{
				oldItem = CurrentParent.Clone();
			}
			else
			{
				oldItems = new ArrayList();
				foreach(XmlNode currentNode in Selection)
				{
					oldItems.Add(currentNode.Clone());
				}
			}
			DTBForm.SaveChanges();
			if(Selection.Count == 0)
			{
				myContext.DataContext.Manager.EditItem(CurrentParent,oldItem);
			}
			else
			{
				// pos pairs each selected node with the clone that was added to oldItems in the
				// same order.
				int pos = 0;
				foreach(XmlNode currentNode in Selection)
				{
					myContext.DataContext.Manager.EditItem(currentNode,(XmlNode)oldItems[pos]);
					pos++;
				}
			}
		}
	

		private void Form_btnShowFormClick(object sender, EventArgs e)
		{
			// CheckOnClick has already toggled Checked before this runs; the image then shows the
			// view the next click would switch to.
			if (btnShowForm.Checked)
			{
				ShowForm = true;
				btnShowForm.Image = ImageNoForm;
			}
			else
			{
				ShowForm = false;
				btnShowForm.Image = ImageForm;
			}
			// No options are passed, so only ShowForm changes the layout and the form goes to the
			// default Panel2.
			SetMode(Mode);
		}

		#region DBExplorer related

		/// <summary>
		/// Delegate instances are kept so that Terminate can unsubscribe the same objects that Init
		/// subscribed.
		/// </summary>
		private IWorkspaceForm.ItemEventHandler		DBExplorer_AddItem_Hdl;
		private IWorkspaceForm.ItemEventHandler		DBExplorer_EditItem_Hdl;		
		private IWorkspaceForm.ItemEventHandler		DBExplorer_DeleteItem_Hdl;
		private IWorkspaceForm.ItemEventHandler		DBExplorer_UnDeleteItem_Hdl;
		private IWorkspaceForm.DisplayEventHandler	DBExplorer_RootItemChanged_Hdl;
		private IWorkspace.DatabaseEventHandler		Workspace_DatabaseSaved_Hdl;
		private IWorkspace.BaselineEventHandler		Workspace_BaselineReferenceChanged_Hdl;
					
		private void DBExplorer_AddItem(object sender, IWorkspaceForm.ItemEventArgs e)
		{
			// Invoke blocks the raising thread until ListAddItem has run on the list's thread.
			listDB.Invoke(new ListAddItemHandler(ListAddItem), new object[]{e.NewItem});
		}


		private void DBExplorer_EditItem(object sender, IWorkspaceForm.ItemEventArgs e)
		{
			listDB.Invoke(new ListEditItemHandler(UpdateSelectedItem),  new object[]{e.NewItem});
		}

		private void DBExplorer_DeleteItem(object sender, IWorkspaceForm.ItemEventArgs e)
		{
			listDB.Invoke(new ListDeleteItemHandler(ListDeleteItem), new object[]{e.OldItem});		
		}

		private void DBExplorer_UnDeleteItem(object sender, IWorkspaceForm.ItemEventArgs e)
		{

		}
	
	
		private void DBExplorer_RootItemChanged(object sender, IWorkspaceForm.DisplayEventArgs e) 
		{			
			listDB.Invoke(new ListChangeRootItemHandler(ListChangeRootItem), new object[]{e.ParentItem,e.DisplayedItems});
		}

		private void DBExplorer_Refresh(object sender)
		{
			listDB.Invoke(new ListRefreshHandler(RefreshAll));
		}

		private void ListAddItem(XmlNode Item)
		{
			// Only direct children of the displayed folder get a column. Content.Add comes first
			// because FillColumn finds the column number through Content.IndexOf.
			if(Item.ParentNode == CurrentParent)
			{
				Content.Add(Item);
				AddItem(Item);
			}
		}
		
		private void ListDeleteItem(XmlNode Item)
		{
			// The column index is taken before Remove and is 0 when the item is absent. For
			// example, removing Content[1] removes column 2; a highlight on column 4 then moves to
			// 3, and a highlight on column 2 resets to 0.
			int i = Content.IndexOf(Item)+1;
			Content.Remove(Item);
			if(i > 0){
				listDB.Columns.RemoveAt(i);	
				foreach(ListViewItem l in listDB.Items) l.SubItems.RemoveAt(i);
				if(i == previousSelectedColumn) previousSelectedColumn = 0;
				if(i < previousSelectedColumn) previousSelectedColumn--;
			}
		}

		private void ListChangeRootItem(XmlNode Item,ArrayList DisplayedItems)
		{
			// A new root replaces the content, drops the selection and highlight, then rebuilds
			// the rows, the columns and the editor.
			CurrentParent = Item;
			Content.Clear();
			Content.AddRange(DisplayedItems);
			Selection.Clear();
			previousSelectedColumn = 0;
			BeginUpdate();
			Refresh();
			BuildForm();
			listDB.EndUpdate();
		}
		private void Workspace_DatabaseSaved(object sender)
		{
		}

		private void Workspace_BaselineReferenceChanged(object Baseline, BaselineEventArgs e)
		{
		}
		#endregion

		#region Manager/List related
		/// <summary>
		/// When a parent is set, suspends painting, updates the title, clears columns, rows and
		/// per-row handlers, and recreates one row for each ATTRIBUTE under the ITEM children of
		/// the parent's model node. With no parent, nothing is cleared or suspended.
		/// </summary>
		private void BeginUpdate()
		{
			if(ParentItem != null)
			{
				listDB.BeginUpdate();
				if(myDataModel != null)
				{
					// The icon is looked up by the parent element's name in the model's large
					// image list.
					listTitle.Image = myDataModel.LargeIcons.Images[CurrentParent.Name];               
				}
				listTitle.Text = DataToolBox.DataManager.GetFullPath(CurrentParent);
                listDB.ClearColumns();
				listDB.Items.Clear();
				BitmapMakers.Clear();
				StringMakers.Clear();
				AttrList.Clear();
				// Rows are attributes, so whole-row selection is switched off here even though
				// Init enables it.
				listDB.FullRowSelect = false;
				listDB.UseDefaultHeaderContextMenu = false;
				// The renderer's context menu moves from the list body to the column headers,
				// where items are selected.
				listDB.HeaderContextMenu = myContext.Menu;
				listDB.ContextMenuStrip = null;
				// Column 0 holds the attribute labels; item columns are added after it by Refresh.
				listDB.AddColumn("Attributes/Items", "__main__");
				
				//add models attributes 
				XmlNode Model;
				if(myDataModel != null)
				{
					Model = myDataModel.GetModelNode(CurrentParent);
				}
				else
				{
					Model = null;
				}
				if(Model != null)
				{
                    foreach (XmlNode child in Model.ChildNodes)
                    {
                        if (child.Name == "ITEM")
                        {
                            foreach (XmlNode attr in child.ChildNodes)
                            {
                                if (attr.Name == "ATTRIBUTE")
								{
									// AddAttribute skips keys it already has, so an attribute
									// defined under several ITEM nodes yields one row.
									AddAttribute(attr);
								}
                            }
						}
					}
				}
			}
		}
		
		private void EndUpdate()
		{
			BuildForm();
			listDB.EndUpdate();
		}
			
		#endregion
		
		#region Main routines

		/// <summary>
		/// X and Y are screen coordinates from the drag event and are converted to list client
		/// coordinates; the hit row's Tag is returned as the node.
		/// </summary>
		private XmlNode GetItemAt(int X, int Y)
		{
			Point pnt = new Point(X,Y);
			pnt = listDB.PointToClient(pnt);		
			ListViewItem res =listDB.GetItemAt(pnt.X,pnt.Y);
			if(res != null)
			{
				return (XmlNode)res.Tag;
			}
			return null;
		}
      
        /// <summary>
        /// The header text is "Folder" or "Link" by node type, and otherwise the value of the
        /// node's first XML attribute, so a node needs at least one attribute. The key uses the
        /// column count before the add: with the label column and two items present, the new key is
        /// "__item3__".
        /// </summary>
        private void AddItem(XmlNode Item)
        {
            string itemName = null;
            DataToolTypes type = myDataModel.GetNodeType(Item);
            if (type== DataToolTypes.DTT_Folder)
            {
                itemName = "Folder";
            }
            else if (type == DataToolTypes.DTT_Link)
            {
                itemName = "Link";
            }
            else if (type==DataToolTypes.DTT_Item && 
                myDataModel.GetModelNode(Item) != null)
            {
                itemName = Item.Attributes[0].Value;
            }
            if (itemName == null)
            {
                itemName = Item.Attributes[0].Value;
            }
            // FillColumn must follow the AddColumn call, since it writes sub items at the new
            // column's index.
            listDB.AddColumn(itemName, "__item" + listDB.Columns.Count + "__");
            FillColumn(Item);   
		}

        private void RemoveItem(XmlNode Item)
        {
            int i = Content.IndexOf(Item) + 1;
            if(i > 1)
            {
				listDB.Columns.RemoveAt(i);			
			}
		}

		/// <summary>
		/// Refills the item's column when it is displayed, then assigns the item to the editor
		/// again when the form is visible and already showing it.
		/// </summary>
		private void UpdateSelectedItem(XmlNode Item)
		{
			if(Content.IndexOf(Item)+1 > 0)
			{
				FillColumn(Item);
			}

			if(ShowForm && DTBForm.Item == Item)
			{
				DTBForm.Item = Item;
			}
		}
	   
		/// <summary>
		/// Hides groups and removes every column and sub item except column 0. It then re-adds one
		/// column per Content entry in order, which restores the rule that column k+1 shows
		/// Content[k].
		/// </summary>
		private void Refresh()
		{
            listDB.ShowGroups = false;
            if(listDB.Columns.Count > 1)
            {
                do{
                    listDB.Columns.RemoveAt(1);
                }while(listDB.Columns.Count > 1);
            }
            foreach(ListViewItem l in listDB.Items)
            {
                while(l.SubItems.Count > 1){
                    l.SubItems.RemoveAt(1);
                }
            }
            ArrayList content = Content;
            if(content != null){
                foreach(XmlNode Item in content){
                    AddItem(Item);
                }
            }
		}
        
        private void ClearItems()
        {
            listDB.Items.Clear();			
            Content.Clear();			
        }

        /// <summary>
        /// Colors cells of folders and items whose XML attribute names appear in the model's color
        /// table, addressing each cell by row index and attribute name.
        /// </summary>
        private void SetItemColor(ListViewItem l,XmlNode i)
        {
            DataToolTypes type=myDataModel.GetNodeType(i);
            if (type==DataToolTypes.DTT_Folder ||
                type==DataToolTypes.DTT_Item)
            {
                Hashtable attributeColors = myDataModel.GetAttributesColor(i);
                if (attributeColors!=null)
                {
                    foreach (XmlNode attr in i.Attributes)
                    {
                        if (attributeColors.ContainsKey(attr.Name))
                        {
                            listDB.SetCellColor(
                                l.Index,attr.Name,(Color)attributeColors[attr.Name]);
                        }
                    }
                }
            }
            
        }

		#endregion Main routines

		// Paint header with a gradient and its image on the left
		private void PaintLabel(object sender, PaintEventArgs e)
		{
			// Draws a diagonal gradient from the model color (AliceBlue when the model color is
			// Transparent) to white, then the image at 26x26 from (2,2) and the text in black
			// starting at x=30.
			Label thisLabel = (Label) sender;
			Color modelColor = Color.AliceBlue;
			if (myDataModel.ModelColor != Color.Transparent) modelColor = myDataModel.ModelColor;
			Color bodyColor = Color.White;
			PointF endPoint = new PointF(thisLabel.Width,thisLabel.Height);
			PointF startPoint = new PointF(0,0);
			System.Drawing.Drawing2D.LinearGradientBrush brush1 = new System.Drawing.Drawing2D.LinearGradientBrush(startPoint, endPoint, modelColor, bodyColor);
			e.Graphics.FillRectangle(brush1, 0, 0, thisLabel.Width, thisLabel.Height);
			if (thisLabel.Image != null) e.Graphics.DrawImage(thisLabel.Image,2,2,26,26);
			e.Graphics.DrawString(thisLabel.Text, thisLabel.Font, Brushes.Black,30,6);
		
		
		}		

		/// <summary>
		/// synchronized refressh 
		/// </summary>
		private void RefreshAll()
		{
			// Same rebuild as a root change, but keeps the current Content and selection;
			// ExListView.RefreshRequired and DBExplorer_Refresh lead here.
			BeginUpdate();
			Refresh();
			BuildForm();
			listDB.EndUpdate();
		}
		/*
		 * Fill a column with attributes values
		 */
		private void FillColumn(XmlNode itm){
			// Column number is the Content index plus one, so Content[0] fills column 1.
			int col_idx = Content.IndexOf(itm)+1;
			XmlNode model = myDataModel.GetModelNode(itm);
			if(model!=null){
				foreach(XmlNode attr in model.ChildNodes){
					if(attr.Name=="ATTRIBUTE"){
						ListViewItem nl;
						// Rows are matched by the same NAME+TYPE key as AttrList; model attributes
						// with no row are skipped.
						string model_attr_name = attr.Attributes["NAME"].Value+attr.Attributes["TYPE"].Value;
						int row_idx = AttrList.IndexOf(model_attr_name);
						if (row_idx >= 0){
							nl = listDB.Items[row_idx];
							// A missing XML attribute on the item gives null, which FillCell
							// passes to the row's text handler.
							XmlAttribute item_attr = itm.Attributes[attr.Attributes["NAME"].Value];
							string attr_val;
							if (item_attr!=null){
								attr_val = item_attr.Value;
							}else attr_val = null;
							FillCell(attr_val, nl, col_idx);
						}
					}
				}
			}
			/*Ensure that all column exist*/
			
			foreach(ListViewItem l in listDB.Items){
				for(int i = l.SubItems.Count;i<=col_idx;i++){
					l.SubItems.Add("");
				}
			}
		}
		/// <summary>
		/// Pads the row to col_idx, attaches a DrawCellHandler holding the row's bitmap maker, and
		/// sets the text to the raw value. If the row has a string handler, that handler's result
		/// replaces the text, even when the value is null.
		/// </summary>
		private void FillCell(string val,ListViewItem l,int col_idx){
			if(l.SubItems.Count <= col_idx){
				do{
					l.SubItems.Add("");
				}while(l.SubItems.Count <= col_idx);
			}
			/*Drawing content*/
			DrawCellHandler dh = new DrawCellHandler();
			dh.Bitmap = null;
			// BitmapMakers and StringMakers are indexed by row, because AddAttribute appends to
			// both each time it adds a row.
			dh.BitmapMaker = (BitmapHandler)BitmapMakers[l.Index];
			StringHandler sh = (StringHandler)StringMakers[l.Index];

			ListViewItem.ListViewSubItem si = l.SubItems[col_idx];
			if (val != null){
				si.Text = val;
			}
			if(sh != null){
				si.Text = sh(val);
			}
			si.Tag = dh;
		}
		
		/// <summary>
		/// Adds one row per new NAME+TYPE key, labelled with DESC when present and NAME otherwise.
		/// The extra sub item added here is stripped by Refresh, which always follows BeginUpdate
		/// before item columns are filled.
		/// </summary>
		private void AddAttribute(XmlNode attr)
		{
			ListViewItem n;
			string name = attr.Attributes["NAME"].Value+attr.Attributes["TYPE"].Value;
			string descName;
			if(!AttrList.Contains(name))
			{
				AttrList.Add(name);
				if(attr.Attributes["DESC"] != null)
				{
					descName = attr.Attributes["DESC"].Value;
				}
				else
				{
					descName = attr.Attributes["NAME"].Value;
				}
				n = listDB.Items.Add(descName);
				// Allows per-cell colors, so the highlight from ColumnClick and the colors from
				// SetCellColor can show.
				n.UseItemStyleForSubItems = false;
				n.Name = descName;
				n.SubItems.Add(descName);
				n.BackColor = Color.FromKnownColor(KnownColor.Control);
				n.Font = myFont;
				// The parameter built from the attribute definition supplies the row's draw and
				// text handlers, stored at the row's index.
				IParameter p = ParametersManager.BuildParameter(attr);
				BitmapMakers.Add(p.DrawHandler);
				StringMakers.Add(p.TextHandler);
			}
		}
		
		#region Build edit Form		
		/// <summary>
		/// Points the editor at the current parent and disables Apply changes when there is none.
		/// </summary>
		private void BuildForm()
		{
			DTBForm.Item = CurrentParent;
			btnSave.Enabled = (DTBForm.Item != null); 
		}
		#endregion

        public event IWorkspaceForm.DisplayEventHandler OnRootItemChanged;
        
        /// <summary>
        /// Protected raisers let subclasses fire the same events that the public event accessors
        /// below forward to.
        /// </summary>
        protected void raise_OnRootItemChanged(object sender, IWorkspaceForm.DisplayEventArgs e)
        {
            if (OnRootItemChanged != null)
                OnRootItemChanged(sender, e);
        }

        public event IWorkspaceForm.SelectionEventHandler OnItemSelectionChanged;
        
        protected void raise_OnItemSelectionChanged(object sender, IWorkspaceForm.SelectionEventArgs e)
        {
            if (OnItemSelectionChanged != null)
                OnItemSelectionChanged(sender, e);
        }

        public event IWorkspaceForm.DragDropEventHandler OnDrop;
        
        protected void raise_OnDrop(object sender, IWorkspaceForm.DragDropEventArgs e)
        {
            if (OnDrop != null)
                OnDrop(sender, e);
        }

        public event IWorkspaceForm.DragDropEventHandler OnDragOver;
        
        protected void raise_OnDragOver(object sender, IWorkspaceForm.DragDropEventArgs e)
        {
            if (OnDragOver != null)
                OnDragOver(sender, e);
        }

        public event IWorkspaceForm.DragDropEventHandler OnItemDrag;
        
        protected void raise_OnItemDrag(object sender, IWorkspaceForm.DragDropEventArgs e)
        {
            if (OnItemDrag != null)
                OnItemDrag(sender, e);
        }

        /// <summary>
        /// Interface events forward to the On* events, so both kinds of subscriber share one
        /// invocation list.
        /// </summary>
        public virtual event IWorkspaceForm.DisplayEventHandler RootItemChanged
        {
            add
            {
                OnRootItemChanged += value;
            }
            remove
            {
                OnRootItemChanged -= value;
            }
        }

        public virtual event IWorkspaceForm.SelectionEventHandler ItemSelectionChanged
        {
            add
            {
                OnItemSelectionChanged += value;
            }

            remove
            {
                OnItemSelectionChanged -= value;
            }
        }

        public virtual event IWorkspaceForm.DragDropEventHandler Drop
        {
            add
            {
                OnDrop += value;
            }
            remove
            {
                OnDrop-=value;
            }
        }

        public virtual event IWorkspaceForm.DragDropEventHandler DragOver
        {
            add
            {
                OnDragOver += value;
            }
            remove
            {
                OnDragOver-=value;
            }
        }
        
        public virtual event IWorkspaceForm.DragDropEventHandler ItemDrag
        {
            add
            {
                OnItemDrag += value;
            }
            
            remove
            {
                OnItemDrag-=value;
            }
        }

        #region IRenderer implementation

        /// <summary>
        /// Creates the collections, the toolbar button, the layouts, the editor, the split
        /// container, the title and the list, subscribes to workspace events, and then adds pnl to
        /// the parent control. At first pnl holds only the title and the list; the split container
        /// joins when SetMode shows the form.
        /// </summary>
        public virtual void Init(IRendererContext Context)
		{
			// Resources attached to the DBExplorer type supply the two form-toggle images.
			ComponentResourceManager resources= new System.ComponentModel.ComponentResourceManager(typeof(DBExplorer));
			myContext = Context;
			myDataModel = Context.ParentForm.Model;			
			Content = new ArrayList();
			Selection = new ArrayList();
			BitmapMakers = new ArrayList();
			StringMakers = new ArrayList();
			AttrList = new ArrayList();
			previousSelectedColumn = 0;
			myFont = new Font(FontFamily.GenericSansSerif,8,FontStyle.Bold);
			//Init bottombar
			tsOptions = new ToolStripItem[1];
			btnShowForm = new ToolStripButton();
			btnShowForm.Name = "btnShowForm";
			btnShowForm.Dock = DockStyle.Top;
			btnShowForm.Text="Show edit form";
			btnShowForm.CheckOnClick = true;
			btnShowForm.Click += new EventHandler(this.Form_btnShowFormClick);
			ImageForm = (Image)resources.GetObject("view_form");
			btnShowForm.Image = ImageForm;
			ImageNoForm  = (Image)resources.GetObject("view_noform");
			tsOptions[0]=btnShowForm;
			// The toolbar items are registered with this renderer as their key.
			Context.ParentForm.ToolBarItems.Add(this,tsOptions);

			pnl = new TableLayoutPanel();
			pnl.ColumnCount = 1;
			pnl.RowCount = 2;
			pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100F));
			pnl.Dock = DockStyle.Fill;
			pnl.AutoSize=true;


			#region edit form
			pnlForm = new TableLayoutPanel();
			pnlForm.ColumnCount = 2;
			pnlForm.RowCount = 1;
			pnlForm.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			pnlForm.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90F));
			pnlForm.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
			pnlForm.AutoSize=true;
			pnlForm.Dock = DockStyle.Fill;

			DTBForm = new ItemEditor(Context.DataContext.Manager);
			DTBForm.UserSettings = Context.ParentForm.Workspace.UserProfileForAttributes;
			DTBForm.Dock=DockStyle.Fill;
			pnlForm.Controls.Add(DTBForm, 0, 0);
			
			btnSave = new System.Windows.Forms.Button();
			btnSave.Name = "btnSave";
			btnSave.Dock = DockStyle.Fill;
			btnSave.TabIndex = 0;
			btnSave.Text = "Apply changes";
			btnSave.UseVisualStyleBackColor=true;
			btnSave.Click += new System.EventHandler(this.Form_btnSaveClick);
			// Define Save as default button
			IWorkspaceForm frm = myContext.ParentForm;
			((Form) frm).AcceptButton = btnSave;
			pnlForm.Controls.Add(btnSave,1,0);
			DTBForm.ToolTip = frm.Tip;
			DTBForm.BgColor = myDataModel.ModelColor; 
			#endregion

			
			split = new System.Windows.Forms.SplitContainer();
			split.Orientation=System.Windows.Forms.Orientation.Horizontal;
			// The splitter starts at half of pnl's height at construction time.
			split.SplitterDistance = pnl.Height/2;
			split.Panel2.Controls.Add(pnlForm);
			split.Dock=DockStyle.Fill;

            listTitle = new System.Windows.Forms.Label();
			listTitle.BackColor=Color.Black;
			listTitle.ForeColor=Color.White;
			listTitle.Padding=new Padding(2);
			listTitle.ImageAlign=ContentAlignment.MiddleLeft;
			listTitle.TextAlign=ContentAlignment.MiddleLeft;
			listTitle.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			listTitle.Dock=DockStyle.Fill;
			listTitle.AutoSize=false;
			listTitle.AutoEllipsis=true;

			listTitle.Paint += new PaintEventHandler(PaintLabel);


			
			//Init list
			listDB = new ExListView();
			listDB.Dock = DockStyle.Fill;
			listDB.AutoSize = true;
			listDB.AllowDrop = true;

			listDB.Location = new System.Drawing.Point(1, 0);
			listDB.Name = "listDB";
			listDB.Scrollable = true;
			listDB.TabIndex = 0;
			listDB.AllowColumnReorder = true;
			listDB.UseCompatibleStateImageBehavior = false;
			listDB.FullRowSelect = true;
			listDB.ContextMenuStrip = Context.Menu;
			listDB.LargeImageList = Context.ParentForm.Model.LargeIcons;
			listDB.SmallImageList = Context.ParentForm.Model.Icons;

			listDB.ItemDrag += 
				new ItemDragEventHandler(listDB_ItemDrag);
			listDB.DragOver += 
				new DragEventHandler(listDB_DragOver);
			listDB.DragDrop += 
				new DragEventHandler(listDB_DragDrop);
			// ExListView requests a full rebuild through RefreshAll.
			listDB.RefreshRequired +=
				new ExListView.RefreshHandler(RefreshAll);
			listDB.ColumnClick +=
				new ColumnClickEventHandler(listDB_ColumnClick);


            DBExplorer_AddItem_Hdl=new IWorkspaceForm.ItemEventHandler (DBExplorer_AddItem);
            DBExplorer_EditItem_Hdl=new IWorkspaceForm.ItemEventHandler (DBExplorer_EditItem);
            DBExplorer_DeleteItem_Hdl=new IWorkspaceForm.ItemEventHandler (DBExplorer_DeleteItem);
			DBExplorer_UnDeleteItem_Hdl=new IWorkspaceForm.ItemEventHandler (DBExplorer_UnDeleteItem);
			DBExplorer_RootItemChanged_Hdl=new IWorkspaceForm.DisplayEventHandler (DBExplorer_RootItemChanged);
			Workspace_DatabaseSaved_Hdl=new IWorkspace.DatabaseEventHandler (Workspace_DatabaseSaved);
			Workspace_BaselineReferenceChanged_Hdl=new IWorkspace.BaselineEventHandler (Workspace_BaselineReferenceChanged);

			Context.ParentForm.ItemAdded += DBExplorer_AddItem_Hdl;
			Context.ParentForm.ItemChanged += DBExplorer_EditItem_Hdl;
			Context.ParentForm.ItemDeleted += DBExplorer_DeleteItem_Hdl;
			Context.ParentForm.ItemUnDeleted += DBExplorer_UnDeleteItem_Hdl;
			Context.ParentForm.RootItemChanged += DBExplorer_RootItemChanged_Hdl;
			Context.ParentForm.Workspace.DatabaseSaved += Workspace_DatabaseSaved_Hdl;
			Context.ParentForm.Workspace.BaselineReferenceChanged += Workspace_BaselineReferenceChanged_Hdl;

			// Title goes in row 0 and the list in row 1; SetMode later replaces row 1 with the
			// split container when the form is shown.
			Context.ParentControl.Controls.Add(pnl);
	        pnl.Controls.Add(listTitle,0,0);
            pnl.Controls.Add(listDB,0,1);
		}
				
		public virtual void ApplyUserSettings(Object Settings)
		{}

		public virtual object GetUserSettings()
		{
				return null;
		}

		public virtual void ShowOptionDialog()
		{
		}
		
		/// <summary>
		/// Decodes Options with RenderersToolBox.DecodeOptions. "background" is a relative path,
		/// made absolute and used as a centered image only if the file exists; "showform" is true
		/// only for "yes"; "formposition" "top" puts the form in Panel1. It then lays out the
		/// controls and rebuilds the list.
		/// </summary>
		public virtual void SetMode(string Name,string Options)
		{
            // Cleared on every call, so a background stays only while the option is passed again.
            listDB.BackgroundImage = null;
			Panel formPanel = split.Panel2;
            Panel listPanel = split.Panel1;

			if(!string.IsNullOrEmpty(Options))
			{
				Hashtable OptionsValues = RenderersToolBox.DecodeOptions(Options);
		
			
				if(OptionsValues["background"] != null)
				{
					string bckname= (string)OptionsValues["background"];
					bckname = WorkspaceDef.RelativeToAbsolutePath(bckname);
					if(System.IO.File.Exists(bckname))
					{
						listDB.BackgroundImage = Image.FromFile(bckname);
						listDB.BackgroundImageLayout = ImageLayout.Center;
					}
				}
				if(OptionsValues["showform"] != null)
				{
					// An absent key keeps the current ShowForm value.
					ShowForm = ((string)OptionsValues["showform"]=="yes");
				}

			 if(OptionsValues["formposition"] != null)
				{
					if((string)OptionsValues["formposition"]=="top")
					{

					formPanel=split.Panel1;
					listPanel=split.Panel2;
					
					}	
				
				}
          
           }
			
			// Keeps the toolbar button in step when the options changed ShowForm.
			btnShowForm.Checked = ShowForm;
			if (ShowForm)
			{
				pnl.Controls.Add(split,0,1);
                // Adding listDB to a split panel moves it out of pnl, because a WinForms control
                // has a single parent.
                formPanel.Controls.Add(pnlForm);
                listPanel.Controls.Add(listDB);

				BuildForm();
			}
			else		
			{
                // Empties the form panel, removes the split container and puts listDB back into
                // row 1 of pnl.
                formPanel.Controls.Clear();
				pnl.Controls.Remove(split);

				pnl.SuspendLayout();
                pnl.Controls.Add(listDB, 0, 1);
                pnl.ResumeLayout(true);
			}
			
            listDB.AutoArrange=true;
            listDB.View = View.Details;
            BeginUpdate();
            Refresh();
            BuildForm();
            listDB.EndUpdate();
		}
		
		public virtual void SetMode(string Name)
		{
			SetMode(Name,null);
		}
		
		/// <summary>
		/// Disposes the list, then unsubscribes all seven workspace handlers using the stored
		/// delegate instances.
		/// </summary>
		public virtual void Terminate()
		{
			listDB.Items.Clear();
			Content.Clear();
			listDB.Dispose();
            IWorkspaceForm frm = myContext.ParentForm;

            frm.ItemAdded -= DBExplorer_AddItem_Hdl;
		    frm.ItemChanged -= DBExplorer_EditItem_Hdl;
			frm.ItemDeleted -= DBExplorer_DeleteItem_Hdl;
			frm.ItemUnDeleted -= DBExplorer_UnDeleteItem_Hdl;
			frm.RootItemChanged -= DBExplorer_RootItemChanged_Hdl;
			frm.Workspace.DatabaseSaved -= Workspace_DatabaseSaved_Hdl;
			frm.Workspace.BaselineReferenceChanged -= Workspace_BaselineReferenceChanged_Hdl;
        }
		
		/// <summary>
		/// No HTML output is produced by this renderer.
		/// </summary>
		public virtual string RenderHTML()
		{
			return null;
		}

		#endregion IRenderer implementation
	}

}
