using System;

namespace DataToolBox
{
	public enum DataManagerEventTypes
	{
		Information,
		Warning,
		Error
	}

	/// <summary>
	/// Message sent by a DataManager while it loads its model
	/// </summary>
	public class DataManagerEventArgs : EventArgs
	{
		private DataManagerEventTypes myType;
		private string myMessage;

		public DataManagerEventArgs(DataManagerEventTypes t, string m)
		{
			myType = t;
			myMessage = m;
		}

		public DataManagerEventTypes Type
		{
			get { return myType; }
		}

		public string Message
		{
			get { return myMessage; }
		}
	}
}
