using System;

namespace DataToolBox
{
	/// <summary>
	/// State of an action process or of one of its steps
	/// </summary>
	public enum ExecutionStatus
	{
		Ready,		// waiting to run
		Running,
		Paused,
		Completed,
		Cancelled,
		Failed,
		NotRun		// ended without being run
	}

	/// <summary>
	/// Kinds of data changes a transaction manager may commit
	/// </summary>
	[Flags]
	public enum TransactionTypes
	{
		AddItem = 1,
		RemoveItem = 2,
		EditAttributes = 4,
		EditModel = 8,
		All = AddItem | RemoveItem | EditAttributes | EditModel
	}

	/// <summary>
	/// How ItemEditor shows an item: its model's fields, or the HTML form of its template
	/// </summary>
	public enum ItemEditorModes
	{
		DTBForm,
		HTML
	}
}
