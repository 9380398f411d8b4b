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
        private SlicesControl pnl;

        #region private stuff

        private void AddItem(XmlNode Item)
        {
            Slice s, ps;
            ps = pnl.GetItemSlice(null, Item.ParentNode);
            if (ps != null)
            {
                s = ps.AddChild(Item);
                string Img = Manager.GetItemImageKey(Item);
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
            if (ps == pnl.ParentSlice)
            {
                pnl.Refresh();
            }
        }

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
            ps = pnl.GetItemSlice(null, Item.ParentNode);
            if (ps != null)
            {
                ps.RemoveChild(Item);
            }

            if (ps == pnl.ParentSlice)
            {
                pnl.Refresh();
            }
        }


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
                        if ((c.Item as XmlNode).ParentNode != Item)
                            ns.RemoveChild(c.Item);
                    }
                }
                pnl.ParentSlice = ns;
            }
        }

        private void OnSliceClicked(object sender, Slice s)
        {
            raise_RootItemChanged(this, new ToolInterfaces.IWorkspaceForm.DisplayEventArgs(s.Item as XmlNode));
        }
        #endregion



        #region IExplorerTree Members

        DataManager Manager;

        public ExSlicesTree()
        {
            pnl = new SlicesControl();
            pnl.Dock = DockStyle.Fill;
            pnl.SliceClicked += new SlicesControl.SliceClickedHandler(OnSliceClicked);
            myControl = pnl;
        }

        public override Control BindToWorkspaceForm(IWorkspaceForm frm)
        {
            base.BindToWorkspaceForm(frm);

            NodeCreationHandler = new ExplorerTreeBase.TreeAddItemHandler(AddItem);
            NodeDeletionHandler = new ExplorerTreeBase.TreeDeleteItemHandler(DeleteItem);
            NodeEditionHandler = new ExplorerTreeBase.TreeChangeItemHandler(this.EditItem);
            RootHandler = new ExplorerTreeBase.TreeChangeRootItemHandler(ChangeRootItem);
            DataManager d = (DataManager)frm.Database.Manager;

            Manager = d;
            pnl.Icons = d.LargeIcons;

            return pnl;
        }
        #endregion
    }
}
