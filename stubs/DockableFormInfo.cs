// Stand-in for the outside docking library Crom.Controls.Docking (not this project's code): a small
// replacement written from the calls of DBExplorerMV and DockFormPreview alone.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Crom.Controls.Docking
{
	// One form of a DockContainer: the form sits in a pane under a caption; the pane is docked in the
	// container, hidden behind a tab (auto-hide) or put in a floating window.
	public class DockableFormInfo
	{
		internal const int CaptionHeight = 18;
		internal DockContainer Container;
		internal Panel Pane = new Panel();
		internal Splitter Splitter = new Splitter();
		internal Form Window;
		internal DockStyle Dock = DockStyle.Fill;
		internal bool AutoHide;
		internal Size Size;
		private Form form;
		private Guid id;

		internal DockableFormInfo(DockContainer container, Form form, Guid id)
		{
			this.Container = container;
			this.form = form;
			this.id = id;
			Size = new Size(form.Width, form.Height + CaptionHeight);
			form.TopLevel = false;
			form.FormBorderStyle = FormBorderStyle.None;
			form.Dock = DockStyle.Fill;
			Pane.Controls.Add(form);
			Pane.Controls.Add(new CaptionBar(this));
			form.Show();
			Splitter.SplitterMoved += delegate { Size = Pane.Size; };
		}

		public Form DockableForm { get { return form; } }

		public Guid Id { get { return id; } }
	}

	// The caption of a pane: the form's text, a pin (auto-hide, for a form docked to a side) and a close box.
	// A right click asks for the context menu.
	internal class CaptionBar : Control
	{
		private DockableFormInfo info;

		internal CaptionBar(DockableFormInfo info)
		{
			this.info = info;
			Dock = DockStyle.Top;
			Height = DockableFormInfo.CaptionHeight;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		private Rectangle CloseBox { get { return new Rectangle(Width - 17, 1, 16, 16); } }

		private Rectangle PinBox { get { return new Rectangle(Width - 34, 1, 16, 16); } }

		private bool HasPin { get { return info.Window == null && info.Dock != DockStyle.Fill; } }

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.FillRectangle(SystemBrushes.ActiveCaption, ClientRectangle);
			g.DrawString(info.DockableForm.Text, Font, SystemBrushes.ActiveCaptionText, new RectangleF(2, 2, Width - 38, Height - 2));
			Rectangle c = CloseBox;
			g.DrawLine(SystemPens.ActiveCaptionText, c.Left + 4, c.Top + 4, c.Right - 5, c.Bottom - 5);
			g.DrawLine(SystemPens.ActiveCaptionText, c.Left + 4, c.Bottom - 5, c.Right - 5, c.Top + 4);
			if (HasPin)
			{
				Rectangle p = PinBox;
				if (info.AutoHide)
					g.DrawRectangle(SystemPens.ActiveCaptionText, p.Left + 3, p.Top + 6, p.Width - 8, 4);
				else
					g.DrawRectangle(SystemPens.ActiveCaptionText, p.Left + 6, p.Top + 3, 4, p.Height - 8);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right)
				info.Container.RaiseContextMenu(info, PointToScreen(e.Location));
			else if (CloseBox.Contains(e.Location))
				info.Container.CloseForm(info);
			else if (HasPin && PinBox.Contains(e.Location))
				info.Container.SetAutoHide(info, !info.AutoHide);
		}
	}

	// A row of tabs: the forms that fill the container (one shown at a time), or the auto-hidden forms of a side.
	internal class TabStrip : Control
	{
		internal List<DockableFormInfo> Items = new List<DockableFormInfo>();
		internal DockableFormInfo Selected;
		private DockContainer container;

		internal TabStrip(DockContainer container, DockStyle side)
		{
			this.container = container;
			Dock = side;
			Size = new Size(22, 22);
			Visible = false;
			DoubleBuffered = true;
		}

		private bool Vertical { get { return Dock == DockStyle.Left || Dock == DockStyle.Right; } }

		internal Rectangle TabBounds(int index)
		{
			int pos = 0;
			for (int i = 0; i < index; i++)
				pos += TextRenderer.MeasureText(Items[i].DockableForm.Text, Font).Width + 14;
			int len = TextRenderer.MeasureText(Items[index].DockableForm.Text, Font).Width + 12;
			return Vertical ? new Rectangle(0, pos, Width, len) : new Rectangle(pos, 0, len, Height);
		}

		private int HitTest(Point p)
		{
			for (int i = 0; i < Items.Count; i++)
				if (TabBounds(i).Contains(p))
					return i;
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			for (int i = 0; i < Items.Count; i++)
			{
				Rectangle r = TabBounds(i);
				e.Graphics.FillRectangle(Items[i] == Selected ? SystemBrushes.Window : SystemBrushes.ControlDark, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r.X, r.Y, r.Width - 1, r.Height - 1);
				if (Vertical)
				{
					e.Graphics.TranslateTransform(r.Right, r.Top);
					e.Graphics.RotateTransform(90);
					e.Graphics.DrawString(Items[i].DockableForm.Text, Font, SystemBrushes.ControlText, new RectangleF(0, 0, r.Height, r.Width), sf);
					e.Graphics.ResetTransform();
				}
				else
					e.Graphics.DrawString(Items[i].DockableForm.Text, Font, SystemBrushes.ControlText, r, sf);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int i = HitTest(e.Location);
			if (i < 0)
				return;
			if (e.Button == MouseButtons.Right)
				container.RaiseContextMenu(Items[i], PointToScreen(e.Location));
			else
				container.TabClicked(this, Items[i]);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int i = HitTest(e.Location);
			container.ShowPreview(i < 0 || Items[i] == Selected ? null : Items[i], this, i < 0 ? Rectangle.Empty : TabBounds(i));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			container.ShowPreview(null, this, Rectangle.Empty);
		}
	}
}
