/*
 * Serializable explorer preferences; a new instance starts with the separator at 100 and the tree
 * shown.
 */
using System;

namespace DataFrontEnd
{
	[Serializable]
	public class DBExplorerPrefs
	{
		public int SeparatorPosition;
		public bool TreeIsVisible;

    	public DBExplorerPrefs()
		{
			SeparatorPosition=100;
			TreeIsVisible=true;
		}
	}
}
