namespace ToolInterfaces
{
	/// <summary>
	/// One data-source folder of the workspace and the baseline it opens on.
	/// An empty baseline name opens the folder itself.
	/// </summary>
	public class ProjectHandler
	{
		private string myPath;

		public string BaselineName;

		public string Path
		{
			get { return myPath; }
		}

		public ProjectHandler(string path, string baselineName)
		{
			myPath = path;
			BaselineName = baselineName;
		}
	}
}
