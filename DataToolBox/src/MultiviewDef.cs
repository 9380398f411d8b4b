using System.Collections;
using System.Windows.Forms;

namespace DataToolBox
{
	/// <summary>
	/// One view of a multi-view explorer: a renderer in a mode, docked at a position
	/// </summary>
	public class ViewDef
	{
		public RendererHandler renderer;
		public string mode;
		public string options;
		public string title;
		public string nodename;
		public int width;
		public int height;
		public DockStyle position;
		public bool autohide;

		public ViewDef(RendererHandler r)
		{
			renderer = r;
			position = DockStyle.Fill;
		}
	}

	/// <summary>
	/// The views a model gives to the explorer of one of its nodes (MULTIVIEW element of the model)
	/// </summary>
	public class MultiviewDef
	{
		public ArrayList Views;

		public MultiviewDef()
		{
			Views = new ArrayList();
		}
	}
}
