namespace ToolInterfaces
{
	/// <summary>
	/// One data file of the workspace, read through the data model that owns it.
	/// </summary>
	public interface IDataSource
	{
		string FileName { get; }
		bool IsReadOnly { get; }
	}

	/// <summary>
	/// One data source of one data model.
	/// </summary>
	public interface IDatabase
	{
		IDataModel Manager { get; }
		IDataSource Source { get; }
	}
}
