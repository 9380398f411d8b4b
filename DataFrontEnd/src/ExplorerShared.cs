namespace DataFrontEnd
{
	/// <summary>
	/// Values shared by the explorer's controls.
	/// </summary>
	public static class ExplorerShared
	{
		/// <summary>Counts the drag-over events spent on the same collapsed tree node; past 10 the node opens.</summary>
		public static int DragOverCount;
	}
}
