// Stand-in for the outside docking library Crom.Controls.Docking (not this project's code): a small
// replacement written from the calls of DBExplorerMV and DockFormPreview alone.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Crom.Controls.Docking
{
	public enum zAllowedDock { All }

	public enum zDockMode { Normal }

	public class FormEventArgs : EventArgs
	{
		private Form form;

		internal FormEventArgs(Form form)
		{
			this.form = form;
		}

		public Form Form { get { return form; } }
	}

	public class DockableFormClosingEventArgs : EventArgs
	{
		private Form form;

		internal DockableFormClosingEventArgs(Form form)
		{
			this.form = form;
		}

		public Form Form { get { return form; } }
	}

	public class FormContextMenuEventArgs : EventArgs
	{
		private Form form;
		private Point menuLocation;

		internal FormContextMenuEventArgs(Form form, Point menuLocation)
		{
			this.form = form;
			this.menuLocation = menuLocation;
		}

		public Form Form { get { return form; } }

		// where the menu opens, in the client coordinates of Form
		public Point MenuLocation { get { return menuLocation; } }
	}

	// Draws the preview of a form shown when the mouse rests on a tab of a form that is not in view.
	public class PreviewRenderer
	{
		private Form selectedForm;
		internal Control Host;

		public Form SelectedForm
		{
			get { return selectedForm; }
			internal set
			{
				selectedForm = value;
				OnSelectedFormChanged();
			}
		}

		public virtual void DrawPreview(Rectangle bounds, Graphics graphics)
		{
			graphics.FillRectangle(SystemBrushes.ControlDark, bounds);
		}

		public virtual PreviewRenderer Clone()
		{
			return new PreviewRenderer();
		}

		protected virtual void OnSelectedFormChanged()
		{
			Invalidate();
		}

		public void Invalidate()
		{
			if (Host != null)
				Host.Invalidate();
		}
	}
}
