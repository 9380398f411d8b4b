/*
 * Pairs one DataManager with one of its DataSource objects, and exposes the pair both as concrete
 * types and through the IDataModel and IDataSource views that IDatabase requires.
 */
using ToolInterfaces;

namespace DataToolBox
{
	/// <summary>
	/// One data source of one data model
	/// </summary>
	public class DatabaseHandler : IDatabase
	{
		private DataManager myModel;
		private DataSource mySource;

		public DatabaseHandler(DataManager Model, DataSource Source)
		{
			myModel = Model;
			mySource = Source;
		}

		public DataManager Model
		{
			get { return myModel; }
		}

		public DataSource SourceHandler
		{
			get { return mySource; }
		}

		public virtual IDataModel Manager
		{
			get { return myModel; }
		}

		public virtual IDataSource Source
		{
			get { return mySource; }
		}
	}
}
