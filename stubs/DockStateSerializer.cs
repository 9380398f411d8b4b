// Stand-in for the outside docking library Crom.Controls.Docking (not this project's code): a small
// replacement written from the calls of DBExplorerMV and DockFormPreview alone.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Crom.Controls.Docking
{
	// Saves the layout of a DockContainer (each form's id, side, auto-hide, size, floating window) to an XML
	// file, and lays the forms out again from it.
	public class DockStateSerializer
	{
		private DockContainer container;

		public DockStateSerializer(DockContainer container)
		{
			this.container = container;
		}

		public string SavePath { get; set; }

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("DockState");
			doc.AppendChild(root);
			foreach (DockableFormInfo info in container.Forms)
			{
				XmlElement e = doc.CreateElement("Form");
				Rectangle r = info.Window != null ? info.Window.Bounds : new Rectangle(Point.Empty, info.Size);
				e.SetAttribute("Id", info.Id.ToString());
				e.SetAttribute("Dock", info.Dock.ToString());
				e.SetAttribute("AutoHide", info.AutoHide.ToString());
				e.SetAttribute("Floating", (info.Window != null).ToString());
				e.SetAttribute("Bounds", string.Format("{0},{1},{2},{3}", r.X, r.Y, r.Width, r.Height));
				root.AppendChild(e);
			}
			doc.Save(SavePath);
		}

		// Lays out the forms of the file in its order. A form already in the container under a saved id is
		// kept; the others are made by formFactory (null: left out). clear: the forms of the container that
		// the file does not name are removed.
		public void Load(bool clear, Func<Guid, Form> formFactory)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(SavePath);
			List<Guid> ids = new List<Guid>();
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("Form"))
				ids.Add(new Guid(e.GetAttribute("Id")));
			if (clear)
				foreach (DockableFormInfo info in container.Forms.ToArray())
					if (!ids.Contains(info.Id))
						container.Remove(info);
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("Form"))
			{
				Guid id = new Guid(e.GetAttribute("Id"));
				DockableFormInfo info = container.GetFormInfo(id);
				if (info == null)
				{
					Form form = formFactory(id);
					if (form == null)
						continue;
					info = container.Add(form, zAllowedDock.All, id);
				}
				string[] b = e.GetAttribute("Bounds").Split(',');
				Rectangle r = new Rectangle(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]), int.Parse(b[3]));
				info.Size = r.Size;
				if (bool.Parse(e.GetAttribute("Floating")))
					container.Undock(info, r);
				else
				{
					container.DockForm(info, (DockStyle)Enum.Parse(typeof(DockStyle), e.GetAttribute("Dock")), zDockMode.Normal);
					container.SetAutoHide(info, bool.Parse(e.GetAttribute("AutoHide")));
				}
			}
		}
	}
}
