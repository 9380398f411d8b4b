/*
 * Serializable record of a docked renderer's name, mode and title; OptionalField lets older
 * serialized data without Title still deserialize.
 */
using System;
using System.Windows.Forms;

namespace DataFrontEnd
{
	[Serializable]
	public class DBExplorerDockPrefs
	{
		public string RendererName;
		public string Mode;
		[System.Runtime.Serialization.OptionalField]
		public string Title;

		public DBExplorerDockPrefs(string Name,string mode,string title)
		{
			RendererName=Name;
			Mode=mode;
			Title=title;
		}
	}
}
