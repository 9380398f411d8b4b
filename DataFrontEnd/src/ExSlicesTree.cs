/*
 * Shows the data model as a panel of slices: one displayed parent slice whose child slices stand
 * for the XML child nodes of its item. Each slice is labelled by the item's NAME attribute, or
 * else its first attribute, and gets an icon, subtitle and expandability from the DataManager. The
 * base class reaches AddItem, EditItem, DeleteItem and ChangeRootItem through the delegates set in
 * BindToWorkspaceForm, so binding must come first, since those methods use Manager and the panel's
 * icons. Clicking a slice raises a root-item change, and mouse and drag events on the panel become
 * the base class's drag events, carrying the XmlNode of the slice involved.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using DataToolBox;
using MadcatControls;
using ToolInterfaces;
namespace DataFrontEnd
{
    public class ExSlicesTree : ExplorerTreeBase
    {
        /// <summary>
        /// Panel that draws the slices; it is created in the constructor and handed back as the
        /// tree's control.
        /// </summary>
        private SlicesControl pnl;

        #region private stuff

        /// <summary>
        /// Adds a child slice for a new node, but only when the node's XML parent already has a
        /// slice; otherwise nothing is added.
        /// </summary>
        private void AddItem(XmlNode Item)
        {
            Slice s, ps;
            ps = pnl.GetItemSlice(null, Item.ParentNode);
            if (ps != null)
            {
                s = ps.AddChild(Item);
                string Img = Manager.GetItemImageKey(Item);
                // Label rule shared by every slice in this class: the NAME attribute when present,
                // else the first attribute.
                if (Item.Attributes["NAME"] != null)
                {
                    s.Text = Item.Attributes["NAME"].Value;
                }
                else
                {
                    s.Text = Item.Attributes[0].Value;
                }
                s.Icon = pnl.Icons.Images[Img];
                s.Subtitle = Manager.GetNodeTypeDescription(Item);
                s.CanBeExpanded = Manager.CanOpenItem(Item);
            }
            // The panel is redrawn only when the changed parent is the slice now on show; changes
            // under other slices appear when those slices are next shown.
            if (ps == pnl.ParentSlice)
            {
                pnl.Refresh();
            }
        }

        /// <summary>
        /// Updates the text and icon of an item's existing slice, found under its parent's slice;
        /// the subtitle and expandability keep their old values.
        /// </summary>
        private void EditItem(XmlNode Item)
        {
            Slice s, ps;

            ps = pnl.GetItemSlice(null, Item.ParentNode);
            if (ps != null)
            {
                s = ps.FindItem(Item);
                if (Item.Attributes["NAME"] != null)
                {
                    s.Text = Item.Attributes["NAME"].Value;
                }
                else
                {
                    s.Text = Item.Attributes[0].Value;
                }

                string Img = Manager.GetItemImageKey(Item);
                s.Icon = pnl.Icons.Images[Img];
            }
            if (ps == pnl.ParentSlice)
            {
                pnl.Refresh();
            }
        }

        private void DeleteItem(XmlNode Item)
        {
            Slice ps;
            // the item's own slice: a moved item has left its parent node already
            Slice s = pnl.GetItemSlice(null, Item);
            // The parent comes from the item's own slice; when the item has no slice, ps stays
            // null and nothing is removed.
            ps = s == null ? null : s.Parent;
            if (ps != null)
            {
                ps.RemoveChild(Item);
            }

            if (ps == pnl.ParentSlice)
            {
                pnl.Refresh();
            }
        }


        /// <summary>
        /// Makes Item the shown parent slice. An item without a slice clears all slices and gets a
        /// new one with a child per attribute-bearing child node, registered in pnl.Slices under
        /// the item. Either way, child nodes lacking a slice are then added and stale child slices
        /// dropped, so a slice reopened later catches up with nodes moved in or out meanwhile. A
        /// null Item changes nothing.
        /// </summary>
        private void ChangeRootItem(XmlNode Item)
        {
            if (Item != null)
            {
                Slice ns = pnl.GetItemSlice(null, Item);

                if (ns == null)
                {
                    pnl.Slices.Clear();
                    ns = new Slice(Item);
                    string Img = Manager.GetItemImageKey(Item);

                    if (Item.Attributes["NAME"] != null)
                    {
                        ns.Text = Item.Attributes["NAME"].Value;
                    }
                    else
                    {
                        ns.Text = Item.Attributes[0].Value;
                    }

                    ns.Icon = pnl.Icons.Images[Img];
                    ns.Subtitle = Manager.GetNodeTypeDescription(Item);
                    ns.CanBeExpanded = Manager.CanOpenItem(Item);
                    pnl.Slices[Item] = ns;

                    //new open , so need to add nodes
                    foreach (XmlNode c in Item.ChildNodes)
                    {
                        // Text, comment and other non-element nodes have null Attributes and get
                        // no slice.
                        if (c.Attributes == null) continue;
                        Slice ss = ns.AddChild(c);
                        Img = Manager.GetItemImageKey(c);
                        if (c.Attributes["NAME"] != null)
                        {
                            ss.Text = c.Attributes["NAME"].Value;
                        }
                        else
                        {
                            ss.Text = c.Attributes[0].Value;
                        }

                        ss.Icon = pnl.Icons.Images[Img];
                        ss.Subtitle = Manager.GetNodeTypeDescription(c);
                        ss.CanBeExpanded = Manager.CanOpenItem(c);
                    }
                    
                }

                //now add all new nodes (others will be added and updated using AddNode, UpdateNode)
                foreach (XmlNode c in Item.ChildNodes)
                {
                    if (c.Attributes == null) continue;
                    // For a slice just built every child is found here, so this loop adds slices
                    // only when an existing slice is reopened.
                    Slice ss = ns.FindItem(c);
                    if (ss == null)
                    {
                        ss = ns.AddChild(c);
                        string Img = Manager.GetItemImageKey(c);
                        if (c.Attributes["NAME"] != null)
                        {
                            ss.Text = c.Attributes["NAME"].Value;
                        }
                        else
                        {
                            ss.Text = c.Attributes[0].Value;
                        }

                        ss.Icon = pnl.Icons.Images[Img];
                        ss.Subtitle = Manager.GetNodeTypeDescription(c);
                        ss.CanBeExpanded = Manager.CanOpenItem(c);
                    }
                }
                Slice[] sls = ns.ChildSlices;
                if (0 < sls.Length)
                {
                    foreach (Slice c in sls)
                    {
                        // A child whose node was moved under another parent, or removed from the
                        // document (ParentNode then null), no longer belongs here and is dropped.
                        if (c.Item.ParentNode != Item)
                            ns.RemoveChild(c.Item);
                    }
                }
                // Setting ParentSlice is what puts ns on show; the refresh checks in AddItem,
                // EditItem and DeleteItem compare against it.
                pnl.ParentSlice = ns;
            }
        }

        private void OnSliceClicked(object sender, Slice s)
        {
            // Asks for the clicked slice's item to become the root item.
            raise_RootItemChanged(this, new ToolInterfaces.IWorkspaceForm.DisplayEventArgs(s.Item));
        }

        // a slice pressed and moved past the drag size is dragged, as the classic tree's node
        private Slice DragSlice;
        /// <summary>
        /// Rectangle of the system drag size centred on the press point; with a 4x4 drag size and a
        /// press at (100,50) it spans (98,48) to (102,52), and only a move outside it starts a
        /// drag.
        /// </summary>
        private Rectangle DragBox;

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Pressing on empty space leaves DragSlice null, which stops OnMouseMove from starting
            // a drag.
            DragSlice = pnl.GetSliceAt(e.Location);
            DragBox = new Rectangle(e.Location - new Size(SystemInformation.DragSize.Width / 2, SystemInformation.DragSize.Height / 2), SystemInformation.DragSize);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || DragSlice == null || DragBox.Contains(e.Location))
                return;
            ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
            args.Data = new DataPacket(Explorer.DataManager, null);
            args.Data.Items = new ArrayList();
            args.Data.Items.Add(DragSlice.Item);
            // Cleared before raising, so one press starts at most one drag; another drag needs a
            // new press.
            DragSlice = null;
            raise_ItemDrag(this, args);
        }

        // the drag's target is the slice under the mouse
        private ToolInterfaces.IWorkspaceForm.DragDropEventArgs DropArgs(DragEventArgs e)
        {
            // Drag coordinates are in screen space and are turned into panel coordinates; outside
            // any slice the target is null.
            Slice s = pnl.GetSliceAt(pnl.PointToClient(new Point(e.X, e.Y)));
            ToolInterfaces.IWorkspaceForm.DragDropEventArgs args = new ToolInterfaces.IWorkspaceForm.DragDropEventArgs();
            args.DragArgs = e;
            args.TargetNode = s == null ? null : s.Item;
            return args;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            raise_DragOver(this, DropArgs(e));
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            raise_Drop(this, DropArgs(e));
        }
        #endregion



        #region IExplorerTree Members

        DataManager Manager;

        public ExSlicesTree()
        {
            pnl = new SlicesControl();
            pnl.Dock = DockStyle.Fill;
            pnl.SliceClicked += new SlicesControl.SliceClickedHandler(OnSliceClicked);
            pnl.AllowDrop = true;
            pnl.MouseDown += new MouseEventHandler(OnMouseDown);
            pnl.MouseMove += new MouseEventHandler(OnMouseMove);
            pnl.DragOver += new DragEventHandler(OnDragOver);
            pnl.DragDrop += new DragEventHandler(OnDragDrop);
            // The base class gets the panel as the tree's control.
            myControl = pnl;
        }

        public override Control BindToWorkspaceForm(IWorkspaceForm frm)
        {
            base.BindToWorkspaceForm(frm);

            NodeCreationHandler = new ExplorerTreeBase.TreeAddItemHandler(AddItem);
            NodeDeletionHandler = new ExplorerTreeBase.TreeDeleteItemHandler(DeleteItem);
            NodeEditionHandler = new ExplorerTreeBase.TreeChangeItemHandler(this.EditItem);
            RootHandler = new ExplorerTreeBase.TreeChangeRootItemHandler(ChangeRootItem);
            // The manager is taken from the form's database and cast to DataManager; its large
            // icons supply the slice images.
            DataManager d = (DataManager)frm.Database.Manager;

            Manager = d;
            pnl.Icons = d.LargeIcons;

            return pnl;
        }
        #endregion
    }
}
