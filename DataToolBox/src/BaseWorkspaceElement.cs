namespace DataToolBox
{
	public enum WorkspaceElementType
	{
		Tool,
		Renderer,
		DataManager
	}

	/// <summary>
	/// What a workspace is made of: its data models, tools and renderers, each read from
	/// one definition file of the workspace
	/// </summary>
	public class BaseWorkspaceElement
	{
		internal string DefinitionFile;
	}
}
