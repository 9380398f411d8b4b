using System;
using System.Collections;

namespace DataFrontEnd
{
	/// <summary>
	/// The columns settings of a list for one kind of folder: kept in the renderer's user settings.
	/// </summary>
	[Serializable]
	public class ColumnsSettingsHandler
	{
		/// <summary>
		/// Column key -> ColumnPreference (the same object as the list's UserSettings).
		/// </summary>
		public Hashtable ColumnsPreferences;

		public ColumnsSettingsHandler()
		{
			ColumnsPreferences = new Hashtable();
		}
	}

	/// <summary>
	/// Position, width and filter of one column.
	/// </summary>
	[Serializable]
	public class ColumnPreference
	{
		public int DisplayIndex;
		public int Width;
		public object FilterArgs;
	}
}
