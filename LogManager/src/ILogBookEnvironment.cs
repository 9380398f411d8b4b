using System;
using System.Collections;

namespace LogManager
{
	/// <summary>
	/// The window that owns a LogBookDialog and displays the logbooks.
	/// </summary>
	public interface ILogBookEnvironment
	{
		// run on the list view's thread by LogBook.Reset and LogBook.GetAllMessages
		delegate void ResetList();
		delegate void UpdateList();
		
		bool IsLogbookPresent(String name);
		void DisplayLogbook(LogBook lgb);
		// action names and loggers offered in the dialog's combo boxes
		ArrayList GetActionListItems();
		ArrayList GetLoggerListItems();
	}
}
