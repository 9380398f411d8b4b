using System;
using System.Windows.Forms;
using System.Xml;
using Parameters;

namespace LogManager
{
	/// <summary>
	/// The members of LogbookWriter that the other parts call through a logger they are given.
	/// </summary>
	public interface ILogbookWriter
	{
		void WriteInfo(string Text);
		void WriteWarning(string Text);
		void WriteWarning(string Text, XmlNode Item, string Help);
		void WriteError(string Text);
		void ShowError(string Text);
		void ShowError(string Text, XmlNode Item, string Help);
		DialogResult Query(string Question, IParameter Param);
		DialogResult Confirm(string Question, string Help);
	}
}
