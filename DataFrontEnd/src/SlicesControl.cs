/*
 * Draws and hit-tests a drill-down list of XmlNode slices. Slice holds a node with its text,
 * subtitle, icon and expandable flag, plus a parent link that only AddChild sets, so the chain up
 * from ParentSlice is the path drawn at the top. Rows computes the rectangle of every visible
 * slice at the current scroll position, and painting, GetSliceAt and clicks all reuse it, so drawn
 * and clicked areas match. Refresh sizes the scroll area from the same row heights. The control
 * never opens a slice itself: the owner handles SliceClicked and sets ParentSlice.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
namespace MadcatControls
{
    // The slices navigation: a slice lists the children of one node. The control shows the slices from
    // the root slice down to the ParentSlice (the current one), then the children of the ParentSlice
    // with their icon, text and subtitle. A click on one of these slices, or on a child that can be
    // expanded, raises SliceClicked: the owner then opens that slice.
    public class SlicesControl : ScrollableControl
    {
        public delegate void SliceClickedHandler(object sender, Slice s);
        public event SliceClickedHandler SliceClicked;

        /// <summary>
        /// Row heights shared by Refresh and Rows, which must agree: a path of 3 slices with 5
        /// children needs 3*24 + 4 + 5*40 = 276 pixels of scroll height.
        /// </summary>
        private const int PathHeight = 24;
        private const int ChildHeight = 40;
        private Dictionary<XmlNode, Slice> slices = new Dictionary<XmlNode, Slice>();
        private Slice parentSlice;
        private ImageList icons;

        public SlicesControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            AutoScroll = true;
            BackColor = SystemColors.Window;
        }

        // the root slices, by their node
        public Dictionary<XmlNode, Slice> Slices
        {
            get { return slices; }
        }

        public ImageList Icons
        {
            get { return icons; }
            set { icons = value; }
        }

        public Slice ParentSlice
        {
            get { return parentSlice; }
            set
            {
                parentSlice = value;
                // Scrolls back to the top so the new slice's children start in view; Refresh then
                // recomputes the scroll size for the new content.
                AutoScrollPosition = Point.Empty;
                Refresh();
            }
        }

        // the slice of an item, searched under the slice given (null: under every root slice)
        public Slice GetItemSlice(Slice parent, XmlNode item)
        {
            // Depth-first search that compares nodes by reference, so only the same XmlNode object
            // matches, and the first match in enumeration order wins.
            IEnumerable<Slice> list = parent == null ? (IEnumerable<Slice>)slices.Values : parent.ChildSlices;
            foreach (Slice s in list)
            {
                if (s.Item == item)
                    return s;
                Slice found = GetItemSlice(s, item);
                if (found != null)
                    return found;
            }
            return null;
        }

        // the slice shown at a point of the control, null if none
        public Slice GetSliceAt(Point p)
        {
            int pathCount;
            foreach (KeyValuePair<Rectangle, Slice> r in Rows(out pathCount))
                if (r.Key.Contains(p))
                    return r.Value;
            return null;
        }

        public override void Refresh()
        {
            int count = parentSlice == null ? 0 : parentSlice.ChildSlices.Length;
            AutoScrollMinSize = new Size(0, Path().Count * PathHeight + 4 + count * ChildHeight);
            base.Refresh();
        }

        private List<Slice> Path()
        {
            List<Slice> path = new List<Slice>();
            // Walks the parent links up from ParentSlice and inserts each at the front, so the
            // root comes first; the walk ends at a slice built by the constructor, whose parent is
            // null.
            for (Slice s = parentSlice; s != null; s = s.Parent)
                path.Insert(0, s);
            return path;
        }

        // the slices shown, each with its bounds; the first pathCount ones are the path to the ParentSlice
        private List<KeyValuePair<Rectangle, Slice>> Rows(out int pathCount)
        {
            List<KeyValuePair<Rectangle, Slice>> rows = new List<KeyValuePair<Rectangle, Slice>>();
            // AutoScrollPosition.Y is zero or negative once scrolled, so rows start above the
            // client area and the rectangles stay in client coordinates, the same as mouse points.
            int y = AutoScrollPosition.Y;
            foreach (Slice s in Path())
            {
                rows.Add(new KeyValuePair<Rectangle, Slice>(new Rectangle(0, y, ClientSize.Width, PathHeight), s));
                y += PathHeight;
            }
            pathCount = rows.Count;
            // Gap between the path and the children; Refresh adds the same 4 pixels.
            y += 4;
            if (parentSlice != null)
                foreach (Slice c in parentSlice.ChildSlices)
                {
                    rows.Add(new KeyValuePair<Rectangle, Slice>(new Rectangle(0, y, ClientSize.Width, ChildHeight), c));
                    y += ChildHeight;
                }
            return rows;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int pathCount;
            List<KeyValuePair<Rectangle, Slice>> rows = Rows(out pathCount);
            using (Font bold = new Font(Font, FontStyle.Bold))
                for (int i = 0; i < rows.Count; i++)
                {
                    Rectangle r = rows[i].Key;
                    Slice s = rows[i].Value;
                    if (i < pathCount)
                    {
                        // Path rows are indented by depth: the third slice of the path, i = 2,
                        // draws its icon at x = 28 and its text at 48.
                        int x = i * 12 + 4;
                        // The current slice, the last row of the path, gets the lighter fill.
                        g.FillRectangle(s == parentSlice ? SystemBrushes.ControlLight : SystemBrushes.Control, r);
                        if (s.Icon != null)
                            g.DrawImage(s.Icon, x, r.Y + 4, 16, 16);
                        TextRenderer.DrawText(g, s.Text, bold, new Rectangle(x + 20, r.Y, r.Width - x - 20, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                        continue;
                    }
                    if (s.Icon != null)
                        g.DrawImage(s.Icon, 6, r.Y + 4, 32, 32);
                    // Title in the upper 16 pixels, subtitle in the lower; the width leaves room
                    // at the right for the ">" mark.
                    TextRenderer.DrawText(g, s.Text, bold, new Rectangle(44, r.Y + 4, r.Width - 64, 16), ForeColor, TextFormatFlags.EndEllipsis);
                    TextRenderer.DrawText(g, s.Subtitle, Font, new Rectangle(44, r.Y + 20, r.Width - 64, 16), SystemColors.GrayText, TextFormatFlags.EndEllipsis);
                    if (s.CanBeExpanded)
                        TextRenderer.DrawText(g, ">", bold, new Rectangle(r.Right - 20, r.Y, 16, r.Height), ForeColor, TextFormatFlags.VerticalCenter);
                }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int pathCount;
            List<KeyValuePair<Rectangle, Slice>> rows = Rows(out pathCount);
            for (int i = 0; i < rows.Count; i++)
                if (rows[i].Key.Contains(e.Location))
                {
                    // Path slices, the current one included, are always clickable; children only
                    // if they can be expanded. A click in the gap or below the rows does nothing.
                    if ((i < pathCount || rows[i].Value.CanBeExpanded) && SliceClicked != null)
                        SliceClicked(this, rows[i].Value);
                    return;
                }
        }
    }

    public class Slice
    {
        private XmlNode item;
        private Slice parent;
        private List<Slice> children = new List<Slice>();

        public Slice(XmlNode item)
        {
            this.item = item;
        }

        public XmlNode Item
        {
            get { return item; }
        }

        public string Text { get; set; }

        public string Subtitle { get; set; }

        public Image Icon { get; set; }

        public bool CanBeExpanded { get; set; }

        internal Slice Parent
        {
            get { return parent; }
        }

        public Slice[] ChildSlices
        {
            // Returns a new array on each call, so changing it does not change the children.
            get { return children.ToArray(); }
        }

        public Slice AddChild(XmlNode item)
        {
            Slice s = new Slice(item);
            // The only place a parent is set, which ties the child into Path.
            s.parent = this;
            children.Add(s);
            return s;
        }

        public Slice FindItem(XmlNode item)
        {
            // Searches direct children only; returns null when none holds the node.
            return children.Find(delegate(Slice s) { return s.item == item; });
        }

        public void RemoveChild(XmlNode item)
        {
            // Removes every direct child holding that node; the removed slices keep their parent
            // link.
            children.RemoveAll(delegate(Slice s) { return s.item == item; });
        }
    }
}
