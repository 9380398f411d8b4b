using System;

namespace ItemTypeHandler
{
	/// <summary>
	/// User preferences of the ITEM parameters, kept in the user profile
	/// </summary>
	public class ItemTypePrefsHandler
	{
		[Serializable()]
		public class ParameterUserPrefs
		{
			//the IDs of the recent selections, separated by ';'
			public string myRecentList;

			public ParameterUserPrefs(string RecentList)
			{
				myRecentList = RecentList;
			}
		}
	}//eof ItemTypePrefsHandler class
}//eof Namespace
