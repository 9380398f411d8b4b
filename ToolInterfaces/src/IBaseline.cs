namespace ToolInterfaces
{
	/// <summary>
	/// Summary description for IBaseline.
	/// </summary>
	public interface IBaseline
	{
        string Name { get; }
        string Description { get; }
        IBaseline ParentBaseline { get;}
        IBaseline GetBaseline(IDataManager Source, string BLName);
	}
}
