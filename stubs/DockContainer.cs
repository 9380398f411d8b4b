// Stand-in for the outside docking library Crom.Controls.Docking (not this project's code): a small
// replacement written from the calls of DBExplorerMV and DockFormPreview alone.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Crom.Controls.Docking
{
	// Hosts forms docked to a side (with a splitter) or filling the container (tabs when there are several);
	// a form docked to a side can be auto-hidden behind a tab on that side, and any form can float in a window.
	public class DockContainer : Control
	{
		internal List<DockableFormInfo> Forms = new List<DockableFormInfo>();
		private Panel fillArea = new Panel();
		private TabStrip fillTabs;
		private Dictionary<DockStyle, TabStrip> hiddenTabs = new Dictionary<DockStyle, TabStrip>();
		private DockableFormInfo selectedFill;
		private DockableFormInfo slidOut;
		private Control previewBox = new Control();
		private PreviewRenderer previewRenderer;

		public event EventHandler<FormContextMenuEventArgs> ShowContextMenu;
		public event EventHandler<FormEventArgs> FormClosed;
		public event EventHandler<DockableFormClosingEventArgs> FormClosing;

		public DockContainer()
		{
			fillArea.Dock = DockStyle.Fill;
			fillTabs = new TabStrip(this, DockStyle.Top);
			fillArea.Controls.Add(fillTabs);
			Controls.Add(fillArea);
			foreach (DockStyle side in new DockStyle[] { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom })
			{
				hiddenTabs[side] = new TabStrip(this, side);
				Controls.Add(hiddenTabs[side]);
			}
			previewBox.Visible = false;
			previewBox.Paint += delegate(object sender, PaintEventArgs e) { previewRenderer.DrawPreview(previewBox.ClientRectangle, e.Graphics); };
			Controls.Add(previewBox);
		}

		public int Count { get { return Forms.Count; } }

		public PreviewRenderer PreviewRenderer
		{
			get { return previewRenderer; }
			set
			{
				previewRenderer = value;
				if (value != null)
					value.Host = previewBox;
			}
		}

		public DockableFormInfo Add(Form form, zAllowedDock allowedDock, Guid id)
		{
			DockableFormInfo info = new DockableFormInfo(this, form, id);
			Forms.Add(info);
			Arrange();
			return info;
		}

		public DockableFormInfo GetFormInfo(Guid id)
		{
			return Forms.Find(delegate(DockableFormInfo i) { return i.Id == id; });
		}

		public DockableFormInfo GetFormInfo(Form form)
		{
			return Forms.Find(delegate(DockableFormInfo i) { return i.DockableForm == form; });
		}

		// takes the form out of the container; the form itself is left to the caller
		public void Remove(DockableFormInfo info)
		{
			Forms.Remove(info);
			if (slidOut == info)
				SlideOut(null);
			info.Pane.Controls.Remove(info.DockableForm);
			info.Pane.Dispose();
			info.Splitter.Dispose();
			if (info.Window != null)
				info.Window.Dispose();
			Arrange();
		}

		// docks the form to a side or (Fill or None) into the middle; the form docked last lies innermost
		public void DockForm(DockableFormInfo info, DockStyle dock, zDockMode mode)
		{
			if (info.Window != null)
			{
				info.Pane.Parent = this;
				info.Window.Dispose();
				info.Window = null;
			}
			info.Dock = dock == DockStyle.None ? DockStyle.Fill : dock;
			info.AutoHide = false;
			Forms.Remove(info);
			Forms.Add(info);
			if (info.Dock == DockStyle.Fill)
				selectedFill = info;
			Arrange();
		}

		// hides a form docked to a side behind a tab on that side (true) or pins it again (false)
		public void SetAutoHide(DockableFormInfo info, bool autoHide)
		{
			info.AutoHide = autoHide;
			if (slidOut == info)
				SlideOut(null);
			Arrange();
		}

		// puts the form in a floating window of the given screen bounds
		public void Undock(DockableFormInfo info, Rectangle bounds)
		{
			if (info.Window == null)
			{
				Form w = new Form();
				w.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				w.ControlBox = false;
				w.ShowInTaskbar = false;
				w.StartPosition = FormStartPosition.Manual;
				w.Owner = TopLevelControl as Form;
				w.FormClosing += delegate(object sender, FormClosingEventArgs e)
				{
					if (e.CloseReason != CloseReason.UserClosing)
						return;
					e.Cancel = true;
					BeginInvoke((MethodInvoker)delegate { CloseForm(info); });
				};
				info.Window = w;
			}
			if (slidOut == info)
				SlideOut(null);
			info.Pane.Parent = info.Window;
			info.Pane.Dock = DockStyle.Fill;
			info.Pane.Visible = true;
			info.Window.Bounds = bounds;
			Arrange();
			info.Window.Show();
		}

		internal void CloseForm(DockableFormInfo info)
		{
			if (FormClosing != null)
				FormClosing(this, new DockableFormClosingEventArgs(info.DockableForm));
			Remove(info);
			if (FormClosed != null)
				FormClosed(this, new FormEventArgs(info.DockableForm));
		}

		internal void RaiseContextMenu(DockableFormInfo info, Point screen)
		{
			if (ShowContextMenu != null)
				ShowContextMenu(this, new FormContextMenuEventArgs(info.DockableForm, info.DockableForm.PointToClient(screen)));
		}

		internal void TabClicked(TabStrip strip, DockableFormInfo info)
		{
			ShowPreview(null, strip, Rectangle.Empty);
			if (strip == fillTabs)
			{
				selectedFill = info;
				Arrange();
			}
			else
				SlideOut(slidOut == info ? null : info);
		}

		private void SlideOut(DockableFormInfo info)
		{
			slidOut = info;
			Arrange();
		}

		internal void ShowPreview(DockableFormInfo info, TabStrip strip, Rectangle tab)
		{
			if (previewRenderer == null)
				return;
			Form form = info == null ? null : info.DockableForm;
			if (previewRenderer.SelectedForm != form)
				previewRenderer.SelectedForm = form;
			previewBox.Visible = form != null;
			if (form == null)
				return;
			tab = RectangleToClient(strip.RectangleToScreen(tab));
			Size size = new Size(160, 120);
			Point p = new Point(tab.Left, tab.Bottom);
			if (strip.Dock == DockStyle.Left)
				p = new Point(tab.Right, tab.Top);
			else if (strip.Dock == DockStyle.Right)
				p = new Point(tab.Left - size.Width, tab.Top);
			else if (strip.Dock == DockStyle.Bottom)
				p = new Point(tab.Left, tab.Top - size.Height);
			previewBox.Bounds = new Rectangle(new Point(Math.Max(0, Math.Min(p.X, Width - size.Width)), Math.Max(0, Math.Min(p.Y, Height - size.Height))), size);
			previewBox.BringToFront();
		}

		// lays the panes out again from the state of each form
		private void Arrange()
		{
			SuspendLayout();
			fillTabs.Items.Clear();
			foreach (TabStrip t in hiddenTabs.Values)
				t.Items.Clear();
			if (selectedFill != null && (!Forms.Contains(selectedFill) || selectedFill.Dock != DockStyle.Fill || selectedFill.Window != null))
				selectedFill = null;
			// z-order from the top: the preview, a slid-out form, the middle, the sides (innermost first), the tabs
			List<Control> order = new List<Control>();
			foreach (DockableFormInfo info in Forms)
			{
				info.Splitter.Visible = false;
				if (info.Window != null)
					continue;
				if (info.Dock == DockStyle.Fill)
				{
					info.Pane.Parent = fillArea;
					info.Pane.Dock = DockStyle.Fill;
					fillTabs.Items.Add(info);
					selectedFill = selectedFill ?? info;
					continue;
				}
				info.Pane.Parent = this;
				info.Pane.Size = info.Size;
				if (info.AutoHide)
				{
					info.Pane.Dock = DockStyle.None;
					info.Pane.Visible = info == slidOut;
					hiddenTabs[info.Dock].Items.Add(info);
					continue;
				}
				info.Pane.Dock = info.Dock;
				info.Pane.Visible = true;
				info.Splitter.Parent = this;
				info.Splitter.Dock = info.Dock;
				info.Splitter.Visible = true;
				order.Insert(0, info.Pane);
				order.Insert(0, info.Splitter);
			}
			foreach (DockableFormInfo info in fillTabs.Items)
				info.Pane.Visible = info == selectedFill;
			if (selectedFill != null)
				selectedFill.Pane.BringToFront();
			fillTabs.Selected = selectedFill;
			fillTabs.Visible = fillTabs.Items.Count > 1;
			fillTabs.Invalidate();
			foreach (TabStrip t in hiddenTabs.Values)
			{
				t.Selected = slidOut;
				t.Visible = t.Items.Count > 0;
				t.Invalidate();
				order.Add(t);
			}
			order.Insert(0, fillArea);
			if (slidOut != null)
				order.Insert(0, slidOut.Pane);
			order.Insert(0, previewBox);
			for (int i = 0; i < order.Count; i++)
				Controls.SetChildIndex(order[i], i);
			ResumeLayout(true);
			if (slidOut != null)
			{
				// the slid-out form lies over the middle, along its tabs
				Rectangle t = hiddenTabs[slidOut.Dock].Bounds;
				Size s = slidOut.Size;
				if (slidOut.Dock == DockStyle.Left)
					slidOut.Pane.Bounds = new Rectangle(t.Right, t.Top, s.Width, t.Height);
				else if (slidOut.Dock == DockStyle.Right)
					slidOut.Pane.Bounds = new Rectangle(t.Left - s.Width, t.Top, s.Width, t.Height);
				else if (slidOut.Dock == DockStyle.Top)
					slidOut.Pane.Bounds = new Rectangle(t.Left, t.Bottom, t.Width, s.Height);
				else
					slidOut.Pane.Bounds = new Rectangle(t.Left, t.Top - s.Height, t.Width, s.Height);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (DockableFormInfo info in Forms)
					if (info.Window != null)
						info.Window.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
