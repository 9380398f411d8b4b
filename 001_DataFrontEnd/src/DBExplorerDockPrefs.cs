using System;
using System.Windows.Forms;

namespace DataFrontEnd
{
	[Serializable]
	public class DBExplorerDockPrefs
	{
		public string RendererName;
		public string Mode;

		public DBExplorerDockPrefs(string Name,string M)
		{
			RendererName=Name;
			Mode=M;
		}
	}
}
