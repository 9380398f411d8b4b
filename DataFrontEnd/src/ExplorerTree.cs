/*
 * Shows the data model as a Windows Forms tree view whose nodes keep their XmlNode in Tag and are
 * labelled by the item's first attribute. Children load lazily: every added node gets a
 * placeholder child so it shows an expand sign, and BeforeExpand runs RefreshTreeNodeChildren,
 * which keeps matching nodes, adds missing openable ones and removes the rest, placeholder
 * included. The base class calls AddItem, DeleteItem, UpdateTreeNode and ChangeRootItem through
 * the delegates set in BindToWorkspaceForm, which must run first since they use Database. Clicks
 * raise root-item changes, drags become the base class's drag events, and icons are refreshed
 * after a save or baseline reference change until Dispose detaches those handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DataToolBox;
using ToolInterfaces;
using System.Xml;
using System.Collections;
using Microsoft.Win32.SafeHandles;
namespace DataFrontEnd
{
   class ExplorerTree:ExplorerTreeBase
    {
       /// <summary>
       /// Node last clicked or made root; UpdateTreeNode and DeleteItem only look at items within
       /// reach of it.
       /// </summary>
       private TreeNode CurrentNode;
       private ExTreeView treeDB;

       #region private stuff
       /// <summary>
       /// Appends a node for an XML item under ParentTreeNode, or at the top level when that is
       /// null, and returns it; a null item gives null.
       /// </summary>
       private  TreeNode AddTreeNode(XmlNode node,TreeNode ParentTreeNode)
       {
           TreeNode tn = null;

           if (node == null)
               return null;
           string tName = node.Attributes[0].Value;
           if (tName == null)
               return tn;

           if (ParentTreeNode == null)
           {
               tn = treeDB.Nodes.Add(tName);
           }
           else
           {
               tn = ParentTreeNode.Nodes.Add(tName);
           }

           // The image is set only when the model returns a key; otherwise the tree's default
           // image applies.
           string img = Database.Model.GetItemImageKey(node);
           if (tn != null && img != null)
           {
               tn.ImageKey = img;
               tn.SelectedImageKey = img;
           }

           // Tag links the tree node back to its XML item, and every lookup here matches it by
           // reference. The placeholder added next has no Tag, so RefreshTreeNodeChildren never
           // keeps it.
           tn.Tag = node;
           //now add child nodes
           tn.Nodes.Add("Loading nodes...");

           return tn;
       }
       /// <summary>
       /// Updates an item's node when it is the current node or lies below it; items outside that
       /// subtree, or not yet loaded, are ignored. Text, image and children are all refreshed.
       /// </summary>
       private void UpdateTreeNode(XmlNode Item)
       {
           TreeNode n;
           if (Item == (XmlNode)CurrentNode.Tag)
           {
               n = CurrentNode;
           }
           else
           {
               
               n = GetItemTreeNode(CurrentNode, Item);
               if (n == null || n.Tag != Item)
                   return;

           }

           if (n != null)
           {
               string img = Database.Model.GetItemImageKey(Item);
               if (img != null)
               {
                   n.ImageKey = img;
                   n.SelectedImageKey = img;
               }

               n.Text = Item.Attributes[0].Value;
               RefreshTreeNodeChildren(n);
           }
       }
       /// <summary>
       /// Re-reads the image key for a node and, recursively, its whole subtree; placeholders have
       /// no Tag and keep their image, but their children are still visited.
       /// </summary>
       private void RefreshTreeNodeIcon(TreeNode n)
       {
           XmlNode Item = (XmlNode)n.Tag;

           if (Item != null)
           {
               string img = Database.Model.GetItemImageKey(Item);
               if (n != null && img != null)
               {
                   n.ImageKey = img;
                   n.SelectedImageKey = img;
               }
           }

           foreach (TreeNode child in n.Nodes)
           {
               RefreshTreeNodeIcon(child);
           }
       }
       /// <summary>
       /// Finds an item's node anywhere in the loaded tree, reloads its children and expands it;
       /// returns null when the item has no node.
       /// </summary>
       private TreeNode OpenNode(XmlNode Itm)
       {
           TreeNode t = GetItemTreeNode(null, Itm);
           if (t != null)
           {
               RefreshTreeNodeChildren(t);
               t.Expand();
           }
           return t;
       }

         /// <summary>
         /// Brings a node's children in line with the model's child list. For example, with model
         /// children A, B, C and existing nodes placeholder, A, D: A is kept with fresh text and
         /// image, B and C are appended if the model can open them, and the placeholder and D are
         /// removed. Kept nodes stay in their old order, with new ones after them.
         /// </summary>
         private void RefreshTreeNodeChildren(TreeNode node)
       {
           int i;
           XmlNode n;
           TreeNode nd;
           TreeNodeCollection ownerCol;
           ArrayList al = new ArrayList();
           XmlNode tag;
           if (node == null)
           {

               tag = Database.SourceHandler.Data.DocumentElement;
               ownerCol = treeDB.Nodes;
           }
           else
           {
               tag = (XmlNode)node.Tag;
               ownerCol = node.Nodes;
           }

           
           ArrayList l = Database.Model.GetChildNodes(tag);
           if (l != null)
           {
               foreach (XmlNode item in l)
               {
                   bool found = false;
                   n = item;
                   int t = 0;
                   // Linear search of the existing children, matching each by reference on Tag.
                   while (!found && t < ownerCol.Count)
                   {
                       nd = ownerCol[t];
                       if (n == (XmlNode)nd.Tag)
                       {
                           nd.Text = n.Attributes[0].Value;
                           SetNodeImage(nd, Database.Model.GetItemImageKey(n));
                           al.Add(nd);
                           found = true;
                       }
                       t++;
                   }
                   // Only items the model can open get nodes; others are skipped and, if shown
                   // before, removed below.
                   if (!found && Database.Model.CanOpenItem(n))
                       al.Add(AddTreeNode(n, node));
               }
           }

           // Walks backwards so RemoveAt does not shift the indexes still to be checked.
           int j = node.Nodes.Count - 1;
           if (j >= 0)
           {
               do
               {
                   if (al.IndexOf(node.Nodes[j]) < 0)
                       node.Nodes.RemoveAt(j);
                   j--;
               } while (j >= 0);
           }

           al.Clear();
       }
       

       /// <summary>
       /// Depth-first search of the loaded nodes for the first one whose Tag is Item by reference.
       /// Unexpanded nodes hold only their placeholder, so items below them are not found and null
       /// is returned.
       /// </summary>
       private TreeNode GetItemTreeNode(TreeNode p, XmlNode Item)
       {
           TreeNodeCollection l;

           if (p == null)
               l = treeDB.Nodes;
           else
               l = p.Nodes;

           foreach (TreeNode n in l)
           {
               if (n.Tag == Item)
                   return n;
               if (n.Nodes.Count > 0)
               {
                   TreeNode tn = GetItemTreeNode(n, Item);
                   if (tn != null)
                       return tn;
               }
           }
           return null;
       }
       private void SetNodeImage(TreeNode n, string ImageKey)
       {
           if (n != null && ImageKey != null)
           {
               n.ImageKey = ImageKey;
               n.SelectedImageKey = ImageKey;
           }
       }
       #endregion
       /// <summary>
       /// Remembers the hovered item in DropNode and counts successive DragOver events on the same
       /// collapsed node; past 10 the node expands and the count resets. For example, the eleventh
       /// event over one collapsed node expands it, while moving to another node resets the count
       /// to 0.
       /// </summary>
       private void treeDB_DragOver(object sender, DragEventArgs e)
       {
           Point p = new Point();
           p.X = e.X; p.Y = e.Y;
           p = treeDB.PointToClient(p);
           //get the node at that position
           TreeNode n = treeDB.GetNodeAt(p);
           // Off any node, DropNode keeps the last hovered item, so the target stays the previous
           // node.
           if (n != null)
           {
               if ((XmlNode)n.Tag != DropNode)
                   DataFrontEnd.ExplorerShared.DragOverCount = 0;
               else
               {
                   //increase counter
                   if (!n.IsExpanded)
                       DataFrontEnd.ExplorerShared.DragOverCount++;
               }
               DropNode = (XmlNode)n.Tag;
           }
           ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
           args.DragArgs = e;
           args.TargetNode = DropNode;
           raise_DragOver(this, args);

           if (DataFrontEnd.ExplorerShared.DragOverCount > 10 && n != null)
           {
               //expand target node
               if (!n.IsExpanded)
               {
                   n.Expand();
                   DataFrontEnd.ExplorerShared.DragOverCount = 0;
               }
           }

       }

       private void treeDB_DragEnter(object sender, DragEventArgs e)
       {
       }

       /// <summary>
       /// The drop goes to DropNode as left by the last DragOver.
       /// </summary>
       private void treeDB_DragDrop(object sender, DragEventArgs e)
       {
           ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
           args.DragArgs = e;
           args.TargetNode = DropNode;
           raise_Drop(this, args);
       }

       /// <summary>
       /// The drag carries a packet holding just the dragged node's item.
       /// </summary>
       private void treeDB_ItemDrag(object sender, ItemDragEventArgs e)
       {
           ToolInterfaces.IWorkspaceForm.DragDropEventArgs args;
           TreeNode nd = (TreeNode)e.Item;

           DataToolBox.Baseline baseline = (DataToolBox.Baseline)Container.Workspace.Baseline;

           args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();

           args.Data = new DataPacket(Container.DataManager, null);

           args.Data.Items = new ArrayList();
           args.Data.Items.Add((XmlNode)nd.Tag);

           raise_ItemDrag(this, args);
       }

       private void treeDB_KeyPress(object sender, KeyPressEventArgs e)
       {
       }

       /// <summary>
       /// Reloads children before the node expands, so the expansion shows the model's current
       /// children in place of the placeholder.
       /// </summary>
       private void treeDB_NodeOpen(object sender, TreeViewCancelEventArgs e)
       {
           TreeNode node = e.Node;
           RefreshTreeNodeChildren(node);
       }

       private void treeDB_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
       {
           TreeNode node = e.Node;
           // The clicked node becomes the current node before its item is raised as the new root.
           CurrentNode = node;
           ToolInterfaces.IWorkspaceForm.DisplayEventArgs args = new ToolInterfaces.IWorkspaceForm.DisplayEventArgs((XmlNode)node.Tag);
           this.raise_RootItemChanged(this, args);
       }

       private void treeDB_AfterSelect(object sender, TreeViewEventArgs e)
       {
            TreeNode node = e.Node;
           CurrentNode = node;
           ToolInterfaces.IWorkspaceForm.DisplayEventArgs args = new ToolInterfaces.IWorkspaceForm.DisplayEventArgs((XmlNode)node.Tag);
           this.raise_RootItemChanged(this, args);
       }

       /// <summary>
       /// Only openable items get a node, and only when their parent's node is already loaded;
       /// otherwise the item appears when its parent is next refreshed.
       /// </summary>
       private void AddItem(XmlNode Item)
       {
           if (Database.Model.CanOpenItem(Item))
           {
               TreeNode p = GetItemTreeNode(null, Item.ParentNode);
               if (p != null)
               {
                   AddTreeNode(Item, p);
               }
           }
       }

       /// <summary>
       /// Removes an item's node when it is the current node or one of its direct children. The
       /// parent's or current node's image is re-read first, since the deletion may change it;
       /// deeper items are not looked for.
       /// </summary>
       private void DeleteItem(XmlNode Item)
       {
           TreeNode p;
           TreeNode n;
           string img;

           n = CurrentNode;

           if (n != null)
           {
               p = n.Parent;
               if (n.Tag == Item)
               {
                   if (p != null)
                   {
                       img = Database.Model.GetItemImageKey((XmlNode)p.Tag);
                       if (img != null)
                       {
                           p.ImageKey = img;
                           p.SelectedImageKey = img;
                       }

                   }
                   p.Nodes.Remove(n);
               }
               else
               {
                   TreeNode t = n;

                   img = Database.Model.GetItemImageKey((XmlNode)n.Tag);
                   if (img != null)
                   {
                       n.ImageKey = img;
                       n.SelectedImageKey = img;
                   }

                   foreach (TreeNode x in n.Nodes)
                   {
                       if (x.Tag == Item)
                       {
                           t.Nodes.Remove(x);
                           // Stops at the first match, so at most one child node is removed.
                           break;
                       }
                   }
               }
           }
       }

        /// <summary>
        /// Selects Item's node, building it if needed. When the item is not in the tree, the tree
        /// is cleared, a root node is made for the document element, and the ancestors between them
        /// are refreshed and expanded from the top down so the path to Item is loaded. For
        /// ancestors DocumentElement, A, B, the stack receives B then A, so A is popped and
        /// expanded before B.
        /// </summary>
        private void ChangeRootItem(XmlNode Item)
       {
           if (Item != null)
           {
               TreeNode n = GetItemTreeNode(null, Item);
               XmlNode ancestor;
               Stack s;
               if (n == null)
               {
                   treeDB.Nodes.Clear();
                   ancestor = Item.ParentNode;
                   s = new Stack();

                   if (ancestor != null)
                   {
                       // The walk stops at the document element, which is added as the root below,
                       // or at the top of the tree.
                       while (ancestor != Database.SourceHandler.Data.DocumentElement)
                       {
                           s.Push(ancestor);
                           ancestor = ancestor.ParentNode;
                           if (ancestor == null)
                               break;
                       }
                   }
                   n = AddTreeNode(Database.SourceHandler.Data.DocumentElement, null);
                   RefreshTreeNodeChildren(n);

                   if (s.Count > 0)
                   {
                       do
                       {
                           ancestor = (XmlNode)s.Pop();
                           TreeNode nd = GetItemTreeNode(null, ancestor);
                           if (nd != null)
                           {
                               RefreshTreeNodeChildren(nd);
                               nd.Expand();
                           }

                       } while (s.Count > 0);
                   }
                   // Falls back to the root node when Item still has no node, for example when the
                   // model cannot open it.
                   n = GetItemTreeNode(null, Item) ?? n;
               }
               else
               {
                   RefreshTreeNodeChildren(n);
               }
               // Only a change of current node moves the selection and expands the node.
               if (n != CurrentNode)
               {
                   CurrentNode = n;
                   n.Expand();
                   treeDB.SelectedNode = n;
               }
           }
       }

       
       /// <summary>
       /// After a save every loaded node's icon is re-read, as the model may now give other image
       /// keys.
       /// </summary>
       private void Workspace_DatabaseSaved(object sender)
       {

           foreach (TreeNode t in treeDB.Nodes)
           {
               RefreshTreeNodeIcon(t);
           }
       }

       private void Workspace_BaselineReferenceChanged(object Baseline, BaselineEventArgs e)
       {
           foreach (TreeNode t in treeDB.Nodes)
           {
               RefreshTreeNodeIcon(t);
           }
       }


       /// <summary>
       /// Removes the handlers added in BindToWorkspaceForm, using the delegates stored there so
       /// the same instances are detached.
       /// </summary>
       private void DetachWorkspaceEvents()
       {
           IWorkspaceForm m = Container;
           if (m != null)
           {
               m.Workspace.DatabaseSaved -= DatabaseSavedHandler;
               Container.Workspace.BaselineReferenceChanged -= BaselineReferenceChangedHandler;
           }
       }
       #region IExplorerTree
       /// <summary>
       /// Form and database handler, set in BindToWorkspaceForm and used by nearly every method
       /// here.
       /// </summary>
       IWorkspaceForm Container;
       DatabaseHandler Database;
       
       #endregion
       /// <summary>
       /// Item under the mouse at the last DragOver that hit a node; it is the target of DragOver
       /// and DragDrop.
       /// </summary>
       XmlNode DropNode;
       public ExplorerTree()
       {
           treeDB = new ExTreeView();
           treeDB.Dock = DockStyle.Fill;
           treeDB.AllowDrop = true;
           treeDB.HideSelection = false;
           treeDB.DragOver += new DragEventHandler(treeDB_DragOver);
           treeDB.DragEnter += new DragEventHandler(treeDB_DragEnter);
           treeDB.DragDrop += new DragEventHandler(treeDB_DragDrop);
           treeDB.ItemDrag += new ItemDragEventHandler(treeDB_ItemDrag);
           treeDB.KeyPress += new KeyPressEventHandler(treeDB_KeyPress);
           // Expanding a node is what loads its children.
           treeDB.BeforeExpand += new TreeViewCancelEventHandler(treeDB_NodeOpen);
           treeDB.NodeMouseClick += new TreeNodeMouseClickEventHandler(treeDB_NodeMouseClick);
           myControl = treeDB;
       }

       /// <summary>
       /// Keeps the form and its database, takes the tree images from the form's model, subscribes
       /// to save and baseline events, and registers the four item handlers with the base class.
       /// </summary>
       public override System.Windows.Forms.Control BindToWorkspaceForm(ToolInterfaces.IWorkspaceForm frm)
       {
           base.BindToWorkspaceForm(frm);
           Container = frm;
           Database = (DatabaseHandler)frm.Database;
           treeDB.ImageList = frm.Model.Icons;

           DatabaseSavedHandler = new ToolInterfaces.IWorkspace.DatabaseEventHandler(Workspace_DatabaseSaved);
           BaselineReferenceChangedHandler = new ToolInterfaces.IWorkspace.BaselineEventHandler(Workspace_BaselineReferenceChanged);

           frm.Workspace.DatabaseSaved += DatabaseSavedHandler;
           frm.Workspace.BaselineReferenceChanged += BaselineReferenceChangedHandler;

           NodeCreationHandler = new ExplorerTreeBase.TreeAddItemHandler(AddItem);
           NodeDeletionHandler = new ExplorerTreeBase.TreeDeleteItemHandler(DeleteItem);
           NodeEditionHandler = new ExplorerTreeBase.TreeChangeItemHandler(this.UpdateTreeNode);
           RootHandler = new ExplorerTreeBase.TreeChangeRootItemHandler(ChangeRootItem);
           return treeDB;
       }


       [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
       protected override void Dispose(bool disposing)
       {
           if (disposing)
           {
               try
               {
                   // Detaching runs inside try so base.Dispose(true) still runs if it throws.
                   this.DetachWorkspaceEvents();

               }
               finally
               {
                   // Call the inherited dispose method
                   base.Dispose(true);
               }
           }
           else
               base.Dispose(false);
       }
    }
}
